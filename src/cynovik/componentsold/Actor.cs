using System;
using System.Collections.Generic;

using cynovik.componentsold.m3g;
using cynovik.componentsold.transforms;
using System.Diagnostics;


namespace cynovik.componentsold
{
    public class Actor
    {

        /// <summary>
        /// The definition of a delegate that is bubbled through an actor hiearchy visiting actors.
        /// </summary>
        /// <param name="act">The actor being passed through</param>
        public delegate void ActorFunc( Actor act );

        /// <summary>
        /// Default constructor for a game actor.
        /// </summary>
        public Actor()
        {
        }

        //Destructor
        public virtual void Destructor()
        {
            // No one should call this directly, delegate to inform ecs via scene management instead

            RemoveAllComponents( true );
            // Remove all children
            RemoveAllChildren( true );
        }

        /// <summary>
        /// Initializes a new instance of the Actor class with the given default name.
        /// </summary>
        /// <param name="name">The default name for the actor.</param>
        public Actor( string name )
        {
            // Names are stored lowercased so FindChild matches case-insensitively. A null name
            // throws here.
            m_Name = name.ToLower();
        }

        /// <summary>
        /// Gets the name of this actor.
        /// </summary>
        /// <returns>The name of the actor</returns>
        public string GetName()
        {
            return m_Name;
        }

        /// <summary>
        /// Strips the name of the actor completely.
        /// </summary>
        public void StripName()
        {
            // A stripped name shows as "(unnamed)" in GetPath.
            m_Name = "";
        }

        /// <summary>
        /// Gets the associated scene for this component.
        /// </summary>
        /// <returns>The scene the component belongs to</returns>
        public Scene GetScene()
        {
            return m_Scene;
        }

        /// <summary>
        /// Gets the parent of this actor.
        /// </summary>
        /// <returns>The parent actor</returns>
        public Actor GetParent()
        {
            return m_Parent;
        }

        /// <summary>
        /// Traverse up the entity hierarchy until the top is found, this is primarily
        /// used when forcing an actor to become a root for the scene.
        /// </summary>
        /// <returns>The root of this actor</returns>
        public Actor GetRoot()
        {
            Actor parent = GetParent();

            if ( parent != null )
            {
                return parent.GetRoot();
            }

            return this;
        }

        /// <summary>
        /// Links the child to the current actor as a child.
        /// </summary>
        /// <param name="child">The child actor to link</param>
        public void InternalAddChild( Actor child )
        {
            // Guards against a cycle where this actor already sits under the child. Debug.Assert
            // is compiled out of release builds, so nothing checks this there.
            Debug.Assert( IsDescendantOf( child ) == false );
            if ( child.GetParent() != null )
            {
                // Detaching without destruction resets the child's parent-enabled flag and takes
                // it out of its scene. This must run before OnAddedToParent, which asserts the
                // child has no parent.
                child.GetParent().RemoveChild( child, false );
            }

            m_Children.Add( child );

            // The child is already in the list when notified.
            child.OnAddedToParent( this );
        }

        public void InternalAddComponent( Component component )
        {
            Debug.Assert( component.GetActor() == null ); // component already added to other actor!
            ComponentType componentType = component.GetType();

            bool allowMultiple = componentType.GetAllowMultiple();

            Debug.Assert( allowMultiple || !HasComponent( componentType ) ); // component already exists on actor!

            // cache some component pointers
            if (componentType.IsOfType(MeshComponent.Type()))
            {
                // Mesh matching uses IsOfType, so subtypes are cached. Transform and group below
                // need an exact type match.
                m_MeshComponent = component as MeshComponent;
            }
            else if ( componentType == TransformComponent.Type() )
            {
                m_TransformComponent = (TransformComponent)component;
            }
            else if ( componentType == GroupComponent.Type() )
            {
                // The group is cached as the node too, so GroupComponent must derive from
                // NodeComponent or this cast throws.
                m_NodeComponent = (NodeComponent)component;
                m_GroupComponent = (GroupComponent)component;
            }

            // Any NodeComponent subtype also refreshes the node cache. When several are added, the
            // last one added wins.
            if ( component is NodeComponent ) 
            {
                m_NodeComponent = component as NodeComponent;
            }


            m_Components.Add( component );
            // The component is in the list before OnAddedToActor runs, so lookups from inside the
            // callback find it.
            component.OnAddedToActor( this );
        }

        /// <summary>
        /// Sets the number of components to be held by this actor.
        /// </summary>
        /// <param name="count">The number of components</param>
        public void InternalSetComponentCount( int count )
        {
            // Count is only the initial capacity. Components already held are dropped without
            // callbacks, so call this before any are added.
            m_Components = new List<Component>( count );
        }

        /// <summary>
        /// Relays to components that there parent has bene changed - allows them to reconfigure ware internal calculation use caching expecting no updates.
        /// This is somewhat awkward, but necessary because of the decomposition of the engine compared to Unity.
        /// </summary>
        public void NotifyComponentsParentChanged()
        {
            // Only this actor's own components are told. Descendants are not visited.
            foreach (Component comp in m_Components)
            {
                comp.OnActorParentChanged();
            }
        }

        /// <summary>
        /// Sets if the parent is enabled or not, this is useful when disabling whole structures.
        /// </summary>
        /// <param name="enabled">If the parent is enabled or not</parm>
        private void SetParentEnabled( bool enabled )
        {
            // Compare effective state before and after so callbacks fire only on a real change.
            // With m_Enabled false, parent changes fire nothing.
            bool beforeEnabled = IsEnabled();
            m_ParentEnabled = enabled;
            bool afterEnabled = IsEnabled();

            // Notify if the enabled status has changed
            if ( afterEnabled != beforeEnabled )
            {
                if (afterEnabled)
                {
                    OnEnabled();
                }
                else
                {
                    OnDisabled();
                }
            }
        }

        /// <summary>
        /// Method that locates the given component
        /// </summary>
        /// <param name="type">The type of component the caller is looking for</parm>
        /// <returns>The located component</returns>
        private Component FindComponent( ComponentType type )
        {
            foreach ( Component component in this.m_Components )
            {
                // IsOfType matches subtypes, so the first component in insertion order that is the
                // type, or derives from it, wins.
                if ( (component.GetType()).IsOfType( type ) )
                {
                    return component;
                }
            }

            return null;
        }

        /// <summary>
        /// Method that locates the given component
        /// </summary>
        /// <param name="type">The type of component the caller is looking for</parm>
        /// <returns>The located component</returns>
        public Component FindComponent(Component component)
        {
            foreach (Component comp  in this.m_Components)
            {
                // Reference equality: a different instance of the same type is not found.
                if ( comp == component )
                {
                    return comp;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the set of components in this actor.
        /// </summary>
        /// <returns>The list of components</returns>
        public List<Component> GetComponents()
        {
            // Returns the live list. Adding or removing through it skips the cached pointers and
            // the component callbacks.
            return m_Components;
        }

        /// <summary>
        /// Obtain a component from this actor.
        /// </summary>
        public T GetComponent<T>( ComponentType type) where T : Component
        {
            return GetComponent(type) as T;
        }

        public Component GetComponent(ComponentType type)
        {
            return FindComponent(type);
        }

        /// <summary>
        /// Gathers all the components in this actor and its children.
        /// </summary>
        /// <returns>Gathered component pointers in a list</returns>
        public void GetComponentsInChildren<T>( Actor actor, List<T> components) where T : Component    
        {
            // Includes the given actor itself and walks depth first. Results are appended, and the
            // list is not cleared.
            actor.GetComponents(components);
            List<Actor> children = actor.GetChildren();

            foreach (Actor child in children)
            {
                GetComponentsInChildren( child, components);
            }
        }

        /// <summary>
        /// Gathers all the components in this actor.
        /// </summary>
        /// <returns>Gathered component pointers in a list</returns>
        public void GetComponents<T>(List<T> components) where T : Component
        {
            foreach ( Component comp in m_Components)
            {
                if ( comp is T )
                {
                    components.Add( comp as T );
                }
            }
        }

        /// <summary>
        /// Gets a particular component in this actor or its children.
        /// </summary>
        /// <param name="type">The type of component the caller is looking for</param>
        /// <returns>The located component</returns>
        public T FindComponent<T>(ComponentType type) where T : Component
        {
            // GetComponent takes the first type match. If that one is not a T, this actor yields
            // null and the search moves on to the children.
            T foundComponent = GetComponent<T>( type );

            if ( foundComponent != null )
            {
                return foundComponent;
            }

            // Depth first: a child's whole subtree is searched before its next sibling.
            foreach ( Actor actor in m_Children )
            {
                foundComponent = actor.FindComponent<T>(type);

                if ( foundComponent != null )
                {
                    return foundComponent;
                }

            }

            return null;
        }


        /// <summary>
        /// Locates the closest ancestor of the actor holding the specified component.
        /// </summary>
        /// <param name="type">The component type to locate</param>
        /// <returns>The component or null if not located in the parent</returns>
        public T FindComponentInParents<T>( ComponentType type ) where T : Component, new()
        {
            Actor parent;

            // Starts at this actor, so a component on this actor is returned before any
            // ancestor's.
            for ( parent = this; parent != null; parent = parent.GetParent() )
            {
                T comp = parent.GetComponent<T>( type );

                if ( comp != null )
                {
                    return comp;
                }
            }

            return null;
        }

        /// <summary>
        /// Determines if the specified component exists
        /// </summary>
        /// <typeparam name="T">Component type to check for</typeparam>
        /// <returns>Whether or not the component exists</returns>
        public bool HasComponent<T>() where T : Component, new()
        {
            // A T is constructed only to read its component type, so T needs a parameterless
            // constructor, and that construction runs on every call.
            T t = new T();
            return HasComponent(t.GetType());
        }

       public bool HasComponent(ComponentType type)
        {
            foreach (Component comp in this.m_Components)
            {
                if ( (comp.GetType()).IsOfType( type ) )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes all compoents from this actor.
        /// </summary>
        /// <param name="withDestruction">Flag indicating if destruction should occur</param>
        public void RemoveAllComponents( bool withDestruction )
        {
            while ( m_Components.Count > 0 )
            {
                // Always takes the head because each call shrinks the list. Iterating with foreach
                // would throw on modification.
                RemoveComponent( m_Components[ 0 ], withDestruction );
            }
        }

        /// <summary>
        /// Removes a component from this entity tree, returning true if the
        /// component was found and removed successfully, false if not.
        /// </summary>
        /// <param name="type">The type of component the caller is looking for</parm>
        /// <returns>Returns true if component was removed correctly</returns>
        public bool RemoveComponent( ComponentType type )
        {
            // Removes only the first matching component, subtypes included, and never destroys it.
            Component component = FindComponent( type );

            if ( component != null )
            {
                RemoveComponent( component );
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Removes a component from this entity tree, returning true if the
        /// component was found and removed successfully, false if not.
        /// </summary>
        /// <param name="component">Component to remove .. note transfer of own[ership.</parm>
        /// <returns>Returns true if component was removed correctly</returns>
        public bool RemoveComponent( Component component )
        {
            // Without destruction, the caller becomes responsible for the detached component.
            return RemoveComponent( component, false );
        }

        /// <summary>
        /// Removes a component from this entity tree, returning true if the
        /// component was found and removed successfully, false if not.
        /// </summary>
        /// <param name="type">The component to be removed</parm>
        /// <param name="withDestruction">Flag indicating if destruction should occur</param>
        /// <returns>Returns true if component was removed correctly</returns>
        public bool RemoveComponent( Component component, bool withDestruction )
        {
            Component componentFound = FindComponent( component );

            bool removed = ( componentFound != null );

            if ( removed == true )
            {
                if ( m_Scene != null )
                {
                    // Scene removal is reported first, while the component is still attached to
                    // this actor.
                    component.OnRemovedFromScene( m_Scene );
                }

                component.OnRemovedFromActor();

                // Cache removal purposes
                if ( component == m_MeshComponent ) 
                {
                    // Cached pointers are cleared so the getters never return a detached
                    // component.
                    m_MeshComponent = null;
                }

                if ( component == m_NodeComponent )
                {
                    m_NodeComponent = null;
                }

                if ( component == m_GroupComponent )
                {
                    m_GroupComponent = null;
                }

                if ( component == m_TransformComponent )
                {
                    m_TransformComponent = null;
                }

                // The component leaves the list only after its callbacks, and is destroyed only
                // after that.
                m_Components.Remove( componentFound );

                if ( withDestruction )
                {
                    component.Destructor();
                    component = null;
                }
            }

            return removed;
        }

        /// <summary>
        /// Gathers all the components in this actor and its children.
        /// </summary>
        /// <returns>Gathered component pointers in a list</returns>
        public void GetComponentsInChildren<T>( List<T> components) where T : Component
        {
            this.GetComponentsInChildren<T>( this, components );
        }

        /// <summary>
        /// Add a required component, if it already exists in the entity tree it will return a pointer 
        /// to that component instead.
        /// </summary>
        /// <param name="type">The type of required component</param>
        /// <returns>Pointer to the located and/or created required component</returns>
        public T AddRequiredComponent<T>( ComponentType type ) where T : Component, new()
        {
            // Looks on this actor only, not on its children or parents.
            T requiredComponent = GetComponent<T>( type );

            // If there's no component, then create it.
            if ( requiredComponent == null )
            {
                T createdRequiredComponent = new T();

                // AddComponent also adds whatever components the new one requires.
                AddComponent( createdRequiredComponent );

                return createdRequiredComponent;
            }

            // There was a component, so just return you muppet!
            return requiredComponent;
        }

        /// <summary>
        /// Add a required component, if it already exists in the entity tree it will return a pointer 
        /// to that component instead.
        /// </summary>
        /// <param name="createdComponentToAdd">The component under creation</param>
        /// <returns>Pointer to the located and/or created required component</returns>
        public Component AddRequiredComponent( Component createdComponentToAdd )
        {
            if (createdComponentToAdd == null)
            {
                return null;
            }
            
            // An existing component of this type or a subtype satisfies the request. The passed
            // instance is then not added and stays with the caller.
            Component requiredComponent = GetComponent( createdComponentToAdd.GetType() );

            // If there's no component, then add the given one.
            if (requiredComponent == null)
            {
                    AddComponent(createdComponentToAdd);
                    return createdComponentToAdd;
            }

            // There was a component, so just return you muppet!
            return requiredComponent;
        }

        #region Child Actor Management

        /// <summary>
        /// Gets the list of child actors.
        /// </summary>
        /// <returns>The list of actors</returns>
        public List<Actor> GetChildren()
        {
            return m_Children;
        }

        /// <summary>
        /// Determines if this actor is a descendant of the specified actor.
        /// </summary>
        /// <param name="actor">The actor in the entity hierarchy to query if this object is a descendant of</param>
        /// <returns>True if this object is actually a descendant</returns>
        public bool IsDescendantOf( Actor actor )
        {
            if ( actor == null )
            {
                return false;
            }

            // Strict: an actor is not its own descendant.
            if ( actor == this )
            {
                return false;
            }

            if ( m_Parent == null )
            {
                return false;
            }

            if ( m_Parent == actor )
            {
                return true;
            }

            return m_Parent.IsDescendantOf( actor );
        }
        #endregion

        #region Actor Messages

        /// <summary>
        /// Adds the specified component to this actor.
        /// </summary>
        /// <param name="component">The component to add</param>
        public void AddComponent( Component component )
        {
            this.InternalAddComponent( component );
            // Runs after the component is attached, so its required components are added to an
            // actor that already holds it.
            component.AddRequiredComponents( this );
        }

        /// <summary>
        /// Adds a child entity to this actor. Any parent is removed before assigning a new
        /// one.
        /// </summary>
        /// <param name="child">An entity to set as a new child</param>
        public void AddChild( Actor child )
        {
            // Link first, so the child is in place before its enabled state and its components are
            // updated.
            this.InternalAddChild( child );

            // ensure our flags propagate correctly
            child.SetParentEnabled( this.IsEnabled() );
            // Components learn of the new parent after the enabled state has been pushed down from
            // this actor.
            child.NotifyComponentsParentChanged();
        }

        /// <summary>
        /// Removes a child from the actor's tree.
        /// </summary>
        /// <param name="child">An actor that is a decendant</param>
        /// <param name="withDestruction">Flag indicating if destruction should occur</param>
        public void RemoveChild( Actor child, bool withDestruction )
        {
            Debug.Assert( child.GetParent() == this );
            Debug.Assert( m_Children.Contains( child ) );

            // A kept child has parent-enabled reset with callbacks, so its state then follows its
            // own flag. A child about to be destroyed gets no enable callbacks.
            if ( !withDestruction )
            {
                child.SetParentEnabled( true );
            }

            // Leaves the scene while the parent link still exists.
            child.OnRemovedFromParent();

            child.NotifyComponentsParentChanged();

            if ( withDestruction )
            {
                // The destruction notice goes down the whole subtree before the child leaves the
                // list.
                child.OnDestroying();
            }

            m_Children.Remove( child );

            if ( withDestruction )
            {
                // Destructor then removes and destroys the child's components and children.
                child.Destructor();
            }
        }

        /// <summary>
        /// Removes all children.
        /// </summary>
        /// <param name="withDestruction">Flag indicating if destruction should occur</param>
        public void RemoveAllChildren( bool withDestruction )
        {
            while ( m_Children.Count > 0 )
            {
                // Same head-removal pattern as RemoveAllComponents.
                RemoveChild( m_Children[ 0 ], withDestruction );
            }
        }

        /// <summary>
        /// Informs components and children that the actor has been added to a scene.
        /// </summary>
        /// <param name="scene">The scene the actor has been added to</param>
        public void OnAddedToScene( Scene scene )
        {
            // Scene may be set directly if we're a root, so have to be able to repeat this 
            // without affecting parent 
            System.Diagnostics.Debug.Assert( m_Scene == null );

            // Set before notifying components, so GetScene already returns it inside their
            // callbacks. Children are updated after the components.
            m_Scene = scene;
            

            foreach ( Component component in m_Components )
            {
                component.OnActorAddedToScene(scene);
            }

            // Update children
            foreach ( Actor child in m_Children )
            {
                child.OnAddedToScene( scene );
            }
        }

        /// <summary>
        /// Informs components and children that the actor has been added to an actor as a parent.
        /// </summary>
        /// <param name="parent">The parent to add</param>
        public void OnAddedToParent( Actor parent )
        {
            System.Diagnostics.Debug.Assert( m_Parent == null );

            m_Parent = parent;
            
            // An actor added under a parent that is outside any scene stays out of one.
            if (m_Parent.GetScene() != null)
            {
                OnAddedToScene(m_Parent.GetScene());
            }
        }

        /// <summary>
        /// Informs components and children that it has been removed from an actor.
        /// </summary>
        public void OnRemovedFromParent()
        {
            if ( m_Scene != null)
            {
                // Remove from scene
                OnRemovingFromScene( m_Scene );
            }

            // Removal from the scene runs before this check and before the parent is cleared.
            Debug.Assert( m_Parent != null );

            // Reset directly, without enabled callbacks. When the child is kept, RemoveChild has
            // already done the notifying reset.
            m_ParentEnabled = true;
            m_Parent = null;
        }

        /// <summary>
        /// Informs components and children that the actor has been reset.
        /// </summary>
        public void OnReset()
        {
            foreach ( Component component in m_Components )
            {
                component.OnActorReset();
            }

            // Update children
            foreach (Actor child in m_Children)
            {
                child.OnReset();
            }


        }

        /// <summary>
        /// Informs components and children that the actor is disabled.
        /// </summary>
        public void OnDisabled()
        {
            foreach ( Component component in m_Components )
            {
                component.OnActorDisabled();
            }

            foreach ( Actor child in m_Children )
            {
                // Each child fires its own OnDisabled only if it was enabled, which cascades down
                // the tree.
                child.SetParentEnabled( false );
            }


        }

        /// <summary>
        /// Informs components and children that the actor is enabled.
        /// </summary>
        public void OnEnabled()
        {
            foreach ( Component component in m_Components )
            {
                component.OnActorEnabled();
            }

            // Update children
            foreach ( Actor child in m_Children )
            {
                // Children disabled by their own flag stay disabled and fire nothing.
                child.SetParentEnabled( true );
            }
        }

        /// <summary>
        /// Informs components and children that the actor is destroyed.
        /// </summary>
        public void OnDestroying()
        {
            foreach ( Component component in m_Components )
            {
                component.OnActorDestroyed();
            }

            foreach ( Actor child in m_Children )
            {
                child.OnDestroying();
            }
        }

        /// <summary>
        /// Informs components and children that the actor is removed from a scene.
        /// </summary>
        /// <param name="scene">The scene to remove</param>
        public void OnRemovingFromScene( Scene scene )
        {
            // Update components
            foreach ( Component component in m_Components )
            {
                component.OnRemovedFromScene( scene );
            }

            // Update children
            foreach ( Actor child in m_Children )
            {
                child.OnRemovingFromScene( scene );
            }

            // Cleared last, so components and children still see the scene while they are
            // notified.
            m_Scene = null;
        }

        /// <summary>
        /// Sets the enabled mode of this actor.
        /// </summary>
        /// <param name="enabled">Flag indicating if the actor is enabled</param>
        public void SetEnabled( bool enabled )
        {
            bool beforeEnabled = IsEnabled();
            m_Enabled = enabled;
            bool afterEnabled = IsEnabled();

            // Notify if the enabled status has changed
            if ( afterEnabled != beforeEnabled )
            {
                if ( afterEnabled )
                {
                    OnEnabled();
                }
                else
                {
                    OnDisabled();
                }
            }
        }

        /// <summary>
        /// Determines whether the activity is enabled or not.
        /// </summary>
        /// <returns>Whether the actor is enabled or not</returns>
        public bool IsEnabled()
        {
            // Effective state: for example, m_Enabled true under a disabled parent gives false.
            return m_Enabled && m_ParentEnabled;
        }

        #endregion

        #region Actor Utility Functions

        /// <summary>
        /// Takes a path string and attempts to resolve it to a new actor.
        /// </summary>
        /// <param name="path">The path to take in the current hierarchy</param>
        /// <returns>Returns this actor if path resolution failed</returns>
        public Actor FindRelativeActor( string path )
        {
            // Take latest lump before dot or end of line
            int sepIdx = path.IndexOf( '/' );
            // Takes the text before the first '/'. For example, "../a/b" gives "..", then "a/b" is
            // resolved from the parent.
            string name = path.Substring( 0, sepIdx == -1 ? path.Length : sepIdx );

            if ( name == ".." )
            {
                // Explicit parent
                Actor parent = this.GetParent();
                // With no parent, resolution stops and returns this actor rather than null.
                if ( parent == null )
                    return this;

                if ( sepIdx != -1 )
                    return parent.FindRelativeActor( path.Substring( sepIdx + 1 ) );

                return parent;
            }

            if ( name == "." )
            {
                // Current node
                if ( sepIdx != -1 )
                    return FindRelativeActor( path.Substring( sepIdx + 1 ) );

                return this;
            }

            // Other node - find in children
            Actor child = FindChild( name );
            if ( child == null )
                return this;

            if ( sepIdx != -1 )
            {
                // There's another lump, must be more children
                string remainder = path.Substring( sepIdx + 1 );
                Actor childMatch = child.FindRelativeActor( remainder );
                if ( childMatch == null )
                    return this;

                return childMatch;
            }

            return child;
        }

        /// <summary>
        /// Locates a specific child by name - not recursive.
        /// </summary>
        /// <param name="name">The name of the child to find</param>
        /// <returns>Returns the actor if found or this actor</returns>
        public Actor FindChild( string name )
        {
            // Lowered to match the lowercased stored names. An actor from the default constructor
            // has a null name and never matches.
            string lowerName = name.ToLower();

            foreach ( Actor actor in m_Children )
            {
                // When names repeat, the first child in insertion order is returned.
                if ( actor.GetName() == lowerName )
                {
                    return actor;
                }
            }

            // Never returns null; a miss yields this actor.
            return this;
        }

        /// <summary>
        /// Traverses each actor and its descendants and so forth.
        /// </summary>
        /// <param name="func">The per actor callback</param>
        public void ForEachActor( ActorFunc func )
        {
            // Preorder: the callback sees a parent before any of its children.
            func( this );

            foreach ( Actor actor in m_Children )
            {
                actor.ForEachActor( func );
            }
        }

        /// <summary>
        /// Searches for the given mesh component on this actor.
        /// </summary>
        /// <returns>The located mesh</returns>
        public MeshComponent GetMeshComponent()
        {
            return m_MeshComponent;
        }

        /// <summary>
        /// Searches for the given node component on this actor.
        /// </summary>
        /// <returns>The located node</returns>
        public NodeComponent GetNodeComponent()
        {
            return m_NodeComponent;
        }

        /// <summary>
        /// Searches for the given group component on this actor.
        /// </summary>
        /// <returns>The located node</returns>
        public GroupComponent GetGroupComponent()
        {
            return m_GroupComponent;
        }

        /// <summary>
        /// Searches for the given Transform component on this actor.
        /// </summary>
        /// <returns>The located transform</returns>
        public TransformComponent GetTransformComponent()
        {
            return m_TransformComponent;
        }

        /// <summary>
        /// Gets the full path for this actor.
        /// </summary>
        /// <returns>The full path, containing (unnamed) for any actors with unassigned names</returns>
        public string GetPath()
        {
            // For example, a root "world" with an unnamed child gives "/world/(unnamed)".
            string name = string.IsNullOrEmpty( GetName() ) ? "(unnamed)" : GetName();
            Actor parent = GetParent();
            return parent == null ? "/" + name : parent.GetPath() + "/" + name;
        }
        #endregion


        #region Private Variables
        /// <summary>
        /// The actor name.
        /// </summary>
        private string m_Name;
        private Scene m_Scene;
        private Actor m_Parent;
        private MeshComponent m_MeshComponent;
        private GroupComponent m_GroupComponent;
        private NodeComponent m_NodeComponent;
        private TransformComponent m_TransformComponent;
        private List<Component> m_Components = new List<Component>();
        private List<Actor> m_Children = new List<Actor>();
        /// <summary>
        /// Both flags start true. The actor is enabled only while both are true.
        /// </summary>
        private bool m_Enabled = true;
        private bool m_ParentEnabled = true;

        #endregion
    }
}
