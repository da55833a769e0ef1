/*
 * Checks CatalogsInfo, which maps a support's catalogue and kind to a Smart3D catalogue path and
 * maps a part to its Smart3D part number.
 */
using DRALAVIK.S3D;
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;
using Xunit;

namespace DRALAVIK.Tests.Smart3D
{
    public class CatalogsTests
    {
        static ISupport SupportOf(string catalog, string kind)
            => new DRALAVIK.Support.Classes.Support { Catalog = catalog, CatalogKind = kind };

        [Fact]
        public void CatalogPath_ReadsTheEmbeddedCatalogue_AndEndsInTwoSeparators()
        {
            ISupport support = SupportOf("2025", "MN");

            // For 2025 MN the path names the V3 catalogue folder and the kind.
            Assert.Equal(@"Hangers and Supports\DRALAVIK V3\MN\\", CatalogsInfo.S3dCatalogPath(in support));
        }

        [Fact]
        public void PartNumber_FollowsTheCatalogueRules()
        {
            ISupport v3 = SupportOf("2020", "MS");
            ISupport old = SupportOf("2010", "MS");
            var part = new Part { PartNo = "1234", DB_Width = 150.5 };
            var spring = new Part { PartNo = "4012", OrderPartNo = "4012 17-GS", DB_Width = double.NaN };
            var ring = new Part { PartNo = "7812", DB_Width = 80 };

            Assert.Equal("1234", CatalogsInfo.S3dPartNumber(in v3, part));
            // For catalogue 2010 the rounded database width is appended, so 150.5 gives 1234_151,
            // while 2020 keeps 1234 bare.
            Assert.Equal("1234_151", CatalogsInfo.S3dPartNumber(in old, part));
            // With a NaN width the order part number is used as it stands, and the ring with a
            // width of 80 keeps its bare part number.
            Assert.Equal("4012 17-GS", CatalogsInfo.S3dPartNumber(in old, spring));
            Assert.Equal("7812", CatalogsInfo.S3dPartNumber(in old, ring));
        }

        [Fact]
        public void CatalogPath_OfACatalogueNotConfigured_IsEmpty()
        {
            ISupport support = SupportOf("1999", "MN");

            // A catalogue with no entry gives an empty path, not an exception.
            Assert.Equal("", CatalogsInfo.S3dCatalogPath(in support));
        }
    }
}
