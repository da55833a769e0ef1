/*
 * Declares a callback type that receives one message string and returns nothing.
 */
namespace DRALAVIK.AutoCAD3D.Plugin
{
    public delegate void EventLog( string message );
}
