using cynovik.componentsold;
using sydaro.physics;
using Vectormath.Aos;
using Xunit;

namespace Tests.Physics
{
    [Collection("Application")]
    public class PhysicsWorldTests
    {
        private static RigidBodyComponent Body(string name, float mass, Vector3 position, ColliderComponent collider)
        {
            Actor actor = new Actor(name);
            RigidBodyComponent body = new RigidBodyComponent();
            actor.AddComponent(body);
            actor.GetTransformComponent().SetLocalPosition(position);
            actor.AddComponent(collider);
            body.SetMass(mass);
            // no contact-added callback: it asks the race for the drivers of colliding cars
            body.RemoveCollisionCallback();
            return body;
        }

        [Fact]
        public void ABoxFallingOntoAPlaneComesToRestOnIt()
        {
            PhysicsWorld world = new PhysicsWorld();
            RigidBodyComponent ground = Body("Ground", 0.0f, new Vector3(0.0f), new PlaneColliderComponent(new Vector3(0.0f, 1.0f, 0.0f), 0.0f));
            RigidBodyComponent box = Body("Box", 10.0f, new Vector3(0.0f, 5.0f, 0.0f), new BoxColliderComponent(new Vector3(1.0f, 0.5f, 1.0f)));
            world.AddRigidBody(ground);
            world.AddRigidBody(box);

            for (int i = 0; i < 20; i++)
            {
                world.StepSimulation(0.033f);
            }
            // falling freely: after n steps of dt at g = 10 it has dropped g dt^2 n (n + 1) / 2 = 2.2869 m
            Assert.Equal(2.7131f, box.GetPosition().mY, 3);
            // The velocity is -g dt n = -10 x 0.033 x 20 = -6.6 m/s.
            Assert.Equal(-6.6f, box.GetLinearVelocity().mY, 3);
            // The box's bottom is still about 2.2 m above the plane.
            Assert.False(box.IsCollidingWith(ground));

            // The next 160 steps are about 5.3 s, enough to land, settle and fall asleep.
            for (int i = 0; i < 160; i++)
            {
                world.StepSimulation(0.033f);
            }
            // resting on its half height, touching the ground, asleep
            Assert.Equal(0.5f, box.GetPosition().mY, 2);
            Assert.Equal(0.0f, Vector3.length(box.GetLinearVelocity()), 3);
            Assert.True(box.IsCollidingWith(ground));
            Assert.False(box.IsActive());
            // The box has not drifted sideways while landing.
            Assert.Equal(0.0f, box.GetPosition().mX, 3);
            // the actor follows its body
            Assert.Equal(0.5f, box.GetActorUnsafe().GetTransformComponent().GetWorldPosition().mY, 2);
        }

        [Fact]
        public void FastCarsStopWhereTheirBoxesMeetInsteadOfPassingThrough()
        {
            PhysicsWorld world = new PhysicsWorld();
            RigidBodyComponent a = Body("CarA", 1000.0f, new Vector3(-3.0f, 0.0f, 0.0f), new BoxColliderComponent(new Vector3(1.0f)));
            RigidBodyComponent b = Body("CarB", 1000.0f, new Vector3(3.0f, 0.0f, 0.0f), new BoxColliderComponent(new Vector3(1.0f)));
            world.AddRigidBody(a);
            world.AddRigidBody(b);
            // cars are swept against each other
            a.SetCollisionGroup(2);
            b.SetCollisionGroup(2);
            a.SetLinearVelocity(new Vector3(100.0f, 0.0f, 0.0f));
            b.SetLinearVelocity(new Vector3(-100.0f, 0.0f, 0.0f));

            // Each car covers 3.3 m in this one step, which is more than a box's whole width.
            // Without the sweep they could pass through each other.
            world.StepSimulation(0.033f);

            // 3.3 m each in a step; their swept boxes (half size 1 less 0.05) meet after (6 - 1.9) / 6.6 of it
            Assert.Equal(-0.95f, a.GetPosition().mX, 3);
            Assert.Equal(0.95f, b.GetPosition().mX, 3);
        }
    }
}
