/*
 * Copies one OLE part into a library Part. Width is taken only when the part needs it, and then
 * the smaller of the two reported widths is preferred. Otherwise the width is NaN, except for
 * parts whose number starts with "40" and whose order number carries a -GS or -GW code.
 */
namespace DRALAVIK.Support.OLE
{
	internal class Part : DRALAVIK.Support.Classes.Part
	{
		public Part(DRALAVIK.LICAD.COM.Interop.Interfaces.IOlePart olePart)
		{
			this.PartNo = olePart.PartNo;
			this.E_Dim = olePart.E_Dim;
			this.Description = olePart.Description;
			this.Dimension = olePart.Dimension;
			this.OrderPartNo = olePart.OrderPartNo;
			this.Weight = olePart.Weight;
			this.Material = olePart.Material;
			this.No = olePart.No;
			this.Ori = olePart.L3D_KIPP;
			this.Rot90 = olePart.L3D_DREH90;
			this.BotCon = olePart.L3D_UANSCHL;
			if (this.NeedsWidth)
			{
				// Bei SB-NR: 405843 ist Brt 120 falsch, da die RG dieser Konsole eine LXE ist bei 18.3.40
				double dblWidthOrg = System.Math.Min(olePart.L3D_BRT, olePart.Width);
				// With L3D_BRT 0 and Width 120 the minimum is 0, which is not above 1, so the
				// maximum 120 is used; with 100 and 120 the width is 100.
				this.Width = dblWidthOrg > 1 ? dblWidthOrg : System.Math.Max(olePart.L3D_BRT, olePart.Width);
				this.DB_Width = olePart.DB_Width;
			}
			else
			{
				this.Width = double.NaN;
				this.DB_Width = double.NaN; 
				// Bei Diilatierten Konsolen ist die Breite in der Catalog Part ID festgelegt
				if (PartNo.Substring(0, 2).Equals("40"))
				{
					// The length check keeps Substring(6, 3) inside the string; characters 6 to 8
					// are upper-cased and compared.
					if (OrderPartNo.Length >= 9)
					{
						string strQual = OrderPartNo.Substring(6, 3).ToUpperInvariant();
						if (strQual.Equals("-GS") || strQual.Equals("-GW")) // 40-181356-GS600 
						{
							this.Width = olePart.Width;
						}
					}
				}
			}
			this.PipeDiameter = olePart.L3D_ROHR;
			this.Position = new DRALAVIK.Support.Classes.Point(olePart.L3D_X, olePart.L3D_Y, olePart.L3D_Z);
			this.Offset3DFromPipeCenter = new Point(olePart.Position);
			// The OLE part itself provides the three axes of its coordinate system.
			this.CoorSys = new DRALAVIK.Support.OLE.CoorSys(olePart);
			this.Preset = olePart.Preset;
			this.Length = olePart.Length;
			this.ActTrvl = olePart.ActTrvl;
			this.WithLug = olePart.WithLug;
		}
	}
}
