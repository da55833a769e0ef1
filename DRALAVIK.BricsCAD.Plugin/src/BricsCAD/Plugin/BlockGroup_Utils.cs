/*
 * Creates block definitions and block references in the drawing database for catalog parts and
 * whole supports, and finds, checks and deletes existing blocks by name. Part entities are wrapped
 * by Internal_MakePartBlock or Internal_MakeEntitiesBlock into a definition whose name comes from
 * the part's dimensions, so equal parts share one definition, and a reference to it is appended to
 * model space. AddEntitiesAsSupport nests one positioned part reference per construction part
 * inside a uniquely named support block and places a single reference of that block at the support
 * anchor. Names pass through CreateBlockName or GetBlockName, then MakeBlockNameValid and, for
 * supports, CreateUniqueBlockName. All work goes through the caller's DatabaseAccess, and several
 * methods end it with Commit on success or Abort on failure.
 */
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model.Catalogs;
using Dravarix.Dralavik.Constructor;
using DRALAVIK.Constructor;
using DRALAVIK.Support.Interface;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Media3D;
using DRALAVIK.BricsCAD.Painter;
using DRALAVIK.BricsCAD.Plugin.Properties;

namespace DRALAVIK.BricsCAD.Plugin
{
    public static class BlockGroup_Utils
    {
        /// <summary>
        /// A single shared generator for the random suffixes in CreateUniqueBlockName, so
        /// successive names come from one sequence instead of from separate generators created
        /// moments apart.
        /// </summary>
        static readonly Random random = new Random();

        /// <summary>
        /// Passes the entity through Internal_MakePartBlock, which returns either a block reference
        /// or the entity itself when PartAsBlock is off or partInfo is null. It then appends the
        /// result to model space, tags it with the part info and commits. Any failure aborts the
        /// whole transaction and shows the error.
        /// </summary>
        public static void AddEntityToModelSpace(DatabaseAccess dba, Entity CurEntity, Point3d InsertPoint, PartInfo partInfo)
        {
            try
            {
                using (var EntityBlock = Internal_MakePartBlock(dba, CurEntity, InsertPoint, partInfo))
                {
                    dba.AppendEntityToModelSpace(EntityBlock);
                    dba.AddNewlyCreatedDBObject(EntityBlock, true);       // hinzugefügte Objekte müssen noch bestätigt werden
                    // die Daten am Block damit sie auch weiterhin da sind z.b. für RemovePart
                    XData.AddDralavikPartInfo(EntityBlock, dba, partInfo);
                    // Commit comes after the XData is attached, so the new reference and its part
                    // info are stored together or not at all.
                    dba.Commit();
                }
            }
            catch (Exception ex)
            {
                dba.Abort();
                GlobalFunctions.ShowExceptionMessage(ex);
            }
            // Outside the try, so the input entity is disposed whether the transaction committed
            // or aborted.
            CurEntity.Dispose();
        }

        /// <summary> Fügt eine Liste von Einzelteilen, aus denen ein Bauteil besteht, in die Model Space Aktive Datenbank ein. </summary>
        /// <param name="dba">Die aktuelle Datenbank</param>
        /// <param name="CurEntities">Liste der Einzelteile, die in die Datenbank eingefügt werden sollen</param>
        /// <param name="InsertPoint">Einfügepunkt</param>
        /// <param name="partInfo">Infos die über Dravarix.Dralavik.Constructor and das Plugin übergeben wurden</param>
        public static void AddEntityToModelSpace(DatabaseAccess dba, List<Entity> CurEntities, Point3d InsertPoint, PartInfo partInfo)
        {
            // Same flow as the single-entity overload, but it uses Internal_MakeEntitiesBlock,
            // which always attempts a block regardless of PartAsBlock. No Commit is called in this
            // method; only the failure path ends the transaction, through Abort.
            try
            {
                // When a new definition is created, Internal_MakeEntitiesBlock disposes the
                // entities in the list, so those entries should not be used again after this call.
                using (var EntityBlock = Internal_MakeEntitiesBlock(dba, CurEntities, InsertPoint, partInfo))
                {
                    dba.AppendEntityToModelSpace(EntityBlock);
                    dba.AddNewlyCreatedDBObject(EntityBlock, true);       // hinzugefügte Objekte müssen noch bestätigt werden
                    // die Daten am Block damit sie auch weiterhin da sind z.b. für RemovePart
                    XData.AddDralavikPartInfo(EntityBlock, dba, partInfo);
                }
            }
            catch (Exception ex)
            {
                dba.Abort();
                GlobalFunctions.ShowExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Builds one uniquely named block definition for a whole support, nests a transformed part
        /// reference for each construction part, then inserts one reference of the support block at
        /// the support anchor. Construction coordinates are in millimetres and are scaled by the
        /// UnitConverter factor. Returns the extents of the placed reference; if anything inside
        /// the try fails, the transaction is aborted and an empty Extents3d is returned.
        /// Construction.LinkedObject must be an ISupport, because Height is read before the try
        /// block.
        /// </summary>
        internal static Extents3d AddEntitiesAsSupport(DatabaseAccess dba, 
            ConstructionGroup Construction, 
            List<Tuple<Entity, ConstructionPart>> Parts, 
            string SupportGeneratedBy)
        {
            GlobalFunctions.LogAndPrint(nameof(BlockGroup_Utils) + "." + MethodBase.GetCurrentMethod().Name +
                                                               "()");

            // Factor from millimetres to drawing units. It is applied to the anchor positions here
            // and later to every nested part reference.
            var GenerateInUnits = UnitConverter.MM2AcadUnits(dba.Database);
            var ext = new Extents3d();
            var SupportConstruction = Construction.LinkedObject as ISupport;
            var SupportAnchor = new Anchor(Transform.Scale(Construction.Anchor.Position, GenerateInUnits),
                Construction.Anchor.Orientation);
            // The anchor is shifted by the support height along Z and then scaled like
            // SupportAnchor. Example: an anchor at (0,0,1000) with height 200 and factor 1 gives
            // (0,0,1200).
            var BottomSupportAnchor = new Anchor(
                Transform.Scale(Construction.Anchor.Position + new Vector3D(0, 0, (double)SupportConstruction.Height), GenerateInUnits), //funktioniert nur wenn es auf der Z-Achse liegt
                Construction.Anchor.Orientation);

            var SupportHeight = SupportAnchor.Position - BottomSupportAnchor.Position;

            // The base name comes from the mark number or drawing number. CreateUniqueBlockName
            // then adds random digits if a live block already uses it, so every call creates a new
            // definition instead of reusing one.
            var myBlockName = GetBlockName(SupportConstruction);

            myBlockName = CreateUniqueBlockName(dba, myBlockName);

            try
            {
                var myBlock = new BlockTableRecord
                {
                    Name = myBlockName,
                    Origin = Point3d.Origin
                };

                var MyBlockID = ObjectId.Null;
                // Opened for write because the new definition is added to the table below.
                var bTable = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite);

                // CreateUniqueBlockName only rejects names held by a non-erased block, so a record
                // with this name may still be in the table here. The alert only reports it, and
                // the code goes on to add the new definition.
                if (bTable.Has(myBlockName))
                {
                    // The extra arguments allow the record to be opened even when it is erased, so
                    // that IsErased can be tested.
                    using (var br = (BlockTableRecord)dba.GetObject(bTable[myBlockName], OpenMode.ForRead, true, true))
                    {
                        if (br.Name.Equals(myBlockName))
                        {
                            if (br.IsErased)
                                Bricscad.ApplicationServices.Application.ShowAlertDialog("Erased Block with Name '" +
                                                                  myBlockName +
                                                                  "' found!");
                            else
                                Bricscad.ApplicationServices.Application.ShowAlertDialog("Block with Name '" +
                                                                  myBlockName +
                                                                  "' found!");
                        }
                    } //using
                }

                // The record must be in the table and registered with the transaction before XData
                // and attribute definitions can be attached to it.
                bTable.Add(myBlock);
                dba.AddNewlyCreatedDBObject(myBlock, true);

                // The support data is written on the definition here and again on the reference
                // below. IsBlockDralavikSupport checks the definition by name for this application
                // name.
                XData.AddSupportData(myBlock, dba, "DRALAVIK_SUPPORT", SupportConstruction,
                    SupportGeneratedBy);
                // Adds one constant, invisible attribute definition for each support property; see
                // the Dictionary overload for how they are laid out.
                myBlock.AddAttributeDefinitions(dba, SupportConstruction);
                // The ID is looked up by name after Add; it is the definition the outer
                // BlockReference points to.
                MyBlockID = bTable[myBlockName];

                // Each part becomes its own nested reference, placed by its ConstructionPart
                // anchor. A part for which MakePartBlock returns null is left out of the support
                // block.
                foreach (var tuple in Parts)
                    using (var part = MakePartBlock(dba, tuple))
                    {
                        if (part != null)
                        {
                            // Part anchors are in millimetres, so each placed reference is scaled
                            // about the origin, which is also the support block's origin. Example:
                            // with a factor of 0.1, a part moved to (500,0,0) ends up at (50,0,0).
                            part.TransformBy(Matrix3d.Scaling(GenerateInUnits, Point3d.Origin));
                            myBlock.AppendEntity(part);
                        }
                    }

                Parts.ForEach(part => part.Item1.Dispose()); // "Original" parts dispose - wichtig!

                // The reference starts at the origin. It is rotated first and moved second, so the
                // support turns about its own base point before it is placed at the anchor.
                var blockReference = new BlockReference(Point3d.Origin, MyBlockID);

                try
                {
                    blockReference.TransformBy(SupportAnchor.Orientation);
                    blockReference.Move(SupportAnchor.Position);


                    // The extents are taken from the transformed reference before it is appended,
                    // and this is the value the method returns.
                    ext = blockReference.GeometricExtents;
                    // A failure to set the layer is only logged, and the reference keeps its
                    // default layer.
                    if (!string.IsNullOrEmpty(Settings.Instance.Settings3D.LayerSupport))
                        try
                        {
                            blockReference.Layer = Settings.Instance.Settings3D.LayerSupport;
                        }
                        catch (Exception ex)
                        {
                            GlobalFunctions.LogAndPrint("Layer of block reference can't be set !" + Environment.NewLine +
                                                        ex.Message + Environment.NewLine + ex.ToString());
                        }

                    dba.AppendEntityToModelSpace(blockReference);
                    dba.AddNewlyCreatedDBObject(blockReference, true);
                    XData.AddSupportData(blockReference, dba, "DRALAVIK_SUPPORT", SupportConstruction,
                        SupportGeneratedBy);

                    GlobalFunctions.LogAndPrint(" Sub AddEntitiesAsSupportBlock (2)");
                    // One Commit covers the definition, all nested part references and the placed
                    // reference together.
                    dba.Commit();
                }
                finally
                {
                    // The managed reference is disposed on both the success path and the exception
                    // path.
                    blockReference?.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Abort rolls back the definition, the nested parts and the reference together,
                // and ext keeps its empty default.
                dba.Abort();
                GlobalFunctions.LogAndPrint(" Sub AddEntitiesAsSupportBlock (3)");
                GlobalFunctions.ShowExceptionMessage(ex);
            }

            return ext;
        }

        #region Helper funcions

        
        /// <summary>
        /// Turns one part entity into a reference to a shared definition named after its
        /// dimensions. If PartAsBlock is off or partInfo is null, the entity is returned as it is.
        /// If no definition with that name exists, a new one is created holding the entity. If one
        /// exists, it is reused and the entity is not added, provided it carries the part tag. Any
        /// error is shown to the user and null is returned.
        /// </summary>
        static Entity Internal_MakePartBlock(DatabaseAccess dba, Entity Part, Point3d InsertPoint, PartInfo partInfo)
        {
            GlobalFunctions.LogAndPrint("Function MakePartBlock (b) (1)");
            Entity BlockEntity;

            if (!Settings.Instance.Settings3D.PartAsBlock || partInfo == null)
                BlockEntity = Part;
            else
                try
                {
                    // Equal part numbers and dimension values map to the same name, which is what
                    // lets many references share one definition.
                    var myBlockName = CreateBlockName(partInfo);
                    MakeBlockNameValid(ref myBlockName);

                    using (var bTable =
                        (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite))
                    {
                        ObjectId BlockId;

                        if (!bTable.Has(myBlockName))
                        {
                            using (var myBlock = new BlockTableRecord())
                            {
                                myBlock.Name = myBlockName;
                                // The origin matches the insertion point of the reference created
                                // below, so the part geometry appears exactly where its
                                // coordinates place it. MakePartBlock passes Point3d.Origin, so in
                                // that case both are the origin.
                                myBlock.Origin = InsertPoint;
                                BlockId = bTable.Add(myBlock);
                                try
                                {
                                    // Entities inside the definition go on layer 0, so they appear
                                    // on whatever layer the reference is on.
                                    Part.Layer = "0";
                                }
                                catch (Exception ex)
                                {
                                    GlobalFunctions.LogAndPrint("Layer of part can't be set !" + Environment.NewLine +
                                                                ex.Message + Environment.NewLine + ex.ToString());
                                }

                                dba.AddNewlyCreatedDBObject(myBlock, true);

                                myBlock.AppendEntity(Part);
                                // The part info is stored on the definition itself, so it applies
                                // to every reference that points to it.
                                XData.AddDralavikPartInfo(myBlock, dba, partInfo);

                                myBlock.AddAttributeDefinitions(dba, partInfo);
                            }
                        }
                        else
                        {
                            BlockId = ObjectId.Null;

                            // Scans every record, erased ones included, for this name. The first
                            // match is taken, and a later non-erased match replaces it. Example:
                            // [erased A, live A] gives the live one, [live A, erased A] keeps the
                            // first, and [erased A] alone gives the erased one.
                            foreach (ObjectId id in bTable)
                            {
                                var symTableRecord = (SymbolTableRecord)dba.GetObject(id, OpenMode.ForRead, true);
                                if (symTableRecord.Name.Equals(myBlockName))
                                    if (BlockId.IsNull)
                                        BlockId = id;
                                    else if (!id.IsErased)
                                    {
                                        BlockId = symTableRecord.ObjectId;
                                        break;
                                    }
                            }

                            // Only when the chosen match is erased is a fresh definition built
                            // around this part, with its origin at Point3d.Origin and the part's
                            // XData copied onto it.
                            if (BlockId.IsErased)
                                using (var myBlock = new BlockTableRecord())
                                {
                                    myBlock.Name = myBlockName;
                                    myBlock.Origin = Point3d.Origin;
                                    try
                                    {
                                        Part.Layer = "0";
                                    }
                                    catch (Exception ex)
                                    {
                                        GlobalFunctions.LogAndPrint(
                                            "Layer of part can't be set !" + Environment.NewLine + ex.Message +
                                            Environment.NewLine + ex.ToString());
                                    }

                                    myBlock.XData = Part.XData;
                                    myBlock.AppendEntity(Part);
                                    BlockId = bTable.Add(myBlock);
                                }
                            else if (!IsBlockDralavikPart((BlockTableRecord)dba.GetObject(BlockId, OpenMode.ForWrite)))
                                throw new ApplicationException(string.Format(
                                    Properties.Resources.BlockWithTheSameNameAlreadyInTheDatabaseAn,
                                    myBlockName));
                        }

                        // A reference is returned even when an existing definition was reused; in
                        // that case the Part entity itself was not added to any block.
                        BlockEntity = new BlockReference(InsertPoint, BlockId);
                        try
                        {
                            BlockEntity.Layer = "0";
                        }
                        catch (Exception ex)
                        {
                            GlobalFunctions.LogAndPrint("Layer of block reference can't be set !" + Environment.NewLine +
                                                        ex.Message + Environment.NewLine + ex.ToString());
                        }

                        GlobalFunctions.LogAndPrint("Function MakePartBlock (b) (2)");
                    }
                }
                catch (Exception ex)
                {
                    GlobalFunctions.LogAndPrint("Function MakePartBlock (b) (3)");
                    GlobalFunctions.ShowExceptionMessage(ex);
                    // Null tells callers to skip this part; MakePartBlock then applies no
                    // transform.
                    BlockEntity = null;
                }

            GlobalFunctions.LogAndPrint("Function MakePartBlock (b) (4)");
            
            return BlockEntity;
        }

        /// <summary>
        /// Follows the same naming and reuse rules as Internal_MakePartBlock, but for several
        /// entities and without the PartAsBlock check. A null partInfo fails in CreateBlockName and
        /// ends as a null result. A new definition has its origin at Point3d.Origin while the
        /// reference sits at InsertPoint, so the entities appear shifted by InsertPoint from their
        /// own coordinates.
        /// </summary>
        static Entity Internal_MakeEntitiesBlock(DatabaseAccess dba, List<Entity> Entities, Point3d InsertPoint, PartInfo partInfo)
        {
            GlobalFunctions.LogAndPrint("Function Internal_MakeEntitiesBlock (1)");
            Entity BlockEntity;
            try
            {
                var myBlockName = CreateBlockName(partInfo);
                MakeBlockNameValid(ref myBlockName);

                using (var bTable = dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite) as BlockTable)
                {
                    ObjectId BlockId;

                    if (!bTable.Has(myBlockName))
                    {
                        using (var myBlock = new BlockTableRecord())
                        {
                            myBlock.Name = myBlockName;
                            myBlock.Origin = new Point3d(0.0, 0.0, 0.0);
                            bTable.Add(myBlock);
                            dba.AddNewlyCreatedDBObject(myBlock, true);

                            // The entities are appended first, then moved to layer 0, then
                            // disposed. Once disposed here, they must not be touched again.
                            Entities.ForEach(ent => myBlock.AppendEntity(ent));

                            XData.AddDralavikPartInfo(myBlock, dba, partInfo);

                            myBlock.AddAttributeDefinitions(dba, partInfo);

                            Entities.ForEach(ent => ent.Layer = "0");
                            Entities.ForEach(ent => ent.Dispose());

                            BlockId = bTable[myBlockName];
                        }
                    }
                    else
                    {
                        BlockId = ObjectId.Null;
                        // Uses the same name search as Internal_MakePartBlock: the first match
                        // wins unless a later non-erased match appears.
                        foreach (ObjectId id in bTable)
                        {
                            var symTableRecord = dba.GetObject(id, OpenMode.ForRead, true) as SymbolTableRecord;
                            if (symTableRecord.Name.Equals(myBlockName))
                                if (BlockId.IsNull)
                                    BlockId = id;
                                else if (!id.IsErased)
                                {
                                    BlockId = symTableRecord.ObjectId;
                                    break;
                                }
                        }

                        if (BlockId.IsErased)
                            using (var myBlock = new BlockTableRecord())
                            {
                                myBlock.Name = myBlockName;
                                myBlock.Origin = Point3d.Origin;
                                try
                                {
                                    // All entities share one try, so if setting the layer fails on
                                    // one entity, the entities after it keep their layer.
                                    Entities.ForEach(ent => ent.Layer = "0");
                                }
                                catch (Exception ex)
                                {
                                    GlobalFunctions.LogAndPrint("Layer of part can't be set !" + Environment.NewLine +
                                                                ex.Message + Environment.NewLine + ex.ToString());
                                }

                                Entities.ForEach(ent => myBlock.AppendEntity(ent));
                                bTable.Add(myBlock);
                                dba.AddNewlyCreatedDBObject(myBlock, true);

                                BlockId = bTable[myBlockName];

                                XData.AddDralavikPartInfo(myBlock, dba, partInfo);
                            }
                        else if (!IsBlockDralavikPart((BlockTableRecord)dba.GetObject(BlockId, OpenMode.ForWrite)))
                            throw new ApplicationException(
                                string.Format(Properties.Resources.BlockWithTheSameNameAlreadyInTheDatabaseAn,
                                    myBlockName));
                    }

                    // The reference is created for both new and reused definitions; only new
                    // definitions received the entities.
                    BlockEntity = new BlockReference(InsertPoint, BlockId);
                    try
                    {
                        BlockEntity.Layer = "0";
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.LogAndPrint("Layer of block reference can't be set !" + Environment.NewLine +
                                                    ex.Message + Environment.NewLine + ex.ToString());
                    }

                    GlobalFunctions.LogAndPrint("Function MakePartBlock (b) (2)");
                }
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint("Function MakePartBlock (b) (3)");
                GlobalFunctions.ShowExceptionMessage(ex);
                BlockEntity = null;
            }

            GlobalFunctions.LogAndPrint("Function MakePartBlock (b) (4)");
            return BlockEntity;
        }

        /// <summary>
        /// Builds a part block at the origin for one construction part, then rotates it by the
        /// anchor's orientation and moves it to the anchor position, which places it inside the
        /// support block. LinkedObject is read as IPart, and any other type gives a null cast.
        /// </summary>
        public static Entity MakePartBlock(DatabaseAccess dba, Tuple<Entity, ConstructionPart> PartDef)
        {
            GlobalFunctions.LogAndPrint("Function MakePartBlock (a) (1)");
            var partInfo = new PartInfo((PartDef.Item2.LinkedObject as IPart));
            var BlockEntity = Internal_MakePartBlock(dba, PartDef.Item1, Point3d.Origin, partInfo);

            if (BlockEntity != null)
            {
                var Anchor = PartDef.Item2.Anchor;
                var rot = Anchor.Orientation;
                var pos = Anchor.Position;

                // Rotating before moving turns the part about its own base point; reversing the
                // order would swing it around the world origin.
                BlockEntity.TransformBy(rot);
                BlockEntity.Move(pos);
            }

            GlobalFunctions.LogAndPrint("Function MakePartBlock (a) (2)");
            return BlockEntity;
        }

        /// <summary>
        /// Returns the first non-erased block table record with this name. Erased records with the
        /// same name are only logged and skipped. Returns null when no live record exists; on an
        /// exception it aborts the whole transaction in dba, not just this lookup, and also returns
        /// null.
        /// </summary>
        public static DBObject GetBlock(DatabaseAccess dba, string BlockName)
        {
            try
            {
                using (var bTable = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite))
                {
                    // Has is checked first, so the full scan only runs when the name is present at
                    // all.
                    if (bTable.Has(BlockName))
                        foreach (ObjectId id in bTable)
                        {
                            var br = (BlockTableRecord)dba.GetObject(id, OpenMode.ForRead, true, true);
                            if (br.Name == BlockName)
                            {
                                if (id.IsErased)
                                    GlobalFunctions.LogAndPrint(">>>>>>>>>>>>> Gelöschten Block " + BlockName +
                                                                " gefunden ! <<<<<<<<<<<<<");
                                else
                                {
                                    GlobalFunctions.LogAndPrint(">>>>>>>>>>>>> Nicht gelöschten Block " + BlockName +
                                                                " gefunden ! <<<<<<<<<<<<<<<<<<");
                                    return br;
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

        // true: Block ist vorhanden
        // false: Block ist nicht vorhanden
        public static bool BlockExists(DatabaseAccess dba, string BlockName)
        {
            // A name held only by erased records counts as absent, and a failed lookup also gives
            // false, after dba has been aborted.
            var blockExists = GetBlock(dba, BlockName) != null;

            return blockExists;
        }

        /// <summary>
        /// Erases every live record named BlockName along with its references, then purges the
        /// collected IDs. A live record with more than one reference raises an exception, and the
        /// resulting Abort also undoes anything already erased. Erased records with the name are
        /// still collected for the purge.
        /// </summary>
        public static void DeleteBlock(DatabaseAccess dba, string BlockName)
        {
            try
            {
                using (var bTable = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForRead))
                {
                    if (bTable.Has(BlockName))
                    {
                        var Ids = new ObjectIdCollection();

                        foreach (ObjectId id in bTable)
                            using (var br = (BlockTableRecord)dba.GetObject(id, OpenMode.ForRead))
                            {
                                if (br.Name.Equals(BlockName))
                                {
                                    Ids.Add(id);
                                    if (!br.IsErased)
                                        using (var blockReferenceIds = br.GetBlockReferenceIds(true, true))
                                        {
                                            // Only zero or one reference is erased automatically;
                                            // anything more is left for the user to check.
                                            if (blockReferenceIds.Count > 1)
                                                throw new Exception(string.Format(Resources.MoreThanOneBlockReferenceForSupportBlockX0, BlockName) +
                                                                    Environment.NewLine +
                                                                    Resources.PleaseCheckManually);

                                            foreach (ObjectId bRef in blockReferenceIds)
                                                using (var devEnt = (Entity)dba.GetObject(bRef, OpenMode.ForWrite)
                                                )
                                                {
                                                    devEnt.Erase(true);
                                                }

                                            // The record was opened for read, so it is upgraded to
                                            // erase it and downgraded again before the using block
                                            // disposes it.
                                            br.UpgradeOpen();
                                            br.Erase(true);
                                            br.DowngradeOpen();
                                        }
                                }
                            }

                        var beforePurgeCount = Ids.Count;
                        // Purge runs on the working database, not on dba.Database. It only filters
                        // Ids, removing objects that are still referenced, and erases nothing
                        // itself.
                        HostApplicationServices.WorkingDatabase.Purge(Ids);
                        var afterPurgeCount = Ids.Count;

                        // A smaller count after Purge means some records with this name are still
                        // in use, so the user is warned.
                        if(beforePurgeCount != afterPurgeCount) Bricscad.ApplicationServices.Application.ShowAlertDialog(string.Format(Resources.SomeBlocksWithNameX0WillNotBeDeleted, BlockName));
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
        /// Erhalten für Rückwärtskompatibilität.
        /// </summary>
        /// <param name="dba"></param>
        /// <param name="SupportName"></param>
        /// <returns></returns>
        public static bool IsDralavikSupport(DatabaseAccess dba, string SupportName)
        {
            // Forwards to IsBlockDralavikSupport with the support name used as the block name.
            return IsBlockDralavikSupport(dba, SupportName);
        }

        /// <summary>
        /// Returns true only when a live record with this name has extension data containing a 1001
        /// entry equal to "DRALAVIK_SUPPORT". A missing name, an erased record, missing data or an
        /// exception all give false.
        /// </summary>
        public static bool IsBlockDralavikSupport(DatabaseAccess dba, string BlockName)
        {
            GlobalFunctions.LogAndPrint("Checking if block is a DRALAVIK support");
            try
            {
                using (var bTable = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite))
                {
                    if (bTable.Has(BlockName))
                    {
                        using (var br = (BlockTableRecord)dba.GetObject(bTable[BlockName], OpenMode.ForRead, true,
                            true))
                        {
                            if (!br.IsErased)
                            {
                                var xdata = XData.GetExtensionData(br, dba, "DRALAVIK_SUPPORT");
                                if (xdata != null)
                                {
                                    var rbDataEnum = xdata.GetEnumerator();
                                    while (rbDataEnum.MoveNext())
                                    {
                                        var tv = rbDataEnum.Current;
                                        var type = tv.TypeCode;
                                        var value = tv.Value;
                                        GlobalFunctions.LogAndPrint(string.Format("Typed value [{0}, {1}]", type,
                                            value));
                                        // Group code 1001 holds the registered application name in
                                        // XData. Only a match on "DRALAVIK_SUPPORT" counts, not the
                                        // data that follows it.
                                        if (type == 1001)
                                            if (value.ToString().Equals("DRALAVIK_SUPPORT"))
                                            {
                                                GlobalFunctions.LogAndPrint(
                                                    ">>>>>>>>>> _AcAp.Application NAME 'DRALAVIK_SUPPORT' FOUND !!! <<<<<<<<<<<<");
                                                return true;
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
        /// The tag is looked for first in the extension dictionary record "DRALAVIK_PART". Only
        /// blocks without an extension dictionary fall back to XData. An erased block is never
        /// treated as a part.
        /// </summary>
        public static bool IsBlockDralavikPart(BlockTableRecord myBlock)
        {
            if (!myBlock.IsErased)
            {
                var extDictID = myBlock.ExtensionDictionary;
                if (!extDictID.IsNull)
                {
                    using (var exDict = (DBDictionary)extDictID.GetObject(OpenMode.ForRead))
                    {
                        // An extension dictionary without this key gives false right away.
                        if (!exDict.Contains("DRALAVIK_PART"))
                        {

                            return false;
                        }
                        var myID = exDict.GetAt("DRALAVIK_PART");
                        // Finding the key is not enough: the record's data must also contain a
                        // 1001 entry equal to the tag.
                        var xrec = myID.GetObject(OpenMode.ForRead) as Xrecord;
                        try
                        {
                            var xdata = xrec.Data;

                            if (xdata != null)
                            {
                                var rbDataEnum = xdata.GetEnumerator();
                                while (rbDataEnum.MoveNext())
                                {
                                    var tv = rbDataEnum.Current;
                                    var type = tv.TypeCode;
                                    var value = tv.Value;
                                    GlobalFunctions.LogAndPrint(string.Format("Typed value [{0}, {1}]", type,
                                        value));
                                    if (type == 1001)
                                        if (value.ToString().Equals("DRALAVIK_PART"))
                                        {
                                            GlobalFunctions.LogAndPrint(
                                                ">>>>>>>>>> _AcAp.Application NAME 'DRALAVIK_PART' FOUND !!! <<<<<<<<<<<<");
                                            return true;
                                        }
                                }
                            }
                        }
                        finally
                        {
                            // The Xrecord is disposed on every exit from the try, including the
                            // early return of true.
                            xrec?.Dispose();
                        }
                    }
                }
                else
                {
                    // Without an extension dictionary, the block's own XData is searched for the
                    // same 1001 tag.
                    var xdata = myBlock.XData;
                    if (xdata != null)
                    {
                        var rbDataEnum = xdata.GetEnumerator();
                        while (rbDataEnum.MoveNext())
                        {
                            var tv = rbDataEnum.Current;
                            var type = tv.TypeCode;
                            var value = tv.Value;
                            GlobalFunctions.LogAndPrint(string.Format("Typed value [{0}, {1}] ", type, value));
                            if (type == 1001)
                                if (value.ToString().Equals("DRALAVIK_PART"))
                                {
                                    GlobalFunctions.LogAndPrint(
                                        ">>>>>>>>>> APPLICATION NAME 'DRALAVIK_PART' FOUND !!! <<<<<<<<<<<<");
                                    return true;
                                }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Base name used when a support yields no name; CreateUniqueBlockName adds random digits
        /// to it.
        /// </summary>
        private static string DefBlockNameStart()
        {
            return "Licad4Acad_";
        }

        private static string CreateBlockName(PartInfo partInfo)
        {
            // A null PartNo leaves nothing after "DRALAVIK_", because string concatenation treats
            // null as empty.
            var sPartNo = partInfo.PartNo;
            var dBValue = partInfo.B.GetValueOrDefault(0);
            var dEValue = partInfo.E.GetValueOrDefault(0);
            var dLValue = partInfo.L.GetValueOrDefault(0);
            var dSValue = partInfo.S.GetValueOrDefault(0);
            var dWidth = partInfo.Width.GetValueOrDefault(0);
            var dZValue = partInfo.Z.GetValueOrDefault(0);
            var iIndex = partInfo.Index.GetValueOrDefault(0);
            var dBlockPos = partInfo.BlockPos.GetValueOrDefault(0);
            var dExtensionModel = partInfo.UseExtension.GetValueOrDefault(false);
            var s2D = partInfo.TwoD;

            // Each nonzero dimension adds its own tag, in a fixed order. The same part with the
            // same values therefore always produces the same name, and existing definitions are
            // reused. Example: PartNo "P1", E=100, L=2500 gives "DRALAVIK_P1_E100_L2500". Zero and
            // null are treated the same and leave no tag.
            var BlockName = "DRALAVIK_" + sPartNo;
            // Values are formatted with the current culture, so a value of 2.5 may appear as "2.5"
            // or "2,5". MakeBlockNameValid turns either form into "2_5".
            if (dEValue != 0)
                BlockName += "_E" + dEValue;
            if (dLValue != 0)
                BlockName += "_L" + dLValue;
            if (dBValue != 0)
                BlockName += "_B" + dBValue;
            if (dSValue != 0)
                BlockName += "_S" + dSValue;
            if (dWidth != 0)
                BlockName += "_W" + dWidth;
            if (dZValue != 0)
                BlockName += "_Z" + dZValue;
            if (dBlockPos != 0)
                BlockName += "_BP" + dBlockPos;
            if (dExtensionModel)
                BlockName += "_EXT";
            // TwoD is appended as it is; any characters outside letters, digits and underscores
            // are replaced later by MakeBlockNameValid.
            if (!string.IsNullOrEmpty(s2D))
                BlockName += "_" + s2D;
            if (iIndex != 0)
                BlockName += "_I" + iIndex;

            return BlockName;
        }

        /// <summary>
        /// Checks, if the Blocknames is valid for AutoCAD. Also it
        /// replaces characters that are not allowed in a Blockname by a _ 
        /// </summary>
        /// <param name="BlockName"></param>
        public static void MakeBlockNameValid(ref string BlockName)
        {
            // Names over 32 characters are compacted by dropping underscores. If the parts without
            // underscores total less than 32, the first underscore is kept. Example:
            // "DRALAVIK_P1_E100_L2500_B300_S10_W50" is 35 long, its parts total 29, and it becomes
            // "DRALAVIK_P1E100L2500B300S10W50". If the parts total 32 or more, all parts are
            // joined and the result is cut below.
            BlockName = BlockName.Trim();
            if(32 < BlockName.Length)
            {
                var parts = BlockName.Split('_');
                int length = parts.Sum(s => s.Length);
                if(length < 32)
                {
                    var stringBuilder = new StringBuilder();
                    stringBuilder.Append(parts.Take(1).First());
                    stringBuilder.Append("_");
                    stringBuilder.Append(string.Concat(parts.Skip(1).ToArray()));
                    BlockName = stringBuilder.ToString();
                }
                else
                {
                    BlockName = string.Concat(parts);
                }
            }
            // The name is cut to 32 characters and trimmed. A name that is empty or only
            // whitespace throws here.
            BlockName = BlockName.Substring(0, Math.Min(32, BlockName.Length)).Trim();
            if (string.IsNullOrEmpty(BlockName))
                throw new Exception(Properties.Resources.EmptyBlockNameFound);

            // 3/4/17 - Added to eliminates AutoCAD legacy errors blocks
            BlockName = Regex.Replace(BlockName, @"[^a-zA-Z0-9_]", "_");
        }

        /// <summary>
        /// This function evaluats if a given blockname is already existing. If 
        /// so, new blockname is created and returned
        /// </summary>
        /// <param name="BlockName"></param>
        /// <returns></returns>
        public static string CreateUniqueBlockName(DatabaseAccess dba, string BlockName)
        {
            // Returns BlockName made valid if no live block has that name. Otherwise, or when
            // BlockName is empty, it builds a base plus zero-padded random digits and retries
            // until BlockExists reports the name free.
            string baseBlockName;

            string sBlockName = "";
            
            if (string.IsNullOrEmpty(BlockName))
                baseBlockName = DefBlockNameStart();
            else
            {
                sBlockName = BlockName;

                MakeBlockNameValid(ref sBlockName);
                if (!BlockExists(dba, sBlockName))
                {
                    return sBlockName;
                }

                baseBlockName = sBlockName;
            }


            // A trailing digit gets an underscore, so the random digits stay separate: "S12"
            // becomes "S12_" before the suffix.
            if (char.IsDigit(baseBlockName[baseBlockName.Length - 1]))
            {
                baseBlockName += "_";
            }
            // trim to 26 because a block name must have no more than 32 letters
            // therefore we keep the first 26 chars and then append random digits
            baseBlockName =
                baseBlockName.Trim().Substring(0, Math.Min(26, baseBlockName.Length)).Trim();
            // The padding width is the space left up to 32, capped at 10, the number of digits in
            // int.MaxValue. Example: the base "LiNo_7_" has 7 characters, giving a width of 25,
            // capped to 10, so the value 42 produces "LiNo_7_0000000042".
            var lenPadRnd = (32 - baseBlockName.Length);
            lenPadRnd = Math.Min(lenPadRnd, 10);

            do
            {
                var rnd = random.Next(int.MaxValue);
                var rndS = rnd.ToString(string.Format("D{0}", lenPadRnd));
                sBlockName = baseBlockName + rndS;
            } while (BlockExists(dba, sBlockName));

            return sBlockName;
        }

        /// <summary>
        /// Evaluates the correct BlockName for the passed support; if the blockname is generated
        /// by this function, due to an empty Markno, the resulting blockname would be unique (so 
        /// existing definition would be overwritten)!
        /// </summary>
        /// <param name="support"></param>
        /// <returns></returns>
        private static string GetBlockName(ISupport support)
        {
            // Order of preference: the trimmed HangerMarkNo, then "LiNo_" plus the trimmed
            // LicadDrwNo, then the default start. Example: a blank mark number and drawing number
            // "12" give "LiNo_12".
            var sBlockName = support.HangerMarkNo.Trim();
            if (string.IsNullOrEmpty(sBlockName))
                sBlockName = "LiNo_" + support.LicadDrwNo.Trim();
            if (string.IsNullOrEmpty(sBlockName))
                sBlockName = DefBlockNameStart();
            MakeBlockNameValid(ref sBlockName);
            return sBlockName;
        }


        #endregion



        #region Support handling methods

        /// <summary>
        /// Localized word inserted into the messages shown by DeleteDralavikBlock.
        /// </summary>
        private static string NameOfCombination()
        {
            return Properties.Resources.Block;
        }

        
        
        /// <summary>
        /// Makes way for a new support block by deleting a live block that has the support's name.
        /// Returns true if no such block exists or after deleting it. Returns false, after a stop
        /// message, if the block is not tagged as a support, or if the user declines the override.
        /// With SkipOverrideDialog set, the block is deleted without asking.
        /// </summary>
        internal static bool DeleteDralavikBlock(DatabaseAccess dba, ISupport support)
        {
            var sBlockName = GetBlockName(support);

            if (string.IsNullOrEmpty(sBlockName))
                return true;
            if (BlockExists(dba, sBlockName))
            {
                if (!IsDralavikSupport(dba, sBlockName))
                {
                    MessageBox.Show(string.Format(Resources.Support_BlockName_not_imported, sBlockName,
                                NameOfCombination(), sBlockName),
                        MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Stop);

                    return false;
                }


                var result = MessageBoxResult.Yes;

                if (!Settings.Instance.Settings3D.SkipOverrideDialog)
                    result = MessageBox.Show(string.Format(
                            Resources.ATTENTION_Support_0_defined_1_already_exists_Override,
                            sBlockName,
                            NameOfCombination(), sBlockName),
                        MethodBase.GetCurrentMethod().Name, MessageBoxButton.YesNo,
                        MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    DeleteBlock(dba, sBlockName);
                }
                else
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Converts the support's result buffer, tagged with the executing assembly's name, into
        /// name/value pairs and writes them as attribute definitions.
        /// </summary>
        static void AddAttributeDefinitions(this BlockTableRecord btr, DatabaseAccess dba, ISupport Support)
        {
            var properties = XData.ToDictionary(
                XData.SupportDataAsResultBuffer(dba, Support, Assembly.GetExecutingAssembly().GetName().Name));
            AddAttributeDefinitions(btr, properties);
        }

        /// <summary>
        /// Same as the support overload, but the pairs come from the part info.
        /// </summary>
        static void AddAttributeDefinitions(this BlockTableRecord btr, DatabaseAccess dba, PartInfo partInfo)
        {
            var properties = XData.ToDictionary(XData.FromPartInfo(dba, partInfo));
            AddAttributeDefinitions(btr, properties);
        }

        /// <summary>
        /// Writes one attribute definition per entry, stacked upward from the block origin 3 units
        /// apart, so the third one sits at origin Y + 6. Constant definitions hold their value in
        /// the definition itself, so every reference shows the same values. Keys ending in "dim"
        /// have every occurrence of "dim" removed, so "Lengthdim" becomes "Length".
        /// </summary>
        static void AddAttributeDefinitions(this BlockTableRecord btr, Dictionary<string, object> xData)
        {
            var lineNo = 0.0;
            var lineSpacing = 3.0;
            foreach (var keyValuePair in xData)
            {
                var propertyName = keyValuePair.Key;
                var propertyValue = keyValuePair.Value.ToString();
                if (propertyName.EndsWith("dim"))
                    propertyName = propertyName.Replace("dim", string.Empty);
                using (var attributeDefinition = new AttributeDefinition(
                           new Point3d(btr.Origin.X, btr.Origin.Y + lineNo * lineSpacing, btr.Origin.Z),
                           propertyValue, propertyName, string.Empty, ObjectId.Null))
                {
                    // Invisible and locked in place, so the values travel with the block without
                    // changing how it looks.
                    attributeDefinition.Invisible = true;
                    attributeDefinition.Constant = true;
                    attributeDefinition.Verifiable = false;
                    attributeDefinition.Preset = false;
                    attributeDefinition.LockPositionInBlock = true;
                    btr.AppendEntity(attributeDefinition);
                    lineNo++;
                }
            }
        }
        #endregion
    }
}
