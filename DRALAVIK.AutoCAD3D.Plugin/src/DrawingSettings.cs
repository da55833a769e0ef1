/*
 * Keeps a drawing's project configuration as XML text inside the drawing, in an Xrecord named
 * "LicadProjectConfiguration" under the named-objects dictionary entry "Licad4Acad.Settings". The
 * ProjectConfiguration getter reads and parses the record once and caches the result. The setter
 * serializes the value, writes the record and updates the cache. Both go through GetXrecordData
 * and SetXrecordData, which lock the document and open the dictionaries in a transaction of their
 * own.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using DRALAVIK.Support.OLE.Project;

namespace DRALAVIK.AutoCAD3D.Plugin {
    public sealed class DrawingSettings {
        private Document _document;
        public DrawingSettings(Document document) {
            _document = document;
        }

        private ProjectConfiguration _projectConfig;
        public ProjectConfiguration ProjectConfiguration {
            get {
                // A configuration that was found stays cached for the life of this object. When no
                // record exists the result stays null, and every later get looks in the drawing
                // again.
                if (_projectConfig != null) return _projectConfig;
                using (var data = GetXrecordData(_document, "Licad4Acad.Settings", "LicadProjectConfiguration")) {
                    if (data != null) {
                        // Only the first typed value of the record is read, which matches the
                        // single Text value that the setter stores.
                        var db = data.AsArray()[0];
                        string xml = db.Value.ToString();
                        _projectConfig = xml.ToProjectConfiguration();
                    }
                }
                return _projectConfig;
            }
            set {
                var data = new ResultBuffer();
                string xml = value.ToXml();
                // The whole XML goes into one DxfCode.Text entry, and it replaces whatever the
                // record held before.
                TypedValue tv = new TypedValue((int)DxfCode.Text, xml);
                data.Add(tv);
                SetXrecordData(_document, "Licad4Acad.Settings", "LicadProjectConfiguration", data);
                _projectConfig = value;
            }
        }


        private void SetXrecordData(Document doc, string dictName, string xrecName, ResultBuffer data) {
            Database db = doc.Database;
            using (doc.LockDocument()) {
                using (var tr = db.TransactionManager.StartTransaction()) {
                    DBDictionary namedObjectsDict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);

                    DBDictionary dict;
                    if (namedObjectsDict.Contains(dictName)) {
                        dict = (DBDictionary)tr.GetObject(namedObjectsDict.GetAt(dictName), OpenMode.ForRead);
                    } else {
                        dict = new DBDictionary();
                        // The named-objects dictionary was opened for read, so it must be upgraded
                        // before a new entry can be added.
                        namedObjectsDict.UpgradeOpen();
                        namedObjectsDict.SetAt(dictName, dict);
                        tr.AddNewlyCreatedDBObject(dict, true);
                    }

                    Xrecord xRec;

                    if (dict.Contains(xrecName)) {
                        xRec = (Xrecord)tr.GetObject(dict.GetAt(xrecName), OpenMode.ForWrite);
                    } else {
                        xRec = new Xrecord();
                        // An existing dictionary was opened for read above. A newly created one is
                        // already open for write after AddNewlyCreatedDBObject.
                        if (!dict.IsWriteEnabled) tr.GetObject(dict.ObjectId, OpenMode.ForWrite);
                        dict.SetAt(xrecName, xRec);
                        tr.AddNewlyCreatedDBObject(xRec, true);
                    }

                    xRec.Data = data;
                    // Without Commit, disposing the transaction would roll it back, and neither
                    // the new dictionary, the record nor its data would be kept.
                    tr.Commit();
                }
            }
        }

        private ResultBuffer GetXrecordData(Document doc, string dictName, string xrecName) {
            Database db = doc.Database;
            using (doc.LockDocument()) {
                using (var tr = db.TransactionManager.StartTransaction()) {
                    DBDictionary namedObjectsDict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);

                    DBDictionary dict;
                    if (namedObjectsDict.Contains(dictName)) {
                        dict = (DBDictionary)tr.GetObject(namedObjectsDict.GetAt(dictName), OpenMode.ForRead);
                    } else {
                        // A missing dictionary or record yields null, which the getter treats as
                        // no stored configuration; reading never creates either one.
                        return null;
                    }

                    Xrecord xRec;

                    if (dict.Contains(xrecName)) {
                        xRec = (Xrecord)tr.GetObject(dict.GetAt(xrecName), OpenMode.ForRead);
                    } else {
                        return null;
                    }

                    // The transaction is disposed without Commit, and nothing was changed inside
                    // it.
                    return xRec.Data;
                }
            }
        }
    }
}
