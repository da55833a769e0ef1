/*
 * Host and port that remote project entries carry and compare.
 */
namespace DRALAVIK.Support.OLE.Project;

public interface IRemoteInfo
{
	string Host { get; set; }
	ushort Port { get; set; }
}
