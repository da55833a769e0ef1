/*
 * Exception subtype with a message-only constructor and one that also keeps the causing inner
 * exception.
 */
using System;

namespace DRALAVIK.Support.OLE
{
    public class LicadException : Exception
    {
        public LicadException(string message) : base(message)
        {
        }

        public LicadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
