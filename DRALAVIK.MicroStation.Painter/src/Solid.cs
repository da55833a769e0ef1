/*
 * Wraps one MicroStation element as a typed, named solid with an optional color override and
 * optional source geometry. Unite and Subtract combine two instances through the SmartSolid API.
 * The result replaces this instance's element, and the argument is emptied. Dispose does not
 * release anything in MicroStation; it only clears the element, the source data and the color, so
 * the instance reads as empty through HasValue. AsElement is the way out to drawing code, and it
 * stamps the color onto the element.
 */
using Bentley.Interop.MicroStationDGN;
using Dravarix.Habitus.Model.Catalogs;
using Dravarix.Habitus.Model.Primitives;
using Dravarix.Dralavik.Constructor;
using DRALAVIK.MicroStation.Painter.Extensions;
using DRALAVIK.Support.Interface;
using System;
using System.Linq;
using System.Reflection;

namespace DRALAVIK.MicroStation.Painter {
    public class Solid : IDisposable {

        /// <summary>
        /// Sentinel meaning "no color override"; AsElement leaves the element's own color untouched
        /// while Color holds this value.
        /// </summary>
        public static readonly int INVALID_COLOR = -1;

        public string Type { get; private set; }
        public string Name { get; private set; }

        public int Color { get; set; } = INVALID_COLOR;

        private Element Element { get; set; }

        public bool HasValue {
            get { return Element != null; }
        }

        /// <summary>
        /// Returns the element as a smart solid. A non-smart element is converted, and if
        /// conversion yields several pieces they are united one by one into a single solid. Returns
        /// null when there is no element.
        /// </summary>
        private SmartSolidElement SmartSolidElement {
            get {
                if (Element == null) {
                    return null;
                }
                if (Element.IsSmartSolidElement) {
                    return Element.AsSmartSolidElement;
                }
                ElementEnumerator ee = BentleyInteropClasses.ComApp.SmartSolid.ConvertToSmartSolidElement(Element);
                ee.MoveNext();
                SmartSolidElement result = ee.Current.AsSmartSolidElement;
                while (ee.MoveNext()) {
                    result = BentleyInteropClasses.ComApp.SmartSolid.SolidUnion(result, ee.Current.AsSmartSolidElement);
                }
                return result;
            }
        }

        /// <summary>
        /// Sets the stored color directly on the held element before returning the same element, so
        /// the override becomes part of the element whenever it is read here.
        /// </summary>
        public Element AsElement {
            get {
                Element result = Element;
                if (Color != INVALID_COLOR) {
                    result.Color = Color;
                }
                return result;
            }

        }
        /// <summary>
        /// Geometry the solid was built from; Subtract reads it to recognise identical cylinders
        /// without calling the solid engine.
        /// </summary>
        public object SourceData { get; private set; }

        public String ConstructionName { get; set; }

        #region Constructor
        public Solid(string type, string name) {
            Type = type;
            Name = name;
        }

        public Solid(string type, string name, Element element, object sourceData = null) {
            Type = type;
            Name = name;
            Element = element;
            SourceData = sourceData;
        }
        #endregion

        #region Static

        /// <summary>
        /// Same result as the four-argument constructor without source data, limited to cell
        /// elements.
        /// </summary>
        internal static Solid FromCellElement(string type, string name, CellElement element) {
            Solid result = new Solid(type, name);
            result.Element = element;
            return result;
        }
        #endregion


        public override string ToString() {
            return "Solid/" + Type + "(" + Name + ")";
        }

        /// <summary>
        /// Combines the argument into this solid and returns this. If both have bodies, their
        /// colors must be equal, including both being INVALID_COLOR. The union then replaces this
        /// element, and the argument is disposed. If only the argument has a body, its element and
        /// color move over and its element is cleared. If the argument is empty, nothing changes.
        /// Exceptions are logged and rethrown.
        /// </summary>
        public Solid Unite(Solid solid) {
            Console.WriteLine(String.Format("{0}.{1}({2})", this, MethodBase.GetCurrentMethod().Name, solid));
            try {
                if (HasValue && solid.HasValue) {
                    if (Color != solid.Color) {
                        throw new Exception(String.Format("colors don't match on unite method ({0} != {1})", Color, solid.Color));
                    }
                    SmartSolidElement ss1 = SmartSolidElement;
                    SmartSolidElement ss2 = solid.SmartSolidElement;
                    if (!ss1.IsValid) {
                        throw new Exception("cannot unite two solids (first is invalid)");
                    }
                    if (!ss2.IsValid) {
                        throw new Exception("cannot unite two solids (second is invalid)");
                    }
                    SmartSolidElement ss = BentleyInteropClasses.ComApp.SmartSolid.SolidUnion(ss1, ss2);
                    Element = ss ?? throw new Exception("cannot unite two solids");
                    solid.Dispose();
                } else if (Element == null && solid.HasValue) {
                    Element = solid.Element;
                    solid.Element = null;
                    Color = solid.Color;
                }
            } catch (Exception e1) {
                Console.WriteLine(String.Format("{0}.{1}({2}) Exception: {3}", this, MethodBase.GetCurrentMethod().Name, solid, e1));
                throw;
            }
            if (Element != null && !Element.IsValid) {
                throw new Exception("Solid.Unite: resulting element is not valid!");
            }
            return this;
        }

        /// <summary>
        /// Removes the argument's body from this solid and returns this. If either solid is empty,
        /// this is returned unchanged. Unlike Unite, exceptions are only logged, and the validity
        /// check on the resulting element runs afterwards.
        /// </summary>
        public Solid Subtract(Solid solid) {
            Console.WriteLine(String.Format("{0}.{1}({2})", this, MethodBase.GetCurrentMethod().Name, solid));
            try {
                if (!solid.HasValue) {
                    return this;
                }
                if (!HasValue) {
                    Console.WriteLine(String.Format("{0}.{1}({2}) Cannot subtract from a solid whithout a body", this, MethodBase.GetCurrentMethod().Name, solid));
                    return this;
                }
                // Subtracting a cylinder from an identical one, in either orientation, leaves
                // nothing. Both solids are emptied without calling SolidSubtract.
                if (SourceData is CylinderData sourceData) {
                    if (solid.SourceData is CylinderData solidData && sourceData.Matching(solidData)) {
                        solid.Dispose();
                        Dispose();
                        return this;
                    }
                }
                SmartSolidElement ss1 = SmartSolidElement;
                SmartSolidElement ss2 = solid.SmartSolidElement;
                if (!ss1.IsValid) {
                    throw new Exception("cannot subtract two solids (first is invalid)");
                }
                if (!ss2.IsValid) {
                    throw new Exception("cannot subtract two solids (second is invalid)");
                }
                SmartSolidElement ss = BentleyInteropClasses.ComApp.SmartSolid.SolidSubtract(ss1, ss2);
                Element = ss ?? throw new Exception("cannot subtract two solids");
                solid.Dispose();
            } catch (Exception e) {
                Console.WriteLine(String.Format("{0}.{1}({2}) Exception: {3}", this, MethodBase.GetCurrentMethod().Name, solid, e));
            }
            if (!Element.IsValid) {
                throw new Exception("Solid.Subtract: resulting element is not valid!");
            }
            return this;
        }


        #region IDisposable
        /// <summary>
        /// Resets to the state of the two-argument constructor: no element, no source data, no
        /// color.
        /// </summary>
        public void Dispose() {
            Element = null;
            SourceData = null;
            Color = INVALID_COLOR;
        }
        #endregion
    }
}
