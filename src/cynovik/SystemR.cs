/*
 * Holds the process-wide list of SystemShutdownItem objects and runs their Shutdown in list order,
 * then empties it. Each item inserts itself at the front when constructed, so the newest item
 * shuts down first. StaticInit and StaticShutdown only forward to Symbol.
 */
using System.Collections.Generic;
using cynovik.serialization_old;

namespace cynovik {
    public class System_
    {
        private static List<SystemShutdownItem> s_ShutdownList = new List<SystemShutdownItem>();
        
        private System_()
        {
        }
        
        public static void StaticInit()
        {
            Symbol.Init();
            
        }
        
        public static void StaticShutdown()
        {
            Symbol.Shutdown();
        }
                
        public static void Init()
        {
        }
        
        public static void Shutdown()
        {

            foreach( SystemShutdownItem item in GetShutdownList() )
            {
                item.Shutdown();
            }
            GetShutdownList().Clear();
        } 

        public static List<SystemShutdownItem> GetShutdownList()
        {
            return s_ShutdownList;
        }

    }
}
