using System;
using System.Runtime.InteropServices;

namespace DRALAVIK.MicroStation.AddIn
{
    /// <summary>
    /// Declaration for the native MicroStation model function, like those in MdlUnits.
    /// </summary>
    static class MdlModelRef
    {
        /// <summary>
        /// Writes the master unit of the model into unitInfoP and returns a status code; MdlUnits.SUCCESS on
        /// success.
        /// </summary>
        [DllImport("stdmdlbltin.dll", EntryPoint = "mdlModelRef_getMasterUnit", CallingConvention = CallingConvention.StdCall)]
        internal extern static Int32 GetMasterUnit(Int32 modelRef, ref MdlUnits.UnitInfo unitInfoP);
    }
}
