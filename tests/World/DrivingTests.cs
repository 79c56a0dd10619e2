using cynovik;
using cynovik.componentsold;
using cynovik.m3g;
using microedition.m3g;
using sydaro.car;
using sydaro.layers;
using sydaro.physics;
using sydaro.track;
using Vectormath.Aos;
using Xunit;

namespace Tests.GameWorld
{
    /// <summary>
    /// Shares the "Application" collection, so xUnit never runs these tests in parallel with the
    /// others in it.
    /// </summary>
    [Collection("Application")]
    public class DrivingTests
    {
        // The flat ground under the track, 40 m wide and as long as it, as the track's ground collider
        private static void AddGround(TrackComponent track)
        {
            VertexArray positions = new VertexArray(4, 3, 4);
            // A quad from x -20 to 20 and z -10 to Length + 10 = 310, at height 0, so the ground
            // runs 10 m past each end of the track.
            positions.Set(0, 4, new float[] { -20, 0, -10, -20, 0, TrackScene.Length + 10, 20, 0, TrackScene.Length + 10, 20, 0, -10 });
            VertexBuffer vertices = new VertexBuffer();
            vertices.SetPositions(positions, 1.0f, null);
            GroundColliderComponent ground = new GroundColliderComponent();
            ground.m_TriangleMeshShape = new TriangleMeshShape();
            ground.m_TriangleMeshShape.AddVertexBuffer(vertices, Matrix4.identity());
            // Two triangles, 0-1-2 and 0-2-3, cover the quad.
            ground.m_TriangleMeshShape.AddIndexBuffer(new IndexBuffer(IndexBuffer.TRIANGLES, 2, new[] { 0, 1, 2, 0, 2, 3 }));
            ground.m_TriangleMeshShape.Finalise();
            Actor actor = new Actor("ground_collider");
            actor.AddComponent(ground);
            track.GetActorUnsafe().AddChild(actor);
        }

        // The player's car loaded from its prefab onto a flat track, 20 m along, its wheels on the ground
        public static RaycastDriver PlaceCar(out NFSScene scene)
        {
            SceneDeserializer deserializer = SceneDeserializer.NewInstance(TrackScene.Write("flat"), new ObjectCache());
            TrackLoader.Result result = new TrackLoaderSB().Load(deserializer, new Task(), 0.1f);
            AddGround(result.GetTrackComponent());
            scene = new NFSScene();
            scene.SetScene(result.GetScene());
            scene.SetTrackComponent(result.GetTrackComponent());
            scene.SetCheckLineCollection(result.GetCheckLineComponentCollection());

            Actor car = SceneDeserializer.DeserializePrefab(TrackScene.WriteCar("testcar"), "root", new ObjectCache());
            // Starts 0.7 m up and 20 m along. The wheels (0.35 m radius on 0.4 m springs) drop
            // onto the ground at y 0.
            car.GetTransformComponent().SetLocalPosition(new Vector3(0.0f, 0.7f, 20.0f));
            RaycastDriver driver = new RaycastDriver("Player", false);
            driver.SetVehicleActor(car);
            scene.AddDriver(driver);
            return driver;
        }

        /// <summary>
        /// The inputs hold for every step. Each step is 0.033 s, so 30 steps are about one second
        /// (0.99 s).
        /// </summary>
        private static float Drive(NFSScene scene, RaycastDriver driver, float throttle, float brake, int steps)
        {
            VehicleInputStateComponent input = driver.GetRaycastCarComponent().GetVehicleInputStateComponent();
            input.SetInput(VehicleInputStateComponent.InputType.Throttle, throttle);
            input.SetInput(VehicleInputStateComponent.InputType.Brake, brake);
            for (int i = 0; i < steps; i++)
            {
                scene.GetPhysicsWorld().StepSimulation(0.033f);
            }
            return driver.GetSpeed();
        }

        [Fact]
        public void ACarOnAFlatTrackAcceleratesUnderThrottleAndSlowsUnderBrake()
        {
            NFSScene scene;
            RaycastDriver driver = PlaceCar(out scene);

            // settled on its springs, standing
            Assert.Equal(0.0f, Drive(scene, driver, 0.0f, 0.0f, 30), 1);
            Assert.True(driver.GetRaycastCarComponent().IsOneWheelGrounded());

            float after1s = Drive(scene, driver, 1.0f, 0.0f, 30);
            float after2s = Drive(scene, driver, 1.0f, 0.0f, 30);
            Assert.True(after1s > 3.0f, "speed after a second of throttle: " + after1s);
            Assert.True(after2s > after1s + 3.0f, "speed after two seconds: " + after2s);
            // The car started at 20 m, so more than 25 means it has moved over 5 m along the path.
            Assert.True(driver.GetTrackPositionComponent().GetMainPathDistance() > 25.0f);

            // 15 steps is about half a second.
            float braked = Drive(scene, driver, 0.0f, 1.0f, 15);
            Assert.True(braked < after2s - 3.0f, "speed after half a second of brake: " + braked);
            // A further 90 steps, about three seconds of braking, must bring the car to a
            // standstill.
            Assert.Equal(0.0f, Drive(scene, driver, 0.0f, 1.0f, 90), 1);
        }
    }
}
