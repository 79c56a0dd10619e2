/*
 * Base class for actor components. It keeps the owning Actor, which OnAddedToActor sets. Every
 * accessor here reads that actor: scene lookup, debug id and sibling component lookup. Subclasses
 * override the lifecycle hooks and return their own static ComponentType descriptor.
 */
using System;

using cynovik.serialization;


namespace cynovik.componentsold {
public abstract class Component {
    /// <summary>
    /// Subclass descriptors pass this as their second constructor argument, as NodeComponent.Type
    /// does.
    /// </summary>
    private static ComponentType defaultComponent = new ComponentType("Component", null, null, null, true);
    public static ComponentType Type() {
        return defaultComponent;
    }

    /// <summary>
    /// Each subclass returns its own static descriptor. GetDebugID prints that descriptor's name.
    /// </summary>
    public abstract ComponentType GetType();


    private Actor               m_Actor;

    public Actor GetActor() {
        return m_Actor;
    }
    public Actor GetActorUnsafe() {
        return m_Actor;
    }

    public Scene GetScene() {
        if (m_Actor == null) {
            return null;
        }
        return m_Actor.GetScene();
    }


    /**
     * Constructor
     */
    protected Component() {
    }


    /**
     * Destructor
     */
    public virtual void Destructor() {
    }

    /**
     * Component virtuals
     */
    public virtual void AddRequiredComponents(Actor actor) {
    }
    /// <summary>
    /// This is the only place the actor is set. Overrides must call base, or GetActor, GetScene and
    /// GetComponent keep seeing null.
    /// </summary>
    public virtual void OnAddedToActor(Actor actor) {
        m_Actor = actor;
    }
    public virtual void OnActorAddedToScene(Scene scene) {
    }
    public virtual void OnActorParentChanged() {
    }
    public virtual void OnActorReset() {
    }
    public virtual void OnActorEnabled() {
    }
    public virtual void OnActorDisabled() {
    }
    public virtual void OnActorDestroyed() {
    }
    public virtual void OnRemovedFromScene(Scene scene) {
    }
    public virtual void OnRemovedFromActor() {
    }
    public virtual int GetDeserializePriority() {
        return 0;
    }
    public virtual void LoadData(ISceneLookup lookup, cynovik.serialization.Object object_) {
    }

    /// <summary>
    /// For example, this gives "&lt;path:GroupComponent&gt;" when attached and "&lt;(no actor):
    /// GroupComponent&gt;" before attachment.
    /// </summary>
    public string GetDebugID() {
        string  debugID = null;
        if (GetActor() == null) {
            debugID = "<(no actor): " + GetType().GetName() + ">";
        }
        else {
            debugID = "<" + GetActor().GetPath() + ":" + GetType().GetName() + ">";
        }
        return debugID;
    }

    /// <summary>
    /// When no actor is attached, this returns default(T), which is null for a component class.
    /// </summary>
    public T GetComponent<T>(ComponentType type) where T : Component, new() {
        if (m_Actor == null) {
            return default(T);
        }
        return m_Actor.GetComponent<T>(type);
    }
}


}
