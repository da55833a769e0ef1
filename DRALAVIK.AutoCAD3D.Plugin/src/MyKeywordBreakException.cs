using System;

namespace DRALAVIK.AutoCAD3D.Plugin
{
    /// <summary>
    /// Represents if user press ESC
    /// </summary>
    public class MyKeywordBreakException : Exception
    {
        /// <summary>
        /// It has no message or data; only the exception type signals the break.
        /// </summary>
        public MyKeywordBreakException() { }
    }
}
