using System;
using System.Text;
using System.IO;
using cynovik;

namespace cynovik
{
	// Slightly Unixy path utility class.
	public class Path
	{
		// Joins two path components.
		public static string Join(string path1, string path2)
		{
			// result is a shared static builder, cleared on each call. For example, "a" and "b"
			// give "a/b", "a/" and "/b" give "a/b", and "" and "b" give "b", since an empty first
			// part adds no separator.
			result.Length = 0;
			bool first = path1.Length > 0 && path1[path1.Length-1] == '/';
			bool second = path2.Length > 0 && path2[0] == '/';
			result.Append(path1);
			if (!first && !second && path1 != "") {
				result.Append('/');
			} else if (first && second) {
				--result.Length; // '/'
			}
			result.Append(path2);
			return result.ToString();
		}
		
		// Returns the parent of a path; the final file or directory in the path is discarded.
		public static string Parent(string path)
		{
			// Deal with annoying trailing '/' characters.
			int index;
			// Parent("a/b/") is "a", Parent("/a") is "/", Parent("a") is "" and Parent("/") is
			// "/".
			if (path.Length > 0 && path[path.Length-1] == '/') {
				if (path.Length > 1) {
					// Find the second last directory separator.
					index = path.LastIndexOf('/', path.Length-2);
				} else {
					// The path is the root, which has no parent.
					return path;
				}
			} else {
				// Find the final directory separator.
				index = path.LastIndexOf('/');
			}

			if (index == -1) {
				return "";
			}
			if (index == 0) {
				// The parent is the root.
				return "/";
			}

			return path.Substring(0, index);
		}
		
		// Return the final file or directory in a path.
		public static string Filename(string path)
		{
			// Find the final directory separator.
			int index = path.LastIndexOf('/');
			if (index == -1) {
				// Only a filename -> the filename.
				return path;
			}
			
			// Return the full filename.
			return path.Substring(index+1);
		}
		
		// Return the base filename (no extension) of the final file or directory in a path.
		public static string Basefilename(string path)
		{
			// Get the filename.
			int index = path.LastIndexOf('/');
			string filename = index == -1 ? path : path.Substring(index+1);
			
			// Strip any extensions from the end.
			index = filename.IndexOf('.');
			// The cut is at the first '.', so "dir/a.tar.gz" gives "a", unlike Basename, which
			// cuts at the last one.
			if (index == -1) {
				return filename;
			}
			
			return filename.Substring(0, index);
		}

		// Return all but the final extension from a filename.
		// Hmm, not so great because it assumes single extension with
		// the last '.' as the extension separator.  But it works for our content.
		public static string Basename(string path)
		{
			// Find the final file extension separator.
			int index = path.LastIndexOf('.');
			if (index == -1) {
				// There is no extension.
				return path;
			}

			// Return the path with the extension removed.
			return path.Substring(0, index);
		}
		
		// Return the final file extension of a filename.
		public static string Extension(string path)
		{
			// Find the final file extension separator.
			int index = path.LastIndexOf('.');
			// The extension keeps its dot: "a.txt" gives ".txt".
			if (index == -1) {
				// There is no extension.
				return "";
			}
			
			// Return the extension.
			return path.Substring(index);
		}
		
		// Normalize a path.
		//
		// The normalized path has:
		// - Removed all '.' components.
		// - Subdirectories collapsed by '..' separators.
		//
		public static string Normalize(string path)
		{
			// Iterate over the path components collapsing any
			// parent component separators.
			PathComponentIterator iter = new PathComponentIterator(path);
			string result = "";
			if (IsAbsolute(path)) {
				result = "/";
			}
			while (iter.HasNext()) {
				string next = iter.Next();
				// A ".." above the start is dropped, so "a/../../b" gives "b" and "/.." gives "/".
				// Empty components from "//" vanish because Join folds the doubled separator.
				if (next == "..") {
					result = Path.Parent(result);
				} else if (next != ".") {
					result = Path.Join(result, next);
				}
			}
			
			return result;
		}

		public static string Variant(string path, string variant)
		{
			// Inserts "~variant" before the last '.', so Variant("img.png", "hd") gives
			// "img~hd.png". The path must contain a '.'; with none, Substring gets -1 and throws
			// ArgumentOutOfRangeException.
			string result = "";
			int index = path.LastIndexOf('.');
			result += path.Substring(0, index);
			result += "~" + variant;
			result += path.Substring(index);
			return result;
		}
		
		public static bool IsAbsolute(string path)
		{
			return path.Length > 0 && path[0] == '/';
		}

		public static bool IsRelative(string path)
		{
			return !Path.IsAbsolute(path);
		}

		static StringBuilder result = new StringBuilder(256);
		
		// Make a path relative to path is relative to.
		// e.g. Relative('/usr/local/bin', '/usr/local') -> 'bin'
		//       Relative('/usr/local/bin', '/usr/local/bin/..') -> 'bin'
		//       Relative('/usr/local/bin', '/usr/local/share') -> '../bin'
		//       Relative('/usr/local/bin', '/usr/share') -> '../local/bin'
		//       Relative('/usr/local/bin', '/home/me') -> '../../usr/local/bin'
		//       Relative('/usr/local/bin', '') -> ''
		//       Relative('bin', '/usr/local') -> ''
		//       Relative('bin', 'local') -> '../bin'
		//       Relative('bin', '') -> 'bin'
		public static string Relative(string path, string basePath)
		{
			string path0 = Normalize(path);
			string base0 = Normalize(basePath);
			
			bool pathIsAbsolute = IsAbsolute(path0);
			bool baseIsAbsolute = IsAbsolute(base0);
			if ((pathIsAbsolute && !baseIsAbsolute)
			|| (!pathIsAbsolute && baseIsAbsolute)) {
				// You can't express this cross-directory.
				return "";
			}
			
			// Iterate over each path component until the first
			// not-equal components.
			PathComponentIterator pathIter = new PathComponentIterator(path0);
			PathComponentIterator baseIter = new PathComponentIterator(base0);
			string result = "";
			string pending = null;
			while (pathIter.HasNext() && baseIter.HasNext()) {
				string pathComp = pathIter.Next();
				string baseComp = baseIter.Next();
				// The first differing component costs one "..", each remaining base component
				// another, and then the rest of path follows. For "/a/b" against "/a/c/d" the
				// result is "../../b".
				if (pathComp != baseComp) {
					result = Path.Join(result, "..");
					pending = pathComp;
					break;
				}
			}
			while (baseIter.HasNext()) {
				result = Path.Join(result, "..");
				baseIter.Next();
			}
			if (pending != null) {
				result = Path.Join(result, pending);
			}
			while (pathIter.HasNext()) {
				result = Path.Join(result, pathIter.Next());
			}
			return result;
		}
	}

	// Iterator over path components.
	public class PathComponentIterator
	{
		private string m_Path;
		private int m_Pos;
		
		public PathComponentIterator(string path)
		{
			m_Path = path;
			m_Pos = 0;
			// Only one leading '/' is skipped, so absolute and relative paths yield the same
			// components.
			if (path.Length > 0 && path[0] == '/') {
				++m_Pos;
			}
		}
		
		public bool HasNext()
		{
			return m_Pos < m_Path.Length;
		}
		
		/// <summary>
		/// A doubled '/' yields an empty component, while a trailing '/' yields none, because m_Pos
		/// then equals the length.
		/// </summary>
		public string Next()
		{
			int sep = m_Path.IndexOf('/', m_Pos);
			if (sep == -1) {
				sep = m_Path.Length;
			}
			string result = m_Path.Substring(m_Pos, sep - m_Pos);
			m_Pos = sep + 1;
			return result;
		}
	}
}
