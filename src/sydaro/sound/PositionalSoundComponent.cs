/*
 * Plays a sound event at its actor's world position. The event name and looping flag come from
 * deserialisation. Activation creates and starts the Sound; each Update moves it to the
 * transform's current world position with zero velocity vectors and restarts it if it is looping
 * and has stopped. Deactivation stops and drops the Sound. The transform is cached when the actor
 * joins the scene, which Update relies on once a sound exists.
 */
using System;
using cynovik.serialization;
using general.components;
using cynovik.componentsold.transforms;
using bullet;
using cynovik.physics;
using cynovik.componentsold;
using Object = cynovik.serialization.Object;

namespace sydaro.sound
{
	public class PositionalSoundComponent : UpdateComponent
	{
		/// <summary>
		/// Registers the type name with UpdateComponent as parent, along with the factory and
		/// deserialise callbacks.
		/// </summary>
		static ComponentType Type_result = new ComponentType ("PositionalSoundComponent", UpdateComponent.Type (), 
			Create, Deserialize);
		
		private string m_EventID;
		private bool m_Looping;
		
		TransformComponent m_Transform;
		
		Sound m_Sound;
		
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
			return new PositionalSoundComponent ();
		}
		
		public PositionalSoundComponent ()
		{
			m_EventID = "";
			m_Looping = false;
		}
		
		new public static void Deserialize (Component component, Object object_, cynovik.componentsold.SceneDeserializer sceneDeserializer)
		{
			PositionalSoundComponent b = (component as PositionalSoundComponent);
			
			b.m_EventID = object_.GetString ("EventID");
			b.m_Looping = object_.GetBoolean ("Looping");
		}
		
		public override void OnActorAddedToScene (cynovik.componentsold.Scene scene)
		{
			m_Transform = GetActorUnsafe().GetTransformComponent ();
		}
		
		public override void Update (cynovik.Timestep timestep)
		{
			// Null before activation and after deactivation, so Update does nothing in those
			// periods.
			if (m_Sound != null) {
				m_Sound.Set3DAttributes (BulletConversion.AosToBullet (m_Transform.GetWorldPosition ()),
					BulletConversion.AosToBullet (new Vectormath.Aos.Vector3 (0.0f, 0.0f, 0.0f)),
					BulletConversion.AosToBullet (new Vectormath.Aos.Vector3 (0.0f, 0.0f, 0.0f)));
				
				// Non-looping sounds play once per activation; looping ones are restarted on the
				// first Update after they stop.
				if (m_Looping && !m_Sound.IsPlaying ()) {
					m_Sound.Start ();	
				}
			}
		}
		
		protected override void OnActivated ()
		{
			m_Sound = new Sound (m_EventID);
			m_Sound.Start ();
		}
		
		protected override void OnDeactivated ()
		{
			m_Sound.Stop ();
			m_Sound = null;
		}
		
	}
}
