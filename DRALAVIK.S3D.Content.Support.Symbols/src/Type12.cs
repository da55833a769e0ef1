/*
 * Type12 adds nothing to BaseTypeClass and cannot be derived from.
 */
namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public sealed class Type12 : BaseTypeClass {}
}
