/*
 * Collects the contact manifolds Bullet reports for one pair of bodies, along with an event state
 * that starts as Enter, and turns them into summary data. AddManifold stores manifolds in a
 * dictionary used as a set. BuildCollisionInfo averages every contact into one normal, distance
 * and position and keeps up to four distinct raw samples. CalculateSeparationVector picks the most
 * deeply penetrating contact. Both read each manifold's contacts at the moment of the call, so
 * results reflect the current contact lists.
 */
using System.Collections.Generic;
using sydaro.physics.CollisionEventState;
using Vectormath.Aos;
using bullet;
using cynovik.physics;

namespace sydaro.physics
{
    /// <summary>
    /// Caches information about object collisions beyond those presented through the collision manager
    /// this is a per-frame damped collision state
    /// </summary>
    public class CollisionPairState
    {
        CollisionEventState.CollisionEventState m_Active;

        /// <summary>
        /// Keyed and valued by the same manifold, so it acts as a set: adding a manifold a second
        /// time leaves the count unchanged.
        /// </summary>
        Dictionary<btPersistentManifold, btPersistentManifold> m_Manifolds;

        public CollisionPairState()
        {
            m_Active = CollisionEventState.CollisionEventState.Enter;
            m_Manifolds = new Dictionary<btPersistentManifold, btPersistentManifold>();
        }

        public void SetEventState(CollisionEventState.CollisionEventState active)
        {
            m_Active = active;
        }

        public CollisionEventState.CollisionEventState GetEventState()
        {
            return m_Active;
        }

        public void AddManifold(ref btPersistentManifold manifold)
        {
            if(m_Manifolds.ContainsKey(manifold))
            {
                m_Manifolds[manifold] = manifold;
            }
            else
            {
                m_Manifolds.Add(manifold, manifold);
            }
        }

        public int GetManifoldCount()
        {
            return m_Manifolds.Count;
        }

        /// <summary>
        /// Sums the contacts over all stored manifolds, so manifolds holding 2 and 3 points give 5.
        /// </summary>
        public int GetContactPointCount()
        {
            int count = 0;
            foreach (KeyValuePair<btPersistentManifold, btPersistentManifold> manifoldPair in m_Manifolds)
            {
                count += manifoldPair.Value.getNumContacts();
            }

            return count;
        }

        /// <summary>
        /// These static buffers are shared by every instance and overwritten on each
        /// BuildCollisionInfo call. They are passed straight to SetRawContactPoints, and their
        /// length of four caps the raw sample count.
        /// </summary>
        static Vector3[] rawContacts = new Vector3[4];
        static Vector3[] rawNormals = new Vector3[4];
        public void BuildCollisionInfo(ref CollisionInfo output)
        {
            btVector3 combinedNormal = new btVector3(0.0f, 0.0f, 0.0f);
            btVector3 combinedContactPosition = new btVector3(0.0f, 0.0f, 0.0f);
            float combinedDistance = 0.0f;
            int numContacts = 0;
            int rawSamples = 0;

            foreach (KeyValuePair<btPersistentManifold, btPersistentManifold> manifoldPair in m_Manifolds)
            {
                btPersistentManifold manifold = manifoldPair.Key;

                for (int i = 0; i < manifold.getNumContacts(); i++)
                {
                    btManifoldPoint contact = manifold.getContactPoint(i);
                    combinedNormal += contact.m_normalWorldOnB;
                    combinedDistance += contact.getDistance();
                    combinedContactPosition += contact.getPositionWorldOnB();

                    // The very first contact is always kept as a raw sample; later ones are
                    // considered only while fewer than four are stored.
                    if (i == 0 && rawSamples == 0)
                    {
                        rawNormals[rawSamples] = BulletConversion.BulletToAos(contact.m_normalWorldOnB);
                        rawContacts[rawSamples++] = BulletConversion.BulletToAos(contact.getPositionWorldOnB());
                    }
                    else if (rawSamples < 4)
                    {
                        Vector3 rawPos = BulletConversion.BulletToAos(contact.getPositionWorldOnB());
                        // A later contact is stored when it lies more than sqrt(0.1), about 0.32,
                        // from at least one sample already kept. The break stops it being added
                        // more than once.
                        for (int ri = 0; ri < rawSamples; ri++)
                        {
                            if (Vector3.lengthSqr(rawPos - rawContacts[ri]) > 0.1f)
                            {
                                rawNormals[rawSamples] = BulletConversion.BulletToAos(contact.m_normalWorldOnB);
                                rawContacts[rawSamples++] = rawPos;
                                break;
                            }
                        }
                    }

                    numContacts++;
                }
            }

            // Turns the sums into averages, so two contacts at distances -0.1 and -0.3 give -0.2.
            // The normals are averaged component by component and are not renormalised.
            combinedNormal /= (float)(numContacts);
            combinedDistance /= (float)(numContacts);
            combinedContactPosition /= (float)(numContacts);

            // Reuses the caller's CollisionInfo when one is passed in and creates a new one only
            // for a null reference.
            if (output == null)
            {
                output = new CollisionInfo(
                    BulletConversion.BulletToAos(combinedNormal),
                    combinedDistance,
                    BulletConversion.BulletToAos(combinedContactPosition));
            }
            else
            {
                output.Init(BulletConversion.BulletToAos(combinedNormal),
                            combinedDistance,
                            BulletConversion.BulletToAos(combinedContactPosition));
            }

            output.SetRawContactPoints(rawSamples, rawContacts, rawNormals);
        }

        /// <summary>
        /// Returns false when no contact has a distance at or below zero, because minDistance then
        /// stays at float.MaxValue.
        /// </summary>
        public bool CalculateSeparationVector(ref Vector3 separation)
        {
            btVector3 minNormal = new btVector3();
            float minDistance = float.MaxValue;

            foreach (KeyValuePair<btPersistentManifold, btPersistentManifold> manifoldPair in m_Manifolds)
            {
                btPersistentManifold manifold = manifoldPair.Key;
                for (int i = 0; i < manifold.getNumContacts(); i++)
                {
                    btManifoldPoint contact = manifold.getContactPoint(i);

                    // Check for separation
                    float distance = contact.getDistance();
                    if (distance <= 0.0f)
                    {
                        // Keeps the most negative distance, which is the deepest penetration,
                        // together with its normal.
                        if (distance < minDistance)
                        {
                            minNormal = contact.m_normalWorldOnB;
                            minDistance = distance;
                        }
                    }
                }
            }

            if (minDistance > 0.0f)
            {
                return false;
            }

            // Scales the normal by the negative depth, so depth -0.2 along normal (0, 1, 0) gives
            // (0, -0.2, 0). A touching contact at exactly zero returns true with a zero vector.
            separation = minDistance * BulletConversion.BulletToAos(minNormal);
            return true;
        }
    };
}
