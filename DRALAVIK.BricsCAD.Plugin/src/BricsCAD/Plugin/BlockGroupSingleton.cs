/*
 * Builds a block definition from converted construction parts, inserts one reference to it into
 * model space, and removes an earlier block recorded for the same support. AddEntitiesAsSupport
 * names the block from the support through BlockGroupUtils. It fills a new BlockTableRecord with
 * scaled clones or part blocks and tags it with support XData and attribute definitions. It then
 * passes the new definition id to the overridable AddEntitiesAsSupportExtra, which places and tags
 * the reference, and the whole sequence is committed or aborted on the DatabaseAccess at the end.
 * DeleteDralavikBlock checks that an existing block is a support block, may ask the user, and
 * calls DeleteBlock to erase and purge it.
 */
using DRALAVIK.Support.Interface;
using System.Windows;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Application = Bricscad.ApplicationServices.Application;
using Exception = System.Exception;
using DRALAVIK.BricsCAD.Plugin.Properties;
using System.Collections.Generic;
using Dravarix.Habitus.Model.Catalogs;
using Dravarix.Habitus.Geometry;
using System;
using System.Windows.Controls;
using System.Windows.Interop;

namespace DRALAVIK.BricsCAD.Plugin
{
    internal class BlockGroupSingleton
    {
        /// <summary>
        /// Shared instance, created on the first read of Instance and reused afterwards.
        /// </summary>
        private static BlockGroupSingleton _instance;
        public static BlockGroupSingleton Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new BlockGroupSingleton();
                return _instance;
            }
        }

        /// <summary>
        /// Protected so that only subclasses can construct one; other code goes through Instance.
        /// </summary>
        protected BlockGroupSingleton() { }

        /// <summary>
        /// Prefix used both to look up the support's existing block name and to build the new
        /// unique name; subclasses override it to use a different prefix.
        /// </summary>
        virtual internal string DefBlockNameStart()
        {
            return "Licad4Acad_";
        }

        internal Extents3d AddEntitiesAsSupport(DatabaseAccess dba,
            ConstructionGroup construction,
            IEnumerable<Tuple<Entity, ConstructionPart>> parts,
            string SupportGeneratedBy)
        {
            GlobalFunctions.LogAndPrint("BlockGroup_Utils." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
            // Millimetre-to-drawing-unit factor, applied to the anchor position and to every part
            // entity so both end up in the same units.
            double factor = UnitConverter.MM2AcadUnits(dba.Database);
            Extents3d retVal = new Extents3d();
            ISupport support = construction.LinkedObject as ISupport;
            // Only the position is scaled; the orientation is taken over unchanged.
            Anchor anchor = new Anchor(Transform.Scale(construction.Anchor.Position, factor), construction.Anchor.Orientation);
            string existingBlockName = BlockGroupUtils.GetBlockName(support, DefBlockNameStart());
            // The support's existing block name goes to CreateUniqueBlockName together with the
            // prefix, and the result names the new definition.
            string blockName = BlockGroupUtils.CreateUniqueBlockName(dba, DefBlockNameStart(), existingBlockName);
            try
            {
                BlockTableRecord btr = new BlockTableRecord();
                btr.Name = blockName;
                btr.Origin = Point3d.Origin;
                ObjectId blockId = ObjectId.Null;
                BlockTable blockTable = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForRead);
                // A name clash is only reported to the user, and erased records count because
                // GetObject is asked to open erased objects; execution continues and adds the new
                // record in either case.
                if (blockTable.Has(blockName))
                {
                    using (BlockTableRecord brecord = (BlockTableRecord)dba.GetObject(blockTable[blockName], OpenMode.ForRead, true, true))
                    {
                        if (brecord.Name.Equals(blockName))
                        {
                            if (brecord.IsErased)
                                Application.ShowAlertDialog("Erased Block with Name '" + blockName + "' found!");
                            else
                                Application.ShowAlertDialog("Block with Name '" + blockName + "' found!");
                        }
                    }
                }

                blockTable.UpgradeOpen();
                blockTable.Add(btr);
                // Registers the new record with the transaction so it is committed or rolled back
                // together with everything else added here.
                dba.AddNewlyCreatedDBObject(btr, true);
                XData.AddSupportData(btr, dba, "DRALAVIK_SUPPORT", support, SupportGeneratedBy);
                BlockGroupUtils.AddAttributeDefinitions(btr, dba, support);
                // The id is read back by name and later handed to AddEntitiesAsSupportExtra to
                // create the reference.
                blockId = blockTable[blockName];

                foreach (Tuple<Entity, ConstructionPart> p in parts)
                {
                    // A pair without a ConstructionPart contributes a clone of its entity,
                    // otherwise MakePartBlock builds the entity; null results are skipped, and the
                    // wrapper is disposed once it has been appended.
                    using (Entity aPart = p.Item2 == null ? (Entity)p.Item1.Clone() : BlockGroupUtils.MakePartBlock(dba, p))
                    {
                        if (aPart != null)
                        {
                            // Scales about the origin, matching the definition's origin; with a
                            // factor of 0.001 a part 250 long becomes 0.25.
                            aPart.TransformBy(Matrix3d.Scaling(factor, Point3d.Origin));
                            btr.AppendEntity(aPart);
                        }
                    }
                }

                // The source entities are disposed only after every part has been cloned or built,
                // so callers must not use them after this call.
                foreach (Tuple<Entity, ConstructionPart> p in parts)
                {
                    p.Item1.Dispose();
                }

                retVal = AddEntitiesAsSupportExtra(dba, construction, anchor, blockName, support, SupportGeneratedBy, blockId);

                GlobalFunctions.LogAndPrint(" Sub AddEntitiesAsSupportBlock (2)");
                // Committed only after both the definition and its reference have been added.
                dba.Commit();
            }
            catch (Exception Exc)
            {
                // On any failure everything is rolled back, and the method returns the default
                // Extents3d it started with.
                dba.Abort();
                GlobalFunctions.LogAndPrint(" Sub AddEntitiesAsSupportBlock (3)");
                GlobalFunctions.ShowExceptionMessage(Exc);
            }
            return retVal;
        }

        protected virtual Extents3d AddEntitiesAsSupportExtra(DatabaseAccess dba, ConstructionGroup construction, Anchor anchor, string blockName, ISupport support, string SupportGeneratedBy, ObjectId blockObjId)
        {
            // The reference is created at the origin, rotated by the anchor orientation and only
            // then moved to the anchor position, so the rotation turns about the block's own base
            // point.
            using (BlockReference bref = new BlockReference(Point3d.Origin, blockObjId))
            {
                Transform.TransformBy(bref, anchor.Orientation);
                Transform.Move(bref, anchor.Position);
                // Extents are taken after the transforms but before the reference is appended to
                // model space.
                Extents3d extents = bref.GeometricExtents;
                // The layer is set only when one is configured; a failed assignment is logged and
                // the reference keeps its default layer.
                if (!string.IsNullOrEmpty(Settings.Instance.Settings3D.LayerSupport))
                {
                    try
                    {
                        bref.Layer = Settings.Instance.Settings3D.LayerSupport;
                    }
                    catch (Exception Exc)
                    {
                        GlobalFunctions.LogAndPrint("Layer of block reference can't be set !" + Environment.NewLine + Exc.Message + Environment.NewLine + Exc.ToString());
                    }
                }
                dba.AppendEntityToModelSpace(bref);
                dba.AddNewlyCreatedDBObject(bref, true);
                XData.AddSupportData(bref, dba, "DRALAVIK_SUPPORT", support, SupportGeneratedBy);
                return extents;
            }
        }


        /// <summary>
        /// Always throws in this class; it is virtual so subclasses can supply port handling.
        /// </summary>
        virtual public void AddPortToSupport(DatabaseAccess dba, ObjectId supportOId, object oPort)
        {
            throw new NotImplementedException("cannot add a port in BricsCAD");
        }

        /// <summary>
        /// Does nothing here; a hook for subclasses.
        /// </summary>
        virtual public void ConnectSupportToPipe(DatabaseAccess dba, ObjectId supportOId, ObjectId pipeOId)
        {
        }

        /// <summary>
        /// Looks up the definition by name, refuses to continue if it has more than one reference,
        /// erases that reference and the definition, and then purges them. Any exception aborts the
        /// transaction, is shown to the user and is rethrown so DeleteDralavikBlock can return
        /// false.
        /// </summary>
        private void DeleteBlock(DatabaseAccess dba, string blockName)
        {
            try
            {
                using (BlockTable blockTable = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForRead))
                {
                    if (blockTable.Has(blockName))
                    {
                        ObjectIdCollection c = new ObjectIdCollection();
                        // Every record is scanned, and each id whose name matches is collected,
                        // erased or not, as a purge candidate.
                        foreach (ObjectId oId in blockTable)
                        {
                            using (BlockTableRecord btr = (BlockTableRecord)dba.GetObject(oId, OpenMode.ForRead))
                            {
                                if (btr.Name.Equals(blockName))
                                {
                                    c.Add(oId);
                                    if (!btr.IsErased)
                                    {
                                        using (ObjectIdCollection idCollection = btr.GetBlockReferenceIds(true, true))
                                        {
                                            // Zero or one reference is accepted; with two or more,
                                            // nothing more is erased for this record and the
                                            // exception leads to an abort.
                                            if (idCollection.Count > 1)
                                                throw new Exception(string.Format(Properties.Resources.MoreThanOneBlockReferenceForSupportBlockX0, blockName) + Environment.NewLine + Properties.Resources.PleaseCheckManually);
                                            foreach (ObjectId blockRefId in idCollection)
                                            {
                                                using (Entity blockRef = (Entity)dba.GetObject(blockRefId, OpenMode.ForWrite))
                                                {
                                                    blockRef.Erase(true);
                                                }
                                            }
                                            // Write access is needed only for the erase, after
                                            // which the record goes back to read access.
                                            btr.UpgradeOpen();
                                            btr.Erase(true);
                                            btr.DowngradeOpen();
                                        }
                                    }
                                    // Called for every matching definition id, including records
                                    // that were already erased.
                                    DeleteBlockExtra(dba, oId);
                                }
                            }
                        }
                        int numberOfIdsBeforePurge = c.Count;
                        // Purge drops from the collection every id that still cannot be removed;
                        // for example, 2 ids before and 1 after means one record stays and the
                        // user is warned.
                        HostApplicationServices.WorkingDatabase.Purge(c);
                        int numberOfIdsAfterPurge = c.Count;
                        if (!numberOfIdsBeforePurge.Equals(numberOfIdsAfterPurge))
                            Application.ShowAlertDialog(string.Format(Properties.Resources.SomeBlocksWithNameX0WillNotBeDeleted, blockName));
                    }
                }
            }
            catch (Exception Exc)
            {
                dba.Abort();
                GlobalFunctions.ShowExceptionMessage(Exc);
                throw;
            }
        }

        /// <summary>
        /// Hook for subclasses, called with each matching definition id before the purge.
        /// </summary>
        virtual protected void DeleteBlockExtra(DatabaseAccess dba, ObjectId blockDefId) { }

        /// <summary>
        /// Deletes the block of the given support.
        /// May asks for confirmation.
        /// Returns true, if the block can be deleted or does not exist, othercase false.
        /// </summary>
        /// <param name="dba"></param>
        /// <param name="support"></param>
        /// <returns></returns>
        internal bool DeleteDralavikBlock(DatabaseAccess dba, ISupport support)
        {
            string existingBlockName = BlockGroupUtils.GetBlockName(support, DefBlockNameStart());
            // No block name recorded for the support means there is nothing to delete.
            if (string.IsNullOrEmpty(existingBlockName))
                return true;
            if (BlockGroupUtils.BlockExists(dba, existingBlockName))
            {
                // A block with that name that is not a support block is left untouched and
                // reported as not deletable.
                if (!BlockGroupUtils.IsDralavikSupport(dba, existingBlockName))
                {
                    return false;
                }
                // Defaults to Yes, so skipping the dialog means the block is always overwritten.
                MessageBoxResult res = MessageBoxResult.Yes;
                if (!Settings.Instance.Settings3D.SkipOverrideDialog)
                    res = MessageBox.Show(string.Format(Properties.Resources.ATTENTION_Support_0_defined_1_already_exists_Override, existingBlockName, BlockGroupUtils.NameOfCombination(), existingBlockName),
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (res == MessageBoxResult.Yes)
                {
                    try
                    {
                        DeleteBlock(dba, existingBlockName);
                    }
                    catch (Exception)
                    {
                        // DeleteBlock has already shown the error to the user; here it only turns
                        // into false.
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            // Also reached when a name is recorded but no block of that name exists.
            return true;
        }



    }
}
