/*
 * Pairs a track spline node with a speed value. The node is fixed at construction, while the speed
 * can be replaced later through SetSpeed.
 */
using Vectormath.Aos;
using cynovik;
using cynovik.serialization;
using cynovik.componentsold;
using sydaro.track;

namespace sydaro.car
{
	public class RacingLineInfoNode
	{
		public RacingLineInfoNode(TrackSplineNode splineNode, float speed)
		{
			m_Speed = speed;
			m_SplineNode = splineNode;		
		}

		public TrackSplineNode GetSplineNode()
		{
			return m_SplineNode;
		}

		public float GetSpeed()
		{
			return m_Speed;
		}

		public void SetSpeed( float speed )
		{
			m_Speed = speed;
		}
		
		private TrackSplineNode m_SplineNode;
		private float m_Speed;
	}

}//namespace
