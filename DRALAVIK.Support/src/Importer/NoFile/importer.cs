/*
 * Fallback importer chosen when no importable file was given: Build only logs that nothing is to
 * be imported and reports Finished with a count of zero, raising no other event.
 */
using DRALAVIK.Support.Importer.Interface;
using DRALAVIK.Support.Interface;
namespace DRALAVIK.Support.Importer.NoFile
{
	internal class Importer : IImporter, IFactory
	{
		public event EventFinished Finished;
		public event EventProcessing Processing;
        public event EventUnsupportedVersion UnsupportedVersion;
        public event EventSupport NewSupport;
		public event EventHint Hint;
		public event EventLog Log;
		public event EventException Exception;

		public Importer() { }
		public void Build()
		{
			Log?.Invoke("there are no files to import!");
			Finished?.Invoke(0);
		}
	}
}
