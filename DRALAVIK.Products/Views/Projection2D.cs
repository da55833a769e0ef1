namespace DRALAVIK.Products.Views
{
    /// <summary>The direction a part is viewed from when it is placed as a 2-D drawing.</summary>
    public enum Projection2D
    {
        Unknown,
        Undefined = Unknown,
        Front,
        Rear,
        Left,
        Right,
        Top,
        Bottom,
    }
}
