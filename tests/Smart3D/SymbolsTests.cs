/*
 * Tests the Type33 and Type36 symbol classes and the part lookup in Information. Each occurrence
 * is tied to its catalog part by a "madeFrom" relation, so BOMDescription and EvaluateWeightCG can
 * read catalog values such as PartDescription, L_MIN and the weights. Occurrence lengths are held
 * in metres and appear in the BOM text in millimetres. A description set on the occurrence
 * replaces the part's own description.
 */
using DRALAVIK.S3D.Content.Support.Symbols;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.ReferenceData.Middle;
using Ingr.SP3D.Support.Middle;
using Xunit;

namespace DRALAVIK.Tests.Smart3D
{
    public class SymbolsTests
    {
        /// <summary>An occurrence of the catalog part, as the host relates them ("madeFrom").</summary>
        static SupportComponent OccurrenceOf(Part part)
        {
            var occurrence = new SupportComponent();
            // Uses the role name "part". Without this relation the occurrence has no catalog part,
            // as the undefined-part test shows.
            new RelationCollection("madeFrom", "part", occurrence, part);
            return occurrence;
        }

        [Fact]
        public void BOMDescription_NamesThePart_AndItsParametersInMillimetres()
        {
            var occurrence = OccurrenceOf(new Part { PartDescription = "Threaded rod M12" });
            // An L of 0.25 appears as 250 in the description, so the value is scaled by 1000.
            occurrence.SetPropertyValue(new PropertyValueDouble("IJOAHgrLSV3_Type33", "L", 0.25));

            Assert.Equal("Threaded rod M12 (L = 250)", new Type33().BOMDescription(occurrence));

            // LiPartDescription on the occurrence takes precedence over the part's
            // PartDescription. The parameter text stays the same.
            occurrence.SetPropertyValue(new PropertyValueString("IJOAHgrLSV3_Plugin", "LiPartDescription", "Rod from LICAD"));
            Assert.Equal("Rod from LICAD (L = 250)", new Type33().BOMDescription(occurrence));
        }

        [Fact]
        public void BOMDescription_MarksMissingValues_AndUndefinedParts()
        {
            // With no part and no L, the name becomes "<undefined>" and the value becomes a fixed
            // placeholder instead of an exception.
            Assert.Equal("<undefined> (L = <can not get value>)", new Type33().BOMDescription(new SupportComponent()));
        }

        [Fact]
        public void Weight_IsDryWeightPlusWeightPerLengthBeyondTheMinimum()
        {
            var part = new Part();
            part.SetPropertyValue(new PropertyValueDouble("IJUAHgrLSV3_Type33", "L_MIN", 0.1));
            part.SetPropertyValue(new PropertyValueDouble("IJCatalogWtAndCG", "DryWeight", 2.0));
            // WaterWeight's 5.0 is the per-length value in the expected results below.
            part.SetPropertyValue(new PropertyValueDouble("IJCatalogWtAndCG", "WaterWeight", 5.0));
            var occurrence = OccurrenceOf(part);
            occurrence.SetPropertyValue(new PropertyValueDouble("IJOAHgrLSV3_Type33", "L", 0.3));

            new Type33().EvaluateWeightCG(occurrence);
            // 2.0 + 5.0 × (0.3 − 0.1) = 3.0. The 9 is the number of decimal places compared, which
            // absorbs floating-point error.
            Assert.Equal(3.0, occurrence.Weight, 9);

            part.SetPropertyValue(new PropertyValueDouble("IJCatalogWtAndCG", "DryWeight", 0.0));
            new Type33().EvaluateWeightCG(occurrence);
            // With DryWeight 0 the expected 1.5 equals 5.0 × 0.3, the per-length value over the
            // full L rather than only the length beyond L_MIN.
            Assert.Equal(1.5, occurrence.Weight, 9);
        }

        [Fact]
        public void CatalogPartData_FindsTheSymbolClassOfALicadPartNumber()
        {
            // A known number yields type info naming the class. An unknown number still yields a
            // result object, but with null DravarixTypesInfo.
            Assert.Equal("Type36", Information.CatalogPartDataFor("360311").DravarixTypesInfo.ClassName);
            Assert.Null(Information.CatalogPartDataFor("no such part").DravarixTypesInfo);

            // Builds an instance of the class that the lookup found for the same part number.
            var symbol = DralavikHangerComponentSymbolDefinition.CreatePartFromPartNo("360311");
            Assert.IsType<Type36>(symbol);
            Assert.Equal(DralavikHangerComponentSymbolDefinition.OriginPositions.DB, symbol.OriginPosition("360311", 0));
        }
    }
}
