/*
 * Imports support definitions from L3D text files. For each file name, L3DFile reads the lines and
 * scans "$*" header records for the exporter and format versions. CreateReader then picks a reader
 * by the detected LICAD version, and the result of the reader's Scan is raised through NewSupport.
 * Reader hints and log messages are forwarded through this importer's own events. For the plain
 * Reader, the post-scan hooks run the optional missing-nut pass and then PostFix. Progress is
 * reported before each file and Finished after all of them, and a failing file is logged and
 * reported through Exception without stopping the rest.
 */
using System;
using System.Text;
using DRALAVIK.Support.Interface;
using System.IO;
using System.Text.RegularExpressions;

namespace DRALAVIK.Support.L3D
{
    internal class Importer : DRALAVIK.Support.Importer.Interface.IImporter, IFactory
    {
        public event DRALAVIK.Support.Importer.Interface.EventProcessing Processing;
        public event DRALAVIK.Support.Importer.Interface.EventFinished Finished;
        public event DRALAVIK.Support.Importer.Interface.EventUnsupportedVersion UnsupportedVersion;
        public event EventHint Hint;
        public event EventLog Log;
        public event EventException Exception;
        public event EventSupport NewSupport;

        /// <summary>
        /// AddMissingNuts defaults to off, so unless the caller asks for it, only PostFix is
        /// attached to post-processing.
        /// </summary>
        public Importer(string[] filenames, bool addMissingNuts = false)
        {
            FileNames = filenames;
            AddMissingNuts = addMissingNuts;
        }

        public string[] FileNames { get; set; }

        private bool AddMissingNuts { get; set; }

        public void Build()
        {
            Read();
        }

        /// <summary>
        /// worker counts from 1, so Processing reports (1, 3, name) for the first of three files.
        /// Finished gets the number of file names, not the number imported, because Read(filename)
        /// catches failures.
        /// </summary>
        internal void Read()
        {
            int worker = 0;

            foreach (string filename in FileNames)
            {
                worker++;

                Processing?.Invoke(worker, FileNames.Length, filename);

                Read(filename);
            }

            Finished?.Invoke(FileNames.Length);
        }

        internal void Read(string filename)
        {
            // Errors from reading, version detection, scanning and the handlers all land in the
            // catch below, so one bad file only produces the failure banner and an Exception
            // event.
            try
            {
                L3DFile @file = new L3DFile(filename);
                IReader reader = CreateReader(@file);

                if (reader == null)
                {
                    // Without a reader the file is skipped after its L3D version text and name are
                    // reported, and no banner is logged.
                    UnsupportedVersion?.Invoke(@file.L3D.ToString(), @file.Filename);
                    return;
                }
                reader.Hint += Reader_Hint;
                reader.Log += Reader_Log;

                // Post-processing hooks are attached only for Reader, so a ReaderRS result gets
                // neither the missing-nut pass nor PostFix here. Because delegates run in
                // subscription order, missing nuts are added before PostFix runs.
                if (reader is Reader rreader)
                {
                    if (AddMissingNuts)
                    {
                        rreader.ScanPostProcessing += Reader_AddMissingNuts;
                    }
                    rreader.ScanPostProcessing += Reader_PostFix;
                }


                // The handlers are attached before this call so that hints, log messages and
                // post-processing raised during the scan reach them.
                ISupport support = reader.Scan();

                NewSupport?.Invoke(support);

                Log?.Invoke("====================================================================================================================");
                Log?.Invoke("== Successfull imported file: " + filename);
                Log?.Invoke("====================================================================================================================");
            }
            catch (System.Exception ex)
            {
                Log?.Invoke("====================================================================================================================");

                Log?.Invoke("== Failed to import file: " + filename);
                Log?.Invoke("====================================================================================================================");
                Exception?.Invoke(ex);
            }
        }

        private void Reader_AddMissingNuts(Classes.Support support)
        {
            support.AddMissingNuts();
        }

        private void Reader_PostFix(Classes.Support support)
        {
            support.PostFix();
        }

        private void Reader_Log(string message)
        {
            Log?.Invoke(message);
        }

        private void Reader_Hint(Hint hint)
        {
            Hint?.Invoke(hint);
        }

        /// <summary>
        /// Only an exact LicadRS match selects ReaderRS; RS_EN, unknown and every other version
        /// string go to Reader.
        /// </summary>
        internal static IReader CreateReader(L3DFile file)
        {
            if (file.LICAD_VERSION.Equals(DRALAVIK.LICAD.Versions.LicadRS))
            {
                return new ReaderRS(file);
            }
            else
            {
                return new Reader(file);
            }
        }
    }

    /// <summary>
    /// Loads a file's lines and detects its versions, all within the constructor.
    /// </summary>
    internal class L3DFile
    {
        public DRALAVIK.Support.Classes.Version L3D
        {
            get
            {
                // Falls back to a new default Version when no matching header was found, so the
                // getter never returns null but gives a new object on each call.
                return mL3D ?? new DRALAVIK.Support.Classes.Version();
            }
        }
        public DRALAVIK.Support.Classes.Version LICAD
        {
            get
            {
                return mLICAD ?? new DRALAVIK.Support.Classes.Version();
            }
        }
        public string Filename { get; }
        private Classes.Version mL3D = null;
        private Classes.Version mLICAD = null;

        /// <summary>
        /// Stays LicadUnknownVersion unless a header record maps it to a known version.
        /// </summary>
        public string LICAD_VERSION { get; } = DRALAVIK.LICAD.Versions.LicadUnknownVersion;
        public string[] Content { get; } = new string[0];

        public L3DFile(string filename)
        {
            Filename = filename;
            LICAD_VERSION = DRALAVIK.LICAD.Versions.LicadUnknownVersion;
            // The first pass reads as UTF-8; this content may be replaced below once the version
            // is known.
            Content = File.ReadAllLines(filename, Encoding.UTF8);

            foreach (string temp in Content)
            {
                string item = temp;
                if (10 <= item.Length && item.Substring(0, 7).Equals("$*     ", StringComparison.OrdinalIgnoreCase))
                {
                    switch (item.Substring(7, 3))
                    {
                        // Erweiterung
                        case "997":
                            {
                                // Needs four dot-separated numbers. On no match, mLICAD stays null
                                // and scanning continues.
                                string pattern = "Version:\\s*(\\d+)\\.(\\d+)\\.(\\d+)\\.(\\d+)";
                                Match m = Regex.Match(item, pattern);
                                if (m.Success)
                                {
                                    mLICAD = new Classes.Version(Convert.ToInt32(m.Groups[1].Value),
                                                                 Convert.ToInt32(m.Groups[2].Value),
                                                                 Convert.ToInt32(m.Groups[4].Value));
                                    LICAD_VERSION = DRALAVIK.LICAD.Versions.LicadVersionFromL3dVerInfo(mLICAD.major, mLICAD.minor);
                                }
                            }
                            break;
                        // Erweiterung2
                        case "998":
                            {
                                //Version: LICAD_RS_EN_5/14/2022 RELEASE_16:56:25
                                string pattern = "Version:\\s*(\\d+)\\.(\\d+)\\.(\\d+)";
                                // The patterns are tried in turn: a three-part version, then the
                                // dated LICAD_RS_EN form, then one fixed legacy string. Each later
                                // pattern runs only when the earlier one failed.
                                Match m = Regex.Match(item, pattern);
                                if (m.Success)
                                {
                                    mL3D = new Classes.Version(Convert.ToInt32(m.Groups[1].Value), Convert.ToInt32(m.Groups[2].Value), Convert.ToInt32(m.Groups[3].Value));
                                }
                                
                                if (!m.Success)
                                {
                                    pattern = "Version: LICAD_RS_EN_(\\d+)/(\\d+)/(\\d+)";
                                    m = Regex.Match(item, pattern);
                                    if (m.Success)
                                    {
                                        // The RS_EN form carries no version numbers, so it reuses
                                        // a version already taken from a 997 record or falls back
                                        // to 1.0.0. Both fields then refer to the same object.
                                        mL3D = mLICAD ?? new Classes.Version(1, 0, 0);
                                        mLICAD = mL3D;
                                        LICAD_VERSION = DRALAVIK.LICAD.Versions.LicadVersionFromL3dVerInfo(mL3D.major, mL3D.minor, "RS_EN");
                                    }
                                }
                                
                                if (!m.Success)
                                {
                                    pattern = "Version: 20109.05 2009/11/20";
                                    m = Regex.Match(item, pattern);
                                    if (m.Success)
                                    {
                                        // The fixed legacy string is treated as version 0.9.0 for
                                        // both fields, with the RS flavour.
                                        mL3D = new Classes.Version(0, 9, 0);
                                        mLICAD = mL3D;
                                        LICAD_VERSION = DRALAVIK.LICAD.Versions.LicadVersionFromL3dVerInfo(mL3D.major, mL3D.minor, "RS");
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                // Scanning stops once both versions are known; a file that yields only one of them
                // is read to its end.
                if (mL3D != null && mLICAD != null)
                {
                    break;
                }
            }

            // For the RS, RS_EN and V9_5 formats, the file is read again with code page 28591, and
            // that content replaces the UTF-8 lines.
            if (LICAD_VERSION.Equals(DRALAVIK.LICAD.Versions.LicadRS) || LICAD_VERSION.Equals(DRALAVIK.LICAD.Versions.LicadRS_EN) || LICAD_VERSION.Equals(DRALAVIK.LICAD.Versions.LicadV9_5))
            {
                Content = File.ReadAllLines(filename, Encoding.GetEncoding(28591));
            }
        }
    }
}
