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

    internal abstract class OlePartList : COMwrapper, Interfaces.IOlePartList
    {
        /// <summary>
        /// Each version list returns its own part wrapper, so the part type always matches the
        /// server version of the list.
        /// </summary>
        public abstract Interfaces.IOlePart this[Int32 Index] { get; }

        public OlePartList(Object ComObject) :
            base(ComObject)
        { 
        }

        /// <summary>Number of chain elements</summary>
        public Int32 ItemCount
        {
            // Callers should use this count as the bound for the indexer; the indexer itself
            // checks no range.
            get
            {
                return GetIntPropertyValue();
            }
        }
    }


    internal class OlePartListV9 : OlePartList
    {
        public OlePartListV9(Object comobject) :
            base(comobject)
        { 
        }

        public override Interfaces.IOlePart this[Int32 index]
        {
            get
            {
                // The index is passed to the server's "item" member unchanged, so whether it
                // starts at 0 or 1 is set by the server.
                return new OlePartV9(GetPropertyValue(index, "item"));
            }
        }
    }


    internal class OlePartListV10 : OlePartList
    {
        public OlePartListV10(Object comobject) :
            base(comobject)
        { 
        }

        public override Interfaces.IOlePart this[Int32 index]
        {
            get
            {
                // A new part wrapper is made on every index access, so repeated reads of one index
                // give distinct objects.
                return new OlePartV10(GetPropertyValue(index, "item"));
            }
        }
    }


    internal class OlePartList_RS : OlePartList
    {
        public OlePartList_RS(Object comobject) :
            base(comobject)
        { 
        }

        public override Interfaces.IOlePart this[Int32 index]
        {
            get
            {
                return new OlePart_RS(GetPropertyValue(index, "item"));
            }
        }
    }


    internal class OlePartList_RS_EN : OlePartList
    {
        public OlePartList_RS_EN(Object comobject) :
            base(comobject)
        { 
        }

        public override Interfaces.IOlePart this[Int32 index]
        {
            get
            {
                return new OlePart_RS_EN(GetPropertyValue(index, "item"));
            }
        }
    }
}
