/*
 * Component that stores only a sphere radius, 1.0 by default, registered as the "Sphere"
 * ComponentType under the base Component type.
 */
using System;

namespace cynovik.componentsold.shapes
{
    public class SphereComponent: cynovik.componentsold.Component
    {
        public SphereComponent()
        {
            m_Radius = 1.0f;
        }

        public SphereComponent(float radius)
        {
            m_Radius = radius;
        }

        public static new ComponentType Type() { return result; }
        public override ComponentType GetType() { return Type(); }
        public float GetRadius() { return m_Radius; }
        /// <summary>
        /// This overload takes a value and stores it as the radius.
        /// </summary>
        public void GetRadius(float radius) { m_Radius = radius; }

        static private ComponentType result = new ComponentType("Sphere", Component.Type());

        float m_Radius;
    }
}
