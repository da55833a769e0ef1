/*
 * Stores DRALAVIK support and part data as Xrecords in an AutoCAD object's extension dictionary,
 * and reads and compares that data again. Every writer first fills the shared static list
 * xDataArray: an Init method registers the application name and puts it first, then the Add
 * helpers append pairs, each an ASCII string key followed by one typed value. The list is wrapped
 * in a ResultBuffer and stored under a dictionary key, replacing any earlier entry there. Readers
 * get the Xrecord data, or the object's XData as a fallback, and walk the pairs with ToEnumerator,
 * GetSupportValue or GetTuple. Each build replaces the shared list, so two builds must not
 * overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;


namespace DRALAVIK.AutoCAD.Plugin
{
    public static partial class XData
    {
        #region Dictionary- und Xrecord-KeyNamen für Hänger-Daten
        /// <summary>
        /// Registered application name that starts every support buffer; GetExtensionData's
        /// two-argument overload also uses it as the default dictionary key.
        /// </summary>
        public const string AppName_Support = "DRALAVIK_SUPPORT";
        #endregion
        #region Dictionary- und Xrecord-KeyNamen für Part-Daten
        /// <summary>
        /// Registered application name that starts every part buffer and is the extension
        /// dictionary key under which part data is written and compared.
        /// </summary>
        public const string AppName_Part = "DRALAVIK_PART";
        public const string KEY_PartNo = "PartNo";
        public const string KEY_Bdim = "Bdim";
        public const string KEY_Edim = "Edim";
        public const string KEY_Ldim = "Ldim";
        public const string KEY_Sdim = "Sdim";
        public const string KEY_Wdim = "Wdim";
        public const string KEY_Zdim = "Zdim";
        public const string KEY_BlockPos = "BlockPos";
        public const string KEY_UseExtension = "UseExtension";
        public const string KEY_2D = "TwoD";
        public const string KEY_Index = "Index";
        #endregion
        /// <summary>
        /// Working buffer shared by all builders; each Init call assigns a new list, so a list
        /// handed out earlier keeps its content.
        /// </summary>
        private static List<TypedValue> xDataArray;

        /// <summary>
        /// Both public overloads only cast to DBObject and share one implementation.
        /// </summary>
        public static bool AddSupportData(this BlockReference blockReference, DatabaseAccess dba, string DataName, DRALAVIK.Support.Interface.ISupport Support, string SupportGeneratedBy) => AddSupportData((DBObject)blockReference, dba, DataName, Support, SupportGeneratedBy);

        public static bool AddSupportData(this BlockTableRecord blockTableRecord, DatabaseAccess dba, string DataName, DRALAVIK.Support.Interface.ISupport Support, string SupportGeneratedBy) => AddSupportData((DBObject)blockTableRecord, dba, DataName, Support, SupportGeneratedBy);

        /// <summary>
        /// Returns false only when the object has no database; otherwise it writes and returns
        /// true, and any other exception propagates to the caller.
        /// </summary>
        private static bool AddSupportData(DBObject dBObject, DatabaseAccess dba, string DataName, DRALAVIK.Support.Interface.ISupport Support, string SupportGeneratedBy)
        {
            try
            {
                if (dBObject.Database == null) throw new Exception($"DBobject {dBObject} has no connection to a database!");
            }
            catch (Exception)
            {
                return false;
            }
            // Prüfen, ob für das Objekt bereits ein ExtensionDictionary angelegt wurde ...
            ObjectId ExtDictionaryId = dBObject.ExtensionDictionary;
            // The extension dictionary is created on first use, so it may be missing on objects
            // that never carried data.
            if (ExtDictionaryId == ObjectId.Null)
            {  // ... und wenn nicht, ein neues anlegen
                dBObject.CreateExtensionDictionary();
                ExtDictionaryId = dBObject.ExtensionDictionary;
            }
            // The dictionary is opened for read and only upgraded right before the write.
            DBDictionary ExtDictionary = (DBDictionary)dba.GetObject(ExtDictionaryId, OpenMode.ForRead);
            try
            {
                // die neuen Value an den Dictionary anhängen
                using Xrecord xrec = new Xrecord();
                using ResultBuffer resBuf = ForDralavikSupport(dba, Support, SupportGeneratedBy);
                xrec.Data = resBuf;
                ExtDictionary.UpgradeOpen();
                // SetAt replaces an existing entry with the same name, so repeated calls overwrite
                // the old support data instead of adding entries.
                _ = ExtDictionary.SetAt(DataName, xrec);
                // Registers the new Xrecord with the current transaction; without it the object
                // would not become part of the database.
                dba.AddNewlyCreatedDBObject(xrec, true);
            }
            finally
            {
                // Disposed in finally so the dictionary is released even when building or writing
                // the buffer throws.
                ExtDictionary.Dispose();
            }
            return true;
        }

        public static ResultBuffer GetExtensionData(DatabaseAccess dba, DBObject dBObject) => GetExtensionData(dba, dBObject, AppName_Support);

        /// <summary>
        /// Returns the Data of the Xrecord stored under DataName; throws when the object has no
        /// database.
        /// </summary>
        public static ResultBuffer GetExtensionData(DatabaseAccess dba, DBObject dBObject, string DataName)
        {
            if (dBObject.Database == null) throw new Exception($"DBObject {dBObject} has no connection to a database!");
            ObjectId ExtDictionaryId = dBObject.ExtensionDictionary;
            // An object without an extension dictionary, without the entry, or whose entry is not
            // an Xrecord falls through to the XData fallback below.
            if (ExtDictionaryId != ObjectId.Null)
            {
                using DBDictionary ExtDictionary = (DBDictionary)dba.GetObject(ExtDictionaryId, OpenMode.ForRead);
                if (ExtDictionary.Contains(DataName))
                {
                    //Hole von der Datenbank den Xrecord aus dem Extension-Dictionary 
                    ObjectId xrecordId = ExtDictionary.GetAt(DataName);
                    DBObject dbo = dba.GetObject(xrecordId, OpenMode.ForRead);
                    if (dbo is Xrecord xrec)
                    {
                        return xrec.Data;
                    }
                }
            }
            // May return null when the object carries no XData either; callers such as
            // HasSameDralavikPartInfo check for that.
            return dBObject.XData; // alte Überlieferung
        }

        /// <summary>
        /// Adds the name to the RegAppTable only if it is missing, so repeated calls change nothing
        /// after the first.
        /// </summary>
        private static void AddRegAppTableRecord(DatabaseAccess dba, string regAppName)
        {
            if (dba.GetObject(dba.Database.RegAppTableId, OpenMode.ForRead, false) is RegAppTable regAppTable)
            {
                using (regAppTable)
                {
                    if (!regAppTable.Has(regAppName))
                    {
                        using RegAppTableRecord appTableRecord = new RegAppTableRecord
                        {
                            Name = regAppName,
                        };
                        regAppTable.UpgradeOpen();
                        _ = regAppTable.Add(appTableRecord);
                        dba.AddNewlyCreatedDBObject(appTableRecord, true);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a fresh support buffer with the application name as its first entry; the part
        /// variant below does the same with AppName_Part.
        /// </summary>
        private static void InitXDataArray4Support(DatabaseAccess dba)
        {
            xDataArray = new List<TypedValue>();
            AddRegAppTableRecord(dba, AppName_Support);
            xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, AppName_Support));
        }

        private static void InitXDataArray4Part(DatabaseAccess dba)
        {
            xDataArray = new List<TypedValue>();
            AddRegAppTableRecord(dba, AppName_Part);
            xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, AppName_Part));
        }

        private static void AddPoint3D2XdataArray(string PtName, DRALAVIK.Support.Interface.IPoint pt)
        {
            AddPoint3D2XdataArray(PtName, new Point3d(pt.X, pt.Y, pt.Z));
        }

        private static void AddPoint3D2XdataArray(string Key, Point3d pt)
        {
            xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, Key));
            // The whole point is stored as one XCoordinate value, so a point takes two entries
            // like every other pair.
            xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataXCoordinate, pt));
        }

        /// <summary>
        /// The double, bool, short and int helpers skip null values entirely, so an optional field
        /// leaves neither key nor value in the buffer.
        /// </summary>
        private static void AddDouble2XdataArray(string Key, double? value)
        {
            if (value != null)
            {
                xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, Key));
                xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataReal, value.Value));
            }
        }

        private static void AddBool2XdataArray(string Key, bool? value)
        {
            if (value != null)
            {
                xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, Key));
                // Booleans are stored as Int16 1 or 0.
                xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, (short)(value.Value ? 1 : 0)));
            }
        }

        private static void AddShort2XdataArray(string Key, short? value)
        {
            if (value != null)
            {
                xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, Key));
                xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, value.Value));
            }
        }

        private static void AddInt2XdataArray(string Key, int? value)
        {
            if (value != null)
            {
                xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, Key));
                // Values outside the Int16 range lose their upper bits in an unchecked context,
                // e.g. 70000 is stored as 4464.
                xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, (short)value.Value));
            }
        }

        /// <summary>
        /// Unlike the nullable helpers, both entries are always written, even for a null or empty
        /// value.
        /// </summary>
        private static void AddString2XdataArray(string ValueName, string value)
        {
            xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ValueName));
            xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, value));
        }

        /// <summary>
        /// PartNo and TwoD are always written; the dimensions, BlockPos, UseExtension and Index
        /// only when they have a value.
        /// </summary>
        private static void SetXdataFromPartInfo(DatabaseAccess dba, IPartInfo info)
        {
            InitXDataArray4Part(dba);
            AddString2XdataArray(KEY_PartNo, info.PartNo);
            AddDouble2XdataArray(KEY_Bdim, info.B);
            AddDouble2XdataArray(KEY_Edim, info.E);
            AddDouble2XdataArray(KEY_Ldim, info.L);
            AddDouble2XdataArray(KEY_Sdim, info.S);
            AddDouble2XdataArray(KEY_Zdim, info.Z);
            AddDouble2XdataArray(KEY_Wdim, info.Width);
            AddDouble2XdataArray(KEY_BlockPos, info.BlockPos);
            AddBool2XdataArray(KEY_UseExtension, info.UseExtension);
            // A null TwoD is stored as an empty string, which IsEqual treats the same as an absent
            // entry.
            AddString2XdataArray(KEY_2D, info.TwoD ?? string.Empty);
            AddShort2XdataArray(KEY_Index, info.Index);
        }

        /// <summary>
        /// Returns a new ResultBuffer built from a copy of the list's entries.
        /// </summary>
        public static ResultBuffer FromPartInfo(DatabaseAccess dba, IPartInfo info)
        {
            SetXdataFromPartInfo(dba, info);
            return new ResultBuffer(xDataArray.ToArray());
        }

        /// <summary>
        /// Writes the part buffer under AppName_Part, replacing an earlier one; every exception,
        /// including the one for a null object, is logged rather than thrown.
        /// </summary>
        public static void AddDralavikPartInfo(this DBObject dBObject, DatabaseAccess dba, IPartInfo info)
        {
            try
            {
                if (dBObject == null)
                {
                    throw new Exception(@"Methode AddXdataToLISEGApart: Parameter part can't be Nothing");
                }
                // A null info leaves the object untouched.
                if (info == null)
                {
                    return;
                }
                SetXdataFromPartInfo(dba, info);

                ObjectId ExtDictionaryId = dBObject.ExtensionDictionary;
                if (ExtDictionaryId == ObjectId.Null)
                {  // Dictionary nicht vorhanden -> jetzt anlegen
                    dBObject.CreateExtensionDictionary();
                    ExtDictionaryId = dBObject.ExtensionDictionary;
                }
                
                using (DBDictionary ExtDictionary = (DBDictionary)dba.GetObject(ExtDictionaryId, OpenMode.ForRead))
                {
                    using Xrecord xrec = new Xrecord();
                    using ResultBuffer resBuf = new ResultBuffer(xDataArray.ToArray());
                    xrec.Data = resBuf;
                    ExtDictionary.UpgradeOpen();
                    // The key is AppName_Part, the same key HasSameDralavikPartInfo reads back.
                    _ = ExtDictionary.SetAt(AppName_Part, xrec);
                    dba.AddNewlyCreatedDBObject(xrec, true);
                }
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        /// <summary>
        /// Compares the stored part data with xdata regardless of order; see IsEqual for how empty
        /// strings and duplicates are handled.
        /// </summary>
        public static bool HasSameDralavikPartInfo(this DBObject dBObject, DatabaseAccess dba, IList<TypedValue> xdata)
        {
            using ResultBuffer resBufExtRec = GetExtensionData(dba, dBObject, AppName_Part);
            // Null means the object has neither the Xrecord nor any XData.
            if (resBufExtRec == null)
            {
                return false;
            }
            return IsEqual(resBufExtRec.ToEnumerator(), xdata);
        }

        /// <summary>
        /// Returns the shared list instance itself, not a copy; a later build assigns a new list
        /// and leaves this one as it is.
        /// </summary>
        internal static IList<TypedValue> CreateXData(DatabaseAccess dba, IPartInfo info)
        {
            SetXdataFromPartInfo(dba, info);
            return xDataArray;
        }

        /// <summary>
        /// With a null Support the buffer holds only the application name and SupGenBy.
        /// </summary>
        private static void SetXDataArray4DralavikSupport(DatabaseAccess dba, DRALAVIK.Support.Interface.ISupport Support, string SupportGeneratedBy)
        {
            InitXDataArray4Support(dba);
            try
            {
                AddString2XdataArray("SupGenBy", SupportGeneratedBy);
                if (Support != null)
                {
                    AddString2XdataArray("Hangermark", Support.HangerMarkNo);
                    // Height is cast to a non-null double, so its pair is always written when
                    // Support is set.
                    AddDouble2XdataArray("Height", (double)Support.Height);
                    AddDouble2XdataArray("Width", Support.Width);
                    AddDouble2XdataArray("WidthDB", Support.WidthDB);
                    AddDouble2XdataArray("Xcoor", Support.Pipe.X);
                    AddDouble2XdataArray("Ycoor", Support.Pipe.Y);
                    AddDouble2XdataArray("Zcoor", Support.Pipe.Z);
                    AddDouble2XdataArray("Zangle", Support.Pipe.Zangle);
                    AddInt2XdataArray("ConfigNo", Support.ConfigurationNumber);
                    AddPoint3D2XdataArray("PipeCenter", Support.Pipe);
                    // Connection points are numbered from 1: ConPt1, ConPt2, and so on.
                    int counter = 1;
                    foreach (var pt in Support.BuildingConnectionPoints)
                    {
                        AddPoint3D2XdataArray($"ConPt{counter}", pt);
                        counter++;
                    }
                    // Every part reuses the same keys, and Width also appears at support level;
                    // key lookups by GetSupportValue or GetTuple therefore return the first match,
                    // e.g. the support's Width, or the first part's Width when the support has
                    // none.
                    foreach (var part in Support.PartList)
                    {
                        AddString2XdataArray("Typ", part.PartNo);
                        AddInt2XdataArray("Ori", part.Ori);
                        AddInt2XdataArray("Rot90", part.Rot90);
                        AddInt2XdataArray("Ori_Bottom", part.Ori_Bottom);
                        AddDouble2XdataArray("E_DIM", part.E_Dim);
                        AddDouble2XdataArray("Pipe", part.PipeDiameter);
                        AddDouble2XdataArray("Width", part.Width);
                        AddDouble2XdataArray("Xoff", part.Position.X);
                        AddDouble2XdataArray("Yoff", part.Position.Y);
                        AddDouble2XdataArray("Zoff", part.Position.Z);
                        AddInt2XdataArray("TopCon", part.TopCon);
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception the buffer keeps the pairs added before it, and the methods
                // below still wrap that partial list.
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        /// <summary>
        /// Identical to ForDralavikSupport.
        /// </summary>
        public static ResultBuffer SupportDataAsResultBuffer(DatabaseAccess dba, DRALAVIK.Support.Interface.ISupport Support, string SupportGeneratedBy)
        {
            SetXDataArray4DralavikSupport(dba, Support, SupportGeneratedBy);
            return new ResultBuffer(xDataArray.ToArray());
        }

        public static ResultBuffer ForDralavikSupport(DatabaseAccess dba, DRALAVIK.Support.Interface.ISupport Support, string SupportGeneratedBy)
        {
            SetXDataArray4DralavikSupport(dba, Support, SupportGeneratedBy);
            return new ResultBuffer(xDataArray.ToArray());
        }

        /// <summary>
        /// Builds flat attribute names from the same support data, numbering connection points and
        /// parts from 1, e.g. Part2.Width for the second part.
        /// </summary>
        internal static Dictionary<string, object> ToAttributeDictionary(DRALAVIK.Support.Interface.ISupport Support, string SupportGeneratedBy)
        {
            var result = new Dictionary<string, object>
            {
                { "Manufacturer", "DRALAVIK" },
                { "BlockType", "SUPPORT" },
                { "GeneratedBy", SupportGeneratedBy },
            };
            // On an exception the dictionary returned holds only the entries added before it.
            try
            {
                if (Support != null)
                {
                    result.Add("HangerMarkNo", Support.HangerMarkNo);
                    result.Add("Height", Support.Height);
                    result.Add("Width", Support.Width);
                    result.Add("Width.DB", Support.WidthDB);
                    result.Add("Pipe.X", Support.Pipe.X);
                    result.Add("Pipe.Y", Support.Pipe.Y);
                    result.Add("Pipe.Z", Support.Pipe.Z);
                    result.Add("Angle.Z", Support.Pipe.Zangle);
                    int counter = 0;
                    foreach (var pt in Support.BuildingConnectionPoints)
                    {
                        counter++;
                        // Connection point coordinates are formatted as strings with the current
                        // culture; all other values are stored as objects.
                        result.Add($"ConnectionPoint{counter}.X", $"{pt.X}");
                        result.Add($"ConnectionPoint{counter}.Y", $"{pt.Y}");
                        result.Add($"ConnectionPoint{counter}.Z", $"{pt.Z}");
                    }
                    counter = 0;
                    foreach (var part in Support.PartList)
                    {
                        counter++;
                        result.Add($"Part{counter}.Number", part.PartNo);
                        result.Add($"Part{counter}.Orientation", part.Ori);
                        result.Add($"Part{counter}.Rotation90", part.Rot90);
                        result.Add($"Part{counter}.Orientation.Bottom", part.Ori_Bottom);
                        result.Add($"Part{counter}.Dimension.E", part.E_Dim);
                        result.Add($"Part{counter}.Pipe.Diameter", part.PipeDiameter);
                        result.Add($"Part{counter}.Width", part.Width);
                        result.Add($"Part{counter}.Position.X", part.Position.X);
                        result.Add($"Part{counter}.Position.Y", part.Position.Y);
                        result.Add($"Part{counter}.Position.Z", part.Position.Z);
                        result.Add($"Part{counter}.TopConnection", part.TopCon);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
            return result;
        }

        /// <summary>
        /// Finds the first ASCII string entry equal to key and returns the entry after it; a string
        /// value equal to key also matches. Null only for a null buffer; a missing key yields a
        /// default TypedValue with TypeCode 0.
        /// </summary>
        public static TypedValue? GetSupportValue(this ResultBuffer resultBuffer, string key) => resultBuffer?.AsArray().SkipWhile(tv => tv.TypeCode != (short)DxfCode.ExtendedDataAsciiString || !tv.Value.Equals(key)).Skip(1).FirstOrDefault();

        /// <summary>
        /// Returns the value only when its type code matches code, otherwise null; e.g. asking for
        /// Real on ConfigNo, which is stored as Int16, returns null.
        /// </summary>
        public static object GetSupportValue(this ResultBuffer resultBuffer, DxfCode code, string key)
        {
            TypedValue? tv = resultBuffer?.GetSupportValue(key);
            if (tv != null)
            {
                if (tv.Value.TypeCode == (short)code)
                {
                    return tv.Value.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Wraps the buffer's enumerator so LINQ and foreach can walk the TypedValues.
        /// </summary>
        private static IEnumerable<TypedValue> ToEnumerator(this ResultBuffer rb) // wenn man foreach verwenden will
        {
            var enumReBuf = rb.GetEnumerator();
            while (enumReBuf.MoveNext())
            {
                yield return enumReBuf.Current;
            }
        }

        /// <summary>
        /// Pairs each ASCII string key with the item after it and yields key, value and that
        /// value's code; other items are skipped. E.g. [1001 DRALAVIK_PART, 1000 PartNo, 1000 A1,
        /// 1000 Bdim, 1040 12.5] yields (PartNo, A1, 1000) and (Bdim, 12.5, 1040).
        /// </summary>
        internal static IEnumerable<Tuple<string, object, int>> ToEnumerator<T>(this IEnumerable<T> rb) // wenn man foreach verwenden will
        {
            var enumReBuf = rb.GetEnumerator();
            while (enumReBuf.MoveNext())
            {
                if (GetKey(enumReBuf.Current) == (int)DxfCode.ExtendedDataAsciiString)
                {
                    string key = GetValue(enumReBuf.Current).ToString();
                    // Advancing here consumes the value, so a string value is never read as the
                    // next key.
                    enumReBuf.MoveNext();
                    var code = GetKey(enumReBuf.Current);
                    var value = GetValue(enumReBuf.Current);
                    yield return new Tuple<string, object, int>(key, value, code);
                }
            }
        }

        /// <summary>
        /// Keys and codes must match; for ASCII strings, null and empty count as equal; other
        /// values use their own Equals, which is exact for doubles.
        /// </summary>
        public static bool Equals(Tuple<string, object, short> a, Tuple<string, object, short> b)
        {
            if (!a.Item1.Equals(b.Item1)) return false;
            if (!a.Item3.Equals(b.Item3)) return false;
            if (a.Item3.Equals((short)DxfCode.ExtendedDataAsciiString))
            {
                if (string.IsNullOrEmpty((string)a.Item2) && string.IsNullOrEmpty((string)b.Item2))
                {
                    return true;
                }
            }
            return (a.Item2?.Equals(b.Item2) ?? b.Item2 == null);
        }

        /// <summary>
        /// Compares the key/value pairs of two sequences without regard to order; the application
        /// name entry is skipped by ToEnumerator and never compared.
        /// </summary>
        public static bool IsEqual<T>(IEnumerable<T> rb1, IEnumerable<T> rb2)
        {
            var q1 = rb1.ToEnumerator<T>();
            var q2 = rb2.ToEnumerator<T>();
            // Empty string pairs of the second sequence are dropped up front, so a missing and an
            // empty string pair count as equal.
            var dict2 = q2.Where(e => !e.Item3.Equals((int)DxfCode.ExtendedDataAsciiString) || !string.IsNullOrEmpty((string)e.Item2)).ToList();
            foreach (var element in q1)
            {
                bool isEqual = false;
                // Iterates over a snapshot so matches can be removed during the loop; every equal
                // copy is removed, so two identical pairs in rb2 are both consumed by one pair in
                // rb1.
                foreach (var xdat in dict2.ToList())
                {
                    // Tuple equality compares key, value and code with their default Equals.
                    if (element.Equals(xdat))
                    {
                        isEqual = true;
                        dict2.Remove(xdat);
                    }
                }
                // An unmatched empty string pair from rb1 is ignored; any other unmatched pair
                // makes the sequences differ.
                if (isEqual)
                {
                    continue;
                }
                else if (element.Item3.Equals((int)DxfCode.ExtendedDataAsciiString) && string.IsNullOrEmpty((string)element.Item2))
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }
            // True only when every remaining pair of rb2 was matched as well.
            return dict2.Count == 0; // return no "remain" -> dict2 is empty
        }

        /// <summary>
        /// Yields three fixed attributes first, then every key/value pair of the buffer in stored
        /// order.
        /// </summary>
        internal static IEnumerable<Tuple<string, object, int>> ToAttributeDefinitions(this ResultBuffer rb, string blockType)
        {
            yield return new Tuple<string, object, int>("Manufacturer", "DRALAVIK", (int)DxfCode.ExtendedDataAsciiString);
            yield return new Tuple<string, object, int>("BlockType", blockType, (int)DxfCode.ExtendedDataAsciiString);
            // GeneratedBy here is the executing assembly's name, not the SupportGeneratedBy value
            // stored in the buffer.
            yield return new Tuple<string, object, int>("GeneratedBy", Assembly.GetExecutingAssembly().GetName().Name, (int)DxfCode.ExtendedDataAsciiString);
            foreach (var item in rb.ToEnumerator().ToEnumerator<TypedValue>())
            {
                yield return item;
            }
        }

        /// <summary>
        /// Returns null when no pair has the key; for keys repeated per part it returns the first
        /// part's pair.
        /// </summary>
        internal static Tuple<string, object, int> GetTuple(this ResultBuffer rb, string DataName) => rb.ToEnumerator().ToEnumerator<TypedValue>().FirstOrDefault(e => e.Item1.Equals(DataName));

        /// <summary>
        /// Returns 0 when ConfigNo is missing, e.g. when the support's ConfigurationNumber was null
        /// and the pair was never written.
        /// </summary>
        internal static int GetConfiguration(this ResultBuffer rb)
        {
            var t = rb.GetTuple("ConfigNo");
            return t == null ? 0 : Convert.ToInt32(t.Item2);
        }

        /// <summary>
        /// Returns an empty string when Hangermark is missing.
        /// </summary>
        internal static string GetHangerMarkNo(this ResultBuffer rb)
        {
            var t = rb.GetTuple("Hangermark");
            return t == null ? string.Empty : t.Item2.ToString();
        }
    }
}
