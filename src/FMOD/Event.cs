/*
 * Represents one playable event built from an event element of a project XML file. It holds the
 * event's layers and named parameters, and sends playback, volume, pitch, mute, parameter and 3D
 * changes out to every layer. The event's own volume, pitch and mute are local settings. Whenever
 * they are applied, they are combined with every category up the Category chain: volumes multiply,
 * pitches add and mutes are OR-ed. start registers the event with the event system, whose update
 * loop polls getState and drops the event once no layer reports playing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;

namespace FMOD
{
    public class Event
    {
        public EventGroup Parent;
        public String Name;
        public String Guid;
        public EventCategory Category;
        /// <summary>
        /// Event-local settings: volume is a multiplier starting at 1 and pitch is an additive
        /// offset starting at 0. Category settings are folded in by start and by the update
        /// methods, not stored here.
        /// </summary>
        float volume;
        float pitch;
        bool mute;
        /// <summary>
        /// Bit values for event states; getState in this class reports only READY (1) or PLAYING
        /// (8).
        /// </summary>
        public const int FMOD_EVENT_STATE_READY = 1;
        public const int FMOD_EVENT_STATE_LOADING = 2;
        public const int FMOD_EVENT_STATE_ERROR = 4;
        public const int FMOD_EVENT_STATE_PLAYING = 8;
        public const int FMOD_EVENT_STATE_CHANNELSACTIVE = 16;
        public const int FMOD_EVENT_STATE_INFOONLY = 32;
        public const int FMOD_EVENT_STATE_STARVING = 64;
        /// <summary>
        /// Last non-null vectors given to set3DAttributes, returned as they are by get3DAttributes;
        /// they stay null until set.
        /// </summary>
        private FMOD_VECTOR Position;
        private FMOD_VECTOR Velocity;
        private FMOD_VECTOR Orientation;
        /// <summary>
        /// Created on the first set3DAttributes call that gets past its opening check, then reused;
        /// update3D does nothing while it is null.
        /// </summary>
        private AudioEmitter audioEmitter;
        /// <summary>
        /// True when any category from Category up to the root is named music; the flag is passed
        /// to every Layer at construction.
        /// </summary>
        private bool isMusic;

        public List<Layer> Layers = new List<Layer>();
        /// <summary>
        /// Keyed by parameter name; a duplicate name in the XML makes Dictionary.Add throw during
        /// construction.
        /// </summary>
        public Dictionary<string, EventParameter> Parameters = new Dictionary<string, EventParameter>();

        public Event(EventSystem es, EventGroup parent, XElement elem)
        {
            Parent = parent;
            Name = elem.Element("name").Value;
            Guid = elem.Element("guid").Value;
            string CategoryPath = elem.Element("category").Value;
            Category = null;
            // The category path, such as "music/ambient", is resolved against the event system's
            // category tree. If the lookup yields null, isMusic stays false and no category
            // settings are ever combined into this event.
            FMOD_System.GetEventSystem().getCategory(CategoryPath, out Category);
            volume = 1;
            pitch = 0;
            mute = false;
            isMusic = false;
            EventCategory t = Category;
            while (t != null)
            {
                if (t.Name == "music")
                {
                    isMusic = true;
                    break;
                }
                t = t.Parent;
            }

            IEnumerable<XElement> elements = from el in elem.Elements("layer") select el;
            Layer l;
            foreach (XElement el in elements)
            {
                // Layers are kept in XML order, and each one learns whether it belongs to the
                // music category branch.
                l = new Layer(es, el, isMusic);
                Layers.Add(l);
            }

            elements = from el in elem.Elements("parameter") select el;
            EventParameter ep;
            foreach (XElement el in elements)
            {
                ep = new EventParameter(this, el);
                Parameters.Add(ep.Name, ep);
            }
        }

        public FMOD_RESULT release()
        {
            return release(false, true);
        }

        public FMOD_RESULT release(bool freeeventdata)
        {
            return release(freeeventdata, true);
        }

        public FMOD_RESULT release(bool freeeventdata, bool waituntilready)
        {
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT start()
        {
            // Combines the event's own settings with every ancestor category. For example, event
            // volume 0.5 with a category at 0.8 and master at 1.0 gives volf 0.4. Pitch offsets
            // 0.1 and -0.2 on top of 0 give -0.1. Any muted category mutes the event.
            float volf = volume;
            float pitchf = pitch;
            bool mutef = mute;
            EventCategory t = Category;
            while (t != null)
            {
                float tvol, tpitch;
                bool tmute;
                t.getVolume(out tvol);
                t.getPitch(out tpitch);
                t.getMute(out tmute);
                volf *= tvol;
                pitchf += tpitch;
                mutef |= tmute;
                t = t.Parent;
            }
            // A muted event starts nothing, is not registered as active and still returns FMOD_OK.
            if (!mutef)
            {
                // The event is registered before its layers start so that the event system's
                // update and category broadcasts reach it. With no layers it is still registered
                // but returns FMOD_ERR_EVENT_FAILED, and the next EventSystem.update drops it
                // because getState reports READY.
                FMOD_System.GetEventSystem().AddActiveEvent(this);
                if (Layers.Count > 0)
                {
                    foreach (Layer l in Layers)
                        l.start(volf, pitchf);
                    // Parameters are started only after all layers have started.
                    foreach (var pair in Parameters)
                        pair.Value.start();
                }
                else
                    return FMOD_RESULT.FMOD_ERR_EVENT_FAILED;
            }
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT stop()
        {
            return stop(false);
        }

        public FMOD_RESULT stop(bool immediate)
        {
            foreach (Layer l in Layers)
                l.stop();
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT getState(out uint state)
        {
            // Starts as READY and switches to PLAYING as soon as one layer reports playing, so an
            // event with no layers is always READY. The result code is always FMOD_OK.
            state = 1;
            foreach (Layer l in Layers)
                if (l.isPlaying())
                {
                    state = 8;
                    return FMOD_RESULT.FMOD_OK;
                }
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT getParameter(string name, out EventParameter parameter)
        {
            if (Parameters.TryGetValue(name, out parameter))
                return FMOD_RESULT.FMOD_OK;
            parameter = null;
            return FMOD_RESULT.FMOD_ERR_INVALID_PARAM;
        }

        public FMOD_RESULT getCategory(out EventCategory category)
        {
            category = Category;
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT setVolume(float volume_)
        {
            // Stores the local value, then pushes the recomputed combined volume to the layers, so
            // a playing event changes at once. getVolume returns only the local value.
            volume = volume_;
            updateVolume();
            return FMOD_RESULT.FMOD_OK;
        }

        /// <summary>
        /// Also called by EventSystem.updateVolume for each active event in a category whose volume
        /// changed.
        /// </summary>
        public FMOD_RESULT updateVolume()
        {
            float volumef = volume;
            EventCategory t = Category;
            while (t != null)
            {
                float tvol;
                t.getVolume(out tvol);
                volumef *= tvol;
                t = t.Parent;
            }
            foreach (Layer l in Layers)
                l.setVolume(volumef);
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT getVolume(out float volume_)
        {
            volume_ = volume;
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT setPitch(float pitch_)
        {
            pitch = pitch_;
            updatePitch();
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT updatePitch()
        {
            float pitchf = pitch;
            EventCategory t = Category;
            while (t != null)
            {
                float tpitch;
                t.getPitch(out tpitch);
                pitchf += tpitch;
                t = t.Parent;
            }
            foreach (Layer l in Layers)
                l.setPitch(pitchf);
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT getPitch(out float pitch_)
        {
            pitch_ = pitch;
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT setMute(bool mute_)
        {
            mute = mute_;
            updateMute();
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT getMute(out bool mute_)
        {
            mute_ = mute;
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT updateMute()
        {
            bool mutef = mute;
            EventCategory t = Category;
            // Stops walking as soon as a mute is found, because OR-ing more values cannot unmute.
            while (t != null && !mutef)
            {
                bool tmute;
                t.getMute(out tmute);
                mutef |= tmute;
                t = t.Parent;
            }
            foreach (Layer l in Layers)
                l.setMute(mutef);
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT set3DAttributes(FMOD_VECTOR position, FMOD_VECTOR velocity)
        {
            return set3DAttributes(position, velocity, null);
        }

        public FMOD_RESULT set3DAttributes(FMOD_VECTOR position, FMOD_VECTOR velocity, FMOD_VECTOR orientation)
        {
            if (position == null && position == null)
                return FMOD_RESULT.FMOD_OK;

            if (audioEmitter == null)
                audioEmitter = new AudioEmitter();

            if (position != null)
            {
                Position = position;
                audioEmitter.Position = new Microsoft.Xna.Framework.Vector3(position.x, position.y, position.z);
            }

            if (velocity != null)
            {
                Velocity = velocity;
                audioEmitter.Velocity = new Microsoft.Xna.Framework.Vector3(velocity.x, velocity.y, velocity.z);
            }
            else
                audioEmitter.Velocity = new Microsoft.Xna.Framework.Vector3(0, 0, 0);

            if (orientation != null)
                Orientation = orientation;

            // Layers are updated only while the event system has a listener at index 0, which
            // EventSystem.init creates.
            if (FMOD_System.GetEventSystem().audioListener != null && FMOD_System.GetEventSystem().audioListener[0] != null)
                foreach (Layer l in Layers)
                    l.update3D(audioEmitter);
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT get3DAttributes(out FMOD_VECTOR position, out FMOD_VECTOR velocity, out FMOD_VECTOR orientation)
        {
            position = Position;
            velocity = Velocity;
            orientation = Orientation;
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT update3D()
        {
            // Called for active events when the listener moves; it does nothing until
            // set3DAttributes has created an emitter.
            if (audioEmitter != null)
                foreach (Layer l in Layers)
                    l.update3D(audioEmitter);
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT setValue(string param, float value, bool time)
        {
            foreach (Layer l in Layers)
                l.setValue(param, value, time);
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT update()
        {
            // Called once per EventSystem.update tick for each active event, letting each
            // parameter advance.
            foreach (var pair in Parameters)
            {
                pair.Value.update();
            }
            return FMOD_RESULT.FMOD_OK;
        }

        public bool isInCategory(EventCategory cat)
        {
            // True when cat is this event's category or any ancestor of it, compared by reference;
            // category-wide changes use this to find the affected events.
            EventCategory t = Category;
            while (t != null)
            {
                if (cat == t)
                    return true;
                t = t.Parent;
            }
            return false;
        }
    }
}
