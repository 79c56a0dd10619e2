/*
 * Drives a car's bonnet mesh. Once its actor is in a scene, the mesh draws on a fixed layer
 * without depth testing, and the parent actor's node is hidden. Each update then tilts the mesh
 * with Perlin noise whose pace follows the car's speed. The sibling mesh and transform components
 * and the raycast car component on an ancestor are looked up in OnActorAddedToScene, so that must
 * run before Update.
 */
using microedition.m3g;
using Vectormath.Aos;
using cynovik;
using sydaro.debug;
using general.math;
using cynovik.componentsold.m3g;
using cynovik.componentsold.transforms;

namespace sydaro.car
{
    public class CarBonnetComponent : general.components.UpdateComponent
    {
        /// <summary>
        /// Returns the shared type descriptor, registered with UpdateComponent as parent and with
        /// this class's create and deserialize callbacks.
        /// </summary>
        public static cynovik.componentsold.ComponentType Type()
        {
            return result;
        }

        public override cynovik.componentsold.ComponentType GetType()
        {
            return CarBonnetComponent.Type();
        }

        public static cynovik.componentsold.Component Create()
        {
            return new CarBonnetComponent();
        }

        public CarBonnetComponent()
        {
            this.m_Mesh = null;
            this.m_Transform = null;
            this.m_RaycastCar = null;
            this.m_NoiseTimer = 0.0f;
        }

        public override void Destructor()
        {
            if (this.m_Mesh != null)
            {
                this.m_Mesh.Destructor();
            }

            this.m_Mesh = null;

            base.Destructor();
        }

        /// <summary>
        /// Reads nothing from serialized data; all setup happens when the actor is added to a
        /// scene.
        /// </summary>
        public static new void Deserialize(cynovik.componentsold.Component component, cynovik.serialization.Object object_, cynovik.componentsold.SceneDeserializer sceneDeserializer)
        {
        }

        public override void OnActorAddedToScene(cynovik.componentsold.Scene scene)
        {
            base.OnActorAddedToScene(scene);


            this.m_Mesh = this.GetComponent<MeshComponent>(MeshComponent.Type());
            this.m_Transform = this.GetComponent<cynovik.componentsold.transforms.TransformComponent>(TransformComponent.Type());
            this.m_RaycastCar = this.GetActorUnsafe().FindComponentInParents<sydaro.car.RaycastCarComponent>(sydaro.car.RaycastCarComponent.Type());


            microedition.m3g.Mesh mesh = this.m_Mesh.GetMesh();
            // Appearance slot 0 is created if absent, so the layer and compositing settings below
            // always have a target.
            microedition.m3g.Appearance appearance = mesh.GetAppearance(0);

            if (appearance == null)
            {
                appearance = new microedition.m3g.Appearance();
                mesh.SetAppearance(0, appearance);
            }
            appearance.SetLayer(51);
            // With depth testing off and depth writing on, the bonnet is drawn whatever the depth
            // buffer holds, while still writing its own depth.
            appearance.GetCompositingMode().SetDepthTestEnable(false);
            appearance.GetCompositingMode().SetDepthWriteEnable(true);

            // Hide parent node m3g object so that bonnet object is the only one visible
            cynovik.componentsold.Actor parentActor = this.GetActorUnsafe().GetParent();
            cynovik.componentsold.m3g.NodeComponent parentNodeComponent = parentActor.GetNodeComponent();
            parentNodeComponent.SetVisible(false);
        }

        public override void Update(Timestep timestep)
        {
            // Nothing advances while the mesh is hidden, so the noise timer keeps its value until
            // the mesh shows again.
            if (this.m_Mesh.IsVisible())
            {
                float rollScale = cynovik.math.math.radians(Tweaks.GetCameraBonnetRollScale());
                float pitchScale = cynovik.math.math.radians(Tweaks.GetCameraBonnetPitchScale());
                float speedScale = Tweaks.GetCameraBonnetSpeedScale();

                // Pitch samples the noise 2000 units ahead of roll, so the two angles do not move
                // in step.
                float noiseOffset = 2000.0f;
                float speedNormalized = 0.0f;
                float maxSpeed = this.m_RaycastCar.GetMaxSpeed();
                // A zero max speed leaves speedNormalized at 0, which freezes the timer. The timer
                // grows by speed fraction × speed scale × seconds; at half speed, scale 2 and
                // 0.016 s it gains 0.016, so the wobble slows and stops with the car.
                if (maxSpeed > 0.0f) {
                    speedNormalized = this.m_RaycastCar.GetSpeed() / maxSpeed;
                }

                // Update noise timer
                m_NoiseTimer += speedNormalized * speedScale * timestep.GetSeconds();

                // Calculate pitch and roll
                float roll = PerlinNoise.Noise1(m_NoiseTimer) * rollScale;
                float pitch = PerlinNoise.Noise1(m_NoiseTimer + noiseOffset) * pitchScale;

                // Set quaternion
                Quat q = Quat.rotationZ(roll) * Quat.rotationX(pitch);
                // Overwrites the transform's whole local rotation every frame.
                this.m_Transform.SetLocalRotation(q);
            }
        }

        private static cynovik.componentsold.ComponentType result = new cynovik.componentsold.ComponentType("CarBonnetComponent", general.components.UpdateComponent.Type(),
            new cynovik.componentsold.ComponentType.CreateCallback(CarBonnetComponent.Create),
            new cynovik.componentsold.ComponentType.DeserializeCallback(CarBonnetComponent.Deserialize));

        private cynovik.componentsold.m3g.MeshComponent m_Mesh;
        private cynovik.componentsold.transforms.TransformComponent m_Transform;
        private sydaro.car.RaycastCarComponent m_RaycastCar;
        private float m_NoiseTimer;
    }
}
