// Stand-in for MicroStation's API (Bentley.ECObjects): only what this product names; a property value keeps
// what is written to it.
namespace Bentley.ECObjects.Instance
{
    /// <summary>One property of an item instance.</summary>
    public class PropertyValue
    {
        public string StringValue { get; set; }
        public double DoubleValue { get; set; }
    }
}

namespace Bentley.ECObjects.Schema
{
    /// <summary>The product imports this namespace without using a type from it.</summary>
    public class ECSchema
    {
    }
}
