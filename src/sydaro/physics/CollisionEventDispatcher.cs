using System.Collections.Generic;

namespace sydaro.physics
{
    /// <summary>
    /// This provides an abstraction layer for Bullet Physics manifold and collision management.
    /// It provides a method of disaptching events to objects that are colliding.
    /// </summary>
    public class CollisionEventDispatcher
    {
        /// <summary>
        /// Tracked pairs belong to this dispatcher. Replacing it drops every pair without sending
        /// Exit events.
        /// </summary>
        private bullet.btDispatcher m_Dispatcher;
        private Dictionary<CollisionPairKey, CollisionPairState> m_Collisions;
        private List<CollisionPairKey> m_InactiveCollisions;

        private OnCollisionEnterEvent    collisionEnterEvent = new OnCollisionEnterEvent();
        private OnCollisionStayEvent     collisionStayEvent  = new OnCollisionStayEvent();
        private OnCollisionExitEvent     collisionExitEvent  = new OnCollisionExitEvent();

        public CollisionEventDispatcher()
        {
            m_Dispatcher = null;
            m_Collisions = new Dictionary<CollisionPairKey, CollisionPairState>();
            m_InactiveCollisions = new List<CollisionPairKey>();
        }

        public void SetDispatcher(bullet.btDispatcher dispatcher)
        {
            if (dispatcher != m_Dispatcher)
            {
                m_Collisions.Clear();
                m_InactiveCollisions.Clear();
                m_Dispatcher = dispatcher;
            }
        }

        /// <summary>
        /// This is the live dictionary, not a copy. Changing it changes which pairs are tracked and
        /// notified.
        /// </summary>
        public Dictionary<CollisionPairKey, CollisionPairState> GetCollisions()
        {
            return m_Collisions;
        }

        /// <summary>
        /// This is a cutdown version of:
        /// 
        /// http://bulletphysics.org/mediawiki-1.5.8/index.php/Collision_Callback_Example#Step_.232:_Check_Contact_Manifolds
        /// </summary>
        public void Update()
        {
            // Assume that all collisions will exit, then process as normal.
            // if a collison still exists, then it will be set as to it's correct state.
            if (m_Dispatcher == null)
            {
                return;
            }

            // Set up all current collisions as exits
            foreach (KeyValuePair<CollisionPairKey, CollisionPairState> kv in m_Collisions)
            {
                // Any pair that no manifold touches this step stays Exit. It gets its exit events
                // and is then removed.
                kv.Value.SetEventState(CollisionEventState.CollisionEventState.Exit);
            }

            // Process all manifolds that are active
            int numManifolds = m_Dispatcher.getNumManifolds();
            for (int i = 0; i < numManifolds; i++)
            {
                bullet.btPersistentManifold contactManifold = m_Dispatcher.getManifoldByIndexInternal(i);

                CollisionPairKey manifoldPairKeyResult = new CollisionPairKey();
                if (BuildCollisionPairKey(contactManifold, out manifoldPairKeyResult))
                {
                    CollisionPairState foundCollisionPairState = null;
                                       
                    // bool for determining if the collision pair was found.
                    bool notFound = true;

                    // Search the collection to see if the manifold pair key is already accounted for.
                    foreach (KeyValuePair<CollisionPairKey, CollisionPairState> kv in m_Collisions)
                    {
                        // Matching relies on CollisionPairKey's == operator. Keys that are equal
                        // under == are treated as the same pair.
                        if (kv.Key == manifoldPairKeyResult)
                        {
                            notFound = false;
                            foundCollisionPairState = kv.Value;
                            break;
                        }
                    }

                    // Determine if the manifold key exists within the collections found within m_Collisions.
                    // If it does not, then this is a new collision and should be given a new CollisionPairState
                    // Created collision pair states should always be assumed to be 'Enter' collisions.
                    //
                    // If the collision pair state already exists, then we should be concerned with determining
                    // which state it is in, to correctly apply a new collision state for the collision.
                    // Given that this is following a persistent manifold, collisions that were previously
                    // categorised as exits will need to be re-processed as ACTIVE (Stay) collisions.
                    if (notFound)
                    {
                        CollisionPairState collisionPairState = new CollisionPairState();
                       
                        collisionPairState.AddManifold(ref contactManifold);
                        m_Collisions[manifoldPairKeyResult] = collisionPairState;
                    }
                    else
                    {
                        if (foundCollisionPairState.GetEventState() == CollisionEventState.CollisionEventState.Exit)
                        {
                            foundCollisionPairState.SetEventState( CollisionEventState.CollisionEventState.Stay );
                        }
                        // A pair can gather more than one manifold within a single step.
                        foundCollisionPairState.AddManifold(ref contactManifold);
                    }
                }
            }

            // Remove all inactive collisions
            m_InactiveCollisions.Clear();
            NotifyCollisionPairs(m_InactiveCollisions);

            foreach(CollisionPairKey key in m_InactiveCollisions)
            {
                m_Collisions.Remove(key);
            }
        }

        /// <summary>
        /// Creates a collision pair key
        /// </summary>
        /// <param name="manifold">The input manifold used to determine collision objects</param>
        /// <param name="output">The output collision pair key that is used for storage</param>
        /// <returns>Determines if the manifold had the correct parameters in place to be used</returns>
        private bool BuildCollisionPairKey(bullet.btPersistentManifold manifold, out CollisionPairKey output)
        {
            // Manifolds with no contact points are skipped, so a pair whose manifold has no
            // contacts left is treated as exiting. Bodies that are not rigid bodies upcast to null
            // and are skipped too.
            if (manifold.getNumContacts() > 0)
            {
                bullet.btRigidBody body0 = bullet.btRigidBody.upcast(manifold.getBody0());
                bullet.btRigidBody body1 = bullet.btRigidBody.upcast(manifold.getBody1());

                if (body0 != null && body1 != null)
                {
                    output = new CollisionPairKey(body0, body1);
                    return true;
                }
            }
            output = new CollisionPairKey();
            return false;
        }

        /// <summary>
        /// Notifies the necessary collision pairs that events have occured.
        /// </summary>
        /// <param name="inactiveCollisions"></param>
        private void NotifyCollisionPairs(List<CollisionPairKey> inactiveCollisions)
        {
            // collisionInfo is static, so it is shared by every dispatcher and overwritten for
            // each pair and each body.
            collisionInfo.Reset();
            foreach(KeyValuePair<CollisionPairKey, CollisionPairState> kv in m_Collisions)
            {
                CollisionPairKey collisionPair = kv.Key;
                // Precondition: every rigid body's user pointer must be a RigidBodyComponent.
                // Otherwise the cast fails, or the event call has no target.
                RigidBodyComponent body0 = (RigidBodyComponent)(collisionPair.GetRigidBody0().getUserPointer());
                RigidBodyComponent body1 = (RigidBodyComponent)(collisionPair.GetRigidBody1().getUserPointer());

                // Send events as appropriate.
                // For each collision pair, send an event to each assembly in the pair.

                if (kv.Value.GetEventState() != CollisionEventState.CollisionEventState.Exit)
                {
                    // Exit events carry reset info with no contact data.
                    kv.Value.BuildCollisionInfo(ref collisionInfo);
                }
                else
                {
                    collisionInfo.Reset();
                }

                switch (kv.Value.GetEventState())
                {
                    case CollisionEventState.CollisionEventState.Enter:
                        // The bodies are swapped before the second send, so each body receives
                        // itself as the first component.
                        collisionInfo.SetRigidBodyComponents(body0, body1);
                        collisionEnterEvent.SetCollisionInfo(collisionInfo);
                        body0.GetEventsComponent().OnEvent(collisionEnterEvent);
                        AddCollisionToRigidBodyComponent(body0, body1);

                        collisionInfo.SetRigidBodyComponents(body1, body0);
                        collisionEnterEvent.SetCollisionInfo(collisionInfo);
                        body1.GetEventsComponent().OnEvent(collisionEnterEvent);
                        AddCollisionToRigidBodyComponent(body1, body0);
                        break;
                    case CollisionEventState.CollisionEventState.Stay:
                        collisionInfo.SetRigidBodyComponents(body0, body1);
                        collisionStayEvent.SetCollisionInfo(collisionInfo);
                        body0.GetEventsComponent().OnEvent(collisionStayEvent);
                        collisionInfo.SetRigidBodyComponents(body1, body0);
                        collisionStayEvent.SetCollisionInfo(collisionInfo);
                        body1.GetEventsComponent().OnEvent(collisionStayEvent);
                        break;
                    case CollisionEventState.CollisionEventState.Exit:
                        collisionInfo.SetRigidBodyComponents(body0, body1);
                        collisionExitEvent.SetCollisionInfo(collisionInfo);
                        body0.GetEventsComponent().OnEvent(collisionExitEvent);
                        RemoveCollisionFromRigidBodyComponent(body0, body1);

                        collisionInfo.SetRigidBodyComponents(body1, body0);
                        collisionExitEvent.SetCollisionInfo(collisionInfo);
                        body1.GetEventsComponent().OnEvent(collisionExitEvent);
                        RemoveCollisionFromRigidBodyComponent(body1, body0);
                      
                        inactiveCollisions.Add(collisionPair);
                        break;
                } // end evenet state switch statement
            } // end of shell @ for each collision Pair
        }

        private void AddCollisionToRigidBodyComponent(RigidBodyComponent rigidBodyComponent, RigidBodyComponent otherRigidBodyComponent)
        {
            // Used as a set, so the value is always 1. Stay leaves it untouched, Enter adds the
            // entry and Exit removes it.
            rigidBodyComponent.m_CollidingBodies[otherRigidBodyComponent] = 1;
        }

        private void RemoveCollisionFromRigidBodyComponent(RigidBodyComponent rigidBodyComponent, RigidBodyComponent otherRigidBodyComponent)
        {
            int foundIndex = 0;
            // A missing entry is left alone, so an Exit without a matching Enter does nothing
            // here.
            bool alreadyContainsElement = rigidBodyComponent.m_CollidingBodies.TryGetValue(otherRigidBodyComponent, out foundIndex);
            if (alreadyContainsElement)
            {
                rigidBodyComponent.m_CollidingBodies.Remove(otherRigidBodyComponent);
            }
        }

        private static CollisionInfo collisionInfo = new CollisionInfo();

        private void DebugPrintCollisionCollection(Dictionary<CollisionPairKey, CollisionPairState> collisionCollection)
        {
            foreach (KeyValuePair<CollisionPairKey, CollisionPairState> kv in m_Collisions)
            {
            }
        }
    }
}
