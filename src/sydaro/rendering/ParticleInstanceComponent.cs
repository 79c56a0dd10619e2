/*
 * Scene component that, once deserialized, spawns a particle effect on its own actor. It reads a
 * file name, a scale and a world-space flag, loads the effect at that scale, and attaches a
 * visible particle system component that carries it.
 */
using cynovik.componentsold;
using cynovik.serialization;
using Microsoft.Xna.Framework.Graphics;
using particles;

namespace sydaro.rendering
{
    internal class ParticleInstanceComponent : Component
    {
        string m_ParticleEffectFile;
        bool m_SetOwnerToWorldspace;

        float m_Scale;

        public ParticleInstanceComponent()
        {
            m_ParticleEffectFile = null;
            m_SetOwnerToWorldspace = false;

            m_Scale = 1.0f;
        }

        #region cynovik.componentsold.Component Members

        public new static ComponentType Type()
        {
            return Type_result;
        }

        public override ComponentType GetType()
        {
            return Type();
        }

        public override void LoadData(ISceneLookup lookup, Object object_)
        {
            m_ParticleEffectFile = object_.GetString("Filename");
            m_SetOwnerToWorldspace = object_.GetBoolean("SetOwnerToWorldspace");
            m_Scale = object_.GetFloat("Scale");

            // The scale is applied only here at load time, so changing m_Scale afterwards does not
            // affect the spawned effect.
            ParticleEffect particleEffect = ParticleSystemLoader.LoadSystem(m_ParticleEffectFile, m_Scale);
            ParticleSystemComponent particleSystemComponent = new ParticleSystemComponent(particleEffect);
            particleSystemComponent.SetVisible(true);
            // GetActorUnsafe must already return the owning actor at this point, because the new
            // system component is added to that actor.
            GetActorUnsafe().AddComponent(particleSystemComponent);
            if (m_SetOwnerToWorldspace)
            {
                particleSystemComponent.GetParticleEffect().SetUseWorldSpaceTransform(true);
            }
        }

        #endregion


        #region Deserialization
        public new static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
        {
            ParticleInstanceComponent sceneComponent = component as ParticleInstanceComponent;
            sceneComponent.LoadData(sceneDeserializer, object_);
        }
        public new static Component Create()
        {
            return new ParticleInstanceComponent();
        }

        public override int GetDeserializePriority()
        {
            return -5;
        }
        /// <summary>
        /// Registers the type under the base component type with the Create and Deserialize
        /// factories, which the scene deserializer uses to build instances and then fill them.
        /// </summary>
        static ComponentType Type_result = new ComponentType("ParticleInstanceComponent", Component.Type(), Create, Deserialize);
        #endregion
    }
}
