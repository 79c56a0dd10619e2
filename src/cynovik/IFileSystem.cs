/*
 * Declares the operations a mounted file system must provide; VFS resolves a path to a mount and
 * hands these calls the path within that file system.
 */
namespace cynovik
{
	// A file system that the VFS mounts.
	public abstract class IFileSystem
	{
		public struct FileInfo
		{
			public bool isDirectory;
			public int size;
		}

		public delegate void FileCallback(string name);

		public abstract System.IO.Stream OpenInputStream(string path);
		public abstract System.IO.Stream OpenOutputStream(string path);
		public abstract bool GetFileInfo(string path, out FileInfo info);
		public abstract void ForEach(string path, FileCallback func);
		public abstract void ForEachOverlayChild(VFS vfs, string fsPath, VFS.Node parent, VFS.MountNode mount, string fsPath2, string mountPath);
		public abstract void ForEachSplitChild(VFS vfs, string fsPath, VFS.Node node);
	}
}
