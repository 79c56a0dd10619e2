/*
 * Keeps a list of mounts, each pairing a file system and a root path within it with a normalized
 * mount path. Each file call resolves its path to the mount with the longest matching mount path,
 * rewrites the path relative to that mount and forwards the call. With no match, it returns null
 * or false, or does nothing.
 */
using System.Collections.Generic;

namespace cynovik
{
	// The virtual file system: file systems mounted at paths, a path opened through the deepest mount above it.
	public class VFS
	{
		public class Node
		{
			public string name;
			public List<Node> children = new List<Node>();

			public Node(string name_)
			{
				name = name_;
			}
		}

		public class MountNode : Node
		{
			public IFileSystem fileSystem;
			public string fsPath;
			public string mountPath;

			public MountNode(IFileSystem fileSystem_, string fsPath_, string mountPath_)
				: base(mountPath_)
			{
				fileSystem = fileSystem_;
				fsPath = fsPath_;
				mountPath = mountPath_;
			}
		}

		/// <summary>
		/// Created on the first GetVFS call.
		/// </summary>
		private static VFS s_VFS;
		private List<MountNode> m_Mounts = new List<MountNode>();

		public static VFS GetVFS()
		{
			if (s_VFS == null)
			{
				s_VFS = new VFS();
			}
			return s_VFS;
		}

		public void Mount(IFileSystem fileSystem, string fsPath, string mountPath)
		{
			// Drops any earlier mount at the same path, so remounting replaces it.
			Unmount(mountPath);
			m_Mounts.Add(new MountNode(fileSystem, fsPath, Path.Normalize(mountPath)));
		}

		public void Unmount(string mountPath)
		{
			string normalized = Path.Normalize(mountPath);
			m_Mounts.RemoveAll(m => m.mountPath == normalized);
		}

		public System.IO.Stream OpenInputStream(string path)
		{
			string fsPath;
			MountNode mount = Resolve(path, out fsPath);
			return mount == null ? null : mount.fileSystem.OpenInputStream(fsPath);
		}

		public System.IO.Stream OpenOutputStream(string path)
		{
			string fsPath;
			MountNode mount = Resolve(path, out fsPath);
			return mount == null ? null : mount.fileSystem.OpenOutputStream(fsPath);
		}

		public bool GetFileInfo(string path, out IFileSystem.FileInfo info)
		{
			string fsPath;
			MountNode mount = Resolve(path, out fsPath);
			if (mount == null)
			{
				// A default info: not a directory, size zero.
				info = new IFileSystem.FileInfo();
				return false;
			}
			return mount.fileSystem.GetFileInfo(fsPath, out info);
		}

		public void ForEach(string path, IFileSystem.FileCallback func)
		{
			string fsPath;
			MountNode mount = Resolve(path, out fsPath);
			if (mount != null)
			{
				mount.fileSystem.ForEach(fsPath, func);
			}
		}

		// Adds a child that a mounted file system lists under an overlaid directory.
		public void OverlayChild(Node parent, MountNode mount, string fsPath, string mountPath, string name)
		{
			// Only the name is used; the child is added as in SplitChild.
			SplitChild(parent, name);
		}

		// Adds a child to a directory node once.
		public void SplitChild(Node node, string name)
		{
			// A name already among the children is skipped, so duplicates never appear.
			foreach (Node child in node.children)
			{
				if (child.name == name)
				{
					return;
				}
			}
			node.children.Add(new Node(name));
		}

		// The deepest mount above the path, and the path within its file system.
		private MountNode Resolve(string path, out string fsPath)
		{
			string normalized = Path.Normalize(path);
			MountNode best = null;
			foreach (MountNode mount in m_Mounts)
			{
				// The longest mount path wins: with mounts at / and /data, /data/a.txt resolves to
				// /data.
				if (IsUnder(normalized, mount.mountPath) && (best == null || mount.mountPath.Length > best.mountPath.Length))
				{
					best = mount;
				}
			}
			fsPath = null;
			if (best != null)
			{
				// Strips the mount path and leading slashes, so /data/a.txt under /data leaves
				// a.txt; this is joined onto the mount's file system path unless that path is
				// empty.
				string rest = normalized.Substring(best.mountPath.Length).TrimStart('/');
				fsPath = best.fsPath.Length == 0 ? rest : Path.Join(best.fsPath, rest);
			}
			return best;
		}

		private static bool IsUnder(string path, string mountPath)
		{
			// A root or empty mount path matches every path.
			if (mountPath == "/" || mountPath.Length == 0)
			{
				return true;
			}
			// Requires a slash after the prefix, so a mount at /data does not match /database.
			return path == mountPath || path.StartsWith(mountPath + "/");
		}
	}
}
