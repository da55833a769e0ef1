/*
 * Supplies the adjustable inputs of a clamp-based hanger component. The inputs from the base
 * definition are kept whenever it returns any. Only a null or empty result is replaced, by a
 * single distance input captioned E. That input is built from the clamp table row whose Typ equals
 * the catalog part caption. It starts at the row's E_1, ranges from E_1 up to the largest of E_1
 * through E_8, and CloneWith gives copies that carry a new value and new bounds.
 */
using System.Collections.Generic;
using System.Linq;
using Dravarix.Dralavik.Constructor.SingleParts;
using Ingr.SP3D.Common.Middle;
using DRALAVIK.S3D.Content.Support.Symbols.Data;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
    public abstract class DralavikHangerComponentSymbolDefinitionTyp36 : DralavikHangerComponentSymbolDefinition
    {
        internal override IEnumerable<IParameter> CreateDravarixParameters(BusinessObject PartOccurrence)
        {
            var invalues = base.CreateDravarixParameters(PartOccurrence);

            // A null result and an empty sequence are both replaced. Any non-empty base result is
            // returned unchanged, so the E input is only a fallback.
            if(invalues == null || invalues.Count() == 0)
            {
                invalues = new List<IParameter>() { new Typ36Parameter(DravarixCatalogPart.Caption) };
            }

            return invalues;
        }

        internal class Typ36Parameter : IParameter
        {
            private readonly Data.Typ36 CurrentClampData;
            private readonly double? _Min;
            private readonly double? _Max;

            /// <summary>
            /// Only CloneWith calls this constructor. CurrentClampData stays null on these copies,
            /// and any bound left null reads as 0 through Min and Max.
            /// </summary>
            private Typ36Parameter(double value, double? min = null, double? max = null)
            {
                Value = value;
                _Min = min;
                _Max = max;
            }

            public Typ36Parameter(string PartNumber)
            {
                // First throws InvalidOperationException when no table row has this Typ, so an
                // unknown part number stops parameter creation here.
                CurrentClampData = DRALAVIK.S3D.Content.Support.Symbols.Data.Clamps.Typ36.First(f => f.Typ == PartNumber);

                Value = CurrentClampData.E_1;
                _Min = CurrentClampData.E_1;
                // Takes the maximum of the eight E columns. For example, 80, 120, 100 and five
                // zeros give 120. Min stays at E_1 even when a later column is smaller.
                _Max = MathExt.MaxValue(CurrentClampData.E_1, CurrentClampData.E_2, CurrentClampData.E_3, CurrentClampData.E_4, CurrentClampData.E_5, CurrentClampData.E_6, CurrentClampData.E_7, CurrentClampData.E_8);
            }

            public string Caption { get => "E"; }
            public ParameterType Type { get => ParameterType.Distance; }

            public double Value { get; }
            public double Min { get => _Min ?? 0; }
            public double Max { get => _Max ?? 0; }

            public IParameter CloneWith(double value, double? min = null, double? max = null)
            {
                return new Typ36Parameter(value, min, max);
            }
        }
    }
}
