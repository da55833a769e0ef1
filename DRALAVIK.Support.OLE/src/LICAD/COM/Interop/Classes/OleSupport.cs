using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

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

    internal abstract class OleSupport : COMwrapper, Interfaces.IOleSupport
    {
        /// <summary>
        /// Sub-objects below are read once and cached for the life of this wrapper.
        /// </summary>
        private Interfaces.IOlePartList _PartList = null;
        private Interfaces.IOlePipe _Pipe = null;
        private Interfaces.IOleConnectionPointCollection _BuildingConnectionPoints = null;
        private Interfaces.IOleSupportHeightCollection _InternalHeights = null;


        public OleSupport(Object COMobject) :
            base(COMobject)
        { 
        }


        /// <summary>Used to create an OlePartList object. Implementation is differrent for OLE 9 and OLE 10.1</summary>
        protected abstract Interfaces.IOlePartList NewOlePartList([CallerMemberName]String PropertyName = "");

        /// <summary>Position vector if the hanger part element ",..1" is pointing into the z-coordinate system of the hanger</summary>
        public abstract Interfaces.IOlePoint zDirection { get; }

        /// <summary>Absolute path of local project database on the computer with the running LICAD</summary>
        public abstract String ProjectDatabasePath { get; }

        /// <summary>ID of current project</summary>
        public abstract UInt64 ProjectID { get; }

        /// <summary>Hanger base load, if the 'active trigger' or the 'active projection trigger' is turned on</summary>
        /// <remarks>(V9.04 / 10.04) for hydraulic snubber, value of this property is used for changing the hanger load, if Autoload is active</remarks>
        public abstract Double HydroLoad { get; }

        /// <summary>Working range of the hanger</summary>
        /// <remarks>Property value in model points = ground base 10cm into main drawing. Property value will be generated from hanger part list for every "not normal working conditon". Can be set in part list by the values ",..94", ",..95", ",..96", ",..97", ",..98"</remarks>
        public abstract Double WorkingRange { get; }



        /// <summary>Table of components</summary>
        public Interfaces.IOlePartList PartList
        {
            get
            {
                // The list type comes from the version subclass, so the cached list always matches
                // the server version.
                if (_PartList == null)
                    _PartList = NewOlePartList();
                return _PartList;
            }
        }
        
        /// <summary>Number of configuration changes of hanger</summary>
        public Int32 ConfigurationNumber
        {
            get
            {
                return GetIntPropertyValue();
            }
        }

        /// <summary>Main drawing number</summary>
        public Int64 LicadDrwNo
        {
            get
            {
                try
                {
                    // Any failure to read or convert the number gives 0, so 0 also means the value
                    // was not available.
                    return Convert.ToInt64(GetPropertyValue());
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }

        /// <summary>Position mark of hanger</summary>
        /// <remarks>Not installed on hanger in drawing database. If exists in model point coordinates on any drawing (not to attribute of OleSupport, but to attributes of OleSupportLabel)</remarks>
        public String HangerMarkNo
        {
            get
            {
                return GetStringPropertyValue() ?? "";
            }
        }

        /// <summary>Summarized hanger hot load of "active" and "preset" loads</summary>
        public Double HotLoad
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        /// <summary>'true' if hanger input load is a 'hot load'. hanger movement caused by thermal expansion.</summary>
        public Boolean InputLoadIsHotLoad
        {
            get
            {
                return GetBoolPropertyValue();
            }
        }

        /// <summary>Pipe attributes</summary>
        public Interfaces.IOlePipe Pipe
        {
            get
            {
                // The pipe is wrapped once; its own cached orientation and movement then live as
                // long as this support wrapper.
                if (_Pipe == null)
                    _Pipe = new OlePipe(GetPropertyValue());
                return _Pipe;
            }
        }

        /// <summary>Hanger cold load</summary>
        public Double ColdLoad
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        /// <summary>Hanger height</summary>
        public Int32 Height
        {
            get
            {
                return GetIntPropertyValue();
            }
        }

        /// <summary>Hanger customer number</summary>
        public String CustomerDrawingNumber
        {
            get
            {
                return GetStringPropertyValue() ?? "";
            }
        }

        /// <summary>Hanger three-dimensional movement</summary>
        public Double Movement3D
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        /// <summary>Hanger 'preset position' (cold setting)</summary>
        public Double PresetPosition
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        /// <summary>Hanger spring rate</summary>
        public Double SpringRate
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        /// <summary>Hanger revision number</summary>
        /// <remarks>hanger 'drawing number revision letter' (Ä)</remarks>
        public Int32 RevisionNumber
        {
            get
            {
                return GetIntPropertyValue();
            }
        }

        /// <summary>Hanger center plane width</summary>
        /// <remarks>(CAD modell)</remarks>
        public Double Width
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        /// <summary>Hanger center plane width</summary>
        public Double WidthDB
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        /// <summary>List of considered construction connections</summary>
        public Interfaces.IOleConnectionPointCollection BuildingConnectionPoints
        {
            get
            {
                if (_BuildingConnectionPoints == null)
                    _BuildingConnectionPoints = new OleConnectionPointCollection(GetPropertyValue());
                return _BuildingConnectionPoints;
            }
        }
        
        /// <summary>Used catalog (G = german / E = english)</summary>
        public String UsedCatalog
        {
            get
            {
                return GetStringPropertyValue() ?? "";
            }
        }

        /// <summary>Hanger force direction deviation (0% or 15%)</summary>
        public Int32 ForceDeviation
        {
            get
            {
                return GetIntPropertyValue();
            }
        }

        /// <summary>Hanger thermic dynamic load in normal thermal conditon</summary>
        public Double DYN_LOAD_Hnormal
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        /// <summary>Hanger thermic dynamic load in hot thermal conditon</summary>
        public Double DYN_LOAD_Hemergency
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        /// <summary>Hanger thermic dynamic load in fault thermal conditon</summary>
        public Double DYN_LOAD_Hfaulted
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        /// <summary>Thermic dynamic system stiffness in compression for add alternative hanger load</summary>
        public Double DYN_WEG_POS
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        /// <summary>Thermic dynamic system stiffness in tension for add alternative hanger load</summary>
        public Double DYN_WEG_NEG
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        /// <summary>Thermic dynamic system stiffness in lateral for add alternative hanger load</summary>
        public Double DYN_WEG_LAT
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        /// <summary>Thermal dynamic system stiffness in lateral for reaction hanger load</summary>
        public Double DYN_WEG_HOR
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        /// <summary>Hanger thermic dynamic travel</summary>
        public Double DYN_TRAVEL
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        /// <summary>Hanger preset load</summary>
        public Double PresetLoad
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        /// <summary>Hanger input load</summary>
        public Double InputLoad
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        /// <summary>Hanger thermic dynamic block value</summary>
        public Double DYN_BLOCKPOS
        {
            get
            {
                return GetDoublePropertyValue();
            }
        }

        /// <summary>Internal heights value, calculated for every preset load in every working condition</summary>
        public Interfaces.IOleSupportHeightCollection InternalHeights
        {
            get
            {
                // The height collection is cached like the other sub-objects and is not refreshed
                // if the server replaces it.
                if (_InternalHeights == null)
                    _InternalHeights = new OleSupportHeightCollection(GetPropertyValue());
                return _InternalHeights;
            }
        }
    }


    /// <summary>
    /// Base for the servers without the newer members; they return fixed values in place of reading
    /// the server.
    /// </summary>
    internal abstract class OleSupportOld : OleSupport
    {
        public OleSupportOld(Object COMobject) :
            base(COMobject)
        { 
        }

        public override Double HydroLoad
        {
            get
            {
                // NaN, not 0, marks the value as missing, so callers must test with Double.IsNaN
                // because NaN never equals itself.
                return Double.NaN;
            }
        }

        public override String ProjectDatabasePath
        {
            get
            {
                //arbeitet in Version 10.01
                return null;
            }
        }

        public override Double WorkingRange
        {
            get
            {
                //arbeitet in Version 10.01
                return Double.NaN;
            }
        }

        public override Interfaces.IOlePoint zDirection
        {
            get
            {
                //arbeitet in Version 10.01
                return null;
            }
        }

        /// <summary>ple rückgabe von OLE 10.01</summary>
        /// <remarks>ProjektID als korrekte ID OLE10.08</remarks>
        public override UInt64 ProjectID
        {
            get
            {
                // 0 stands for no project ID on these versions.
                return 0;
            }
        }
    }


    internal class OleSupportV9 : OleSupportOld
    {
        public OleSupportV9(Object COMobject) :
            base(COMobject)
        { 
        }

        /// <summary>
        /// The parameter has no CallerMemberName here, but the attribute on the abstract
        /// declaration still fills in the caller's name when called through the base.
        /// </summary>
        protected override Interfaces.IOlePartList NewOlePartList(String PropertyName = "")
        {
            return new OlePartListV9(GetPropertyValue(PropertyName));
        }
    }


    internal class OleSupport_RS : OleSupportOld
    {
        public OleSupport_RS(Object COMobject) :
            base(COMobject)
        { 
        }

        protected override Interfaces.IOlePartList NewOlePartList(String PropertyName = "")
        {
            return new OlePartList_RS(GetPropertyValue(PropertyName));
        }
    }


    internal class OleSupport_RS_EN : OleSupportOld
    {
        public OleSupport_RS_EN(Object COMobject) :
            base(COMobject)
        { 
        }

        protected override Interfaces.IOlePartList NewOlePartList(String PropertyName = "")
        {
            return new OlePartList_RS_EN(GetPropertyValue(PropertyName));
        }
    }


    internal class OleSupportV10 : OleSupport
    {
        private Interfaces.IOlePoint _zDirection = null;

        public OleSupportV10(Object COMobject) :
            base(COMobject)
        { 
        }

        /// <summary>Hanger base load, if the 'active trigger' or the 'active projection trigger' is turned on</summary>
        /// <remarks>(V9.04 / 10.04) for hydraulic snubber, value of this property is used for changing the hanger load, if Autoload is active</remarks>
        public override Double HydroLoad
        {
            get
            {
                // Uses the OrDefault read so a server lacking the member gives a default instead
                // of failing.
                return GetDoublePropertyValueOrDefault();
            }
        }

        /// <summary>Absolute path of local project database on the computer with the running LICAD</summary>
        public override String ProjectDatabasePath
        {
            get
            {
                // Unlike most strings this can return null; it is not turned into an empty string.
                return GetStringPropertyValue();
            }
        }

        /// <summary>Working range of the hanger</summary>
        public override Double WorkingRange
        {
            get
            {
                return GetDoublePropertyValueOrDefault();
            }
        }

        /// <summary>Position vector if the hanger part element ",..1" is pointing into the z-coordinate system of the hanger</summary>
        public override Interfaces.IOlePoint zDirection
        {
            get
            {
                if (_zDirection == null)
                    _zDirection = new OlePoint(GetPropertyValue());
                return _zDirection;
            }
        }

        /// <summary>ID of current project</summary>
        public override UInt64 ProjectID
        {
            get
            {
                // The nullable cast lets a null from the server become 0, but a boxed value of
                // another integer type makes the cast throw.
                return ((UInt64?)GetPropertyValue()).GetValueOrDefault();
            }
        }

        /// <summary>Used to create an OlePartList object. Implementation is differrent for OLE 9 and OLE 10.1</summary>
        protected override Interfaces.IOlePartList NewOlePartList([CallerMemberName]String PropertyName = "")
        {
            return new OlePartListV10(GetPropertyValue(PropertyName));
        }
    }


    internal class OleSupportHeightCollection : COMwrapper, Interfaces.IOleSupportHeightCollection
    {
        internal OleSupportHeightCollection(Object COMobject) :
            base(COMobject)
        { 
        }
        
        public Int32 ItemCount
        {
            get
            {
                // Direct cast, so a null or non-int count throws here.
                return (int)GetPropertyValue();
            }
        }

        public Double Item(Int32 Index)
        {
            // The index goes to the server unchanged; its range is checked only by the server.
            return GetDoublePropertyValue(Index);
        }
    }
}
