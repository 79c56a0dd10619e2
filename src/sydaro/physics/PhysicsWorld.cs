/*
 * Wraps a Bullet discrete dynamics world that holds the game's rigid body components and relays
 * Bullet's per-step hooks back into game systems. The constructor builds the broadphase,
 * dispatcher, solver and world, then registers static callbacks that recover this instance through
 * the world user info. StepSimulation advances the world once per frame. Full-tier single-player
 * uses one smoothed, variable-length step; low-tier and multiplayer use fixed sub-steps. A global
 * contact-added callback rewrites contact points by the second object's collision filter group,
 * setting friction, restitution and normals, and scales mass and velocity in car-versus-car
 * contacts under Overdrive.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Vectormath.Aos;

using bullet;

using cynovik;
using cynovik.app;
using cynovik.physics;
using cynovik.debug;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.m3g;

using general;
using general.math;
using microedition.m3g;

using sydaro.debug;
using sydaro.car;

namespace sydaro.physics {
    public class PhysicsWorld
    {
        public PhysicsWorld()
        {
            m_CollisionEventDispatcher = new CollisionEventDispatcher();
            m_FixedUpdateManager       = new FixedUpdateManager();
            m_TransformIntegrator      = new OBBCCDTransformIntegrator();
            // Default step length in seconds. It scales with the simulation rate and is used as
            // Bullet's fixed sub-step only on the low-tier and multiplayer paths.
            m_FixedTimeStep            = 0.033f;
            m_RigidBodies              = new List<RigidBodyComponent>();
            // Fixed once at construction; when set, StepSimulation takes the sub-stepped path even
            // in single-player.
            m_LowTier                  = Application.GetApplication().UseReducedPhysics();
            m_SimulationRate           = 1.0f;
            m_IsMultiplayer            = false;
            // Smooths the frame durations fed in by StepSimulation. Its filtered value sets the
            // step length on the full-tier single-player path.
            m_SmoothedTimestep         = new SignalFilter(0, 500.0f, 0.033f);

            m_Broadphase = new btDbvtBroadphase();

            m_CollisionConfiguration = new btDefaultCollisionConfiguration(true);
            m_Dispatcher = new btCollisionDispatcher(m_CollisionConfiguration);

            m_Solver = new btSequentialImpulseConstraintSolver();

            m_DynamicsWorld = new btDiscreteDynamicsWorld(m_Dispatcher,
                                                          m_Broadphase,
                                                          m_Solver,
                                                          m_CollisionConfiguration);

            // Bullet calls these hooks from inside stepSimulation. Each hook is static and reaches
            // this instance only through the world user info set on the last registration below.
            m_DynamicsWorld.setPostCollisionDetectionCallback(new btDynamicsWorld.btInternalTickCallback(PostCollisionDetectionCallback));
            m_DynamicsWorld.setPreIntegrateTransformsCallback(new btDiscreteDynamicsWorld.btUpdateCallback(PreIntegrateTransformsCallback));
            m_DynamicsWorld.setPostIntegrateTransformsCallback(new btDiscreteDynamicsWorld.btUpdateCallback(PostIntegrateTransformsCallback));
            m_DynamicsWorld.setCustomIntegrateTransformsCallback(new btDiscreteDynamicsWorld.btCustomIntegrateTransformsCallback(IntegrateTransformsCallback));
            // Passes this as the world user info and registers the tick callback as a pre-tick, so
            // StartPhysicsStepCallback runs before every internal step.
            m_DynamicsWorld.setInternalTickCallback(new btDynamicsWorld.btInternalTickCallback(StartPhysicsStepCallback), this, true);
            
            SetGravity();

            // Gives the event dispatcher the world's collision dispatcher. Its Update runs after
            // each collision detection pass via PostCollisionDetectionCallback.
            m_CollisionEventDispatcher.SetDispatcher(m_DynamicsWorld.getDispatcher());
            
            // gContactAddedCallback is a static global, so every PhysicsWorld instance shares this
            // same handler.
            btManifoldResult.gContactAddedCallback = new btManifoldResult.ContactAddedCallback(ContactAddedCallback);
        }

        /// <summary>
        /// Static trampoline from Bullet's post-collision-detection hook to the instance method of
        /// the same name.
        /// </summary>
        public static void PostCollisionDetectionCallback(btDynamicsWorld world, float timeStep)
        {
            if(world.getWorldUserInfo() != null)
            {
                PhysicsWorld physicsWorld = (PhysicsWorld)(world.getWorldUserInfo());
                physicsWorld.PostCollisionDetectionCallback(timeStep);
            }
        }

        /// <summary>
        /// Restores real-time speed and makes the next step recompute every AABB. StepSimulation
        /// clears the flag after stepping, so it applies to one step only.
        /// </summary>
        public void Reset()
        {
            SetSimulationRate(1.0f);
            m_DynamicsWorld.setForceUpdateAllAabbs(true);
        }

        /// <summary>
        /// Registers every rigid body component found anywhere in the actor's hierarchy, each
        /// through AddRigidBody.
        /// </summary>
        public void OnActorAddedToScene(Actor actor)
        {
            List<RigidBodyComponent> rigidBodyComps = new List<RigidBodyComponent>();
            actor.GetComponentsInChildren(rigidBodyComps);

            foreach(RigidBodyComponent rigidBodyComp in rigidBodyComps)
            {
                this.AddRigidBody(rigidBodyComp);
            }
        }

        /// <summary>
        /// The full-tier single-player path overwrites the fixed step with the smoothed frame time.
        /// There, this value only feeds the early-return check in StepSimulation.
        /// </summary>
        public void SetFixedTimeStep(float fixedTimeStep)
        {
            m_FixedTimeStep = fixedTimeStep; 
        }

        public float GetFixedTimeStep()
        {
            return m_FixedTimeStep;
        }

        /// <summary>
        /// timeStep is in seconds. Bullet's stepSimulation runs up to maxSubSteps internal steps of
        /// actualFixedTimeStep and carries any remainder to the next call. With a full tier in
        /// single-player, both values equal the smoothed time, so one step runs per frame. In
        /// multiplayer, a 0.05 s frame with a 0.033 s fixed step runs one internal step and keeps
        /// 0.017 s.
        /// </summary>
        public void StepSimulation(float timeStep)
        {
            const float minTimestep = 0.001f;

            float actualTimeStep = timeStep;
            // A rate of 0.5 turns 0.033 s into 0.0165 s sub-steps, so slow motion takes more but
            // shorter steps over the same time.
            float actualFixedTimeStep = m_FixedTimeStep * m_SimulationRate;

            // Skips the frame entirely. A simulation rate of 0 therefore pauses physics, since the
            // fixed step becomes 0.
            if (actualTimeStep < minTimestep || actualFixedTimeStep < minTimestep)
            {
                return;
            }

            ProfilingTimer timer = Profiler.GetProfiler().StartTimer("Physics");
            int maxSubSteps = 1;

            m_SmoothedTimestep.SetTargetValue(timeStep);
            // The filter is advanced by the frame length in whole milliseconds; 0.0335 s becomes
            // 33.
            m_SmoothedTimestep.Update((int)(timeStep * 1000.0f));

            // Caps the smoothed step at 0.067 s, then applies the rate. A filtered 0.1 s at rate 1
            // gives 0.067; at rate 0.5 it gives 0.0335.
            float smoothedTimestep = System.Math.Min(0.067f, m_SmoothedTimestep.GetFilteredValue()) * m_SimulationRate;

            if (!m_IsMultiplayer && !m_LowTier)
            {
                actualFixedTimeStep   = smoothedTimestep;
                actualTimeStep        = smoothedTimestep;
            }
            else
            {
                // Here the raw frame time drives the step, split into at most 4 sub-steps in
                // multiplayer or 2 on low tier.
                if (m_IsMultiplayer)
                {    
                    maxSubSteps = 4;
                }
                else
                {
                    maxSubSteps = 2;    
                }
            }

            // After the early return, only the smoothed path can reach this. A filtered 0.033 s at
            // rate 0.01 gives 0.00033 s, which is raised to 0.001.
            if (actualTimeStep > 0.0f && actualTimeStep < minTimestep)
            {
                actualTimeStep = minTimestep;
            }
            if (actualFixedTimeStep > 0.0f && actualFixedTimeStep < minTimestep)
            {
                actualFixedTimeStep = minTimestep;
            }

            m_DynamicsWorld.stepSimulation(actualTimeStep, maxSubSteps, actualFixedTimeStep);

            // Ends the one-shot full AABB refresh requested by Reset.
            m_DynamicsWorld.setForceUpdateAllAabbs(false);
            timer.End();
        }

        public void RenderDebugInfo()
        {
        }

        /// <summary>
        /// Draws each tracked body's CCD box as 12 green edges: a loop over corners 0–3, a loop
        /// over 4–7, and four edges from i to i+4. This assumes GetCornerPositions lists one face
        /// first, then the matching corners of the opposite face.
        /// </summary>
        public void RenderCCDOBBs()
        {
            foreach(RigidBodyComponent rigidBody in m_RigidBodies)
            {
                BoundingBox localBBox = rigidBody.GetCCDBoundingBox();

                TransformComponent transformComp = rigidBody.GetActorUnsafe().GetTransformComponent();
                if(transformComp != null)
                {
                    List<Vector3> worldBBoxCorners = new List<Vector3>();
                    
                    localBBox.GetCornerPositions(transformComp.GetWorldTransform(), worldBBoxCorners);
                  
                    for(int i = 0; i < 4; i ++)
                    {
                        LineGraphics.GetLineGraphics().DrawLine(worldBBoxCorners[i], worldBBoxCorners[(i + 1) % 4],  Color.GREEN);
                        LineGraphics.GetLineGraphics().DrawLine(worldBBoxCorners[i], worldBBoxCorners[i + 4],  Color.GREEN);
                        LineGraphics.GetLineGraphics().DrawLine(worldBBoxCorners[i + 4], worldBBoxCorners[((i + 1) % 4) + 4], Color.GREEN);
                    }
                }
            }
        }

        /// <summary>
        /// The fixed update manager runs these callbacks, by priority, before transforms are
        /// integrated on each internal step.
        /// </summary>
        public void AddPreTransformUpdateCallback(FixedUpdateManager.FixedUpdateCallback callback, int priority)
        {
            m_FixedUpdateManager.AddPreTransformUpdateCallback(callback, priority);
        }

        /// <summary>
        /// Same as above, but run after transforms are integrated on each internal step.
        /// </summary>
        public void AddPostTransformUpdateCallback(FixedUpdateManager.FixedUpdateCallback callback, int priority)
        {
            m_FixedUpdateManager.AddPostTransformUpdateCallback(callback, priority);
        }

        /// <summary>
        /// Default gravity is -10 along Y.
        /// </summary>
        public void SetGravity()
        {
            SetGravity(-10.0f);
        }

        public void SetGravity(float gravity)
        {
            m_DynamicsWorld.setGravity(new btVector3(0.0f, gravity, 0.0f));
        }

        public float GetGravity()
        {
            // Returns m_floats1 of the gravity vector, the slot SetGravity writes its value into.
            return m_DynamicsWorld.getGravity().m_floats1;
        }

        public void PostCollisionDetectionCallback(float timeStep)
        {
            m_CollisionEventDispatcher.Update();
        }

        public void SetSimulationRate(float simRate)
        {
            m_SimulationRate = simRate;
        }

        public float GetSimulationRate()
        {
            return m_SimulationRate;
        }

        /// <summary>
        /// Valid only for objects whose shape is a btTriangleShape, because of the cast. The
        /// triangle's own normal is rotated by the object's basis, so the returned vector is in
        /// world orientation.
        /// </summary>
        public static btVector3 GetTriangleNormal(btCollisionObject collisionObject)
        {
            btVector3 normal = new btVector3();
            btTriangleShape triangleShape = (btTriangleShape)(collisionObject.getCollisionShape());
            triangleShape.calcNormal(ref normal);
            btVector3 localNormal = collisionObject.m_worldTransform.getBasis() * normal;
            return localNormal;
        }        

        /// <summary>
        /// Replaces the contact normal with the triangle face normal in world orientation. It then
        /// rebuilds point B so it lies m_distance1 back along that normal from point A, and
        /// refreshes B's local point to match.
        /// </summary>
        internal static void FixMeshNormal(ref btManifoldPoint cp, btCollisionObject colObj0)
        {
            btTriangleShape triangleShape = (btTriangleShape)(colObj0.getCollisionShape());
            triangleShape.calcNormal(ref cp.m_normalWorldOnB);
            cp.m_normalWorldOnB = colObj0.m_worldTransform.getBasis() * cp.m_normalWorldOnB;
            cp.m_positionWorldOnB = cp.m_positionWorldOnA - (cp.m_normalWorldOnB * cp.m_distance1);
            cp.m_localPointB = colObj0.m_worldTransform.invXform(cp.m_positionWorldOnB);
        }

        public static RigidBodyComponent GetRigidBodyComponent(btCollisionObject collisionObject)
        {
            // Classification of collision objects:
            //
            // btCollisionObject
            //  -> btRigidBody                      -> rigid bodies that are not part of a car
            //      -> RaycastDriver                -> the rigid body of a car with raycast driver
            //          -> SplitScreenPlayerDriver  -> the rigid body of a carwith local second screen AI driver
            //  -> btPairCachingGhostObject         -> kinematic rigid bodies that don't do any collision resolution, e.g. trigger volumes or trackspline
            //
            //  All rigid bodies have ptrs to their components. However, kinematic btRigidBodies like trigger volumes don't have this ptr.
            //  The trackspline object is also kinematic but is not a rigid body (ghost object)
            
            btRigidBody rigidBody = btRigidBody.upcast(collisionObject);
            // upcast yields null for non-rigid objects such as ghost objects. A rigid body without
            // a component pointer returns null from the cast.
            if(rigidBody != null)
            {
                return (RigidBodyComponent)rigidBody.getUserPointer();
            }
            else
            {
                return null;
            }                        
        }


        /// <summary>
        /// RemoveRigidBody shrinks the list, so removing index 0 repeatedly empties it.
        /// </summary>
        public void RemoveRigidBodies()
        {
            while(m_RigidBodies.Count > 0)
            {
                RemoveRigidBody(m_RigidBodies[0]);
            }
        }

        public void SetMultiplayer(bool multiplayer)
        {
            m_IsMultiplayer = multiplayer;
        }

        public bool IsMultiplayer()
        {
            return m_IsMultiplayer;
        }


        /// <summary>
        /// Only colObj1's filter group picks the branch; colObj0 is treated as the moving body.
        /// Every contact starts with friction 0.05. The final branch keeps it unless neither group
        /// 16, 8 nor 1 matched.
        /// </summary>
        private static bool ContactAddedCallback(btManifoldPoint cp,
                                                 btCollisionObject colObj0, int partId0, int index0,
                                                 btCollisionObject colObj1, int partId1, int index1)
        {
            cp.m_combinedFriction = 0.05f;

            // Group 16 contacts take the triangle face normal and colObj0's motion-state
            // transform. They end with zero restitution and friction.
            if (colObj1.getBroadphaseHandle().m_collisionFilterGroup == 16)
            {   
                cp.m_normalWorldOnB = GetTriangleNormal(colObj1);

                btRigidBody rigidBody = btRigidBody.upcast(colObj0);      
                btTransform bodyTransform = new btTransform();
                bodyTransform.Constructor();
                rigidBody.getMotionState().getWorldTransform(ref bodyTransform);

                //modifying the impact normal has killed a whole load of weird (but mostly now undetectable) car physics issues AND made 360s really easy.
                //disable localPointA correction allows the car to yaw when hitting the wall but NOT do a 360 from a head-on barrier collision..
                cp.m_fudgeCollisionResponse = false;
                
                if (Tweaks.GetUseAngularWallCollisionResponse())
                {
                    // When the tweak is on, damps point A's m_floats2 component. It then rotates
                    // the point by the body basis, zeroes m_floats1 there, rotates it back, and
                    // places point B by the full body transform.
                    cp.m_localPointA.m_floats2 *= Tweaks.GetAngularWallCollisionResponseDamping();
                    btVector3 impactLocal = bodyTransform.getBasis()*cp.m_localPointA; 
                    impactLocal.m_floats1 = 0.0f;

                    cp.m_localPointA = bodyTransform.getBasis().inverse() * impactLocal;
                    cp.m_localPointB = bodyTransform * cp.m_localPointA;
                }
                else
                {
                    cp.m_fudgeCollisionResponse = true;
                }

                
                cp.m_combinedRestitution = 0.0f;
                cp.m_combinedFriction     = 0.0f;
            }
            else if(colObj1.getBroadphaseHandle().m_collisionFilterGroup == 8)
            {
                // Group 8 contacts use the triangle normal flipped to point toward +Y, rebuild
                // point B from point A along it, and get full friction.
                cp.m_normalWorldOnB = GetTriangleNormal(colObj1);
                if (cp.m_normalWorldOnB.dot(new btVector3(0.0f, 1.0f, 0.0f)) < 0.0f)
                {
                    cp.m_normalWorldOnB = -cp.m_normalWorldOnB;
                }

                cp.m_positionWorldOnB = cp.m_positionWorldOnA - (cp.m_normalWorldOnB * cp.m_distance1);
                cp.m_localPointB = colObj1.m_worldTransform.invXform(cp.m_positionWorldOnB);

                cp.m_combinedFriction     = 1.0f;
            }
            else if (colObj1.getBroadphaseHandle().m_collisionFilterGroup == 1)
            {
                // Group 1 contacts are frictionless, with restitution from a tweak.
                cp.m_combinedFriction = 0.0f;
                cp.m_combinedRestitution = Tweaks.GetTrackCollidableRestitution();
            }
            else if(colObj0.getUserPointer() != null && colObj1.getUserPointer() != null)
            {
                //If we get this far we've hit a straight up car vs car collision, so we can access rigid bodies, drivers, etc.

                rigidBody[0] = (RigidBodyComponent)colObj0.getUserPointer();
                // Fills the static scratch arrays. Their contents stay there after the callback
                // returns, until the next car-versus-car contact.
                rigidBody[1] = (RigidBodyComponent)colObj1.getUserPointer();  

                drivers[0] = GetRaycastDriverForRigidBody(rigidBody[0]);
                drivers[1] = GetRaycastDriverForRigidBody(rigidBody[1]);


                // Runs as i=0,j=1 and then i=1,j=0, so each body is notified of the other and
                // Overdrive is tested from both sides. If both drivers have Overdrive, no scaling
                // is applied. A body with no driver is always scaled as the victim.
                for(int i = 0, j = 1; i < 2; i++, j--)
                {
                    rigidBody[i].NotifyCollisionCallback(rigidBody[j]);

                    if(drivers[i] != null && drivers[i].GetPowerUpManager().IsPowerUpActive(powerups.PowerUpID.Overdrive))
                    {
                        if(drivers[j] == null || (!drivers[j].GetPowerUpManager().IsPowerUpActive(powerups.PowerUpID.Overdrive) && Tweaks.GetOverdriveAIVictimApplyPhysicsHacks() == true))
                        {
                            // The Overdrive user gets the user scales on its own side of the
                            // contact: A when i is 0, B otherwise.
                            if(i == 0)
                            {
                                cp.m_linearVelocityScaleA  = Tweaks.GetOverdriveUserVelocityScale();
                                cp.m_linearVelocityScaleB  = Tweaks.GetOverdriveVictimVelocityScale();

                                cp.m_angularVelocityScaleA = Tweaks.GetOverdriveUserAngularVelocityScale();
                                cp.m_angularVelocityScaleB = Tweaks.GetOverdriveVictimAngularVelocityScale();

                                cp.m_massScaleA            = Tweaks.GetOverdriveUserMassScale();
                                cp.m_massScaleB            = Tweaks.GetOverdriveVictimMassScale();
                            }
                            else
                            {
                                cp.m_linearVelocityScaleB  = Tweaks.GetOverdriveUserVelocityScale();
                                cp.m_linearVelocityScaleA  = Tweaks.GetOverdriveVictimVelocityScale();

                                cp.m_angularVelocityScaleB = Tweaks.GetOverdriveUserAngularVelocityScale();
                                cp.m_angularVelocityScaleA = Tweaks.GetOverdriveVictimAngularVelocityScale();

                                cp.m_massScaleB            = Tweaks.GetOverdriveUserMassScale();
                                cp.m_massScaleA            = Tweaks.GetOverdriveVictimMassScale();
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Linear search over the race drivers. Returns the first RaycastDriver owning this
        /// component, or null for bodies that are not cars. It runs once per body on every
        /// car-versus-car contact.
        /// </summary>
        public static RaycastDriver GetRaycastDriverForRigidBody(RigidBodyComponent body)
        {
            List<Driver> raceDrivers = Application.GetApplication().GetRaceLayer().GetRaceComponent().GetDrivers();
            foreach(Driver driver in raceDrivers)
            {
                RaycastDriver carDriver = driver as RaycastDriver;
                if(carDriver != null && carDriver.GetRigidBodyComponent() == body)
                {
                    return carDriver;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Draws a line from the object's origin to the offset, rotated by the object's basis.
        /// </summary>
        public static void DebugDrawContactPoint(btCollisionObject @object, btVector3 offset, Color color)
        {
            Vector3 position = BulletConversion.BulletToAos(@object.m_worldTransform.getOrigin());
            Vector3 impactPosition = position + BulletConversion.BulletToAos((@object.m_worldTransform.getBasis())*(offset));
            LineGraphics.GetLineGraphics().DrawLine(position, impactPosition, color);
        }

        /// <summary>
        /// Runs before every internal step and calls OnStartPhysicsStep on each collision object
        /// that maps to a component. The user info is checked but not read.
        /// </summary>
        private static void StartPhysicsStepCallback(btDynamicsWorld world, float timestep)
        {
            if(world.getWorldUserInfo() != null)
            {
                IList<btCollisionObject> collisionObjectList = world.getCollisionObjectArray();
                for (int i = 0; i < collisionObjectList.Count; i++)
                {
                    RigidBodyComponent rigidBodyComponent = GetRigidBodyComponent(collisionObjectList[i]);
                    if (rigidBodyComponent != null)
                    {
                        rigidBodyComponent.OnStartPhysicsStep();
                    }
                }
            }
        }

        private static void PreIntegrateTransformsCallback(btDiscreteDynamicsWorld world, float timestep)
        {
            if(world.getWorldUserInfo() != null)
            {
                PhysicsWorld physicsWorld = (PhysicsWorld)(world.getWorldUserInfo());
                // The step length is truncated to whole milliseconds, so 0.0335 s becomes 33.
                physicsWorld.m_FixedUpdateManager.NotifyPreTransformUpdateCallbacks(new Timestep((int)(timestep * 1000)));
            }
        }

        private static void PostIntegrateTransformsCallback(btDiscreteDynamicsWorld world, float timestep)
        {
            if(world.getWorldUserInfo() != null)
            {
                PhysicsWorld physicsWorld = (PhysicsWorld)(world.getWorldUserInfo());
                physicsWorld.m_FixedUpdateManager.NotifyPostTransformUpdateCallbacks(new Timestep((int)(timestep * 1000)));
            }
        }

        private static void IntegrateTransformsCallback(btDiscreteDynamicsWorld world, float timestep)
        {
            if(world.getWorldUserInfo() != null)
            {
                PhysicsWorld physicsWorld = (PhysicsWorld)(world.getWorldUserInfo());
                // Passes each internal step to the OBB CCD integrator, again as truncated
                // milliseconds.
                physicsWorld.m_TransformIntegrator.Update(world, new Timestep((int)(timestep * 1000)));
            }
        }

        public void AddRigidBody(RigidBodyComponent rigidBody)
        {
            m_RigidBodies.Contains(rigidBody);
            btRigidBody actor = rigidBody.m_Body;

            bool isKinematic = rigidBody.IsKinematic();

            // The kinematic flag is cleared while the body is added and restored afterwards.
            // OnAddedToPhysicsWorld runs last, after the body is in both the world and the list.
            rigidBody.DisableKinematic();
            m_DynamicsWorld.addRigidBody(actor);
            m_RigidBodies.Add(rigidBody);

            if(isKinematic == true)
            {
                rigidBody.EnableKinematic();
            }

            rigidBody.OnAddedToPhysicsWorld(this);
        }

        public void RemoveRigidBody(RigidBodyComponent rigidBody)
        {
            int index = m_RigidBodies.IndexOf(rigidBody);
            RigidBodyComponent rigidComp = m_RigidBodies[index];

            // Order: leave Bullet's world, notify the component, then drop it from the tracking
            // list.
            m_DynamicsWorld.removeRigidBody(rigidBody.m_Body);
            rigidBody.OnRemovedFromPhysicsWorld();
            m_RigidBodies.Remove(rigidComp);
        }

        public bool RayTest(Vector3 fromPosition, Vector3 direction, float maxDistance, ref RaycastResult result)
        {
            // A group and mask of -1 set every bit, so the ray can hit any object.
            return RayTest(fromPosition, direction, maxDistance, -1, -1, ref result);
        }

        public bool RayTest(Vector3 fromPosition, Vector3 direction, float maxDistance, int collisionGroup, int collisionMask, ref RaycastResult result)
        {
            // direction is scaled by maxDistance. From (0,5,0) with (0,-1,0) and 10, the ray ends
            // at (0,-5,0), so a unit direction gives a ray exactly maxDistance long.
            Vector3 toPosition = fromPosition + maxDistance * direction;
            btVector3 from = new btVector3(BulletConversion.AosToBullet(fromPosition));
            btVector3 to = new btVector3(BulletConversion.AosToBullet(toPosition));

            btCollisionWorld.ClosestRayResultCallback cb = new btCollisionWorld.ClosestRayResultCallback(from, to);
            cb.m_collisionFilterGroup = collisionGroup;
            cb.m_collisionFilterMask = collisionMask;

            m_DynamicsWorld.rayTest(from, to, cb);

            // result is only written on a hit and keeps its prior value on a miss. The stored
            // fraction is measured along the from-to segment.
            if(cb.hasHit())
            {
                result = new RaycastResult(fromPosition, toPosition, cb.m_closestHitFraction, 
                                           BulletConversion.BulletToAos(cb.m_hitPointWorld), BulletConversion.BulletToAos(cb.m_hitNormalWorld),
                                           -1, -1);
                return true;
            }
            else
                return false;
        }

        private btBroadphaseInterface m_Broadphase;
        private btDefaultCollisionConfiguration m_CollisionConfiguration;
        private btCollisionDispatcher m_Dispatcher;        
        private btDiscreteDynamicsWorld m_DynamicsWorld;        
        private btSequentialImpulseConstraintSolver m_Solver;
        private CollisionEventDispatcher m_CollisionEventDispatcher;
        private FixedUpdateManager m_FixedUpdateManager;
        private OBBCCDTransformIntegrator m_TransformIntegrator;
        private float m_FixedTimeStep;
        /// <summary>
        /// Mirrors the bodies added through AddRigidBody; RenderCCDOBBs and RemoveRigidBodies walk
        /// it.
        /// </summary>
        private List<RigidBodyComponent> m_RigidBodies;
        private bool m_LowTier;
        /// <summary>
        /// Multiplier on step length; 1 is real time, and 0 makes StepSimulation return early.
        /// </summary>
        private float m_SimulationRate;
        private bool m_IsMultiplayer;
        
        /// <summary>
        /// Static scratch arrays used by the car-versus-car branch of ContactAddedCallback, shared
        /// by every instance.
        /// </summary>
        private static RigidBodyComponent[] rigidBody = new RigidBodyComponent[2];
        private static RaycastDriver[]      drivers   = new RaycastDriver[2];

        private SignalFilter m_SmoothedTimestep;
    }
}
