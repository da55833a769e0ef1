/*
 * Builds part blocks in an AutoCAD drawing and checks block definitions for the DRALAVIK part and
 * support markers. AddEntityToModelSpace hands entities to MakeBlock. MakeBlock either returns a
 * lone entity unchanged, or derives a name with CreateBlockName and MakeBlockNameValid, reuses or
 * inserts a block table record and wraps it in a BlockReference. The caller then appends the
 * result to model space, attaches the part info and commits. When the name is held by a block that
 * is not a part, the name is retried with a growing numeric suffix. Callers pass in an open
 * DatabaseAccess transaction; only AddEntityToModelSpace and GetBlock commit or abort it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using DRALAVIK.AutoCAD.Painter;
using DRALAVIK.Support.Interface;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace DRALAVIK.AutoCAD.Plugin
{

	public static class BlockGroupUtils
    {
        /// <summary>
        /// Shared generator, used only by CreateUniqueBlockName to draw numeric name suffixes.
        /// </summary>
        private static readonly Random random = new Random();

        /// <summary>
        /// Upper bound on block name length, applied by MakeBlockNameValid and by the suffix width
        /// in CreateUniqueBlockName.
        /// </summary>
        private const int MAX_BLOCKNAME_LENGTH = 32;

        /// <summary>
        /// A null result from MakeBlock (duplicate-name alert or a caught error) skips the append
        /// and the commit, so the transaction is neither committed nor aborted here; any exception
        /// thrown while appending or tagging aborts it.
        /// </summary>
        internal static void AddEntityToModelSpace(DatabaseAccess dba, IEnumerable<Entity> entities, Point3d insertPoint, IPartInfo partInfo)
        {
            try
            {
                // The using disposes the wrapper only at the end of the method, so the entity is
                // still open when it is appended, tagged and committed.
                using var entity = BlockGroupUtils.MakeBlock(dba, entities, insertPoint, partInfo);

                if (entity != null) // must be a part
                {
                    dba.AppendEntityToModelSpace(entity);
                    // Registration has to follow the append so that the transaction tracks the new
                    // object and writes it on Commit.
                    dba.AddNewlyCreatedDBObject(entity, true);
                    
                    // Part info goes on the placed entity or reference as well; InsertNewBlock
                    // puts the same data on the block definition.
                    XData.AddDralavikPartInfo(entity, dba, partInfo);

                    dba.Commit();
                }
            }
            catch (Exception ex2)
            {
                // abort transaction for rollback
                dba.Abort();

                // show error message
                GlobalFunctions.ShowExceptionMessage(ex2);
            }
        }

        /// <summary>
        /// Adding point at start of parts and a second one at the end. It is used for rubberband visualization.
        /// </summary>
        private static void AddInsertionPoints(DatabaseAccess dba, BlockTableRecord btr, IEnumerable<Entity> entities, Point3d insertPoint, double dimE)
        {
            // The start point always sits at the insertion point; a second point is added only for
            // a non-zero dimE.
            using (var startPoint = new DBPoint(insertPoint))
            {
                btr.AppendEntity(startPoint);
                // With more than one entity the extent is measured along Y, with a single entity
                // along Z, and the end point is offset along that same axis.
                var YisZ = 1 < entities.Count();

                if (dimE != 0.0)
                {
                    // Entities without bounds contribute 0 to the maximum and minimum.
                    var maxZ = entities.Max(e => (YisZ ? e.Bounds?.MaxPoint.Y : e.Bounds?.MaxPoint.Z).GetValueOrDefault());
                    var minZ = entities.Min(e => (YisZ ? e.Bounds?.MinPoint.Y : e.Bounds?.MinPoint.Z).GetValueOrDefault());

                    // Takes the extreme with the larger magnitude and reduces it to its sign: minZ
                    // -40 and maxZ 10 give -40, so dir is -1. Equal magnitudes pick minZ, and both
                    // zero fall back to +1.
                    var dir = Math.Abs(minZ) < Math.Abs(maxZ) ? maxZ : minZ;
                    if (dir != 0.0)
                        dir /= Math.Abs(dir);
                    else
                        dir = 1.0;

                    // dimE is taken as millimetres and scaled to drawing units. For example, dimE
                    // 100, conv 1 and dir -1 put the end point 100 units below the insertion point
                    // on the chosen axis.
                    var conv = UnitConverter.MM2AcadUnits(dba.Database);
                    using (var endPoint = new DBPoint(insertPoint + (YisZ?Vector3d.YAxis:Vector3d.ZAxis) * dir * dimE * conv))
                    {
                        btr.AppendEntity(endPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a definition named blockName with its origin at insertPoint, moves the entities
        /// into it on layer 0, and tags it with the part info and hidden attribute definitions. It
        /// returns the id assigned by bt.Add.
        /// </summary>
        private static ObjectId InsertNewBlock(DatabaseAccess dba, BlockTable bt,
            IEnumerable<Entity> entities, Point3d insertPoint, IPartInfo partInfo, string blockName)
        {
            using var blockTableRecord = new BlockTableRecord
            {
                Name = blockName,
                Origin = insertPoint
            };

            // The record must be in the block table before it is registered with the transaction
            // and before entities are appended to it.
            var objhandBlockReference = bt.Add(blockTableRecord);

            try
            {
                foreach (Entity item in entities)
                {
                    item.Layer = "0";
                }
            }
            catch (Exception layerEx)
            {
                // just log this exception. For parts that will only contains one entity this is an
                // important operation, because in painter and rubberband we will check that the
                // selected and moved entity id a block and a part substructure. So these parts must
                // be in Layer 0 !!!!

                GlobalFunctions.LogAndPrint("Layer of entity can't be set !" +
                    Environment.NewLine + layerEx.Message +
                    Environment.NewLine + layerEx.ToString());
            }

            // Registers the new definition so the transaction commits it together with the
            // entities appended below.
            dba.AddNewlyCreatedDBObject(blockTableRecord, true);

            foreach (var entity in entities)
            {
                // The entities now belong to the definition; MakeBlock disposes the caller's
                // wrappers afterwards.
                blockTableRecord.AppendEntity(entity);
            }

            XData.AddDralavikPartInfo(blockTableRecord, dba, partInfo);
            // Attribute definitions are stacked from btr.Origin, which equals insertPoint here.
            AddAttributeDefinitions(blockTableRecord, dba, partInfo);

            return objhandBlockReference;
        }

        /// <summary>
        /// Finds a definition by matching part XData, not by name, so the result can carry a
        /// different name than the one MakeBlock built. A live match is returned at once. An erased
        /// match is kept only if it is the first match found and no live match follows. With no
        /// match the result is ObjectId.Null.
        /// </summary>
        private static ObjectId GetExistingBlock(DatabaseAccess dba, BlockTable bt, IPartInfo info)
        {
            ObjectId objhand = ObjectId.Null;
            // The comparison data is built once from info and reused for every record.
            var xData = XData.CreateXData(dba, info);
            foreach (ObjectId objectId in bt)
            {
                // The third argument opens erased records too, so erased definitions are compared
                // as well.
                using (SymbolTableRecord symbolTableRecord = (SymbolTableRecord)dba.GetObject(objectId, OpenMode.ForRead, true))
                {
                    if (XData.HasSameDralavikPartInfo(symbolTableRecord, dba, xData))
                    {
                        if (objhand.IsNull && objectId.IsErased)
                        {
                            objhand = objectId;
                        }
                        else if (!objectId.IsErased)
                        {
                            objhand = symbolTableRecord.ObjectId;
                            break;
                        }

                    }

                }
            }

            return objhand;
        }

        /// <summary>
        /// Returns the first entity unchanged when there is exactly one and PartAsBlock is off, or
        /// whenever partInfo is null; with several entities and no part info, only the first one is
        /// returned. Otherwise it returns a new BlockReference at insertPoint, or null after a
        /// duplicate-name alert or a caught exception.
        /// </summary>
        private static Entity MakeBlock(DatabaseAccess
            dba, IEnumerable<Entity> entities, Point3d insertPoint, IPartInfo partInfo)
        {
            GlobalFunctions.LogAndPrint("Function MakeBlock (b) (1)");
            Entity returnEnt; // result

            if ((entities.Count() == 1 && !Settings.Instance.SettingsCommon.PartAsBlock) || partInfo == null)
            {
                returnEnt = entities.First();
            }
            else
            {
                try
                {
                    ObjectId idx = ObjectId.Null;
                    string blockName = CreateBlockName(partInfo);
                    // Null means no suffix yet; the first name clash sets it to 1 and each further
                    // clash adds one.
                    uint? counter = null;
                    bool loopDef;

                    using (var bt = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite))
                    {
                        do
                        {
                            loopDef = false;

                            // Shortens and sanitises the name and, once counter is set, appends it
                            // as a suffix.
                            blockName = MakeBlockNameValid(blockName, counter);

                            if (!bt.Has(blockName)) // block not exists in this drawing
                            {
                                idx = InsertNewBlock(dba, bt, entities, insertPoint, partInfo, blockName);
                            }
                            else // block definition exists
                            {
                                // The name is taken, so a definition is searched for by part data
                                // instead of by name.
                                idx = GetExistingBlock(dba, bt, partInfo);

                                // A matching definition that was erased is replaced by a new one
                                // under blockName.
                                if (!idx.IsNull && idx.IsErased)
                                {
                                    idx = InsertNewBlock(dba, bt, entities, insertPoint, partInfo, blockName);
                                }
                                else if (!IsBlockDralavikPart(dba, idx))
                                {
                                    if (counter == null)
                                    {
                                        // Unless duplicates are allowed by the settings, the user
                                        // is alerted and null is returned, which makes
                                        // AddEntityToModelSpace skip the commit.
                                        if (!Settings.Instance.SettingsCommon.IgnoreDuplicateBlockName)
                                        {
                                            AcAp.ShowAlertDialog(string.Format(Properties.Resources.BlockWithTheSameNameAlreadyInTheDatabaseAn, blockName));
                                            return null;
                                        }
                                        counter = 1;
                                    }
                                    else
                                    {
                                        counter = counter.Value + 1;
                                    }

                                    // Runs the loop again with the new suffix.
                                    loopDef = true;
                                }
                            }
                        } while (loopDef);

                        // Make a blockReference and append the created block into the parameter entity
                        returnEnt = new BlockReference(insertPoint, idx);

                        // The reference goes on layer 0 for the same reason as the entities in
                        // InsertNewBlock; a failure here is only logged.
                        try
                        {
                            returnEnt.Layer = "0";
                        }
                        catch (Exception layerEx)
                        {
                            GlobalFunctions.LogAndPrint("Layer of block reference can't be set !" +
                                Environment.NewLine + layerEx.Message +
                                Environment.NewLine + layerEx.ToString());
                        }

                        // Inserted entities are owned by the definition by now. When an existing
                        // definition was reused, they were never added to the database, and
                        // disposing them discards them.
                        foreach (var entity in entities)
                            entity.Dispose();

                        GlobalFunctions.LogAndPrint("Function MakeBlock (b) (2)");
                    }

                }
                catch (Exception exb)
                {
                    GlobalFunctions.LogAndPrint("Function MakeBlock (b) (3)");
                    // show error message
                    GlobalFunctions.ShowExceptionMessage(exb);
                    // Null tells the caller that nothing was built.
                    returnEnt = null;
                }

            }

            GlobalFunctions.LogAndPrint("Function MakeBlock (b) (4)");

            return returnEnt;
        }

        /// <summary>
        /// Builds the block at the origin from the part's single entity. It then applies the anchor
        /// orientation and afterwards the anchor position, so the orientation acts while the
        /// reference still sits at the origin.
        /// </summary>
        public static Entity MakePartBlock(DatabaseAccess dba,
            Tuple<Entity, Dravarix.Habitus.Model.Catalogs.ConstructionPart> PartDef)
        {
            GlobalFunctions.LogAndPrint("Function MakePartBlock (a) (1)");
            // Part info comes from the catalog entry's linked object, cast to IPart.
            var part = new PartInfo(PartDef.Item2.LinkedObject as DRALAVIK.Support.Interface.IPart);

            var returnEnt = MakeBlock(dba, new List<Entity> { PartDef.Item1 }, Point3d.Origin, part);
            
            if (returnEnt != null)
            {
                // return new part
                var anchor = PartDef.Item2.Anchor;
                var o = anchor.Orientation;
                var p = anchor.Position;

                // The orientation comes before the move, because MakeBlock placed the reference at
                // the origin.
                returnEnt.TransformBy(o);
                returnEnt.Move(p);
            }

            GlobalFunctions.LogAndPrint("Function MakePartBlock (a) (2)");
            return returnEnt;
        }

        /// <summary>
        /// Returns the first non-erased record whose Name equals BlockName; erased records with
        /// that name are only logged. The result is null when none is found or when an exception
        /// occurs, and the exception also aborts the whole transaction.
        /// </summary>
        private static BlockTableRecord GetBlock(DatabaseAccess dba, string BlockName)
        {
            try
            {
                using (var bt = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite))
                {
                    if (bt.Has(BlockName))
                    {
                        foreach (ObjectId objectId in bt)
                        {
                            // Erased records are opened too, so their names can be compared and
                            // logged.
                            var btr = (BlockTableRecord)dba.GetObject(objectId, OpenMode.ForRead, true, true);
                            if (btr.Name == BlockName)
                            {
                                if (objectId.IsErased)
                                    GlobalFunctions.LogAndPrint(">>>>>>>>>>>>> Gelöschten Block " + BlockName + " gefunden ! <<<<<<<<<<<<<");
                                else
                                {
                                    GlobalFunctions.LogAndPrint(">>>>>>>>>>>>> Nicht gelöschten Block " + BlockName + " gefunden ! <<<<<<<<<<<<<<<<<<");
                                    return btr;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                dba.Abort();
                GlobalFunctions.ShowExceptionMessage(ex);
            }

            return null;
        }

        /// <summary>
        /// Check if block with name exist
        /// </summary>
        internal static bool BlockExists(DatabaseAccess dba, string BlockName)
        {
            // True only for a live block with exactly this name.
            bool exist = (GetBlock(dba, BlockName) != null);

            return exist;
        }

        /// <summary>
        /// Forwards to the name-based support check.
        /// </summary>
        internal static bool IsDralavikSupport(DatabaseAccess dba, string SupportName)
        {
            return IsBlockDralavikSupport(dba, SupportName);
        }

        /// <summary>
        /// Check if block with name exist
        /// </summary>
        private static bool IsBlockDralavikSupport(DatabaseAccess dba, string BlockName)
        {
            // Looks the record up by name. The result is true only when the record exists, is not
            // erased, and its DRALAVIK_SUPPORT XData holds an application-name entry equal to
            // DRALAVIK_SUPPORT. A missing name or an exception gives false, the latter after a
            // message is shown.
            GlobalFunctions.LogAndPrint("Checking if block is a DRALAVIK support");

            try
            {
                using (var bt = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite))
                {
                    if (bt.Has(BlockName))
                    {
                        using (var btr = (BlockTableRecord)dba.GetObject(bt[BlockName], OpenMode.ForRead, true, true))
                        {
                            if (!btr.IsErased)
                            {
                                ResultBuffer rbXData = XData.GetExtensionData(dba, btr, XData.DRALAVIK_SUPPORT);

                                // Only the DRALAVIK_SUPPORT application name entry decides the
                                // result; other XData values are just logged.
                                if (rbXData != null)
                                {
                                    foreach (TypedValue tVal in rbXData)
                                    {
                                        int valType = tVal.TypeCode;
                                        var val = tVal.Value;

                                        GlobalFunctions.LogAndPrint($"Typed value [{valType}, {val}]");

                                        if (valType == (int)DxfCode.ExtendedDataRegAppName)
                                        {
                                            if (val.ToString().Equals(XData.DRALAVIK_SUPPORT))
                                            {
                                                GlobalFunctions.LogAndPrint(">>>>>>>>>> _AcAp.Application NAME 'DRALAVIK_SUPPORT' FOUND !!! <<<<<<<<<<<<");
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }

                            // Reached when the named block is erased, has no such XData, or the
                            // marker entry is absent.
                            return false;
                        }
                    }
                }
            }
            catch (Exception exb)
            {
                GlobalFunctions.ShowExceptionMessage(exb);
            }
            return false;
        }

        /// <summary>
        /// Checks a definition id for the part marker. A null id or an erased record gives false.
        /// With an extension dictionary, only the Xrecord stored under DRALAVIK_PART is searched
        /// for an application-name entry equal to DRALAVIK_PART. The record's own XData is read
        /// only when there is no extension dictionary.
        /// </summary>
        private static bool IsBlockDralavikPart(DatabaseAccess dba, ObjectId blockObjId)
        {
            if (blockObjId.IsNull)
            {
                return false;
            }

            // The record is disposed in the finally block on every exit path.
            var btr = (BlockTableRecord)dba.GetObject(blockObjId, OpenMode.ForWrite);

            try
            {
                if (!btr.IsErased)
                {
                    var oid = btr.ExtensionDictionary;

                    if (!oid.IsNull)
                    {
                        using (var DictionaryObject = (DBDictionary)oid.GetObject(OpenMode.ForRead))
                        {
                            // Once an extension dictionary exists, a missing key gives false
                            // straight away without falling back to XData.
                            if (!DictionaryObject.Contains(XData.DRALAVIK_PART))
                            {
                                return false;
                            }

                            ObjectId xObjId = DictionaryObject.GetAt(XData.DRALAVIK_PART);

                            using (var xRecord = xObjId.GetObject(OpenMode.ForRead) as Xrecord)
                            {
                                ResultBuffer rbExtDict = xRecord.Data;

                                if (rbExtDict != null)
                                {
                                    foreach (TypedValue tVal in rbExtDict)
                                    {
                                        int valType = tVal.TypeCode;
                                        var val = tVal.Value;

                                        GlobalFunctions.LogAndPrint($"Typed value [{valType}, {val}]");

                                        if (valType == (int)DxfCode.ExtendedDataRegAppName)
                                        {
                                            if (val.ToString().Equals(XData.DRALAVIK_PART))
                                            {
                                                GlobalFunctions.LogAndPrint(">>>>>>>>>> _AcAp.Application NAME 'DRALAVIK_PART' FOUND !!! <<<<<<<<<<<<");
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }

                        }

                    }
                    else
                    {
                        // Fallback used only for records without an extension dictionary.
                        ResultBuffer rbXData = btr.XData;

                        if (rbXData != null)
                        {
                            foreach (TypedValue tVal in rbXData)
                            {
                                int valType = tVal.TypeCode;
                                var val = tVal.Value;

                                GlobalFunctions.LogAndPrint($"Typed value [{valType}, {val}] ");

                                if (valType == (int)DxfCode.ExtendedDataRegAppName)
                                {
                                    if (val.ToString().Equals(XData.DRALAVIK_PART))
                                    {
                                        GlobalFunctions.LogAndPrint(">>>>>>>>>> APPLICATION NAME 'DRALAVIK_PART' FOUND !!! <<<<<<<<<<<<");
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                return false;
            }
            finally
            {
                btr?.Dispose();
            }
        }

        internal static string NameOfCombination()
        {
            // Returns the localized block label from the plugin resources.
            return DRALAVIK.AutoCAD.Plugin.Properties.Resources.Block;
        }

        /// <summary>
        /// Name order is fixed: part number, then E, L, B, S, W, Z, BP, EXT, TwoD and index, each
        /// only when non-zero or set; e.g. part 12 with E 100 and L 50 gives DRALAVIK_12_E100_L50.
        /// </summary>
        public static string CreateBlockName(IPartInfo partInfo)
        {
            // Missing values count as zero or false and are left out of the name. The result can
            // exceed the length limit; MakeBlockNameValid shortens it later.
            var partNo = partInfo.PartNo;
            var b = partInfo.B.GetValueOrDefault();
            var e = partInfo.E.GetValueOrDefault();
            var l = partInfo.L.GetValueOrDefault();
            var s = partInfo.S.GetValueOrDefault();
            var w = partInfo.Width.GetValueOrDefault();
            var z = partInfo.Z.GetValueOrDefault();
            var i = partInfo.Index.GetValueOrDefault();
            var bp = partInfo.BlockPos.GetValueOrDefault();
            var xt = partInfo.UseExtension.GetValueOrDefault();
            var t = partInfo.TwoD;

            var name = "DRALAVIK_" + partNo;

            if (e != 0)
                name += "_E" + e.ToString();

            if (l != 0)
                name += "_L" + l.ToString();

            if (b != 0)
                name += "_B" + b.ToString();

            if (s != 0)
                name += "_S" + s.ToString();

            if (w != 0)
                name += "_W" + w.ToString();

            if (z != 0)
                name += "_Z" + z.ToString();

            if (bp != 0)
                name += "_BP" + bp.ToString();

            if (xt)
                name += "_EXT";

            // The TwoD text is appended without a letter prefix; characters other than letters,
            // digits and underscore are replaced only later by MakeBlockNameValid.
            if (!string.IsNullOrEmpty(t))
                name += "_" + t;

            if (i != 0)
                name += "_I" + i.ToString();

            return name;
        }

        public static string MakeBlockNameValid(string sourceBlockName, uint? index = null, string delimiter = "_")
        {
            string blockName = sourceBlockName.Trim();

            // Names over the limit are first compressed by dropping underscores. If the pieces
            // together are shorter than 32, the first underscore is kept. For example,
            // DRALAVIK_12345_E100_L250_B80_S10_W5 (35 chars) has pieces totalling 29, which gives
            // DRALAVIK_12345E100L250B80S10W5 (30 chars).
            if (MAX_BLOCKNAME_LENGTH < blockName.Length)
            {
                string[] parts = blockName.Split('_');
                int sumLength = parts.Sum(s => s.Length);

                if (sumLength < MAX_BLOCKNAME_LENGTH)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(parts.First());
                    sb.Append('_');
                    sb.Append(string.Concat(parts.Skip(1).ToArray()));

                    blockName = sb.ToString();
                }
                else
                {
                    blockName = string.Concat(parts);
                }
            }

            // Hard cut to 32 characters; this matters when the compressed name is still too long.
            blockName = blockName.Substring(0, Math.Min(MAX_BLOCKNAME_LENGTH, blockName.Length)).Trim();

            if (index != null)
            {
                string indexAsString = $"{index.Value}";

                // In the example above, index 3 fits (30 + 1 + 1 = 32), giving
                // DRALAVIK_12345E100L250B80S10W5_3.
                if (blockName.Length + delimiter.Length + indexAsString.Length <= MAX_BLOCKNAME_LENGTH)
                {
                    blockName += delimiter + indexAsString;
                }
                else
                {
                    // Otherwise the base is cut so that the suffix still fits. A 32-char base with
                    // index 12 is cut to 29, and the result is 32 characters.
                    int len = MAX_BLOCKNAME_LENGTH - delimiter.Length - indexAsString.Length;
                    blockName = blockName.Substring(0, len) + delimiter + indexAsString;
                }
            }

            // A source made only of whitespace is empty after Trim and ends up here.
            if (string.IsNullOrEmpty(blockName))
                throw new Exception(Properties.Resources.EmptyBlockNameFound);

            // Replacement runs after the length limits and keeps the length, so a delimiter other
            // than underscore is also turned into underscores.
            blockName = Regex.Replace(blockName, "[^a-zA-Z0-9_]", "_");

            return blockName;
        }

        /// <summary>
        /// A given name is validated and returned as is if no live block has that name. Otherwise,
        /// and whenever blockName is empty, random digits are appended to a base until the result
        /// names no live block.
        /// </summary>
        internal static string CreateUniqueBlockName(DatabaseAccess dba, string defBlockNameStart, string blockName)
        {
            string baseName;
            if (string.IsNullOrEmpty(blockName))
                baseName = defBlockNameStart;
            else
            {
                baseName = MakeBlockNameValid(blockName);
                if (!BlockExists(dba, baseName))
                {
                    return baseName;
                }
            }
            // A trailing digit gets an underscore so the random digits stay visibly separate from
            // it.
            if (char.IsDigit(baseName[baseName.Length - 1]))
            {
                baseName = baseName + "_";
            }
            // The base is capped at 26 characters. The digit width is the remaining room up to 32,
            // capped at 10, and acts as a zero-padding minimum. For example, base PIPE_ has room
            // for 27, which is capped to 10, so the number 42 gives PIPE_0000000042.
            baseName = baseName.Trim().Substring(0, Math.Min(26, baseName.Length)).Trim();
            int additionalCount = MAX_BLOCKNAME_LENGTH - baseName.Length;
            additionalCount = Math.Min(additionalCount, 10);
            do
            {
                int zahl = random.Next(Int32.MaxValue);
                string addition = zahl.ToString($"D{additionalCount}");
                blockName = baseName + addition;
            } while (BlockExists(dba, blockName));
            return blockName;
        }

        internal static string GetBlockName(ISupport support, string defBlockNameStart)
        {
            // Prefers the trimmed hanger mark number and falls back to the LICAD drawing number
            // with the LiNo_ prefix; the chosen name is then validated.
            string blockName = support.HangerMarkNo.Trim();
            if (String.IsNullOrEmpty(blockName)) blockName = "LiNo_" + support.LicadDrwNo.Trim();
            if (String.IsNullOrEmpty(blockName)) blockName = defBlockNameStart;
            blockName = MakeBlockNameValid(blockName);

            return blockName;
        }

        internal static void AddAttributeDefinitions(BlockTableRecord btr, DatabaseAccess dba, ISupport support)
        {
            // Support data is serialised with the executing assembly's name and turned into
            // attribute tuples under the SUPPORT group.
            var xRecord = XData.SupportDataAsResultBuffer(dba, support, Assembly.GetExecutingAssembly().GetName().Name);
            var toAttributeDefinitions = XData.ToAttributeDefinitions(xRecord, "SUPPORT");
            BlockGroupUtils.AddAttributeDefinitions(btr, toAttributeDefinitions);
        }

        private static void AddAttributeDefinitions(BlockTableRecord btr, DatabaseAccess dba, IPartInfo partInfo)
        {
            // Same conversion as for supports, built from the part info under the PART group.
            var xData = XData.FromPartInfo(dba, partInfo);
            var toAttributeDefinitions = XData.ToAttributeDefinitions(xData, "PART");

            BlockGroupUtils.AddAttributeDefinitions(btr, toAttributeDefinitions);
        }

        private static void AddAttributeDefinitions(
            BlockTableRecord btr,
            IEnumerable<Tuple<string, object, int>> xData)
        {
            // Each tuple becomes one attribute definition. The first sits at the block origin and
            // each later one 3 units higher in Y (0, 3, 6, ...); the offset is added to drawing
            // coordinates without unit conversion.
            double count = 0;
            double offset = 3; // mm

            foreach (var attribute in xData)
            {
                var tag = attribute.Item1;
                var value = attribute.Item2.ToString();

                // Replace removes every occurrence of dim, not only the trailing one: Ldim becomes
                // L, and dimXdim becomes X.
                if (tag.EndsWith("dim"))
                    tag = tag.Replace("dim", String.Empty);

                using (var item = new AttributeDefinition(
                    new Point3d(
                        btr.Origin.X,
                        btr.Origin.Y + (count * offset),
                        btr.Origin.Z),
                    value,
                    tag,
                    string.Empty,
                    ObjectId.Null)
                {
                    // Constant attributes carry their value in the definition, so every reference
                    // shows the same hidden value and the position is locked within the block.
                    Invisible = true,
                    Constant = true,
                    Verifiable = false,
                    Preset = false,
                    LockPositionInBlock = true,
                })
                {
                    // The block record takes ownership; the using only disposes the managed
                    // wrapper.
                    btr.AppendEntity(item);
                    count++;
                }
            }
        }

    }
}
