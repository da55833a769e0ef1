/*
 * Presents a list of IPart as an OLE part list without copying the list.
 */
using System;
using System.Collections.Generic;

using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.LICAD.COM.Interop.Classes.Converters
{
    internal class PartListX : Interfaces.IOlePartList //  List<PartX>
    {
        List<IPart> fPartList;

        /// <summary>
        /// Each access builds a fresh PartX from the stored part.
        /// </summary>
        public Interfaces.IOlePart this[int Index] => new PartX(fPartList[Index]);

        public int ItemCount => fPartList.Count;

        public PartListX(List<IPart> pf) => fPartList = pf;
    }
}
