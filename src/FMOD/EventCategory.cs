/*
 * One node in a tree of sound categories, read from nested eventcategory XML elements, with child
 * categories keyed by name and found through slash-separated paths. Each node carries user-set
 * volume, pitch and mute values that events combine along the Parent chain. The setters store the
 * value and then ask the event system to refresh the active events in this category or below it.
 * The master node is built with the name-only constructor and grows by merging project XML through
 * load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace FMOD
{
    public class EventCategory
    {
        public EventCategory Parent;
        public String Name;
        public String Guid;
        public float VolumeDb;
        public float Pitch;
        public int MaxPlaybacks;
        public String MaxPlaybacksBehavior;
        /// <summary>
        /// Stays null until the first child is added, so readers check for null; keys are child
        /// names.
        /// </summary>
        public Dictionary<string, EventCategory> subcategories;
        /// <summary>
        /// Runtime settings, separate from the XML values: a volume multiplier (1 leaves volume
        /// unchanged), an additive pitch offset and a mute flag.
        /// </summary>
        public float userVolume;
        public float userPitch;
        public bool userMute;

        public EventCategory(String name)
        {
            Parent = null;
            Name = name;
            Guid = "";
            VolumeDb = 0;
            Pitch = 0;
            MaxPlaybacks = 0;
            MaxPlaybacksBehavior = "";
            userVolume = 1.0f;
            userPitch = 0;
            userMute = false;
        }

        public EventCategory(EventCategory parent, XElement elem)
        {
            Parent = parent;
            Name = elem.Element("name").Value;
            Guid = elem.Element("guid").Value;
            // The invariant culture makes "0.5" parse the same way on every system locale.
            VolumeDb = float.Parse(elem.Element("volume_db").Value, EventSystem.ci);
            Pitch = float.Parse(elem.Element("pitch").Value, EventSystem.ci);
            MaxPlaybacks = int.Parse(elem.Element("maxplaybacks").Value);
            MaxPlaybacksBehavior = elem.Element("maxplaybacks_behavior").Value;
            userVolume = 1.0f;
            userPitch = 0;
            userMute = false;

            IEnumerable<XElement> elements = from el in elem.Elements("eventcategory") select el;
            EventCategory ec;
            foreach (XElement el in elements)
            {
                if (subcategories == null)
                    subcategories = new Dictionary<string, EventCategory>();
                ec = new EventCategory(this, el);
                // A duplicate child name under the same element makes Add throw.
                subcategories.Add(ec.Name, ec);
            }
        }

        /// <summary>
        /// Merges another XML tree into this node. Children with known names are merged
        /// recursively, keeping their existing objects and user settings, while new names are built
        /// fresh. This node's own XML values are not reread.
        /// </summary>
        public FMOD_RESULT load(EventCategory parent, XElement elem)
        {
            Parent = parent;

            IEnumerable<XElement> elements = from el in elem.Elements("eventcategory") select el;
            string cname;
            EventCategory ec;
            foreach (XElement el in elements)
            {
                if (subcategories == null)
                    subcategories = new Dictionary<string, EventCategory>();
                cname = el.Element("name").Value;
                if (subcategories.TryGetValue(cname, out ec))
                    ec.load(this, el);
                else
                {
                    ec = new EventCategory(this, el);
                    subcategories.Add(cname, ec);
                }
            }
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT getCategory(string name, out EventCategory category)
        {
            // For example, "music/ambient" splits at the first slash, finds child "music" and
            // recurses with "ambient". A name without a slash is looked up among direct children
            // only. Any missing segment yields null and FMOD_ERR_INVALID_PARAM.
            int i = name.IndexOf('/');
            if (i == -1)
            {
                if (subcategories != null)
                    if (subcategories.TryGetValue(name, out category))
                        return FMOD_RESULT.FMOD_OK;
                category = null;
                return FMOD_RESULT.FMOD_ERR_INVALID_PARAM;
            }
            if (subcategories != null)
                if (subcategories.TryGetValue(name.Substring(0, i), out category))
                    return category.getCategory(name.Substring(i + 1), out category);
            category = null;
            return FMOD_RESULT.FMOD_ERR_INVALID_PARAM;
        }

        public FMOD_RESULT getNumCategories(out int numcategories)
        {
            // Counts direct children only, not deeper descendants.
            if (subcategories != null)
                numcategories = subcategories.Count;
            else
                numcategories = 0;
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT setVolume(float volume)
        {
            userVolume = volume;
            // The event system refreshes every active event whose category chain contains this
            // category, so events in subcategories are affected too.
            FMOD_System.GetEventSystem().updateVolume(this);
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT getVolume(out float volume)
        {
            volume = userVolume;
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT setPitch(float pitch)
        {
            userPitch = pitch;
            FMOD_System.GetEventSystem().updatePitch(this);
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT getPitch(out float pitch)
        {
            pitch = userPitch;
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT setMute(bool mute)
        {
            userMute = mute;
            FMOD_System.GetEventSystem().updateMute(this);
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT getMute(out bool mute)
        {
            mute = userMute;
            return FMOD_RESULT.FMOD_OK;
        }
    }
}
