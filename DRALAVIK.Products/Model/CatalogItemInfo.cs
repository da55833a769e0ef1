using Dravarix.Dralavik.Constructor;

namespace DRALAVIK.Products.Model
{
    /// <summary>A part chosen from the catalogue.</summary>
    public class CatalogItemInfo
    {
        public CatalogItemInfo(IDralavikPart dralavikPart, object product)
        {
            DralavikPart = dralavikPart;
            Product = product;
        }

        /// <summary>The part number; block and file names come from it.</summary>
        public string Name => DralavikPart.Caption;
        public IDralavikPart DralavikPart { get; }
        /// <summary>The product (part type) the part comes from.</summary>
        public object Product { get; }

        public override string ToString() => Name;
    }
}
