// Stand-in for the Tekla Structures Open API (assembly Tekla.Structures): only the members this repo calls.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tekla.Structures.Model")]
[assembly: InternalsVisibleTo("Tekla.Structures.Catalogs")]
[assembly: InternalsVisibleTo("DRALAVIK.Tests")]

namespace Tekla.Structures
{
    /// <summary>Identity of an object in the model; 0 until the object is inserted.</summary>
    public class Identifier
    {
        internal int ID { get; set; }

        public bool IsValid() => ID > 0;

        public override string ToString() => ID.ToString();
    }
}
