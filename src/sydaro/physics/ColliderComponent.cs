using bullet;
using cynovik.componentsold;

namespace sydaro.physics
{
	public abstract class ColliderComponent : Component
	{
		static ComponentType result = new ComponentType( "ColliderComponent", Component.Type() );

		public static new ComponentType Type()
		{
			return result;
		}

		/// <summary>
		/// Each subclass returns its own Bullet shape; the owning rigid body is set and cleared
		/// through the two hooks below.
		/// </summary>
		public abstract btCollisionShape GetCollisionShape();

		public void OnAddedToRigidBody( RigidBodyComponent rigidBody )
		{
			m_RigidBody = rigidBody;
		}

		public void OnRemovedFromRigidBody()
		{
			m_RigidBody = null;
		}

		private RigidBodyComponent m_RigidBody;
	};
}
