namespace DRALAVIK.AutoCAD.Plugin;

/// <summary>
/// Delegate type for log message events
/// </summary>
/// <param name="message"></param>
public delegate void EventLog(string message);
