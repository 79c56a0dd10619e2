/*
 * Caches lists of loaded 3D objects per normalized file path, so each file is loaded once and
 * later requests get the same list. GetObjects is the entry point: on a miss it builds a Loader
 * over this cache, loads the file and stores the result. GetExternalTextureObjects first passes
 * the name through an optional caller-supplied filter, then does the same lookup. ReleaseObjects
 * drops one entry without touching its objects, while ClearObjects calls Destructor on every
 * cached object before emptying the map.
 */
using System;
using System.Collections.Generic;

namespace cynovik.m3g {
    public class ObjectCache {

        public delegate void FilenameFilter( ref string s );

        public bool AreObjectsLoaded( string filename )
        {
            // Normalizes the same way GetObjects does, so the check matches the key that a load
            // would store.
            String filenameNormalized = Path.Normalize( filename );
            return m_Files.ContainsKey( filenameNormalized );
        }

        public List<microedition.m3g.Object3D> GetObjects( String filename ) {
            String filenameNormalized = Path.Normalize( filename );

            List<microedition.m3g.Object3D> objects;
            if ( m_Files.TryGetValue( filenameNormalized, out objects ) ) {
                return objects;
            } else {
                Loader loader = new Loader( this );
                List<microedition.m3g.Object3D> result = loader.Load( filenameNormalized );

                // hack: load another file
                if ( filenameNormalized == "/published/texturepacks_ui/main_menu.m3g" ) {
                    // For this one path, four more files are loaded and their objects appended to
                    // the main result, so the single cache entry holds all five files' objects.
                    var leader = loader.Load("/published/texturepacks_ui/texture_icon_leaderboard.m3g");
                    var achievements = loader.Load("/published/texturepacks_ui/texture_icon_achievements.m3g");
                    var left = loader.Load("/published/texturepacks_ui/texture_icon_left_arrow.m3g");
                    var right = loader.Load("/published/texturepacks_ui/texture_icon_right_arrow.m3g");
                    result.AddRange(leader);
                    result.AddRange(achievements);
                    result.AddRange(left);
                    result.AddRange(right);
                }
                m_Files.Add( filenameNormalized, result );
                // Returns the list just stored, which is the same instance every later hit for
                // this path returns.
                return m_Files[filenameNormalized];
            }
        }

        public List<microedition.m3g.Object3D> GetExternalTextureObjects( String filename ) {
            if ( m_ExternalTextureFilenameFilter != null ) {
                String filenameFiltered = filename;
                // The filter receives a local copy by ref and may rewrite it; the caller's
                // argument is not changed.
                m_ExternalTextureFilenameFilter( ref filenameFiltered );

                return GetObjects( filenameFiltered );
            } else {
                return GetObjects( filename );
            }
        }

        public void ReleaseObjects( String filename ) {
            String
                  filenameNormalized = Path.Normalize( filename );

            // Only forgets the entry; unlike ClearObjects, the objects are not destroyed here.
            m_Files.Remove( filenameNormalized );
        }

        public void ClearObjects() {
            foreach( KeyValuePair< string, List< microedition.m3g.Object3D > >
                        objects in m_Files ) {
                foreach( microedition.m3g.Object3D
                            object_ in objects.Value ) {
                    // Every object in every cached list is destroyed before the map is cleared, so
                    // lists handed out earlier hold destroyed objects afterwards.
                    object_.Destructor();
                }
            }

            m_Files.Clear();
        }

        public void UploadTextures( microedition.m3g.Renderer renderer ) {
            // for ios/android only to upload textures to GPU using the OpenGL ES thread
        }

        public void SetExternalTextureFilenameFilter( FilenameFilter externalTextureFilenameFilter ) {
            m_ExternalTextureFilenameFilter = externalTextureFilenameFilter;
        }

        public void SetTask( Task task ) {
            m_Task = task;
        }

        private FilenameFilter m_ExternalTextureFilenameFilter;

        private Dictionary<String, List<microedition.m3g.Object3D>> m_Files =
                new Dictionary<String, List<microedition.m3g.Object3D>>();

        private Task m_Task;
    }
}
