/*
 * Keeps a registry of debug-menu actions named by slash-separated paths such as "a/b/c" in one
 * flat list guarded by a single static lock. Add stores an action and replaces any entry with the
 * same name. It creates placeholder NodeAction entries for each missing ancestor path and passes
 * the action stored data from every database whose key prefixes its name. GetActions lists the
 * direct children of one path that pass DebugMenu.IsWhitelisted, strips the parent prefix from
 * their names and orders them with the nearest applicable sorter. Mutating calls raise a refresh
 * flag that NeedsRefresh reports once and then clears.
 */
using System.Collections.Generic;
using cynovik.serialization;

namespace cynovik.debug
{
    public class ActionList
    {
        /// <summary>
        /// Shared by every instance: each locked method and Lock/Unlock use this one object.
        /// Because Monitor locks are reentrant on the same thread, a caller holding Lock can still
        /// call the locking methods.
        /// </summary>
        static ThreadLock someThreadLock = new ThreadLock();
        /// <summary>
        /// Starts true so the first NeedsRefresh call reports a refresh.
        /// </summary>
        private bool m_DebugMenuNeedsRefresh = true;

        /// <summary>
        /// Instance returned by GetActionList; Init replaces it with a fresh empty list, and after
        /// Shutdown GetActionList returns null.
        /// </summary>
        static ActionList s_ActionList = new ActionList();

        private static ThreadLock GetThreadLock()
        {
            return someThreadLock;
        }

        private ThreadLock m_ThreadLock = new ThreadLock();
        /// <summary>
        /// Entries keep insertion order, with children ahead of the ancestors they caused to be
        /// created: adding "a/b/c" to an empty list yields "a/b/c", "a/b", "a".
        /// </summary>
        private List<NamedAction> m_Actions = new List<NamedAction>(64);
        private Dictionary<string, Database> m_Serializations = new Dictionary<string, Database>();

        /// <summary>
        /// A single list reused by every GetActions call, so the list a caller got back is cleared
        /// and refilled by the next call.
        /// </summary>
        private List<NamedAction> m_ActionCache = new List<NamedAction>();

        /// <summary>
        /// Pairs a sorter with whether it also applies to paths below the one it was registered
        /// for.
        /// </summary>
        private class SorterEntry
        {
            public SorterEntry()
            {
                includeSubfolders = false;
            }
            public SorterEntry(Sorter sorter_, bool includeSubfolders_)
            {
                sorter = sorter_;
                includeSubfolders = includeSubfolders_;
            }
            public SorterEntry(SorterEntry other)
            {
                sorter = other.sorter;
                includeSubfolders = other.includeSubfolders;
            }
            public Sorter sorter;
            public bool includeSubfolders;
        }
        /// <summary>
        /// Keyed by exact path; GetSorter walks parent paths to find the nearest entry.
        /// </summary>
        Dictionary<string, SorterEntry> m_Sorters = new Dictionary<string, SorterEntry>();

        private ActionList()
        {

        }

        static void Init()
        {
            s_ActionList = new ActionList();
        }

        static void Shutdown()
        {
            s_ActionList = null;
        }

        /// <summary>
        /// Removing same-named entries first keeps names unique, so a branch placeholder is
        /// replaced when a real action is later added under that name; children of the name are
        /// kept. The database match is a plain string prefix test, so a key "ab" also matches
        /// "abc/x".
        /// </summary>
        public void Add(string name, IAction action)
        {
            lock (GetThreadLock())
            {
                m_Actions.RemoveAll(a => a.name == name);
                NamedAction newAction;
                newAction.name = name;
                newAction.action = action;
                AddAction(newAction);

                foreach (KeyValuePair<string, Database> pair in m_Serializations)
                {
                    if (name.IndexOf(pair.Key) == 0)
                    {
                        Object root_ = pair.Value.GetRoot();
                        Object actions_Name = root_.GetObject("actions"); //whatever, just call it "actions"
                        // Each matching database hands its root's "actions" object and the full
                        // action name to the action.
                        action.Deserialize(actions_Name, name);
                    }
                }

                Refresh();
            }
        }

        void AddEmpty(string name)
        {
        }

        private void SetSorter(string name, Sorter sorter, bool includeSubmenus)
        {
            lock (GetThreadLock())
            {
                // A later call for the same path replaces the earlier sorter.
                m_Sorters[name] = new SorterEntry(sorter, includeSubmenus);
                Refresh();
            }
        }
        /// <summary>
        /// Removes the entry named m_Name and every descendant, but not its ancestors. With prefix
        /// "a", the entries "a" and "a/b" go while "ab" stays, because the character after the
        /// prefix must be '/' or the name must end there. Walking backwards keeps RemoveAt from
        /// skipping the element that shifts into the freed slot.
        /// </summary>
        void Clear(string m_Name)
        {
            lock (GetThreadLock())
            {
                string prefix = m_Name;

                for (int i = m_Actions.Count - 1; i >= 0; i--)
                {
                    NamedAction currentAction = m_Actions[i];

                    if (currentAction.name.IndexOf(prefix) == 0)
                    {
                        if (currentAction.name.Length == prefix.Length ||
                            currentAction.name[prefix.Length] == '/')
                        {
                            m_Actions.RemoveAt(i);
                        }
                    }
                }
                Refresh();
            }
        }


        /// <summary>
        /// Drops the name together with all its descendants, as Clear does.
        /// </summary>
        public void Remove(string name)
        {
            Clear(name);
        }

        /// <summary>
        /// Exact-name linear search that returns the first match, including branch placeholders, or
        /// null when nothing matches.
        /// </summary>
        public IAction GetAction(string name)
        {
            lock (GetThreadLock())
            {
                foreach (NamedAction namedAction in m_Actions)
                {
                    if (namedAction.name == name)
                        return namedAction.action;
                }
                return null;
            }
        }

        public void Load(string name)
        {
            Load(name, true);
        }

        public void Load(string name, bool persist)
        {
        }

        public void Save(string name)
        {
        }

        public void Refresh()
        {
            m_DebugMenuNeedsRefresh = true;
        }

        /// <summary>
        /// Read-and-clear without taking the lock, so only the first caller after a change sees
        /// true.
        /// </summary>
        public bool NeedsRefresh()
        {
            bool ret = m_DebugMenuNeedsRefresh;
            m_DebugMenuNeedsRefresh = false;
            return ret;
        }

        public static ActionList GetActionList()
        {
            return s_ActionList;
        }

        /// <summary>
        /// For an empty name, returns the entries with no '/'. Otherwise an entry qualifies only
        /// when it starts with name and its last '/' sits right after it. With name "a", "a/b" has
        /// its last '/' at 1, passes and is returned as "b"; "a/b/c" (last '/' at 3) and "ab/c" (at
        /// 2) are skipped.
        /// </summary>
        public List<NamedAction> GetActions(string name)
        {
            lock (GetThreadLock())
            {
                m_ActionCache.Clear();
                if (name.Length == 0)
                {
                    foreach (NamedAction actionEntry in m_Actions)
                    {
                        if (actionEntry.name.IndexOf('/') == -1 && DebugMenu.IsWhitelisted(actionEntry.name))
                        {
                            m_ActionCache.Add(actionEntry);
                        }
                    }
                }
                else
                {
                    foreach (NamedAction actionEntry in m_Actions)
                    {
                        if (actionEntry.name.IndexOf(name) == 0 &&
                            actionEntry.name.LastIndexOf('/') == name.Length &&
                            DebugMenu.IsWhitelisted(actionEntry.name))
                        {
                            NamedAction shortenedAction;
                            shortenedAction.name = actionEntry.name.Substring(name.Length + 1);
                            shortenedAction.action = actionEntry.action;
                            m_ActionCache.Add(shortenedAction);
                        }
                    }
                }
                Sorter sorter = GetSorter(name);
                if (sorter != null)
                {
                    // The sorter reorders the shared cache in place before it is returned.
                    sorter(m_ActionCache);
                }
                return m_ActionCache;
            }
        }

        /// <summary>
        /// Must be paired with Unlock by the caller; holding it across GetActions and the iteration
        /// of its result keeps other threads from refilling the cache meanwhile.
        /// </summary>
        public void Lock()
        {
            System.Threading.Monitor.Enter(GetThreadLock());
        }

        public void Unlock()
        {
            System.Threading.Monitor.Exit(GetThreadLock());
        }

        /// <summary>
        /// Joins "/var" and the name with Path.Join, then appends ".sb".
        /// </summary>
        string GetSerializationPath(string name)
        {
            string path = Path.Join("/var", name);
            path += ".sb";
            return path;
        }

        /// <summary>
        /// Runs with the lock already held, since it is reached only from Add and
        /// EnsureBranchExists. It appends first, then ensures the parent path exists, recursing
        /// upward one level at a time.
        /// </summary>
        void AddAction(NamedAction action)
        {
            m_Actions.Add(action);

            string name = action.name;

            string childName;
            string remainder;
            bool bigEnoughToSeparate = SplitPath(name, out childName, out remainder);
            if (bigEnoughToSeparate)
            {
                EnsureBranchExists(remainder);
            }
        }

        /// <summary>
        /// Splits at the last '/': "a/b/c" gives remainder "a/b" and childName "c" and returns
        /// true. A name without '/' returns false with an empty remainder, which ends parent
        /// creation.
        /// </summary>
        bool SplitPath(string name, out string childName, out string remainder)
        {
            int splitIndex = name.LastIndexOf("/");
            if (splitIndex == -1)//special
            {
                childName = name;
                remainder = "";
                return false;
            }

            remainder = name.Substring(0, splitIndex);
            childName = name.Substring(splitIndex + 1, name.Length - (splitIndex + 1));
            return true;
        }

        /// <summary>
        /// Stops at the first path that already has any entry; otherwise adds a NodeAction
        /// placeholder, whose own AddAction call continues upward.
        /// </summary>
        void EnsureBranchExists(string name)
        {
            foreach (NamedAction action in m_Actions)
            {
                if (action.name == name)
                    return;
            }

            NamedAction newAction;
            newAction.name = name;
            newAction.action = new NodeAction();
            AddAction(newAction);
        }

        /// <summary>
        /// Walks from name toward the root through Path.Parent and checks the empty path last,
        /// returning null if nothing matches. A sorter registered exactly at name always applies;
        /// one found on an ancestor applies only if registered with includeSubfolders, otherwise
        /// the search keeps climbing.
        /// </summary>
        Sorter GetSorter(string name)
        {
            string sorter_name = name;
            while (true)
            {
                SorterEntry entry;
                m_Sorters.TryGetValue(sorter_name, out entry);
                if (entry != null)
                {
                    SorterEntry copy = new SorterEntry(entry);
                    // A key shorter than the requested name means the entry was found on an
                    // ancestor.
                    bool inSubFolder = sorter_name.Length < name.Length;
                    bool fail = inSubFolder && copy.includeSubfolders == false;
                    if (!fail)
                    {
                        return copy.sorter;
                    }
                }
                if (sorter_name == "")
                    break;
                sorter_name = Path.Parent(sorter_name);
            }

            return null;
        }
    }
}
