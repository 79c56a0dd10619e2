/*
 * Adds up how far the player's car moves across the ground while a race is running. StartEvent
 * sets a first-frame flag, so the next update only records a start position. Each later update
 * adds the XZ distance from the previous position.
 */
using Vectormath.Aos;

namespace sydaro.gamedata.achievements
{
	public class DistanceAchievement : FloatingPointAchievementDouble
	{
		protected bool m_FirstFrame;

		protected Vector3 m_LastPosition = default(Vector3);

		public DistanceAchievement(double[] requirements, int[] reward, Achievements owner, sydaro.gamedata.CareerType.CareerType career, sydaro.gamedata.AchievementID.AchievementID id, string idstring, int[] wp7_APoints) : base(requirements, reward, owner, career, id, idstring, wp7_APoints)
		{
		}

		public override void UpdateEvent(cynovik.Timestep timestep)
		{
			sydaro.car.RaycastDriver driver = m_Driver;
			if (driver != null && m_RaceComponent.IsInRace())
			{
				if (m_FirstFrame)
				{
					m_FirstFrame = false;
					m_LastPosition = driver.GetCarPosition();
				}
				else
				{
					Vector3 carPosition = driver.GetCarPosition();
					float fDiffX = carPosition.mX - m_LastPosition.mX;
					float fDiffZ = carPosition.mZ - m_LastPosition.mZ;
					m_LastPosition = carPosition;
					// Height is ignored: a move from X 0, Z 0 to X 3, Z 4 adds 5, whatever the Y
					// values are.
					m_Value += System.Math.Sqrt(fDiffX * fDiffX + fDiffZ * fDiffZ);
				}
			}
		}

		public override void StartEvent(sydaro.event_.EventLoaderTask loader)
		{
			base.StartEvent(loader);
			m_FirstFrame = true;
		}
	}
}
