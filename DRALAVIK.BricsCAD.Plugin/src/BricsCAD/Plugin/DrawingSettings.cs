/*
 * Stores the drawing's project configuration as XML text in an Xrecord named
 * LicadProjectConfiguration, inside the Licad4Acad.Settings dictionary of the named objects
 * dictionary. The property getter reads and caches it, and the setter writes it and replaces the
 * cache. Reads use a read-only DatabaseAccess with no lock. Writes lock the document and create
 * the dictionary and the Xrecord when they are absent.
 */
using Bricscad.ApplicationServices;
using DRALAVIK.Support.OLE.Project;
using System;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using static System.Net.Mime.MediaTypeNames;

namespace DRALAVIK.BricsCAD.Plugin
{
	/**
	 * <Licad4Acad.Settings>\
	 *     LicadProjectConfiguration
	 *     
	 */

	public sealed class DrawingSettings
	{
		readonly Document _document = null;
		ProjectConfiguration _projectConfig = null;

		public DrawingSettings(Document Document)
		{
			_document = Document;
		}
		public ProjectConfiguration ProjectConfiguration
		{
			get
			{
				if (_projectConfig != null)
					return _projectConfig;
				// A null result, when the dictionary or Xrecord is absent, is not cached, so each
				// later get reads the drawing again.
				var resultBuffer = GetXrecordData(_document, "Licad4Acad.Settings", "LicadProjectConfiguration");
				_projectConfig = null;
				if (resultBuffer != null)
				{
					_projectConfig = resultBuffer.ToProjectConfiguration();
				}
				return _projectConfig;
			}
			set
			{
				var resultBuffer = new ResultBuffer();
				var xml = value.ToXml();

				// The whole XML goes into one text TypedValue, and GetXrecordData reads back only
				// the first value.
				var data = new TypedValue((int)DxfCode.Text, xml);
				resultBuffer.Add(data);
				SetXrecordData(_document, "Licad4Acad.Settings", "LicadProjectConfiguration", resultBuffer);

				_projectConfig = value;
			}
		}
		void SetXrecordData(Document doc, string dictName, string xrecName, ResultBuffer data)
		{
			using (DatabaseAccess dbAccess = DatabaseAccess.Create(doc, false))
			{
				DBDictionary licad4acadDict;
				using (DBDictionary nameObjDict = (DBDictionary)dbAccess.GetObject(dbAccess.Database.NamedObjectsDictionaryId, OpenMode.ForRead))
				{
					if (nameObjDict.Contains(dictName) == true)
					{
						licad4acadDict = (DBDictionary)dbAccess.GetObject(nameObjDict.GetAt(dictName), OpenMode.ForRead);
					}
					else
					{
						licad4acadDict = new DBDictionary();
						// The named objects dictionary was opened ForRead, so it must be upgraded
						// before SetAt can add the new sub-dictionary.
						nameObjDict.UpgradeOpen();
						nameObjDict.SetAt(dictName, licad4acadDict);
						dbAccess.AddNewlyCreatedDBObject(licad4acadDict, true);
					}

					Xrecord xrec;
					if (licad4acadDict.Contains(xrecName) == true)
					{
						xrec = (Xrecord)dbAccess.GetObject(licad4acadDict.GetAt(xrecName), OpenMode.ForWrite);
					}
					else
					{
						xrec = new Xrecord();
						// A dictionary found already present was opened ForRead, so it is
						// requested again ForWrite through the transaction before SetAt.
						if (licad4acadDict.IsWriteEnabled == false)
						{
							dbAccess.GetObject(licad4acadDict.ObjectId, OpenMode.ForWrite);
						}
						licad4acadDict.SetAt(xrecName, xrec);
						dbAccess.AddNewlyCreatedDBObject(xrec, true);
					}
					xrec.Data = data;
					// Committing here ends the transaction, so leaving the using block only
					// releases the document lock.
					dbAccess.Commit();

					licad4acadDict.Dispose();
					xrec.Dispose();
				}
			}
		}

		string GetXrecordData(Document doc, string dictName, string xrecName)
		{
			using (DatabaseAccess dbAccess = DatabaseAccess.Create(doc, true))
			{
				using (DBDictionary nameObjDict = (DBDictionary)dbAccess.GetObject(dbAccess.Database.NamedObjectsDictionaryId, OpenMode.ForRead))
				{
					if (nameObjDict.Contains(dictName) == true)
					{
						using (DBDictionary licad4acadDict = (DBDictionary)dbAccess.GetObject(nameObjDict.GetAt(dictName), OpenMode.ForRead))
						{
							if (licad4acadDict.Contains(xrecName) == true)
							{
								Xrecord xrec = (Xrecord)dbAccess.GetObject(licad4acadDict.GetAt(xrecName), OpenMode.ForRead);
								TypedValue array = xrec.Data.AsArray()[0];
								string result = array.Value.ToString();

								// Every branch commits explicitly, and this read-only transaction
								// changes nothing.
								dbAccess.Commit();

								return result;
							}
							else
							{
								dbAccess.Commit();
								return null;
							}
						}
					}
					else
					{
						dbAccess.Commit();
						return null;
					}
				}
			}
		}
	}
}
