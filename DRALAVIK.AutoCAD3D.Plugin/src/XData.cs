/*
 * Builds and reads AutoCAD extended entity data for plugin parts and supports. Each writer first
 * registers its application name in the drawing. It then resets a shared static list so that it
 * starts with the 1001 application-name entry. Next it appends pairs, each a 1000 string key
 * followed by a typed value, and finally packs the list into a ResultBuffer. The reading helpers
 * walk a buffer the same way, pairing each 1000 entry with the entry after it. Because the list is
 * a single static field, one build must be packed before another starts.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DRALAVIK.AutoCAD3D.Plugin
{
    static class XData
    {
        /// <summary>
        /// These registered application names mark which kind of object the xdata describes.
        /// </summary>
        public const String AppName_Support = "DRALAVIK_SUPPORT";
        public const String AppName_Part = "DRALAVIK_PART";

        /// <summary>
        /// Part keys are written as 1000 strings before each value, and ToDictionary uses them as
        /// dictionary keys.
        /// </summary>
        public const String KEY_PartNo = "PartNo";
        public const String KEY_Bdim = "Bdim";
        public const String KEY_Edim = "Edim";
        public const String KEY_Ldim = "Ldim";
        public const String KEY_Sdim = "Sdim";
        public const String KEY_Wdim = "Wdim";
        public const String KEY_Zdim = "Zdim";
        public const String KEY_BlockPos = "BlockPos";
        public const String KEY_UseExtension = "UseExtension";
        public const String KEY_Index = "Index";

        /// <summary>
        /// This is the list under construction: the Init methods replace it, the Add methods append
        /// to it and the packing callers read it.
        /// </summary>
        static List<TypedValue> xDataArray;

        /// <summary>
        /// A record is created only when the name is missing, so repeated calls add nothing.
        /// AutoCAD needs the application name registered before it stores xdata under it.
        /// </summary>
        static void AddRegAppTableRecord(string regAppName)
        {
            using (Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                // The lock is on the active document, while the transaction is on the working
                // database. Both need to be the same drawing.
                using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    RegAppTable rat = (RegAppTable)trans.GetObject(HostApplicationServices.WorkingDatabase.RegAppTableId, OpenMode.ForRead);
                    if (!rat.Has(regAppName))
                    {
                        using (RegAppTableRecord ratr = new RegAppTableRecord())
                        {
                            ratr.Name = regAppName;

                            // The table is opened for read and upgraded to write only when a
                            // record has to be added.
                            rat.UpgradeOpen();
                            rat.Add(ratr);
                            // Registering the new record with the transaction lets the commit make
                            // it persist.
                            trans.AddNewlyCreatedDBObject(ratr, true);
                        }
                    }
                    // The commit also runs when nothing was added, so the transaction ends
                    // normally.
                    trans.Commit();
                }
            }
        }


        static void InitXDataArray4Support()
        {
            // Any earlier list is discarded. The application-name entry must come before all pairs
            // that belong to it.
            xDataArray = new List<TypedValue>();
            AddRegAppTableRecord(AppName_Support);
            xDataArray.Add(new TypedValue(1001, AppName_Support)); //1001=DXF code for an application name
        }
        
        static void InitXDataArray4Part()
        {
            xDataArray = new List<TypedValue>();
            AddRegAppTableRecord(AppName_Part);
            xDataArray.Add(new TypedValue(1001, AppName_Part)); //1001=DXF code for an application name
        }

        static void AddPoint3D2XdataArray(string PtName, DRALAVIK.Support.Interface.IPoint pt)
        {
            // The interface point's coordinates are copied unchanged into an AutoCAD point, with
            // no transformation.
            AddPoint3D2XdataArray(PtName, new Autodesk.AutoCAD.Geometry.Point3d(pt.X, pt.Y, pt.Z));
        }

        static void AddPoint3D2XdataArray(string Key, Autodesk.AutoCAD.Geometry.Point3d pt)
        {
            xDataArray.Add(new TypedValue(1000, (Key)));      //1000=Dxf code for a string
            xDataArray.Add(new TypedValue(1010, (pt)));   //1010=DXF code for a Point3D
        }

        static void AddDouble2XdataArray(string Key, double? value)
        {
            // A null value adds neither key nor value, so absent dimensions leave no entries, and
            // readers only find the keys that are present.
            if (value != null)
            {
                xDataArray.Add(new TypedValue(1000, Key));   //1000=DXF code for a string
                xDataArray.Add(new TypedValue(1040, value)); //1040=DXF code for a floating point number
            }
        }

        static void AddBool2XdataArray(string Key, bool? value)
        {
            if (value != null)
            {
                xDataArray.Add(new TypedValue(1000, Key));   //1000=DXF code for a string
                xDataArray.Add(new TypedValue(1070, (short)(value == true ? 1 : 0))); //1070 = DXF code for 16Bit Integer (in dieser Funktion den Bool als True/False bzw 1/0 abgelegt)
            }
        }

        static void AddShort2XdataArray(string Key, short? value)
        {
            if (value != null)
            {
                xDataArray.Add(new TypedValue(1000, Key));   //1000=DXF code for a string
                xDataArray.Add(new TypedValue(1070, value)); //1070 = DXF code for 16Bit Integer
            }
        }

        static void AddInt2XdataArray(string Key, int? value)
        {
            if (value != null)
            {
                xDataArray.Add(new TypedValue(1000, Key));   //1000=DXF code for a string
                // The value is narrowed to short to fit the 16-bit 1070 code. Only values from
                // -32768 to 32767 keep their number.
                xDataArray.Add(new TypedValue(1070, (short)value.Value)); //1070 = DXF code for 16Bit Integer
            }
        }

        static void AddString2XdataArray(string ValueName, string value)
        {
            // Unlike the numeric helpers, this adds the pair even when the string value is null.
            xDataArray.Add(new TypedValue(1000, ValueName)); //1000=DXF code for a string
            xDataArray.Add(new TypedValue(1000, value)); //1000=DXF code for a string
        }

        /// <summary>
        /// Sets the entity's xdata under the part application name, and the entity must be open for
        /// write. Any failure is logged and not rethrown, and the entity then keeps whatever xdata
        /// it had. A null part, a null info or a registration error all count as failures.
        /// </summary>
        public static void AddToDralavikPart(Entity part, PartInfo info)
        {

            try
            {
                if (null == part)
                {
                    throw new System.Exception("Methode AddXdataToLISEGApart: Parameter part can't be Nothing");
                }

                InitXDataArray4Part();
                AddString2XdataArray(KEY_PartNo, info.PartNo);
                AddDouble2XdataArray(KEY_Bdim, info.B);
                AddDouble2XdataArray(KEY_Edim, info.E);
                AddDouble2XdataArray(KEY_Ldim, info.L);
                AddDouble2XdataArray(KEY_Sdim, info.S);
                AddDouble2XdataArray(KEY_Zdim, info.Z);
                AddDouble2XdataArray(KEY_Wdim, info.Width);
                AddDouble2XdataArray(KEY_BlockPos, info.BlockPos);
                AddBool2XdataArray(KEY_UseExtension, info.UseExtension);
                AddShort2XdataArray(KEY_Index, info.Index);

                ResultBuffer rb = new ResultBuffer(xDataArray.ToArray());
                part.XData = rb;
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        /// <summary>
        /// Init runs outside the try, so a failure to register the app reaches the caller. After a
        /// logged exception the partly filled list stays, and ForDralavikSupport still packs it. A
        /// null Support stores only SupGenBy.
        /// </summary>
        private static void SetXDataArray4DralavikSupport(DRALAVIK.Support.Interface.ISupport Support, string SupportGeneratedBy)
        {
            InitXDataArray4Support();

            try
            {
                AddString2XdataArray("SupGenBy", SupportGeneratedBy);

                if (Support != null)
                {
                    //Gesamtsupport
                    AddString2XdataArray("Hangermark", Support.HangerMarkNo);
                    AddDouble2XdataArray("Height", Support.Height);
                    AddDouble2XdataArray("Width", Support.Width);
                    AddDouble2XdataArray("WidthDB", Support.WidthDB);
                    AddDouble2XdataArray("Xcoor", Support.Pipe.X);
                    AddDouble2XdataArray("Ycoor", Support.Pipe.Y);
                    AddDouble2XdataArray("Zcoor", Support.Pipe.Z);
                    AddDouble2XdataArray("Zangle", Support.Pipe.Zangle);
                    //Support-Pipe (Teil 00)
                    AddPoint3D2XdataArray("PipeCenter", Support.Pipe);
                    //Anbindungspunkte
                    int index = 1;
                    // Connection points are numbered from 1 in enumeration order, giving keys
                    // ConPt1, ConPt2 and so on.
                    foreach (DRALAVIK.Support.Interface.IConnectionPoint cp in Support.BuildingConnectionPoints)
                    {
                        AddPoint3D2XdataArray(String.Format("ConPt{0}", index), cp);
                        index++;
                    }
                    //Teile
                    foreach (DRALAVIK.Support.Interface.IPart p in Support.PartList)
                    {
                        // The same keys repeat for every part, and Width also repeats the
                        // support's own Width. The list therefore has to be read in order, for
                        // example with ToEnumerator, because ToDictionary would throw on the
                        // second Typ.
                        AddString2XdataArray("Typ", p.PartNo);
                        AddInt2XdataArray("Ori", p.Ori);
                        AddInt2XdataArray("Rot90", p.Rot90);
                        AddInt2XdataArray("Ori_Bottom", p.Ori_Bottom);
                        AddDouble2XdataArray("E_DIM", p.E_Dim);
                        AddDouble2XdataArray("Pipe", p.PipeDiameter);
                        AddDouble2XdataArray("Width", p.Width);
                        AddDouble2XdataArray("Xoff", p.Position.X);
                        AddDouble2XdataArray("Yoff", p.Position.Y);
                        AddDouble2XdataArray("Zoff", p.Position.Z);
                        AddInt2XdataArray("TopCon", p.TopCon);
                    }
                }

            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        /// <summary>
        /// Builds the list, packs it and returns it without attaching it, so the caller decides
        /// where the buffer goes.
        /// </summary>
        public static ResultBuffer ForDralavikSupport(DRALAVIK.Support.Interface.ISupport Support, string SupportGeneratedBy)
        {
            SetXDataArray4DralavikSupport(Support, SupportGeneratedBy);

            ResultBuffer rb = new ResultBuffer(xDataArray.ToArray());

            return rb;

        }

        /// <summary>
        /// Gives a flat name/value view of a support. Connection points and parts get 1-based
        /// numbered names, such as ConnectionPoint2.X or Part1.Width.
        /// </summary>
        static internal Dictionary<string, object> ToAttributeDictionary
            (DRALAVIK.Support.Interface.ISupport Support, string SupportGeneratedBy)
        {
            // These three fixed entries are present even when Support is null.
            Dictionary<string, object> att = new Dictionary<string, object>
            {
                { "Manufacturer", "DRALAVIK" }
                ,{ "BlockType", "SUPPORT" }
                ,{ "GeneratedBy", SupportGeneratedBy }
            };

            try
            {
                if (Support != null)
                {
                    // Add throws on a repeated key, and the numbered names keep keys unique. If an
                    // exception occurs midway, it is logged and the dictionary is returned with
                    // the entries made so far.
                    att.Add("HangerMarkNo", Support.HangerMarkNo);
                    att.Add("Height", Support.Height);
                    att.Add("Width", Support.Width);
                    att.Add("Width.DB", Support.WidthDB);
                    att.Add("Pipe.X", Support.Pipe.X);
                    att.Add("Pipe.Y", Support.Pipe.Y);
                    att.Add("Pipe.Z", Support.Pipe.Z);
                    att.Add("Angle.Z", Support.Pipe.Zangle);
                    int index = 0;
                    foreach (DRALAVIK.Support.Interface.IConnectionPoint cp in Support.BuildingConnectionPoints)
                    {
                        index++;
                        // Connection point coordinates are stored as text formatted in the current
                        // culture, whereas part values keep their original types.
                        att.Add(String.Format("ConnectionPoint{0}.X", index), String.Format("{0}", cp.X));
                        att.Add(String.Format("ConnectionPoint{0}.Y", index), String.Format("{0}", cp.Y));
                        att.Add(String.Format("ConnectionPoint{0}.Z", index), String.Format("{0}", cp.Z));
                    }
                    // Part numbering starts again at 1, independently of the connection points.
                    index = 0;
                    foreach (DRALAVIK.Support.Interface.IPart p in Support.PartList)
                    {
                        index++;
                        att.Add(String.Format("Part{0}.Number", index), p.PartNo);
                        att.Add(String.Format("Part{0}.Orientation", index), p.Ori);
                        att.Add(String.Format("Part{0}.Rotation90", index), p.Rot90);
                        att.Add(String.Format("Part{0}.Orientation.Bottom", index), p.Ori_Bottom);
                        att.Add(String.Format("Part{0}.Dimension.E", index), p.E_Dim);
                        att.Add(String.Format("Part{0}.Pipe.Diameter", index), p.PipeDiameter);
                        att.Add(String.Format("Part{0}.Width", index), p.Width);
                        att.Add(String.Format("Part{0}.Position.X", index), p.Position.X);
                        att.Add(String.Format("Part{0}.Position.Y", index), p.Position.Y);
                        att.Add(String.Format("Part{0}.Position.Z", index), p.Position.Z);
                        att.Add(String.Format("Part{0}.TopConnection", index), p.TopCon);
                    }
                }

            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }

            return att;
        }

        /// <summary>
        /// Lazily yields each 1000 key together with the entry that follows it, and skips entries
        /// that are not in key position, such as the leading 1001 name. For 1001 DRALAVIK_PART,
        /// 1000 PartNo, 1000 A1, 1000 Bdim, 1040 12.5, it yields (PartNo, A1) and then (Bdim,
        /// 12.5).
        /// </summary>
        static internal System.Collections.Generic.IEnumerator<Tuple<string, object>> ToEnumerator(this ResultBuffer rb)
        {
            ResultBufferEnumerator enumReBuf = rb.GetEnumerator();
            while (enumReBuf.MoveNext())
            {
                if (enumReBuf.Current.TypeCode == 1000)
                {
                    String key = enumReBuf.Current.Value.ToString();
                    // The writers always put a value after each key, so the next entry is taken as
                    // the value, even when that value is itself a 1000 string.
                    enumReBuf.MoveNext();
                    Object value = enumReBuf.Current.Value;
                    yield return new Tuple<string, object>(key, value);
                }
            }
        }

        /// <summary>
        /// Starts with three fixed entries and then adds each key/value pair from the buffer. A key
        /// equal to Manufacturer, BlockType or GeneratedBy, or any key that repeats, makes Add
        /// throw, and nothing here catches it.
        /// </summary>
        static internal Dictionary<string, object> ToDictionary(this ResultBuffer rb)
        {
            Dictionary<string, object> att = new Dictionary<string, object>
            {
                { "Manufacturer", "DRALAVIK" }
                ,{ "BlockType", "PART" }
                ,{ "GeneratedBy", Assembly.GetExecutingAssembly().GetName().Name }
            };

            {
                ResultBufferEnumerator enumReBuf = rb.GetEnumerator();
                while (enumReBuf.MoveNext())
                {
                    if (enumReBuf.Current.TypeCode == 1000)
                    {
                        String key = enumReBuf.Current.Value.ToString();
                        enumReBuf.MoveNext();
                        Object value = enumReBuf.Current.Value;
                        att.Add(key, value);
                    }
                }
                return att;
            }
        }
    }

}
