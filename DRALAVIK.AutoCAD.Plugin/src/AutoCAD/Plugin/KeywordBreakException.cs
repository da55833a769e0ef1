/*
 * Exception type that carries only the default message and no extra data.
 */
using System;

namespace DRALAVIK.AutoCAD.Plugin
{
    internal class KeywordBreakException : Exception
    {
        public KeywordBreakException()
        {

        }
    }
}
