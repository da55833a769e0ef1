// Stand-in for the Tekla Structures Open API (assembly Tekla.Structures.Datatype): only the members this repo calls.
using System.Collections.Generic;

namespace Tekla.Structures.Datatype
{
    /// <summary>Dialog attribute types.</summary>
    public class String { }

    public class Double { }

    public class Integer { }

    /// <summary>The host's settings (advanced options); the user interface language is "language".</summary>
    public static class Settings
    {
        internal static readonly Dictionary<string, object> Values = new Dictionary<string, object> { { "language", "enu" } };

        public static object GetValue(string name) => Values.TryGetValue(name, out var value) ? value : null;
    }
}
