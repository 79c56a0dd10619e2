/*
 * Builds actor trees from a serialization database in two passes. First, actors and components are
 * created, and each component is queued with its serialized object and priority. Then the queue is
 * sorted and every queued component is filled, so a component can reach others through
 * FindComponent. Next, each actor's components run AddRequiredComponents, children before parents,
 * and the roots may then be added to a scene or a parent actor. m_CurrentActor is shared state,
 * set before each component is filled, and relative paths resolve against it. The static
 * Deserialize and DeserializePrefab methods make a new instance and run these steps in this order;
 * NewInstance leaves that to the caller.
 */
using System;
using System.Collections.Generic;
using cynovik.serialization;
using cynovik.m3g;

namespace cynovik.componentsold
{
	public class SceneDeserializer : ISceneLookup
	{
		/// <summary>
		/// One queued component: the actor that owns it, the created but still empty component, the
		/// serialized object to fill it from, and the priority used for sorting.
		/// </summary>
		public struct DeferredComponent
		{
			public Actor actor;			
			public Component component;
			public cynovik.serialization.Object object_;
			public int deserializePriority;

			public DeferredComponent(Actor actor_, Component component_, cynovik.serialization.Object object__, int deserializePriority_)
			{
				actor = actor_;
				component = component_;
				object_ = object__;
				deserializePriority = deserializePriority_;
			}
		}

		public class CompareComponents : IComparer<DeferredComponent>
		{
			/// <summary>
			/// A lower deserializePriority sorts first. The method never returns 0, so two equal
			/// priorities compare as 1 in either argument order, and List.Sort gives no fixed order
			/// among them.
			/// </summary>
			public int Compare(DeferredComponent a, DeferredComponent b)
			{
				if (a.deserializePriority < b.deserializePriority)
				{
					return -1;
				}

				return 1;
			}
		}
		/// <summary>
		/// Created from the given cache; the static entry points set its filter when one is passed,
		/// and Destructor releases it.
		/// </summary>
		private AssetCollection m_AssetCollection;
		/// <summary>
		/// A new scene for whole-scene loads, the caller's scene for the Scene prefab overload, and
		/// null for the other prefab overloads.
		/// </summary>
		private Scene m_Scene;
		private cynovik.serialization.Object m_Asset;
		/// <summary>
		/// Actor whose component is being filled or reset; FindComponent resolves paths without a
		/// leading slash against it.
		/// </summary>
		private Actor m_CurrentActor;
		/// <summary>
		/// Set only by the constructor that NewInstance uses.
		/// </summary>
		private cynovik.serialization.Database m_Database;

		private class ResettableDataProxy
		{
			public cynovik.serialization.Object m_Object;
			public bool m_Cloned;

			public ResettableDataProxy(cynovik.serialization.Object object_)
			{
				m_Object = object_;
				m_Cloned = false;
			}

			public ResettableDataProxy(ResettableDataProxy other)
			{
				m_Object = other.m_Object;
				m_Cloned = other.m_Cloned;
			}

			public ResettableDataProxy()
			{
				m_Object = null;
				m_Cloned = false;
			}
		}

		public static Actor DeserializePrefab(string path, string actorName, Scene scene, ObjectCache cache)
		{
			return DeserializePrefab(path, actorName, scene, cache, null);
		}

		public static Actor DeserializePrefab(string path, string actorName, Scene scene, ObjectCache cache, AssetCollection.AssetFilterType filter)
		{
			Database db = new Database(path);

			if (!db.IsValid())
			{
				return null;
			}

			SceneDeserializer deserializer = new SceneDeserializer(
				db.GetRoot().GetObject("asset"),
				scene,
				cache);

			if (filter != null)
			{
				deserializer.m_AssetCollection.SetAssetFilter(filter);
			}

			// Deserialize the prefab list
			Actor actor = deserializer.DeserializePrefabActor(actorName);

			// Deserialize all deferred components
			deserializer.DeserializeDeferredComponents();

			// When no prefab matched, nothing was queued, so the deferred pass above did no work;
			// the method returns before any notification.
			if (actor == null)
			{
				return null;
			}

			// Notify all root actors that all their components are deserialized
			deserializer.NotifyActorComponents(actor);

			scene.AddRootActor(actor);

			return actor;
		}

		public static Actor DeserializePrefab(string path, string actorName, Actor parent, ObjectCache cache)
		{
			return DeserializePrefab(path, actorName, parent, cache, null);
		}

		public static Actor DeserializePrefab(string path, string actorName, Actor parent, ObjectCache cache, AssetCollection.AssetFilterType filter)
		{
			Database db = new Database(path);

			if (!db.IsValid())
			{
				return null;
			}

			SceneDeserializer deserializer = new SceneDeserializer(
				db.GetRoot().GetObject("asset"),
				null,
				cache);

			if (filter != null)
			{
				deserializer.m_AssetCollection.SetAssetFilter(filter);
			}

			// Deserialize the prefab list
			Actor actor = deserializer.DeserializePrefabActor(actorName);

			// Deserialize all deferred components
			deserializer.DeserializeDeferredComponents();

			// Notify all root actors that all their components are deserialized
			deserializer.NotifyRootActorComponents();

			if (actor == null)
			{
				return null;
			}

			// The prefab goes under parent instead of becoming a scene root, so parent must be
			// non-null whenever an actor was found.
			parent.AddChild(actor);

			return actor;
		}

		public static Actor DeserializePrefab(string path, string actorName, ObjectCache cache)
		{
			return DeserializePrefab(path, actorName, cache, null);
		}

		public static Actor DeserializePrefab(string path, string actorName, ObjectCache cache, AssetCollection.AssetFilterType filter)
		{
			Database db = new Database(path);

			if (!db.IsValid())
			{
				return null;
			}

			SceneDeserializer deserializer = new SceneDeserializer(
				db.GetRoot().GetObject("asset"),
				null,
				cache);

			if (filter != null)
			{
				deserializer.m_AssetCollection.SetAssetFilter(filter);
			}

			// Deserialize the prefab list
			Actor actor = deserializer.DeserializePrefabActor(actorName);

			// Deserialize all deferred components
			deserializer.DeserializeDeferredComponents();

			// Notify all root actors that all their components are deserialized
			deserializer.NotifyRootActorComponents();

			// The actor is not added to any scene or parent here; the caller places it.
			return actor;
		}

		public static Scene Deserialize(string path, ObjectCache cache, AssetCollection.AssetFilterType filter)
		{
			Database db = new Database(path);

			if (!db.IsValid())
			{
				return null;
			}

			// Databases whose asset struct is not named Asset are rejected; the prefab loaders
			// make no such check.
			if (db.GetRoot().GetObject("asset").GetStruct().GetName() != "Asset")
			{
				return null;
			}

			SceneDeserializer deserializer = new SceneDeserializer(
				db.GetRoot().GetObject("asset"),
				cache);

			if (filter != null)
			{
				deserializer.m_AssetCollection.SetAssetFilter(filter);
			}

			// Deserialize root actors
			deserializer.DeserializeRootActors();

			// Deserialize all deferred components
			deserializer.DeserializeDeferredComponents();

			// Notify all root actors that all their components are deserialized
			deserializer.NotifyRootActorComponents();

			// Add the actors to the scene
			deserializer.AddRootActorsToScene();
			
			// Return the deserialized scene object
			return deserializer.GetScene();
		}

		public static Scene Deserialize(string path, AssetCollection.AssetFilterType filter)
		{
			ObjectCache cache = new ObjectCache();
			return Deserialize(path, cache, filter);
		}


		public static SceneDeserializer NewInstance(string path, ObjectCache cache)
		{
			Database db = new Database(path);

			if (!db.IsValid())
			{
				return null;
			}

			if (db.GetRoot().GetObject("asset").GetStruct().GetName() != "Asset")
			{
				return null;
			}

			// This constructor also keeps the database; the caller then runs one of the instance
			// Deserialize methods.
			return new SceneDeserializer(
				db,
				cache);
		}

		public Scene Deserialize()
		{
			DeserializeRootActors();

			// Deserialize all deferred components
			DeserializeDeferredComponents();

			// Notify all root actors that all their components are deserialized
			NotifyRootActorComponents();

			// Add the actors to the scene
			AddRootActorsToScene();

			// Return the deserialized scene object
			return GetScene();
		}

		/// <summary>
		/// stateInc is split into tenths: 4 for actors, 4 for components, 1 after notification and
		/// 1 after adding to the scene. For example, 0.5 gives 0.2, 0.2, 0.05 and 0.05.
		/// </summary>
		public Scene Deserialize(Task task, float stateInc)
		{
			// Break down the amount to how it's used in the methods
			float stateIncTmp = stateInc / 10.0f;

			// Deserialize root actors (40%)
			DeserializeRootActors(task, stateIncTmp * 4);

			// Deserialize all deferred components (40%)
			DeserializeDeferredComponents(task, stateIncTmp * 4);

			// Notify all actors that all their components are deserialized (10%)
			NotifyRootActorComponents();

			task.SetProgress(task.GetProgress() + stateIncTmp);

			// Add the actors to the scene (10%)
			AddRootActorsToScene();

			task.SetProgress(task.GetProgress() + stateIncTmp);

			// Return the deserialized scene object
			return GetScene();
		}

		public void Reset(Actor actor)
		{
		}

		public override AssetCollection GetAssetCollection()
		{
			return m_AssetCollection;
		}

		/// <summary>
		/// Resolves the path to an actor and returns that actor's component of the given type. It
		/// returns null for an empty path, an actor that isn't found, or a missing component. The
		/// path is lowercased before it is compared with root actor names as they are stored.
		/// </summary>
		public override Component FindComponent(string path_, ComponentType type)
		{
			if (path_.Length > 0)
			{
				//using path to walk the actor tree
				string path = path_.ToLower();
				Actor actor = null;
				if (path[0] == '/')
				{
					//removes the leading separator
					int firstIndex = path.IndexOf('/', 1);
					if (firstIndex == -1)
					{
						firstIndex = path.Length;
					}
					string rootActor = path.Substring(1, firstIndex-1);
					foreach (Actor act in m_RootActors)
					{
						if (rootActor == act.GetName())
						{
							if (firstIndex == path.Length)
							{
								actor = act;
							}
							else
							{
								//removes the consumed section of the path
								int nextIndex = firstIndex + 1;
								// For /car/wheel, firstIndex is 4 and next is wheel, looked up
								// under the car root.
								string next = path.Substring(nextIndex, path.Length - nextIndex); 
								actor = act.FindRelativeActor(next); 
							}
							break;
						}
					}
				}
				else
				{
					actor = m_CurrentActor.FindRelativeActor(path);
				}
				
				if (actor != null)
				{
					//check component types
					Component component = actor.GetComponent(type);
					if (component != null)
					{
						return component;
					}
				}
			}
			return null;
		}

		private SceneDeserializer(cynovik.serialization.Database db, ObjectCache cache)
		{
			m_AssetCollection = new AssetCollection(cache);
			m_Scene = new Scene();
			m_Asset = db.GetRoot().GetObject("asset");
			m_Database = db;
		}

		private SceneDeserializer(cynovik.serialization.Object asset, ObjectCache cache)
		{
			m_AssetCollection = new AssetCollection(cache);
			m_Scene = new Scene();
			m_Asset = asset;
		}

		/// <summary>
		/// Uses the caller's scene instead of making one; the prefab loaders pass null when no
		/// scene is wanted.
		/// </summary>
		private SceneDeserializer(cynovik.serialization.Object asset, Scene scene, ObjectCache cache)
		{
			m_AssetCollection = new AssetCollection(cache);
			m_Scene = scene;
			m_Asset = asset;
		}

		/// <summary>
		/// Releases the asset collection and drops this instance's scene reference.
		/// </summary>
		public void Destructor()
		{
			m_AssetCollection.Destructor();
			m_Scene = null;
		}

		private Scene GetScene()
		{
			return m_Scene;
		}

		/// <summary>
		/// Re-applies serialized data to an existing actor tree. Children are matched by name and
		/// reset first, then each listed component found on the actor is filled again in place.
		/// Children or components absent from the actor are skipped, and nothing new is created.
		/// </summary>
		private void ResetActor(Actor actor, cynovik.serialization.Object actorObject)
		{
			// Reset children
			cynovik.serialization.Array children = actorObject.GetArray("children");
			if (children.IsValid())
			{
				for (int i = 0; i < children.Size(); i++)
				{
					cynovik.serialization.Object childObject = children.GetObject(i);

					// Find actor in scene actors corresponding to the object
					string childName = childObject.GetString("name");
					Actor child = actor.FindChild(childName);
					if (child != null)
					{
						ResetActor(child, childObject);
					}
				}
			}

			// Reset components
			m_CurrentActor = actor;
			cynovik.serialization.Array components = actorObject.GetArray("components");
			if (components.IsValid())
			{
				for (int i = 0; i < components.Size(); i++)
				{
					cynovik.serialization.Object componentObject = components.GetObject(i);

					string componentName = componentObject.GetStruct().GetName();
					ComponentType componentType = ComponentType.GetComponentType(componentName);

					// Attempt to find the component
					Component component = actor.GetComponent(componentType);
					if (component != null)
					{
						ResetComponent(component, componentObject);
					}
				}
			}

		}

		private void ResetComponent(Component component, cynovik.serialization.Object componentObject)
		{
			// The component's own type, not the serialized struct name, picks the deserializer.
			component.GetType().Deserialize(component, componentObject, this);
		}

		/// <summary>
		/// Filled by DeserializeActor and drained by DeserializeDeferredComponents; it isn't
		/// cleared afterward.
		/// </summary>
		private List<DeferredComponent> m_DeferredComponents = new List<DeferredComponent>();
		/// <summary>
		/// Top-level actors of this load, in serialized order; FindComponent searches them for
		/// absolute paths.
		/// </summary>
		private List<Actor> m_RootActors = new List<Actor>();

		private void DeserializeRootActors()
		{            
			// Scene assets keep their actors under data.actors, each with nested children and
			// components.
			cynovik.serialization.Array actorsArray = m_Asset.GetObject("data").GetArray("actors");
			
			for (int obj = 0; obj < actorsArray.Size(); ++obj)
			{
				Actor rootActor = DeserializeActor(actorsArray.GetObject(obj));
				m_RootActors.Add(rootActor);
			}
		}

		private void DeserializeRootActors(Task task, float stateInc)
		{
			cynovik.serialization.Array actorsArray = m_Asset.GetObject("data").GetArray("actors");
			int size = actorsArray.Size();
			// Progress advances once per five actors, and size / 5 is integer division. For
			// example, 20 actors give taskInc = stateInc / 4, with steps at indices 5, 10 and 15.
			float taskInc = stateInc / (size / 5);

			for (int obj = 0; obj < size; ++obj)
			{

				Actor rootActor = DeserializeActor(actorsArray.GetObject(obj));
				m_RootActors.Add(rootActor);

				if (obj > 0 && obj % 5 == 0)
				{
					task.SetProgress(task.GetProgress() + taskInc);
				}
			}
		}

		private Actor DeserializePrefabActor(string name)
		{
			// Prefab assets list named prefabs under children. Only the first entry with a
			// matching name is loaded, and null is returned when none matches.
			cynovik.serialization.Array arrayChildren = m_Asset.GetArray("children");
			Actor actor = null;

			for (int i = 0; i < arrayChildren.Size(); i++)
			{
				cynovik.serialization.Object object_ = arrayChildren.GetObject(i);
				if (object_.GetString("name") == name)
				{
					// Deserialize the prefab
					actor = DeserializePrefabActorAsset(object_);
					
					// Add it to the root actors
					m_RootActors.Add(actor);
					break;
				}
			}

			return actor;
		}

		private void DeserializeDeferredComponents()
		{
			//sort the list by deserialize priority
			int count = 0;
			// Components with lower priority values are filled before those with higher ones.
			m_DeferredComponents.Sort(new CompareComponents());
			count = 0;
			foreach (DeferredComponent comp in m_DeferredComponents)
			{
				DeserializeComponent(comp.component, comp.actor, comp.object_);
				count++;
			}
		}

		private void DeserializeDeferredComponents(Task task, float stateInc)
		{
			int count = 0;
			m_DeferredComponents.Sort(new CompareComponents());

			int size = m_DeferredComponents.Count;
			// Progress advances once per twenty components. For example, 100 components give
			// taskInc = stateInc / 5, with steps at counts 20, 40, 60 and 80.
			float taskInc = stateInc / (size / 20);

			foreach (DeferredComponent comp in m_DeferredComponents)
			{
				DeserializeComponent(comp.component, comp.actor, comp.object_);

				if (count > 0 && count % 20 == 0)
				{
					task.SetProgress(task.GetProgress() + taskInc);
				}
				count++;
			}
		}

		private void NotifyRootActorComponents()
		{
			foreach (Actor actor in m_RootActors)
			{
				NotifyActorComponents(actor);
			}
		}

		/// <summary>
		/// Children are handled before their parent, so a whole subtree has its required components
		/// before the parent's own components run AddRequiredComponents.
		/// </summary>
		private void NotifyActorComponents(Actor actor)
		{
			List<Actor> actors = actor.GetChildren();
			foreach (Actor child in actors)
			{
				NotifyActorComponents(child);
			}

            List<Component> notified = new List<Component>();
			List<Component> components = actor.GetComponents();
			bool loop = false;
			
			// Each pass notifies the first component not yet notified and then restarts the scan.
			// Every component is notified once, and if a call appends components to this list,
			// they are reached as well, without continuing an enumeration over a changed list.
			do
			{
				loop = false;
				foreach (Component comp in components)
				{
					if (!notified.Contains(comp))
					{
						notified.Add(comp);
						comp.AddRequiredComponents(actor);
						loop = true;
						break;
					}
				}
			}
			while (loop);
			
			actor.NotifyComponentsParentChanged();
		}

		private void AddRootActorsToScene()
		{
			foreach (Actor rootActor in m_RootActors)
			{
				m_Scene.AddRootActor(rootActor);
			}
		}

		/// <summary>
		/// A prefab asset holds its actor under data and nested prefab assets under children; these
		/// are built recursively and attached with AddChild.
		/// </summary>
		private Actor DeserializePrefabActorAsset(cynovik.serialization.Object asset)
		{
			Actor result = DeserializeActor(asset.GetObject("data"));

			// Compile list of children
			cynovik.serialization.Array childrenArray = asset.GetArray("children");

			for (int i = 0; i < childrenArray.Size(); i++)
			{
				Actor child = DeserializePrefabActorAsset(childrenArray.GetObject(i));

				result.AddChild(child);
			}

			return result;
		}

		/// <summary>
		/// Builds the actor and its whole child subtree depth first. Components of unknown types
		/// are dropped; the rest are created empty and queued.
		/// </summary>
		private Actor DeserializeActor(cynovik.serialization.Object actorObject)
		{
			string name = actorObject.GetString("name");
			string prefab = actorObject.GetString("prefab");

			Actor result = new Actor(name);

			cynovik.serialization.Array children = actorObject.GetArray("children");
			if (children.IsValid())
			{
				for (int i = 0; i < children.Size(); i++)
				{
					Actor child = DeserializeActor(children.GetObject(i));
					result.InternalAddChild(child);
				}
			}

			cynovik.serialization.Array components = actorObject.GetArray("components");
			if (components.IsValid())
			{
				// Determine the number of components and set it on the actor.
				// This is a memory-management optimization: Since actors have
				// a dynamic list of components, the sizing operation can be expensive,
				// and this helps avoid it by telling the actor how many components
				// it will have at least.
				int componentCount = components.Size();
				result.InternalSetComponentCount(components.Size());

				for (int i = 0; i < componentCount; i++)
				{
					cynovik.serialization.Object componentObject = components.GetObject(i);
					Component component = CreateComponent(componentObject);

					if (component != null)
					{
						// Add it to the actor
						result.InternalAddComponent(component);

						// (We shouldn't deserialize it yet, because it might need to be able to find
                        // other components on the actor first)

						// Schedule to be deserialized later
						m_DeferredComponents.Add(new DeferredComponent(result, component, componentObject, component.GetDeserializePriority()));
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Maps the serialized struct name to a registered component type; an unregistered name
		/// yields null, which the caller skips.
		/// </summary>
		private Component CreateComponent(cynovik.serialization.Object componentObject)
		{
			string componentName = componentObject.GetStruct().GetName();
			ComponentType componentType = ComponentType.GetComponentType(componentName);

			if (componentType == null)
			{
				return null;
			}

			Component result = componentType.Create();

			return result;
		}

		/// <summary>
		/// Looks the type up again from the struct name. m_CurrentActor is set first so that
		/// FindComponent calls made while filling resolve relative paths against this actor. It
		/// always returns true.
		/// </summary>
		private bool DeserializeComponent(Component component, Actor actor, cynovik.serialization.Object componentObject)
		{
			string componentName = componentObject.GetStruct().GetName();
			ComponentType componentType = ComponentType.GetComponentType(componentName);

			m_CurrentActor = actor;
			componentType.Deserialize(component, componentObject, this);

			return true;
		}
	}
}
