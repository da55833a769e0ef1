/*
 * Builds a library Support from an OLE support. The one-argument constructor copies loads, travel,
 * dimensions, pipe, connection points, internal heights and parts. The four-argument constructor
 * runs it first and then adds catalog, used LICAD name and server version. Licad.Run passes its
 * own LicadVersion as LicadUsed and the server's Version as licadVersion.
 */
using System;

namespace DRALAVIK.Support.OLE
{
	[Serializable]
	internal class Support : DRALAVIK.Support.Classes.Support
	{
		private string LicadUsed { get; } = string.Empty;
		private Support() { }
		/// <summary>
		/// The chained this(oleSupport) call runs first, so all copied data already exists when
		/// catalog and versions are set.
		/// </summary>
		internal Support(string catalog, string LicadUsed, string? licadVersion, DRALAVIK.LICAD.COM.Interop.Interfaces.IOleSupport oleSupport) : this(oleSupport)
		{
			Catalog = catalog;
			this.LicadUsed = LicadUsed;
			LicadVersionNumber = new DRALAVIK.Support.Classes.Version(licadVersion);
			OlePostFixes();
		}
		private static void OlePostFixes()
		{
		}
		internal Support(DRALAVIK.LICAD.COM.Interop.Interfaces.IOleSupport oleSupport)
		{
			LicadUsed = String.Empty;

			ConfigurationNumber = oleSupport.ConfigurationNumber;
			LicadDrwNo = Convert.ToString(oleSupport.LicadDrwNo);
			HangerMarkNo = oleSupport.HangerMarkNo;
			HotLoad = oleSupport.HotLoad;
			InputLoadIsHotLoad = oleSupport.InputLoadIsHotLoad;
			ColdLoad = oleSupport.ColdLoad;
			HydroLoad = oleSupport.HydroLoad;
			Height = oleSupport.Height;
			CustomerDrawingNumber = oleSupport.CustomerDrawingNumber;
			Movement3D = oleSupport.Movement3D;
			PresetPosition = oleSupport.PresetPosition;
			SpringRate = oleSupport.SpringRate;
			RevisionNumber = oleSupport.RevisionNumber;
			Width = oleSupport.Width;
			WidthDB = oleSupport.WidthDB;
			CatalogKind = oleSupport.UsedCatalog;

			this.ProjectDatabase = string.Empty;
			ProjectDatabase = oleSupport.ProjectDatabasePath;
			ForceDeviation = oleSupport.ForceDeviation;
			WorkingRange = oleSupport.WorkingRange;
			DYN_LOAD_Hnormal = oleSupport.DYN_LOAD_Hnormal;
			DYN_LOAD_Hemergency = oleSupport.DYN_LOAD_Hemergency;
			DYN_LOAD_Hfaulted = oleSupport.DYN_LOAD_Hfaulted;
			DYN_WEG_POS = oleSupport.DYN_WEG_POS;
			DYN_WEG_NEG = oleSupport.DYN_WEG_NEG;
			DYN_WEG_HOR = oleSupport.DYN_WEG_HOR;
			DYN_WEG_LAT = oleSupport.DYN_WEG_LAT;
			DYN_TRAVEL = oleSupport.DYN_TRAVEL;
			PresetLoad = oleSupport.PresetLoad;
			InputLoad = oleSupport.InputLoad;
			DYN_BLOCKPOS = oleSupport.DYN_BLOCKPOS;
			// A missing z direction defaults to the Z axis.
			this.zDirection = oleSupport.zDirection == null ? Classes.Vector.ZAxis : new DRALAVIK.Support.OLE.Vector(oleSupport.zDirection);
			this.ProjectID = Convert.ToInt64(oleSupport.ProjectID);
			this.Pipe = new DRALAVIK.Support.OLE.Pipe(oleSupport.Pipe);
			// Lists are cleared before filling, so only the server's entries remain.
			this.BuildingConnectionPoints.Clear();
			for (int i = 0; i < oleSupport.BuildingConnectionPoints.ItemCount; i++)

			{
				this.BuildingConnectionPoints.Add(new DRALAVIK.Support.OLE.ConnectionPoint(oleSupport.BuildingConnectionPoints.Item(i)));
			}
			this.InternalHeights?.Clear();
			for (int i = 0; i < oleSupport.InternalHeights.ItemCount; i++)
			{
				this.InternalHeights?.Add(oleSupport.InternalHeights.Item(i));
			}
			this.PartList = new System.Collections.Generic.List<Interface.IPart>();
			// Parts that are null or have no PartNo are skipped, so list positions may differ from
			// the server's indices.
			for (int i = 0; i < oleSupport.PartList.ItemCount; i++)
			{
				if ((oleSupport.PartList[i] != null) && (oleSupport.PartList[i].PartNo != null))
					this.PartList.Add(new DRALAVIK.Support.OLE.Part(oleSupport.PartList[i]));
			}
		}
	}
}
