using System;
using System.Reflection;
using DRALAVIK.Products.Model;

namespace DRALAVIK.MicroStation.AddIn.Extensions
{
    static class IbwCatalogItemInfoExtension
    {
        /// <summary>
        /// Get the key of the catalog item
        /// </summary>
        /// <param name="Part">CatalogItemInfo holding the catalog item info</param>
        /// <returns>Key of the catalog item</returns>
        public static string GetProductKey(this CatalogItemInfo Part)
        {
            try
            {
                // Key is read by reflection from the runtime type, public or non-public, so no
                // compile-time type is needed.
                return Part.Product.GetType().GetProperty("Key", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(Part.Product).ToString();
            }
            catch (Exception)
            {
                // A null Part or Product, a missing Key, or a null Key value all end here and
                // return "xx".
                return "xx";
            }
        }
    }
}
