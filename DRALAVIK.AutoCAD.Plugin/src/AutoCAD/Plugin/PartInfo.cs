/*
 * Builds a dimension record for a part, taken from a placed IPart matched against the Constructor
 * catalog, from a caption-keyed parameter list, or from a bare part number. ToString then turns it
 * into an underscore-joined key. Each constructor fills only the nullable fields it can find.
 * Fields left null are left out of the key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Autodesk.AutoCAD.ApplicationServices;

using Dravarix.Dralavik.Constructor;
using Dravarix.Dralavik.Constructor.SingleParts;

using DRALAVIK.Support.Interface;

namespace DRALAVIK.AutoCAD.Plugin
{

   public class PartInfo : IPartInfo
   {
      #region Properties

      public string PartNo { get; private set; }
      public short? Index { get; set; }
	  public double? E { get; set; }
      public double? B { get; set; }
      public double? L { get; set; }
      public double? S { get; set; }
      public double? Z { get; set; }
      public double? Width { get; set; }

      /// <summary>
      /// Set from a positive IPart.Preset in the IPart constructor; in the key it appears as "_BP".
      /// </summary>
      public double? BlockPos { get; set; }
      public bool? UseExtension { get; set; }
      /// <summary>
      /// Appended to the key as-is after an underscore; null or empty adds nothing.
      /// </summary>
      public string TwoD { get; set; }

      #endregion

      public PartInfo(string PartNo)
      {
         this.PartNo = PartNo;
	  }

      public PartInfo(IPart part)
      {
         if (part != null)
         {
            PartNo = part.PartNo;

            // The catalog match on Caption is exact and case-sensitive against the part number.
            var p = Constructor.AllTypes.SelectMany(t => t.Parts).FirstOrDefault(p => p.Caption.Equals(PartNo));

            if (p == null)
            {
               try
               {
                  string pn;

                  pn = part.OrderPartNo;
                  // With no dash, pn stays the full OrderPartNo and is looked up unchanged.
                  if (pn != null && pn.Contains("-"))
                  {
                     // Drops the last dash-separated segment, e.g. "A-B-C" becomes "A-B".
                     pn = string.Join("-", part.OrderPartNo.Split('-').Reverse().Skip(1).Reverse().ToArray());
			      }

                  p = Constructor.AllTypes.SelectMany(t => t.Parts).FirstOrDefault(p => p.Caption.Equals(pn));

                  // PartNo is replaced only when the shortened order number is found in the
                  // catalog; otherwise the IPart's own number stays.
                  if (p != null)
                     PartNo = pn;
               }
               catch (Exception ex)
               {
                  GlobalFunctions.LogAndPrint("Part " + PartNo + " not available: " + ex.Message);
               }
            }

            // E_Dim is used only when a catalog part was found, and lands in exactly one field. A
            // parameter captioned "E" wins over "L", and "L" wins over any Manipulator-type
            // parameter.
            if (p != null)
            {

               var p_e = p.Parameters;
               if (p_e.Select(e => e.Caption).Contains("E"))
               {
                  /* Normale E-Maße */
                  E = part.E_Dim;
               }
               else if (p_e.Select(e => e.Caption).Contains("L"))
               {
                  /* Einseitige L-Maße */
                  L = part.E_Dim;
               }
               else if (p_e.Select(e => e.Type).Contains(ParameterType.Manipulator))
               {
                  /* Unbekannte E-Maße */
                  E = part.E_Dim;
               }

            }

            // A positive Width overrides any L set from E_Dim just above.
            if (0 < part.Width)
               L = part.Width;

            // NaN and values of zero or below leave BlockPos null.
            if (!double.IsNaN(part.Preset))
            {
               if (0 < part.Preset)
                  BlockPos = part.Preset;
            }
         }
      }

      public PartInfo(string PartNo, IEnumerable<IParameter> parameters)
      {
         this.PartNo = PartNo;

         Init(parameters);
      }

      /// <summary>
      /// E, L, Z and Width match their captions case-sensitively, while B and S ignore case, and S
      /// also accepts "WEG S". A missing caption leaves the field null.
      /// </summary>
      private void Init(IEnumerable<IParameter> parameters)
      {
         E       = parameters.FirstOrDefault(p => p.Caption.Equals("E"))?.Value;
         L       = parameters.FirstOrDefault(p => p.Caption.Equals("L"))?.Value;
         B       = parameters.FirstOrDefault(p => p.Caption.ToUpperInvariant().Equals("B"))?.Value;
         S       = parameters.FirstOrDefault(p => p.Caption.ToUpperInvariant().Equals("S") ||
                                                  p.Caption.ToUpperInvariant().Equals("WEG S"))?.Value;
         Z       = parameters.FirstOrDefault(p => p.Caption.Equals("Z"))?.Value;
         Width   = parameters.FirstOrDefault(p => p.Caption.Equals("Width"))?.Value;
         // Only the first Manipulator-type parameter counts; a positive value means true, zero or
         // negative means false, and no such parameter leaves UseExtension null.
         var ext = parameters.FirstOrDefault(p => p.Type == ParameterType.Manipulator)?.Value;

         if (ext.HasValue)
            UseExtension = (ext.Value > 0 ? true : false);
      }

      /// <summary>
      /// Fields are appended in a fixed order, each with a prefix. Numbers use current-culture
      /// formatting. For example, PartNo "X" with E=100 and Index=2 gives "X_E100_I2".
      /// </summary>
      public override string ToString()
      {
         var sb = new StringBuilder();

         sb.Append($"{PartNo}"            );

         if (E       .HasValue           ) sb.Append($"_E{E}"                  );
         if (B       .HasValue           ) sb.Append($"_B{B}"                  );
         if (L       .HasValue           ) sb.Append($"_L{L}"                  );
         if (S       .HasValue           ) sb.Append($"_S{S}"                  );
         if (Z       .HasValue           ) sb.Append($"_Z{Z}"                  );
         if (Width   .HasValue           ) sb.Append($"_W{Width}"              );
         if (BlockPos.HasValue           ) sb.Append($"_BP{BlockPos}"          );
         if (Index.HasValue              ) sb.Append($"_I{Index}"              );
         // A false UseExtension adds nothing, so it gives the same key as null.
         if (UseExtension.HasValue &&
             UseExtension.Value          ) sb.Append($"_EXT"                   );

         if (!string.IsNullOrEmpty(TwoD)) { sb.Append($"_{TwoD}"); }

         return sb.ToString();
      }
   }

}
