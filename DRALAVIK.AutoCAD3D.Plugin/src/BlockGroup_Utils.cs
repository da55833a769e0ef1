/*
 * Builds AutoCAD block definitions and block references from plugin entities and support data. A
 * part entity that carries XData becomes a block definition named from its part number and
 * dimensions, and a same-named part block can be reused. AddEntitiesAsSupport gathers all parts of
 * a construction into one support block, scales them from millimetres to drawing units and inserts
 * one reference at the construction anchor. The lookup and delete helpers (GetBlock, BlockExists,
 * DeleteBlock, IsBlockDralavikSupport) each start their own transaction on the working database.
 * The creation methods instead share the transaction passed down from their caller.
 * DeleteDralavikBlock ties the lookups together: it checks for a same-named block, checks its
 * support marker, asks the user and then deletes it.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model.Catalogs;
using DRALAVIK.AutoCAD3D.Plugin.Properties;
using DRALAVIK.Support.Interface;
using Tuple = System.Tuple;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Point3D = System.Windows.Media.Media3D.Point3D;
using BlockTable = Autodesk.AutoCAD.DatabaseServices.BlockTable;
using BlockTableRecord = Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

#endregion

namespace DRALAVIK.AutoCAD3D.Plugin
{
    /// <summary>
    /// All members are static, and the only state is the shared Random used for unique name
    /// suffixes.
    /// </summary>
    internal static class BlockGroup_Utils
    {
        /// <summary>
        /// Insert entity 'CurEntity' in model space at imaginary point. Needed for
        /// insert position (block name code generation)
        /// </summary>
        /// <param name="db"></param>
        /// <param name="CurEntity"></param>
        /// <param name="InsertPoint"></param>
        public static void AddEntityToModelSpace(Database db, Entity CurEntity, Point3d InsertPoint)
        {
            // Everything created inside this transaction, including a part definition added by
            // Internal_MakePartBlock, is committed together or rolled back together.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                try
                {
                    // The block table is only read here, to find model space.
                    // Internal_MakePartBlock opens it again for write in the same transaction when
                    // it adds a definition.
                    using (BlockTable bt = (BlockTable) tr.GetObject(db.BlockTableId,
                                                                     OpenMode.ForRead))
                    {
                        // Writing to the database needs a document lock. The lock is taken on the
                        // active document and is not looked up from db.
                        using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                        {
                            using (BlockTableRecord msbt = (BlockTableRecord) tr.GetObject(bt[BlockTableRecord.ModelSpace],
                                                                                          OpenMode.ForWrite))
                            {
                                // Internal_MakePartBlock returns CurEntity itself when parts are
                                // not made into blocks or it has no XData. Otherwise it returns a
                                // new BlockReference at InsertPoint, or null after showing an
                                // error.
                                using (Entity item = Internal_MakePartBlock(CurEntity, InsertPoint, db, tr))
                                {
                                    msbt.AppendEntity(item);
                                    // AddNewlyCreatedDBObject must come after AppendEntity,
                                    // because the transaction can only track an object that
                                    // already belongs to the database.
                                    tr.AddNewlyCreatedDBObject(item, true);
                                    tr.Commit();
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Aborting also removes any block definition that Internal_MakePartBlock added
                    // to the table in this transaction.
                    tr.Abort();
                    GlobalFunctions.ShowExceptionMessage(e);
                }
                // CurEntity is disposed on both the success and the failure path, so callers must
                // not use it after this call.
                CurEntity.Dispose();
            }
        }

        /// <summary>
        /// Add supports entities as support block (own block from support part)
        /// </summary>
        /// <param name="db"></param>
        /// <param name="Construction"></param>
        /// <param name="Parts"></param>
        /// <param name="SupportGeneratedBy"></param>
        internal static Extents3d AddEntitiesAsSupport(Database db,
                                                       ConstructionGroup Construction,
                                                       List<Tuple<Entity, ConstructionPart>> Parts,
                                                       string SupportGeneratedBy)
        {
            GlobalFunctions.LogAndPrint("BlockGroup_Utils." + MethodBase.GetCurrentMethod().Name + "()");
            // A single factor converts millimetres to drawing units, and it is applied to the
            // anchor position and to every part. If the factor were 0.001, an anchor at (1000, 0,
            // 0) would land at (1, 0, 0).
            double scale = UnitConverter.MM2AcadUnits(db);
            Extents3d result = new Extents3d();

            // Construction.LinkedObject must be an ISupport. A null here makes GetBlockName throw,
            // and that call sits outside the try below.
            ISupport support = Construction.LinkedObject as ISupport;
            // Only the anchor position is scaled. The orientation is carried over unchanged,
            // because rotations do not depend on units.
            Anchor supportAnchor = new Anchor(Transform.ToPoint3D(Point3d.Origin + Transform.ToVector3d(Construction.Anchor.Position).MultiplyBy(scale)), Construction.Anchor.Orientation);
            TransactionManager manager = db.TransactionManager;
            string BlockName = GetBlockName(support);
            // Unlike DeleteDralavikBlock, this never reuses an existing name. A clash gets a random
            // suffix, so the block name can differ from the hanger mark.
            BlockName = CreateUniqueBlockName(BlockName);

            using (Transaction tr = manager.StartTransaction())
            {
                try
                {
                    // Parts are placed in block coordinates around Point3d.Origin. The reference
                    // added later applies the support anchor, so each part's anchor is taken as
                    // relative to the construction anchor.
                    using (BlockTableRecord btr = new BlockTableRecord())
                    {
                        btr.Name = BlockName;
                        btr.Origin = Point3d.Origin;
                        foreach (Tuple<Entity, ConstructionPart> part in Parts)
                        {
                            // MakePartBlock returns the part already rotated and moved by its own
                            // anchor, still in millimetres. Scaling about the origin then converts
                            // both its size and its offset, so an offset of 200 with a factor of
                            // 0.001 becomes 0.2.
                            Entity partBlock = MakePartBlock(part, db, tr);
                            partBlock.TransformBy(Matrix3d.Scaling(scale, Point3d.Origin));
                            btr.AppendEntity(partBlock);
                        }
                        // The same support XData is written again onto the reference below, so
                        // both the definition and the insert carry it.
                        btr.XData = XData.ForDralavikSupport(support, SupportGeneratedBy);
                        // One hidden, constant attribute definition is added for each support data
                        // entry, stacked upward from the block origin.
                        AddAttributeDefinitions(btr, XData.ToAttributeDictionary(support, SupportGeneratedBy));
                        
                        using (BlockTable blockTable = (BlockTable) tr.GetObject(db.BlockTableId, OpenMode.ForWrite))
                        {
                            // Check for block with same name
                            foreach (ObjectId id in blockTable)
                            {
                                // Opening with openErased set lets erased records with the same
                                // name be reported too. The check only shows an alert and does not
                                // stop the Add below.
                                using (BlockTableRecord blockTableRecord = (BlockTableRecord) tr.GetObject(id, OpenMode.ForRead, true, true))
                                {
                                    if (blockTableRecord.Name.Equals(BlockName))
                                    {
                                        if (blockTableRecord.IsErased)
                                        {
                                            Application.ShowAlertDialog("Erased Block with Name '" + BlockName + "' found!");
                                        }
                                        else
                                        {
                                            Application.ShowAlertDialog("Block with Name '" + BlockName + "' found!");
                                        }
                                    }
                                }
                            }
                            // Add returns the new definition's id, and the reference below is
                            // built from that id.
                            var blockId = blockTable.Add(btr);
                            tr.AddNewlyCreatedDBObject(btr, true);
                            // From this point on the input entities are disposed, so the caller
                            // must not use the entities in Parts afterwards.
                            Parts.ForEach(part => part.Item1.Dispose());

                            using (BlockReference br = new BlockReference(Point3d.Origin, blockId))
                            {
                                // The rotation is applied while the reference still sits at the
                                // origin, and the move comes after it. In the reverse order the
                                // rotation would also swing the anchor position around the origin.
                                Transform.TransformBy(br, supportAnchor.Orientation);
                                Transform.Move(br, supportAnchor.Position);
                                
                                // The extents are read before the reference is appended, and they
                                // are the method's return value. They stay as a default Extents3d
                                // if anything throws before this line.
                                result = br.GeometricExtents;

                                // The layer is set only when the setting is non-empty. A failure
                                // to set it is only logged, so the block is still inserted on its
                                // default layer.
                                if (!string.IsNullOrEmpty(PluginSettings.Instance.LayerSupport))
                                {
                                    try
                                    {
                                        br.Layer = PluginSettings.Instance.LayerSupport;
                                    }
                                    catch (Exception ex)
                                    {
                                        GlobalFunctions.LogAndPrint("Layer of block reference can't be set !" + Environment.NewLine + ex.Message + Environment.NewLine + ex);
                                    }
                                }
                                
                                br.XData= XData.ForDralavikSupport(support, SupportGeneratedBy);
                                using (BlockTableRecord modelSpace = (BlockTableRecord) tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite))
                                {
                                    modelSpace.AppendEntity(br);
                                }
                                // The reference is appended to model space before it is registered
                                // with the transaction, in the order the API requires.
                                tr.AddNewlyCreatedDBObject(br, true);
                            }
                        }
                        GlobalFunctions.LogAndPrint(" Sub AddEntitiesAsSupportBlock (2)");
                        tr.Commit();
                    }
                }
                catch (System.Exception e)
                {
                    // Aborting drops the support definition, the part blocks and the reference
                    // together. If the failure came after the extents were read, those extents are
                    // still returned.
                    tr.Abort();
                    GlobalFunctions.LogAndPrint(" Sub AddEntitiesAsSupportBlock (3)");
                    GlobalFunctions.ShowExceptionMessage(e);
                }
            }
            return result;
        }

        /// <summary>
        /// Function used internally to achieve correct insert position of blocks
        /// Used in:
        ///    - AddEntitiesAsSupport()
        ///    - AddEntityToModelSpace()
        /// </summary>
        /// <param name="Part"></param>
        /// <param name="InsertPoint"></param>
        /// <param name="db"></param>
        /// <param name="tr"></param>
        /// <returns></returns>
        private static Entity Internal_MakePartBlock(Entity Part, Point3d InsertPoint, Database db, Transaction tr)
        {
            GlobalFunctions.LogAndPrint("Function MakePartBlock (b) (1)");
            Entity result;
            // When the part is returned unchanged, InsertPoint is ignored and no block table work
            // is done.
            if (!PluginSettings.Instance.PartAsBlock || (Part.XData == null))
            {
                result = Part;
            }
            else
            {
                try
                {
                    // The XData dictionary drives both the block name and the attribute
                    // definitions added to a new definition.
                    var xData = XData.ToDictionary(Part.XData);
                    string blockName = CreateBlockName(xData);
                    MakeBlockNameValid(ref blockName);
                    using (BlockTable table = (BlockTable) tr.GetObject(db.BlockTableId, OpenMode.ForWrite))
                    {
                        ObjectId blockId;

                        // For a new name, the definition origin and the reference insertion point
                        // are both InsertPoint, so the part keeps its drawing position. With
                        // InsertPoint (10, 0, 0), the displacement from base to insert is zero.
                        if (!table.Has(blockName))
                        {
                            using (BlockTableRecord record = new BlockTableRecord())
                            {
                                record.Name = blockName;
                                record.Origin = InsertPoint;
                                try
                                {
                                    // Geometry inside a block definition is put on layer 0, so it
                                    // takes on the layer of the reference that displays it.
                                    Part.Layer = "0";
                                }
                                catch (Exception ex)
                                {
                                    GlobalFunctions.LogAndPrint("Layer of part can't be set !" + Environment.NewLine + ex.Message + Environment.NewLine + ex);
                                }
                                record.XData = Part.XData;
                                // Appending hands Part over to the definition, so the caller's
                                // entity now lives inside the block and is not placed directly.
                                record.AppendEntity(Part);
                                // Attribute definitions are added only on this first-time path.
                                // The replacement path below adds none.
                                AddAttributeDefinitions(record, xData);
                                blockId = table.Add(record);
                            }
                        }
                        else
                        {
                            blockId = ObjectId.Null;

                            // Check for block with same name
                            foreach (ObjectId id in table)
                            {
                                // The loop visits the records in table order. The first matching
                                // id is taken, and if it is live the loop stops. Once an erased
                                // match has been taken, each later match replaces it without the
                                // erased check, so the last matching record is kept.
                                BlockTableRecord record = (BlockTableRecord) tr.GetObject(id, OpenMode.ForRead, true);
                                if (record.Name.Equals(blockName))
                                {
                                    if (!blockId.IsNull)
                                    {
                                        blockId = id;
                                        continue;
                                    }

                                    blockId = id;
                                    if (!id.IsErased)
                                    {
                                        break;
                                    }
                                }
                            }

                            // This checks the id chosen by the loop. If an erased record or none
                            // (the table iterates live records only) was chosen, a new definition
                            // with origin at Point3d.Origin replaces it.
                            if (blockId.IsNull || blockId.IsErased)
                            {
                                // Unlike the first-time path, this definition gets Point3d.Origin
                                // as its origin and gets no attribute definitions.
                                using (BlockTableRecord record = new BlockTableRecord())
                                {
                                    record.Name = blockName;
                                    record.Origin = Point3d.Origin;

                                    try
                                    {
                                        Part.Layer = "0";
                                    }
                                    catch (Exception ex)
                                    {
                                        GlobalFunctions.LogAndPrint("Layer of part can't be set !" + Environment.NewLine + ex.Message + Environment.NewLine + ex);
                                    }
                                    record.XData = Part.XData;
                                    record.AppendEntity(Part);

                                    blockId = table.Add(record);
                                }
                            }   
                            else if (!IsBlockDralavikPart((BlockTableRecord)tr.GetObject(blockId, OpenMode.ForWrite)))
                            {
                                // The exception is caught by the outer handler below, which shows
                                // it and returns null.
                                throw new ApplicationException(Resources.BlockWithTheSameNameAlreadyInTheDatabaseAn);
                            }
                        }

                        // The reference is not yet in the database. Each caller appends it, or
                        // first transforms it and then appends it.
                        result = new BlockReference(InsertPoint, blockId);
                        try
                        {
                            result.Layer = "0";
                        }
                        catch (Exception ex)
                        {
                            GlobalFunctions.LogAndPrint("Layer of block reference can't be set !" + Environment.NewLine + ex.Message + Environment.NewLine + ex);
                        }
                    }
                    GlobalFunctions.LogAndPrint("Function MakePartBlock (b) (2)");
                }
                catch (Exception e)
                {
                    GlobalFunctions.LogAndPrint("Function MakePartBlock (b) (3)");
                    GlobalFunctions.ShowExceptionMessage(e);
                    // On any failure inside block creation the result is null after the message
                    // has been shown.
                    result = null;
                }
            }
            GlobalFunctions.LogAndPrint("Function MakePartBlock (b) (4)");
            return result;
        }


        /// <summary>
        /// Function used in AddEntitiesAsSupport() only
        /// </summary>
        /// <param name="PartDef"></param>
        /// <param name="db"></param>
        /// <param name="tr"></param>
        /// <returns></returns>
        public static Entity MakePartBlock(Tuple<Entity, ConstructionPart> PartDef, Database db, Transaction tr)
        {
            GlobalFunctions.LogAndPrint("Function MakePartBlock (a) (1)");
            // Point3d.Origin is passed as InsertPoint, so the definition base and the reference
            // both start at the origin, and only the part anchor positions the result.
            Entity result = Internal_MakePartBlock(PartDef.Item1, Point3d.Origin, db, tr);
            Anchor anchor = PartDef.Item2.Anchor;
            Orientation orientation = anchor.Orientation;
            Point3D position = anchor.Position;

            // The orientation is applied before the move, for the same reason as for the support
            // reference: rotating first keeps the rotation about the part's own base point.
            Transform.TransformBy(result, orientation);
            Transform.Move(result, position);
            GlobalFunctions.LogAndPrint("Function MakePartBlock (a) (2)");
            return result;
        }

        /// <summary>
        /// tries to get a specified Block
        /// </summary>
        /// <param name="BlockName">
        /// </param>
        /// <returns>
        /// UnErased Block
        /// </returns>
        public static DBObject GetBlock(string BlockName)
        {
            // This uses the working database rather than a database passed in, and it opens its
            // own transaction.
            using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                try
                {
                    using (BlockTable table = (BlockTable) tr.GetObject(HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForWrite))
                    {
                        // Check for block with same name
                        if (table.Has(BlockName))
                        {
                            foreach (ObjectId id in table)
                            {
                                // Erased records are opened too, but only a live record is
                                // returned. The first live match ends the search.
                                BlockTableRecord record = (BlockTableRecord) tr.GetObject(id, OpenMode.ForRead, true, true);
                                if (record.Name == BlockName)
                                {
                                    if (id.IsErased)
                                    {
                                        // The two log lines differ only in whether the matching
                                        // record was erased or not.
                                        GlobalFunctions.LogAndPrint(">>>>>>>>>>>>> Gelöschten Block " + BlockName + " gefunden ! <<<<<<<<<<<<<");
                                    }
                                    else
                                    {
                                        GlobalFunctions.LogAndPrint(">>>>>>>>>>>>> Nicht gelöschten Block " + BlockName + " gefunden ! <<<<<<<<<<<<<<<<<<");
                                        return record;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    tr.Abort();
                    GlobalFunctions.ShowExceptionMessage(e);
                }
            }
            // Null is returned when no live record matches or when the lookup throws, and the
            // throwing case also shows the error.
            return null;
        }

        /// <summary>
        /// Checks if a block with the specified name exists.
        /// </summary>
        /// <param name="BlockName">
        /// </param>
        /// <returns>
        /// true if exists
        /// </returns>
        public static bool BlockExists(string BlockName)
        {
            // Only a live definition counts. An erased but unpurged record, or an error during
            // lookup, reads as not existing.
            return GetBlock(BlockName) != null;
        }


        /// <summary>
        /// Deletes all blocks with the BlockName. If the block exists, and deleting has failed, we assume,
        /// that the block has been inserted by the user and process can't continue.
        /// </summary>
        /// <param name="BlockName"></param>
        public static void DeleteBlock(string BlockName)
        {
            using (TransactionManager manager = HostApplicationServices.WorkingDatabase.TransactionManager)
            {
                using (Transaction tr = manager.StartTransaction())
                {
                    try
                    {
                        using (BlockTable table = (BlockTable) tr.GetObject(HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForRead
                            ))
                        {
                            if (table.Has(BlockName))
                            {
                                // The ids of every record with this name are gathered so that they
                                // can be checked together by Purge below.
                                ObjectIdCollection blocksToPurge = new ObjectIdCollection();
                                foreach (ObjectId id in table)
                                {
                                    using (BlockTableRecord record = (BlockTableRecord) tr.GetObject(id, OpenMode.ForRead))
                                    {
                                        if (record.Name.Equals(BlockName))
                                        {
                                            blocksToPurge.Add(id);
                                            // For a live definition, its references are erased
                                            // first and then the definition itself.
                                            if (!record.IsErased)
                                            {
                                                // By definition:
                                                // "To successfully erase a block definition, it must be opened ForWrite, which triggers a break on any 
                                                // INSERT references or their attributes. If the block reference is already erased this call does not erase
                                                // the block definition." (http://docs.autodesk.com/ACD/2014/ENU/AutoCAD%20.NET%20Developer's%20Guide/index.html?url=WS1a9193826455f5ffa23ce210c4a30acaf-6074.htm,topicNumber=d0e49151)
                                                // Erase all references to the block (copies in the model space
                                                using (ObjectIdCollection collection = record.GetBlockReferenceIds(true, true))
                                                {
                                                    // More than one reference is treated as a user-made
                                                    // copy. The exception is caught below and the
                                                    // transaction is aborted, so nothing is erased.
                                                    if (collection.Count > 1)
                                                    {
                                                        throw new Exception(string.Format(Resources.MoreThanOneBlockReferenceForSupportBlockX0, BlockName) + Environment.NewLine +
                                                                            Resources.PleaseCheckManually);
                                                    }

                                                    foreach (ObjectId blockId in collection)
                                                    {
                                                        // Each reference is opened for write, which is
                                                        // needed before Erase.
                                                        using (Entity entity = (Entity) tr.GetObject(blockId, OpenMode.ForWrite))
                                                        {
                                                            entity.Erase(true);
                                                        }
                                                    }
                                                }
                                                // The record was opened for read, so it must be
                                                // upgraded before Erase and is downgraded again
                                                // afterwards.
                                                record.UpgradeOpen();
                                                record.Erase(true);
                                                record.DowngradeOpen();
                                            }
                                        }
                                    }
                                }
                                // Call database purge method
                                int countBegin = blocksToPurge.Count;
                                // Purge leaves in the collection only the ids that nothing else
                                // references. A smaller count afterwards means some records with
                                // this name are still in use, and the user is told so.
                                HostApplicationServices.WorkingDatabase.Purge(blocksToPurge);
                                int countEnd = blocksToPurge.Count;

                                if (countBegin != countEnd)
                                {
                                    Application.ShowAlertDialog(string.Format(Resources.SomeBlocksWithNameX0WillNotBeDeleted, BlockName));
                                }
                            }
                        }
                        // Committing makes the erasures permanent. The caller checks the outcome
                        // with BlockExists, not with a return value.
                        tr.Commit();
                    }
                    catch (System.Exception e)
                    {
                        tr.Abort();
                        GlobalFunctions.ShowExceptionMessage(e);
                    }
                }
            }
        }


        public static bool IsDralavikSupport(string SupportName)
        {
            // The support name is used directly as the block name.
            return IsBlockDralavikSupport(SupportName);
        }

        /// <summary>
        /// To identify is a block is a DRALAVIK support
        /// </summary>
        /// <param name="BlockName"></param>
        /// <returns></returns>
        public static bool IsBlockDralavikSupport(string BlockName)
        {
            GlobalFunctions.LogAndPrint("Checking if block is a DRALAVIK support");
            // The transaction is only used for reading and is never committed.
            using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                try
                {
                    using (BlockTable table = (BlockTable) tr.GetObject(HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForWrite))
                    {
                        if (table.Has(BlockName))
                        {
                            // table[BlockName] yields a single id for the name, and that record is
                            // opened even if it is erased.
                            using (BlockTableRecord blockTableRecord = (BlockTableRecord) tr.GetObject(table[BlockName], OpenMode.ForRead, true, true))
                            {
                                ResultBuffer resultBuffer = blockTableRecord.XData;
                                if (resultBuffer != null)
                                {
                                    foreach (TypedValue tv in resultBuffer)
                                    {
                                        short tc = tv.TypeCode;
                                        object val = tv.Value;
                                        GlobalFunctions.LogAndPrint(string.Format("Typed value [{0}, {1}]", tc, val));
                                        // Type code 1001 is the DXF group code for a registered
                                        // application name. The first such entry equal to
                                        // DRALAVIK_SUPPORT decides the result, and every entry
                                        // checked before it is logged.
                                        if ((tc == 1001) && val.ToString().Equals("DRALAVIK_SUPPORT"))
                                        {
                                            GlobalFunctions.LogAndPrint(">>>>>>>>>> APPLICATION NAME 'DRALAVIK_SUPPORT' FOUND !!! <<<<<<<<<<<<");
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // After an error is shown the method falls through and returns false.
                    GlobalFunctions.ShowExceptionMessage(e);
                }
            }
            return false;
        }


        /// <summary>
        /// To identify if a block is a DRALAVIK part
        /// </summary>
        /// <param name="myBlock"></param>
        /// <returns></returns>
        public static bool IsBlockDralavikPart(BlockTableRecord myBlock)
        {
            // An erased record never counts as a part block. A live record with no XData gives
            // false.
            if (!myBlock.IsErased)
            {
                ResultBuffer resultBuffer = myBlock.XData;
                if (resultBuffer != null)
                {
                    foreach (TypedValue tv in resultBuffer)
                    {
                        short tc = tv.TypeCode;
                        object val = tv.Value;
                        GlobalFunctions.LogAndPrint(string.Format("Typed value [{0}, {1}]", tc, val));
                        // This is the same application-name scan as for supports, but it looks for
                        // DRALAVIK_PART.
                        if ((tc == 1001) && val.ToString().Equals("DRALAVIK_PART"))
                        {
                            GlobalFunctions.LogAndPrint(">>>>>>>>>> APPLICATION NAME 'DRALAVIK_PART' FOUND !!! <<<<<<<<<<<<");
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// One generator is shared, so successive unique-name suffixes all come from one sequence.
        /// </summary>
        private static readonly Random random = new Random();

        private static string DefBlockNameStart()
        {
            // The fallback prefix is used when CreateUniqueBlockName gets an empty name.
            return "Licad4Acad_";
        }

        private static string CreateBlockName(Dictionary<string, object> xData)
        {
            // Each value is found by exact key, and a missing key gives its type's default, for
            // example null for PartNo and 0 for dimensions. The casts require a string, doubles,
            // and shorts for Index and UseExtension. Any other stored type throws
            // InvalidCastException, which Internal_MakePartBlock catches.
            string partNo = xData.Where(e => e.Key.Equals("PartNo")).Select(t => (string) t.Value).FirstOrDefault();
            double dimB = xData.Where(e => e.Key.Equals("Bdim")).Select(t => (double) t.Value).FirstOrDefault();
            double dimE = xData.Where(e => e.Key.Equals("Edim")).Select(t => (double) t.Value).FirstOrDefault();
            double dimL = xData.Where(e => e.Key.Equals("Ldim")).Select(t => (double) t.Value).FirstOrDefault();
            double dimS = xData.Where(e => e.Key.Equals("Sdim")).Select(t => (double) t.Value).FirstOrDefault();
            double dimW = xData.Where(e => e.Key.Equals("Wdim")).Select(t => (double) t.Value).FirstOrDefault();
            double dimZ = xData.Where(e => e.Key.Equals("Zdim")).Select(t => (double) t.Value).FirstOrDefault();
            short index = xData.Where(e => e.Key.Equals("Index")).Select(t => (short) t.Value).FirstOrDefault();
            double BlockPos = xData.Where(e => e.Key.Equals("BlockPos")).Select(t => (double) t.Value).FirstOrDefault();
            bool UseExtension = xData.Where(e => e.Key.Equals("UseExtension")).Select(t => (short) t.Value!=0).FirstOrDefault();

            // Zero or missing dimensions are left out. PartNo "H1" with Edim 50 and Index 2 gives
            // "DRALAVIK_H1_E50_I2". Doubles are formatted with the current culture, so a decimal
            // comma can appear and is later turned into "_".
            string blockName = "DRALAVIK_" + partNo;
            // Suffixes always follow the fixed order E, L, B, S, W, Z, BP, EXT, I, whatever order
            // the dictionary holds. PartNo "C3" with Ldim 120.5, Bdim 40 and UseExtension 1 gives
            // "DRALAVIK_C3_L120.5_B40_EXT", which becomes "DRALAVIK_C3_L120_5_B40_EXT" after
            // validation.
            if (dimE != 0)
            {
                blockName = blockName + "_E" + dimE;
            }
            if (dimL != 0)
            {
                blockName = blockName + "_L" + dimL;
            }
            if (dimB != 0)
            {
                blockName = blockName + "_B" + dimB;
            }
            if (dimS != 0)
            {
                blockName = blockName + "_S" + dimS;
            }
            if (dimW != 0)
            {
                blockName = blockName + "_W" + dimW;
            }
            if (dimZ != 0)
            {
                blockName = blockName + "_Z" + dimZ;
            }
            if (BlockPos != 0)
            {
                blockName = blockName + "_BP" + BlockPos;
            }
            if (UseExtension)
            {
                blockName = blockName + "_EXT";
            }
            // Index is appended last.
            if (index != 0)
            {
                blockName = blockName + "_I" + index;
            }
            return blockName;
        }

        private static void MakeBlockNameValid(ref string BlockName)
        {
            // The caller's string is replaced through ref. Trimming first keeps leading spaces
            // from using up the length limit.
            BlockName = BlockName.Trim();
            // Names are cut to at most 255 characters, the longest block name AutoCAD takes, before
            // the character replacement, so parts whose names differ late keep their own blocks. A
            // name that is empty or only whitespace after trimming throws instead of producing an
            // empty block name.
            BlockName = BlockName.Substring(0, Math.Min(255, BlockName.Length)).Trim();
            if (string.IsNullOrEmpty(BlockName))
            {
                throw new Exception(Resources.EmptyBlockNameFound);
            }
            // Every character outside ASCII letters, digits and underscore becomes "_", so "M12 x
            // 40" becomes "M12_x_40". The length does not change, so the 255-character limit still
            // holds.
            BlockName = Regex.Replace(BlockName, "[^a-zA-Z0-9_]", "_");
        }

        /// <summary>
        /// // Creates a unique (not used yet) blockname
        /// </summary>
        /// <param name="BlockName"></param>
        /// <returns></returns>
        public static string CreateUniqueBlockName(string BlockName)
        {
            string s;
            string tryThis = "";
            // An empty input skips the existence check, so it always gets a random suffix on the
            // default prefix.
            if (string.IsNullOrEmpty(BlockName))
            {
                s = DefBlockNameStart();
            }
            else
            {
                tryThis = BlockName;
                MakeBlockNameValid(ref tryThis);
                // A valid name that no live block uses is returned without any suffix.
                if (!BlockExists(tryThis))
                {
                    return tryThis;
                }
                s = tryThis;
            }
            // A trailing digit gets an underscore, so the random suffix cannot read as part of the
            // name's own number.
            if (char.IsDigit(s[s.Length - 1]))
            {
                s = s + "_";
            }
            // The prefix is capped at 26 characters, so at least 6 characters are left for the
            // numeric suffix within 32 characters.
            s = s.Trim().Substring(0, Math.Min(26, s.Length)).Trim();
            // The suffix width is the room left up to 32 characters, capped at 10. For "PIPE12_"
            // (7 characters) the width is min(25, 10) = 10, so D10 zero-pads the random number to
            // 10 digits, giving a 17-character name.
            int length = 32 - s.Length;
            length = Math.Min(length, 10);
            do
            {
                tryThis = s + random.Next(int.MaxValue).ToString(string.Format("D{0}", length));
            } while (BlockExists(tryThis));
            return tryThis;
        }


        /// <summary>
        /// Get Name for DRALAVIK support based on HangerMarkNumber
        /// </summary>
        /// <param name="support"></param>
        /// <returns></returns>
        private static string GetBlockName(ISupport support)
        {
            // An empty hanger mark falls back to "LiNo_" followed by the trimmed drawing number.
            // An empty mark with number " 17 " gives "LiNo_17".
            string blockName = support.HangerMarkNo.Trim();
            if (string.IsNullOrEmpty(blockName))
            {
                blockName = "LiNo_" + support.LicadDrwNo.Trim();
            }
            if (string.IsNullOrEmpty(blockName))
            {
                blockName = DefBlockNameStart();
            }
            // The name is validated here, so it matches what CreateUniqueBlockName returns when
            // that name is free.
            MakeBlockNameValid(ref blockName);
            return blockName;
        }


        private static string NameOfCombination()
        {
            // The resource text is put into both of the dialog messages in DeleteDralavikBlock.
            return Resources.Block;
        }

        internal static bool DeleteDralavikBlock(ISupport support)
        {
            // This is the name a support block gets before any random suffix, so only a block
            // stored under exactly that name is found.
            string blockName = GetBlockName(support);
            if (string.IsNullOrEmpty(blockName))
            {
                return true;
            }
            // A true result means the caller may go on, because no live block had the name or it
            // was removed. A false result means the import should stop.
            if (BlockExists(blockName))
            {
                // A block of that name without DRALAVIK_SUPPORT XData is never overwritten. The
                // call returns false so the import stops.
                if (!IsDralavikSupport(blockName))
                {
                    MessageBox.Show(string.Format(Resources.Support_BlockName_not_imported, blockName, NameOfCombination(), blockName),
                                    MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                var dialogResult = MessageBoxResult.Yes;
                // When the setting skips the dialog, the answer is taken as Yes and the block is
                // overwritten without asking.
                if (!PluginSettings.Instance.SkipOverrideDialog)
                {
                    dialogResult =
                        MessageBox.Show(string.Format(Resources.ATTENTION_Support_0_defined_1_already_exists_Override, blockName, NameOfCombination(), blockName),
                                        MethodInfo.GetCurrentMethod().Name, MessageBoxButton.YesNo, MessageBoxImage.Question);
                }
                if (dialogResult == MessageBoxResult.Yes)
                {
                    DeleteBlock(blockName);
                    // DeleteBlock reports failure only through dialogs, so existence is checked
                    // again. A block that is still live, for example one with several references,
                    // gives false.
                    if (BlockExists(blockName))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Adds the specified xData as attribute definitions to the given block table record
        /// </summary>
        /// <param name="btr">The block table record, where the attribute definitions should be added.</param>
        /// <param name="xData"></param>
        static void AddAttributeDefinitions(BlockTableRecord btr, Dictionary<string, object> xData)
        {
            // Each definition sits lineDistance drawing units above the previous one, starting at
            // the block origin. The third entry is at Origin.Y + 6, and this spacing is not scaled
            // by unit conversion.
            double i = 0;
            double lineDistance = 3;

            foreach (KeyValuePair<string, object> pair in xData)
            {
                string tag = pair.Key;
                // Every value must be non-null, because ToString is called on it directly.
                string defaultValue = pair.Value.ToString();

                if (tag.EndsWith("dim"))
                {
                    // Replace removes every "dim" in the tag, which for keys such as "Ldim" is
                    // just the suffix, giving "L".
                    tag = tag.Replace("dim", string.Empty);
                }

                // Constant attributes keep their value in the definition itself, so references do
                // not get editable attribute copies. Invisible hides the text, and the locked
                // position keeps it in place inside the block.
                AttributeDefinition att = new AttributeDefinition(
                    new Point3d(btr.Origin.X, btr.Origin.Y + i * lineDistance, btr.Origin.Z),
                    defaultValue, // Value
                    tag, // Tag
                    string.Empty, // Prompt
                    ObjectId.Null // TextStyle
                    )
                {
                    Invisible = true, 
                    Constant = true, 
                    Verifiable = false, 
                    Preset = false,
                    LockPositionInBlock = true
                };


                btr.AppendEntity(att);

                i++;
            }
        }
    }
}
