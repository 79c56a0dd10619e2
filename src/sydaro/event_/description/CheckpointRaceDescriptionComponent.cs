/*
 * Adds a checkpoint sequence name and a start-line link to the race description. Both are filled
 * when the scene deserializer calls the registered Deserialize callback, which forwards to
 * LoadData.
 */
using System;
using cynovik.componentsold;
using cynovik.serialization;

namespace sydaro.event_.description
{
	public class CheckpointRaceDescriptionComponent : RaceDescriptionComponent
	{
		private string m_CheckpointSequenceName;
		
		private StartLineNameComponent m_StartLineName;

		public CheckpointRaceDescriptionComponent()
			: base()
		{
		}

		public static new ComponentType Type()
		{
			return s_Type;
		}

		public override ComponentType GetType()
		{
			return CheckpointRaceDescriptionComponent.Type();
		}

		public static new Component Create()
		{
			return new CheckpointRaceDescriptionComponent();
		}

		public static new void Deserialize( Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
		{
			CheckpointRaceDescriptionComponent checkpointRaceDescriptionComponent = component as CheckpointRaceDescriptionComponent;
			// Passes the scene deserializer on as the lookup that LoadData uses to resolve
			// component paths.
			checkpointRaceDescriptionComponent.LoadData(sceneDeserializer, object_);
		}

		public override void LoadData( ISceneLookup lookup, cynovik.serialization.Object object_)
		{
			this.m_CheckpointSequenceName = object_.GetString("CheckpointSequenceName");
			// Resolves the nested StartLineName object's Path through the scene lookup. If that
			// yields nothing of the start-line type, the start-line component on this component's
			// own actor is used instead.
			this.m_StartLineName = (lookup.FindComponent(object_.GetObject("StartLineName").GetString("Path"), StartLineNameComponent.Type()) as StartLineNameComponent);
			if (this.m_StartLineName == null)
			{
				this.m_StartLineName = this.GetActorUnsafe().GetComponent<StartLineNameComponent>(StartLineNameComponent.Type());
			}
		}

		public string GetCheckpointSequenceName()
		{
			return this.m_CheckpointSequenceName;
		}

		public string GetStartLineName()
		{
			// Requires LoadData to have found a start-line component by one of its two routes.
			return this.m_StartLineName.GetName();
		}

		private static readonly ComponentType s_Type = new ComponentType("CheckpointRaceDescriptionComponent", Component.Type(), new ComponentType.CreateCallback(CheckpointRaceDescriptionComponent.Create), new ComponentType.DeserializeCallback(CheckpointRaceDescriptionComponent.Deserialize));
	}
}
