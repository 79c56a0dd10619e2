using System;
using System.Collections.Generic;
using cynovik.componentsold.m3g;

using Cam3d = cynovik.componentsold.cameras.CameraComponent;

namespace cynovik.componentsold
{
    // Represents a scene, a grouping of actors.
    public class Scene
    {
        // Default Constructor
        public Scene()
        {
            m_DefaultCamera = null;
            m_Meshes = new System.Collections.Generic.List<MeshComponent>();
        }

        // Default Destructor
        public virtual void Destructor()
        {

            Actor nextActor;
            // Each pass removes the first actor, so the loop ends only once every actor has been
            // taken out of the list. Each actor is told it is leaving the scene before it is
            // destroyed.
            while (m_RootActors.Count > 0)
            {
                nextActor = m_RootActors[0];
                nextActor.OnRemovingFromScene(this);
                nextActor.OnDestroying();
                nextActor.Destructor();
                m_RootActors.Remove(nextActor);
                nextActor = null;
            }

            MeshComponent mesh;
            // Meshes are torn down after all actors have been destroyed.
            while (m_Meshes.Count > 0)
            {
                mesh = m_Meshes[0];
                mesh.Destructor();
                m_Meshes.Remove(mesh);

            }

        }

        // Gets the array of root actors in this scene
        public List<Actor> GetRootActors()
        {
            // This is the live list, so changes made by callers alter the scene directly.
            return m_RootActors;
        }

        public Actor GetActor( string path )
        {
            // locates the given actor given its entire path in the scene.
            int index = path.IndexOf("/");

            // Splits at the first slash only. For example, "a/b/c" matches the root "a" and passes
            // "b/c" on to it.
            string part = index > -1 ? path.Substring( 0, index ) : path;

            foreach (Actor actor in m_RootActors)
            {
                // When several roots share a name, the first one in the list wins. No match
                // returns null.
                if ( actor.GetName() == part )
                {
                    if ( index > -1 )
                    {
                        String name = path.Substring( index + 1, path.Length - index - 1 );
                        return actor.FindRelativeActor( name );
                    }

                    return actor;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds an actor to the scene's root actors.
        /// </summary>
        /// <param name="actor">The actor to add</param>
        public void AddRootActor( Actor actor )
        {
            // The actor is listed even if it already has a scene. Only an actor with no scene is
            // notified.
            m_RootActors.Add( actor );

            if ( actor.GetScene() == null )
            {
                actor.OnAddedToScene( this );
            }
        }

        public void RemoveRootActor( Actor actor )
        {
            if (actor.GetScene() != this)
            {
                // It doesn't belown to this scene
                return;
            }

            if (actor.GetParent() != null)
            {
                // It has a parent, its not a root!
                return;
            }

            foreach (Actor actorInList in m_RootActors)
            {
                if (actorInList == actor)
                {
                    actor.OnRemovingFromScene(this);
                    actor.OnDestroying();
                    actor.Destructor();
                    // Returning right after the removal keeps the foreach from advancing over a
                    // changed list, which would throw.
                    m_RootActors.Remove(actorInList);
                    return;
                }
            }
        }

        /// <summary>
        /// Gets the m3g contents of this scene
        /// </summary>
        /// <returns>The M3g root node</returns>
        public microedition.m3g.Group GetM3GGroup()
        {
            return m_M3gGroup;
        }

        /// <summary>
        /// Sets the m3g group for this scene.
        /// </summary>
        /// <param name="value">The m3g group to set to be the root of this scene</param>
        public void SetM3GGroup( microedition.m3g.Group value )
        {
            m_M3gGroup = value;
        }

        public Cam3d GetDefaultCamera()
        {
            return m_DefaultCamera;
        }

        public void SetDefaultCamera( Cam3d camera )
        {
            m_DefaultCamera = camera;
        }

        // Returns the list of meshes in this scene.
        public List< cynovik.componentsold.m3g.MeshComponent > GetMeshes()
        {
            return m_Meshes;
        }

        /// <summary>
        /// Adds a mesh to the scene's registry of meshes.
        /// </summary>
        /// <param name="mesh">The new mesh to add</param>
        public void AddMeshToScene( cynovik.componentsold.m3g.MeshComponent mesh )
        {
            mesh.GetMesh();
            m_Meshes.Add( mesh );
        }

        /// <summary>
        /// Remove the mesh from this scene's registry.
        /// </summary>
        /// <param name="mesh">The mesg to destroy</param>
        public void RemoveMeshFromScene( cynovik.componentsold.m3g.MeshComponent mesh )
        {
            // This only takes the mesh out of the list. It does not call Destructor on it.
            m_Meshes.Remove( mesh );
        }

        /// <summary>
        /// Visits every actor in this scene.
        /// </summary>
        /// <param name="func">The delegate function to call for each actor.</param>
        public void ForEachActor( Actor.ActorFunc func )
        {
            // The callback must not add or remove root actors, or the enumerator throws.
            foreach ( Actor actor in m_RootActors)
            {
                actor.ForEachActor( func );
            }
        }

        public T FindComponent<T>(ComponentType type) where T : Component
        {

            // Returns the first match, searching roots in list order.
            foreach (Actor actor in m_RootActors)
            {
                T comp = actor.FindComponent<T>(type);
                
                if ( comp != null)
                {
                    return comp;
                }
            }

            return null;
        }

        private microedition.m3g.Group m_M3gGroup;

        // Holds the list of root actors.
        private List<Actor> m_RootActors = new List<Actor>();
        private cynovik.componentsold.cameras.CameraComponent m_DefaultCamera;


        // Holds the list of enlisted meshes.
        private System.Collections.Generic.List< MeshComponent > m_Meshes;
    }
}
