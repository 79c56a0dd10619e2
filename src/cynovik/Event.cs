/*
 * Defines the root event type, which holds only an integer id. The id can be a CoreEventType value
 * or a caller-defined id of USER or above, and ToString and Clone work from that id alone.
 */
namespace cynovik
{
    public class Event
    {
        public enum CoreEventType
        {
            UNDEFINED,
            POINTER_PRESS,
            POINTER_MOVE,
            POINTER_RELEASE,
            POINTER_CANCEL,
            KEY_PRESS,
            KEY_RELEASE,
            LAYER_EXPOSE,
            LAYER_UNEXPOSE,
            LAYER_INSERT,
            LAYER_REMOVE,
            LAYER_RESIZE,
            TIMER,
            CLICK,
            VALUE_CHANGE,
            TEXT_INPUT,
            TEXT_DISMISS,
            SCENE2D_NODE_ADD,
            SCENE2D_NODE_REMOVE,
            DEBUG_MENU_ITEM_CLICK,
            APP_ACTIVATE,
            APP_DEACTIVATE,
            APP_SUSPEND,
            APP_RESUME,
            LAYOUT_EVALUATE,
            LAYOUT_TEXTUREPACKCHANGED,
            LAYOUT_ACTIVATECLIP,
            LAYOUT_CLIPSIGNAL,
            LAYOUT_SETANIMATIONTIME,
            LAYOUT_STOPCLIP,
            LAYOUT_CLIPEVENT,

            /// <summary>
            /// Core ids count up from 0, and user-defined ids start here so they stay clear of the
            /// core range.
            /// </summary>
            USER = 1000				// first id value for user defined events //
        }

   
    
        protected int m_Type;
        
        /// <summary>
        /// Returns the integer id, not the runtime System.Type, for callers holding an Event
        /// reference.
        /// </summary>
        public int GetType() {    
            return m_Type;    
        }
        protected Event(int type) {    
            m_Type = type;
        }

        public override string ToString()
        {
	        return "Event";
        }
        
        /// <summary>
        /// The copy is a plain Event holding only the id. None of the shown subclasses override
        /// this, so their name and fields are not in the copy.
        /// </summary>
        public virtual Event Clone() {    
            return new Event(m_Type);
        }
    }
}
