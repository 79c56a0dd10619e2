using System.Collections.Generic;
using cynovik.m3g;

namespace microedition.m3g
{
    // JSR-184's static loader: the root objects of an .m3g file, through the application's object cache.
    public class Loader
    {
        public static void SetDefaultObjectCache( ObjectCache cache )
        {
            s_DefaultObjectCache = cache;
        }

        public static List<Object3D> Load( string name )
        {
            return s_DefaultObjectCache.GetObjects( name );
        }

        private static ObjectCache s_DefaultObjectCache = new ObjectCache();
    }
}
