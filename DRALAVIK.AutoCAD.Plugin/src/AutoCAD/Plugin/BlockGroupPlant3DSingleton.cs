/*
 * Places a support entity in a Plant 3D drawing from a generated block definition, gives it route
 * and structure ports, writes its piping data-link properties and can tie it to a pipe picked
 * beforehand. AddEntitiesAsSupportExtra builds and appends the entity. When
 * GlobalObjects.SelectedPipeOid is set, it then calls ConnectSupportToPipe. That method finds the
 * route port by its name prefix, adds a mirrored port to the pipe, connects the two and relates
 * the support to the pipe's line groups. DeleteBlockExtra erases model-space supports that use a
 * given block definition. The two port-name prefixes are shared by port creation and port lookup,
 * and are also exposed to gallery code.
 */
using System;
using System.Collections.Specialized;
using System.Linq;

using Autodesk.AutoCAD.Runtime; // RegistryAccess

using Autodesk.AutoCAD.ApplicationServices.Core; // for finding "Piping" part of project - Application.DocumentManager.MdiActiveDocument 

using Autodesk.AutoCAD.Colors;

using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.AutoCAD.EditorInput;

using Autodesk.AutoCAD.Geometry;

using Autodesk.AutoCAD.Runtime;

using Autodesk.ProcessPower.P3dProjectParts; // to Access P&ID symbols
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.DataObjects;

using Autodesk.ProcessPower.PlantInstance; // for Project Manager
using Autodesk.ProcessPower.ProjectManager;

using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnP3dDataLinks;

using DRALAVIK.AutoCAD.Plugin.Utilities;

using DRALAVIK.AutoCAD.Plugin.SupportClasses;

using DRALAVIK.Painter;

using DRALAVIK.Support.Interface;

using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model.Catalogs;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Colors;

namespace DRALAVIK.AutoCAD.Plugin
{
    /// <summary>
    /// Plant 3D variant of BlockGroupSingleton: its overrides create, connect and delete
    /// DRALAVIK_Support entities instead of plain block references.
    /// </summary>
    class BlockGroupPlant3DSingleton : BlockGroupSingleton
    {
        /// <summary>
        /// ConnectSupportToPipe picks the port to connect by a case-insensitive StartsWith on this
        /// prefix, so changing it means ports created with the old prefix are no longer found.
        /// </summary>
        private const string csSupportRoutePortNameStart = "Route_";
        /// <summary>
        /// Structure ports are named with this prefix plus the block name, and a _n suffix when a
        /// support has several building connection points.
        /// </summary>
        private const string csSupportStructPortNameStart = "Struct_";

        /// <summary>
        /// Prefix for the names of generated block definitions in this Plant 3D variant.
        /// </summary>
        internal override string DefBlockNameStart()
        {
            return "Licad4Plant3D_";
        }

        /// <summary>
        /// To be used by the AddToGallery function to distinguish the Ports pointing inside the constructionXml to the outside world
        /// </summary>
        /// <returns></returns>
        internal static string RoutePortPrefix()
        {
            return csSupportRoutePortNameStart;
        }

        /// <summary>
        /// To be used by the AddToGallery function to distinguish the Ports pointing inside the
        /// constructionXml to the wall
        /// </summary>
        /// <returns></returns>
        internal static string StructPortPrefix()
        {
            return csSupportStructPortNameStart;
        }

        /// <summary>
        /// Returns the geometric extents of the support entity, taken before any port is added and
        /// before the entity is appended. Every step below runs while the RegAppTable is held open
        /// for write.
        /// </summary>
        protected override Extents3d AddEntitiesAsSupportExtra(DatabaseAccess dba,
                                        ConstructionGroup construction,
                                        Anchor anchor,
                                        string blockName,
                                        ISupport support,
                                        string SupportGeneratedBy,
                                        ObjectId blockObjId)
        {
            string insertblockName = blockName;

            using (RegAppTable rat = dba.GetObject(dba.Database.RegAppTableId, OpenMode.ForWrite) as RegAppTable)
            {
                // Registers the "AcPp3d" application name only when it is absent, so repeated
                // placements add no duplicate record.
                if (!rat.Has("AcPp3d"))
                {
                    using (RegAppTableRecord acad = new RegAppTableRecord())
                    {
                        acad.Name = "AcPp3d";
                        rat.Add(acad);
                        dba.AddNewlyCreatedDBObject(acad, true);
                    }
                }

                // The default route direction is the anchor's X axis, normalized; it is used both
                // to classify the orientation and as the route port direction.
                Vector3d vr = Transform.ToVector3d(anchor.Orientation.X).GetNormal();

                // A pipe picked beforehand overrides the anchor direction with its normalized
                // start-to-end vector. For example, a pipe from (0,0,0) to (0,0,5) gives (0,0,1).
                if (GlobalObjects.SelectedPipeOid != ObjectId.Null)
                {
                    // the support follows the direction of the selected pipe
                    using (Pipe pipe = (Pipe)dba.GetObject(GlobalObjects.SelectedPipeOid, OpenMode.ForRead))
                    {
                        vr = (pipe.EndPoint - pipe.StartPoint).GetNormal();
                    }
                }

                // Only the Horizontal result changes the anchor below; other orientations keep the
                // anchor orientation as given.
                Calculations.Orientation orientation = Calculations.GetVectorOrientation(vr);

                // horizontal connections: the X axis is adjusted to be horizontal (z=0) so that the support part is always vertical
                if (orientation == Calculations.Orientation.Horizontal)
                {
                    // Dropping Z flattens the direction, e.g. (0.99,0,0.1) becomes (0.99,0,0). The
                    // new orientation takes world Z as its Z axis and keeps the anchor position.
                    // vr itself is not flattened, so the route port still points along the
                    // unflattened direction.
                    Vector3d v = new Vector3d(vr.X, vr.Y, 0.0);
                    Orientation o = Orientation.FromZAndAdjustedX(Transform.ToVector3D(Vector3d.ZAxis),
                                                                Transform.ToVector3D(v));

                    anchor = new Anchor(anchor.Position, o);
                }


                // The support's symbol is the block definition. Rotation is applied before
                // translation so that the rotation does not shift the insertion position.
                SupportClasses.DRALAVIK_Support supportPart = new SupportClasses.DRALAVIK_Support();
                supportPart.SymbolId = blockObjId;
                Transform.TransformBy(supportPart, anchor.Orientation);
                Transform.Move(supportPart, anchor.Position);

                // These extents are what the method returns; ports added later do not change this
                // value.
                Extents3d eViewExtends = supportPart.GeometricExtents;

                // adding Ports
                Port portRoute = new Port();
                // Route port named prefix plus block name, at the anchor position and along vr;
                // ConnectSupportToPipe relies on this name to find the port.
                portRoute.Name = csSupportRoutePortNameStart + insertblockName;
                portRoute.IsDynamic = false;
                portRoute.IsSymbolic = false;
                portRoute.Position = Transform.ToPoint3d(anchor.Position);
                portRoute.Direction = vr;
                supportPart.AddPort(portRoute);

                if (Settings.Instance.Settings3D.InsertPortsForBuildingConnectionPoints)
                {
                    // fScale multiplies the construction anchor and connection-point coordinates
                    // before they become port positions.
                    double fScale = UnitConverter.MM2AcadUnits(dba.Database);

                    int BuildingConnectionPointsCount = support.BuildingConnectionPoints.Count;
                    // With no building connection points, one structure port is placed at the
                    // construction anchor raised by support.Height and scaled. anchor.Position -
                    // vPos reduces to exactly acStructPort.Position.
                    if (0 >= BuildingConnectionPointsCount) // no positions => ports at base position
                    {
                        Anchor acStructPort = new Anchor(Transform.Scale(construction.Anchor.Position + new Vector3D(0.0, 0.0, support.Height), fScale),
                                                         construction.Anchor.Orientation);

                        Vector3D vPos = anchor.Position - acStructPort.Position;
                        Port portStruct = new Port();
                        portStruct.Name = csSupportStructPortNameStart + insertblockName;
                        portStruct.IsDynamic = false;
                        portStruct.IsSymbolic = false;
                        portStruct.Position = Transform.ToPoint3d(anchor.Position - vPos);
                        portStruct.Direction = Vector3d.ZAxis;

                        supportPart.AddPort(portStruct);
                    }
                    else
                    {
                        // The suffix is added only when there is more than one point. For block
                        // "B" with three points the names are Struct_B_1, Struct_B_2 and
                        // Struct_B_3; with one point the name is just Struct_B.
                        int index = 0;

                        foreach (IConnectionPoint icp in support.BuildingConnectionPoints)
                        {
                            index++;
                            string strPortName = csSupportStructPortNameStart + insertblockName;
                            if (1 < BuildingConnectionPointsCount)
                            {
                                strPortName += $"_{index}";
                            }

                            Port portStruct = new Port();
                            portStruct.Name = strPortName;
                            portStruct.IsDynamic = false;
                            portStruct.IsSymbolic = false;
                            portStruct.Position = Transform.ToPoint3d(Transform.Scale(icp, fScale));
                            portStruct.Direction = Vector3d.ZAxis;
                            supportPart.AddPort(portStruct);
                        }
                    }
                }

                // The entity is appended before the project checks below. When a check fails, the
                // exception is thrown after the append and the pipe connection at the end is
                // skipped.
                ObjectId supportId = dba.AppendEntityToModelSpace(supportPart);
                dba.AddNewlyCreatedDBObject(supportPart, true);

                // Add DataLink record for new support entity
                PlantProject plantProject = PlantApplication.CurrentProject;
                // Data-link properties need a current project, a piping DataLinksManager and a
                // drawing that belongs to that project; each missing prerequisite throws its own
                // resource message.
                if (plantProject != null)
                {
                    DataLinksManager dlManager = plantProject.ProjectParts["Piping"].DataLinksManager;

                    if (dlManager != null)
                    {
                        DwgProject eProject = PnPProjectUtils.DoesCurrentDwgBelongtoCurrentProject(
                                                                                    out string sProjectPath,
                                                                                    out string sDwgFilename);

                        if (eProject == DwgProject.CurrentProject)
                        {
                            // parameters for DataLink creation
                            StringCollection collectionPropNames = new StringCollection();
                            StringCollection collectionPropValues = new StringCollection();
                            collectionPropNames.Add("ShortDescription");
                            collectionPropValues.Add("DRALAVIK Support");
                            collectionPropNames.Add("PartFamilyLongDesc");
                            collectionPropValues.Add("DRALAVIK Support Chain: " + support.HangerMarkNo);
                            collectionPropNames.Add("PartSizeLongDesc");
                            double pipeDiameter = support.Pipe.Diameter;

                            // SupportType
                            string supportType = "SUPP";
                            // The SKEY starts as SUPP. A part number starting with "49" turns SUPP
                            // into CLMP. A first digit of 1 or 2 sets SPRG, and a later "49"
                            // cannot undo SPRG because CLMP replaces only SUPP. Parts 4901 and
                            // 1203 give SPRG, 4901 alone gives CLMP, and 3001 alone stays SUPP.
                            // Each PartNo must have at least two characters, or Substring throws.
                            foreach (var part in support.PartList)
                            {
                                string sGroupNr = part.PartNo.Substring(0, 2);

                                string sFirstDigit = sGroupNr.Substring(0, 1);
                                if ("49" == sGroupNr)
                                {
                                    if ("SUPP" == supportType)
                                        supportType = "CLMP";
                                }

                                if ("1" == sFirstDigit || "2" == sFirstDigit)
                                    supportType = "SPRG";
                            }

                            // The value for PartSizeLongDesc joins all part numbers with
                            // semicolons, e.g. "4901;1203".
                            var sPartListRoot = string.Join(";", support.PartList.Select(e => e.PartNo).ToArray());

                            collectionPropValues.Add(sPartListRoot);

                            collectionPropNames.Add("PartSubType");
                            collectionPropValues.Add("CUSTOM");
                            collectionPropNames.Add("PortName");
                            collectionPropValues.Add("S1");
                            collectionPropNames.Add("NominalDiameter");
                            collectionPropValues.Add(pipeDiameter.ToString());
                            collectionPropNames.Add("NominalUnit");
                            collectionPropValues.Add("mm");
                            collectionPropNames.Add("LengthUnit");
                            collectionPropValues.Add("mm");
                            collectionPropNames.Add("EndType");
                            collectionPropValues.Add("Undefined_ET");
                            collectionPropNames.Add("MatchingPipeOD");
                            collectionPropValues.Add(pipeDiameter.ToString());
                            collectionPropNames.Add("PartFamilyId");
                            // Each placement gets fresh GUIDs, so no two supports placed here
                            // share a family or size record id.
                            collectionPropValues.Add(Guid.NewGuid().ToString());
                            collectionPropNames.Add("SizeRecordId");
                            collectionPropValues.Add(Guid.NewGuid().ToString());
                            collectionPropNames.Add("ContentGeometryTemplate");
                            collectionPropValues.Add("CUSTOM");

                            collectionPropNames.Add("ContentIsoSymbolDefinition");
                            // For example, a spring support gives "TYPE=SUPPORT,SKEY=SPRG".
                            string sContentIsoSymbolDefinition = "TYPE=SUPPORT,SKEY=" + supportType;

                            collectionPropValues.Add(sContentIsoSymbolDefinition);

                            // Creates the data-link row for the new entity from the "Support"
                            // template with the property pairs above.
                            int iPipingCompRowId = dlManager.CreateLinkSetProperties(
                                    supportId,  // entityId
                                    "Support",  // templateName
                                    collectionPropNames,
                                    collectionPropValues);
                        }
                        else
                        {
                            throw new System.Exception(Properties.Resources.TheCurrentDwgFilesIsnTPartOfTheCurrentPlan);
                        }
                    }
                    else
                    {
                        throw new System.Exception(Properties.Resources.CanTAccessDataLinkManagerForPipingDataNotS);
                    }
                }
                else
                {
                    throw new System.Exception(Properties.Resources.CanTAccessPlantManagerPlantProjectDataNotS);
                }

                // ConnectSupportToPipe looks up the support's data-link row, which the block above
                // creates, so this call has to come after it.
                if (GlobalObjects.SelectedPipeOid != ObjectId.Null)
                {
                    // link the newly created support to the selected pipe
                    ConnectSupportToPipe(dba, supportId, GlobalObjects.SelectedPipeOid);
                }

                return eViewExtends;
            }
        }

        /// <summary>
        /// Accepts the port as object. It throws ArgumentException when the argument is not a Port,
        /// and a general exception when Support.AddPort reports failure. The support is opened for
        /// write for the duration of the call.
        /// </summary>
        public override void AddPortToSupport(
            DatabaseAccess dba,
            ObjectId supportOId,
            object oPort)
        {
            Port port = oPort as Port;
            if (port != null)
            {
                using (Autodesk.ProcessPower.PnP3dObjects.Support support =
                    (Autodesk.ProcessPower.PnP3dObjects.Support)dba.GetObject(
                        supportOId,
                        OpenMode.ForWrite))
                {
                    // Add the new port if it is valid
                    if (!support.AddPort(port))
                    {
                        throw new System.Exception(
                            "cannot add a port to the support entity");
                    }
                }
            }
            else
            {
                throw new ArgumentException("argument is not of type Port", nameof(oPort));
            }
        }

        /// <summary>
        /// Every exception is caught at the end and shown through
        /// GlobalFunctions.ShowExceptionMessage, so callers never see a failure. When no route port
        /// is found, the method returns without touching the pipe.
        /// </summary>
        public override void ConnectSupportToPipe(
            DatabaseAccess dba,
            ObjectId supportOId,
            ObjectId pipeOId)
        {
            try
            {
                Port portToConnect = null;
                string blockName = string.Empty;


                using (DBObject supportObj =
                    dba.GetObject(
                        supportOId,
                        OpenMode.ForRead))
                {
                    //---------- GET THE COORDINATES
                    if (supportObj.GetRXClass().IsDerivedFrom(
                        RXObject.GetClass(
                            typeof(SupportClasses.DRALAVIK_Support))))
                    {
                        Autodesk.ProcessPower.PnP3dObjects.Support support = supportObj as Autodesk.ProcessPower.PnP3dObjects.Support;
                        if (support != null)
                        {
                            using (DBObject db =
                                dba.GetObject(
                                    support.SymbolId,
                                    OpenMode.ForRead))
                            {
                                BlockTableRecord blockTblRecord = db as BlockTableRecord;
                                if (blockTblRecord != null)
                                {
                                    // The symbol's block name becomes the name of the port added
                                    // to the pipe.
                                    blockName = blockTblRecord.Name;

                                    PortCollection ports =
                                        support.GetPorts(
                                            PortType.All);

                                    // The loop does not stop at the first match, so if several
                                    // ports carry the route prefix, the last one is connected.
                                    foreach (Port port in ports)
                                    {
                                        if (port.Name.StartsWith(
                                                csSupportRoutePortNameStart,
                                                StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            portToConnect = port;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (portToConnect == null)
                        return;

                    //---------- CONNECT TO PIPE 

                    // Pipe Id
                    using (Pipe pipe = (Pipe)dba.GetObject(
                                             pipeOId,
                                             OpenMode.ForWrite))
                    {
                        // PIPE PART
                        Port pipePortPart = new Port()    /* create the Pipe port*/
                        {
                            Name = blockName,
                            IsDynamic = true,
                            Position = new Point3d(
                                portToConnect.Position.X,
                                portToConnect.Position.Y,
                                portToConnect.Position.Z),
                            Direction = portToConnect.Direction.Negate()
                        };

                        // The pipe port sits at the route port position and faces the opposite
                        // way. It is added while the pipe is open for write, and the pipe is then
                        // downgraded to read.
                        pipe.AddPort(
                            pipePortPart);
                        pipe.DowngradeOpen();

                        Pair pipePair =
                            new Pair()    /* create the pair for piping port */
                            {
                                Port = pipePortPart,
                                ObjectId = pipe.ObjectId
                            };



                        Pair stipePair = new Pair()    /* create the pair for structure port */
                        {
                            Port = portToConnect,
                            ObjectId = supportOId
                        };


                        // Negating the pipe port direction gives back the route port direction, so
                        // this test compares the route port with its own mirrored copy before
                        // connecting the pair.
                        if (stipePair.Port.Position.Equals(pipePair.Port.Position) &&
                                stipePair.Port.Direction == pipePair.Port.Direction.Negate())
                        {

                            // The ConnectionManager is disposed right after the single Connect
                            // call.
                            using (ConnectionManager cm = new ConnectionManager())
                            {
                                cm.Connect(pipePair, stipePair);
                            }
                        }

                        // LineGroup - Piping DataLinks
                        PlantProject plantProject = PlantApplication.CurrentProject;

                        // Line-group relations are handled through the piping part of the current
                        // project, which is looked up by the "Piping" key as during placement.
                        PipingProject prjPiping = plantProject.ProjectParts["Piping"] as PipingProject;
                        DataLinksManager dlMgr = prjPiping.DataLinksManager;

                        // Editor
                        Editor ed =
                            Application.DocumentManager.MdiActiveDocument.
                                Editor;

                        DataLinksManager3d dlMgr3d =
                            prjPiping.
                                DataLinksManager3d;

                        // Finds the pipe's data-link row, then collects the LineGroup rows related
                        // to it as Part through P3dLineGroupPartRelationship.
                        int iPipeRowId =
                            dlMgr.
                                FindAcPpRowId(
                                    pipe.ObjectId);
                        PnPRowIdArray
                            rowIdArray =
                                dlMgr.
                                    GetRelatedRowIds(
                                        "P3dLineGroupPartRelationship",
                                        "Part",
                                        iPipeRowId,
                                        "LineGroup");

                        // When the pipe belongs to no line group, only an editor message is
                        // written and the support stays unrelated.
                        if (null != rowIdArray && 0 < rowIdArray.Count)
                        {
                            var enumerator = rowIdArray.GetEnumerator();

                            while (enumerator.MoveNext())
                            {
                                int iLineGrRowId = enumerator.Current;
                                // The support row id is the same on every pass; it is the Part
                                // side of each new relation.
                                int iStructRowId =
                                    dlMgr.
                                        FindAcPpRowId(
                                            supportOId);   // This is the support part Primary key

                                try
                                {
                                    dlMgr.Relate(
                                        "P3dLineGroupPartRelationship",
                                        "LineGroup",
                                        iLineGrRowId,
                                        "Part",
                                        iStructRowId);
                                }
                                catch (DLException exln)
                                {
                                    // Only a DLException whose inner PnPException reports
                                    // DuplicatedRelationshipInsertionException is tolerated. Any
                                    // other DLException is rethrown, reaches the outer catch and
                                    // is shown, and relations made in earlier passes stay in
                                    // place.
                                    bool bIsDuplicatedException = false;

                                    PnPException exlnInner = exln.
                                                                  InnerException as
                                                              PnPException;
                                    if (null != exlnInner)
                                    {
                                        if (PnPCompletionStatus.
                                                DuplicatedRelationshipInsertionException ==
                                            exlnInner.ErrorCode)
                                        {
                                            bIsDuplicatedException = true;
                                        }
                                    }

                                    // this might happen in cases where we re-connect a support to a different pipe
                                    if (false == bIsDuplicatedException)
                                    {
                                        throw;
                                    }
                                }
                            }
                        }
                        else
                        {
                            ed.WriteMessage(Environment.NewLine + Properties.
                                                Resources.
                                                No_LineGroup_relation_to_pipe_defined);
                        }
                    }

                    //---------- CONNECT TO PIPE 
                }
            }
            catch (System.Exception ex)
            {
                // Reports errors from the port lookup, the connection and the data-link steps.
                GlobalFunctions.ShowExceptionMessage(ex);
            }
        }

        /// <summary>
        /// generated instances of the construction - Struts are no blocks - need to be deleted extra
        /// </summary>
        /// <param name="dba">current database access</param>
        /// <param name="blockDefId">block definition Id</param>
        protected override void DeleteBlockExtra(DatabaseAccess dba, ObjectId blockDefId)
        {
            // Scans model space for supports whose symbol is the given block definition and erases
            // them. The ObjectClass test runs before any object is opened.
            RXClass sclass = RXObject.GetClass(typeof(SupportClasses.DRALAVIK_Support));

            // Model space is opened for read only, since it is iterated and not changed.
            BlockTableRecord model = (BlockTableRecord)dba.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(dba.Database),
                                                    OpenMode.ForRead);

            // The query is lazy, so each support is opened during the foreach; entities of other
            // classes are never opened.
            var query = from id in model.Cast<ObjectId>()
                        where id.ObjectClass.IsDerivedFrom(sclass)
                        select dba.GetObject(id, OpenMode.ForRead) as Autodesk.ProcessPower.PnP3dObjects.Support into sup
                        where sup != null
                        where sup.SymbolId == blockDefId
                        select sup;

            foreach (Autodesk.ProcessPower.PnP3dObjects.Support sup in query)
            {
                // Erase needs write access, so each support is upgraded for the erase and
                // downgraded again afterwards.
                sup.UpgradeOpen();
                sup.Erase(true);
                sup.DowngradeOpen();
            }
        }

        private Calculations.Orientation GetPipeOrientation(Pipe pipe)
        {
            // Classifies the raw, unnormalized start-to-end vector with the same routine that
            // placement applies to the normalized direction.
            Vector3d vr = pipe.EndPoint - pipe.StartPoint;
            return Calculations.GetVectorOrientation(vr);
        }
    } // of class BlockGroupPlant3DSingleton 
} // of namespace
