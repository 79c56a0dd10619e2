/*
 * Wraps a particle effect as a mesh component. Each update adds the step to an elapsed-time
 * counter and animates the mesh to that total. SetRate switches every emitter off for a zero or
 * negative rate, or on with the given rate otherwise.
 */
using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.m3g;
using microedition.m3g;
using particles;
using System;

#pragma warning disable 1591

namespace sydaro.rendering
{
    public class ParticleSystemComponent : MeshComponent
    {
        public ParticleSystemComponent(ParticleEffect particleSystem)
            :
            base(particleSystem)
        {
            m_ParticleSystem = particleSystem;
            m_LifeTimer = 0;
        }

        /// <summary>
        /// One ComponentType instance is shared by the whole class, built with MeshComponent's type
        /// as its parent.
        /// </summary>
        public static ComponentType Type()
        {
            return Type_result;
        }

        public override ComponentType GetType() // from Component
        {
            return Type();
        }

        public override void AddRequiredComponents(Actor actor) // from MeshComponent
        {
            base.AddRequiredComponents(actor);
        }

        public virtual void OnUpdate(Timestep timestep) // from Component
        {
            // Animate receives the total milliseconds since construction rather than the step.
            m_LifeTimer += timestep.GetMilliseconds();
            GetMesh().Animate(m_LifeTimer);
        }

        public void SetRate(float rate)
        {
            // A zero or negative rate only disables the emitters and leaves their previous rate
            // untouched; a later positive rate re-enables them with the new value.
            if (rate <= 0.0f)
            {
                for (int i = 0; i < m_ParticleSystem.GetEmitterCount(); ++i)
                {
                    m_ParticleSystem.GetEmitter(i).SetEnabled(false);
                }

                return;
            }

            for (int i = 0; i < m_ParticleSystem.GetEmitterCount(); ++i)
            {
                m_ParticleSystem.GetEmitter(i).SetEnabled(true);
                m_ParticleSystem.GetEmitter(i).GetEmissionMode().SetRate(rate);
            }
        }

        public ParticleEffect GetParticleEffect()
        {
            return m_ParticleSystem;
        }

        private static ComponentType Type_result = new ComponentType("ParticleSystemComponent", MeshComponent.Type());

        private ParticleEffect m_ParticleSystem;

        /// <summary>
        /// Milliseconds elapsed since construction.
        /// </summary>
        private int m_LifeTimer;
    }
}
