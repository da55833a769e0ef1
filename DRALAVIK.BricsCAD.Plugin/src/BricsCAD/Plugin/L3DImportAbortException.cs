/*
 * An exception whose message is given at construction and which can only be created inside this
 * assembly; the L3D import throws it to stop.
 */
using System;

namespace DRALAVIK.BricsCAD.Plugin
{
	public class L3DImportAbortException : Exception
	{
		internal L3DImportAbortException(string message) : base(message) { }
	}
}
