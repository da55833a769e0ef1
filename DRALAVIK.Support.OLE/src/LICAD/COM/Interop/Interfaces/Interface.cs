using System;
using System.Linq;
using System.IO;

// OLE interface

namespace DRALAVIK.LICAD.COM.Interop.Interfaces
{
    /// <summary>
    /// Entry point that outside tools reach through COM to generate, delete and describe supports
    /// in the open project.
    /// </summary>
    public interface IOleLicad
    {
        /// <summary>
        /// Get version of the LiCAD executable.
        /// </summary>
        string LicadVersion { get; }

        /// <summary>
        /// Get the name of the LiCAD executable
        /// </summary>
        string LicadOleServer { get; }

        /// <summary>
        /// Get version of the OLE interface.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Attribute to store current project information.
        /// </summary>
        DRALAVIK.Support.OLE.Project.IProjectInfo ProjectInfo { get; set; }

        /// <summary>
        /// Generate the support for the specified input data.
        /// </summary>
        /// <param name="input">Data container holding all input information.</param>
        /// <returns>Object holding all support data.</returns>
        IOleSupport GenerateSupport(DRALAVIK.Support.OLE.InputParameters input);

        /// <summary>
        /// Remove support from the current project and forget support.
        /// </summary>
        /// <param name="HangerMarkNo">Mark number to identify the support.</param>
        /// <param name="LicadDrwNo">LiCAD drawing number to identify the support.</param>
        void DeleteSupport(string HangerMarkNo, object LicadDrwNo);

        /// <summary>
        /// Get information about the current project.
        /// </summary>
        /// <returns>Structure holding all information about project.</returns>
        IBaseOleProjectInfo GetProjectInfo();
    }

    /// <summary>
    /// Plain 3D value used both for positions and for direction vectors; the interface itself does
    /// not require the vector to be normalized.
    /// </summary>
    public interface IOlePoint
    {
        /// <summary>
        /// get/set the X Coordinate
        /// </summary>
        double X { get; set; }

        /// <summary>
        /// get/set the Y Coordinate
        /// </summary>
        double Y { get; set; }

        /// <summary>
        /// get/set the Z Coordinate
        /// </summary>
        double Z { get; set; }
    }

    /// <summary>
    /// Local frame given as three direction vectors; nothing here enforces that they are orthogonal
    /// or unit length.
    /// </summary>
    public interface IOleCoorSys
    {
        IOlePoint xDir { get; }

        IOlePoint yDir { get; }

        IOlePoint zDir { get; }

    }

    /// <summary>
    /// A connection point carries its own frame, so a placement has both a location and an
    /// orientation.
    /// </summary>
    public interface IOleConnectionPoint : IOlePoint
    {
        IOleCoorSys Orientation { get; }
    }

    /// <summary>
    /// Connection to the building structure; ConnectionPartType is a plain integer code with no
    /// meaning defined here.
    /// </summary>
    public interface IOleBuildingConnectionPoint : IOleConnectionPoint
    {
        string StructureDetails { get; }

        string Beam { get; }

        int ConnectionPartType { get; }
    }

    /// <summary>
    /// The pipe is itself a connection point, so its X/Y/Z give where the support meets the pipe.
    /// </summary>
    public interface IOlePipe : IOleConnectionPoint
    {
        double Diameter { get; set; }

        double Temperature { get; set; }

        double Insulation { get; set; }

        /// <summary>
        /// Movement is read-only as a reference, but its coordinates can still be set through
        /// IOlePoint.
        /// </summary>
        IOlePoint Movement { get; }

        double Load { get; set; }

        /// <summary>
        /// Tells whether Load is read as the hot load or as another load case; IOleSupport echoes
        /// this as InputLoadIsHotLoad.
        /// </summary>
        bool IsHotLoad { get; set; }
    }

    /// <summary>
    /// Parameter that are commen for 1d and 3d support generation.
    /// </summary>
    public interface IOleSupportInputData
    {
        /// <summary>
        /// Mark number of the support.
        /// </summary>
        string HangerMarkNo { get; }

        /// <summary>
        /// LiCAD drawing number.
        /// </summary>
        string LicadDrwNo { get; }

        /// <summary>
        /// Customer drawing number.
        /// </summary>
        string CustomerDrwNo { get; }

        /// <summary>
        /// LiCAD configuration number.
        /// </summary>
        int ConfigurationNumber { get; }

        /// <summary>
        /// Shared collection; callers fill it through Add or AddPoint instead of replacing it.
        /// </summary>
        IOleConnectionPointCollection BuildingConnectionPoints { get; }

        IOlePipe Pipe { get; }

        double Trapeze2ZOffset { get; }

        double Width { get; }

        /// <summary>
        /// Direction vector rather than a position.
        /// </summary>
        IOlePoint SupportxDirection { get; }
    }

    /// <summary>
    /// Result of GenerateSupport, holding the calculated loads, travels and part list.
    /// </summary>
    public interface IOleSupport
    {
        IOlePartList PartList { get; }

        int ConfigurationNumber { get; }

        /// <summary>
        /// Read back as a long, while IOleSupportInputData supplies it as a string and
        /// DeleteSupport takes an object.
        /// </summary>
        long LicadDrwNo { get; }

        string HangerMarkNo { get; }

        double HotLoad { get; }

        double HydroLoad { get; }

        bool InputLoadIsHotLoad { get; }

        IOlePipe Pipe { get; }

        double ColdLoad { get; }

        int Height { get; }

        string CustomerDrawingNumber { get; }

        double Movement3D { get; }

        double PresetPosition { get; }

        double SpringRate { get; }

        int RevisionNumber { get; }

        double Width { get; }

        double WidthDB { get; }

        IOleConnectionPointCollection BuildingConnectionPoints { get; }

        string UsedCatalog { get; }

        int ForceDeviation { get; }

        double DYN_LOAD_Hnormal { get; }

        double DYN_LOAD_Hemergency { get; }

        double DYN_LOAD_Hfaulted { get; }

        double DYN_WEG_POS { get; }

        double DYN_WEG_NEG { get; }

        double DYN_WEG_LAT { get; }

        double DYN_WEG_HOR { get; }

        double DYN_TRAVEL { get; }

        double PresetLoad { get; }

        double InputLoad { get; }

        double DYN_BLOCKPOS { get; }

        IOlePoint zDirection { get; }

        string ProjectDatabasePath { get; }

        /// <summary>
        /// Unsigned here, while IBaseOleProjectInfo uses a nullable int, so values need converting
        /// between the two.
        /// </summary>
        ulong ProjectID { get; }

        double WorkingRange { get; }

        IOleSupportHeightCollection InternalHeights { get; }
    }

    /// <summary>
    /// Exposed through an Item method instead of an indexer; valid indexes run from zero up to
    /// ItemCount.
    /// </summary>
    public interface IOleSupportHeightCollection
    {
        int ItemCount { get; }

        /// <summary>
        /// Method form keeps the element access callable from COM clients that cannot use indexers.
        /// </summary>
        double Item(int Index);
    }

    /// <summary>
    /// Unlike the other collections, this one uses an indexer.
    /// </summary>
    public interface IOlePartList
    {
        IOlePart this[int Index] { get; }

        int ItemCount { get; }
    }

    /// <summary>
    /// Each part carries its own orientation frame through IOleCoorSys.
    /// </summary>
    public interface IOlePart : IOleCoorSys
    {
        string PartNo { get; }

        double E_Dim { get; }

        IOlePoint Position { get; }

        string Description { get; }

        string Dimension { get; }

        string OrderPartNo { get; }

        /// <summary>
        /// Tipping flag. Return value has special meaning.
        /// </summary>
        int L3D_KIPP { get; }

        /// <summary>
        /// Rotation flag. Return value has special meaning.
        /// </summary>
        int L3D_DREH90 { get; }

        /// <summary>
        /// Flag for square diameter. Return value has special meaning.
        /// </summary>
        int L3D_UANSCHL { get; }

        /// <summary>
        /// Diameter of lug.
        /// </summary>
        double L3D_ROHR { get; }

        /// <summary>
        /// Block swith element. Return value has special meaning.
        /// </summary>
        int L3D_BRT { get; }

        /// <summary>
        /// Length in X-Direction.
        /// </summary>
        double L3D_X { get; }

        /// <summary>
        /// Width in Y-Direction.
        /// </summary>
        double L3D_Y { get; }

        /// <summary>
        /// Length in Z-Direction.
        /// </summary>
        double L3D_Z { get; }

        /// <summary>
        /// Has length in X, Y, or Z-Direction. The return value has special meaning.
        /// </summary>
        int L3D_LG { get; }

        /// <summary>
        /// Weight of this part.
        /// </summary>
        double Weight { get; }

        /// <summary>
        /// Material that is used to produce this part.
        /// </summary>
        string Material { get; }

        /// <summary>
        /// LiCAD part item number (internal code).
        /// </summary>
        int No { get; }

        /// <summary>
        /// Block width for KV block switch element. Return value has special meaning.
        /// </summary>
        int L3D_BRT_DB { get; }

        /// <summary>
        /// Travel of short version block switch element.
        /// </summary>
        double ActTrvl { get; }

        /// <summary>
        /// Length of part. No different between X, Y and Z-Direction. Use L3D_X, L3D_Y, L3D_Z.
        /// </summary>
        double Length { get; }

        /// <summary>
        /// Shows that features lugs (true). Lug can be also part of standard part as gusset.
        /// </summary>
        bool WithLug { get; }

        /// <summary>
        /// Specifies the with of the part for the spring body calc. Use L3D_Y.
        /// </summary>
        double Width { get; }

        /// <summary>
        /// Specifies the with of the part for the BSW calc. Use L3D_Y.
        /// </summary>
        double DB_Width { get; }

        /// <summary>
        /// Paired with the support-level PresetPosition and PresetLoad values.
        /// </summary>
        double Preset { get; }
    }

    /// <summary>
    /// Changeable list of connection points; Delete shifts the indexes of the entries that follow.
    /// </summary>
    public interface IOleConnectionPointCollection
    {
        int ItemCount { get; }

        /// <summary>
        /// The index must lie between zero and ItemCount minus one.
        /// </summary>
        IOleConnectionPoint Item(int Index);

        /// <summary>
        /// Builds a point from bare coordinates, so no orientation is given.
        /// </summary>
        void Add(double X, double Y, double Z);

        void AddPoint(IOleConnectionPoint NewPoint);

        void Delete(int Index);

        void Clear();
    }

    /// <summary>
    /// A null ProjectID means no project is chosen.
    /// </summary>
    public interface IBaseOleProjectInfo
    {
        /// <summary>
        /// ID of project to open.
        /// </summary>
        int? ProjectID { get; set; }
    }

    /// <summary>
    /// Project held in a local file.
    /// </summary>
    public interface ILocalOleProjectInfo : IBaseOleProjectInfo
    {
        /// <summary>
        /// Complete path to the project file.
        /// </summary>
        string Directory { get; set; }
    }

    /// <summary>
    /// Project held on a database server reached by host and port.
    /// </summary>
    public interface IRemoteOleProjectInfo : IBaseOleProjectInfo
    {
        /// <summary>
        /// Host name or IP of database server.
        /// </summary>
        string Host { get; set; }

        /// <summary>
        /// Port number of database server.
        /// </summary>
        ushort Port { get; set; }

        /// <summary>
        /// Name of database
        /// </summary>
        string Database { get; set; }
    }
}
