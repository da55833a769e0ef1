/*
 * Test commands that generate geometry in the active model: one draws a fixed outline from line
 * elements, the other builds a catalog part by its caption. For a part, CreatePart asks the
 * constructor for a construction and paints it through a MicroStationPainter. The
 * MicroStationBuilder behind the painter raises NewSolid3d for each solid, and InsertNewSolid3d
 * adds that solid's element to the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using Dravarix.Habitus.Model.Catalogs;
using Dravarix.Habitus.Model.Primitives;
using Dravarix.Dralavik.Constructor;
using Dravarix.Dralavik.Constructor.SingleParts;
using DRALAVIK.MicroStation.AddIn.Extensions;

namespace DRALAVIK.MicroStation.AddIn
{
	/// <summary>
	/// Use for testing methods
	/// 
	/// </summary>
	public sealed class Tests
	{

		private const string cmdName = "LITYPE";


		/// <summary>
		/// Joins consecutive points with separate line elements, so n points give n-1 segments; one
		/// point draws nothing and an empty list fails on points[0].
		/// </summary>
		static void AddLines(DgnModel model, List<DPoint3d> points)
		{
			var start = points[0];
			foreach (var dpoint in points.Skip(1))
			{
				var lineSegment = new DSegment3d(start, dpoint);

				using (var myLineElement = new LineElement(model, null, lineSegment))
				{
					myLineElement.AddToModel();
				}

				start = dpoint;
			}
		}

        [DgnPlatformNET.Function("LITYPE", DisplayName ="LITYPE", LocalizeID ="10005", MinArgs =1, MaxArgs =2)]
		public static void StartTestCommand_test(string unparsed)
		{
			var model = Session.Instance.GetActiveDgnModel();
			var info=model.GetModelInfo();
			// Coordinates below are given in millimetres and multiplied by this factor into the
			// model's units.
			double scale = global::UnitConverter.Millimeter2Uors;

			var points = new List<DPoint3d>();

			// Outline traced: (0,0) to (100,0) to (100,100) to (0,100) to (0,50), giving four
			// segments with the last one stopping halfway down the left side.
			var point = DPoint3d.FromXYZ(0 * scale, 0 * scale, 0 * scale);
			points.Add(point);
			point = DPoint3d.FromXYZ(100 * scale, 0 * scale, 0 * scale);
			points.Add(point);
			point = DPoint3d.FromXYZ(100 * scale, 100 * scale, 0 * scale);
			points.Add(point);
			point = DPoint3d.FromXYZ(0 * scale, 100 * scale, 0 * scale);
			points.Add(point);
			point = DPoint3d.FromXYZ(0 * scale, 50 * scale, 0 * scale);
			points.Add(point);

			AddLines(model, points);
		}

		/// <summary>
		/// Any exception from RunTest, including the one it rethrows, is shown in a message box
		/// instead of escaping the command.
		/// </summary>
		public static void StartTestCommand(string unparsed)
		{			try			{				new Tests().RunTest(unparsed);			}			catch (Exception ex)			{				GlobalFunctions.ShowExceptionMessage(					"=========================================================================" + GlobalConsts.CRLF +					"MicroStation version information: MS CONNECT Upd13" + GlobalConsts.CRLF + GlobalConsts.CRLF +					"DRALAVIK plugin command \"" + cmdName + "\" caused exception" + GlobalConsts.CRLF +					"=========================================================================" + GlobalConsts.CRLF,					ex);			}		}
		void CreatePart(IDralavikPart part)
		{
			// Each parameter gets the middle of its range, e.g. Min 10 and Max 30 give 20.
			var parameters = part.Parameters.Select(p => p.CloneWith(0.5 * (p.Min + p.Max)));
			ConstructionPart construction = Constructor.GetConstructionFor(part, parameters);
			var builder = new MicroStationBuilder();
			builder.NewSolid3d += InsertNewSolid3d;

			var painter = new MicroStationPainter(builder);
			painter.CurrentConstructionName = part.Caption;
			construction.Paint(painter);

		}
		internal void RunTest(String ArticleNo)
		{
			try
			{
				// The caption must equal the argument exactly, and the first match across all
				// types wins.
				var part = Constructor.Types.SelectMany(c => c.Parts)
							.FirstOrDefault(p => p.Caption.Equals(ArticleNo));
				if ((part!=null))
				CreatePart(part);
				else
				{
					GlobalFunctions.ShowInfoMsg($"Part {ArticleNo} not found in catalog");
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		private void InsertNewSolid3d(Solid solid)
		{
			if(solid==null)
			{
				return;
			}
			var targetElement= solid.element;
			if(targetElement==null)			{
				return;
			}
			// Every solid is placed relative to the origin; no user point is involved.
			var location = DPoint3d.Zero;
			targetElement.Move(location);
			targetElement.AddToModel();
		}
	}
}
