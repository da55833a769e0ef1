/*
 * Type21 uses BaseTypeClass unchanged and adds no members.
 */
namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type21 : BaseTypeClass {}
}
