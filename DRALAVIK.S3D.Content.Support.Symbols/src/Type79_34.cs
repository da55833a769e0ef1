using Dravarix.Habitus.Geometry;
using System;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	/// <summary>Catalog symbol definition for Type 79..[38][49]</summary>
	public class Type79_34 : DralavikHangerComponentSymbolDefinitionWeight
	{
		#region Catalog symbol definition properties

		public override string DravarixDralavikTypeCaption => "Type 79..[38][49]";

		#endregion

		#region Catalog symbol definition methods

		/// <inheritdoc />
		/// <remarks>Special handling, depending on part number and orientation.</remarks>
		public override DralavikHangerComponentSymbolDefinition.OriginPositions OriginPosition(string PartNo, int Ori)
		{
			// Part numbers whose sixth character is "4" invert the mapping: orientation 0 gives
			// Bottom instead of Top, and any other orientation gives Top.
			return Is79xxx4(PartNo)
				? Ori switch
				{
					0 => DralavikHangerComponentSymbolDefinition.OriginPositions.Bottom,
					_ => DralavikHangerComponentSymbolDefinition.OriginPositions.Top,
				}
				: Ori switch
				{
					0 => DralavikHangerComponentSymbolDefinition.OriginPositions.Top,
					_ => DralavikHangerComponentSymbolDefinition.OriginPositions.Bottom,
				};
		}

		/// <summary>Determines if the specified part number is a Type 79..9 4 with "additional length".</summary>
		/// <param name="PartNo">The part number.</param>
		/// <returns>true, for Type 79..9 4 with "additional length", else false</returns>
		private static bool Is79xxx4(string PartNo) => PartNo!.Length > 5 ? PartNo.Substring(5, 1) is "4" : false;

		/// <inheritdoc/>
		/// <remarks>Special handling for Type 79..9 4 "additional length".</remarks>
		public override Anchor LocalAnchor(Dravarix.Habitus.Model.Catalogs.ConstructionPart ConstructionPart)
		{
			// The cast throws if the part is not a Construction; a null Name fails in Is79xxx4.
			string? Name = ((Dravarix.Habitus.Model.Catalogs.Construction)ConstructionPart).Name;

			// For the "4" variant the anchor is shifted down by the part's own Z position, so the
			// origin ends up at Z zero; other variants anchor at the origin. Both share the same
			// orientation.
			return Is79xxx4(Name)
				? new Anchor(new System.Windows.Media.Media3D.Point3D(0, 0, -((Dravarix.Habitus.Model.Catalogs.Construction)ConstructionPart).Position.Z), Dravarix.Habitus.Geometry.Orientation.FromXAndAdjustedY(new System.Windows.Media.Media3D.Vector3D(0, 1, 0), new System.Windows.Media.Media3D.Vector3D(-1, 0, 0)))
				: new Anchor(new System.Windows.Media.Media3D.Point3D(0, 0, 0), Dravarix.Habitus.Geometry.Orientation.FromXAndAdjustedY(new System.Windows.Media.Media3D.Vector3D(0, 1, 0), new System.Windows.Media.Media3D.Vector3D(-1, 0, 0)));
		}

		#endregion
	}
}
