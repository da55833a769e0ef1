/*
 * Imports supports in L3DX form either from files or from one content string, turning each parsed
 * record into an ISupport and announcing it through NewSupport. Build decides the path: non-empty
 * L3DXcontent means one conversion of that string, otherwise each entry of FileNames is read in
 * turn with progress events. Failures are caught per item and turned into log lines plus an
 * Exception event, so one bad file does not stop the rest.
 */
using DRALAVIK.Support.L3DX;
using DRALAVIK.Support.Importer.Interface;
using DRALAVIK.Support.Interface;
using System;
using System.IO;

namespace DRALAVIK.Support.L3DX
{
	internal class Importer : IImporter, IFactory
	{
		public event EventProcessing Processing;

		public event EventFinished Finished;

		public event EventUnsupportedVersion UnsupportedVersion;

		public event EventSupport NewSupport;

		public event EventHint Hint;

		public event EventLog Log;

		public event EventException Exception;

		/// <summary>
		/// Empty by default, which is how Build tells a file-based importer from a content-based
		/// one.
		/// </summary>
		public string L3DXcontent { get; set; } = "";

		public Importer(string[] filenames)
		{
			FileNames = filenames;
		}
		public Importer(string L3DXcontent)
		{
			// Rejecting empty content here keeps Build from falling back to Read, where FileNames
			// would be null.
			if (string.IsNullOrEmpty(L3DXcontent))
				throw new Exception("L3DXcontent is null or empty");
			this.L3DXcontent = L3DXcontent;
		}
		#region IFactory
		public string[] FileNames { get; set; }
		public void Build()
		{
			if (!string.IsNullOrEmpty(L3DXcontent)) { ConvertL3DXContent(); }
			else { Read(); }
		}
		#endregion
		public void ConvertL3DXContent()
		{
			try
			{
				LICADDATA licaddata = LICADDATA.FromL3dXcontent(L3DXcontent);
				// A null result is logged as a failure, with the content echoed, but raises no
				// Exception event.
				if (licaddata != null)
				{
					ISupport support = licaddata.ToISupport();
					NewSupport?.Invoke(support);
					Log?.Invoke("====================================================================================================================");
					Log?.Invoke($"== Successfull imported L3DX content: ");
					Log?.Invoke("====================================================================================================================");
				}
				else
				{
					Log?.Invoke("====================================================================================================================");
					Log?.Invoke("== Failed to import L3DX content:");
					Log?.Invoke(L3DXcontent ?? "");
					Log?.Invoke("====================================================================================================================");
				}
			}
			catch (Exception exception)
			{
				Log?.Invoke("====================================================================================================================");
				Log?.Invoke($"== Failed to import L3DX content: ");
				Log?.Invoke(L3DXcontent ?? "");
				Log?.Invoke("====================================================================================================================");
				Exception?.Invoke(exception);
			}
		}
		internal void Read()
		{
			int i = 0;
			foreach (string filename in FileNames)
			{
				i++;
				// The index is 1-based, so the third of five files reports (3, 5, name).
				Processing?.Invoke(i, FileNames.Length, filename);
				Read(filename);
			}
			// Reports the number of files attempted, not the number imported successfully.
			Finished?.Invoke(FileNames.Length);
		}
		internal void Read(string filename)
		{
			try
			{
				LICADDATA licaddata = LICADDATA.FromL3dX(new FileInfo(filename));
				if (licaddata != null)
				{
					ISupport support = licaddata.ToISupport();
					// NewSupport fires before the export copy is written, so an error while
					// writing it still leaves the support delivered but logs the file as failed.
					NewSupport?.Invoke(support);
					Log?.Invoke("====================================================================================================================");
					Log?.Invoke($"== Successfull imported file: " + filename);
					Log?.Invoke("====================================================================================================================");

					// Writes a copy next to the source with "_exported" before the extension, e.g.
					// "C:\data\a.l3dx" becomes "C:\data\a_exported.l3dx".
					string exportFilename = Path.Combine(Path.GetDirectoryName(filename) ,Path.GetFileNameWithoutExtension(filename) + "_exported" + Path.GetExtension(filename));
					licaddata.ToL3dX(exportFilename);
				}
				else
				{
					Log?.Invoke("====================================================================================================================");
					Log?.Invoke($"== Failed to import file: " + filename + " - Could not find LICADDATA object data");
					Log?.Invoke("====================================================================================================================");
				}
			}
			catch (Exception exception)
			{
				Log?.Invoke("====================================================================================================================");
				Log?.Invoke($"== Failed to import file: " + filename);
				Log?.Invoke("====================================================================================================================");
				Exception?.Invoke(exception);
			}
		}
	}
}
