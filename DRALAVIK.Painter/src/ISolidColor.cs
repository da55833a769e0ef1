/*
 * Color whose RGB value counts only while IsValid is true.
 */
namespace DRALAVIK.Painter
{
    public interface ISolidColor
    {
        bool IsValid { get; }
        int RGB { get; }
    }
}
