/*
 * Imports support descriptions from .l3d files. Build collects the file names, opening a
 * multi-select open-file dialog only when none were given, and Read then walks the files in order.
 * Processing is raised before each file and Finished after the last one. For each file, an L3DFile
 * loads the text and detects its versions, CreateReader chooses a reader from the detected LICAD
 * version, and the reader's Hint and Log events are relayed through this importer's own events.
 * Each scanned support is handed out through NewSupport; a failure on one file is logged and
 * raised as Exception, and the loop moves on to the next file.
 */
using DRALAVIK.LICAD;
using System;
using System.Windows.Forms;

using PartClass = DRALAVIK.Support.Classes.Part;
using PipeClass = DRALAVIK.Support.Classes.Pipe;
using PointClass = DRALAVIK.Support.Classes.Point;
using SupportClass = DRALAVIK.Support.Classes.Support;
using VectorClass = DRALAVIK.Support.Classes.Vector;
using VersionClass = DRALAVIK.Support.Classes.Version;

using IPipe = DRALAVIK.Support.Interface.IPipe;
using IPart = DRALAVIK.Support.Interface.IPart;
using ISupport = DRALAVIK.Support.Interface.ISupport;
using Hint = DRALAVIK.Support.Interface.Hint;
using EventHint = DRALAVIK.Support.Interface.EventHint;
using EventLog = DRALAVIK.Support.Interface.EventLog;
using EventException = DRALAVIK.Support.Interface.EventException;
using EventSupport = DRALAVIK.Support.Interface.EventSupport;
using IFactory = DRALAVIK.Support.Interface.IFactory;

namespace DRALAVIK.Support.L3D
{
    /** \addtogroup LITBL_3DData
    * @{
    */

    public class Importer : IFactory
    {
        public delegate void EventProcessing(int current, int all, string filename);
        public delegate void EventFinished(int sum);
        public delegate void EventUnsupportedVersion(string version, string filename);

        public event EventProcessing? Processing;
        public event EventFinished? Finished;
        public event EventUnsupportedVersion? UnsupportedVersion;
        public event EventHint? Hint;
        public event EventLog? Log;
        public event EventException? Exception;
        public event EventSupport? NewSupport;

        /// <summary>
        /// A null list becomes an empty array, which makes Build open the file dialog.
        /// addMissingNuts only decides whether the extra nut post-processing handler is attached to
        /// each reader.
        /// </summary>
        public Importer(string[]? filenames = null, bool addMissingNuts = false)
        {
            if (filenames == null)
            {
                filenames = new string[] { };
            }
            FileNames = filenames;
            Filter = "DRALAVIK support 3D information files (*.l3d)|*.l3d";
            AddMissingNuts = addMissingNuts;
        }

        public string Filter { get; set; }
        /// <summary>
        /// Holds the folder of the last dialog selection and is used as the dialog's start folder
        /// on the next SelectFiles call.
        /// </summary>
        public string Path { get; set; }
        public string[] FileNames { get; set; }
        private bool AddMissingNuts { get; set; }

        /// <summary>
        /// If the user cancels the dialog, FileNames stays empty and Read raises only Finished(0).
        /// </summary>
        public void Build()
        {

            if (FileNames.Length == 0)
            {
                SelectFiles();
            }

            Read();
        }

        internal void SelectFiles()
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog
            {
                FileName = "",
                Filter = Filter,
                Multiselect = true
            };

            // Cleared before the dialog is shown, so a cancelled dialog leaves nothing from an
            // earlier selection to read.
            FileNames = new string[] { };

            // Any error while setting the start folder is ignored, and the dialog then opens at
            // its default location.
            try
            {
                if (!string.IsNullOrEmpty(Path))
                {
                    openFileDialog1.InitialDirectory = Path;
                }
            }
            catch
            {
            }

            //Show the dialog.
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // FileName is the first selected file; its folder is remembered for the next
                // selection.
                Path = System.IO.Path.GetDirectoryName(openFileDialog1.FileName);
                FileNames = openFileDialog1.FileNames;
            }
        }

        internal void Read()
        {
            // read files
            int i = 0;
            // i counts from 1, so the first of three files is reported as Processing(1, 3, name).
            foreach (string filename in FileNames)
            {
                i++;

                Processing?.Invoke(i, FileNames.Length, filename);

                Read(filename);
            }

            // Reports how many files were attempted, including those that failed or had an
            // unsupported version.
            Finished?.Invoke(FileNames.Length);
        }

        internal void Read(string filename)
        {
            // Each file has its own try block, so an exception from loading, scanning,
            // post-processing or the final report ends only this file's import.
            try
            {
                L3DFile file = new L3DFile(filename);

                IReader reader = CreateReader(file);

                if (reader == null)
                {
                    UnsupportedVersion?.Invoke(file.L3D.ToString(), file.Filename);
                    return;
                }

                reader.Hint += new EventHint(Reader_Hint);
                reader.Log += new EventLog(Reader_Log);

                // Post-processing handlers can only be attached when the reader is a Reader; any
                // other IReader is scanned without them.
                Reader? rdr = reader as Reader;
                if (rdr != null)
                {
                    // Multicast handlers run in subscription order, so missing nuts are added
                    // before PostFix runs over the support.
                    if (AddMissingNuts) rdr.ScanPostProcessing += new EventScanPostProcessing(Reader_AddMissingNuts);
                    rdr.ScanPostProcessing += new EventScanPostProcessing(Reader_PostFix);
                }

                ISupport support = reader.Scan();
                // Raised only after a complete scan; a scan that throws never reaches this line.
                NewSupport?.Invoke(support);

                Log?.Invoke("====================================================================================================================");
                Log?.Invoke("== Successfull imported file: " + filename);
                Log?.Invoke("====================================================================================================================");

            }
            catch (Exception e)
            {
                Log?.Invoke("====================================================================================================================");
                Log?.Invoke("== Failed to import file: " + filename);
                Log?.Invoke("====================================================================================================================");
                Exception?.Invoke(e);
            }
        }

        void Reader_AddMissingNuts(SupportClass support)
        {
            support.AddMissingNuts();
        }

        void Reader_PostFix(SupportClass support)
        {
            support.PostFix();
        }


        void Reader_Log(string message)
        {
            Log?.Invoke(message);
        }

        void Reader_Hint(Hint hint)
        {
            Hint?.Invoke(hint);
        }

        /// <summary>
        /// Only the RS version string selects ReaderRS; every other detected version, including the
        /// unknown one, is read by the base Reader.
        /// </summary>
        internal IReader? CreateReader(L3DFile file)
        {
            if (file.LICAD_VERSION.Equals(Versions.LicadRS))
            {
                return new ReaderRS(file);
            }

            return new Reader(file);
        }
    }
    /** @} */
}
