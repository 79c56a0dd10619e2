/*
 * Box shape component storing half extents, which default to 0.5 per axis, a unit cube. One static
 * ComponentType "Box", built from Component.Type(), is returned by both Type() and the GetType
 * override for every instance.
 */
using System;
using Vectormath.Aos;

namespace cynovik.componentsold.shapes {
	public class BoxComponent : Component
	{
		private Vector3 m_HalfExtents;
		private static ComponentType result = new ComponentType("Box", Component.Type());
		
		public BoxComponent()
		{
			this.m_HalfExtents = new Vector3(0.5f, 0.5f, 0.5f);
		}
		
		public BoxComponent(Vector3 halfExtents)
		{
			this.m_HalfExtents = halfExtents;
		}
		
		public static ComponentType Type()
		{
			return result;
		}
		
		public override ComponentType GetType()
		{
			return Type();
		}
		
		public Vector3 GetHalfExtents()
		{
			return this.m_HalfExtents;
		}
		
		public void SetHalfExtents(Vector3 halfExtents)
		{
			this.m_HalfExtents = halfExtents;
		}
	}
}
