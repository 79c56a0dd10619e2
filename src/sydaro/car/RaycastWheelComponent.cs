/*
 * Models one wheel of a raycast suspension. Each update casts a ray from the actor's world
 * position along its negative local Y axis, with a length of rest length plus radius. A hit is
 * stored in a WheelCollisionInfo and sets a grounded flag, and the suspension getters read that
 * record only while grounded. One update path queries a PhysicsWorld with fixed group and mask
 * values and tags the hit as road. The other queries a GroundColliderComponent, which supplies the
 * real ground material and adds Perlin noise to the suspension length on offroad ground. Wheel
 * spin builds up as an angle and is applied as an X rotation to a child actor whose name begins
 * with "mesh"; that child's index is found on first use and cached until the actor's parent
 * changes.
 */
using System;
using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.serialization;
using Vectormath.Aos;
using sydaro.physics;

namespace sydaro.car
{
    public class RaycastWheelComponent : Component
    {
        public RaycastWheelComponent()
        {
        }

        /// <summary>
        /// Sets the child index to the sentinel -2, meaning the mesh child has not been searched
        /// for yet. Allocating the collision info here lets the ground-collider update reuse it
        /// through Init instead of allocating on every hit.
        /// </summary>
        public RaycastWheelComponent(float radius, float restLength)
        {
            this.m_Radius = radius;
            this.m_RestLength = restLength;
            this.m_CollisionInfo = new WheelCollisionInfo();
            this.m_NoiseTime = 0.0f;
            this.m_AxleRotationPosition = 0.0f;
            this.m_MeshActorChildIndex = -2;
            this.m_IsGrounded = false;
            this.m_SlipAngle = 0.0f;
            this.m_SurfaceSpeed = 0.0f;
        }

        // Component member functions
        public static ComponentType Type() { return result; }
        public override ComponentType GetType() { return Type(); }

        /// <summary>
        /// Registered factory; it builds the wheel with zero radius and rest length, and
        /// Deserialize fills in the real values afterwards.
        /// </summary>
        public static Component Create() { return new RaycastWheelComponent(0.0f, 0.0f); }
        /// <summary>
        /// The cast needs the component made by Create. Only Radius and RestLength come from data;
        /// all other state keeps its constructor value.
        /// </summary>
        public static void Deserialize(Component component, cynovik.serialization.Object object_, cynovik.componentsold.SceneDeserializer sceneDeserializer)
        {
            RaycastWheelComponent wheel = (RaycastWheelComponent)component;
            wheel.SetRadius(object_.GetFloat("Radius"));
            wheel.SetRestLength(object_.GetFloat("RestLength"));
        }

        public override void AddRequiredComponents(Actor actor)
        {
            base.AddRequiredComponents (actor);
            // Suspension position and all direction getters read this actor's world transform, so
            // a TransformComponent must be present.
            actor.AddRequiredComponent <cynovik.componentsold.transforms.TransformComponent>(cynovik.componentsold.transforms.TransformComponent.Type());
        }

        /// <summary>
        /// The ray is rest length plus radius long, so subtracting the radius from the hit distance
        /// gives the suspension length. Example: rest 0.5 and radius 0.3 give a 0.8 ray; a hit at
        /// 0.6 stores 0.3. This path allocates a fresh record on each hit. On a miss it only clears
        /// the grounded flag, and the getters then ignore the old record.
        /// </summary>
        public void UpdateCollisionInfo(PhysicsWorld physicsWorld)
        {
            RaycastResult raycastResult = new RaycastResult();
            if (physicsWorld.RayTest(GetSuspensionPosition(), GetSuspensionDirection(), this.m_RestLength + m_Radius, 0x0008, 0x0008, ref raycastResult))
            {
                m_CollisionInfo = new WheelCollisionInfo(raycastResult.GetPosition(), raycastResult.GetNormal(),
                    raycastResult.GetDistance() - this.m_Radius, this.m_RestLength, GroundMaterial.Unknown, GroundMaterialType.Road);
                m_IsGrounded = true;
            }
            else
            {
                m_IsGrounded = false;
            }
        }

        /// <summary>
        /// Same ray as the physics-world overload, but material and material type come from the
        /// collider's hit. The existing record is refilled in place when there is one.
        /// </summary>
        public void UpdateCollisionInfo(GroundColliderComponent groundCollider, cynovik.Timestep timestep)
        {
            RaycastResult raycastResult = new RaycastResult();
            if (groundCollider.RayTest(GetSuspensionPosition(), GetSuspensionDirection(), this.m_RestLength + m_Radius, ref raycastResult))
            {
                float _distance = raycastResult.GetDistance() - this.m_Radius;

                if (raycastResult.GetGroundMaterialType() == GroundMaterialType.Offroad)
                {
                    // Noise time moves at the wheel's surface speed, so the bumps scroll faster as
                    // the car goes faster, and a wheel with zero surface speed sees a fixed
                    // offset.
                    m_NoiseTime += timestep.GetSeconds() * this.GetSurfaceSpeed() * debug.Tweaks.GetOffroadNoiseFrequency();
                    float noise = general.math.PerlinNoise.Noise1(m_NoiseTime);
                    // The offset is a fraction of rest length scaled by the tweak height and the
                    // noise value, then clamped into [0, rest length]. Example: distance 0.3, rest
                    // 0.5, height 0.1, noise 0.4 give 0.3 - 0.02 = 0.28.
                    float newRestLength = _distance - (this.m_RestLength * debug.Tweaks.GetOffroadNoiseHeight() * noise);
                    _distance = cynovik.math.math.clamp(newRestLength, 0.0f, this.m_RestLength);
                }

                // The record is null only when the parameterless constructor was used and no hit
                // has happened yet.
                if (m_CollisionInfo == null)
                {
                    m_CollisionInfo = new WheelCollisionInfo(raycastResult.GetPosition(), raycastResult.GetNormal(),
                        _distance, this.m_RestLength, raycastResult.GetGroundMaterial(), raycastResult.GetGroundMaterialType());
                }
                else
                {
                    m_CollisionInfo.Init(raycastResult.GetPosition(), raycastResult.GetNormal(),
                        _distance, this.m_RestLength, raycastResult.GetGroundMaterial(), raycastResult.GetGroundMaterialType());
                }

                m_IsGrounded = true;
            }
            else
            {
                m_IsGrounded = false;
            }
        }

        public bool IsGrounded()
        {
            return this.m_IsGrounded;
        }

        public WheelCollisionInfo GetCollisionInfo()
        {
            return this.m_CollisionInfo;
        }

        public float GetRadius()
        {
            return this.m_Radius;
        }

        public float GetRestLength()
        {
            return this.m_RestLength;
        }

        public void SetRadius(float radius)
        {
            this.m_Radius = radius;
        }

        public void SetRestLength(float restLength)
        {
            this.m_RestLength = restLength;
        }

        public Vector3 GetSuspensionPosition()
        {
            return this.GetActorUnsafe().GetTransformComponent().GetWorldTransform().getTranslation();
        }

        public Vector3 GetSuspensionDirection()
        {
            Matrix4 world = this.GetActorUnsafe().GetTransformComponent().GetWorldTransform();
            // Column 1 of the world matrix is the local Y axis; negating it points the suspension
            // ray down out of the wheel mount.
            return -world.mCol1.getXYZ();
        }

        /// <summary>
        /// When airborne the suspension reads as fully extended at rest length, and compression
        /// below reads as zero, so a stale hit record never leaks out.
        /// </summary>
        public float GetSuspensionLength()
        {
            if (IsGrounded())
            {
                return this.m_CollisionInfo.GetSuspensionLength();
            }

            return m_RestLength;
        }

        public float GetSuspensionCompression()
        {
            if (IsGrounded())
            {
                return this.m_CollisionInfo.GetSuspensionCompression();
            }

            return 0.0f;
        }

        public Vector3 GetForwardDirection()
        {
            Matrix4 world = this.GetActorUnsafe().GetTransformComponent().GetWorldTransform();
            // Forward is the negated local Z axis, and the axle below is the negated local X axis,
            // both taken from the same world matrix.
            return -world.mCol2.getXYZ();
        }

        public Vector3 GetAxleDirection()
        {
            Matrix4 world = this.GetActorUnsafe().GetTransformComponent().GetWorldTransform();
            return -world.mCol0.getXYZ();
        }

        public float GetCircumference()
        {
            return 2 * (float)Math.PI * m_Radius;
        }

        public float GetRotationAroundAxle()
        {
            return m_AxleRotationPosition;
        }

        /// <summary>
        /// The accumulated angle is applied as the mesh child's local rotation, so this needs
        /// GetMeshActorChildIndex to have found a child named with the "mesh" prefix.
        /// </summary>
        public void RotateWheelAroundAxle(float rotationAmount)
        {
            this.m_AxleRotationPosition += rotationAmount;
            // IEEERemainder keeps the angle within [-π, π]. Example: 3.0 plus a rotation of 0.5
            // gives 3.5, which wraps to 3.5 - 2π ≈ -2.78.
            this.m_AxleRotationPosition = (float)(Math.IEEERemainder(this.m_AxleRotationPosition, 2 * (float)Math.PI));

            // Assume mesh actor is the wheel mesh
            this.GetActorUnsafe().GetChildren()[GetMeshActorChildIndex()].GetTransformComponent().SetLocalRotation(Vectormath.Aos.Quat.rotationX(this.m_AxleRotationPosition));
        }

        public float GetSlipAngle()
        {
            return this.m_SlipAngle;
        }

        public void SetSlipAngle(float slipAngle)
        {
            this.m_SlipAngle = slipAngle;
        }

        public float GetSurfaceSpeed()
        {
            return m_SurfaceSpeed;
        }

        public void SetSurfaceSpeed(float speed)
        {
            m_SurfaceSpeed = speed;
        }

        /// <summary>
        /// Scans the children only while the cache holds -2. It stores -1 when no child's name
        /// begins with "mesh", so a failed search is not repeated until OnActorParentChanged resets
        /// the cache.
        /// </summary>
        public int GetMeshActorChildIndex()
        {
            if (m_MeshActorChildIndex == -2)
            {
                m_MeshActorChildIndex = -1;
                for (int i = 0; i < GetActorUnsafe().GetChildren().Count; ++i)
                {
                    if (GetActorUnsafe().GetChildren()[i].GetName().IndexOf("mesh") == 0)
                    {
                        m_MeshActorChildIndex = i;
                        break;
                    }
                }
            }
            return m_MeshActorChildIndex;
        }

        public override void OnActorParentChanged()
        {
            // A parent change may change the child list, so the cached index goes back to the "not
            // searched" sentinel.
            m_MeshActorChildIndex = -2;
        }

        // Component registration
        static ComponentType result = new ComponentType(
            "RaycastWheelComponent", Component.Type(), new ComponentType.CreateCallback(Create), new ComponentType.DeserializeCallback(Deserialize));

        private float m_Radius;
        private float m_RestLength;
        /// <summary>
        /// Meaningful only while m_IsGrounded is true; after a miss it still holds the last hit.
        /// </summary>
        private WheelCollisionInfo m_CollisionInfo;
        private bool m_IsGrounded;
        /// <summary>
        /// Grows steadily on offroad ground and is the input to the Perlin noise sample.
        /// </summary>
        private float m_NoiseTime;
        private float m_AxleRotationPosition;
        private float m_SlipAngle;
        private float m_SurfaceSpeed;
        /// <summary>
        /// -2 means not searched, -1 means searched with no match, and any other value is an index
        /// into the actor's children.
        /// </summary>
        private int m_MeshActorChildIndex;
    }
}
