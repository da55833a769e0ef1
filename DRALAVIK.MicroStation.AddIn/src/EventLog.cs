namespace DRALAVIK.MicroStation.AddIn
{
    /// <summary>
    /// Delegate that represents a logging method
    /// </summary>
    /// <param name="message">Logging Message</param>
    public delegate void EventLog(string message);

}
