/*
 * A parameterless exception type that carries no message or data of its own.
 */
using System;

namespace DRALAVIK.BricsCAD.Plugin
{
	internal class KeywordBreakException : Exception
	{
		public KeywordBreakException() { }
	}
}
