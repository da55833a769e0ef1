/*
 * Declares a per-support callback and a reader contract whose Scan yields an ISupport, reporting
 * hints and log lines.
 */
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.Support.L3D
{
	public delegate void EventScanPostProcessing(DRALAVIK.Support.Classes.Support support);
	internal interface IReader
    {
        event EventHint Hint;
        event EventLog Log;
        ISupport Scan();
    }
}
