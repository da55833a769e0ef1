using DRALAVIK.Products.Model;
using DRALAVIK.Products.Views;
using System;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using Dravarix.Habitus.Model.Catalogs;
using Dravarix.Habitus.Model.Primitives;
using Dravarix.Dralavik.Constructor;
using Dravarix.Dralavik.Constructor.SingleParts;
using System.Collections.Generic;

using System.ComponentModel;

using System.Windows;
namespace DRALAVIK.MicroStation.AddIn
{
	/// <summary>
	/// Placement tool: the dialog's Selected event paints the chosen part, and each painted solid
	/// installs a new instance that drags a preview until a data point drops it as a cell.
	/// </summary>
	internal class PartPlacementTool : DgnPrimitiveTool
	{

		#region Window and functions to prepare for element inserting
		internal static SelectPart InsertPartWindow = new SelectPart();
		static Solid PartToBePlaced = null;
		Solid _partToBePlaced = null;
		static CatalogItemInfo _SelectedPart = null;
		/// <summary>
		/// Position the preview element currently sits at. Frames and the final insert move the
		/// element by the difference to the new point, so this must match the element's real
		/// offset.
		/// </summary>
		static DPoint3d oldPoint = DPoint3d.Zero;

		protected override void Dispose(bool A_0)
		{
			base.Dispose(A_0);
		}

		protected override void ExitTool()
		{
			base.ExitTool();
		}

		/// <summary>
		/// private constructor ... prevent creation of instances directly
		/// </summary>
		private PartPlacementTool() : base(0, 0)
		{
			// Every new instance starts from zero, so the first frame moves the element by the
			// full cursor position.
			oldPoint = DPoint3d.Zero;
			_partToBePlaced = PartToBePlaced;
		}

		protected override void OnPostInstall()
		{
			NotificationManager.OutputPrompt("Select position for DRALAVIK part");
			// Dynamics make OnDynamicFrame run as the cursor moves.
			this.BeginDynamics();
		}

		protected override bool OnDataButton(DgnButtonEvent ev)
		{
			Insert(ev.Point);
			return false;
		}

		/// <summary>
		/// Insert DRALAVIK articles into drawing
		/// </summary>
		/// <param name="point">Position the articles should be inserted to</param>
		public void Insert(DPoint3d point)
		{
			var targetElementRef = _partToBePlaced?.element;
			if (targetElementRef == null)
			{
				GlobalFunctions.LogAndPrint("Element that should be placed is NULL - ABORT !!!!");
				return;
			}

			if (targetElementRef.IsValid == false)
			{
				GlobalFunctions.LogAndPrint("Element.IsValid is FALSE - ABORT !!!!");
				return;
			}

			// define the cell name
			string cellName = _SelectedPart.DralavikPart.Caption;
			cellName = "DRALAVIK Part: " + cellName;
			CellHeaderElement cell;
			// An element that already is a cell is only renamed. Any other element is wrapped in a
			// new orphan cell of the active model.
			if (targetElementRef is CellHeaderElement existingCell)
			{
				// Rename existing cell if it already is one
				existingCell.CellName = cellName;
				cell = existingCell;
			}
			else
			{
				// Create a new cell from the element
			   var orphan = new List<Element>() { targetElementRef };
				cell = CellHeaderElement.CreateOrphanCellElement(Session.Instance.GetActiveDgnModel(), cellName, orphan);
			}

			// Calculate offset relative from last insertion position
			var change = point - oldPoint;
			oldPoint = point;

			// Move part to desired position
			cell.ApplyTransform(new TransformInfo(DTransform3d.FromTranslation(change)));

			// Add part to drawing
			cell.AddToModel();

			// Add LiCAD Item Type Attributes
			DralavikItemTypeLibrary.AttachPartDataToPartCell(cell, _SelectedPart.DralavikPart.Caption);

			// End tool
			ExitTool();
		}

		/// <summary>
		/// Draw the rubber bands with elements moved along with mouse
		/// </summary>
		/// <param name="ev"></param>
		protected override void OnDynamicFrame(DgnButtonEvent ev)
		{
			try
			{
				var movingElementRef = _partToBePlaced?.element;

				if (movingElementRef != null)
				{
					if (movingElementRef.IsValid)
					{
						// Calculate offset relative to last mouse position
						var change = ev.Point - oldPoint;
						// and store the new position as last mouse position
						oldPoint = ev.Point;

						var drawHandler = new RedrawElems();
						drawHandler.SetDynamicsViewsFromActiveViewSet(Session.GetActiveViewport());
						drawHandler.DrawMode = DgnDrawMode.TempDraw;
						drawHandler.DrawPurpose = DrawPurpose.ForceRedraw;

						// The element itself is moved, so its position stays in step with oldPoint
						// for the next frame and for Insert.
						movingElementRef.ApplyTransform(new TransformInfo(DTransform3d.FromTranslation(change)));

						drawHandler.DoRedraw(movingElementRef);
					}
					else
					{
						GlobalFunctions.LogAndPrint("OnDynamicFrame: Element.IsValid = FALSE !!!!");
					}
				}
				else
				{
					GlobalFunctions.LogAndPrint("OnDynamicFrame: Element is NULL !!!!");
				}
			}
			catch (Exception ex)
			{
				GlobalFunctions.LogAndPrint(ex);
			}
		}

		protected override bool OnResetButton(DgnButtonEvent ev)
		{

			// With the setting on, the dialog is shown again and its handlers stay attached.
			// Otherwise the handlers added by StartPlaceCommand are removed, so the hidden dialog
			// no longer starts placement.
			if (PluginSettings.Instance.ReOpenPlacePartDialog)
			{
				InsertPartWindow.Show();
			}
			else
			{
				InsertPartWindow.Selected -= InsertPartEventHandler;
				InsertPartWindow.Owner = null;
				InsertPartWindow.Closing -= CancelEventHandler;
			}

            ExitTool();
			return false;
		}

		protected override void OnRestartTool()
		{
			StartPlaceCommand();
		}

		public static void InstallNewInstance()
		{
			new PartPlacementTool().InstallTool();
		}

		/// <summary>
		/// Called by the builder for each solid painted. Each solid gets its own tool instance.
		/// </summary>
		static void InsertNewSolid3d(Solid solid)
		{
			PartToBePlaced = solid;
			InstallNewInstance();
		}
		#endregion

		#region Window dependant static methods
		/// <summary>
		/// Close dialog when the close button is clicked ... in this case the dialog will just be hidden
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		static void CancelEventHandler(object sender, CancelEventArgs e)
		{
			// Closing is cancelled and the window only hidden, because the single static window is
			// reused for every placement.
			e.Cancel = true;
			(sender as Window).Hide();
		}

		/// <summary>
		/// EventHandler for choosing the desired article and its parameters
		/// </summary>
		/// <param name="SelectedPart">Desired article</param>
		/// <param name="Parameters">Parameters for the article</param>
		static void InsertPartEventHandler(CatalogItemInfo SelectedPart, IEnumerable<IParameter> Parameters)
		{
			_SelectedPart = SelectedPart;
			// Reset so the new solid's first frame moves it by the whole cursor position.
			oldPoint = DPoint3d.Zero;
			var builder = new MicroStationBuilder();
			builder.NewSolid3d += InsertNewSolid3d;

			// Paint the chosen article
			var painter = new MicroStationPainter(builder);
			painter.CurrentConstructionName = _SelectedPart.DralavikPart.Caption;

			var construction = Constructor.GetConstructionFor(_SelectedPart.DralavikPart, Parameters) as Construction;
			construction.Paint(painter);
		}

		/// <summary>
		/// Each call subscribes the handlers. They are detached only in OnResetButton when the
		/// dialog is not reopened.
		/// </summary>
		public static void StartPlaceCommand(string unparsed = "")
		{
			// Setup parameter dialog and show
			InsertPartWindow.Selected -= InsertPartEventHandler;
			InsertPartWindow.Selected += InsertPartEventHandler;
			InsertPartWindow.Title = "DRALAVIK MicroStation Addon - Place part";
			InsertPartWindow.Owner = Application.Current.MainWindow;
			InsertPartWindow.Closing -= CancelEventHandler;
			InsertPartWindow.Closing += CancelEventHandler;
			InsertPartWindow.Show();

		}
		#endregion

	}

}
