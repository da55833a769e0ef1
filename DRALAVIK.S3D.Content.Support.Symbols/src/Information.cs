namespace DRALAVIK.S3D.Content.Support.Symbols
{
    using System.Collections.Generic;
    using System.Linq;
    using System;
    using Dravarix.Dralavik.Constructor.SingleParts;
    using Dravarix.Dralavik.Constructor;

    /// <summary>
    /// A static class containing utility methods for retrieving information about DRALAVIK support system types and parts.
    /// </summary>
    public static class Information
    {
        /// <summary>
        /// Returns a collection of LiDravarixTypesInfo objects containing information about the DRALAVIK support system types and parts.
        /// </summary>
        /// <returns>A collection of LiDravarixTypesInfo objects.</returns>
        public static IEnumerable<LiDravarixTypesInfo> GetTypesInformation()
        {
            // Each call rescans the assembly and creates one instance of every matching symbol
            // class.
            return GetPartTypeList().Select(d => new LiDravarixTypesInfo(d.Item1, d.Item2, d.Item3));
        }

        public class LiDravarixTypesInfo
        {
            internal LiDravarixTypesInfo(string ClassName, string DravarixCaption, string Filter)
            {
                this.ClassName = ClassName;
                this.DravarixCaption = DravarixCaption;
                this.Filter = Filter;
            }

            public string ClassName { get; }

            public string DravarixCaption { get; }

            public string Filter { get; }
        }

        /// <summary>
        /// Returns a list of tuples containing the type name, the Dravarix Dralavik type caption and the type filter for each DRALAVIK support system part type.
        /// </summary>
        /// <returns>A list of tuples containing the type name, the Dravarix Dralavik type caption and the type filter.</returns>
        public static List<Tuple<string, string, string>> GetPartTypeList()
        {
            // Only the assembly that holds this class is scanned, so symbol classes in other
            // assemblies are never listed.
            List<Type> types = Type.GetType("DRALAVIK.S3D.Content.Support.Symbols.Information").Assembly.GetTypes().ToList();

            // Only classes whose name starts with "Type" and that derive from
            // DralavikHangerComponentSymbolDefinition are listed. Each one is instantiated below,
            // so it needs a public parameterless constructor.
            var typesList = from Type t in types where t.Name.StartsWith("Type") && t.IsSubclassOf(typeof(DralavikHangerComponentSymbolDefinition)) select t;
            var list = new List<Tuple<string, string, string>>();
            foreach (var type in typesList)
            {
                var instance = (DralavikHangerComponentSymbolDefinition)Activator.CreateInstance(type);

                // Only classes implementing IDravarixDralavikTypeFilter supply a filter. All others
                // get an empty string.
                Type interfaceType = type.GetInterface("IDravarixDralavikTypeFilter");
                string str = "";

                if (interfaceType != null)
                {
                    str = instance != null ? ((IDravarixDralavikTypeFilter)instance).DravarixDralavikTypeFilter : "";
                }

                // A null caption becomes an empty string, so no tuple field is null.
                list.Add(new Tuple<string, string, string>(type.Name, instance?.DravarixDralavikTypeCaption ?? "", str));
            }

            return list;
        }

        public sealed class DralavikTypePartLink
        {
            internal DralavikTypePartLink(IDralavikType Type, IDralavikPart Part)
            {
                type = Type;
                part = Part;
            }

            public IDralavikType type { get; }

            public IDralavikPart part { get; }

            public override string ToString()
            {
                // For example, type "A" and part "B" give "A : B".
                return type.Caption + " : " + part.Caption;
            }
        }

        /// <summary>
        /// Returns the first type having a part whose caption equals PartNo exactly (ordinal,
        /// case-sensitive). Returns null when no part matches.
        /// </summary>
        public static DralavikTypePartLink GetDralavikTypePartLink(string PartNo)
        {
            var result =
                from type in Constructor.AllTypes
                let part = type.Parts.FirstOrDefault(p => p.Caption.Equals(PartNo))
                where part != null
                select new DralavikTypePartLink(type, part);
            return result.Where(t => t != null).FirstOrDefault();
        }

        public static CatalogPartData CatalogPartDataFor(string PartNo)
        {
            return new CatalogPartData(PartNo);
        }

        public class CatalogPartData
        {
            public CatalogPartData(string PartNo)
            {
                this.PartNo = PartNo;
                TypeAndPartInfo = GetDralavikTypePartLink(PartNo);
                // Matches the part's type caption to a symbol class caption. The result is null
                // when no part was found or no class has that caption.
                DravarixTypesInfo = (TypeAndPartInfo == null) ? null : GetTypesInformation().FirstOrDefault(t => t.DravarixCaption.Equals(TypeAndPartInfo.type.Caption));
            }
            public string PartNo { get; }
            public DralavikTypePartLink TypeAndPartInfo { get; }
            public LiDravarixTypesInfo DravarixTypesInfo { get; }
        }
    }
}
