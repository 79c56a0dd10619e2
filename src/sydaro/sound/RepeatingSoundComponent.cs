using System;
using cynovik.serialization;
using general.components;
using cynovik.componentsold.transforms;
using cynovik.physics;
using cynovik.componentsold;
using Object = cynovik.serialization.Object;

namespace sydaro.sound
{
	// Plays its event at its actor's position again and again, a random time between MinInterval and
	// MaxInterval seconds after each start.
	public class RepeatingSoundComponent : UpdateComponent
	{
		static ComponentType Type_result = new ComponentType ("RepeatingSoundComponent", UpdateComponent.Type (), 
			Create, Deserialize);
		
		private string m_EventID;
		private float m_MinInterval;
		private float m_MaxInterval;
		private float m_TimeToNext;
		private static Random s_Random = new Random ();
		
		TransformComponent m_Transform;
		
		public static new ComponentType Type ()
		{
			return Type_result;
		}
		
		public override ComponentType GetType ()
		{
			return Type ();
		}
		
		public static Component Create ()
		{
			return new RepeatingSoundComponent ();
		}
		
		public RepeatingSoundComponent ()
		{
			m_EventID = "";
			m_MinInterval = 0.0f;
			m_MaxInterval = 0.0f;
		}
		
		new public static void Deserialize (Component component, Object object_, cynovik.componentsold.SceneDeserializer sceneDeserializer)
		{
			RepeatingSoundComponent b = (component as RepeatingSoundComponent);
			
			b.m_EventID = object_.GetString ("EventID");
			b.m_MinInterval = object_.GetFloat ("MinInterval");
			b.m_MaxInterval = object_.GetFloat ("MaxInterval");
		}
		
		public override void OnActorAddedToScene (cynovik.componentsold.Scene scene)
		{
			// This is cached once here. Update dereferences it, so Update must not run before the
			// actor is in a scene.
			m_Transform = GetActorUnsafe().GetTransformComponent ();
		}
		
		public override void Update (cynovik.Timestep timestep)
		{
			m_TimeToNext -= timestep.GetSeconds ();
			if (m_TimeToNext <= 0.0f) {
				new Sound (m_EventID, BulletConversion.AosToBullet (m_Transform.GetWorldPosition ()), true);
				// The interval is reset rather than added to, which drops any overshoot. Each gap
				// can therefore run up to one timestep longer than the value drawn.
				m_TimeToNext = NextInterval ();
			}
		}
		
		protected override void OnActivated ()
		{
			m_TimeToNext = NextInterval ();
		}
		
		private float NextInterval ()
		{
			// The result is uniform in [Min, Max). With 2 and 5 and a draw of 0.4 this gives 3.2
			// s. With both left at their default of 0, the event plays on every update.
			return m_MinInterval + (float)s_Random.NextDouble () * (m_MaxInterval - m_MinInterval);
		}
	}
}
