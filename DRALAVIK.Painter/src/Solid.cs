namespace DRALAVIK.Painter
{
    public interface IGraphic
    {
        string Name { get; }
        void SetColor(string colorName);
        IGraphic? Unite(IGraphic OtherGraphic);
        IGraphic? Subtract(IGraphic OtherGraphic);
        /// <remarks>Should be faster than sequenced uniting of pairs</remarks>
        IGraphic? Combine(IEnumerable<IGraphic> OtherGraphics);
    }

    public class Solid : IDisposable
    {
        #region Properties

        public string Type { get; private set; } // for DEBUG

        public string Name { get; private set; } // for DEBUG

        /// <summary>
        /// Setting the name also pushes it to the element, so a later Unite keeps the colour on the
        /// merged geometry.
        /// </summary>
        public string ColorName { get => colorName; set { colorName = value; Element?.SetColor(colorName); } }
        private string colorName = String.Empty;

        public bool HasValue => Element != null;

        
        public IGraphic? Element { get; private set; } = null; // implementation-specific geometry - at the moment it is ACGE geometry

        public object? SourceData { get; private set; } = null; // !warning : disposable! Some implementations require source data at later stages,
                                                                // e.g. ACGE implementation builds BRep (expensive) upon first Union operation

        public string ConstructionName { get; set; } = string.Empty; // proper NUM

        #endregion
        #region Constructors
        public Solid(string type, string name)
        {
            Type = type;
            Name = name;
        }
        public Solid(string type, string name, IGraphic? element, object? sourceData = null)
        {
            Type = type;
            Name = name;
            Element = element;
            SourceData = sourceData;
        }
        #endregion
        #region Methods
        public override string ToString() { return $"Solid/{Type}({Name ?? String.Empty})"; }

        /// <remarks>Mutate into another value</remarks>
        public Solid Unite(Solid solid)
        {
            Element = Element == null ? solid.Element : solid.Element == null ? Element : Element.Unite(solid.Element);
            return this;
        }
        /// <remarks>Mutate into another value</remarks>
        public Solid Subtract(Solid solid)
        {
            try
            {
                Element = Element?.Subtract(solid.Element);
            }
            catch (Exception)
            {
            }
            return this;
        }
        /// <remarks>Create a new value merging several solids, faster than sequential combining of pairs</remarks>
        public static Solid? Combine(IEnumerable<Solid> solids)
        {
            try
            {
                // One solid is returned as the same object, not a copy; an empty sequence makes
                // First throw, which gives null.
                if (solids.Count() == 1)
                    return solids.First();

                // The first element's Combine receives all elements including itself, and the
                // result is a new "Merged" solid.
                var combinedElement = solids.First()?.Element?.Combine(solids.Select(s => s.Element));
                return new Solid("Merged", "Painter", combinedElement);
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// SourceData is disposed here, so a solid must not be used after Dispose.
        /// </summary>
        public void Dispose()
        {
            Element = null;
            (SourceData as IDisposable)?.Dispose();
            SourceData = null;
            ColorName = string.Empty;
        }
        #endregion
    }
}
