// Stand-in for the Tekla Structures Open API (assembly Tekla.Structures.Catalogs): only the members this repo calls.
using System.Collections.Generic;
using System.IO;
using Tekla.Structures.Model;

namespace Tekla.Structures.Catalogs
{
    /// <summary>The catalogs of the open model.</summary>
    public class CatalogHandler
    {
        internal static readonly List<MaterialItem> Materials = new List<MaterialItem>();

        public bool GetConnectionStatus() => ModelDatabase.Current != null;

        public MaterialItemEnumerator GetMaterialItems() => new MaterialItemEnumerator(new List<MaterialItem>(Materials));
    }

    public class MaterialItemEnumerator
    {
        private readonly List<MaterialItem> items;
        private int index = -1;

        internal MaterialItemEnumerator(List<MaterialItem> items) { this.items = items; }

        public MaterialItem Current => index >= 0 && index < items.Count ? items[index] : null;

        public bool MoveNext() => ++index < items.Count;
    }

    public class MaterialItem
    {
        public string MaterialName { get; set; } = string.Empty;

        public bool Insert()
        {
            if (CatalogHandler.Materials.Exists(m => m.MaterialName == MaterialName)) return false;
            CatalogHandler.Materials.Add(this);
            return true;
        }
    }

    /// <summary>A parametric profile of the profile catalog. The catalog knows the profiles whose
    /// definition file <c>&lt;name&gt;.clb</c> lies in the model's ParametricProfiles folder.</summary>
    public class ParametricProfileItem
    {
        internal string Name { get; private set; }

        public bool Select(string profileName)
        {
            var db = ModelDatabase.Current;
            if (db == null || !File.Exists(Path.Combine(db.Path, "ParametricProfiles", profileName + ".clb"))) return false;
            Name = profileName;
            return true;
        }
    }
}
