/*
 * Public exception that only this assembly can construct; it is thrown after an L3D import failure
 * has been reported.
 */
using System;

namespace DRALAVIK.AutoCAD.Plugin
{
    public class L3DImportAbortException : Exception
    {
        internal L3DImportAbortException(string message) : base(message)
        { }
    }
}
