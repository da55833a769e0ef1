/*
 * Turns part and support geometry into named AutoCAD block definitions, places references to them
 * in model space, and checks, names and deletes those blocks. Single parts and entity lists go
 * through AddEntityToModelSpace, which asks Internal_MakePartBlock or Internal_MakeEntitiesBlock
 * for a block reference. Both builders get a name from CreateBlockName and MakeBlockNameValid, and
 * they reuse a live definition only when IsBlockDralavikPart accepts it. AddEntitiesAsSupport
 * builds one support definition from many parts through MakePartBlock and wraps it in a
 * DRALAVIK_Support object with ports. It then writes Plant 3D data link properties and, when
 * GlobalObjects.SelectedPipeOid is set, connects the support to that pipe. Every method works
 * inside the transaction held by the passed DatabaseAccess, and several of them call Commit or
 * Abort on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using ExceptionFactory = DRALAVIK.AutoCAD.Plugin.Properties.Resources;
using DRALAVIK.AutoCAD.Plugin.SupportClasses;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.PnP3dDataLinks;
using Autodesk.ProcessPower.DataObjects;
using PlantApplication = Autodesk.ProcessPower.PlantInstance.PlantApplication;
using ConstructionGroup = Dravarix.Habitus.Model.Catalogs.ConstructionGroup;
using ConstructionPart = Dravarix.Habitus.Model.Catalogs.ConstructionPart;
using Anchor = Dravarix.Habitus.Geometry.Anchor;


namespace DRALAVIK.AutoCAD.Plugin
{
    /// <summary>
    /// Stateless except for the shared Random used by CreateUniqueBlockName. Several methods call
    /// dba.Commit or dba.Abort, so the caller's transaction may be finished when they return.
    /// </summary>
    public static class BlockGroup_Utils
    {
        /// <summary>
        /// Single-entity path: gets a block reference (or the entity itself), appends it to model
        /// space, tags it with part info and commits. Any exception aborts the transaction and is
        /// shown to the user instead of being rethrown.
        /// </summary>
        public static void AddEntityToModelSpace(DatabaseAccess dba, Entity CurEntity, Point3d InsertPoint, PartInfo partInfo)
        {
            try
            {
                // When Settings3D.PartAsBlock is false or partInfo is null, the entity returned
                // here is CurEntity itself; otherwise it is a new BlockReference whose definition
                // may now own CurEntity.
                using (Entity newEntity = Internal_MakePartBlock(dba, CurEntity, InsertPoint, partInfo))
                {
                    dba.AppendEntityToModelSpace(newEntity);

                    // The part-info extended data is attached only after the entity is in model
                    // space and registered with the transaction.
                    dba.AddNewlyCreatedDBObject(newEntity, true);
                    XData.AddDralavikPartInfo(newEntity, dba, partInfo);
                    // Commit ends the transaction on the success path of this overload.
                    dba.Commit();
                }
            }
            catch (Exception ex)
            {
                // Abort rolls back everything done in this transaction, including a block
                // definition that Internal_MakePartBlock may have just added.
                dba.Abort();
                GlobalFunctions.ShowExceptionMessage(ex);
            }
            // Runs on both the success and the failure path.
            CurEntity.Dispose();
        }
        /// <summary>
        /// Multi-entity overload. Unlike the single-entity one it never calls dba.Commit, so on
        /// success the transaction stays open. It also does not dispose CurEntities itself.
        /// </summary>
        public static void AddEntityToModelSpace(DatabaseAccess dba, List<Entity> CurEntities, Point3d InsertPoint, PartInfo partInfo)
        {
            try
            {
                // No PartAsBlock check here: the list always ends up behind a block reference,
                // named from partInfo.
                using (Entity newEntity = Internal_MakeEntitiesBlock(dba, CurEntities, InsertPoint, partInfo))
                {
                    dba.AppendEntityToModelSpace(newEntity);
                    dba.AddNewlyCreatedDBObject(newEntity, true);
                    XData.AddDralavikPartInfo(newEntity, dba, partInfo);
                }
            }
            catch (Exception ex)
            {
                dba.Abort();
                GlobalFunctions.ShowExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Builds a new, uniquely named block definition from the construction parts and places a
        /// DRALAVIK_Support object that refers to it at the construction anchor. It adds a route
        /// port and optional structural ports, writes Plant 3D link properties, and optionally
        /// connects the support to the selected pipe. Everything except the pipe connection commits
        /// or aborts as a unit.
        /// </summary>
        internal static Extents3d AddEntitiesAsSupport(DatabaseAccess dba, ConstructionGroup Construction, List<Tuple<Entity, ConstructionPart>> Parts, string SupportGeneratedBy)
        {
            GlobalFunctions.LogAndPrint($"{nameof(BlockGroup_Utils)}.{MethodInfo.GetCurrentMethod().Name}()");

            // Factor from millimetres to drawing units. It is applied to the anchor positions, to
            // every part after placement, and to the building connection points.
            double UnitFactor = UnitConverter.MM2AcadUnits(dba.Database);
            Extents3d retVal = new Extents3d();
            Support.Interface.ISupport support = Construction.LinkedObject as Support.Interface.ISupport;

            var SupportAnchor = new Anchor(Transform.Scale(Construction.Anchor.Position, UnitFactor), Construction.Anchor.Orientation);
            // The top anchor adds support.Height along Z to the anchor position before the unit
            // conversion, so the height is taken in the same unit as the anchor.
            var SupportAnchor_Top = new Anchor(Transform.Scale(Construction.Anchor.Position + new System.Windows.Media.Media3D.Vector3D(0, 0, support.Height), UnitFactor), Construction.Anchor.Orientation);
            // The vector points from the top anchor to the support anchor. Later,
            // SupportAnchor.Position - NorthConnVector therefore equals the top position: A - (A -
            // T) = T.
            var NorthConnVector = SupportAnchor.Position - SupportAnchor_Top.Position;

            string TheBlockName = GetBlockName(support);
            // If the base name is already taken, random digits are appended. The support's block,
            // its port names and the later S1 pipe port all derive from this final name.
            TheBlockName = CreateUniqueBlockName(dba, TheBlockName);

            ObjectId BtrId = ObjectId.Null;

            var P3DSupportName = TheBlockName;
            var P3DRoutePort = $"Route_{P3DSupportName}";
            var P3DStructPort = $"Struct_{P3DSupportName}";
            // The ?? "" only matters for a null name; otherwise the pipe-side port is named
            // exactly like the block.
            var S1PortName = $"{P3DSupportName ?? ""}";

            try
            {
                // Extended data may only use application names registered in the RegAppTable, so
                // "AcPp3d" is added here when it is missing.
                using (RegAppTable acRegAppTbl = dba.GetObject(dba.Database.RegAppTableId, OpenMode.ForWrite) as RegAppTable)
                {
                    if (acRegAppTbl.Has("AcPp3d") == false)
                    {
                        using (RegAppTableRecord acRegAppTblRec = new RegAppTableRecord())
                        {
                            acRegAppTblRec.Name = "AcPp3d";

                            acRegAppTbl.Add(acRegAppTblRec);
                            dba.AddNewlyCreatedDBObject(acRegAppTblRec, true);
                        }
                    }

                    // The definition's origin is the world origin. Parts are positioned relative
                    // to it by their anchors in MakePartBlock.
                    var myBlockDefinition = new BlockTableRecord
                    {
                        Name = TheBlockName,
                        Origin = Point3d.Origin
                    };

                    ObjectId myBlockDefinitionId = ObjectId.Null;

                    var blockTable = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite);

                    // CreateUniqueBlockName should already have avoided live names. This check
                    // only shows an alert when a record of that name, erased or not, is found; it
                    // does not stop the Add below.
                    if (blockTable.Has(TheBlockName))
                    {
                        using (var mySymbolTableRecord = (SymbolTableRecord)dba.GetObject(blockTable[TheBlockName], OpenMode.ForWrite, true, true))
                        {
                            if (mySymbolTableRecord.Name.Equals(TheBlockName))
                            {
                                if (mySymbolTableRecord.IsErased)
                                    CadApplication.ShowAlertDialog("Erased Block with Name '" + TheBlockName + "' found!");
                                else
                                    CadApplication.ShowAlertDialog("Block with Name '" + TheBlockName + "' found!");
                            }
                        }
                    }

                    blockTable.Add(myBlockDefinition);
                    dba.AddNewlyCreatedDBObject(myBlockDefinition, true);

                    // Support data and attribute definitions are attached only after the
                    // definition has been added to the table and registered with the transaction.
                    XData.AddSupportData(myBlockDefinition, dba, "DRALAVIK_SUPPORT", support, SupportGeneratedBy);
                    AddAttributeDefinitions(myBlockDefinition, dba, support);

                    myBlockDefinitionId = blockTable[TheBlockName];

                    // Each part comes back from MakePartBlock already oriented and moved to its
                    // anchor in millimetres, and is then scaled about the origin into drawing
                    // units. A null result, meaning MakePartBlock failed, is skipped so the other
                    // parts still go in.
                    foreach (var part in Parts)
                    {
                        using (var entity = MakePartBlock(dba, part))
                        {
                            if (entity != null)
                            {
                                entity.TransformBy(Matrix3d.Scaling(UnitFactor, Point3d.Origin));
                                myBlockDefinition.AppendEntity(entity);
                            }
                        }
                    }
                    // Every source entity is disposed, whether or not it was appended into a part
                    // definition. A part whose block already existed is never appended.
                    Parts.ForEach(part => part.Item1.Dispose());

                    var myDralaVik = new DRALAVIK_Support()
                    {
                        SymbolId = myBlockDefinitionId
                    };

                    // Orientation is applied before the move, so the rotation is done while the
                    // support object still sits at the origin.
                    Transform.TransformBy(myDralaVik, SupportAnchor.Orientation);
                    Transform.Move(myDralaVik, SupportAnchor.Position);

                    // The route port faces world Z by default. With a selected pipe it faces along
                    // the unit vector from the pipe's start point to its end point.
                    var Direction = Vector3d.ZAxis;

                    if (!GlobalObjects.SelectedPipeOid.IsNull)
                    {
                        using (var objPipe = (Pipe)dba.GetObject(GlobalObjects.SelectedPipeOid, OpenMode.ForRead))
                        {
                            Direction = (objPipe.EndPoint - objPipe.StartPoint).GetNormal();
                        }
                    }
                    var port0 = new Port()
                    {
                        Name = P3DRoutePort,
                        IsDynamic = false,
                        IsSymbolic = false,

                        Position = Transform.ToPoint3d(SupportAnchor.Position),
                        Direction = Direction
                    };
                    myDralaVik.AddPort(port0);

                    // With the setting on and no building connection points, one structural port
                    // is placed at the top anchor. With points, there is one port per point at its
                    // scaled position.
                    if (Settings.Instance.Settings3D.InsertPortsForBuildingConnectionPoints)
                    {
                        int i = 0;
                        int cnt = support.BuildingConnectionPoints.Count;
                        if (cnt == 0)
                        {
                            var port2 = new Port()
                            {
                                Name = P3DStructPort,
                                IsDynamic = false,
                                IsSymbolic = false,

                                Position = Transform.ToPoint3d(SupportAnchor.Position - NorthConnVector),
                                Direction = Vector3d.ZAxis
                            };
                            myDralaVik.AddPort(port2);
                        }
                        else
                        {
                            foreach (Support.Interface.IConnectionPoint point in support.BuildingConnectionPoints)
                            {
                                // The counter is raised before use, so suffixes start at 1. Three
                                // points give Struct_<name>_1, _2 and _3, while a single point
                                // keeps the plain Struct_<name>.
                                ++i;
                                string portname = P3DStructPort;
                                if (cnt > 1)
                                {
                                    portname += string.Format("_{0}", i);
                                }

                                var port2 = new Port()
                                {
                                    Name = portname,
                                    IsDynamic = false,
                                    IsSymbolic = false,

                                    Position = Transform.ToPoint3d(Transform.Scale(point, UnitFactor)),
                                    Direction = Vector3d.ZAxis
                                };
                                myDralaVik.AddPort(port2);
                            }
                        }
                    }

                    // BtrId here holds the model-space id of the support object, not a block table
                    // record id. The data link and the connection pair use it.
                    BtrId = dba.AppendEntityToModelSpace(myDralaVik);
                    dba.AddNewlyCreatedDBObject(myDralaVik, true);

                    // Create dalalinks (datalink A-S, link L=SUPPORT (Habitus L3D) to LineNo (P&ID) + Set nec data!
                    var plantProj = PlantApplication.CurrentProject;
                    if (plantProj != null)
                    {
                        var dataLinksManager = plantProj.ProjectParts["Piping"].DataLinksManager;
                        if (dataLinksManager != null)
                        {
                            string pipingFolder;
                            string nextsoPathInFolder;
                            var pipingDWG = PnPProjectUtils.DoesCurrentDwgBelongtoCurrentProject(out pipingFolder, out nextsoPathInFolder);
                            // The link is created only when the returned DwgProject equals
                            // default(DwgProject), that is null. A non-null result leads to the
                            // exception in the else branch.
                            bool bIsCurrDwgPipingDwg = pipingDWG == default(DwgProject);

                            if (bIsCurrDwgPipingDwg)
                            {
                                // Array of properties.
                                var propertyNames = new System.Collections.Specialized.StringCollection();
                                var propertyValues = new System.Collections.Specialized.StringCollection();
                                // propertyNames and propertyValues are parallel lists, so every
                                // name must be followed by exactly one value in the same order.
                                propertyNames.Add("ShortDescription");
                                propertyValues.Add("DRALAVIK Support");

                                propertyNames.Add("PartFamilyLongDesc");
                                propertyValues.Add(string.Concat("DRALAVIK Support Chain: ", support.HangerMarkNo));

                                // The value for this name is added after the loop below, which
                                // keeps the name/value pairing intact.
                                propertyNames.Add("PartSizeLongDesc");
                                double _nps = support.Pipe.Diameter;
                                // The SKEY starts as SUPP. A part number beginning with "49" turns
                                // SUPP into CLMP, and a first digit of 1 or 2 sets SPRG
                                // regardless. Parts "4901","2105" give CLMP and then SPRG; parts
                                // "2105","4901" stay SPRG because the 49 test needs SUPP.
                                string _skey = "SUPP";

                                var parts = support.PartList;
                                foreach (Support.Interface.IPart part in parts)
                                {
                                    // A part number shorter than two characters makes Substring
                                    // throw, which aborts the whole support through the outer
                                    // catch.
                                    string part_type = part.PartNo.Substring(0, 2);
                                    string part_section = part_type.Substring(0, 1);
                                    if (part_type == "49" && _skey == "SUPP")
                                        _skey = "CLMP";
                                    if (part_section == "1" || part_section == "2")
                                        _skey = "SPRG";
                                }

                                // The long size description lists all part numbers separated by
                                // semicolons, for example "4901;2105".
                                string str_ = String.Join(";", parts.Select(e => e.PartNo).ToArray());
                                propertyValues.Add(str_);

                                propertyNames.Add("PartSubType");
                                propertyValues.Add("CUSTOM");

                                propertyNames.Add("PortName");
                                propertyValues.Add("S1");

                                propertyNames.Add("NominalDiameter");
                                // double.ToString uses the current culture, so a diameter of 60.3
                                // may be written as "60,3" here and in MatchingPipeOD.
                                propertyValues.Add(_nps.ToString());

                                propertyNames.Add("NominalUnit");
                                propertyValues.Add("mm");

                                propertyNames.Add("LengthUnit");
                                propertyValues.Add("mm");

                                propertyNames.Add("EndType");
                                propertyValues.Add("Undefined_ET");

                                propertyNames.Add("MatchingPipeOD");
                                propertyValues.Add(_nps.ToString());

                                propertyNames.Add("PartFamilyId");
                                // New GUIDs are generated on every call, so no two supports share
                                // a family or size record id.
                                propertyValues.Add(System.Guid.NewGuid().ToString());

                                propertyNames.Add("SizeRecordId");
                                propertyValues.Add(System.Guid.NewGuid().ToString());

                                propertyNames.Add("ContentGeometryTemplate");
                                propertyValues.Add("CUSTOM");

                                propertyNames.Add("ContentIsoSymbolDefinition");
                                // For example "TYPE=SUPPORT,SKEY=CLMP" when a part starting with
                                // 49 was found and none starting with 1 or 2.
                                string Skey = $"TYPE=SUPPORT,SKEY={_skey}";
                                propertyValues.Add(Skey);

                                int linkID = dataLinksManager.CreateLinkSetProperties(BtrId, "Support", propertyNames, propertyValues);
                            }
                            else
                                throw new Exception(ExceptionFactory.TheCurrentDwgFilesIsnTPartOfTheCurrentPlan);
                        }
                        else
                            throw new Exception(ExceptionFactory.CanTAccessDataLinkManagerForPipingDataNotS);
                    }
                    else
                        throw new Exception(ExceptionFactory.CanTAccessPlantManagerPlantProjectDataNotS);

                    // The pipe connection has its own try/catch. A failure here is only shown, and
                    // the support is still committed below.
                    if (!GlobalObjects.SelectedPipeOid.IsNull)
                    {
                        try
                        {
                            Port port_2 = null;
                            var allPorts = myDralaVik.GetPorts(PortType.All);
                            foreach (Port _port in allPorts)
                            {
                                // Compares the start of each port name with the route port name,
                                // ignoring case; the last matching port wins. A port name shorter
                                // than the route port name makes Substring throw into the inner
                                // catch.
                                if (_port.Name.Substring(0, P3DRoutePort.Length).ToUpper().Equals(P3DRoutePort.ToUpper()))
                                    port_2 = _port;
                            }

                            if (port_2 != null)
                            {
                                using (var objPipe = (Pipe)dba.GetObject(GlobalObjects.SelectedPipeOid, OpenMode.ForWrite))
                                {
                                    // The pipe-side port is dynamic, sits at the route port
                                    // position and faces the opposite way, so the two ports can
                                    // meet.
                                    var port_1 = new Port()
                                    {
                                        Name = S1PortName,
                                        IsDynamic = true,
                                        Position = new Point3d(port_2.Position.X, port_2.Position.Y, port_2.Position.Z),
                                        Direction = port_2.Direction.Negate()
                                    };

                                    objPipe.AddPort(port_1);

                                    // The pipe is back to read-only once its port has been added,
                                    // before the connection and relation calls.
                                    objPipe.DowngradeOpen();

                                    Pair pair_1 = new Pair()
                                    {
                                        Port = port_1,
                                        ObjectId = objPipe.ObjectId
                                    };


                                    Pair pair_2 = new Pair() { Port = port_2, ObjectId = BtrId };

                                    // Connects only on exactly equal coordinates and opposite
                                    // directions. port_1 was built from port_2's values, so this
                                    // compares those copies.
                                    if (pair_2.Port.Position.X == pair_1.Port.Position.X && 
                                        pair_2.Port.Position.Y == pair_1.Port.Position.Y && 
                                        pair_2.Port.Position.Z == pair_1.Port.Position.Z &&
                                        pair_2.Port.Direction == pair_1.Port.Direction.Negate())
                                    {
                                        new ConnectionManager().Connect(pair_1, pair_2);
                                    }

                                    var thisPlant = PlantApplication.CurrentProject;
                                    var pipingProject = thisPlant.ProjectParts["Piping"] as PipingProject;
                                    var pipingLinksManager = pipingProject.DataLinksManager;
                                    var ed = CadApplication.DocumentManager.MdiActiveDocument.Editor;

                                    // Finds the pipe's row, then its LineGroup rows through
                                    // P3dLineGroupPartRelationship, and relates the support to
                                    // each of them. When there is none, only an editor message is
                                    // written.
                                    int lineGroupPartRelRowId = pipingLinksManager.FindAcPpRowId(objPipe.ObjectId);
                                    PnPRowIdArray relRowIds = pipingLinksManager.GetRelatedRowIds("P3dLineGroupPartRelationship", "Part", lineGroupPartRelRowId, "LineGroup");

                                    if (relRowIds == null || relRowIds.Count == 0)
                                        ed.WriteMessage(System.Environment.NewLine + Properties.Resources.No_LineGroup_relation_to_pipe_defined);
                                    else
                                    {
                                        foreach (int LineGroupRef in relRowIds)
                                        {
                                            // The lookup does not depend on the loop variable, so
                                            // every iteration relates the same support row.
                                            int SupportRef = pipingLinksManager.FindAcPpRowId(myDralaVik.ObjectId);
                                            pipingLinksManager.Relate("P3dLineGroupPartRelationship", "LineGroup", LineGroupRef, "Part", SupportRef);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            GlobalFunctions.ShowExceptionMessage(ex);
                        }
                    }
                    GlobalFunctions.LogAndPrint(" Sub AddEntitiesAsSupportBlock (2)");
                    // Single commit for the definition, the support object, the ports, the data
                    // link and the pipe connection.
                    dba.Commit();
                }
            }
            catch (Exception ex)
            {
                // Rolls back the whole transaction, including the RegApp entry and the new block
                // definition.
                dba.Abort();
                GlobalFunctions.LogAndPrint(" Sub AddEntitiesAsSupportBlock (3)");
                GlobalFunctions.ShowExceptionMessage(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Returns Part unchanged when block mode is off or partInfo is null. Otherwise it returns
        /// a new BlockReference at InsertPoint to a definition named from partInfo. Any exception
        /// is shown and turned into a null return.
        /// </summary>
        static Entity Internal_MakePartBlock(DatabaseAccess dba, Entity Part, Point3d InsertPoint, PartInfo partInfo)
        {
            GlobalFunctions.LogAndPrint("Function MakePartBlock (b) (1)");

            Entity retVal;

            if (Settings.Instance.Settings3D.PartAsBlock == false || partInfo == null)
                retVal = Part;
            else
            {
                try
                {
                    string blkName = CreateBlockName(partInfo);
                    MakeBlockNameValid(ref blkName);
                    using (var blkTbl = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite))
                    {
                        ObjectId blkDefId;

                        // A new definition takes InsertPoint as its origin. MakePartBlock always
                        // passes the world origin, so for that caller the two coincide.
                        if (blkTbl.Has(blkName) == false)
                        {
                            using (var blkTblRec = new BlockTableRecord())
                            {
                                blkTblRec.Name = blkName;
                                blkTblRec.Origin = InsertPoint;

                                blkDefId = blkTbl.Add(blkTblRec);
                                try
                                {
                                    // Entities on layer 0 inside a block take on the layer of the
                                    // inserting reference. A failure to set the layer is only
                                    // logged.
                                    Part.Layer = "0";
                                }
                                catch (Exception ex)
                                {
                                    GlobalFunctions.LogAndPrint("Layer of part can't be set !" + Environment.NewLine + ex.Message + Environment.NewLine + ex.ToString());
                                }

                                dba.AddNewlyCreatedDBObject(blkTblRec, true);

                                blkTblRec.AppendEntity(Part);
                                XData.AddDralavikPartInfo(blkTblRec, dba, partInfo);

                                // Attribute definitions are built from the same part info that was
                                // written as extended data.
                                blkTblRec.AddAttributeDefinitions(dba, partInfo);
                            }
                        }
                        else
                        {
                            blkDefId = ObjectId.Null;
                            // Opens erased records too. The first live record with the name wins
                            // and stops the loop; without one, the last erased match is kept.
                            foreach (ObjectId btrId in blkTbl)
                            {
                                var btr = (SymbolTableRecord)dba.GetObject(btrId, OpenMode.ForRead, true, true);
                                if (btr.Name.Equals(blkName))
                                {
                                    if (btrId.IsErased)
                                    {
                                        blkDefId = btrId;
                                    }
                                    else if (!btrId.IsErased)
                                    {
                                        blkDefId = btr.ObjectId;
                                        break;
                                    }
                                }
                            }

                            // Only erased definitions carry the name, so a fresh definition is
                            // built. Unlike the new-name path it copies Part's extended data
                            // directly and adds no attribute definitions.
                            if (blkDefId.IsErased)
                            {
                                using (var blkTblRec = new BlockTableRecord())
                                {
                                    blkTblRec.Name = blkName;
                                    blkTblRec.Origin = Point3d.Origin;
                                    try
                                    {
                                        Part.Layer = "0";
                                    }
                                    catch (Exception ex)
                                    {
                                        GlobalFunctions.LogAndPrint("Layer of part can't be set !" + Environment.NewLine + ex.Message + Environment.NewLine + ex.ToString());
                                    }
                                    // The rebuilt definition takes the part's extended data so
                                    // IsBlockDralavikPart can recognize it later.
                                    blkTblRec.XData = Part.XData;
                                    blkTblRec.AppendEntity(Part);
                                    blkDefId = blkTbl.Add(blkTblRec);
                                }
                            }
                            else if (!IsBlockDralavikPart((BlockTableRecord)dba.GetObject(blkDefId, OpenMode.ForWrite)))
                            {
                                throw new ApplicationException(string.Format(ExceptionFactory.BlockWithTheSameNameAlreadyInTheDatabaseAn, blkName));
                            }
                        }

                        // The reference points at whichever definition was created or reused
                        // above.
                        retVal = new BlockReference(InsertPoint, blkDefId);
                        try
                        {
                            retVal.Layer = "0";
                        }
                        catch (Exception ex)
                        {
                            GlobalFunctions.LogAndPrint("Layer of block reference can't be set !" + Environment.NewLine + ex.Message + Environment.NewLine + ex.ToString());
                        }
                        GlobalFunctions.LogAndPrint("Function MakePartBlock (b) (2)");
                    }
                }
                catch (Exception ex)
                {
                    GlobalFunctions.LogAndPrint("Function MakePartBlock (b) (3)");
                    GlobalFunctions.ShowExceptionMessage(ex);
                    retVal = null;
                }
            }
            GlobalFunctions.LogAndPrint("Function MakePartBlock (b) (4)");
            return retVal;
        }
        /// <summary>
        /// Same create, revive or reuse logic as Internal_MakePartBlock, but for a list of entities
        /// and always producing a block reference. A null partInfo fails in CreateBlockName, is
        /// shown, and yields null.
        /// </summary>
        static Entity Internal_MakeEntitiesBlock(DatabaseAccess dba, List<Entity> entities, Point3d insertPoint, PartInfo partInfo)
        {
            GlobalFunctions.LogAndPrint("Function Internal_MakeEntitiesBlock (1)");

            Entity retVal;
            try
            {
                string blkName = CreateBlockName(partInfo);
                MakeBlockNameValid(ref blkName);
                using (BlockTable bt = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite) as BlockTable)
                {
                    ObjectId oid;
                    if (bt.Has(blkName) == false)
                    {
                        using (BlockTableRecord btr = new BlockTableRecord())
                        {
                            btr.Name = blkName;
                            btr.Origin = new Point3d(0, 0, 0);

                            bt.Add(btr);
                            dba.AddNewlyCreatedDBObject(btr, true);

                            // In a new definition the entities are appended, moved to layer 0, and
                            // disposed.
                            entities.ForEach(ent => btr.AppendEntity(ent));
                            XData.AddDralavikPartInfo(btr, dba, partInfo);

                            btr.AddAttributeDefinitions(dba, partInfo);

                            // Layer 0 makes the block contents follow the layer of the reference.
                            entities.ForEach(ent => ent.Layer = "0");
                            entities.ForEach(ent => ent.Dispose());
                            // In the reuse path the entities are neither appended nor disposed
                            // here.
                            oid = bt[blkName];
                        }
                    }
                    else
                    {
                        oid = ObjectId.Null;
                        foreach (ObjectId id in bt)
                        {
                            SymbolTableRecord btr = dba.GetObject(id, OpenMode.ForRead, true, true) as SymbolTableRecord;
                            if (btr.Name.Equals(blkName))
                            {
                                if (id.IsErased)
                                {
                                    oid = id;
                                }
                                else if (id.IsErased == false)
                                {
                                    oid = btr.ObjectId;
                                    break;
                                }
                            }
                        }

                        // Erased-only match: a new definition is built at the origin with the
                        // entities and part info, but without attribute definitions.
                        if (oid.IsErased)
                        {
                            using (BlockTableRecord btr = new BlockTableRecord())
                            {
                                btr.Name = blkName;
                                btr.Origin = Point3d.Origin;

                                try
                                {
                                    entities.ForEach(ent => ent.Layer = "0");          
                                }
                                catch (Exception ex)
                                {
                                    GlobalFunctions.LogAndPrint("Layer of part can't be set !" + Environment.NewLine + ex.Message + Environment.NewLine + ex.ToString());
                                }
                                entities.ForEach(ent => btr.AppendEntity(ent));

                                bt.Add(btr);
                                dba.AddNewlyCreatedDBObject(btr, true);
                                oid = bt[blkName];

                                XData.AddDralavikPartInfo(btr, dba, partInfo);
                            }
                        }
                        else if (!IsBlockDralavikPart(dba.GetObject(oid, OpenMode.ForWrite) as BlockTableRecord))
                        {
                            throw new ApplicationException(string.Format(ExceptionFactory.BlockWithTheSameNameAlreadyInTheDatabaseAn, blkName));
                        }
                    }

                    retVal = new BlockReference(insertPoint, oid);

                    try
                    {
                        retVal.Layer = "0";
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.LogAndPrint("Layer of block reference can't be set !" + Environment.NewLine + ex.Message + Environment.NewLine + ex.ToString());
                    }

                    GlobalFunctions.LogAndPrint("Function MakePartBlock (b) (2)");
                }
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint("Function MakePartBlock (b) (3)");
                GlobalFunctions.ShowExceptionMessage(ex);
                retVal = null;
            }
            GlobalFunctions.LogAndPrint("Function MakePartBlock (b) (4)");
            return retVal;
        }
        /// <summary>
        /// Builds the block for one construction part at the origin, then rotates and moves it to
        /// the part's anchor. Positions stay in catalog units; AddEntitiesAsSupport scales the
        /// result afterwards.
        /// </summary>
        public static Entity MakePartBlock(DatabaseAccess dba, Tuple<Entity, ConstructionPart> PartDef)
        {
            GlobalFunctions.LogAndPrint("Function MakePartBlock (a) (1)");

            // The construction part's linked object must be an IPart to carry part data. If the
            // cast fails, the PartInfo constructor receives null.
            var partInfo = new PartInfo((PartDef.Item2.LinkedObject) as Support.Interface.IPart);
            // With PartAsBlock off, the raw entity comes back and is transformed directly.
            Entity retVal = Internal_MakePartBlock(dba, PartDef.Item1, Point3d.Origin, partInfo);

            if (retVal != null)
            {
                var anchor = PartDef.Item2.Anchor;
                var orientation = anchor.Orientation;
                var position = anchor.Position;
                // Rotation comes before translation, so the orientation applies about the origin
                // where the block reference was placed.
                Transform.TransformBy(retVal, orientation);
                Transform.Move(retVal, position);
            }
            GlobalFunctions.LogAndPrint("Function MakePartBlock (a) (2)");
            return retVal;
        }

        /// <summary>
        /// Returns the first live block table record with exactly this name, opened for read in
        /// dba's transaction. Erased records of that name are only logged. It returns null when
        /// there is no live match or on error.
        /// </summary>
        public static DBObject GetBlock(DatabaseAccess dba, string BlockName)
        {
            try
            {
                using (var blkTbl = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite))
                {
                    if (blkTbl.Has(BlockName))
                    {
                        foreach (ObjectId btrId in blkTbl)
                        {
                            var blkTblRec = (BlockTableRecord)dba.GetObject(btrId, OpenMode.ForRead, true, true);
                            if (blkTblRec.Name == BlockName)
                            {
                                if (btrId.IsErased)
                                {
                                    GlobalFunctions.LogAndPrint(">>>>>>>>>>>>> Gelöschten Block " + BlockName + " gefunden ! <<<<<<<<<<<<<");
                                }
                                else
                                {
                                    GlobalFunctions.LogAndPrint(">>>>>>>>>>>>> Nicht gelöschten Block " + BlockName + " gefunden ! <<<<<<<<<<<<<<<<<<");
                                    return blkTblRec;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception aborts dba's transaction, so BlockExists and CreateUniqueBlockName
                // can end the caller's transaction too.
                dba.Abort();
                GlobalFunctions.ShowExceptionMessage(ex);
            }
            return null;
        }
        /// <summary>
        /// True only for a live definition, because GetBlock skips erased records.
        /// </summary>
        public static bool BlockExists(DatabaseAccess dba, string BlockName)
        {
            bool retVal = GetBlock(dba, BlockName) != null;
            return retVal;
        }
        /// <summary>
        /// Erases every live definition with the given name and its block reference. It also erases
        /// each model-space support object whose SymbolId is one of the matching definitions,
        /// erased or live, and then checks whether the collected ids can be purged. On error it
        /// aborts, shows the message and rethrows.
        /// </summary>
        public static void DeleteBlock(DatabaseAccess dba, string BlockName)
        {
            try
            {
                using (var blkTbl = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForRead))
                {
                    if (blkTbl.Has(BlockName))
                    {
                        var ObjIDColl = new ObjectIdCollection();

                        using (var btrEnum = blkTbl.GetEnumerator())
                        {
                            while (btrEnum.MoveNext())
                            {
                                ObjectId BlockDefId = btrEnum.Current;
                                using (var btr = (BlockTableRecord)dba.GetObject(BlockDefId, OpenMode.ForRead))
                                {
                                    if (btr.Name.Equals(BlockName))
                                    {
                                        // Every record with the name, erased or not, is collected
                                        // for the purge check below.
                                        ObjIDColl.Add(BlockDefId);
                                        if (btr.IsErased == false)
                                        {
                                            using (var brIdColl = btr.GetBlockReferenceIds(true, true))
                                            {
                                                // At most one reference is allowed: two insertions
                                                // of the same support block throw and leave it to
                                                // the user.
                                                if(brIdColl.Count > 1)
                                                {
                                                    throw new Exception(string.Format(Properties.Resources.MoreThanOneBlockReferenceForSupportBlockX0, BlockName) + 
                                                        Environment.NewLine + Properties.Resources.PleaseCheckManually);
                                                }
                                                foreach (ObjectId id in brIdColl)
                                                {
                                                    using (var brEnt = (Entity)dba.GetObject(id, OpenMode.ForWrite))
                                                    {
                                                        brEnt.Erase(true);
                                                    }
                                                }
                                                // The definition was opened for read, so it is
                                                // upgraded only for the erase and then downgraded.
                                                btr.UpgradeOpen();
                                                btr.Erase(true);
                                                btr.DowngradeOpen();
                                            }
                                        }

                                        Autodesk.AutoCAD.Runtime.RXClass cls = Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(DRALAVIK_Support));
                                        var btrModelSpace = (BlockTableRecord)dba.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(dba.Database), OpenMode.ForRead);
                                        // Filters by object class before opening, so only objects
                                        // derived from DRALAVIK_Support's runtime class are
                                        // opened.
                                        var ids = from   id in btrModelSpace.Cast<ObjectId>() where id.ObjectClass.IsDerivedFrom(cls) select id;
                                        var suppL3D = from   id in ids select dba.GetObject(id, OpenMode.ForRead) as Autodesk.ProcessPower.PnP3dObjects.Support into sup
                                         where sup != null && sup.SymbolId == BlockDefId select sup;// where entity has blrec
                                        foreach (Autodesk.ProcessPower.PnP3dObjects.Support sup in suppL3D)
                                        {
                                            sup.UpgradeOpen();
                                            sup.Erase(true);
                                            sup.DowngradeOpen();
                                        }
                                    }
                                }
                            }
                        }
                        int nBefore = ObjIDColl.Count;
                        // Purge removes from the collection any ids that cannot be purged, so a
                        // smaller count afterwards means some definitions with this name are still
                        // referenced.
                        HostApplicationServices.WorkingDatabase.Purge(ObjIDColl);
                        int nAfter = ObjIDColl.Count;

                        if (nBefore != nAfter)
                            CadApplication.ShowAlertDialog(String.Format(Properties.Resources.SomeBlocksWithNameX0WillNotBeDeleted, BlockName));
                    }
                }
            }
            catch (System.Exception ex)
            {
                dba.Abort();
                GlobalFunctions.ShowExceptionMessage(ex);
                throw;
            }
        }

        /// <summary>
        /// Kept as a separate entry point; it only forwards to IsBlockDralavikSupport.
        /// </summary>
        public static bool IsDralavikSupport(DatabaseAccess dba, string SupportName)
        {
            return IsBlockDralavikSupport(dba, SupportName);
        }

        /// <summary>
        /// Looks for a live block of this name whose "DRALAVIK_SUPPORT" extension data holds the
        /// support marker. That is the name AddEntitiesAsSupport passes to XData.AddSupportData. An
        /// erased or unmarked block, a missing name, or an exception all give false.
        /// </summary>
        public static bool IsBlockDralavikSupport(DatabaseAccess dba, string BlockName)
        {
            GlobalFunctions.LogAndPrint("Checking if block is a DRALAVIK support");
            try
            {
                using (var blkTbl = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite))
                {
                    if (blkTbl.Has(BlockName))
                    {
                        using (var btr = (BlockTableRecord)dba.GetObject(blkTbl[BlockName], OpenMode.ForRead, true, true))
                        {
                            if (!btr.IsErased)
                            {
                                ResultBuffer RB = XData.GetExtensionData(btr, dba, "DRALAVIK_SUPPORT");
                                if (RB != null)
                                {
                                    var enu = RB.GetEnumerator();
                                    while (enu.MoveNext())
                                    {
                                        TypedValue TV = enu.Current;
                                        var typeCode = TV.TypeCode;
                                        var val = TV.Value;
                                        GlobalFunctions.LogAndPrint(String.Format("Typed value [{0}, {1}]", typeCode, val));
                                        // Group code 1001 holds a registered application name; the
                                        // support marker is that name equal to "DRALAVIK_SUPPORT".
                                        if (typeCode == 1001)
                                        {
                                            if (val.ToString().Equals("DRALAVIK_SUPPORT"))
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
            catch (System.Exception ex)
            {
                GlobalFunctions.ShowExceptionMessage(ex);
            }
            return false;
        }

        /// <summary>
        /// A part block is recognized by an "DRALAVIK_PART" record in its extension dictionary, or,
        /// when it has no dictionary, by extended data under that application name. Erased blocks
        /// never qualify.
        /// </summary>
        public static bool IsBlockDralavikPart(BlockTableRecord myBlock)
        {
            if (!myBlock.IsErased)
            {
                // Once an extension dictionary exists, the decision rests on it alone, with no
                // fallback to the block's extended data.
                var id = myBlock.ExtensionDictionary;
                if (id.IsNull == false)
                {
                    using (var extDict = (DBDictionary)id.GetObject(OpenMode.ForRead))
                    {
                        if (!extDict.Contains("DRALAVIK_PART"))
                        {
                            return false;
                        }
                        var recordId = extDict.GetAt("DRALAVIK_PART");
                        // The record must contain a 1001 entry equal to "DRALAVIK_PART"; a record
                        // with other contents gives false.
                        using (var record = recordId.GetObject(OpenMode.ForRead) as Xrecord)
                        {
                            var RB = record.Data;
                            if (RB != null)
                            {
                                var enu = RB.GetEnumerator();
                                while (enu.MoveNext())
                                {
                                    TypedValue TV = enu.Current;
                                    var typeCode = TV.TypeCode;
                                    var val = TV.Value;
                                    GlobalFunctions.LogAndPrint(String.Format("Typed value [{0}, {1}]", typeCode, val));
                                    if (typeCode == 1001)
                                    {
                                        if (val.ToString().Equals("DRALAVIK_PART"))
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
                    var RB = myBlock.XData;
                    if (RB != null)
                    {
                        var enu = RB.GetEnumerator();
                        while (enu.MoveNext())
                        {
                            TypedValue TV = enu.Current;
                            var typeCode = TV.TypeCode;
                            var val = TV.Value;
                            GlobalFunctions.LogAndPrint(String.Format("Typed value [{0}, {1}] ", typeCode, val));
                            if (typeCode == 1001)
                            {
                                if (val.ToString().Equals("DRALAVIK_PART"))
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

        /// <summary>
        /// Fallback stem for CreateUniqueBlockName when it gets an empty name.
        /// </summary>
        static string DefBlockNameStart() => "Licad4Plant3D_";
        /// <summary>
        /// Builds "DRALAVIK_&lt;part no&gt;" followed by each nonzero dimension with its letter,
        /// then "_EXT", the 2D name and the index. For part 123 with E 20 and L 300 the name is
        /// "DRALAVIK_123_E20_L300". Zero or missing dimensions are left out, so a 0 and an absent
        /// value give the same name.
        /// </summary>
        static string CreateBlockName(PartInfo partInfo)
        {
            // A null PartNo makes the name start as just "DRALAVIK_".
            string PartNo = partInfo.PartNo?.Trim();
            double B = partInfo.B.GetValueOrDefault();
            double E = partInfo.E.GetValueOrDefault();
            double L = partInfo.L.GetValueOrDefault();
            double S = partInfo.S.GetValueOrDefault();
            double W = partInfo.Width.GetValueOrDefault();
            double Z = partInfo.Z.GetValueOrDefault();
            short i = partInfo.Index.GetValueOrDefault();
            double BP = partInfo.BlockPos.GetValueOrDefault();
            bool u = partInfo.UseExtension.GetValueOrDefault();
            string s2d = partInfo.TwoD?.Trim();

            string BlockName = "DRALAVIK_" + PartNo;
            if (E != 0.0)
                BlockName = BlockName + "_E" + Convert.ToString(E);

            if (L != 0.0)
                BlockName = BlockName + "_L" + Convert.ToString(L);

            if (B != 0.0)
                BlockName = BlockName + "_B" + Convert.ToString(B);

            if (S != 0.0)
                BlockName = BlockName + "_S" + Convert.ToString(S);

            if (W != 0.0)
                BlockName = BlockName + "_W" + Convert.ToString(W);

            if (Z != 0.0)
                BlockName = BlockName + "_Z" + Convert.ToString(Z);

            if (BP != 0.0)
                BlockName = BlockName + "_BP" + Convert.ToString(BP);

            if ((u))
                BlockName = BlockName + "_EXT";

            if (!string.IsNullOrEmpty(s2d))
                BlockName = BlockName + "_" + s2d;
            if (i != 0)
                BlockName = BlockName + "_I" + Convert.ToString(i);

            return BlockName;
        }
        /// <summary>
        /// Shortens names longer than 32 characters, truncates to 32, rejects names that end up
        /// empty, and replaces any character other than ASCII letters, digits and underscores with
        /// '_'. It works on the string in place through the ref parameter.
        /// </summary>
        public static void MakeBlockNameValid(ref string BlockName)
        {
            BlockName = BlockName.Trim();

            if (32 < BlockName.Length)
            {
                // Example: "DRALAVIK_123_E20_L300_B40_S5_W100" is 33 characters. Its pieces total
                // 27 characters, so only the first separator is kept, giving
                // "DRALAVIK_123E20L300B40S5W100" (28 characters).
                string[] BlockNameParts = BlockName.Split(new char[] { '_' });
                int lengthOfNameParts = BlockNameParts.Sum(s => s.Length);
                if (lengthOfNameParts < 32)
                {
                    var sb = new StringBuilder();
                    sb.Append($"{BlockNameParts.Take(1).First()}");
                    sb.Append("_");
                    sb.Append(string.Concat(BlockNameParts.Skip(1).ToArray()));

                    BlockName = sb.ToString();
                }
                else
                {
                    // When the pieces together still reach 32 characters, all underscores are
                    // dropped and the cut below removes the rest.
                    BlockName = string.Concat(BlockNameParts);
                }
            }

            BlockName = BlockName.Substring(0, Math.Min(32, BlockName.Length)).Trim();

            // The empty check runs after trimming and before the character replacement. A name
            // made only of spaces throws here.
            if (string.IsNullOrEmpty(BlockName))
                throw new Exception(ExceptionFactory.EmptyBlockNameFound);

            // Replacement is one-for-one, so the 32-character limit still holds afterwards.
            BlockName = Regex.Replace(BlockName, @"[^a-zA-Z0-9_]", "_");
        }

        /// <summary>
        /// Shared by all calls, so successive unique names draw from one random sequence.
        /// </summary>
        static readonly Random random = new Random();
        /// <summary>
        /// Returns the validated name if no live block has it. Otherwise, or for an empty input, it
        /// appends zero-padded random digits to a stem of at most 26 characters until the name is
        /// free. The suffixed result does not go through MakeBlockNameValid again.
        /// </summary>
        public static string CreateUniqueBlockName(DatabaseAccess dba, string BlockName)
        {
            string RawBlockNameStart;
            string retVal = "";
            if (string.IsNullOrEmpty(BlockName))
                RawBlockNameStart = DefBlockNameStart();
            else
            {
                retVal = BlockName;
                MakeBlockNameValid(ref retVal);
                if (!BlockExists(dba, retVal))
                {
                    return retVal;
                }
                RawBlockNameStart = retVal;
            }

            // A separator goes in before the digits when the stem already ends in a digit, so
            // "DRALAVIK_123" becomes "DRALAVIK_123_" and not a longer number.
            if (Char.IsDigit(RawBlockNameStart[RawBlockNameStart.Length - 1]))
            {
                RawBlockNameStart += @"_";
            }
            RawBlockNameStart = RawBlockNameStart.Trim().Substring(0, Math.Min(26, RawBlockNameStart.Length)).Trim();
            // Example: the 13-character stem "DRALAVIK_123_" gives min(32-13, 10) = 10 digits.
            // Random.Next(Int32.MaxValue) never has more than ten digits, so "D10" only pads with
            // leading zeros.
            int numDigits = 32 - RawBlockNameStart.Length;
            numDigits = Math.Min(numDigits, 10);
            do
            {
                int rnd = random.Next(Int32.MaxValue);
                string rndStr = rnd.ToString(string.Format("D{0}", numDigits));
                retVal = RawBlockNameStart + rndStr;
            }
            while (BlockExists(dba, retVal));

            return retVal;
        }

        /// <summary>
        /// Prefers the trimmed hanger mark number, then "LiNo_" plus the trimmed drawing number,
        /// then the default stem. The result is passed through MakeBlockNameValid.
        /// </summary>
        static string GetBlockName(Support.Interface.ISupport support)
        {
            var retVal = support.HangerMarkNo.Trim();
            if (string.IsNullOrEmpty(retVal)) retVal = "LiNo_" + support.LicadDrwNo.Trim();
            if (string.IsNullOrEmpty(retVal)) retVal = DefBlockNameStart();
            MakeBlockNameValid(ref retVal);
            return retVal;
        }
        static string NameOfCombination()
        {
            // Resource text inserted into the support-name messages below.
            return ExceptionFactory.Block; 
        }
        /// <summary>
        /// Returns true when the support's block is absent or has been deleted, and false if it
        /// belongs to something else, the user declines overwriting or the delete fails.
        /// </summary>
        internal static bool DeleteDralavikBlock(DatabaseAccess dba, Support.Interface.ISupport support)
        {
            string TheBlockName = GetBlockName(support);
            if (string.IsNullOrEmpty(TheBlockName)) return true;
            if (BlockExists(dba, TheBlockName))
            {
                // A live block whose name matches but lacks the support marker is never deleted;
                // the user is told and false is returned.
                if (!IsDralavikSupport(dba, TheBlockName))
                {
                    System.Windows.MessageBox.Show(
                                                    String.Format(ExceptionFactory.Support_BlockName_not_imported, TheBlockName, NameOfCombination(), TheBlockName),
                                                    MethodBase.GetCurrentMethod().Name,
                                                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Stop
                                                  );
                    return false;
                }
                else
                {
                    System.Windows.MessageBoxResult dialogresult = System.Windows.MessageBoxResult.Yes;
                    // With SkipOverrideDialog set, the answer is taken as Yes and the block is
                    // deleted without asking.
                    if (!Settings.Instance.Settings3D.SkipOverrideDialog)
                        dialogresult = System.Windows.MessageBox.Show(
                                                                        String.Format(ExceptionFactory.ATTENTION_Support_0_defined_1_already_exists_Override, TheBlockName, NameOfCombination(), TheBlockName),
                                                                        MethodBase.GetCurrentMethod().Name,
                                                                        System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question
                                                                     );
                    if (dialogresult == System.Windows.MessageBoxResult.Yes)
                    {
                        try
                        {
                            DeleteBlock(dba, TheBlockName);
                        }
                        catch (System.Exception)
                        {
                            // DeleteBlock has already aborted the transaction and shown the error
                            // before rethrowing, so false here follows a rolled-back transaction.
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Turns the support's data, tagged with the executing assembly's name, into key/value
        /// pairs and adds one attribute definition per pair.
        /// </summary>
        static void AddAttributeDefinitions(this BlockTableRecord btr, DatabaseAccess dba, Support.Interface.ISupport Support)
        {
            var Dict = XData.ToDictionary(XData.SupportDataAsResultBuffer(dba, Support, Assembly.GetExecutingAssembly().GetName().Name));
            AddAttributeDefinitions(btr, Dict);
        }
        /// <summary>
        /// Same as the support overload, but the pairs come from the part info.
        /// </summary>
        static void AddAttributeDefinitions(this BlockTableRecord btr, DatabaseAccess dba, PartInfo partInfo)
        {
            var Dict = XData.ToDictionary(XData.FromPartInfo(dba, partInfo));
            AddAttributeDefinitions(btr, Dict);
        }
        /// <summary>
        /// Stacks one invisible, constant, position-locked attribute definition per entry, 3 units
        /// apart upward from the block origin: entry 0 at Y, entry 1 at Y+3, entry 2 at Y+6. Tags
        /// are the keys and values are Value.ToString(). A null value would throw there.
        /// </summary>
        static void AddAttributeDefinitions(this BlockTableRecord btr, Dictionary<string, object> xData)
        {
            double i = 0.0;
            double o = 3.0;
            foreach (var XD in xData)
            {
                var key = XD.Key;
                var val = XD.Value.ToString();
                // Every occurrence of "dim" is removed once the key ends with it, so "Ldim"
                // becomes tag "L" and "dimXdim" becomes "X".
                if (key.EndsWith("dim")) key = key.Replace("dim", string.Empty);
                using (AttributeDefinition attdef = new AttributeDefinition(new Point3d(btr.Origin.X, btr.Origin.Y + i * o, btr.Origin.Z),
                                                                            val, key, string.Empty, ObjectId.Null))
                {
                    attdef.Invisible = true;
                    // Constant attributes keep their value in the definition, so every reference
                    // shows the same value and is not prompted for it.
                    attdef.Constant = true;
                    attdef.Verifiable = false;
                    attdef.Preset = false;
                    attdef.LockPositionInBlock = true;
                    btr.AppendEntity(attdef);
                }
                i += 1.0;
            }
        }
    }
}
