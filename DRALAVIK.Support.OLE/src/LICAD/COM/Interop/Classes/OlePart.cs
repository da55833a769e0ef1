/*
 * Presents one part element of the COM server through IOlePart, reading each value through a
 * COMwrapper helper called with no property name. The abstract base holds the members common to
 * every server variant and leaves four of them (Weight, Material, No, L3D_BRT_DB) to subclasses.
 * OlePartOld answers those four with fixed values, and the V9, RS and RS_EN classes inherit that
 * behaviour. OlePartV10 reads them from the COM object instead. Point-valued properties wrap the
 * returned COM object in an OlePoint, and most string properties replace null with an empty
 * string.
 */
using System;
using System.Linq;

namespace DRALAVIK.LICAD.COM.Interop.Classes
{
    /* ****************
     * general explaination
     * all these classes (OlePart...) are used to wrap the original c# classes of the
     * com server. this was done, because dralavik wants to have a 'common code' that
     * runs on all licad versions. this common code is compiled with the
     * com server from version 9 and the com server from licad 10.1.
     * i.e. the code has no functionality that only exists with one of the com servers
     * all access to properties of the com server are done via the base class COMwrapper
     * 
     * ************************/

    internal abstract class OlePart : COMwrapper, Interfaces.IOlePart
    {
        /// <summary>
        /// Each subclass decides whether these values come from the server or are fixed, so shared
        /// code can call them on any variant without checking which one it holds.
        /// </summary>
        public abstract Double Weight { get; }
        public abstract System.String Material { get; }
        public abstract Int32 No { get; }
        public abstract Int32 L3D_BRT_DB { get; }



        /// <summary>
        /// The COM object is handed to COMwrapper, and every property read below goes through it.
        /// </summary>
        internal OlePart(Object COMobject) :
            base(COMobject)
        { 
        }

        public Interfaces.IOlePoint xDir
        {
            get
            {
                // No caching is done here, so every read builds a new OlePoint around whatever the
                // server returns; two reads give two distinct wrapper objects.
                return new OlePoint(GetPropertyValue());
            }
        }

        public Interfaces.IOlePoint yDir
        {
            get
            {
                return new OlePoint(GetPropertyValue());
            }
        }

        public Interfaces.IOlePoint zDir
        {
            get
            {
                return new OlePoint(GetPropertyValue());
            }
        }

        public System.String PartNo
        {
            get
            {
                // Callers never get null for PartNo, Description, Dimension or OrderPartNo,
                // because a missing value becomes "".
                return GetStringPropertyValue() ?? "";
            }
        }

        public System.Double E_Dim
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        public Interfaces.IOlePoint Position
        {
            get
            {
                return new OlePoint(GetPropertyValue());
            }
        }

        public System.String Description
        {
            get
            {
                return GetStringPropertyValue() ?? "";
            }
        }

        public System.String Dimension
        {
            get
            {
                return GetStringPropertyValue() ?? "";
            }
        }

        public System.String OrderPartNo
        {
            get
            {
                return GetStringPropertyValue() ?? "";
            }
        }

        public Int32 L3D_KIPP
        {
            get
            {
                return GetIntPropertyValue();
            }
        }

        public Int32 L3D_DREH90
        {
            get
            {
                return GetIntPropertyValue();
            }
        }

        public Int32 L3D_UANSCHL
        {
            get
            {
                return GetIntPropertyValue();
            }
        }

        public Double L3D_ROHR
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        public Int32 L3D_BRT
        {
            get
            {
                return GetIntPropertyValue();
            }
        }

        public Double L3D_X
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        public Double L3D_Y
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        public Double L3D_Z
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        public Int32 L3D_LG
        {
            get
            {
                return GetIntPropertyValue();
            }
        }

        /// <summary>
        /// support travel
        /// </summary>
        public Double ActTrvl
        {
            get
            {
                // ActTrvl, Length, WithLug, Width, DB_Width and Preset use the OrDefault helpers,
                // while the L3D_ and E_Dim values above use the plain helpers.
                return GetDoublePropertyValueOrDefault();
            }
        }

        /// <summary>
        /// support length
        /// </summary>
        public Double Length
        {
            get
            {
                return GetDoublePropertyValueOrDefault();
            }
        }

        public Boolean WithLug
        {
            get
            {
                return GetBoolPropertyValueOrDefault();
            }
        }

        public Double Width
        {
            get
            {
                return GetDoublePropertyValueOrDefault();
            }
        }

        public Double DB_Width
        {
            get
            {
                return GetDoublePropertyValueOrDefault();
            }
        }

        public Double Preset
        {
            get
            {
                return GetDoublePropertyValueOrDefault();
            }
        }
    }


    /// <summary>
    /// OlePartOld is the base for OlePartV9, OlePart_RS and OlePart_RS_EN, so all three share these
    /// fixed answers.
    /// </summary>
    internal class OlePartOld : OlePart
    {
        internal OlePartOld(Object COMobject) :
            base(COMobject)
        { 
        }
        /// <summary>
        /// A returned 0 here cannot be told apart from a real zero weight or number on a V10 part.
        /// </summary>
        public override Double Weight { get { return 0; } }
        /// <summary>
        /// Material is null on these variants rather than "", unlike the coalesced string
        /// properties of the base class.
        /// </summary>
        public override String Material { get { return null; } }
        public override Int32 No {  get { return 0; } }
        public override Int32 L3D_BRT_DB {  get { return 0; } }
    }


    /// <summary>
    /// OlePartV9 adds nothing to OlePartOld; it only gives OlePartListV9 its own type to create.
    /// </summary>
    internal class OlePartV9 : OlePartOld
    {
        internal OlePartV9(Object COMobject) :
            base(COMobject)
        { 
        }
    }


    /// <summary>
    /// OlePartV10 derives straight from OlePart, so its four variant-specific members are read from
    /// the server.
    /// </summary>
    internal class OlePartV10 : OlePart
    {
        internal OlePartV10(Object COMobject) :
            base(COMobject)
        { 
        }
        public override Double Weight {  get { return GetDoublePropertyValue(); } }
        /// <summary>
        /// The server value is passed through without null coalescing, so Material can still be
        /// null on V10.
        /// </summary>
        public override String Material {  get { return GetStringPropertyValue(); } }
        public override Int32 No {  get { return GetIntPropertyValue(); } }
        public override Int32 L3D_BRT_DB {  get { return GetIntPropertyValue(); } }
    }


    internal class OlePart_RS : OlePartOld
    {
        internal OlePart_RS(Object COMobject) :
            base(COMobject)
        { 
        }
    }


    internal class OlePart_RS_EN : OlePartOld
    {
        internal OlePart_RS_EN(Object COMobject) :
            base(COMobject)
        { 
        }
    }
}
