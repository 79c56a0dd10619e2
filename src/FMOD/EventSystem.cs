/*
 * Central audio registry that loads project XML files into category, sound definition and event
 * trees, resolves event and category paths, and tracks started events. Active events live in a
 * list guarded by FMOD_System.musicLockObject. update polls each active event and drops those no
 * longer playing, while category changes and listener moves are pushed to the affected active
 * events. init must run before load, because load merges into the master category that init
 * creates and 3D updates use the listener it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using VectorMath = Microsoft.Xna.Framework.Vector3;
using Microsoft.Xna.Framework.Audio;
using System.Globalization;
using System.Xml.Linq;

namespace FMOD
{
    public class EventSystem
    {
        Dictionary<string, EventProject> Projects = new Dictionary<string, EventProject>();
        /// <summary>
        /// Keyed by sound definition name across all loaded projects; the first definition loaded
        /// under a name is kept.
        /// </summary>
        public Dictionary<string, SoundDef> soundDefs = new Dictionary<string, SoundDef>();
        private EventCategory masterCategory;
        /// <summary>
        /// Events that have been started and not yet found stopped; this class touches the list
        /// only under FMOD_System.musicLockObject.
        /// </summary>
        List<Event> activeEvents = new List<Event>();
        /// <summary>
        /// Single listener slot filled by init; set3DListenerAttributes writes only to index 0.
        /// </summary>
        public AudioListener[] audioListener = new AudioListener[1];
        private FMOD_VECTOR pos3D;
        private FMOD_VECTOR vel3D;
        private FMOD_VECTOR forward3D;
        private FMOD_VECTOR up3D;

        /// <summary>
        /// Shared statics; ci is the invariant culture used when parsing numbers from project XML.
        /// </summary>
        public static Random random = new Random();
        public static CultureInfo ci = CultureInfo.InvariantCulture;
        /// <summary>
        /// Scratch list that update reuses for removals, because removing from activeEvents while
        /// enumerating it would throw; it is cleared after each pass.
        /// </summary>
        static List<Event> eventsToDelete = new List<Event>();

        public FMOD_RESULT init()
        {
            audioListener[0] = new AudioListener();
            masterCategory = new EventCategory("master");
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT release()
        {
            Projects.Clear();
            soundDefs.Clear();
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT update()
        {
            uint state;
            lock (FMOD_System.musicLockObject)
            {
                foreach (Event ev in activeEvents)
                {
                    ev.update();
                    // An event counts as finished when getState fails or reports anything other
                    // than PLAYING; with Event.getState, that means no layer is still playing.
                    if (ev.getState(out state) != FMOD_RESULT.FMOD_OK)
                    {
                        eventsToDelete.Add(ev);
                        continue;
                    }
                    if (state == Event.FMOD_EVENT_STATE_PLAYING)
                        continue;
                    eventsToDelete.Add(ev);
                }
                foreach (Event ev in eventsToDelete)
                    activeEvents.Remove(ev);
                eventsToDelete.Clear();
            }
            return FMOD_RESULT.FMOD_OK;
        }

        public void AddActiveEvent(Event ev)
        {
            lock (FMOD_System.musicLockObject) activeEvents.Add(ev);
        }

        public void update3D()
        {
            lock (FMOD_System.musicLockObject)
                foreach (Event ev in activeEvents)
                    ev.update3D();
        }

        public void updateVolume(EventCategory ec)
        {
            lock (FMOD_System.musicLockObject)
                foreach (Event ev in activeEvents)
                    if (ev.isInCategory(ec)) ev.updateVolume();
        }

        public void updatePitch(EventCategory ec)
        {
            lock (FMOD_System.musicLockObject)
                foreach (Event ev in activeEvents)
                    if (ev.isInCategory(ec)) ev.updatePitch();
        }

        public void updateMute(EventCategory ec)
        {
            lock (FMOD_System.musicLockObject)
                foreach (Event ev in activeEvents)
                    if (ev.isInCategory(ec)) ev.updateMute();
        }

        public FMOD_RESULT load(string name_or_data, bool preload, out EventProject project)
        {
            XDocument doc;
            using (System.IO.Stream stream = Microsoft.Xna.Framework.TitleContainer.OpenStream(name_or_data))
                doc = XDocument.Load(stream);
            XElement proj = doc.Element("project");

            // Categories are merged before the project is built, because each Event's constructor
            // resolves its category path through the event system's getCategory.
            masterCategory.load(null, proj);

            // Each load gets its own ContentManager rooted at Content. The sound definitions and
            // the project share it so that unload can find them together.
            ContentManager content = new ContentManager(tallavo.SYDARO.m_SYDARO.Services, "Content");

            XElement sounddeffolder = proj.Element("sounddeffolder");
            IEnumerable<XElement> elements = from el in sounddeffolder.Elements("sounddef") select el;

            SoundDef sd;
            foreach (XElement el in elements)
            {
                sd = new SoundDef(content, el, preload);
                // A name already loaded by an earlier project keeps its first definition.
                if (!soundDefs.ContainsKey(sd.Name))
                    soundDefs.Add(sd.Name, sd);
            }

            project = new EventProject(content, name_or_data, this, proj);
            // If a project with the same name is already registered, the new project is still
            // returned, but lookups by name keep finding the older one.
            if (!Projects.ContainsKey(project.Name))
                Projects.Add(project.Name, project);

            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT unload(string name)
        {
            // Matches the path given to load, not the project name. Sound definitions sharing that
            // project's ContentManager are unloaded before the manager itself.
            foreach (var pr in Projects)
                if (pr.Value.fullName == name)
                {
                    foreach (var sd in soundDefs)
                    {
                        if (sd.Value.Content == pr.Value.Content)
                        {
                            sd.Value.unload();
                        }
                    }
                    pr.Value.Content.Unload();
                    return FMOD_RESULT.FMOD_OK;
                }

            return FMOD_RESULT.FMOD_ERR_FILE_NOTFOUND;
        }

        public FMOD_RESULT getProject(String name, out EventProject project)
        {
            if (Projects.TryGetValue(name, out project))
                return FMOD_RESULT.FMOD_OK;
            project = null;
            return FMOD_RESULT.FMOD_ERR_FILE_NOTFOUND;
        }

        public FMOD_RESULT getProjectByIndex(int index, out EventProject project)
        {
            project = null;
            return FMOD_RESULT.FMOD_ERR_UNIMPLEMENTED;
        }

        public FMOD_RESULT getNumProjects(out int numprojects)
        {
            numprojects = Projects.Count;
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT getCategory(String name, out EventCategory category)
        {
            // "master" returns the root; any other name is a path below it, such as
            // "music/ambient".
            if (name == masterCategory.Name)
            {
                category = masterCategory;
                return FMOD_RESULT.FMOD_OK;
            }
            return masterCategory.getCategory(name, out category);
        }

        public FMOD_RESULT getMusicCategory(out EventCategory category)
        {
            return masterCategory.getCategory("music", out category);
        }

        public FMOD_RESULT getNumCategories(out int numcategories)
        {
            return masterCategory.getNumCategories(out numcategories);
        }

        public FMOD_RESULT getEvent(String name, uint mode, out Event event_)
        {
            // The first path segment names the project, so a name without a slash never matches.
            // For example, "proj/group/evt" goes to project "proj" and then through its groups.
            int i = name.IndexOf('/');
            if (i == -1)
            {
                event_ = null;
                return FMOD_RESULT.FMOD_ERR_EVENT_NOTFOUND;
            }
            EventProject proj;
            if (Projects.TryGetValue(name.Substring(0, i), out proj))
                return proj.getEvent(name.Substring(i + 1), mode, out event_);
            event_ = null;
            return FMOD_RESULT.FMOD_ERR_EVENT_NOTFOUND;
        }

        public FMOD_RESULT set3DListenerAttributes(int listener, FMOD_VECTOR pos, FMOD_VECTOR vel, FMOD_VECTOR forward, FMOD_VECTOR up)
        {
            // Until a position has been set once, a call without a position changes nothing.
            if (pos3D == null && pos == null)
                return FMOD_RESULT.FMOD_OK;

            if (pos != null)
            {
                pos3D = pos;
                audioListener[0].Position = new VectorMath(pos3D.x, pos3D.y, pos3D.z);
            }

            if (vel != null)
            {
                vel3D = vel;
                audioListener[0].Velocity = new VectorMath(vel3D.x, vel3D.y, vel3D.z);
            }
            else
                audioListener[0].Velocity = new VectorMath(0, 0, 0);

            if (forward != null)
            {
                forward3D = forward;
                audioListener[0].Forward = new VectorMath(forward3D.x, forward3D.y, forward3D.z);
            }

            if (up != null)
            {
                up3D = up;
                audioListener[0].Up = new VectorMath(up3D.x, up3D.y, up3D.z);
            }

            // Pushes the moved listener to every active event that already has an emitter.
            FMOD_System.GetEventSystem().update3D();
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT get3DListenerAttributes(int listener, out FMOD_VECTOR pos, out FMOD_VECTOR vel, out FMOD_VECTOR forward, out FMOD_VECTOR up)
        {
            pos = pos3D;
            vel = vel3D;
            forward = forward3D;
            up = up3D;
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT preloadFSB(String filename, int streaminstance, FSBFile sound)
        {
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT unloadFSB(String filename, int streaminstance)
        {
            return FMOD_RESULT.FMOD_OK;
        }
    }
}
