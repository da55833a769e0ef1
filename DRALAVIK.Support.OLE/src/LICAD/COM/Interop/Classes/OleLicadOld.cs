/*
 * Builds a LICAD OLE server request from one support request and turns the server's replies into
 * results or exceptions. OleLicadOld.GenerateSupport(InputParameters) collects the building
 * connection points and picks the configuration number, translating it unless the pipe kind is
 * "3D". It then copies the pipe into an OLE pipe, derives a horizontal support x-direction and
 * hands everything to the abstract nine-argument GenerateSupport. Each of the three concrete
 * classes implements that overload by packing some of the arguments with a project value and
 * calling the server's "CalculateSupport", wrapping a non-null result in its own support type.
 * Their DeleteSupport calls "DeleteSupport" and turns every code other than 0, 1 and 2 into a
 * LicadException.
 */
using System;
using DRALAVIK.Support.OLE;
using DRALAVIK.Support.Interface;
using DRALAVIK.Support.Classes;
using DRALAVIK.LICAD.COM.Interop.Interfaces;

namespace DRALAVIK.LICAD.COM.Interop.Classes
{

	/// <summary>
	/// Holds the geometry preparation shared by the subclasses, which supply the actual server call
	/// through the protected abstract overload.
	/// </summary>
	public abstract class OleLicadOld : OleLicad
	{
        /// <summary>
        /// Callers bind these values by position, so the order matters: hanger mark, customer
        /// drawing number, LICAD drawing number, configuration, connection points, trapeze offset,
        /// width, x-direction, pipe.
        /// </summary>
        protected abstract IOleSupport GenerateSupport(string HangerMarkNo, string CustomerDrwNo, string LicadDrwNo, int ConfigurationNumber, IOleConnectionPointCollection BuildingConnectionPoints, double Trapeze2Zoffset, double Width, IOlePoint oSupportxDirection, IOlePipe Pipe);

		public OleLicadOld(string OleName)
			: base(OleName)
		{
		}

        #region angemeldency

        ///<summary> Name des OLE-Servers der angemeldeten LICAD-Instanz </summary>
        protected string LicadOleServerName
        {
            // The OLE point, pipe and connection point collection built in GenerateSupport are all
            // created with this same server name.
            get { return _OleServer; }
        }

        #endregion

        #region Altes Hgsys (RH)

        /// <summary>
        /// Maps the caller's configuration number to the number sent to the server, with one table
        /// for pipe kind "V" and another for every other kind. Any unlisted number yields 0, e.g.
        /// ConfigNo 3 gives 0 for "V" but 29 for any other kind. The kind comparison is exact and
        /// case-sensitive.
        /// </summary>
        private int TranslateConfigNo(int ConfigNo, string PipeKind)
        {
            if (PipeKind == "V")
            {
                switch (ConfigNo)
                {
                    case 5:
                        return 35;
                    case 4:
                        return 32;
                    default:
                        return 0;
                }
            }
            else
            {
                switch (ConfigNo)
                {
                    case 5:
                        return 17;
                    case 4:
                        return 2;
                    case 3:
                        return 29;
                    case 2:
                        return 30;
                    case 1:
                        return 13;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Fills the connection point collection, chooses the configuration, copies the pipe and
        /// computes the support x-direction, then delegates to the abstract overload. In the wall
        /// case it replaces input.Pipe, so the caller's InputParameters object is changed.
        /// </summary>
        public override IOleSupport GenerateSupport(InputParameters input)
        {
            // Both branches below overwrite this value.
            int Config = input.ConfigNo;
            IOlePoint p = null;
            IOlePipe pipe = null;
            // Cd receives the building connection points in the order the server will get them.
            OleConnectionPointCollection Cd = new OleConnectionPointCollection(LicadOleServerName);

            // PGrs-Config auf Altes Hgtsys anpassen
            if (input.PipeKind.Equals("3D"))
            {
                // For "3D" the number passes through untranslated, and Connection2 is added only
                // when Connection1 is present.
                Config = input.ConfigNo;
                if (input.Connection1 != null)
                {
                    Utils.AddPoint(Cd, input.Connection1);
                    if (input.Connection2 != null)
                        Utils.AddPoint(Cd, input.Connection2);
                }
            }
            else
            {
                // Translation takes the raw ConfigNo, and the wall test below also checks the raw
                // value 4, not the translated one.
                Config = TranslateConfigNo(input.ConfigNo, input.PipeKind);

                if (input.ConfigNo == 4) //Wand
                {
                    // With only one wall point, nothing is added to Cd and the pipe keeps its
                    // orientation.
                    if (input.Connection1 != null && input.Connection2 != null)
                    {
                        Vector Wand = null;
                        // The higher point is passed first to the Vector constructor and added to
                        // Cd first; equal Z takes the else branch and keeps Connection1 first.
                        if (input.Connection1.Z < input.Connection2.Z)
                        {
                            Wand = new Vector(input.Connection2, input.Connection1);
                            Utils.AddPoint(Cd, input.Connection2);
                            Utils.AddPoint(Cd, input.Connection1);
                        }
                        else
                        {
                            Wand = new Vector(input.Connection1, input.Connection2);
                            Utils.AddPoint(Cd, input.Connection1);
                            Utils.AddPoint(Cd, input.Connection2);
                        }

                        // Die am weitesten unten liegende Wandbefestigung wird benutzt um die Normalrichtung zu berechnen
                        IVector WandNormal = Vector.ZAxis.Cross(Wand);
                        // Dividing each component by the length scales the normal to length 1,
                        // e.g. (-3, 0, 0) becomes (-1, 0, 0). If the two wall points lie
                        // vertically above each other, the length is 0 and the division yields NaN
                        // components.
                        double WandNormalLength = WandNormal.Length;
                        WandNormal = new Vector(WandNormal.X / WandNormalLength, WandNormal.Y / WandNormalLength, WandNormal.Z / WandNormalLength);
                        // The new pipe keeps the old diameter, takes the old pipe as its position
                        // argument and is oriented by the wall normal. Every later step reads
                        // input.Pipe, so they all see this new orientation.
                        input.Pipe = new Pipe(input.Pipe.Diameter, input.Pipe, WandNormal);
                    }
                }
                else // Boden, Decke, Seitenwand
                {
                    // Floor, ceiling and side-wall configurations send at most one point, even
                    // when Connection2 is set.
                    if (input.Connection1 != null)
                    {
                        Utils.AddPoint(Cd, input.Connection1);
                    }
                }
            }

            // Struktur OLE-Pipe zusammenstellen
            pipe = new OlePipe(LicadOleServerName)
            {
                X = input.Pipe.X,
                Y = input.Pipe.Y,
                Z = input.Pipe.Z
            };

            // The axes are read before the "V" check, but they are copied only when the kind is
            // not "V".
            IVector xDir = input.Pipe.Orientation.xDir;
            IVector yDir = input.Pipe.Orientation.yDir;
            IVector zDir = input.Pipe.Orientation.zDir;

            // Vertical pipes get a fixed frame whatever the input orientation: x along world Z, y
            // along world Y and z along negative world X.
            if (input.PipeKind.Equals("V"))
            {
                pipe.Orientation.xDir.X = 0.0;
                pipe.Orientation.xDir.Y = 0.0;
                pipe.Orientation.xDir.Z = 1.0;

                pipe.Orientation.yDir.X = 0.0;
                pipe.Orientation.yDir.Y = 1.0;
                pipe.Orientation.yDir.Z = 0.0;

                pipe.Orientation.zDir.X = -1.0;
                pipe.Orientation.zDir.Y = 0.0;
                pipe.Orientation.zDir.Z = 0.0;
            }
            else
            {
                pipe.Orientation.xDir.X = xDir.X;
                pipe.Orientation.xDir.Y = xDir.Y;
                pipe.Orientation.xDir.Z = xDir.Z;

                pipe.Orientation.yDir.X = yDir.X;
                pipe.Orientation.yDir.Y = yDir.Y;
                pipe.Orientation.yDir.Z = yDir.Z;

                pipe.Orientation.zDir.X = zDir.X;
                pipe.Orientation.zDir.Y = zDir.Y;
                pipe.Orientation.zDir.Z = zDir.Z;
            }
            // The position was already set in the initializer, and the remaining pipe data is
            // copied field by field.
            pipe.Load = input.Pipe.Load;
            pipe.IsHotLoad = input.Pipe.IsHotLoad;
            pipe.Diameter = input.Pipe.Diameter;
            pipe.Insulation = input.Pipe.Insulation;
            pipe.Temperature = input.Pipe.Temperature;
            pipe.Movement.X = input.Pipe.Movement.X;
            pipe.Movement.Y = input.Pipe.Movement.Y;
            pipe.Movement.Z = input.Pipe.Movement.Z;

            // p becomes oSupportxDirection, and every branch below sets its Z to 0.
            p = new OlePoint(LicadOleServerName);

            // With two points, the direction comes from the horizontal part of the line between
            // them, turned by crossing it with the Z axis.
            if ((input.Connection1 != null) && (input.Connection2 != null)) // Sonderfall: Auf zwei Anschlusspunkte bezogen
            {
                Vector wDir;
                // Here the lower point goes first, the opposite of the wall ordering above, which
                // put the higher point first.
                if (input.Connection1.Z > input.Connection2.Z)
                    wDir = new Vector(input.Connection2, input.Connection1);
                else
                    wDir = new Vector(input.Connection1, input.Connection2);

                // Dropping Z before the cross product keeps v horizontal, and v is passed on
                // without normalizing.
                wDir = wDir.SetZ(0.0);
                IVector v = wDir.Cross(Vector.ZAxis);

                p.X = v.X;
                p.Y = v.Y;
                p.Z = 0.0; // Z-Richtung muss intern weggeworden werden
            }
            else // Die Koordinatenrichtung der Rohrkomponente wird übernommen.
            {
                // The cross product shrinks as xDir approaches the Z axis; below a length of 0.1,
                // the world X axis is used instead.
                IVector v = input.Pipe.Orientation.xDir.Cross(Vector.ZAxis);

                if (v.Length < 0.1) // Rohrkomponente muss also in Z-Richtung verlaufen. Koordinatenrichtung auf Weltkorrdinaten setzen:
                {
                    p.X = 1.0;
                    p.Y = 0.0;
                    p.Z = 0.0;
                }
                else // Rohrkomponente verläuft parallel zur Horizontalen
                {
                    // The pipe's x-axis is used with Z dropped and no renormalizing, e.g. xDir
                    // (0.6, 0, 0.8) gives (0.6, 0, 0).
                    p.X = input.Pipe.Orientation.xDir.X;
                    p.Y = input.Pipe.Orientation.xDir.Y;
                    p.Z = 0.0; // Z-Richtung muss intern weggeworden werden
                }
            }

            // Trapeze2Zoffset and Width pass straight through from the input.
            return GenerateSupport(
                input.HangerMarkNo, input.CustomerDrwNo, input.LicadDrwNo, Config,
                Cd, input.Trapeze2Zoffset, input.Width, p, pipe);
        }

        #endregion
    }


    /// <summary>
    /// Sends the LICAD drawing number and the local project directory to the server.
    /// </summary>
    public class OleLicadV9 : OleLicadOld
    {

        public OleLicadV9(string OleName)
            : base(OleName)
        {
        }

        /// <summary>
        /// Returns the label for this server kind.
        /// </summary>
        protected override string Set_LicadVersion()
        {
            return "V 9";
        }

        /// <summary>
        /// Sends six values in this order: hanger mark, LICAD drawing number, configuration,
        /// connection points, pipe and project.
        /// </summary>
        protected override IOleSupport GenerateSupport(string HangerMarkNo, string CustomerDrwNo, string LicadDrwNo, int ConfigurationNumber, IOleConnectionPointCollection BuildingConnectionPoints, double Trapeze2Zoffset, double Width, IOlePoint oSupportxDirection, IOlePipe Pipe)
        {
            // Project is null when ProjectInfo is null or does not implement ILocalOleProjectInfo;
            // the null is still sent.
            string Project = (ProjectInfo as ILocalOleProjectInfo)?.Directory;

            // 16.11.2010. Manuelle Aufteilung in Parameter notwendig für Zugriff auf "Project"
            #region aufruf

            object[] A_func = new object[] {
				HangerMarkNo,
				LicadDrwNo,
				ConfigurationNumber,
				BuildingConnectionPoints,
				Pipe,
				Project
			};

            #endregion
            // Calls the server method by name, so the array order must match the server's
            // parameter order.
            object oResultSupport = CallMethod("CalculateSupport", A_func);

            // A null reply yields null rather than a wrapper.
            return oResultSupport == null ? null : new OleSupportV9(oResultSupport);
        }

        /// <summary>
        /// Returns normally for codes 0, 1 and 2 and throws a LicadException with a resource
        /// message for any other code. An unlisted code is formatted into the message.
        /// </summary>
        public override void DeleteSupport(string HangerMarkNo, object LicadDrwNo)
        {
            string Project = (ProjectInfo as ILocalOleProjectInfo)?.Directory;

            // 16.11.2010. Manuelle Aufteilung in Parameter notwendig für Zugriff auf "Project"
            #region aufruf

            object[] A_func = new object[] {
				HangerMarkNo,
				LicadDrwNo,
				Project
			};

            #endregion
            // The unboxing cast throws if the server returns null or a value that is not a boxed
            // int.
            int Return = (int)CallMethod("DeleteSupport", A_func);

            switch (Return)
            {
                case 0: // Alles OK, Objekte wurden existierend gelöscht
                case 1: // Alles OK, Objekte haben nicht existiert
                case 2: // Alles OK, Kein Eintrag für Pelate gefunden
                    break;
                case -1: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorLICADProjectDirectoryDoesnTExist);
                case -2: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorLICADProjectDirectoryNotSpecified);
                case -3: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorLICADDrawingNumberNotSpecified);
                case -4: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorLICADDrawingNumberHasWrongFormat);

                case -94: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorFileKonstz8DbDoesnTExistInLICADProjec);
                case -95: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorFileKonstr8DbDoesnTExistInLICADProjec);
                case -96: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorFileKonbtl8DbDoesnTExistInLICADProjec);
                case -97: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorFileKonetr8DbDoesnTExistInLICADProjec);
                case -98: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorCheckIfSupportExistFailed);
                case -99: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorDuringDeletionOfSupportInLICAD);
                default: throw new LicadException(string.Format(DRALAVIK.Support.OLE.Properties.Resources.UnknownErrorX0Occured, Return));
            }
        }
    }

	/// <summary>
	/// Follows the same flow as OleLicadV9, but CalculateSupport receives the project name instead
	/// of a directory.
	/// </summary>
	public class OleLicad_RS : OleLicadOld
	{

		public OleLicad_RS(string OleName)
			: base(OleName)
		{
		}

		protected override string Set_LicadVersion()
		{
			return "RS";
		}

		/// <summary>
		/// The second and third parameter names are swapped relative to the base signature. Values
		/// bind by position, so LicadDrwNo here holds the customer drawing number and CustomerDrwNo,
		/// which is sent, the LICAD drawing number.
		/// </summary>
		protected override IOleSupport GenerateSupport(string HangerMarkNo, string LicadDrwNo, string CustomerDrwNo, int ConfigurationNumber, IOleConnectionPointCollection BuildingConnectionPoints, double Trapeze2Zoffset, double Width, IOlePoint oSupportxDirection, IOlePipe Pipe)
		{
			// The project name is used here, while DeleteSupport below sends the local directory.
			object Project = ProjectInfo?.Name;

			// 16.11.2010. Manuelle Aufteilung in Parameter notwendig für Zugriff auf "Project"
			#region aufruf

				object[] A_func = new object[] {
					HangerMarkNo,
					CustomerDrwNo,
					ConfigurationNumber,
					BuildingConnectionPoints,
					Pipe,
					Project
				};

			#endregion
			object oResultSupport = CallMethod("CalculateSupport", A_func);

            return oResultSupport == null ? null : new OleSupport_RS(oResultSupport);
		}

		/// <summary>
		/// Has the same argument order and code mapping as the V9 deletion.
		/// </summary>
		public override void DeleteSupport(string HangerMarkNo, object LicadDrwNo)
		{
			string Project = (ProjectInfo as ILocalOleProjectInfo)?.Directory;

			// 16.11.2010. Manuelle Aufteilung in Parameter notwendig für Zugriff auf "Project"
			#region aufruf

			object[] A_func = new object[] {
                HangerMarkNo,
                LicadDrwNo,
                Project
            };

			#endregion
			int Return = (int)CallMethod("DeleteSupport", A_func);

			switch (Return)
			{
				case 0: // Alles OK, Objekte wurden existierend gelöscht
				case 1: // Alles OK, Objekte haben nicht existiert
				case 2: // Alles OK, Kein Eintrag für Pelate gefunden
                    break;
				case -1: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorLICADProjectDirectoryDoesnTExist);
				case -2: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorLICADProjectDirectoryNotSpecified);
				case -3: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorLICADDrawingNumberNotSpecified);
				case -4: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorLICADDrawingNumberHasWrongFormat);

				case -94: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorFileKonstz8DbDoesnTExistInLICADProjec);
				case -95: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorFileKonstr8DbDoesnTExistInLICADProjec);
				case -96: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorFileKonbtl8DbDoesnTExistInLICADProjec);
				case -97: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorFileKonetr8DbDoesnTExistInLICADProjec);
				case -98: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorCheckIfSupportExistFailed);
				case -99: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorDuringDeletionOfSupportInLICAD);
				default: throw new LicadException(string.Format(DRALAVIK.Support.OLE.Properties.Resources.UnknownErrorX0Occured, Return));
			}
		}
    }

	/// <summary>
	/// Works like OleLicadV9, except that the project directory for CalculateSupport is read with a
	/// direct cast.
	/// </summary>
	public class OleLicad_RS_EN : OleLicadOld
	{

		public OleLicad_RS_EN(string OleName)
			: base(OleName)
		{
		}

		protected override string Set_LicadVersion()
		{
			return "RS EN";
		}

		/// <summary>
		/// The direct cast throws InvalidCastException for a ProjectInfo that is not local, and
		/// NullReferenceException for a null one, before the server is called.
		/// </summary>
		protected override IOleSupport GenerateSupport(string HangerMarkNo, string CustomerDrwNo, string LicadDrwNo, int ConfigurationNumber, IOleConnectionPointCollection BuildingConnectionPoints, double Trapeze2Zoffset, double Width, IOlePoint oSupportxDirection, IOlePipe Pipe)
		{
			// 16.11.2010. Manuelle Aufteilung in Parameter notwendig für Zugriff auf "Project"
			#region aufruf

				object[] A_func = new object[] {
					HangerMarkNo,
					LicadDrwNo,
					ConfigurationNumber,
					BuildingConnectionPoints,
					Pipe,
					((ILocalOleProjectInfo)ProjectInfo).Directory
				};

			#endregion
			object oResultSupport = CallMethod("CalculateSupport", A_func);

            return oResultSupport == null ? null : new OleSupport_RS_EN(oResultSupport);
		}

		/// <summary>
		/// Has the same argument order and code mapping as the other two deletion methods.
		/// </summary>
		public override void DeleteSupport(string HangerMarkNo, object LicadDrwNo)
		{
			string Project = (ProjectInfo as ILocalOleProjectInfo)?.Directory;

			// 16.11.2010. Manuelle Aufteilung in Parameter notwendig für Zugriff auf "Project"
			#region aufruf
			object[] A_func = new object[] {
				HangerMarkNo,
				LicadDrwNo,
				Project
			};
			#endregion
			int Return = (int)CallMethod("DeleteSupport", A_func);

			switch (Return)
			{
				case 0: // Alles OK, Objekte wurden existierend gelöscht
				case 1: // Alles OK, Objekte haben nicht existiert
				case 2: // Alles OK, Kein Eintrag für Pelate gefunden
                    break;
				case -1: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorLICADProjectDirectoryDoesnTExist);
				case -2: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorLICADProjectDirectoryNotSpecified);
				case -3: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorLICADDrawingNumberNotSpecified);
				case -4: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorLICADDrawingNumberHasWrongFormat);

				case -94: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorFileKonstz8DbDoesnTExistInLICADProjec);
				case -95: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorFileKonstr8DbDoesnTExistInLICADProjec);
				case -96: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorFileKonbtl8DbDoesnTExistInLICADProjec);
				case -97: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorFileKonetr8DbDoesnTExistInLICADProjec);
                case -98: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorCheckIfSupportExistFailed);
                case -99: throw new LicadException(DRALAVIK.Support.OLE.Properties.Resources.ErrorDuringDeletionOfSupportInLICAD);
				default: throw new LicadException(string.Format(DRALAVIK.Support.OLE.Properties.Resources.UnknownErrorX0Occured, Return));
			}

		}
    }
}
