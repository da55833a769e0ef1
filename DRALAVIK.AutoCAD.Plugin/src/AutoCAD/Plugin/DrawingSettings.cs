/*
 * Stores a ProjectConfiguration in the drawing as XML text inside an Xrecord, under a named
 * dictionary in the database's named objects dictionary. The property getter reads the Xrecord
 * through a read-only DatabaseAccess and caches the converted configuration. The setter serialises
 * the value, writes it through a locking DatabaseAccess and replaces the cache. Both helpers
 * create their own DatabaseAccess on each call, so every read or write is a complete transaction
 * of its own.
 */
using Autodesk.AutoCAD.DatabaseServices;

using DRALAVIK.Support.OLE.Project;

using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace DRALAVIK.AutoCAD.Plugin
{
    public sealed class DrawingSettings
    {
        readonly Autodesk.AutoCAD.ApplicationServices.Document _document = null;

        ProjectConfiguration _projectConfig = null;
        public DrawingSettings(Autodesk.AutoCAD.ApplicationServices.Document Document)
        {
            _document = Document;
        }

        public ProjectConfiguration ProjectConfiguration
        {
            get
            {
                // Only a non-null cached value short-circuits. When no Xrecord exists the getter
                // returns null and reads the drawing again on the next access.
                if (_projectConfig != null)
                {
                    return _projectConfig;
                }
                var LicadConfig = GetXrecordData(_document, "Licad4Acad.Settings", "LicadProjectConfiguration");
                _projectConfig = LicadConfig == null ? null : LicadConfig.ToProjectConfiguration();
                return _projectConfig;
            }
            set
            {
                // The XML is stored as a single text TypedValue, which is the first and only entry
                // GetXrecordData reads back.
                ResultBuffer buffer = new ResultBuffer();
                var s = value.ToXml();
                TypedValue tv = new TypedValue((short)DxfCode.Text, s);
                buffer.Add(tv);
                SetXrecordData(_document, "Licad4Acad.Settings", "LicadProjectConfiguration", buffer);
                _projectConfig = value;
            }
        }
        /// <summary>
        /// Creates the dictionary and the Xrecord on demand. Each is opened for read when it exists
        /// and raised to write only when a new entry must be added to it; the data is then replaced
        /// and the transaction committed.
        /// </summary>
        private void SetXrecordData(Autodesk.AutoCAD.ApplicationServices.Document doc, string dictName, string xrecName, ResultBuffer data)
        {
            using (DatabaseAccess dbx = DatabaseAccess.Create(doc, false))
            {
                using (DBDictionary dbLentoDict = (DBDictionary)dbx.GetObject(dbx.Database.NamedObjectsDictionaryId, OpenMode.ForRead))
                {
                    DBDictionary subDBLentoDict;
                    if (dbLentoDict.Contains(dictName))
                    {
                        subDBLentoDict = (DBDictionary)dbx.GetObject(dbLentoDict.GetAt(dictName), OpenMode.ForRead);
                    }
                    else
                    {
                        subDBLentoDict = new DBDictionary();
                        // The named objects dictionary was opened for read, so it is upgraded
                        // before SetAt adds the new sub-dictionary.
                        dbLentoDict.UpgradeOpen();
                        dbLentoDict.SetAt(dictName, subDBLentoDict);
                        // Newly created objects are added to the transaction so that it takes them
                        // over and commits them.
                        dbx.AddNewlyCreatedDBObject(subDBLentoDict, true);
                    }

                    Xrecord xRecord;
                    if (subDBLentoDict.Contains(xrecName))
                    {
                        xRecord = (Xrecord)dbx.GetObject(subDBLentoDict.GetAt(xrecName), OpenMode.ForWrite);
                    }
                    else
                    {
                        xRecord = new Xrecord();
                        if (!subDBLentoDict.IsWriteEnabled)
                        {
                            // An existing sub-dictionary was opened for read, so it is requested
                            // for write through the transaction before the Xrecord is added.
                            dbx.GetObject(subDBLentoDict.ObjectId, OpenMode.ForWrite);
                        }
                        subDBLentoDict.SetAt(xrecName, xRecord);
                        dbx.AddNewlyCreatedDBObject(xRecord, true);
                    }

                    xRecord.Data = data;
                    // The commit happens before the explicit Dispose calls, so these objects are
                    // released only after the transaction has written them.
                    dbx.Commit();
                    subDBLentoDict.Dispose();
                    xRecord.Dispose();
                }
            }
        }

        /// <summary>
        /// Opens the drawing without a document lock and returns the text of the Xrecord's first
        /// value. It returns null when either the dictionary or the Xrecord is missing, and every
        /// exit path commits the read-only transaction explicitly.
        /// </summary>
        private string GetXrecordData(Autodesk.AutoCAD.ApplicationServices.Document doc, string dictName, string xrecName)
        {
            using (DatabaseAccess dbx = DatabaseAccess.Create(doc, true))
            {
                using (DBDictionary dbLentoDict = (DBDictionary)dbx.GetObject(dbx.Database.NamedObjectsDictionaryId, OpenMode.ForRead))
                {
                    if (dbLentoDict.Contains(dictName))
                    {
                        using (DBDictionary subDBLentoDict = (DBDictionary)dbx.GetObject(dbLentoDict.GetAt(dictName), OpenMode.ForRead))
                        {
                            if (subDBLentoDict.Contains(xrecName))
                            {
                                Xrecord xRecord = (Xrecord)dbx.GetObject(subDBLentoDict.GetAt(xrecName), OpenMode.ForRead);

                                TypedValue pointerTypedValue = xRecord.Data.AsArray()[0];
                                var result = pointerTypedValue.Value.ToString();
                                dbx.Commit();
                                return result;
                            }
                            dbx.Commit();
                            return null;
                        }
                    }
                    dbx.Commit();
                    return null;
                }
            }
        }
    }
}
