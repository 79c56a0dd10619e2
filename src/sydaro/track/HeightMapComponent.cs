/*
 * Loads a height-map resource named by serialized asset and section-path strings, and answers
 * height queries at world positions. Call order matters: Deserialize or LoadData stores the names,
 * Load fetches the resource, and OnActorAddedToScene caches the actor's transform and its inverse.
 * After that, get maps a world point into local space, samples the resource, and adds back the
 * actor's world Y translation. The inverse is computed only once, when the actor joins the scene.
 */
using BaseComponents = cynovik.componentsold;
using BaseTransforms = cynovik.componentsold.transforms;
using Serialization = cynovik.serialization;
using Mathv = Vectormath.Aos;

namespace sydaro.track
{
    public class HeightMapComponent : BaseComponents.Component
    {
        private HeightMapResource m_HeightMapResource;
        private BaseTransforms.TransformComponent m_TransformComponent;
        /// <summary>
        /// Stays identity until the actor joins a scene, so earlier queries use the world position
        /// unchanged.
        /// </summary>
        private Mathv.Matrix4 m_InverseTransform;
        private string m_Asset = "";
        private string m_Path = "";

        public HeightMapComponent()
        {
            m_HeightMapResource = null;
            m_TransformComponent = null;
            m_InverseTransform = Mathv.Matrix4.identity();
        }
        /*virtual*/ public override void Destructor()
        {
            if (m_HeightMapResource != null)
            {
                // The component owns the resource and destroys it before the base teardown.
                m_HeightMapResource.Destructor();
            }
            base.Destructor();
        }
        public static BaseComponents.ComponentType Type()
        {
            return result;
        }
        /*virtual public*/ public override BaseComponents.ComponentType GetType()
        {
            return HeightMapComponent.Type();
        }
        public static BaseComponents.Component Create()
        {
            return new HeightMapComponent();
        }

        public static void Deserialize(BaseComponents.Component component, Serialization.Object object_, BaseComponents.SceneDeserializer sceneDeserializer)
        {
            // If the component is not a HeightMapComponent, the cast yields null and the next call
            // throws.
            HeightMapComponent heightMapComponent = component as HeightMapComponent;
            heightMapComponent.LoadData(sceneDeserializer, object_);
        }

        /*virtual*/ public override void LoadData(BaseComponents.ISceneLookup lookup, Serialization.Object object_)
        {
            m_Asset = object_.GetString("Asset");
            m_Path = object_.GetString("SectionPath");
        }

        public void Load(HeightMapLoader loader)
        {
            m_HeightMapResource = loader.Load(m_Asset, m_Path);
        }

        /*virtual*/ public override void OnActorAddedToScene(BaseComponents.Scene scene)
        {
            m_TransformComponent = GetActorUnsafe().GetComponent<BaseTransforms.TransformComponent>(BaseTransforms.TransformComponent.Type());
            // Without a transform, the cached inverse keeps its previous value.
            if (m_TransformComponent == null)
            {
                return;
            }
            m_InverseTransform = Mathv.Matrix4.inverse(m_TransformComponent.GetWorldTransform());
        }

        public bool get(Mathv.Vector3 position, ref float height)
        {
            if (m_HeightMapResource != null)
            {
                // A w of 1 makes the translation apply to the point; getXYZ drops w again.
                Mathv.Vector3 p = (m_InverseTransform * new Mathv.Vector4(position.mX, position.mY, position.mZ, 1.0f)).getXYZ();
                float h = 0.0f;
                if (m_HeightMapResource.get(p, ref h))
                {
                    // Only the Y translation is added, not rotation or scale. For example, a
                    // sample of 2.0 on an actor at Y 10 gives 12.
                    height = h + m_TransformComponent.GetWorldTransform().getTranslation().mY;
                    return true;
                }
            }
            // Reached when no resource is loaded or the resource reports no sample; height is left
            // untouched.
            return false;
        }

        /// <summary>
        /// Registers the type name, parent type, factory and deserializer that Type returns.
        /// </summary>
        private static BaseComponents.ComponentType result = new BaseComponents.ComponentType("HeightMapComponent", BaseComponents.Component.Type(), Create, Deserialize);
    }
}
