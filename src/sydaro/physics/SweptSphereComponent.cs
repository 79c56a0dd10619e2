/*
 * Holds a sphere's radius, centre and velocity, and gives static tests for whether two such
 * spheres meet during one step of motion. SweptSphereTest solves a quadratic for the time at which
 * the distance between the centres equals the sum of the radii. SweptSphereTestRay instead casts a
 * ray from sphere0's centre along the relative motion against a sphere of the summed radius, using
 * RaySphereIntersection. Each test returns 1 and sets collisionTime on a hit; on 0 it leaves
 * collisionTime as it was. A pair of flags lets collision updates be switched for the next frame,
 * and TickUpdateCollisions applies the change.
 */
using System;
using Vectormath.Aos;

namespace sydaro
{
namespace physics
{
public class SweptSphereComponent : cynovik.componentsold.Component
{
    public SweptSphereComponent()
    {
        m_RigidBody = null;
        m_Radius = 0.0f;
        m_Centre = new Vector3();
        m_Velocity = new Vector3();
        m_UpdateCollisions = false;
        m_UpdateCollisionsNextFrame = false;
	}
    
    private static cynovik.componentsold.ComponentType result = new cynovik.componentsold.ComponentType(
    	"Sphere",
    	cynovik.componentsold.Component.Type());

	public static cynovik.componentsold.ComponentType Type() { return result; }
	public override cynovik.componentsold.ComponentType GetType() { return Type(); }

	public float GetRadius() { return m_Radius; }
	public void SetRadius(float newRadius) { m_Radius = newRadius; }

	public Vector3 GetCentre() { return m_Centre; }
	public void SetCentre(Vector3 newCentre) { m_Centre = newCentre; }

	public Vector3 GetVelocity() { return m_Velocity; }
	public void SetVelocity(Vector3 newVelocity) { m_Velocity = newVelocity; }
	
    public static int SweptSphereTest(SweptSphereComponent sphere0, SweptSphereComponent sphere1, ref float collisionTime)
    {
    	/// Determines if two spheres intersect using a swept test.
    	/// Currently doesn't produce collision normals at intersection.
    	
    	Vector3 diff = sphere1.GetCentre() - sphere0.GetCentre();
    	// This is sphere1's velocity relative to sphere0. Contact time t solves |diff +
    	// velocity·t|² = R², which expands to a·t² + 2b·t + c = 0.
    	Vector3 velocity = sphere1.GetVelocity() - sphere0.GetVelocity();
    	float combinedRadius = sphere1.GetRadius() + sphere0.GetRadius();
    	
    	/// See if the two are colliding statically
    	float c = Vector3.dot(diff, diff) - combinedRadius * combinedRadius;
		if (c < 0.0f) {
			collisionTime = 0.0f;
			return (1);
		}
		
		/// Check if they're moving relative to each other
		float a = Vector3.dot(velocity, velocity);
		// The spheres do not overlap now and barely move relative to each other, so no contact is
		// reported.
		if (a < 0.001f) {
			return (0);
		}
		
		/// Are they approaching each other?
		float b = Vector3.dot(velocity, diff);
		if (b >= 0.0f) return (0);
		
		// This is the discriminant of the half-b form of the quadratic.
		float d = b * b - a * c;
		
		/// Do they actually intersect?
		if (d < 0.0f) return (0);
		
		// The smaller root gives the earliest contact. For example, diff (10,0,0), velocity
		// (-2,0,0) and radius sum 2 give c = 96, a = 4, b = -20, d = 16, so t = (20 - 4) / 4 = 4.
		// The result is not limited to any step length here.
		collisionTime = (float)((-b - Math.Sqrt(d)) / a);
		
		return (1);
    }
    
    public static int SweptSphereTestRay(SweptSphereComponent sphere0, SweptSphereComponent sphere1, ref float collisionTime)
    {
    	/// Used for checking collision between fast/small object (sphere0) into slow/big one (sphere1)
    	float radiusSum = sphere1.GetRadius() + sphere0.GetRadius();
    	Vector3 combinedCentresDifference = (sphere1.GetCentre() - sphere0.GetCentre());
    	
		/// Are they already overlapping?
    	float c = Vector3.dot(combinedCentresDifference, combinedCentresDifference) - radiusSum * radiusSum;
		if (c < 0.0f) {
			collisionTime = 0.0f;
			return (1);
		}
		
		// The ray follows sphere0's motion relative to sphere1, starting from sphere0's centre.
		Vector3 rayDirection = sphere0.GetVelocity() - sphere1.GetVelocity();
		Vector3 intersectionPoint = new Vector3();

		float rV = Vector3.length(rayDirection);
		if (rV <= 0.0f) {
			return (0);
		}
		
		// The direction is normalised, so the time returned is a distance along the ray.
		if (RaySphereIntersection(
    		sphere0.GetCentre(),
    		rayDirection / rV,
    		sphere1.GetCentre(),
    		radiusSum,
    		ref collisionTime,
    		ref intersectionPoint) != 0)
		{
			// A hit farther away than one step of relative motion (rV) does not count. Dividing by
			// rV turns the distance into a fraction of the step; for example, rV 5 with a hit at 2
			// gives 0.4.
			if (collisionTime > rV) 
			{
				return (0);
			}
    		collisionTime = collisionTime / rV;
    		return (1);
		}
		return (0);
    }
    
    public RigidBodyComponent GetRigidBody()
    {
        return m_RigidBody;
    }
    
    public void SetRigidBody(RigidBodyComponent rigidBody)
    {
        m_RigidBody = rigidBody;
    }

    public bool GetUpdateCollisions()
    {
        return m_UpdateCollisions;
    }

    public void SetUpdateCollisions(bool updateCollisions)
    {
        m_UpdateCollisions = updateCollisions;
        // SetUpdateCollisions sets both the current and the next-frame flag.
        // SetNextFrameUpdateCollisions sets only the pending one, which TickUpdateCollisions then
        // copies into the current one.
        m_UpdateCollisionsNextFrame = updateCollisions;
    }

    public void SetNextFrameUpdateCollisions(bool updateCollisions)
    {
        m_UpdateCollisionsNextFrame = updateCollisions;
    }

    public void TickUpdateCollisions()
    {
        m_UpdateCollisions = m_UpdateCollisionsNextFrame;
    }
    
    public static int RaySphereIntersection(Vector3 rayOrigin, Vector3 rayDirection,
    	Vector3 sphereCentre, float sphereRadius,
    	ref float resultTime, ref Vector3 resultPoint)
    {
        /* Does the intersection with a sphere of positive radius and point rays */

        Vector3 offsetPosition = rayOrigin - sphereCentre;
        
        float projected = Vector3.dot(offsetPosition, rayDirection);
        // a > 0 means the ray origin lies outside the sphere. If, in addition, projected > 0, the
        // ray points away from the sphere and cannot hit it.
        float a = Vector3.dot(offsetPosition, offsetPosition) - sphereRadius * sphereRadius;
        
        /* Note ray direction is normalised - a == 1 */
        if ((a > 0) && (projected > 0))
            return 0;
        
        float b = projected * projected - a;
        
        if (b < 0)
            return 0;
        
        // This is the nearer root. When the origin starts inside the sphere it comes out negative
        // and is clamped to 0 below.
        resultTime = (float)(- projected - Math.Sqrt(b));

        if (resultTime < 0)
            resultTime = 0;
        
        resultPoint = rayOrigin + resultTime * rayDirection;
    
        return 1;
    }
    
    private RigidBodyComponent m_RigidBody;
    
    private float m_Radius;
    private Vector3 m_Centre;
    private Vector3 m_Velocity;

    private bool m_UpdateCollisions;
    private bool m_UpdateCollisionsNextFrame;
}
}
}
