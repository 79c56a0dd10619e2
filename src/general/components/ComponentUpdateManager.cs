using System;
using System.Collections.Generic;
using cynovik.componentsold;

namespace general.components
{
	/// <summary>
	/// Updates the UpdateComponents of the actors it is given, layer by layer: each component goes to
	/// the layer named by its layer name (else the default layer); layers update from the highest
	/// priority down, fixed-update layers on FixedUpdate and the others on FrameUpdate.
	/// </summary>
	public class ComponentUpdateManager
	{
		public enum UpdateType
		{
			FrameUpdateComponent,
			FixedUpdateComponent
		}

		private class Layer
		{
			public string name;
			public int priority;
			public UpdateType updateType;
			public List<UpdateComponent> components = new List<UpdateComponent>();
		}

		private List<Layer> m_Layers = new List<Layer>();

		public static string GetDefaultLayerName()
		{
			return "Default";
		}

		/// <summary>
		/// The default layer always exists, so FindLayer can fall back to it for unknown layer
		/// names.
		/// </summary>
		public ComponentUpdateManager()
		{
			AddLayer(GetDefaultLayerName(), 0);
		}

		public void AddLayer(string name, int priority)
		{
			AddLayer(name, priority, UpdateType.FrameUpdateComponent);
		}

		public void AddLayer(string name, int priority, UpdateType updateType)
		{
			Layer layer = new Layer();
			layer.name = name;
			layer.priority = priority;
			layer.updateType = updateType;

			// Inserts after every layer of equal or higher priority, so equal priorities keep the
			// order they were added in: with 5 and 0 present, a new 0 goes last.
			int index = 0;
			while (index < m_Layers.Count && m_Layers[index].priority >= priority)
			{
				index++;
			}
			m_Layers.Insert(index, layer);
		}

		/// <summary>
		/// Returns the first layer with that name, otherwise the default layer.
		/// </summary>
		private Layer FindLayer(string name)
		{
			Layer defaultLayer = null;
			foreach (Layer layer in m_Layers)
			{
				if (layer.name == name)
				{
					return layer;
				}
				if (layer.name == GetDefaultLayerName())
				{
					defaultLayer = layer;
				}
			}
			return defaultLayer;
		}

		/// <summary>
		/// Adds the update components of the actor and of all its descendants.
		/// </summary>
		public void AddActor(Actor actor)
		{
			List<UpdateComponent> components = new List<UpdateComponent>();
			actor.GetComponentsInChildren<UpdateComponent>(components);
			foreach (UpdateComponent component in components)
			{
				Layer layer = FindLayer(component.GetLayerName());
				// Skips a component already in its layer, so adding the same actor twice does not
				// update it twice.
				if (!layer.components.Contains(component))
				{
					layer.components.Add(component);
				}
			}
		}

		public void RemoveActor(Actor actor)
		{
			List<UpdateComponent> components = new List<UpdateComponent>();
			actor.GetComponentsInChildren<UpdateComponent>(components);
			// Searches every layer, so removal works even if a component's layer name now points
			// somewhere else.
			foreach (Layer layer in m_Layers)
			{
				foreach (UpdateComponent component in components)
				{
					layer.components.Remove(component);
				}
			}
		}

		/// <summary>
		/// Activates the components of enabled actors that are not active yet.
		/// </summary>
		public void Activate()
		{
			foreach (Layer layer in m_Layers)
			{
				foreach (UpdateComponent component in layer.components)
				{
					Actor actor = component.GetActor();
					// A component with no actor is activated as well.
					if (!component.IsActivated() && (actor == null || actor.IsEnabled()))
					{
						component.Activate();
					}
				}
			}
		}

		public void FixedUpdate(cynovik.Timestep timestep)
		{
			Update(UpdateType.FixedUpdateComponent, timestep);
		}

		public void FrameUpdate(cynovik.Timestep timestep)
		{
			Update(UpdateType.FrameUpdateComponent, timestep);
		}

		private void Update(UpdateType updateType, cynovik.Timestep timestep)
		{
			foreach (Layer layer in m_Layers)
			{
				if (layer.updateType != updateType)
				{
					continue;
				}
				// Iterates a copy, so an update may add or remove components in this layer without
				// breaking the loop.
				foreach (UpdateComponent component in layer.components.ToArray())
				{
					if (component.IsActivated())
					{
						component.Update(timestep);
					}
				}
			}
		}
	}
}
