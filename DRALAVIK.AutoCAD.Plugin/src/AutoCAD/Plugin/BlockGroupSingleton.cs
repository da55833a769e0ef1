/*
 * Builds an AutoCAD block definition for a support from a set of construction parts and inserts
 * one reference to it in model space. It can also remove an existing support block of the same
 * name before a new one is created. AddEntitiesAsSupport names and fills the definition, then
 * hands placement to a virtual hook and commits or aborts the shared DatabaseAccess transaction.
 * DeleteDralavikBlock asks the user before DeleteBlock erases and purges the matching definitions
 * and their references. The Instance getter always yields a BlockGroupPlant3DSingleton, so that
 * subclass's overrides of the virtual hooks apply to every caller.
 */
#region

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model.Catalogs;

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Media3D;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

#endregion

namespace DRALAVIK.AutoCAD.Plugin
{
    /// <summary>
    ///   together with ConstructionNode this class is responsible for the proper response to the different handling classes
    ///   what to do
    /// </summary>
    internal class BlockGroupSingleton
    {
        /// <summary>
        /// Created on first access to Instance and then shared; the check-and-assign in the getter
        /// uses no lock.
        /// </summary>
        private static BlockGroupSingleton _instance;

        /// <summary>
        /// The only place the instance is created, and it constructs the subclass rather than this
        /// class.
        /// </summary>
        public static BlockGroupSingleton Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new BlockGroupPlant3DSingleton();
                return _instance;
            }
        }

        /// <summary>
        /// Protected so that instances come only from Instance or from subclasses.
        /// </summary>
        protected BlockGroupSingleton()
        {
        }

        /// <summary>
        /// Prefix passed to both GetBlockName and CreateUniqueBlockName, so the generated name and
        /// its uniqueness check use the same start.
        /// </summary>
        internal virtual string DefBlockNameStart()
        {
            return "Licad4Acad_";
        }

        /// <summary>
        ///   Installs the set of CNSupports in the Construction Group as Blocks. Uses SupportGeneratedBy for their attributes.
        /// </summary>
        /// <param name="dba"></param>
        /// <param name="construction"></param>
        /// <param name="SupportGeneratedBy">What (client data id of something?) generated the support</param>
        /// <returns>the volume of the installed models</returns>
        internal Extents3d AddEntitiesAsSupport(DatabaseAccess dba, ConstructionGroup construction,
                                                IEnumerable<Tuple<Entity, ConstructionPart>> parts, string SupportGeneratedBy)
        {
            GlobalFunctions.LogAndPrint("BlockGroup_Utils." + MethodBase.GetCurrentMethod().Name + "()");

            // Factor from millimetres to drawing units. It is applied to the anchor position here
            // and to every part's geometry below, so the definition and its placement end up in
            // the same units.
            double                 unit=UnitConverter.MM2AcadUnits(dba.Database);
            Extents3d                     extents = new Extents3d();
            DRALAVIK.Support.Interface.ISupport support = construction.LinkedObject as DRALAVIK.Support.Interface.ISupport;
            // Only the position is scaled; the orientation is kept as given because a rotation
            // does not depend on units.
            Anchor anchor = new Anchor( Transform.Scale(construction.Anchor.Position,unit),construction.Anchor.Orientation );

            var blockName = BlockGroupUtils.GetBlockName(support, DefBlockNameStart());
            // The name derived from the support is replaced by a unique variant if needed, so the
            // Add below gets a fresh name.
            blockName = BlockGroupUtils.CreateUniqueBlockName(dba, DefBlockNameStart(), blockName);
            try
            {
                   // The definition's origin is the world origin: parts are stored relative to it,
                   // and the anchor's rotation and offset are applied to the reference later.
                   var defBlockRef = new BlockTableRecord
                                {
                                    Name   = blockName,
                                    Origin = Point3d.Origin
                                };
                   var buttonId = ObjectId.Null;
                var btab = (BlockTable) dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite);
                // When the name is already present, the user only gets an alert that tells an
                // erased record from a live one; execution still continues to the Add.
                if (btab.Has(blockName))
                using (var bExisting = (BlockTableRecord) dba.GetObject(btab[blockName], OpenMode.ForRead, true, true))
                {
                    if (bExisting.Name.Equals(blockName))
                    {
                        if (bExisting.IsErased)
                        {
                            Application.ShowAlertDialog("Erased Block with Name '" + blockName + "' found!");
                        }
                        else
                        {
                            Application.ShowAlertDialog("Block with Name '" + blockName + "' found!");
                        }
                    }
                }

                // The record is added to the table and registered with the transaction first, so
                // the XData and attribute definitions that follow are written to a
                // database-resident record.
                btab.Add(defBlockRef);
                dba.AddNewlyCreatedDBObject(defBlockRef, true);

                XData.AddSupportData(defBlockRef, dba, "DRALAVIK_SUPPORT", support, SupportGeneratedBy);
                BlockGroupUtils.AddAttributeDefinitions(defBlockRef, dba, support);

                // The id is looked up by name after the Add, and it is the id the block reference
                // will point to.
                buttonId = btab[blockName];

                // MakePartBlock turns each part into an entity, and null results are skipped. Each
                // entity is scaled about the origin into drawing units and appended to the
                // definition; the using block disposes the wrapper once it has been appended.
                foreach (var part in parts)
                {
                    using (var ent = BlockGroupUtils.MakePartBlock(dba, part))
                    {
                        if (ent != null)
                        {
                            ent.TransformBy(Matrix3d.Scaling( unit, Point3d.Origin ));
                            defBlockRef.AppendEntity(ent);
                        }
                    }
                }

                // The caller's source entities are disposed here, so they must not be used after
                // this call. Because parts is enumerated twice, it must yield the same items on
                // each pass.
                foreach (var part in parts)
                    part.Item1.Dispose();

                // Placement is delegated to the virtual hook, and its extents become this method's
                // result.
                extents = AddEntitiesAsSupportExtra(dba, construction, anchor, blockName, support, SupportGeneratedBy, buttonId);

                GlobalFunctions.LogAndPrint(" Sub AddEntitiesAsSupportBlock (2)");
                // Commits only after the definition, the parts and the reference have all been
                // added.
                dba.Commit();
            }
            catch (Exception e)
            {
                // On any failure the transaction is aborted and the exception is shown but not
                // rethrown, so the caller receives the default Extents3d.
                dba.Abort();
                GlobalFunctions.LogAndPrint(" Sub AddEntitiesAsSupportBlock (3)");
                GlobalFunctions.ShowExceptionMessage(e);
            }

            return extents;
        }

        protected virtual Extents3d AddEntitiesAsSupportExtra(DatabaseAccess       dba,
                                                              ConstructionGroup    construction,
                                                              Anchor               anchor,
                                                              string               blockName,
                                                              DRALAVIK.Support.Interface.ISupport support,
                                                              string               SupportGeneratedBy,
                                                              ObjectId             blockObjId)
        {
            // The reference is created at the origin, rotated by the anchor orientation and then
            // moved to the anchor position. Rotating after the move would also swing the position
            // around the origin.
            using (var br = new BlockReference(Point3d.Origin, blockObjId))
            {
                Transform.TransformBy(br, anchor.Orientation);
                Transform.Move(br, anchor.Position);
                // Extents are read before the reference is appended to model space.
                var retVal = br.GeometricExtents;

                // The layer from settings is applied only if one is configured. A failure to set
                // it is only logged, and the reference is added anyway.
                if (!string.IsNullOrEmpty(Settings.Instance.Settings3D.LayerSupport))
                {
                    try
                    {
                        br.Layer = Settings.Instance.Settings3D.LayerSupport;
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.LogAndPrint("Layer of block reference can't be set !" + Environment.NewLine +
                                                    ex.Message + Environment.NewLine + ex);
                    }
                }

                dba.AppendEntityToModelSpace(br);
                dba.AddNewlyCreatedDBObject(br, true);

                // The reference receives the same support XData as the definition, so both carry
                // the support data.
                XData.AddSupportData(br, dba, "DRALAVIK_SUPPORT", support, SupportGeneratedBy);

                return retVal;
            }
        }

        /// <summary>
        ///   not supported in plain AutoCAD
        /// </summary>
        /// <param name="dba"></param>
        /// <param name="supportOId"></param>
        /// <param name="oPort"></param>
        public virtual void AddPortToSupport(DatabaseAccess dba, ObjectId supportOId, object oPort)
        {
            // The base class always throws, so only an overriding subclass can add ports.
            throw new NotImplementedException("cannot add a port in plain AutoCAD");
        }

        /// <summary>
        ///   for AutoCAD nothing to do
        /// </summary>
        /// <param name="dba"></param>
        /// <param name="pipeOId"></param>
        public virtual void ConnectSupportToPipe(DatabaseAccess dba, ObjectId supportOId, ObjectId pipeOId)
        {
        }

        /// <summary>
        ///   Remove all of the objects that represent a single CAD entity (for AutoCAD from its anchorting point in the drawing)
        /// </summary>
        /// <param name="dba"></param>
        /// <param name="blockName"></param>
        private void DeleteBlock(DatabaseAccess dba, string blockName)
        {
            try
            {
                // Every record in the block table is scanned, and each one whose Name equals
                // blockName is collected for the purge below.
                using (var btab = (BlockTable) dba.GetObject(dba.Database.BlockTableId, OpenMode.ForRead))
                {
                    if (btab.Has(blockName))
                    {
                        ObjectIdCollection btrIds = new ObjectIdCollection();
                        foreach (var oId in btab)
                        {
                            using (var bdef = (BlockTableRecord) dba.GetObject(oId, OpenMode.ForRead))
                            {
                                if (bdef.Name.Equals(blockName))
                                {
                                    btrIds.Add(oId);
                                    // nothing can be delete if the group isn't empty
                                    if (!bdef.IsErased)
                                    {
                                        // Only direct references are counted. More than one aborts
                                        // the whole deletion with an exception; with zero or one,
                                        // the reference is erased and then the definition is
                                        // erased.
                                        using (var ids = bdef.GetBlockReferenceIds(true, true))
                                        {
                                            if (ids.Count > 1)
                                                throw new Exception(
                                                                    string.Format(
                                                                                  Properties.Resources.MoreThanOneBlockReferenceForSupportBlockX0,
                                                                                  blockName) + Environment.NewLine +
                                                                    Properties.Resources.PleaseCheckManually);
                                            foreach (var br in ids)
                                            {
                                                using (var obr = (Entity) dba.GetObject(br, OpenMode.ForWrite))
                                                {
                                                    obr.Erase(true);
                                                }
                                            }


                                            // The definition was opened for read, so it is
                                            // upgraded for the erase and downgraded back to its
                                            // original open state.
                                            bdef.UpgradeOpen();
                                            bdef.Erase(true);
                                            bdef.DowngradeOpen();
                                        }
                                    }

                                    // The hook runs for every matching record, whether or not it
                                    // was already erased.
                                    DeleteBlockExtra(dba, oId);
                                }
                            }
                        }

                        var count1 = btrIds.Count;
                        // Purge removes from the collection any ids that are still referenced. A
                        // smaller count afterwards therefore means some definitions with this name
                        // remain, and the user is warned. The purge runs against the working
                        // database rather than dba.Database.
                        HostApplicationServices.WorkingDatabase.Purge(btrIds);
                        var count2 = btrIds.Count;
                        if (count1 != count2)
                            Application.ShowAlertDialog(string.Format(Properties.Resources.SomeBlocksWithNameX0WillNotBeDeleted,
                                                                       blockName));
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike AddEntitiesAsSupport, this aborts and then rethrows. DeleteDralavikBlock
                // catches the exception and turns it into false.
                dba.Abort();
                GlobalFunctions.ShowExceptionMessage(ex);
                throw;
            }
        }

        /// <summary>
        /// The base implementation does nothing when a definition is deleted.
        /// </summary>
        protected virtual void DeleteBlockExtra(DatabaseAccess dba, ObjectId blockDefId)
        {
        }

        /// <summary>
        ///   Where we get the block, delete it
        /// </summary>
        /// <param name="dba"></param>
        /// <param name="support"></param>
        /// <returns>true, if the block was deleted or a new one is allowed to overwrite.</returns>
        internal bool DeleteDralavikBlock(DatabaseAccess dba, DRALAVIK.Support.Interface.ISupport support)
        {
            // Returns true when there is no name, no existing block, or the block was deleted.
            // Returns false when the block exists but is not a Dralavik support, when the user
            // declines, or when deletion throws.
            var blockName = BlockGroupUtils.GetBlockName(support, DefBlockNameStart());
            if (string.IsNullOrEmpty(blockName)) return true;

            if (BlockGroupUtils.BlockExists(dba, blockName))
            {
                if (!BlockGroupUtils.IsDralavikSupport(dba, blockName))
                {
                    return false;
                }

                // Defaults to Yes, so with SkipOverrideDialog set the existing block is deleted
                // without asking.
                MessageBoxResult answer = MessageBoxResult.Yes;
                if (!Settings.Instance.Settings3D.SkipOverrideDialog)
                    answer = MessageBox.Show(string.Format(Properties.Resources.ATTENTION_Support_0_defined_1_already_exists_Override,
                                                            blockName, BlockGroupUtils.NameOfCombination(), blockName),
                                              MethodBase.GetCurrentMethod().Name, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (answer == MessageBoxResult.Yes)
                {
                    try
                    {
                        DeleteBlock(dba, blockName);
                    }
                    catch (Exception)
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
    }
}
