/*
 * Turns generated CAD entities into block definitions and references keyed by part data, and
 * finds, names and annotates blocks in the drawing's block table. MakeBlock is the core. It
 * derives a name with CreateBlockName and MakeBlockNameValid, then either reuses a definition
 * whose part xdata matches or builds a new one through InsertNewBlock, and returns a block
 * reference that AddEntityToModelSpace or MakePartBlock then places. All database work runs in a
 * DatabaseAccess transaction supplied by the caller. AddEntityToModelSpace is the only method that
 * commits it, and it and GetBlock abort it when an exception occurs. Support blocks get
 * random-suffixed unique names and attribute definitions built from their xdata.
 */
using Bricscad.ApplicationServices;

using Dravarix.Habitus.Model.Catalogs;

using DRALAVIK.Support.Interface;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

using Teigha.DatabaseServices;
using Teigha.Geometry;


namespace DRALAVIK.BricsCAD.Plugin
{
    using _AcAp = Bricscad.ApplicationServices.Application;

    public static class BlockGroupUtils
    {
        /// <summary>
        /// Maximale Blockname-Länge
        /// </summary>
        private const int MAX_BLOCKNAME_LENGTH = 32;

        /// <summary>
        /// Wraps the entities into a block reference, or passes a single entity through (see
        /// MakeBlock), appends it to model space, registers it with the transaction, attaches the
        /// part info as xdata and commits. When MakeBlock returns null nothing is appended and the
        /// transaction is not committed. Any exception aborts the transaction and is shown to the
        /// user.
        /// </summary>
        internal static void AddEntityToModelSpace(DatabaseAccess dba, IEnumerable<Entity> entities, Point3d insertPoint, IPartInfo partInfo)
        {
            try
            {
                using (Entity? entity = MakeBlock(dba, entities, insertPoint, partInfo))
                {
                    if (entity is not null)
                    {
                        dba.AppendEntityToModelSpace(entity);
                        // AddNewlyCreatedDBObject follows the append so the transaction tracks the
                        // new object, and the commit comes only after the xdata is attached, so
                        // the stored entity carries its part info.
                        dba.AddNewlyCreatedDBObject(entity, true);
                        XData.AddDralavikPartInfo(entity, dba, partInfo);
                        dba.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                dba.Abort();
                GlobalFunctions.ShowExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Adds marker points to a block definition: one at the insertion point and, when dimE is
        /// non-zero, a second one offset by dimE millimetres converted to drawing units. The offset
        /// runs along Y when there are several entities and along Z for a single one, toward the
        /// side where the entities reach furthest from zero.
        /// </summary>
        private static void AddInsertionPoints(DatabaseAccess dba, BlockTableRecord btr, IEnumerable<Entity> entities, Point3d insertPoint, double dimE)
        {
            bool YisZ;

            // Insert point at pos X = 0,  Y = 0, Z = 0
            using (DBPoint db = new DBPoint(insertPoint))
            {
                btr.AppendEntity(db);

                // True for more than one entity; it then selects the Y axis instead of Z, both for
                // reading the bounds and for the offset.
                YisZ = 1 < entities.Count();
                // Dralavik point at pos X = 0, Y and Z depends
                if (dimE != 0)
                {
                    // Entities without bounds count as 0 for both the maximum and the minimum.
                    double maxEnt = entities.Max(e => (YisZ ? e.Bounds?.MaxPoint.Y : e.Bounds?.MaxPoint.Z) ?? 0);
                    double minEnt = entities.Min(e => (YisZ ? e.Bounds?.MinPoint.Y : e.Bounds?.MinPoint.Z) ?? 0);
                    // Example: bounds from -20 to 50 give dir = 50, normalised to +1; bounds from
                    // -80 to 50 give -80, normalised to -1; equal magnitudes pick the minimum, and
                    // both zero fall back to +1.
                    double dir = Math.Abs(minEnt) < Math.Abs(maxEnt) ? maxEnt : minEnt;
                    if (dir != 0)
                        dir /= Math.Abs(dir);
                    else
                        dir = 1;

                    // Calculate correction value from mm to the current drawing unit
                    double acadScale = UnitConverter.MM2AcadUnits(dba.Database);

                    // Example: dimE = 100 with a scale factor of 1 and dir = -1 places the point
                    // 100 units from the insertion point in the negative direction of the chosen
                    // axis.
                    using (DBPoint point = new DBPoint(insertPoint + (YisZ ? Vector3d.YAxis : Vector3d.ZAxis) * dir * dimE * acadScale))
                    {
                        btr.AppendEntity(point);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a block definition named blockName with its origin at insertPoint, moves the
        /// given entities into it on layer 0, and tags it with part xdata and invisible constant
        /// attribute definitions. The caller must have checked that blockName is free and must hold
        /// the block table open for write. The returned ID is that of the new definition.
        /// </summary>
        private static ObjectId InsertNewBlock(DatabaseAccess dba, BlockTable bt,
            IEnumerable<Entity> entities, Point3d insertPoint, IPartInfo partInfo, string blockName)
        {
            using var btr = new BlockTableRecord
            {
                Name = blockName,
                Origin = insertPoint
            };
            // The record is added to the table before any entity is appended, so the entities go
            // into a record that already belongs to the database.
            var blockDefinitionID = bt.Add(btr);

            // Set all Layers to "0" ...
            try
            {
                // Entities on layer 0 inside a block take on the layer of each reference, and
                // MakeBlock also puts the reference on layer 0. The try encloses the whole loop,
                // so the first failure leaves the remaining entities on their own layers.
                foreach (var e in entities)
                {
                    e.Layer = "0";
                }
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint("Layer of entity can't be set !" + Environment.NewLine + ex.Message + Environment.NewLine + ex.ToString());
            }

            dba.AddNewlyCreatedDBObject(btr, true);

            // These entities are added to the block
            foreach (var e in entities)
            {
                btr.AppendEntity(e);
            }

            // The xdata goes on the definition so that GetExistingBlock can later find it by part
            // info rather than by name.
            XData.AddDralavikPartInfo(btr, dba, partInfo);

            AddAttributeDefinitions(btr, dba, partInfo);

            return blockDefinitionID;
        }

        /// <summary>
        /// Scans every block record, erased ones included, for one whose part xdata equals the data
        /// built from info. The record's name plays no part in the match. Returns ObjectId.Null
        /// when nothing matches.
        /// </summary>
        private static ObjectId GetExistingBlock(DatabaseAccess dba, BlockTable bt, IPartInfo info)
        {
            var retVal = ObjectId.Null;
            // The comparison record is built once and reused for every block in the scan.
            var xRec = XData.CreateXData(dba, info);
            foreach (var blockID in bt)
            {
                using (SymbolTableRecord symbol = (SymbolTableRecord)dba.GetObject(blockID, OpenMode.ForRead, true))
                {
                    if (XData.HasSameDralavikPartInfo(symbol, dba, xRec))
                    {
                        // The first match that is not erased is returned; without one, the first
                        // erased match is, so that MakeBlock rebuilds that definition.
                        if (retVal.IsNull && blockID.IsErased)
                        {
                            retVal = blockID;
                        }
                        else
                        {
                            // The block could be erased ...
                            if (!blockID.IsErased)
                            {
                                retVal = symbol.ObjectId;
                                break;
                            }
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns a block reference for the entities. It returns the single entity itself when
        /// there is exactly one and the PartAsBlock setting is off, or when partInfo is null. A
        /// free name gets a new definition. When the name is taken, a live definition anywhere in
        /// the table whose part xdata matches is reused, and an erased match is rebuilt. A name
        /// held by an unrelated block is retried with a numeric index. Returns null after a
        /// duplicate-name alert or an exception.
        /// </summary>
        private static Entity? MakeBlock(DatabaseAccess dba, IEnumerable<Entity> entities, Point3d insertPoint, IPartInfo? partInfo)
        {
            GlobalFunctions.LogAndPrint("Function MakeBlock (b) (1)");

            Entity? entity;

            // Zero entities also take the block path here, because the count is not 1.
            if ((entities.Count() != 1 || Settings.Instance.SettingsCommon.PartAsBlock) && partInfo is not null)
            {
                try
                {
                    // Die Blockdefinition muss in die Zeichnung geschrieben werden, da der Block sonst bei export von 3Dwave verloren geht ... und PlotStamp() ...
                    // Ein FOR-EACH über die Instances funktionierte nicht, weil die Transaktion nicht geändert werden kann ...

                    // Both the Group and the Block Definition shares the same
                    // entities, so they can't ever be separeted
                    ObjectId blockDefinitionID = ObjectId.Null;

                    string blockName = CreateBlockName(partInfo);
                    uint? index = null;
                    var redo = false;
                    using (BlockTable bt = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite))
                    {
                        do
                        {
                            redo = false;
                            // The index is null on the first pass, so the name is only shortened
                            // and sanitised; later passes append the index.
                            blockName = MakeBlockNameValid(blockName, index);
                            if (!bt.Has(blockName))
                            {
                                // The block name doesn't yet exists in the database
                                // So, all should be new, and nothing should fail ...
                                // https://knowledge.autodesk.com/support/autocad/learn-explore/caas/CloudHelp/cloudhelp/2015/ENU/AutoCAD-3DModel/files/GUID-192865C9-FCC4-46A9-A7EA-711FDAAC872F-htm.html

                                blockDefinitionID = InsertNewBlock(dba, bt, entities, insertPoint, partInfo, blockName);
                            }
                            else
                            {
                                blockDefinitionID = GetExistingBlock(dba, bt, partInfo);

                                // This can be because it is the same block!
                                // Or it can be a new block, that name is used
                                // by another block ...

                                if (!blockDefinitionID.IsNull && blockDefinitionID.IsErased)
                                {
                                    // The xdata is the same, but the ID was erased
                                    // Redefine BlockTableRecord and add it
                                    blockDefinitionID = InsertNewBlock(dba, bt, entities, insertPoint, partInfo, blockName);
                                }
                                else
                                {
                                    // A null ID also lands here, because IsBlockDralavikPart
                                    // returns false for it, so an unmatched name is treated like a
                                    // foreign block.
                                    if (!IsBlockDralavikPart(dba, blockDefinitionID))
                                    {
                                        // It is a new block, but the name is
                                        // used by another kind of block ..

                                        if (index is null)
                                        {
                                            // With the setting off, a clash with a foreign block
                                            // is reported and nothing is created. The passed
                                            // entities are not disposed on this path, so they stay
                                            // with the caller.
                                            if (!Settings.Instance.SettingsCommon.IgnoreDuplicateBlockName)
                                            {
                                                _AcAp.ShowAlertDialog(string.Format(Properties.Resources.BlockWithTheSameNameAlreadyInTheDatabaseAn, blockName));
                                                return null;
                                            }
                                            // With the setting on, the first clash retries with
                                            // index 1 and each further clash raises it by one,
                                            // until the name is free or held by a matching part
                                            // block.
                                            index = 1;
                                        }
                                        else
                                        {
                                            index++;
                                        }
                                        redo = true;
                                    }
                                }
                            }
                        }
                        while (redo); // while a block with the same name already exists


                        // Create a block reference which references the block definition
                        entity = new BlockReference(insertPoint, blockDefinitionID);

                        // The reference gets layer 0 like the entities inside the definition, and
                        // a failure here is only logged. After this the passed entities are
                        // disposed, whether they went into a new definition or an existing one was
                        // reused, so the caller must not use them again.
                        try
                        {
                            entity.Layer = "0";
                        }
                        catch (Exception ex)
                        {
                            GlobalFunctions.LogAndPrint("Layer of block reference can't be set !" + Environment.NewLine + ex.Message + Environment.NewLine + ex.ToString());
                        }

                        // Alle Entities dürfen wieder gelöscht werden ...
                        foreach (var ent in entities)
                        { ent.Dispose(); }

                        GlobalFunctions.LogAndPrint("Function MakeBlock (b) (2)");
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including one from the table lookups or InsertNewBlock, yields
                    // null; this method does not abort the transaction itself.
                    GlobalFunctions.LogAndPrint("Function MakeBlock (b) (3)");
                    GlobalFunctions.ShowExceptionMessage(ex);
                    entity = null;
                }
            }
            else
            {
                // First needs at least one entity; with exactly one, no block is made and no name
                // is derived.
                entity = entities.First();
            }

            GlobalFunctions.LogAndPrint("Function MakeBlock (b) (4)");
            return entity;
        }
        /// <summary>
        /// Builds a block, or passes the entity through, for one construction part, taking the part
        /// info from the part's linked object and using the origin as insertion point. It then
        /// orients the result and moves it to the part's anchor position. Returns null when
        /// MakeBlock does, and the returned entity is not yet appended to any space.
        /// </summary>
        public static Entity? MakePartBlock(DatabaseAccess dba, Tuple<Entity, ConstructionPart> PartDef)
        {
            GlobalFunctions.LogAndPrint("Function MakePartBlock (a) (1)");

            // PartDefinition is the created instance to find existing one
            IPartInfo partInfo = new PartInfo((PartDef.Item2.LinkedObject as IPart)!);
            Entity? entity = MakeBlock(dba, new[] { PartDef.Item1 }, Point3d.Origin, partInfo);

            if (entity is not null)    // Wird verwendet ....
            {
                // Bei allen Instanzen ablegen
                Dravarix.Habitus.Geometry.Anchor Anchor = PartDef.Item2.Anchor;
                Dravarix.Habitus.Geometry.Orientation Orientation = Anchor.Orientation;
                System.Windows.Media.Media3D.Point3D Position = Anchor.Position;

                // The entity still sits at the origin here; orientation is applied first and the
                // move to the anchor position second.
                Transform.TransformBy(entity, Orientation);
                Transform.Move(entity, Position);
            }

            GlobalFunctions.LogAndPrint("Function MakePartBlock (a) (2)");
            return entity;
        }
        // Liefert den ersten Block der gefunden wird !
        private static BlockTableRecord? GetBlock(DatabaseAccess dba, string BlockName)
        {
            // Looks the name up among all records, erased ones included, and returns the first one
            // that is not erased; erased ones with the name are only logged. The record is
            // returned still open, so the caller owns it. On an exception the transaction is
            // aborted and null is returned.
            try
            {
                using (BlockTable bt = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite))
                {
                    if (bt.Has(BlockName))
                    {
                        foreach (ObjectId btrId in bt)
                        {
                            BlockTableRecord btr = (BlockTableRecord)dba.GetObject(btrId, OpenMode.ForRead, true, true);
                            if (btr.Name == BlockName)
                            {
                                if (btrId.IsErased)
                                {
                                    GlobalFunctions.LogAndPrint(">>>>>>>>>>>>> Gelöschten Block " + BlockName + " gefunden ! <<<<<<<<<<<<<");
                                }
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
        internal static bool BlockExists(DatabaseAccess dba, string BlockName)
        {
            // Erased blocks with this name count as absent, and an exception inside GetBlock also
            // yields false after the transaction has been aborted.
            bool retVal = GetBlock(dba, BlockName) != null;
            return retVal;
        }
        // Kann für die Suche nach einem DRALAVIK-Stützen verwendet werden !!!
        internal static bool IsDralavikSupport(DatabaseAccess dba, string SupportName)
        {
            // Delegates to IsBlockDralavikSupport, using the support name as the block name.
            return IsBlockDralavikSupport(dba, SupportName);
        }
        /// <summary>
        /// True when the live block with this name has extension data under DRALAVIK_SUPPORT that
        /// includes an application-name entry (type code 1001) equal to DRALAVIK_SUPPORT. A missing
        /// name, an erased block or missing data gives false, and exceptions are shown and also
        /// give false.
        /// </summary>
        private static bool IsBlockDralavikSupport(DatabaseAccess dba, string BlockName)
        {
            GlobalFunctions.LogAndPrint("Checking if block is a DRALAVIK support");
            try
            {
                using (BlockTable bt = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite))
                {
                    if (bt.Has(BlockName))
                    {
                        // The indexer yields one record for the name; it is opened even when
                        // erased so that the IsErased check below can reject it.
                        using (BlockTableRecord btr = (BlockTableRecord)dba.GetObject(bt[BlockName], OpenMode.ForRead, true, true))
                        {
                            if (!btr.IsErased)
                            {
                                ResultBuffer? rb = XData.GetExtensionData(dba, btr, "DRALAVIK_SUPPORT");
                                if (rb != null)
                                {
                                    var rbe = rb.GetEnumerator();
                                    while (rbe.MoveNext())
                                    {
                                        var val = rbe.Current;
                                        int restype = val.TypeCode;
                                        Object resval = val.Value;
                                        GlobalFunctions.LogAndPrint($"Typed value [{restype}, {resval}]");
                                        if (restype == 1001)
                                        {
                                            if (resval.ToString().Equals("DRALAVIK_SUPPORT"))
                                            {
                                                GlobalFunctions.LogAndPrint(">>>>>>>>>> _AcAp.Application NAME 'DRALAVIK_SUPPORT' FOUND !!! <<<<<<<<<<<<");
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalFunctions.ShowExceptionMessage(ex);
            }
            return false;
        }
        /// <summary>
        /// True when a live block definition is tagged as a part. If it has an extension
        /// dictionary, only the DRALAVIK_PART xrecord in it is checked; otherwise the record's own
        /// xdata is checked. Either way an entry of type code 1001 must equal DRALAVIK_PART. A null
        /// ID or an erased record gives false.
        /// </summary>
        private static bool IsBlockDralavikPart(DatabaseAccess dba, ObjectId blockObjId)
        {
            if (blockObjId.IsNull)
            {
                return false;
            }
            else
            {
                using var btr = (BlockTableRecord)dba.GetObject(blockObjId, OpenMode.ForWrite);
                if (!btr.IsErased)
                {
                    var extdictId = btr.ExtensionDictionary;
                    if (!extdictId.IsNull)
                    {
                        using (var extdict = (DBDictionary)extdictId.GetObject(OpenMode.ForRead))
                        {
                            // A dictionary without the key ends the check with false; the record's
                            // plain xdata is then not consulted.
                            if (!extdict.Contains("DRALAVIK_PART"))
                            {
                                return false;
                            }
                            var ent_xrecid = extdict.GetAt("DRALAVIK_PART");
                            using (var xrecord = ent_xrecid.GetObject(OpenMode.ForRead) as Xrecord)
                            {
                                // The as cast yields null for an entry that is not an Xrecord,
                                // which leads to false.
                                ResultBuffer? rb = xrecord?.Data;

                                if (rb is not null)
                                {
                                    var rbe = rb.GetEnumerator();
                                    while (rbe.MoveNext())
                                    {
                                        var val = rbe.Current;
                                        int restype = val.TypeCode;
                                        object resval = val.Value;
                                        GlobalFunctions.LogAndPrint($"Typed value [{restype}, {resval}]");
                                        if (restype == 1001)
                                        {
                                            if (resval.ToString()?.Equals("DRALAVIK_PART") is true)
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
                        ResultBuffer rbxdata = btr.XData;
                        if (rbxdata is not null)
                        {
                            var rbe = rbxdata.GetEnumerator();
                            while (rbe.MoveNext())
                            {
                                var val = rbe.Current;
                                int restype = val.TypeCode;
                                object resval = val.Value;
                                GlobalFunctions.LogAndPrint($"Typed value [{restype}, {resval}] ");
                                if (restype == 1001)
                                {
                                    if (resval.ToString()?.Equals("DRALAVIK_PART") is true)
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
        }
        /// <summary>
        /// Returns the localised Block resource string.
        /// </summary>
        internal static string NameOfCombination()
        {
            return Properties.Resources.Block;
        }
        /// <summary>
        /// Missing numeric values count as zero and a missing UseExtension as false, so they add
        /// nothing to the name. The result is neither length-checked nor sanitised here; MakeBlock
        /// passes it through MakeBlockNameValid.
        /// </summary>
        public static string CreateBlockName(IPartInfo partInfo)
        {
            var PartNo = partInfo.PartNo;
            var B = partInfo.B.GetValueOrDefault();
            var E = partInfo.E.GetValueOrDefault();
            var L = partInfo.L.GetValueOrDefault();
            var S = partInfo.S.GetValueOrDefault();
            var Width = partInfo.Width.GetValueOrDefault();
            var Z = partInfo.Z.GetValueOrDefault();
            var Index = partInfo.Index.GetValueOrDefault();
            var BlockPos = partInfo.BlockPos.GetValueOrDefault();
            var UseExtension = partInfo.UseExtension.GetValueOrDefault();
            var TwoD = partInfo.TwoD;

            // Only non-zero dimensions are appended, in this fixed order, e.g. part 4711 with E =
            // 150 and L = 300 gives DRALAVIK_4711_E150_L300.
            var BlockName = "DRALAVIK_" + PartNo;
            if (E != 0) BlockName += "_E" + E.ToString();
            if (L != 0) BlockName += "_L" + L.ToString();
            if (B != 0) BlockName += "_B" + B.ToString();
            if (S != 0) BlockName += "_S" + S.ToString();
            if (Width != 0) BlockName += "_W" + Width.ToString();
            if (Z != 0) BlockName += "_Z" + Z.ToString();
            if (BlockPos != 0) BlockName += "_BP" + BlockPos.ToString();
            if (UseExtension) BlockName += "_EXT";
            // TwoD is appended unchanged, and the index part comes last when present.
            if (!string.IsNullOrEmpty(TwoD)) BlockName += "_" + TwoD;
            if (Index != 0) BlockName += "_I" + Index.ToString();

            return BlockName;
        }
        /// <summary>
        /// Shortens a name to MAX_BLOCKNAME_LENGTH, optionally appends delimiter plus index within
        /// that limit, and replaces every character other than ASCII letters, digits and underscore
        /// with an underscore. An empty result throws.
        /// </summary>
        public static string MakeBlockNameValid(string sourceBlockName, uint? index = null, string delimiter = "_")
        {
            // Wird das hier überhaupt auch noch benötigt ???
            // Brics wirft gelegentlich Fehler "eInvalidBlockname" aus ...
            // anscheinend eine einfache Umformung alle nicht zulässigen Zeichen gegen "_" scheint nicht zu helfen. Wo wird das geprüft ???

            var BlockName = sourceBlockName.Trim();


            // Over-long names lose their underscores, and if the rest fits, the first separator is
            // kept. Example: DRALAVIK_4711_E150_L300_B200_S10_W50 (36 chars) has 30 non-separator
            // chars, so it becomes DRALAVIK_4711E150L300B200S10W50 (31 chars).
            if (MAX_BLOCKNAME_LENGTH < BlockName.Length)
            {
                // To keep it readable, use the start of the PART_NO and  the rest
                string[] arr = BlockName.Split('_');
                int size = arr.Sum(s => s.Length);
                // With 32 or more non-separator characters, all underscores go and the truncation
                // below does the rest.
                if (size < MAX_BLOCKNAME_LENGTH)
                {
                    var builder = new StringBuilder();
                    builder.Append(arr.First());
                    builder.Append('_');
                    builder.Append(string.Concat(arr.Skip(1).ToArray()));

                    BlockName = builder.ToString();
                }
                else
                    BlockName = string.Concat(arr);
            }

            // Strip to max length
            BlockName = BlockName[0..(Math.Min(MAX_BLOCKNAME_LENGTH, BlockName.Length))].Trim();

            if (index is not null)
            {
                string indexstr = $"{index.Value}";
                // Example: the 31-char name above with index 1 would need 33 chars, so the else
                // branch keeps its first 30 and appends _1 for exactly 32.
                if (BlockName.Length + delimiter.Length + indexstr.Length <= MAX_BLOCKNAME_LENGTH)
                {
                    BlockName += delimiter + indexstr;
                }
                else
                {
                    // Adapt index to length that blockname is not too long
                    var maxlen = MAX_BLOCKNAME_LENGTH - delimiter.Length - indexstr.Length;
                    BlockName = BlockName[0..maxlen] + delimiter + indexstr;
                }
            }

            // Reached only without an index, since appending one leaves the name non-empty; a
            // whitespace-only input without an index throws here.
            if (string.IsNullOrEmpty(BlockName))
                throw new System.Exception(Properties.Resources.EmptyBlockNameFound);

            // Each matched character becomes one underscore, so the length set above does not
            // change.
            BlockName = Regex.Replace(BlockName, "[^a-zA-Z0-9_]", "_");

            return BlockName;
        }

        /// <summary>
        /// Shared by all calls of CreateUniqueBlockName for the random suffix.
        /// </summary>
        private static readonly Random random = new Random(); // can't use Brics random, we are not in the Database thread ...

        /// <summary>
        /// Returns the sanitised blockName when no live block uses it. Otherwise, or when blockName
        /// is empty, it appends a random zero-padded number to a shortened base (blockName or
        /// defBlockNameStart) and draws again until no live block has the resulting name.
        /// </summary>
        internal static string CreateUniqueBlockName(DatabaseAccess dba, string defBlockNameStart, string blockName)
        {
            string tempblockName;
            if (string.IsNullOrEmpty(blockName))
                tempblockName = defBlockNameStart;
            else
            {
                tempblockName = MakeBlockNameValid(blockName);
                if (!BlockExists(dba, tempblockName))
                {
                    return tempblockName;
                }
            }

            // A base ending in a digit gets an underscore, so the random digits stay apart from
            // it.
            if (char.IsDigit(tempblockName[tempblockName.Length - 1]))
            {
                tempblockName += '_';
            }
            tempblockName = tempblockName.Trim()[0..Math.Min(26, tempblockName.Length)].Trim(); // Minimize length of String for numbers

            // Example: base Support_12 becomes Support_12_ (11 chars), so NumLength = min(32 - 11,
            // 10) = 10, and a draw of 1234567 yields Support_12_0001234567.
            int NumLength = MAX_BLOCKNAME_LENGTH - tempblockName.Length;
            NumLength = Math.Min(NumLength, 10);

            // create an unused BlockName
            string uniqueBlockName;
            do
            {
                var num = random.Next(int.MaxValue);
                // The D format pads with leading zeros to at least NumLength digits; a value below
                // int.MaxValue never needs more than ten.
                var numstr = num.ToString($"D{NumLength}");
                uniqueBlockName = tempblockName + numstr;
                // For the highly unlike case that the block name exists ... let's start again !!!
            }
            while (BlockExists(dba, uniqueBlockName));

            return uniqueBlockName;
        }
        /// <summary>
        /// Uses the hanger mark number, or when that is blank the drawing number prefixed with
        /// LiNo_, and passes the result through MakeBlockNameValid. The name is not checked against
        /// the drawing here.
        /// </summary>
        internal static string GetBlockName(ISupport support, string defBlockNameStart)
        {
            // Get a block name
            string orgblockName = support.HangerMarkNo.Trim();
            if (string.IsNullOrEmpty(orgblockName))
                orgblockName = "LiNo_" + support.LicadDrwNo.Trim();
            if (string.IsNullOrEmpty(orgblockName))
                orgblockName = defBlockNameStart;

            string blockName = MakeBlockNameValid(orgblockName);

            return blockName;
        }
        /// <summary>
        /// Builds the support's xdata tagged with the executing assembly's name, converts it into
        /// tag/value tuples under SUPPORT, and adds them to btr as attribute definitions.
        /// </summary>
        internal static void AddAttributeDefinitions(BlockTableRecord btr, DatabaseAccess dba, ISupport support)
        {
            ResultBuffer rb = XData.SupportDataAsResultBuffer(dba, support, Assembly.GetExecutingAssembly().GetName().Name);
            IEnumerable<Tuple<string, object, int>> xData = XData.ToAttributeDefinitions(rb, "SUPPORT");
            AddAttributeDefinitions(btr, xData);
        }
        /// <summary>
        /// Same as the support overload, but built from the part info under PART; InsertNewBlock
        /// uses it for each new part definition.
        /// </summary>
        private static void AddAttributeDefinitions(BlockTableRecord btr, DatabaseAccess dba, IPartInfo partInfo)
        {
            ResultBuffer rb = XData.FromPartInfo(dba, partInfo);
            IEnumerable<Tuple<string, object, int>> xData = XData.ToAttributeDefinitions(rb, "PART");
            AddAttributeDefinitions(btr, xData);
        }
        /// <summary>
        /// Here the list of attribute definitions is added to a block table record
        /// Where to let them ??? How to overcome the problem th Layer, Col..,.LineType will overlap ???
        /// Everything that can be set at the entity will be overriden by the attribute ...
        /// </summary>
        /// <param name="btr">The Block Table Record to add the Attributes</param>
        /// <param name="xData">The typed values retrieved from the support.</param>
        private static void AddAttributeDefinitions(BlockTableRecord btr, IEnumerable<Tuple<string, object, int>> xData)
        {
            // Attribute definitions are stacked upward from the block origin 3 drawing units
            // apart: the first at the origin, the second 3 above, the third 6 above.
            double j = 0;
            double offsetY = 3;
            foreach (Tuple<string, object, int> item in xData)
            {
                string tmpS = item.Item1;
                string tmpValue = item.Item2.ToString();

                // A trailing dim is dropped from the tag, for example Edim becomes E.
                if (tmpS.EndsWith("dim"))
                    tmpS = tmpS.Replace("dim", string.Empty);

                // The arguments are position, the value as default text, the tag, an empty prompt
                // and a null text style ID.
                using (AttributeDefinition attDef_LinNo = new AttributeDefinition(
                        new Point3d(btr.Origin.X, btr.Origin.Y + j * offsetY, btr.Origin.Z),
                        tmpValue,
                        tmpS,
                        string.Empty,
                        ObjectId.Null))
                {
                    attDef_LinNo.Invisible = true;
                    // Constant keeps the value in the definition itself, so none is asked for on
                    // insertion, and Invisible keeps it from being drawn.
                    attDef_LinNo.Constant = true;
                    attDef_LinNo.Verifiable = false;
                    attDef_LinNo.Preset = false;
                    attDef_LinNo.LockPositionInBlock = true;

                    btr.AppendEntity(attDef_LinNo);
                    j++;
                }
            }
        }
    }
}
