/*
 * Turns a wheel's transform by an amount that depends on the speed passed to each update.
 * Deserialize reads the Radius, and OnActorAddedToScene caches the actor's mesh and transform
 * components. UpdateRotation accumulates the turn and sets the local X rotation. The static type
 * registers Create and Deserialize with ComponentType.
 */
using System;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.componentsold.m3g;
using Vectormath.Aos;

namespace sydaro.traffic
{
	public class TrafficDriverWheelComponent : Component
	{
		public static ComponentType Type()
		{
			return type;
		}
		
		public override ComponentType GetType()
		{
			return type;
		}
		
		private static Component Create()
		{
			return new TrafficDriverWheelComponent();
		}
		
		private static void Deserialize(cynovik.componentsold.Component component, cynovik.serialization.Object object_, cynovik.componentsold.SceneDeserializer sceneDeserializer)
		{
			TrafficDriverWheelComponent driverWheel = component as TrafficDriverWheelComponent;
			driverWheel.m_Radius = object_.GetFloat("Radius");
		}
		
		public override void OnActorAddedToScene(cynovik.componentsold.Scene scene)
		{
			m_Wheel = GetActor().GetMeshComponent();
			m_Transform = GetActor().GetTransformComponent();
		}
		
		private static ComponentType type = new ComponentType("TrafficDriverWheelComponent", Component.Type(), new ComponentType.CreateCallback(Create), new ComponentType.DeserializeCallback(Deserialize));
		
		public MeshComponent GetMesh()
		{
			return m_Wheel;
		}

		/// <summary>
		/// Holds 2/π, about 0.6366, not 2π.
		/// </summary>
		private const float M_2_PI = (float)(2.0f / Math.PI);
		
		public void UpdateRotation(float speed)
		{
			// Needs m_Transform, so this must run after OnActorAddedToScene. With radius 1 and
			// speed 1, m_Rotations grows by about 1.571 and the angle becomes about -2.467
			// radians.
			m_Rotations += speed / (M_2_PI * m_Radius);
			
			Quat rotation = Quat.rotationX(m_Rotations/(-M_2_PI));
			m_Transform.SetLocalRotation(rotation);
		}

		private TrafficDriverWheelComponent()
		{
			m_Wheel = null;
			m_Transform = null;
			m_Radius = 0.0f;
			m_Rotations = 0.0f;
		}

		private MeshComponent m_Wheel;
		private TransformComponent m_Transform;
		
		private float m_Radius;
		private float m_Rotations;
	}
}
