/*
 * Holds a player grid position and five grid offsets read from scene data, and hands each offset
 * back truncated to an int. The static ComponentType ties the type name and parent type to Create
 * and Deserialize. Deserialize overwrites the field defaults with the serialized values.
 */
using cynovik.componentsold;
using cynovik.serialization;

namespace sydaro.event_
{
	public class StartingGridComponent: Component
	{
		/// <summary>
		/// Stays -1 unless Deserialize supplies a PlayerPosition.
		/// </summary>
		private int m_PlayerPosition = -1;
		private float m_GridRankOffset = 5;
		private float m_GridLeftFrontOffset = 0;
		private float m_GridRightFrontOffset = 0;
		private float m_GridLeftFileOffset = -3;
		private float m_GridRightFileOffset = 2;
		
		static private ComponentType result = new ComponentType
				(  "StartingGridComponent",
				     cynovik.componentsold.Component.Type(),
				     new ComponentType.CreateCallback(Create),
				     new ComponentType.DeserializeCallback(Deserialize)
				);

		public static ComponentType Type()
		{
			return result;
		}

		public override ComponentType GetType()
		{
			return Type();
		}

		public static Component Create()
		{
			return new StartingGridComponent();
		}

		/// <summary>
		/// The component must be a StartingGridComponent, because the result of the as cast is
		/// dereferenced without a check. Every field is replaced, so the initializer defaults last
		/// only until this runs.
		/// </summary>
		public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
		{
			StartingGridComponent component_ = component as StartingGridComponent;
			
			component_.m_PlayerPosition = object_.GetInt("PlayerPosition");
			component_.m_GridRankOffset = object_.GetFloat("GridRankOffset");
			component_.m_GridLeftFrontOffset = object_.GetFloat("GridLeftFrontOffset");
			component_.m_GridRightFrontOffset = object_.GetFloat("GridRightFrontOffset");
			component_.m_GridLeftFileOffset = object_.GetFloat("GridLeftFileOffset");
			component_.m_GridRightFileOffset = object_.GetFloat("GridRightFileOffset");
		}

		public override void AddRequiredComponents(Actor actor)
		{
			base.AddRequiredComponents(actor);
		}

		public override void OnActorAddedToScene(Scene scene)
		{
			base.OnActorAddedToScene(scene);
		}

		public int GetPlayerPosition()
		{
			return m_PlayerPosition;
		}

		/// <summary>
		/// Each getter casts the stored float to int, which truncates toward zero: 2.7 gives 2 and
		/// -3.5 gives -3.
		/// </summary>
		public int GetGridRankOffset() { return (int)m_GridRankOffset; }

		public int GetGridLeftFrontOffset() { return (int)m_GridLeftFrontOffset; }
		
		public int GetGridRightFrontOffset() { return (int)m_GridRightFrontOffset; }
		
		public int GetGridLeftFileOffset() { return (int)m_GridLeftFileOffset; }
		
		public int GetGridRightFileOffset() { return (int)m_GridRightFileOffset; }
	}
}
