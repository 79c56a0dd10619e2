/*
 * Scenery object that stays kinematic until a body outside the debris group hits it. It then turns
 * dynamic and is launched along the stored track up direction with random spin; after more than
 * five seconds it stops colliding and disables its actor. LoadData, which Deserialize calls, must
 * run first: it fetches the sibling track-position, resettable and rigid-body components and the
 * linked track pieces, which later methods use without checks. Collision events arrive through
 * OnEvent once OnActorAddedToScene registers with the rigid body's events component. m_HasBeenHit
 * splits a pre-hit phase, where UpdateVisibility follows track-piece visibility, from a post-hit
 * phase timed by Update; OnActorReset returns to the pre-hit state.
 */
#region

using System;
using System.Collections.Generic;
using sydaro.debug;
using cynovik;
using sydaro.gamedata.CareerType;
using general.math;
using sydaro.GameEvent;
using sydaro.track;
using Vectormath.Aos;
using general.components;
using cynovik.componentsold;
using cynovik.serialization;
using Array = cynovik.serialization.Array;
using Object = cynovik.serialization.Object;

#endregion

namespace sydaro.physics
{
    public class TrackCollidableComponent : general.components.UpdateComponent, IEventListener
    {
        private bool m_Initialised;
        private ResettableComponent m_ResettableComponent;
        private TrackPositionComponent m_TrackPosition;
        private List<TrackPieceComponent> m_TrackPieces;
        private RigidBodyComponent m_RigidBody;

        /// <summary>
        /// Starts as world up and is replaced on the first activation by the cross product of the
        /// track spline normal and tangent at the object's position.
        /// </summary>
        private Vector3 m_TrackUpDirection;
        private bool m_HasBeenHit;
        /// <summary>
        /// Seconds since the hit, advanced only in Update, so it stays zero until the first update
        /// after a hit.
        /// </summary>
        private float m_ActiveTimer;

        private static ComponentType result =
            new ComponentType(
                "TrackCollidableComponent",
                general.components.UpdateComponent.Type(),
                Create,
                Deserialize);

        private EventDispatch.DispathEventToTypeCallback OnCollisionEnterDelegate;

        public TrackCollidableComponent()
        {
            // Cached once so each dispatch in OnEvent reuses the same delegate instance.
            OnCollisionEnterDelegate = OnCollisionEnter;

            m_Initialised = false;
            m_ResettableComponent = null;
            m_TrackPosition = null;
            m_TrackPieces = new List<TrackPieceComponent>();
            m_RigidBody = null;
            m_TrackUpDirection = new Vector3(0, 1, 0);
            m_HasBeenHit = false;
            m_ActiveTimer = 0;
        }

        public static ComponentType Type()
        {
            return result;
        }

        public override ComponentType GetType()
        {
            return result;
        }

        public static Component Create()
        {
            return new TrackCollidableComponent();
        }

        public override void LoadData(ISceneLookup lookup, Object obj)
        {
            TrackComponent trackInfo = lookup.FindComponent<TrackComponent>("/track_info");

            m_TrackPosition = GetComponent<TrackPositionComponent>(TrackPositionComponent.Type());
            System.Diagnostics.Debug.Assert(m_TrackPosition != null);;
            m_TrackPosition.SetTrackComponent(trackInfo);

            m_ResettableComponent = GetComponent<ResettableComponent>(ResettableComponent.Type());
            System.Diagnostics.Debug.Assert( m_ResettableComponent != null);;

            // Each entry of the TrackPieces array is resolved through the lookup. An empty array
            // leaves the list empty, which OnActorReset and UpdateVisibility treat specially.
            Array trackPieceRefs = obj.GetArray("TrackPieces");
            for (int i = 0; i < trackPieceRefs.Size(); ++i)
            {
                TrackPieceComponent trackPieceComp = lookup.FindComponent<TrackPieceComponent>(trackPieceRefs.GetObject(i));
                m_TrackPieces.Add(trackPieceComp);
            }

            m_RigidBody = GetComponent<RigidBodyComponent>(RigidBodyComponent.Type());
            ResetRigidBody();
        }

        public override void AddRequiredComponents(Actor actor)
        {
            base.AddRequiredComponents(actor);
        }

        public override void OnActorAddedToScene(Scene scene)
        {
            // Needs m_RigidBody from LoadData; without this registration OnEvent never receives
            // collisions.
            m_RigidBody.GetEventsComponent().RegisterEvent(this);
        }

        public override void OnActorReset()
        {
            ResetRigidBody();

            m_TrackPosition.UpdateFromTransformComponent();

            m_ActiveTimer = 0;
            m_HasBeenHit = false;

            // With no track pieces, UpdateVisibility can never enable the actor, so reset enables
            // it here.
            if (m_TrackPieces.Count == 0)
            {
                GetActorUnsafe().SetEnabled(true);
            }
        }

        public override void Update(Timestep timestep)
        {
            float ResetTime = 5f;

            // Runs only after a hit while the actor is still enabled, so the timer stops once the
            // timeout disables the actor.
            if (m_HasBeenHit && GetActorUnsafe().IsEnabled())
            {
                m_TrackPosition.UpdateFromTransformComponent();

                m_RigidBody.GetLinearVelocity();

                m_ActiveTimer += timestep.GetSeconds();
                // Example: with steady 0.5 s steps the timer goes 0.5, 1.0 … 5.0, which is not
                // above 5. The 11th update reaches 5.5, moves the body to the no-collision layer
                // and disables the actor.
                if(m_ActiveTimer > ResetTime)
                {
                    m_RigidBody.SetCollisionGroup((short)CollisionMaskConstants.CollisionLayer.CollisionLayer_NoCollision);
                    GetActorUnsafe().SetEnabled(false);
                }
            }
        }

        public void Reset()
        {
            // Only a hit object has its state restored by the resettable component; it is then
            // snapped back onto the track in the race layer's scene.
            if (m_HasBeenHit)
            {
                m_ResettableComponent.Reset();

                cynovik.app.Application.GetApplication().GetSpecialObjectManager().SnapToTrack(GetActor(),
                    cynovik.app.Application.GetApplication().GetRaceLayer().GetNFSScene());
            }
        }

        public void UpdateVisibility()
        {
            // Visibility culling applies only before a hit; after that, Update and reset own the
            // actor's enabled state.
            if (!m_HasBeenHit)
            {
                bool visible = false;

                foreach (TrackPieceComponent trackPiece in m_TrackPieces)
                {
                    if (trackPiece.GetMesh().IsVisible())
                    {
                        visible = true;
                        break;
                    }
                }

                // The actor is enabled if any linked track piece mesh is visible and disabled
                // otherwise, including when the list is empty. The IsEnabled checks skip redundant
                // SetEnabled calls.
                if (visible && !GetActorUnsafe().IsEnabled())
                {
                    GetActorUnsafe().SetEnabled(true);
                }
                else if (!visible && GetActorUnsafe().IsEnabled())
                {
                    GetActorUnsafe().SetEnabled(false);
                }
            }
        }

        public bool HasBeenHit()
        {
            // Reports true only after at least one Update has added time since the hit, not at the
            // moment of collision.
            return m_HasBeenHit && m_ActiveTimer>0;
        }

        protected override void OnActivated()
        {
            // The up direction is computed once, on the first activation, and later activations
            // keep it. Off-track positions are allowed before the position update that supplies
            // the spline point.
            if (!m_Initialised)
            {
                m_TrackPosition.SetAllowedOffTrack(true);
                m_TrackPosition.UpdateFromTransformComponent();

                TrackSplinePointInfo info = m_TrackPosition.GetSplinePointInfo();
                m_TrackUpDirection = Vector3.cross(info.GetNormal(), info.GetTangent());

                m_Initialised = true;
            }
        }

        void ResetRigidBody()
        {
            // Pre-hit state: the body sits in the car collision layer and is kinematic until
            // OnCollisionEnter switches it to dynamic.
            m_RigidBody.SetCollisionMask(46);

            m_RigidBody.SetCollisionGroup((short) CollisionMaskConstants.CollisionLayer.CollisionLayer_Car);

            m_RigidBody.EnableKinematic();
        }

        public virtual bool OnEvent(cynovik.Event event_)
        {
            // Only RIGIDBODY_OnCollisionEnter events are routed to OnCollisionEnter, and the
            // return value is whatever the dispatch reports.
            EventDispatch eventDispatch = new EventDispatch(event_);

            eventDispatch.Dispatch<TrackCollidableComponent>(this, OnCollisionEnterDelegate,
                sydaro.GameEvent.GameEvent.RIGIDBODY_OnCollisionEnter);

            return eventDispatch.GetResult();
        }

        private bool OnCollisionEnter(cynovik.Event eventz)
        {
            bool handled = false;
            CollisionEvent mine = eventz as CollisionEvent;

            // A second hit is ignored, and so are hits from bodies in the debris collision group.
            if (!m_HasBeenHit && mine.GetCollisionInfo().GetOtherRigidBodyComponent().GetCollisionGroup() !=
                                 (int) CollisionMaskConstants.CollisionLayer.CollisionLayer_Debris)
            {
                m_RigidBody.DisableKinematic();
                m_RigidBody.ForceActive();

                // Strength is the absolute relative normal speed divided by the tweakable maximum,
                // clamped to 0..1. Example: -12 against a maximum of 24 gives 0.5, and 30 gives 1;
                // the launch speed is then blended between the min and max tweaks by this value.
                float collisionNormalStrength = cynovik.math.math.clamp(Math.Abs(mine.GetCollisionInfo().GetCollisionRelativeNormalVelocity()) /
                                                                Tweaks.GetTrackCollidableMaxCollisionStrength(),
                                                                             0, 1);
                float launchSpeed = MathUtilities.Lerp(collisionNormalStrength,
                                                       Tweaks.GetTrackCollidableMinLaunchSpeed(),
                                                       Tweaks.GetTrackCollidableMaxLaunchSpeed());


                Vector3 currentLinVel = mine.GetCollisionInfo().GetOtherRigidBodyComponent().GetLinearVelocity();
                // The launch keeps the hitting body's horizontal X and Z velocity, drops its Y,
                // and adds launchSpeed along the stored track up direction.
                m_RigidBody.SetLinearVelocity(new Vector3(currentLinVel.mX, 0, currentLinVel.mZ) +
                                              (launchSpeed*m_TrackUpDirection));


                float maxYawSpeed = Tweaks.GetTrackCollidalbeMaxYawSpeed();
                float maxRollPitchSpeed = Tweaks.GetTrackCollidableMaxRollPitchSpeed();


                // Both spins scale with strength, so a hit with zero relative normal speed gives
                // no rotation. The pitch value is used for both the X and Z angular velocity.
                float yaw = collisionNormalStrength*RandomDoubleUniformRange(cynovik.app.Application.GetRandomFast(), -maxYawSpeed, maxYawSpeed);

                float pitch =
                    collisionNormalStrength*RandomDoubleUniformRange(cynovik.app.Application.GetRandomFast(), -maxRollPitchSpeed, maxRollPitchSpeed);


                m_RigidBody.SetAngularVelocity(new Vector3(pitch, yaw, pitch));

                m_RigidBody.SetDamping(0.4f, 0.4f);

                m_HasBeenHit = true;
            }
            return handled;
        }

        private float RandomDoubleUniformRange(System.Random r, float begin, float end)
        {
            //generate a number between [begin,end)
            float rnd = (float) (begin + r.NextDouble()*(end - begin));

            //since it is possible to get precision errors, it is edge-case possible that rnd==end
            //we really want this range to be [begin, end), so we need to protect against this case
            if (rnd >= end)
            {
                return end;
            }
            if (rnd < begin)
            {
                return begin;
            }
            // Example: begin -2, end 2 and NextDouble 0.25 give -2 + 0.25 * 4 = -1, which lies
            // inside the range and is returned as is.
            return rnd;
        }

        public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
        {
            // The SceneDeserializer serves as the ISceneLookup for LoadData, so all loading
            // happens here during deserialization.
            TrackCollidableComponent childTC = component as TrackCollidableComponent;

            childTC.LoadData(sceneDeserializer, object_);
        }
    }
}
