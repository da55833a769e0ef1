/*
 * Exception raised by the plug-in that carries only a message.
 */
using System;

namespace DRALAVIK.S3D.Plugin
{
    class PluginException : Exception
    {
        internal PluginException(string message) : base(message) { }
    }
}
