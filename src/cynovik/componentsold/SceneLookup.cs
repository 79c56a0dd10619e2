using System;

namespace cynovik.componentsold
{
    /// <summary>
    /// Finds components of the actors of a live scene by path: "/root/child" from the scene's
    /// root actors, any other path relative to the current actor.
    /// </summary>
    public class SceneLookup : ISceneLookup
    {
        private Scene m_Scene;
        private Actor m_CurrentActor;

        public SceneLookup(Scene scene)
        {
            m_Scene = scene;
            m_CurrentActor = null;
        }

        public void SetCurrentActor(Actor actor)
        {
            m_CurrentActor = actor;
        }

        public override AssetCollection GetAssetCollection()
        {
            return null;
        }

        /// <summary>
        /// An empty path returns null. A path starting with '/' goes to Scene.GetActor without that
        /// slash. Any other path needs SetCurrentActor first. With no scene or current actor the
        /// result is null.
        /// </summary>
        public override Component FindComponent(string path_, ComponentType type)
        {
            if (path_.Length == 0)
            {
                return null;
            }

            string path = path_.ToLower();
            Actor actor = null;
            if (path[0] == '/')
            {
                if (m_Scene != null)
                {
                    actor = m_Scene.GetActor(path.Substring(1));
                }
            }
            else if (m_CurrentActor != null)
            {
                actor = m_CurrentActor.FindRelativeActor(path);
            }

            if (actor == null)
            {
                return null;
            }
            return actor.GetComponent(type);
        }
    }
}
