/*
 * Places one driver's car on a starting grid slot. Each constructor turns a fixed distance along
 * the track path into a point on a spline and stores its position and tangent in m_PointInfo. The
 * second constructor first works out the slot itself, by stepping back distanceBack along the path
 * from the start line and shifting sideways by offset. SetDriverToStartPosition later uses that
 * stored point: it turns the car along the tangent, sets its velocity to zero and places it on the
 * track surface, raised by a wheel clearance.
 */
using Vectormath.Aos;

namespace sydaro
{
namespace event_
{
public class StartPositionComponent
{
    public StartPositionComponent(
    	sydaro.car.RaycastDriver driver,
    	sydaro.track.TrackComponent trackComponent,
    	sydaro.track.TrackFixedPositionComponent trackPosition,
    	int gridOrder)
    {
    	m_TrackComponent = trackComponent;
    	m_TrackPosition = trackPosition;
    	m_GridOrder = gridOrder;
    	m_Driver = driver;
    	
    	// The path distance becomes a spline-local coordinate by subtracting the spline's start
    	// distance. The lateral value is zero, so the point lies on the centre line.
    	sydaro.track.PathNodeComponent pathNode = m_TrackPosition.GetPathComponent().GetNearestPathNode(m_TrackPosition.GetDistance());
    	sydaro.track.TrackSplineComponent spline = pathNode.GetSpline();
    	m_PointInfo = spline.CalculateSplineInfo(new sydaro.track.TrackSplineCoordinate(m_TrackPosition.GetDistance() - spline.GetPathStartDistance(), 0.0f));
    }
    
    public StartPositionComponent(
    	sydaro.car.RaycastDriver driver,
    	sydaro.track.TrackComponent trackComponent,
    	sydaro.track.TrackFixedPositionComponent startLine,
    	int gridOrder,
    	float distanceBack,
    	float offset)
    {
    	m_TrackComponent = trackComponent;
    	m_TrackPosition = null;
    	m_GridOrder = gridOrder;
    	m_Driver = driver;
    	
    	// For example, a start line at distance 500 with distanceBack 20 and offset 3 gives a
    	// position at distance 480 and lateral offset 3. m_TrackPosition stays null until the
    	// spline point has been computed, and is set at the end.
    	var sourcePosition = new sydaro.track.TrackFixedPositionComponent(startLine.GetPathComponent(), startLine.GetDistance() - distanceBack, offset);
    	
    	sydaro.track.PathNodeComponent pathNode = startLine.GetPathComponent().GetNearestPathNode(sourcePosition.GetDistance());
    	sydaro.track.TrackSplineComponent spline = pathNode.GetSpline();
    	m_PointInfo = spline.CalculateSplineInfo(new sydaro.track.TrackSplineCoordinate(sourcePosition.GetDistance() - spline.GetPathStartDistance(), offset));
    	
    	m_TrackPosition = sourcePosition;
    }
    
    public sydaro.car.RaycastDriver GetDriver() { return m_Driver; }
    
    public sydaro.track.TrackFixedPositionComponent GetTrackPosition() { return m_TrackPosition; }
    public int GetGridOrder() { return m_GridOrder; }
    
    public Vector3 GetTangent() { return m_PointInfo.GetTangent(); }

    public Vector3 GetWorldPosition() { return m_PointInfo.GetPosition(); }
	
	public void SetDriverToStartPosition()
	{
		SetDriverToStartPosition(false);
	}
	
    /// <summary>
    /// With reverse set, the tangent is negated so the car faces back along the track.
    /// </summary>
    public void SetDriverToStartPosition(bool reverse)
    {
    	sydaro.car.RaycastDriver driver = m_Driver;

		if (reverse)
		{
    		driver.SetCarToFaceDown(-GetTangent());
		}
		else
		{
    		driver.SetCarToFaceDown(GetTangent());
		}
		
		driver.SetCarVelocity(new Vector3(0, 0, 0));
		
		float wheelHeight = 0.0f;

		sydaro.car.RaycastWheelComponent testWheel = driver.GetRaycastCarComponent().GetWheelComponents()[0];
		// The clearance is the negated local Y of the first wheel plus 1.5 times its radius. For
		// example, a wheel at local y -0.4 with radius 0.3 gives 0.4 + 0.45 = 0.85. Only wheel 0
		// is read, so the car needs at least one wheel.
		wheelHeight = -testWheel.GetActorUnsafe().GetTransformComponent().GetLocalTransform().getTranslation().mY + 1.5f * testWheel.GetRadius();
		
		Vector3 position = GetWorldPosition();
		float height = 0.0f;
		// Only X and Z of the spline point are kept; Y is replaced by the track height at that
		// spot plus the wheel clearance.
		m_TrackComponent.GetHeight(position, ref height);
		position.mY = height + wheelHeight;

		driver.SetCarPosition(position);
		// The car was moved directly, so its track position is refreshed from the new transform.
		driver.GetTrackPositionComponent().UpdateFromTransformComponent();
    }
    
    
    private sydaro.car.RaycastDriver m_Driver;
    private sydaro.track.TrackComponent m_TrackComponent;
    private sydaro.track.TrackFixedPositionComponent m_TrackPosition;
    private int m_GridOrder;
    private sydaro.track.TrackSplinePointInfo m_PointInfo;
}
}
}
