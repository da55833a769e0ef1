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

    public class OleLocalProjectInfo : OleBaseProjectInfo, Interfaces.ILocalOleProjectInfo
    {
        /// <summary>
        /// Creating this class on a server that is not the 2020 line throws in the base
        /// constructor.
        /// </summary>
        internal OleLocalProjectInfo(String OleServer) : base(OleServer, "Licad10ProjectDatabaseLocal")
        {
        }

        internal OleLocalProjectInfo(object COMobject) : base(COMobject)
        {
        }

        public String Directory
        {
            get
            {
                // The folder is kept in the shared name property; null reads as an empty string.
                return Name ?? "";
            }
            set
            {
                Name = value;
            }
        }
    }


    public class OleRemoteProjectInfo : OleBaseProjectInfo, Interfaces.IRemoteOleProjectInfo
    {
        internal OleRemoteProjectInfo(String OleServer) : base(OleServer, "Licad10ProjectDatabaseRemote")
        {
        }

        internal OleRemoteProjectInfo(object COMobject) : base(COMobject)
        {
        }

        public String Host
        {
            get
            {
                return GetStringPropertyValue() ?? "";
            }
            set
            {
                SetPropertyValue(value);
            }
        }

        public UInt16 Port
        {
            get
            {
                // The server holds the port as text; an empty, null or out-of-range text such as
                // "70000" makes the parse throw.
                return UInt16.Parse(GetStringPropertyValue());
            }
            set
            {
                // Written back as text to match how the getter reads it.
                SetPropertyValue(value.ToString());
            }
        }

        public String Database
        {
            get
            {
                return Name ?? "";
            }
            set
            {
                Name = value;
            }
        }
    }


    public class OleBaseProjectInfo : COMwrapper, Interfaces.IBaseOleProjectInfo
    {
        protected OleBaseProjectInfo(String OleServer, String ClassName) : 
            base(OleServer, ClassName)
        {
            // The class is created on the server first and only then is the version checked, so
            // the throw comes after the base constructor has run.
            if (!OleLicad.IsLicad2020(OleServer))
            {
                throw new Exception("class " + ClassName + " not available on ole server " + OleServer);
            }
        }

        internal OleBaseProjectInfo(Object COMobject) :
            base(COMobject)
        {
        }

        public Int32? ProjectID
        {
            get
            {
                // Uses the server member "CurrentProject" by name; a null from the server gives a
                // null ID.
                return (int?)GetPropertyValue("CurrentProject");
            }
            set
            {
                SetPropertyValue(value, "CurrentProject");
            }
        }

        /// <summary>
        /// Protected so each subclass can expose it under its own meaning, folder or database name.
        /// </summary>
        protected String Name
        {
            get
            {
                return GetStringPropertyValue();
            }
            set
            {
                SetPropertyValue(value);
            }
        }
    }
}
