/*
 * Stores and reads DRALAVIK part and support data as key/value lists of TypedValues. The data
 * lives either in an Xrecord under a named entry of an object's extension dictionary, or in a
 * ResultBuffer handed back to the caller. Every builder first resets the shared static xDataArray
 * with an Init method, which also registers the application name. The Add…2XdataArray helpers then
 * append a 1000 key string followed by one value, so a list reads app name, key, value, key,
 * value. GetSupportValue, GetTuple and IsEqual read that layout back, and because xDataArray is
 * one static field, each build must be copied out before the next build starts.
 */
using Bricscad.ApplicationServices;
using Bricscad.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Teigha.DatabaseServices;

namespace DRALAVIK.BricsCAD.Plugin
{
    public static partial class XData
    {
        /// <summary>
        /// Written as the first entry of support lists and used as the entry name that the
        /// two-argument GetExtensionData looks up.
        /// </summary>
        public const string AppName_Support = "DRALAVIK_SUPPORT";
        /// <summary>
        /// Written as the first entry of part lists and used as the dictionary entry name that
        /// AddDralavikPartInfo writes and HasSameDralavikPartInfo reads.
        /// </summary>
        public const string AppName_Part = "DRALAVIK_PART";
        /// <summary>
        /// Key strings stored as 1000 entries ahead of their values; readers match them with string
        /// equality, so case matters.
        /// </summary>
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
        /// <summary>
        /// Shared list filled by the builders; each Init call assigns a new list, so a list handed
        /// out earlier by CreateXData is not changed by later builds.
        /// </summary>
        private static List<TypedValue> xDataArray;

        /// <summary>
        /// Both public overloads forward to the private DBObject version, so block references and
        /// block definitions store the data the same way.
        /// </summary>
        public static bool AddSupportData(this BlockReference blockReference, DatabaseAccess dba, string DataName, DRALAVIK.Support.Interface.ISupport Support, string SupportGeneratedBy)
        {
            return AddSupportData((DBObject)blockReference, dba, DataName, Support, SupportGeneratedBy);
        }
        public static bool AddSupportData(this BlockTableRecord blockTableRecord, DatabaseAccess dba, string DataName, DRALAVIK.Support.Interface.ISupport Support, string SupportGeneratedBy)
        {
            return AddSupportData((DBObject)blockTableRecord, dba, DataName, Support, SupportGeneratedBy);
        }
        /// <summary>
        /// Returns false without writing when the object is not in a database; otherwise stores the
        /// support list in a new Xrecord named DataName inside the object's extension dictionary
        /// and returns true.
        /// </summary>
        private static bool AddSupportData(DBObject dBObject, DatabaseAccess dba, string DataName, DRALAVIK.Support.Interface.ISupport Support, string SupportGeneratedBy)
        {
            try
            {
                if (dBObject.Database == null) throw new Exception(string.Format("DBobject {0} has no connection to a database!", dBObject));
            }
            catch (Exception )
            {
                return false;
            }
            ObjectId objectId = dBObject.ExtensionDictionary;
            // An object has no extension dictionary until one is created, so the id is read again
            // after creation.
            if (objectId == ObjectId.Null)
            {
                dBObject.CreateExtensionDictionary();
                objectId = dBObject.ExtensionDictionary;
            }
            // Opened for read here and upgraded only right before the write below.
            DBDictionary dBDictionary = (DBDictionary)dba.GetObject(objectId, OpenMode.ForRead);
            try
            {
                if (dBDictionary.Contains(DataName))
                {   //dieser Dictionary-Eintrag existiert bereits
                }
                using (Xrecord xrecord = new Xrecord())
                {
                    using (ResultBuffer resultBuffer = ForDralavikSupport(dba, Support, SupportGeneratedBy))
                    {
                        xrecord.Data = resultBuffer;
                        dBDictionary.UpgradeOpen();
                        // SetAt places the Xrecord under DataName, replacing an existing entry of
                        // that name.
                        dBDictionary.SetAt(DataName, xrecord);
                        // Hands the new Xrecord to dba as a newly created object, as objects added
                        // inside a transaction require.
                        dba.AddNewlyCreatedDBObject(xrecord, true);
                    }
                }
                return true;
            }
            finally
            {
                // The dictionary is disposed on both the success path and the exception path.
                if (dBDictionary != null)
                {
                    dBDictionary.Dispose();
                }
            }

        }

        /// <summary>
        /// Gibt die zum Objekt gehörenden Zusatzdaten als ResultBuffer zurück.
        /// Sind keine zum Objekt gehörenden Zusatzdaten Vorhanden wird null zurückgegeben
        /// </summary>
        /// <param name="dba"></param>
        /// <param name="dBObject"></param>
        /// <returns></returns>
        public static ResultBuffer GetExtensionData(DatabaseAccess dba, DBObject dBObject)
		{
			// Uses the support entry name as the default.
			return GetExtensionData(dba, dBObject, AppName_Support);
		}

		/// <summary>
		/// Returns the Xrecord data stored under DataName. If there is no extension dictionary, no
		/// such entry, or an entry that is not an Xrecord, it falls back to the object's own XData.
		/// Throws for an object that is not in a database.
		/// </summary>
		public static ResultBuffer GetExtensionData(DatabaseAccess dba, DBObject dBObject, string DataName)
		{
			if (dBObject.Database == null) throw new Exception(string.Format("DBObject {0} has no connection to a database!", dBObject));
			ObjectId extensionDictionaryID = dBObject.ExtensionDictionary;
			if (extensionDictionaryID != ObjectId.Null)
			{
				using (DBDictionary dBDictionary = (DBDictionary)dba.GetObject(extensionDictionaryID, OpenMode.ForRead))
				{
					if (dBDictionary.Contains(DataName))
					{
						ObjectId objectId = dBDictionary.GetAt(DataName);
						DBObject dBObject2 = dba.GetObject(objectId, OpenMode.ForRead);
						if (dBObject2 is Xrecord xrecord)
						{
							return xrecord.Data;
						}
					}
				}
			}
            return dBObject.XData;
        }

		/// <summary>
		/// add a new RegAppTableRecord to the current dwg if not already stored
		/// </summary>
		/// <param name="dba"></param>
		/// <param name="regAppName"><see cref="AppName_Support"/> or <see cref="AppName_Part"/></param>
		private static void AddRegAppTableRecord(DatabaseAccess dba, string regAppName)
		{
            using (RegAppTable regAppTable = dba.GetObject(dba.Database.RegAppTableId, OpenMode.ForRead, false) as RegAppTable)
            {
                // Checking Has first means repeated builds add each application name at most once
                // per drawing.
                if (!regAppTable.Has(regAppName))
                {
                    using (RegAppTableRecord regAppTableRecord = new RegAppTableRecord())
                    {
                        regAppTableRecord.Name = regAppName;
                        // Add needs write access, so the table is upgraded from read only when a
                        // record is really added.
                        regAppTable.UpgradeOpen();
                        regAppTable.Add(regAppTableRecord);
                        dba.AddNewlyCreatedDBObject(regAppTableRecord, true);
                    }
                }
            }
        }

		/// <summary>
		/// Starts a fresh support list whose first entry is the 1001 application name; entries from
		/// an earlier build are dropped.
		/// </summary>
		private static void InitXDataArray4Support(DatabaseAccess dba)
		{
			//initialize collection for xdata
			xDataArray = new List<TypedValue>();
			//regAppTable sind die Schlüssel
			//prüft ob Eintrag bereits exisitiert und fügt regAppTabel ein
			AddRegAppTableRecord(dba, AppName_Support);
			xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, AppName_Support));
		}

        /// <summary>
        /// Same start as for supports, but for part lists under AppName_Part.
        /// </summary>
        private static void InitXDataArray4Part(DatabaseAccess dba)
        {
            xDataArray = new List<TypedValue>();
            AddRegAppTableRecord(dba, AppName_Part);
            xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, AppName_Part));
        }

        private static void AddPoint3D2XdataArray(string PtName, DRALAVIK.Support.Interface.IPoint pt)
        {
            AddPoint3D2XdataArray(PtName, new Teigha.Geometry.Point3d(pt.X, pt.Y, pt.Z));
        }
        /// <summary>
        /// Writes the key and then the point as a single 1010 entry that carries X, Y and Z
        /// together.
        /// </summary>
        private static void AddPoint3D2XdataArray(string Key, Teigha.Geometry.Point3d pt)
        {
            xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, Key));
            xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataXCoordinate, pt)); //1010
        }
        /// <summary>
        /// A null value writes neither key nor value, so every key in the list is followed by its
        /// value; a missing value simply leaves its key out.
        /// </summary>
        private static void AddDouble2XdataArray(string Key, double? value)
        {
            if (value != null)
            {
                xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, Key));
                xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataReal, value.Value)); //1040
            }
        }

        /// <summary>
        /// true and false are stored as 1 and 0 in a 1070 integer entry.
        /// </summary>
        private static void AddBool2XdataArray(string Key, bool? value)
        {
            if (value != null)
            {
                xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, Key));
                xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, (short)(value.Value ? 1 : 0))); //1070
            }
        }

        private static void AddShort2XdataArray(string Key, short? value)
        {
            if (value != null)
            {
                xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, Key));
                xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, value.Value)); //1070
            }
        }
        /// <summary>
        /// The int is narrowed to short because 1070 entries hold 16-bit integers.
        /// </summary>
        private static void AddInt2XdataArray(string Key, int? value)
        {
            if (value != null)
            {
                xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, Key));
                xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, (short)value.Value)); //1070
            }
        }

        /// <summary>
        /// Has no null check, unlike the numeric helpers: key and value are both always written as
        /// 1000 strings, which is why ToEnumerator reads whatever follows a key as its value.
        /// </summary>
        private static void AddString2XdataArray(string ValueName, string value)
        {
            xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ValueName)); //1000
            xDataArray.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, value)); //1000
        }


        /// <summary>
        /// Fills xDataArray in a fixed order. For example, PartNo "A1" with B = 10 and every other
        /// nullable value null gives 1001 DRALAVIK_PART, 1000 PartNo, 1000 A1, 1000 Bdim, 1040 10,
        /// 1000 TwoD, and 1000 with an empty string.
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
            // A null TwoD is stored as an empty string, and IsEqual skips empty string values when
            // it compares.
            AddString2XdataArray(KEY_2D, info.TwoD ?? string.Empty);
            AddShort2XdataArray(KEY_Index, info.Index);
        }

        public static ResultBuffer FromPartInfo(DatabaseAccess dba, IPartInfo info)
        {
            SetXdataFromPartInfo(dba, info);
            // The array copy keeps this buffer independent of the next rebuild of xDataArray.
            return new ResultBuffer(xDataArray.ToArray());
        }

        /// <summary>
		/// Add a new PartInfo to the DBObject’s extension dictionary. To modify or replace data that is
		/// already contained in the dictionary, use a WriteObject operation instead.
		/// </summary>
		/// <param name="dBObject"></param>
		/// <param name="dba"></param>
		/// <param name="info"></param>
		public static void AddDralavikPartInfo(this DBObject dBObject, DatabaseAccess dba, IPartInfo info)
        {
            // A null object raises an exception that is logged rather than passed to the caller. A
            // null info returns without writing anything. Otherwise the part list is stored as an
            // Xrecord under AppName_Part, replacing an earlier entry of that name.
            try
            {
                if (dBObject == null)
                {
                    throw new Exception("Methode AddXdataToLISEGApart: Parameter part can't be Nothing");
                }
                else if (info == null) return;

                // Built before the dictionary is opened; the Xrecord below is filled from this
                // list.
                SetXdataFromPartInfo(dba, info);
                ObjectId objectId = dBObject.ExtensionDictionary;
                if (objectId == ObjectId.Null)
                {
                    dBObject.CreateExtensionDictionary();
                    objectId = dBObject.ExtensionDictionary;
                }
                using (DBDictionary dBDictionary = (DBDictionary)dba.GetObject(objectId, OpenMode.ForRead))
                {
                    using (Xrecord xrecord = new Xrecord())
                    {
                        using (ResultBuffer resultBuffer = new ResultBuffer(xDataArray.ToArray()))
                        {
                            xrecord.Data = resultBuffer;
                            dBDictionary.UpgradeOpen();
                            dBDictionary.SetAt(AppName_Part, xrecord);
                            dba.AddNewlyCreatedDBObject(xrecord, true);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GlobalFunctions.LogAndPrint(e);
            }
        }

        /// <summary>
        /// Determines whether the current object matches the specified DRALAVIK part xdata.
        /// </summary>
        /// <param name="dBObject">The database object.</param>
        /// <param name="dba">The database access object.</param>
        /// <param name="xdata">The DRALAVIK part's xdata.</param>
        /// <returns>true if both part infos are the same, otherwise, false.</returns>
        public static bool HasSameDralavikPartInfo(this DBObject dBObject, DatabaseAccess dba, IList<TypedValue> xdata)
        {
            // When no part Xrecord exists, GetExtensionData returns the object's XData, so that is
            // what gets compared.
            using (ResultBuffer value = GetExtensionData(dba, dBObject, AppName_Part))
            {
                if(value == null)
                {
                    return false;
                }
                // Compares key/value pairs rather than raw entries, so the order of the pairs does
                // not matter.
                return IsEqual(value.ToEnumerator(), xdata);
            }
        }

        /// <summary>
        /// Returns the xDataArray list itself, not a copy, so changes made through the result also
        /// reach xDataArray until the next build replaces it.
        /// </summary>
        internal static IList<TypedValue> CreateXData(DatabaseAccess dba, IPartInfo info)
        {
            SetXdataFromPartInfo(dba, info);
            return xDataArray;
        }

        private static void SetXDataArray4DralavikSupport(DatabaseAccess dba, DRALAVIK.Support.Interface.ISupport Support, string SupportGeneratedBy)
        {
            //initialize collection for xdata
            InitXDataArray4Support(dba);
            try
            {
                // The generator name is always written, even when Support is null, so the list
                // then holds only the app name and this pair.
                AddString2XdataArray("SupGenBy", SupportGeneratedBy);
                if (Support != null)
                {
                    // Pipe coordinates are written as three separate reals and, below, once more
                    // as one PipeCenter point.
                    AddString2XdataArray("Hangermark", Support.HangerMarkNo);
                    AddDouble2XdataArray("Height", Convert.ToDouble(Support.Height));
                    // This support-level Width key comes before the part-level Width keys, so
                    // lookups by "Width" find this value.
                    AddDouble2XdataArray("Width", Support.Width);
                    AddDouble2XdataArray("WidthDB", Support.WidthDB);
                    AddDouble2XdataArray("Xcoor", Support.Pipe.X);
                    AddDouble2XdataArray("Ycoor", Support.Pipe.Y);
                    AddDouble2XdataArray("Zcoor", Support.Pipe.Z);
                    AddDouble2XdataArray("Zangle", Support.Pipe.Zangle);
                    AddInt2XdataArray("ConfigNo", Support.ConfigurationNumber);
                    AddPoint3D2XdataArray("PipeCenter", (DRALAVIK.Support.Interface.IPoint)Support.Pipe);
                    // Connection points are keyed ConPt1, ConPt2 and so on, in enumeration order.
                    int num = 1;
                    foreach (DRALAVIK.Support.Interface.IConnectionPoint item in Support.BuildingConnectionPoints)
                    {
                        AddPoint3D2XdataArray(string.Format("ConPt{0}", num), item);
                        num++;
                    }
                    // Each part repeats the same keys, so GetSupportValue and GetTuple return the
                    // first part's values; only the sequence order keeps the parts apart.
                    foreach (DRALAVIK.Support.Interface.IPart part in Support.PartList)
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
                // Logged only; the list keeps the entries added before the exception, so callers
                // receive a partial buffer.
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        /// <summary>
        /// Liefert die Daten des Supports als ResultBuffer.
        /// </summary>
        /// <param name="dba"></param>
        /// <param name="Support"></param>
        /// <param name="SupportGeneratedBy"></param>
        /// <returns></returns>
        public static ResultBuffer SupportDataAsResultBuffer(DatabaseAccess dba, DRALAVIK.Support.Interface.ISupport Support, string SupportGeneratedBy)
        {
            // Builds the same buffer as ForDralavikSupport.
            SetXDataArray4DralavikSupport(dba, Support, SupportGeneratedBy);
            return new ResultBuffer(xDataArray.ToArray());
        }

        /// <summary>
		/// Returns a ResultBuffer like DXF-Data but only with the DralavikSupport Data
		/// </summary>
		/// <param name="dba"></param>
		/// <param name="Support"></param>
		/// <returns></returns>
		public static ResultBuffer ForDralavikSupport(DatabaseAccess dba, DRALAVIK.Support.Interface.ISupport Support, string SupportGeneratedBy)
		{
			SetXDataArray4DralavikSupport(dba, Support, SupportGeneratedBy);
			return new ResultBuffer(xDataArray.ToArray());
		}

        /// <summary>
        /// Flattens the support into named attribute values. Connection point coordinates are
        /// stored as strings, while the other values keep their own types.
        /// </summary>
        internal static Dictionary<string, object> ToAttributeDictionary(DRALAVIK.Support.Interface.ISupport Support, string SupportGeneratedBy)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>()
            {
                ["Manufacturer"] = "DRALAVIK",
                ["BlockType"] = "SUPPORT",
                ["GeneratedBy"] = SupportGeneratedBy,
            };
            try
            {
                if (Support != null)
                {
                    dict.Add("HangerMarkNo", Support.HangerMarkNo);
                    dict.Add("Height", Support.Height);
                    dict.Add("Width", Support.Width);
                    dict.Add("Width.DB", Support.WidthDB);
                    dict.Add("Pipe.X", Support.Pipe.X);
                    dict.Add("Pipe.Y", Support.Pipe.Y);
                    dict.Add("Pipe.Z", Support.Pipe.Z);
                    dict.Add("Angle.Z", Support.Pipe.Zangle);

                    // num is incremented before use, so the names start at ConnectionPoint1 and
                    // Part1 and stay unique for Dictionary.Add.
                    int num = 0;
                    foreach (DRALAVIK.Support.Interface.IConnectionPoint item in Support.BuildingConnectionPoints)
                    {
                        num++;
                        dict.Add($"ConnectionPoint{num}.X", $"{item.X}");
                        dict.Add($"ConnectionPoint{num}.Y", $"{item.Y}");
                        dict.Add($"ConnectionPoint{num}.Z", $"{item.Z}");
                    }

                    num = 0;
                    foreach (DRALAVIK.Support.Interface.IPart part in Support.PartList)
                    {
                        num++;
                        dict.Add($"Part{num}.Number", part.PartNo);
                        dict.Add($"Part{num}.Orientation", part.Ori);
                        dict.Add($"Part{num}.Rotation90", part.Rot90);
                        dict.Add($"Part{num}.Orientation.Bottom", part.Ori_Bottom);
                        dict.Add($"Part{num}.Dimension.E", part.E_Dim);
                        dict.Add($"Part{num}.Pipe.Diameter", part.PipeDiameter);
                        dict.Add($"Part{num}.Width", part.Width);
                        dict.Add($"Part{num}.Position.X", part.Position.X);
                        dict.Add($"Part{num}.Position.Y", part.Position.Y);
                        dict.Add($"Part{num}.Position.Z", part.Position.Z);
                        dict.Add($"Part{num}.TopConnection", part.TopCon);
                    }
                }
               }
            catch (Exception e)
            {
                // After an exception, the entries added so far are still returned.
                GlobalFunctions.LogAndPrint(e);
                
            }
            return dict;
        }

        /// <summary>
        /// Skips entries until the first 1000 entry equal to key, then returns the entry after it.
        /// For example, with 1000 Height followed by 1040 2.5, key "Height" yields 1040 2.5. The
        /// result is null only for a null buffer; a missing key gives a default TypedValue.
        /// </summary>
        public static TypedValue? GetSupportValue(this ResultBuffer resultBuffer, string key)
        {
            return resultBuffer?.AsArray()
                .SkipWhile(tv => tv.TypeCode != (int)DxfCode.ExtendedDataAsciiString || !tv.Value.Equals(key))
                .Skip(1)
                .FirstOrDefault();
        }

        public static object GetSupportValue(this ResultBuffer resultBuffer, DxfCode code, string key)
        {
            TypedValue? typedValue = resultBuffer?.GetSupportValue(key);
            if (typedValue.HasValue)
            {
                // The value is returned only when its group code matches code, so a 1040 value
                // asked for as ExtendedDataReal gives the double, and anything else gives null.
                if (typedValue.Value.TypeCode == (short)code)
                {
                    return typedValue.Value.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Wraps the buffer's enumerator in a lazy sequence, so entries are read only as callers
        /// iterate.
        /// </summary>
        private static IEnumerable<TypedValue> ToEnumerator(this ResultBuffer rb)
		{
			ResultBufferEnumerator enumReBuf = rb.GetEnumerator();
			while (enumReBuf.MoveNext())
			{
				yield return enumReBuf.Current;
			}
		}
        /// <summary>
        /// Pairs each 1000 key with the entry that follows it, yielding name, value and that
        /// entry's code. For example, 1001 app, 1000 Height, 1040 2.5 yields ("Height", 2.5, 1040);
        /// the 1001 entry is skipped. The value entry is consumed, so a 1000 string value is never
        /// taken as a key.
        /// </summary>
        internal static IEnumerable<Tuple<string, object, int>> ToEnumerator<T>(this IEnumerable<T> rb)
        {
            IEnumerator<T> enumReBuf = rb.GetEnumerator();
            while (enumReBuf.MoveNext())
            {
                //look for key
                if (GetKey(enumReBuf.Current) == 1000)
                {
                    string key = GetValue(enumReBuf.Current).ToString();
                    enumReBuf.MoveNext();
                    int code = GetKey(enumReBuf.Current);
                    object value = GetValue(enumReBuf.Current);
                    yield return new Tuple<string, object, int>(key, value, code);
                }
            }
        }
        /// <summary>
        /// Names and codes must match. Two empty or null strings under code 1000 count as equal;
        /// otherwise the values are compared with Equals, and null matches only null.
        /// </summary>
        public static bool Equals(Tuple<string, object, short> a, Tuple<string, object, short> b)
        {
            if (!a.Item1.Equals(b.Item1)) return false;
            if (!a.Item3.Equals(b.Item3)) return false;
            if (a.Item3.Equals((short)1000))
            {
                if (string.IsNullOrEmpty((string)a.Item2) && string.IsNullOrEmpty((string)b.Item2))
                {
                    return true;
                }
            }
            return a.Item2?.Equals(b.Item2) ?? b.Item2 == null;
        }
        public static bool IsEqual<T>(IEnumerable<T> rb1, IEnumerable<T> rb2)
        {
            // Pairs from rb2 with an empty string value are left out, so an absent TwoD and an
            // empty TwoD compare alike.
            List<Tuple<string, object, int>> list = rb2.ToEnumerator().Where((Tuple<string, object, int> e) => !e.Item3.Equals(1000) || !string.IsNullOrEmpty((string)e.Item2)).ToList();
            foreach (Tuple<string, object, int> tuple in rb1.ToEnumerator())
            {
                bool flag = false;
                // Loops over a copy so that matches can be removed from list during the loop;
                // every pair equal to the current one is removed, not just the first.
                foreach (Tuple<string, object, int> item in list.ToList())
                {
                    // Tuple equality compares each item with its own type's Equals, so a double 10
                    // and an int 10 do not match.
                    if (object.Equals(tuple, item))
                    {
                        flag = true;
                        list.Remove(item);
                        continue;
                    }
                }

                if (flag)
                {
                    continue;
                }
                // An unmatched empty string pair from rb1 is ignored; any other unmatched pair
                // makes the lists unequal.
                if (tuple.Item3.Equals(1000) && string.IsNullOrEmpty((string)tuple.Item2))
                {
                    continue;
                }

                return false;
            }

            // Equal only when every rb2 pair was matched. For example, if rb1 has Bdim 10 twice
            // and rb2 has it once, the second one finds no match and the result is false.
            return list.Count == 0;
        }

        /// <summary>
        /// Yields three fixed attributes first, with GeneratedBy taken from this assembly's name,
        /// and then every key/value pair from the buffer.
        /// </summary>
        internal static IEnumerable<Tuple<string, object, int>> ToAttributeDefinitions(this ResultBuffer rb, string blockType)
        {
            yield return new Tuple<string, object, int>("Manufacturer", "DRALAVIK", 1000);
            yield return new Tuple<string, object, int>("BlockType", blockType, 1000);
            yield return new Tuple<string, object, int>("GeneratedBy", Assembly.GetExecutingAssembly().GetName().Name, 1000);
            foreach (Tuple<string, object, int> item in rb.ToEnumerator().ToEnumerator())
            {
                yield return item;
            }
        }
        internal static Tuple<string, object, int> GetTuple(this ResultBuffer rb, string DataName)
        {
            // Returns the first pair with that name, or null if there is none.
            return rb.ToEnumerator().ToEnumerator().FirstOrDefault((e) => e.Item1.Equals(DataName));
        }
        internal static int GetConfiguration(this ResultBuffer rb)
        {
            Tuple<string, object, int> tuple = rb.GetTuple("ConfigNo");
            // A missing ConfigNo gives 0.
            return (tuple == null) ? 0 : Convert.ToInt32(tuple.Item2);
        }
        internal static string GetHangerMarkNo(this ResultBuffer rb)
        {
            Tuple<string, object, int> tuple = rb.GetTuple("Hangermark");
            // A missing Hangermark gives an empty string.
            return (tuple == null) ? string.Empty : tuple.Item2.ToString();
        }
    }
}
