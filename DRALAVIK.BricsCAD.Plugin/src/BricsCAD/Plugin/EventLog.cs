namespace DRALAVIK.BricsCAD.Plugin
{
    /// <summary>
    /// provides LogMessage Delegate
    /// </summary>
    /// <param name="message"></param>
    public delegate void EventLog(string message);
}
