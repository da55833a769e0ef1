/*
 * Extension helpers that move part and support data into host objects and convert between host and
 * interface geometry and units. SetProperties collects an occurrence's properties whose interface
 * name contains a fixed marker. It then assigns named attributes by sending each value to a typed
 * setter chosen by the property's runtime type. SetSupportProperties writes either the static set
 * or the dynamic set of support attributes and passes null for the other set. Lengths go from
 * millimetres to metres and forces from kilonewtons to newtons before they are written. The
 * null-checking converters return a default object instead of throwing.
 */
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.Support.Middle;
using DRALAVIK.Support.Interface;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ingr.SP3D.Support.Client;

namespace DRALAVIK.S3D.Plugin
{
    internal static class HgrParametersExtension
    {
        #region Nested type: PropertyValueExt

        private static class PropertyValueExt
        {
            private delegate void SetPropValueTyped(PropertyValue PropVal, object value);

            /// <summary>
            /// The key is the exact runtime type. A subclass that is not listed makes the lookup
            /// throw KeyNotFoundException instead of reaching the PropertyValue entry, which only a
            /// plain PropertyValue instance hits.
            /// </summary>
            private static readonly Dictionary<Type, SetPropValueTyped> PropertyValueTypeDict
                = new Dictionary<Type, SetPropValueTyped>
                      {
                          {typeof (PropertyValueBoolean), (p1, value1) => SetPropertyValueBoolean((PropertyValueBoolean)p1, value1)},
                          {typeof (PropertyValueCodelist), (p1, value1) => SetPropertyValueCodelist((PropertyValueCodelist)p1, value1)},
                          {typeof (PropertyValueDateTime), (p1, value1) => SetPropertyValueDateTime((PropertyValueDateTime)p1, value1)},
                          {typeof (PropertyValueDouble), (p1, value1) => SetPropertyValueDouble((PropertyValueDouble)p1, value1)},
                          {typeof (PropertyValueFloat), (p1, value1) => SetPropertyValueFloat((PropertyValueFloat)p1, value1)},
                          {typeof (PropertyValueInt), (p1, value1) => SetPropertyValueInt((PropertyValueInt)p1, value1)},
                          {typeof (PropertyValueShort), (p1, value1) => SetPropertyValueShort((PropertyValueShort)p1, value1)},
                          {typeof (PropertyValueString), (p1, value1) => SetPropertyValueString((PropertyValueString)p1, value1)},
                          {typeof (PropertyValue), (p1, value1) => SetPropertyValue_RaiseException(p1, value1)}
                      };

            /// <summary>
            /// Each setter casts with "as", so a value of the wrong boxed type is stored as null
            /// rather than throwing. A double property converts any number, so the int 1 stores 1.0.
            /// </summary>
            private static void SetPropertyValueBoolean(PropertyValueBoolean propertyValueBoolean, object value)
            {
                propertyValueBoolean.PropValue = value as bool?;
            }
            private static void SetPropertyValueCodelist(PropertyValueCodelist propertyValueCodelist, object value)
            {
                var v = value as int?;
                // A value that is null or not a boxed int stores 0 instead of null.
                propertyValueCodelist.PropValue = v.HasValue ? v.Value : 0;
            }
            private static void SetPropertyValueString(PropertyValueString propertyValueString, object value)
            {
                propertyValueString.PropValue = value as string;
            }
            private static void SetPropertyValueShort(PropertyValueShort propertyValueShort, object value)
            {
                // A boxed int does not unbox as short?, so passing an int such as 1 stores null.
                propertyValueShort.PropValue = value as short?;
            }
            private static void SetPropertyValueInt(PropertyValueInt p, object value)
            {
                p.PropValue = value as int?;
            }
            private static void SetPropertyValueFloat(PropertyValueFloat propertyValueFloat, object value)
            {
                // Likewise, a boxed double passed here stores null.
                propertyValueFloat.PropValue = value as float?;
            }
            private static void SetPropertyValueDouble(PropertyValueDouble propertyValueDouble, object value)
            {
                propertyValueDouble.PropValue = value == null ? null : (double?)Convert.ToDouble(value);
            }
            private static void SetPropertyValueDateTime(PropertyValueDateTime propertyValueDateTime, object value)
            {
                propertyValueDateTime.PropValue = value as DateTime?;
            }

            /// <summary>
            /// Entry for a plain PropertyValue. It always throws, naming the type and the value.
            /// </summary>
            private static void SetPropertyValue_RaiseException(PropertyValue propertyValue, object value)
            {
                throw new Exception(string.Format("Unhandled PropertyValue type {0}, cannot set value: {1}", propertyValue.GetType(), value));
            }

            internal static void SetPropertyValueValue(PropertyValue propertyValue, object value)
            {
                // If the type is missing from the table, the lookup throws before any setter runs.
                PropertyValueTypeDict[propertyValue.GetType()](propertyValue, value);
            }
        }
        #endregion

        /// <summary>
        /// Lets callers write pv.SetPropertyValueValue(x). Only the value object changes; the
        /// owning occurrence has to be updated separately, as SetAttributeValue does.
        /// </summary>
        internal static void SetPropertyValueValue(this PropertyValue propertyValue, object value)
        {
            PropertyValueExt.SetPropertyValueValue(propertyValue, value);
        }

        internal static void SetProperties(this SupportComponent oPartOccurence, IPart oActualPart)
        {
            // The match on the marker is case-insensitive because both sides are upper-cased. The
            // Where is deferred, so the filter runs again over the same collection each time
            // SetAttributeValue enumerates it.
            var AllDralavikPartAttributes =
                ((BusinessObject)oPartOccurence).GetAllProperties().Where(pv => pv.PropertyInfo.InterfaceInfo.Name.ToUpper()
                    .Contains("IJOAHgrLSV3_".ToUpper()));

            // A boxed int: int and codelist properties store 1, double properties store 1.0, and
            // short or bool properties end up null.
            SetAttributeValue(oPartOccurence, AllDralavikPartAttributes,"PLUGIN", 1);
            SetAttributeValue(oPartOccurence, AllDralavikPartAttributes, "LiPartDescription", oActualPart.Description);
            SetAttributeValue(oPartOccurence, AllDralavikPartAttributes, "ORI", oActualPart.Ori);
            SetAttributeValue(oPartOccurence, AllDralavikPartAttributes, "ORI_BOTTOM", oActualPart.Ori_Bottom);
            SetAttributeValue(oPartOccurence, AllDralavikPartAttributes, "ROT90", oActualPart.Rot90);
            // A part with a lug stores 1; one without a lug stores 2.
            SetAttributeValue(oPartOccurence, AllDralavikPartAttributes, "BOTTOM_LUG", oActualPart.WithLug ? 1 : 2);
            var E_Dim = oActualPart.E_Dim.mm2m();
            SetAttributeValue(oPartOccurence, AllDralavikPartAttributes, "E", E_Dim);
            SetAttributeValue(oPartOccurence, AllDralavikPartAttributes, "Length", E_Dim);
            SetAttributeValue(oPartOccurence, AllDralavikPartAttributes, "Laenge", E_Dim);
            // L first receives E_Dim and may be overwritten just below by Length or Width.
            SetAttributeValue(oPartOccurence, AllDralavikPartAttributes, "L", E_Dim);

            // A Length that is not NaN and not zero takes priority; for example, 250 mm sets L to
            // 0.25 m. Otherwise, when DB_Width is nonzero and not NaN, Width is converted and
            // written to both WIDTH and L. If neither holds, L keeps E_Dim.
            if (!double.IsNaN(oActualPart.Length) && oActualPart.Length != 0) 
            {
                var Length = oActualPart.Length.mm2m();
                SetAttributeValue(oPartOccurence, AllDralavikPartAttributes, "L", Length);
            }
            else if (!double.IsNaN(oActualPart.DB_Width) && oActualPart.DB_Width !=0)
            {
                var Width = oActualPart.Width.mm2m();
                SetAttributeValue(oPartOccurence, AllDralavikPartAttributes, "WIDTH", Width);
                SetAttributeValue(oPartOccurence, AllDralavikPartAttributes, "L", Width);
            }

            foreach (PropertyValue pv in ((BusinessObject) oPartOccurence).GetAllProperties())
            {
            }
        }

        /// <summary>
        /// Matches the property name exactly and case-sensitively. Each match gets the value and is
        /// written back to the occurrence; a name with no match does nothing. An exception is
        /// logged instead of thrown, and any matches left for that name after a failure are not
        /// set.
        /// </summary>
        private static void SetAttributeValue(this SupportComponent oPartOccurence, IEnumerable<PropertyValue> AllDralavikPartAttributes, string AttributeName, object AttributeValue)
        {
            try
            {
                foreach (var attr in AllDralavikPartAttributes.Where(pv => pv.PropertyInfo.Name.Equals(AttributeName)))
                {
                    attr.SetPropertyValueValue(AttributeValue);
                    oPartOccurence.SetPropertyValue(attr);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // Logged at the default level 100. The inner catch stops a failing log call
                    // from escaping.
                    Logger.Mylog(MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name + ":\n" + string.Format("Setting attribute\"{0}\" = \"{1}\" failed!\n", AttributeName, AttributeValue) + ex.ToString());
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Logs the value at the default level, then passes it to SetSupAttribute by reference; a
        /// null value is passed on as well.
        /// </summary>
        internal static void SetSupportAttribute(this HgrParameters oPars, string sAttribute, object vValue)
        {
            if (vValue != null)
            {
                Logger.Mylog(string.Format("Set attribute : {0}  = {1}", sAttribute, vValue));
            }
            else
            {
                Logger.Mylog("Set attribute : " + sAttribute + " is null");
            }
            // vValue is this method's own copy of the argument, so the caller never sees a change
            // SetSupAttribute makes through ref.
            oPars.SetSupAttribute(sAttribute,ref vValue);
        }

        /// <summary>
        /// A null support writes nothing. Configuration numbers 300 to 399 inclusive mark a dynamic
        /// support. For example, 350 writes the dynamic loads and travels and passes null for the
        /// static ones, while 120 does the opposite. An exception stops the remaining attributes
        /// and is logged at level 90.
        /// </summary>
        internal static void SetSupportProperties(this HgrParameters oPars, ISupport Support)
        {
            if (Support != null)
            {
                try
                {
                    bool bDynSupport = (Support.ConfigurationNumber >= 300 && Support.ConfigurationNumber <= 399);
                    string DynSupport = "";
                    Logger.Mylog("Method: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " called");
                    SetSupportAttribute(oPars, "LI_LicadDrwNo", Support.LicadDrwNo);
                    if (bDynSupport)
                    {
                        DynSupport = "YES";
                    }
                    else
                    {
                        DynSupport = "NO";
                    }
                    object Dynsupp = DynSupport;
                    SetSupportAttribute(oPars, "LI_IsDynSupport", Dynsupp);

                    if (!bDynSupport)
                    {
                        // Loads are converted from kN to N and movements from mm to m;
                        // ForceDeviation and SpringRate are passed on unconverted.
                        SetSupportAttribute(oPars, "LI_HotLoad", Support.HotLoad.kN2N());
                        SetSupportAttribute(oPars, "LI_ColdLoad", Support.ColdLoad.kN2N());
                        SetSupportAttribute(oPars, "LI_PresetLoad", Support.PresetLoad.kN2N());
                        SetSupportAttribute(oPars, "LI_ForceDiff", Support.ForceDeviation);
                        SetSupportAttribute(oPars, "LI_SpringRate", Support.SpringRate);
                        SetSupportAttribute(oPars, "LI_HorizontalMovement", Support.Pipe.Movement.X.mm2m());
                        SetSupportAttribute(oPars, "LI_LateralMovement", Support.Pipe.Movement.Y.mm2m());
                        SetSupportAttribute(oPars, "LI_VerticalMovement", Support.Pipe.Movement.Z.mm2m());
                        SetSupportAttribute(oPars, "LI_TotalTravel", Support.Movement3D.mm2m());
                        SetSupportAttribute(oPars, "LI_PresetPos", Support.PresetPosition.mm2m());

                        // The dynamic attributes receive null, so only the static set carries
                        // values from this support.
                        SetSupportAttribute(oPars, "LI_DynF_Hnormal", null);
                        SetSupportAttribute(oPars, "LI_DynF_Hemergency", null);
                        SetSupportAttribute(oPars, "LI_DynF_Hfaulted", null);
                        SetSupportAttribute(oPars, "LI_DynMovePositive", null);
                        SetSupportAttribute(oPars, "LI_DynMoveNegative", null);
                        SetSupportAttribute(oPars, "LI_DynTravel", null);
                        SetSupportAttribute(oPars, "LI_DynPistonPos", null);
                    }
                    else
                    {
                        // The mirror of the static branch: the static attributes receive null and
                        // the dynamic ones get converted values.
                        SetSupportAttribute(oPars, "LI_HotLoad", null);
                        SetSupportAttribute(oPars, "LI_ColdLoad", null);
                        SetSupportAttribute(oPars, "LI_PresetLoad", null);
                        SetSupportAttribute(oPars, "LI_ForceDiff", null);
                        SetSupportAttribute(oPars, "LI_SpringRate", null);
                        SetSupportAttribute(oPars, "LI_HorizontalMovement", null);
                        SetSupportAttribute(oPars, "LI_LateralMovement", null);
                        SetSupportAttribute(oPars, "LI_VerticalMovement", null);
                        SetSupportAttribute(oPars, "LI_TotalTravel", null);
                        SetSupportAttribute(oPars, "LI_PresetPos", null);

                        SetSupportAttribute(oPars, "LI_DynF_Hnormal", Support.DYN_LOAD_Hnormal.kN2N());
                        SetSupportAttribute(oPars, "LI_DynF_Hemergency", Support.DYN_LOAD_Hemergency.kN2N());
                        SetSupportAttribute(oPars, "LI_DynF_Hfaulted", Support.DYN_LOAD_Hfaulted.kN2N());
                        SetSupportAttribute(oPars, "LI_DynMovePositive", Support.DYN_WEG_POS.mm2m());
                        SetSupportAttribute(oPars, "LI_DynMoveNegative", Support.DYN_WEG_NEG.mm2m());
                        SetSupportAttribute(oPars, "LI_DynTravel", Support.DYN_TRAVEL.mm2m());
                        SetSupportAttribute(oPars, "LI_DynPistonPos", Support.DYN_BLOCKPOS.mm2m());
                    }


                }
                catch (Exception ex)
                {
                    Logger.Mylog(ex);
                }
            }
        }
    }

    internal static class PositionExtension
    {

        /// <summary>
        /// A null position becomes an interface point at the origin instead of throwing.
        /// </summary>
        internal static IPoint ToLiPoint(this Position pos)
        {
            if (pos != null)
            {
                return new Support.Classes.Point(pos.X, pos.Y, pos.Z);
            }
            else
            {
                return new Support.Classes.Point(0, 0, 0);
            }
        }
        /// <summary>
        /// Unlike ToLiPoint, there is no null check here, so a null position throws
        /// NullReferenceException.
        /// </summary>
        internal static Vector ToVector(this Position p)
        {
            return new Vector(p.X, p.Y, p.Z);
        }
    }

    internal static class VectorExtension
    {
        /// <summary>
        /// Multiplies each component by 0.001; for example, (1500, 0, -20) mm becomes (1.5, 0,
        /// -0.02) m. A null input returns a new default Vector.
        /// </summary>
        internal static Vector mm2m(this Vector v)
        {
            if (v != null)
            {
                return new Vector(v.X.mm2m(), v.Y.mm2m(), v.Z.mm2m());
            }
            else 
            {
                return new Vector();
            }
        }
        internal static Vector ToVector(this IPoint Point)
        {
            if (Point != null)
            {
                return new Vector(Point.X, Point.Y, Point.Z);
            }
            else 
            {
                return new Vector();
            }
        }
        /// <summary>
        /// A null input becomes an interface vector of (0, 0, 0).
        /// </summary>
        internal static IVector ToLiVector(this Vector v)
        {
            if (v != null)
            {
                return new Support.Classes.Vector(v.X, v.Y, v.Z);
            }
            else 
            {
                return new Support.Classes.Vector(0, 0, 0);
            }
        }
        /// <summary>
        /// No null check, so a null vector throws NullReferenceException.
        /// </summary>
        internal static Position ToPosition(this Vector v)
        {
            return new Position(v.X, v.Y, v.Z);
        }
    }

    static class LengthUnitConversions
    {
        /// <summary>
        /// The int is widened to double and passed to the double overload; for example, 1500 gives
        /// 1.5.
        /// </summary>
        internal static double mm2m(this int mm)
        {
            return mm2m((double)mm);
        }
        internal static double m2mm(this double m)
        {
            return (m * 1000.0);
        }
        internal static double mm2m(this double mm)
        {
            return (mm * 0.001);
        }
    }

    static class TemperatureConversions
    {
        /// <summary>
        /// Kelvin to Celsius; for example, 293.15 K gives about 20 °C.
        /// </summary>
        internal static double K2C(this double K)
        {
            return (K - 273.15);
        }
    }

    static class ForceUnitConversions
    {
        /// <summary>
        /// N2kN and kN2N undo each other; for example, 12.5 kN is 12500 N and 12500 N is 12.5 kN.
        /// </summary>
        internal static double N2kN(this double N)
        {
            return (N * 0.001);
        }
        internal static double kN2N(this double kN)
        {
            return (kN * 1000.0);
        }
    }

}
