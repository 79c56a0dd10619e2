/*
 * Resolves serialized asset references to scene objects loaded from M3G files. A reference names a
 * file and a slash-separated path. The file is loaded once through the loader and cached by name,
 * and its first loaded object is taken as the root. FindM3GObject then walks the path from that
 * root one segment at a time through FindM3GObjectChild. An optional filter set with
 * SetAssetFilter can rewrite the file name and path before the cache lookup.
 */
using System;
using System.Collections.Generic;
using microedition.m3g;

namespace cynovik.componentsold {
	public class AssetCollection {
		private const int MESH_CLASS_ID = 14;

		/// <summary>
		/// Receives the collection and the requested file name and path, and must assign the file
		/// name and path actually used.
		/// </summary>
		public delegate void AssetFilterType(AssetCollection ac, string s1, string s2, out string s3, out string s4);
		public AssetCollection(cynovik.m3g.ObjectCache cache) {
			m_Loader = new cynovik.m3g.Loader(cache);
		}
		public void Destructor() {
			m_M3gFiles.Clear();
			m_Loader = null;
		}

		public Object3D GetM3GObject(cynovik.serialization.Object reference) {
			string fileName = reference.GetString("asset");
			string path = reference.GetString("path");
			// Only a single leading slash is stripped, so "/a.m3g" becomes "a.m3g" before it is
			// joined with "/".
			if (fileName.IndexOf("/") == 0) {
				fileName = fileName.Substring(1, fileName.Length - 1);
			}
			return GetM3GObject(Path.Join("/", fileName), path);
		}
		public List<Object3D> GetM3GObjectArray(cynovik.serialization.Array references) {
			List<Object3D> Object3dArray = new List<Object3D>(references.Size());
			for (int i = 0; i < references.Size(); ++i) {
				Object3dArray.Add(GetM3GObject(references.GetObject(i)));
			}
			return Object3dArray;
		}
		public Object3D GetM3GObject(string filename, string path) {
			if (m_Filter != null) {
				string convertedFilename;
				string convertedPath;
				m_Filter.Invoke(this, filename, path, out convertedFilename, out convertedPath);
				// The cache is keyed by the filtered name, so two requests that the filter maps to
				// the same file share one load.
				List<Object3D> meta = GetM3GFile(convertedFilename);
				// A file that loaded no objects yields a new empty Object3D rather than null.
				if (meta.Count == 0) return new Object3D();
				return FindM3GObject(meta[0], convertedPath);
			}
			List<Object3D> _meta = GetM3GFile(filename);
			if (_meta.Count == 0) return new Object3D();
			return FindM3GObject(_meta[0], path);
		}
		public List<Object3D>GetM3GFile(string filename) {
			// Empty results are cached too, so a file that loaded nothing is not reloaded.
			if (m_M3gFiles.ContainsKey(filename)) return m_M3gFiles[filename];

			List<Object3D> objects = m_Loader.Load(filename);
			m_M3gFiles.Add(filename, objects);
			return objects;
		}
		static public Object3D FindM3GObject(Object3D root, string path) {
			Object3D parent = root;
			if (path.Length == 0) return root;

			int searchIndex = 0;
			int nextSeparator = path.IndexOf('/');
			// Example: "root/mesh/vertices" finds the child named "root", then a child named
			// "mesh" or the first child with the mesh class ID, then that mesh's vertex buffer.
			// The walk stops as soon as a step reports no further search, and that step's result
			// is returned even if path segments remain.
			while (searchIndex != -1) {
				string name = path.Substring(searchIndex, ((nextSeparator == -1) ? path.Length : nextSeparator) - searchIndex);
				bool doSearch;
				Object3D child = FindM3GObjectChild(parent, name, out doSearch);
				parent = child;
				if (!doSearch || nextSeparator == -1) break;
				searchIndex = nextSeparator + 1;
				nextSeparator = path.IndexOf('/', searchIndex);
			}
			return parent;
		}
		static public Object3D FindM3GObjectChild(Object3D parent, string name, out bool continueSearch) {
			// If a group, try to find the child by name
			Group group = parent as Group;
			if (group != null) {
				for (int i = 0; i < group.GetChildCount(); ++i) {
					Object3D child = group.GetChild(i);
					if (child.GetName() == name) {
						continueSearch = true;
						return child;
					}
				}

				// The class-ID fallback runs only after no child matched by name, so a child
				// actually named "mesh" takes precedence.
				int uniqueIdToFind = -1;
				if (name == "mesh") uniqueIdToFind = MESH_CLASS_ID;

				if (uniqueIdToFind != -1) {
					for (int i = 0; i < group.GetChildCount(); ++i) {
						Object3D child = group.GetChild(i);
						if (child.GetM3GUniqueClassID() == uniqueIdToFind) {
							continueSearch = true;
							return child;
						}
					}
				}

				continueSearch = false;
				// A missed lookup in a group returns a new empty Object3D, while a miss in the
				// code below returns null.
				return new Object3D();
			}

			// Otherwise, if it's a Mesh, get subfeatures
			Mesh mesh = parent as Mesh;
			continueSearch = false;
			if (mesh != null) {
				if (name == "vertices") return mesh.GetVertexBuffer();
				if (name == "indices") return mesh.GetIndexBuffer(0);
				// Index buffer suffixes are one-based: "indices_2" selects GetIndexBuffer(1). A
				// non-numeric suffix makes Convert.ToInt32 throw a FormatException.
				if (name.StartsWith("indices_")) {
					string suffix = name.Substring(8);
					int index = Convert.ToInt32(suffix);
					return mesh.GetIndexBuffer(index - 1);
				}
				for (int i = 0; i < mesh.GetSubmeshCount(); ++i) {
					Object3D child = mesh.GetAppearance(i);
					if (child.GetName() == name) return child;
				}
			}
			return null;
		}
		public void SetAssetFilter(AssetFilterType filter) {
			m_Filter = filter;
		}
		private    cynovik.m3g.Loader                                   m_Loader;
		private    Dictionary<string, List<Object3D>> m_M3gFiles = new Dictionary<string, List<Object3D>>();
		private    AssetFilterType                                m_Filter;
	}
}
