/*
 * Gathers what one support request needs into InputParameters, the object that
 * OleLicadOld.GenerateSupport reads and may change: hanger and drawing numbers, configuration,
 * pipe, up to two connection points, pipe kind and project. One constructor builds the pipe and
 * points from raw geometry and may flip the pipe's axes. The other takes ready-made objects and
 * marks the request as "3D".
 */
using DRALAVIK.Support.Interface;
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.OLE.Project;

namespace DRALAVIK.Support.OLE
{
    /// <summary>
    /// Zentrale Datenstruktur um die Verbindung zu Plant-it zu gestalten
    /// </summary>
    public class InputParameters
    {
        public string Catalog { get; set; }
        public string HangerMarkNo { get; set; }
        public string LicadDrwNo { get; set; }
        public int ConfigNo { get; set; }
        public IPipe Pipe { get; set; }
        public IConnectionPoint Connection1 { get; set; }
        public IConnectionPoint Connection2 { get; set; }
        public double Trapeze2Zoffset { get; set; }
        public double Width { get; set; }
        /// <summary>
        /// "3D" skips configuration translation in OleLicadOld; "V" selects the vertical table and
        /// fixed frame, and any other value uses the second table.
        /// </summary>
        public string PipeKind { get; set; }
        public string CustomerDrwNo { get; set; }
        public Project.IProjectInfo ProjectInfo { get; set; }


        /// <summary>
        /// Connection1 is always built, even from a null point, while Connection2 stays null when
        /// ConPoint2 is null. CustomerDrwNo defaults to an empty string.
        /// </summary>
        public InputParameters(string Catalog, string HangerMarkNo, string LicadDrwNo, int ConfigNo, IPoint PipeCenter, IVector SupportOrientation, IPoint ConPoint1, IVector ConPoint1Normal, IPoint ConPoint2, IVector ConPoint2Normal, double PipeDiameter, double Trapeze2Zoffset, double Width, string PipeKind, IProjectInfo ProjectInfo, string CustomerDrwNo = "")
        {
            this.Catalog = Catalog;
            this.HangerMarkNo = HangerMarkNo;
            this.LicadDrwNo = LicadDrwNo;
            this.ConfigNo = ConfigNo;
            this.Pipe = new Classes.Pipe(PipeDiameter, PipeCenter, SupportOrientation);            
            this.Connection1 = new Classes.ConnectionPoint(ConPoint1, ConPoint1Normal);
            
            if (ConPoint2 != null)
                this.Connection2 = new Classes.ConnectionPoint(ConPoint2, ConPoint2Normal);
            else
                this.Connection2 = null;
            
            this.Trapeze2Zoffset = Trapeze2Zoffset;
            this.Width = Width;
            this.PipeKind = PipeKind;
            this.CustomerDrwNo = CustomerDrwNo;
            this.ProjectInfo = ProjectInfo;

            #region Nicht benutze Rohre drehen
            // Negates both x and y when xDir.Y is negative and keeps z, e.g. xDir (1, -1, 0)
            // becomes (-1, 1, 0). A Y of exactly 0 is left alone, and negating two axes keeps the
            // frame's handedness.
            if (this.Pipe.Orientation.xDir.Y < 0)
            {
                Classes.Vector xx = new Classes.Vector(-this.Pipe.Orientation.xDir.X, -this.Pipe.Orientation.xDir.Y, -this.Pipe.Orientation.xDir.Z);
                Classes.Vector yy = new Classes.Vector(-this.Pipe.Orientation.yDir.X, -this.Pipe.Orientation.yDir.Y, -this.Pipe.Orientation.yDir.Z);
                (this.Pipe as Classes.Pipe).Orientation = new Classes.CoorSys(xx, yy, this.Pipe.Orientation.zDir);
            }
            #endregion
        }
        /// <summary>
        /// Takes the pipe and points as given, with no axis flip, and fixes PipeKind to "3D".
        /// </summary>
        public InputParameters(string Catalog, string HangerMarkNo, string LicadDrwNo, int ConfigNo, IPipe inPipe, IConnectionPoint ConPoint1, IConnectionPoint ConPoint2, double Trapeze2Zoffset, double Width, string CustomerDrwNo, IProjectInfo ProjectInfo)
        {
            this.Catalog = Catalog;
            this.HangerMarkNo = HangerMarkNo;
            this.LicadDrwNo = LicadDrwNo;
            this.ConfigNo = ConfigNo;
            this.Pipe = inPipe;
            this.Connection1 = ConPoint1;
            this.Connection2 = ConPoint2;
            this.Trapeze2Zoffset = Trapeze2Zoffset;
            this.Width = Width;
            this.PipeKind = "3D";
            this.CustomerDrwNo = CustomerDrwNo;
            this.ProjectInfo = ProjectInfo;
        }        
    }
}
