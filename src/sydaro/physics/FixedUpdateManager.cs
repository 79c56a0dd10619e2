using cynovik;
using cynovik.physics;
using Vectormath.Aos;
using System.Collections.Generic;

namespace sydaro.physics
{
    /// <summary>
    /// Fixed update manager called during our fixed update
    /// 
    /// Callbacks are registered with a priority and called in order of
    /// descending priority, either before or after the transform update.
    /// </summary>
    public class FixedUpdateManager
    {
        public delegate void FixedUpdateCallback(Timestep ts);

        public FixedUpdateManager()
        {
        }

        /// <summary>
        /// Runs callbacks from highest to lowest priority; equal priorities run in the order they
        /// were added.
        /// </summary>
        public void NotifyPreTransformUpdateCallbacks(Timestep timestep)
        {
            for(int i = 0; i < m_PreTransformsUpdateCallbacks.Count; i++)
            {
                FixedUpdateCallback callback = m_PreTransformsUpdateCallbacks[i].callback;
                callback(timestep);
            }  
        }
        
        /// <summary>
        /// Callbacks cannot be removed once added, and the same delegate added twice runs twice.
        /// </summary>
        public void AddPreTransformUpdateCallback(FixedUpdateCallback callback, int priority)
        {
            SortedInsert(m_PreTransformsUpdateCallbacks, new PrioritisedCallback(callback, priority));
        }

        public void AddPostTransformUpdateCallback(FixedUpdateCallback callback, int priority)
        {
            SortedInsert(m_PostTransformsUpdateCallbacks, new PrioritisedCallback(callback, priority));
        }

        private struct PrioritisedCallback
        {
            public FixedUpdateCallback callback;
            public int priority;

            public PrioritisedCallback(FixedUpdateCallback cb, int p)
            {
                callback = cb;
                priority = p;
            }
        }
        private List<PrioritisedCallback> m_PreTransformsUpdateCallbacks = new List<PrioritisedCallback>();
        private List<PrioritisedCallback> m_PostTransformsUpdateCallbacks = new List<PrioritisedCallback>();

        /// <summary>
        /// Keeps the list sorted by descending priority.
        /// </summary>
        private static void SortedInsert(List<PrioritisedCallback> target, PrioritisedCallback callback)
        {
            // enemurating seems the best way, since we need an index (and iterators are hard in C#) and we can only use Insert on an index.
            if (target.Count == 0)
            {
                target.Add(callback);
                return;
            }
            bool inserted = false;
            for (int i = 0; !inserted && i < target.Count; ++i)
            {
                // Strict > places a newcomer after existing equal priorities, e.g. [5,3] plus 3
                // gives [5,3,3(new)], and plus 4 gives [5,4,3].
                if (callback.priority > target[i].priority)
                {
                    target.Insert(i, callback);
                    inserted = true;
                }
            }
            // The new priority is not above any entry, so it goes last.
            if(!inserted)
            {
                target.Add(callback);
            }
        }
        public void NotifyPostTransformUpdateCallbacks(Timestep timestep)
        {
            for(int i = 0; i < m_PostTransformsUpdateCallbacks.Count; i++)
            {
                FixedUpdateCallback callback = m_PostTransformsUpdateCallbacks[i].callback;
                callback(timestep);
            }  
        }
    }
}
