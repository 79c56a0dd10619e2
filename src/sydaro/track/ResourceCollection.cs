/*
 * Caches one height map collection per asset name and looks up a single height map resource inside
 * it. A collection is loaded the first time its asset is requested and the virtual file system
 * reports file info for it.
 */
using System;
using System.Collections.Generic;
using cynovik;

namespace sydaro.track
{   
    #region Meshdata Collection

    public class HeightMapLoader
    {
        Dictionary<string, HeightMapCollection> m_Assets;

        public HeightMapLoader() {
            m_Assets = new Dictionary<string, HeightMapCollection>();
        }

        public HeightMapResource Load (string asset, string path) {
            cynovik.IFileSystem.FileInfo fileInfo;
            // Absent assets are not cached, so a later call for the same name checks the file
            // system again. A present but path-less collection stays cached and yields null.
            if (!m_Assets.ContainsKey(asset) && VFS.GetVFS().GetFileInfo(asset, out fileInfo))
            {
                m_Assets[asset] = HeightMapCollection.Load(asset);
            }

            if (!m_Assets.ContainsKey(asset)) {
                return null;
            }

            if (m_Assets[asset].Contains(path)) {
                return m_Assets[asset][path];
            }
            return null;
        }
    }
	#endregion
}
