/*
 * Supplies a static infinite-plane collision shape, built once from an Aos normal and a plane
 * constant converted to Bullet types. Its component type is registered as a child of the collider
 * type.
 */
using System;
using bullet;
using cynovik.componentsold;
using cynovik.physics;

namespace sydaro.physics
{
	public class PlaneColliderComponent : ColliderComponent
	{
		btStaticPlaneShape m_PlaneShape;

		public PlaneColliderComponent(Vectormath.Aos.Vector3 normal, float distance)
		{
			m_PlaneShape = new btStaticPlaneShape(BulletConversion.AosToBullet(normal), distance);
		}

		#region ColliderComponent Members
		public new static ComponentType Type()
		{
			return PlaneColliderComponent.result;
		}

		public override ComponentType GetType()
		{
			return PlaneColliderComponent.result;
		}

		public override btCollisionShape GetCollisionShape()
		{
			return m_PlaneShape;
		}
		#endregion

		static ComponentType result = new ComponentType("PlaneCollider", ColliderComponent.Type());
	};
}
