namespace DRALAVIK.Support.Importer.Interface
{
	public delegate void EventProcessing(int current, int all, string filename);
	public delegate void EventFinished(int sum);
	public delegate void EventUnsupportedVersion(string version, string filename);

	/// <summary>
	/// The file-level events of an importer; supports, hints, log lines and exceptions come through
	/// IFactory.
	/// </summary>
	public interface IImporter
	{
		event EventProcessing Processing;
		event EventFinished Finished;
		event EventUnsupportedVersion UnsupportedVersion;
	}
}
