/*
 * Snapshots the local position, rotation and scale of every TransformComponent on an actor and all
 * of its descendant actors at deserialization, and writes those values back when Reset is called.
 * Deserialize first runs the empty LoadData, then walks the actor tree and fills
 * m_SavedComponents. Reset walks the same tree and restores each component that has a saved entry,
 * then calls the actor's OnReset. Components added after the snapshot have no entry and are left
 * untouched.
 */
using System;
using System.Collections.Generic;
using Vectormath.Aos;
using cynovik.serialization;
using cynovik.componentsold.transforms;

namespace cynovik.componentsold
{
	public class ResettableComponent : Component
	{
    public struct TransformComponentDataStore  {
      public Vector3 m_Position;
      public Quat m_Rotation;
      public Vector3 m_Scale;
    }

		/// <summary>
		/// Registers the type name and the Create and Deserialize callbacks, so deserialization can
		/// construct this component and fill it.
		/// </summary>
		internal static ComponentType myComponentType = new ComponentType("ResettableComponent",
			Component.Type (), new ComponentType.CreateCallback (Create),
			new ComponentType.DeserializeCallback (Deserialize));
    /// <summary>
    /// Keyed by the component instance itself, so a restore only matches the exact objects that
    /// were captured.
    /// </summary>
    public Dictionary <TransformComponent, TransformComponentDataStore> m_SavedComponents;

		public static ComponentType Type()
		{
			return myComponentType;
		}

		public override ComponentType GetType()
		{
			return Type ();
		}

		public ResettableComponent() 
		{
      m_SavedComponents = new Dictionary< TransformComponent, 
        TransformComponentDataStore > ();
		}

    public static Component Create()
    {
      return new ResettableComponent();
    }
    
    public static void Deserialize(Component component, 
      serialization.Object object_, SceneDeserializer sceneDeserializer)
    {
      ResettableComponent resettableComponent = component as ResettableComponent;
      resettableComponent.LoadData (sceneDeserializer, object_);
      // The snapshot is taken from whatever the owning actor and its children hold at this moment.
      Actor actor = resettableComponent.GetActor ();
      resettableComponent.SaveComponentData (sceneDeserializer, actor);
    }

    public override void LoadData(ISceneLookup lookup, cynovik.serialization.Object object_)
    {
    }

    public void Reset ()
    {
      Actor actor = GetActor ();
      // A new lookup is built on every Reset; RestoreComponentData points it at each actor it
      // visits.
      SceneLookup lookup = new SceneLookup (GetActor ().GetScene());
      RestoreComponentData (lookup, actor);
      // OnReset runs only after every transform in the tree has been restored.
      actor.OnReset ();
    }

    /// <summary>
    /// Returns -2 as its deserialization priority.
    /// </summary>
    public override int GetDeserializePriority() { return -2; }

    /// <summary>
    /// Depth-first: the actor's own components are captured first, then each child subtree in turn.
    /// </summary>
    protected void SaveComponentData (SceneDeserializer sceneDeserializer, Actor actor) {
      List<Component> components = actor.GetComponents ();
      foreach (Component component in components) {
        // Only TransformComponent.Type() passes this check, which is what makes the cast on the
        // next line valid.
        if (IsCapturedType (component.GetType ())) {
          TransformComponent transformComponent = (TransformComponent)component;
          TransformComponentDataStore dataStore;
          dataStore.m_Scale = transformComponent.GetLocalScale ();
          dataStore.m_Position = transformComponent.GetLocalPosition ();
          dataStore.m_Rotation = transformComponent.GetLocalRotation ();
          // The indexer overwrites, so capturing the same component twice keeps the latest values.
          m_SavedComponents[transformComponent] = dataStore;
        }
      }

      List<Actor> children = actor.GetChildren ();
      foreach (Actor child in children) {
        SaveComponentData (sceneDeserializer, child);
      }
    }

    protected Boolean IsCapturedType(ComponentType type)
    {
      if (type == TransformComponent.Type ()) {
        return true;
      }
      return false;
    }

    protected void RestoreComponentData(SceneLookup lookup, Actor actor)
    {
      lookup.SetCurrentActor (actor);
      List<Component> components = actor.GetComponents ();
      foreach (Component component_ in components) {
        TransformComponent component = component_ as TransformComponent;
        // The `as` cast skips non-transform components, and the key check skips transforms that
        // were never captured.
        if (component != null && m_SavedComponents.ContainsKey(component)) {
          TransformComponentDataStore dataStore = m_SavedComponents [component];
          component.ResetFromResettableComponent (ref dataStore);
        }
      }

      List<Actor> children = actor.GetChildren ();
      foreach (Actor child in children) {
        RestoreComponentData (lookup, child);
      }
    }
	}
}
