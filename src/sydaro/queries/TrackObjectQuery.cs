/*
 * Measures two actors against each other, once in the constructor and again on each OnUpdate.
 * UpdateQuery computes the offset from actor 1 to actor 2 in actor 1's local frame, the squared
 * world distance, and the relative linear velocity in both world and actor 1's local frame. It
 * reads each actor's transform and rigid body. Object 2 receives the negated values of object 1,
 * so its local vectors are still expressed in actor 1's axes.
 */
using sydaro.track;
using Vectormath.Aos;

namespace sydaro
{
namespace queries
{
public class TrackObjectQuery
{
    
    public TrackObjectQuery(cynovik.componentsold.Actor queriedActor1, cynovik.componentsold.Actor queriedActor2)
    {
        m_DistanceSqrBetween = 0.0f;
        m_QueriedObject1 = new QueryObject(queriedActor1);
        m_QueriedObject2 = new QueryObject(queriedActor2);

        UpdateQuery();
    }
    
    public void OnUpdate()
    {
        UpdateQuery();
    }

    public QueryObject GetQueriedObject1() { return m_QueriedObject1; }
    public QueryObject GetQueriedObject2() { return m_QueriedObject2; }
    public float GetDistanceSqrBetween() { return m_DistanceSqrBetween; }
    
    
    
    private void UpdateQuery()
    {
        Vector3 betweenObjects = m_QueriedObject2.GetTransformComponent().GetWorldPosition() - m_QueriedObject1.GetTransformComponent().GetWorldPosition();
        Vector3 localBetweenObjects = m_QueriedObject1.GetTransformComponent().InverseTransformDirection(betweenObjects);
        m_QueriedObject1.SetOtherObjectRelativePosition(localBetweenObjects);
        // Object 2 gets the negated vector in actor 1's frame; it is not transformed into actor
        // 2's own frame.
        m_QueriedObject2.SetOtherObjectRelativePosition(-localBetweenObjects);
        // The distance is kept squared, which avoids a square root; for example, an offset of
        // (3,0,4) stores 25.
        m_DistanceSqrBetween = Vector3.lengthSqr(betweenObjects);
        
        Vector3 relativeVelocityWorld = m_QueriedObject2.GetRigidBodyComponent().GetLinearVelocity() - m_QueriedObject1.GetRigidBodyComponent().GetLinearVelocity();
        m_QueriedObject1.SetRelativeVelocityWorld(relativeVelocityWorld);
        m_QueriedObject2.SetRelativeVelocityWorld(-relativeVelocityWorld);
        // The world relative velocity is turned into actor 1's frame the same way as the offset,
        // and negated for object 2.
        Vector3 relativeVelocityLocal = m_QueriedObject1.GetTransformComponent().InverseTransformDirection(relativeVelocityWorld);
        m_QueriedObject1.SetRelativeVelocityLocal(relativeVelocityLocal);
        m_QueriedObject2.SetRelativeVelocityLocal(-relativeVelocityLocal);
    }
    
    
    private QueryObject m_QueriedObject1;
    private QueryObject m_QueriedObject2;
    private float m_DistanceSqrBetween;
}
}
}
