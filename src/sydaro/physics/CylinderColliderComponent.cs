/*
 * Wraps a Bullet cylinder shape as a collider component. The constructor picks the Bullet class
 * whose axis matches the requested alignment, and GetCollisionShape returns that shape. The
 * component type is registered with no create or deserialize callbacks.
 */
using System;
using cynovik.physics;
using Vectormath.Aos;

namespace sydaro
{
namespace physics
{
public class CylinderColliderComponent : ColliderComponent
{
	public enum Alignment { X, Y, Z };
	
	static private cynovik.componentsold.ComponentType result = new cynovik.componentsold.ComponentType(
		"CylinderCollider",
		ColliderComponent.Type());
	 
    public CylinderColliderComponent(Vector3 halfExtents, Alignment alignment)
        : base()
	{
		// btCylinderShapeX and btCylinderShapeZ derive from btCylinderShape, so one field can hold
		// any of the three. The half extents are converted from Vectormath to Bullet form.
		switch (alignment)
		{
			case Alignment.X:
				m_CylinderShape = new bullet.btCylinderShapeX(BulletConversion.AosToBullet(halfExtents));
				break;
			case Alignment.Y:
				m_CylinderShape = new bullet.btCylinderShape(BulletConversion.AosToBullet(halfExtents));
				break;
			case Alignment.Z:
				m_CylinderShape = new bullet.btCylinderShapeZ(BulletConversion.AosToBullet(halfExtents));
				break;
		}
	}

	static public cynovik.componentsold.ComponentType Type() { return result; }
	public override cynovik.componentsold.ComponentType GetType() { return result; }
	
	public override bullet.btCollisionShape GetCollisionShape() { return m_CylinderShape; }
	
	private bullet.btCylinderShape m_CylinderShape;
}
}
}
