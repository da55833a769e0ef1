/*
 * Front-end importer that picks a concrete importer from the given file names, or from files
 * chosen in an open-file dialog, then forwards every event subscription and the Build call to it.
 * The choice is fixed in the constructor: .l3dx files win, else .l3d files, else a no-file
 * importer that reports zero. Handlers must be attached before Build, since the inner importer
 * raises its events while building.
 */
using DRALAVIK.Support.Importer.Interface;
using DRALAVIK.Support.Interface;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DRALAVIK.Support.Importer
{
	public class Importer : IImporter, IFactory
	{
		/// <summary>
		/// Assigned in every constructor, so the event accessors below forward to it without null
		/// checks.
		/// </summary>
		private readonly IImporter InternalImporter = null;

		public event EventProcessing Processing
		{
			add { InternalImporter.Processing += value; }
			remove { InternalImporter.Processing -= value; }
		}
		public event EventUnsupportedVersion UnsupportedVersion
		{
			add { InternalImporter.UnsupportedVersion += value; }
			remove { InternalImporter.UnsupportedVersion -= value; }
		}
		public event EventHint Hint
		{
			add { ((IFactory)InternalImporter).Hint += value; }
			remove { ((IFactory)InternalImporter).Hint -= value; }
		}
		public event EventLog Log
		{
			add { ((IFactory)InternalImporter).Log += value; }
			remove { ((IFactory)InternalImporter).Log -= value; }
		}
		public event EventException Exception
		{
			add { ((IFactory)InternalImporter).Exception += value; }
			remove { ((IFactory)InternalImporter).Exception -= value; }
		}
		public event EventSupport NewSupport
		{
			add { ((IFactory)InternalImporter).NewSupport += value; }
			remove { ((IFactory)InternalImporter).NewSupport -= value; }
		}

		public event EventFinished Finished
		{
			add { InternalImporter.Finished += value; }
			remove { InternalImporter.Finished -= value; }
		}
		/// <param name="filenames">the files to process. Can be null, in that case the user selects them in a dialog.</param>
		public Importer(string[] filenames = null, bool addMissingNuts = false)
		{
			// Filter has to be set before SelectFiles runs, because SelectFiles hands it to the
			// dialog.
			Filter = "DRALAVIK support 3D information files (*.l3dx)|*.l3dx|Old DRALAVIK support 3D information files (*.l3d)|*.l3d";
			// A null or empty list opens the dialog; cancelling it returns an empty array, which
			// leads to the no-file importer.
			if (filenames == null || filenames.Length <= 0) { filenames = SelectFiles(); }

			// Extensions are compared without regard to case, so "A.L3D" counts; other extensions
			// are dropped, and when both kinds appear the .l3d files and addMissingNuts are
			// ignored.
			string[] fileNames_L3D = filenames?.Where(fn => System.IO.Path.GetExtension(fn).Equals(".l3d", System.StringComparison.InvariantCultureIgnoreCase)).ToArray() ?? new string[] { };
			string[] fileNames_L3DX = filenames?.Where(fn => System.IO.Path.GetExtension(fn).Equals(".l3dx", System.StringComparison.InvariantCultureIgnoreCase)).ToArray() ?? new string[] { };
			if (fileNames_L3DX.Length > 0) { InternalImporter = new L3DX.Importer(fileNames_L3DX); }
			else if (fileNames_L3D.Length > 0) { InternalImporter = new L3D.Importer(fileNames_L3D, addMissingNuts); }
			else InternalImporter = new NoFile.Importer();
		}
		public Importer(string L3DXcontent)
		{
			InternalImporter = new L3DX.Importer(L3DXcontent);
		}
		#region IFactory
		public string Filter { get; set; }
		public string Path { get; set; }
		public void Build()
		{
			((IFactory)InternalImporter).Build();
		}
		#endregion
		internal string[] SelectFiles()
		{

			OpenFileDialog dialog = new OpenFileDialog() { FileName = "", Filter = Filter, Multiselect = true };
			try
			{
				if (!string.IsNullOrEmpty(Path)) { dialog.InitialDirectory = Path; }
			}
			catch { }
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				// With several files selected, FileName is the first path, so Path keeps its
				// folder as the start folder for a later dialog.
				Path = System.IO.Path.GetDirectoryName(dialog.FileName);
				return dialog.FileNames;
			}
			else return new string[] { };
		}

	}
}
