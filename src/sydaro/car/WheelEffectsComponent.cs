using System.Collections.Generic;
using cynovik;
using cynovik.componentsold;
using cynovik.math;
using general.components;
using sydaro.debug;
using sydaro.rendering;

namespace sydaro.car
{
    // Tyre smoke: the particle systems under a car's "wheelsmoke" actor emit as hard as the back wheels slide
    public class WheelEffectsComponent : UpdateComponent
    {
        private static ComponentType result = new ComponentType("WheelEffectsComponent", UpdateComponent.Type());

        public static new ComponentType Type() { return result; }
        public override ComponentType GetType() { return Type(); }

        public WheelEffectsComponent()
        {
            m_ParticleSystems = new List<ParticleSystemComponent>();
            m_RaycastCarComponent = null;
        }

        public override void OnAddedToActor(Actor actor)
        {
            base.OnAddedToActor(actor);
            // The particle systems are gathered once, here, so a child particle system added later
            // never gets a rate.
            actor.GetComponentsInChildren(m_ParticleSystems);
        }

        public override void Update(Timestep timestep)
        {
            // This lookup runs every frame until a car is found in a parent actor.
            if (m_RaycastCarComponent == null)
            {
                m_RaycastCarComponent = GetActorUnsafe().FindComponentInParents<RaycastCarComponent>(RaycastCarComponent.Type());
            }

            // The rate stays 0 with no car or with every wheel in the air, so smoke stops while
            // airborne.
            float rate = 0.0f;
            if (m_RaycastCarComponent != null && m_RaycastCarComponent.IsOneWheelGrounded())
            {
                // The slip is mapped linearly to 0..1 between the two tweak angles. For example,
                // min 10, max 30 and slip 20 give 0.5 of the max rate. Below min it clamps to 0,
                // above max to 1.
                float slide = (m_RaycastCarComponent.GetMaxBackWheelSlipAngle() - Tweaks.GetMinSlipAngleForSmoke()) /
                              (Tweaks.GetMaxSmokeSlipAngle() - Tweaks.GetMinSlipAngleForSmoke());
                rate = math.clamp(slide, 0.0f, 1.0f) * Tweaks.GetMaxSmokeParticleSystemRate();
            }

            foreach (ParticleSystemComponent particleSystem in m_ParticleSystems)
            {
                particleSystem.SetRate(rate);
            }
        }

        private List<ParticleSystemComponent> m_ParticleSystems;
        private RaycastCarComponent m_RaycastCarComponent;
    }
}
