/*
 * Builds a tree of named event groups from nested eventgroup elements, each holding the events
 * declared directly inside it, and resolves slash-separated paths through that tree. Subgroups are
 * built before events. Duplicate names within one group make Dictionary.Add throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace FMOD
{
    public class EventGroup
    {
        public EventGroup Parent;
        public string Name;
        public string Guid;
        public Dictionary<string, EventGroup> eventGroups = new Dictionary<string, EventGroup>();
        public Dictionary<string, Event> Events = new Dictionary<string, Event>();

        public EventGroup(EventSystem es, EventGroup parent, XElement elem)
        {
            Parent = parent;
            Name = elem.Element("name").Value;
            Guid = elem.Element("guid").Value;

            IEnumerable<XElement> elements = from el in elem.Elements("eventgroup") select el;
            EventGroup eg;
            foreach (XElement el in elements)
            {
                eg = new EventGroup(es, this, el);
                eventGroups.Add(eg.Name, eg);
            }

            elements = from el in elem.Elements("event") select el;
            Event ev;
            foreach (XElement el in elements)
            {
                ev = new Event(es, this, el);
                Events.Add(ev.Name, ev);
            }
        }

        public FMOD_RESULT getEvent(String name, uint mode, out Event event_)
        {
            // For example, "weapons/gun/fire" goes to subgroup "weapons", then "gun", and returns
            // event "fire". A missing segment gives FMOD_ERR_EVENT_NOTFOUND with a null event.
            int i = name.IndexOf('/');
            if (i == -1)
            {
                if (Events.TryGetValue(name, out event_))
                    return FMOD_RESULT.FMOD_OK;
                event_ = null;
                return FMOD_RESULT.FMOD_ERR_EVENT_NOTFOUND;
            }
            EventGroup tg;
            if (eventGroups.TryGetValue(name.Substring(0, i), out tg))
                return tg.getEvent(name.Substring(i + 1), mode, out event_);
            event_ = null;
            return FMOD_RESULT.FMOD_ERR_EVENT_NOTFOUND;
        }
    }
}
