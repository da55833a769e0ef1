using System.Windows;
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.Support.L3D
{
    /// <summary>
    /// event is risen after scan is done and the passed support object is in its final shape.
    /// this further allows final corrections to the support object
    /// </summary>
    /// <param name="support"></param>
    public delegate void EventScanPostProcessing(DRALAVIK.Support.Classes.Support support);

    /// <summary>
    /// Scan returns the finished support; Hint and Log report progress and problems while reading.
    /// </summary>
    internal interface IReader
    {
        // all events
        event DRALAVIK.Support.Interface.EventHint Hint;
        event DRALAVIK.Support.Interface.EventLog Log;
        // all methods
        DRALAVIK.Support.Interface.ISupport Scan();
    }
}
