/*
 * Keeps the highest speed in km/h reached in a race, skipping tutorials and moments with no wheel
 * on the ground. Each update rescales the driver's speed and stores it only when it beats the
 * stored value.
 */
using cynovik;

using sydaro.car;

using general.math;
using sydaro.debug;
using sydaro.gamedata.CareerType;
using sydaro.gamedata.AchievementID;

namespace sydaro.gamedata.achievements
{
public class TopSpeedAchievement : FloatingPointAchievementFloat
{
	public TopSpeedAchievement(float[] requirements, int[] reward, Achievements owner, CareerType.CareerType career, sydaro.gamedata.AchievementID.AchievementID id, string idstring, int[] wp7_APoints)
		: base(requirements, reward, owner,career, id, idstring,wp7_APoints)
	{
	}

	public override void UpdateEvent(Timestep timestep)
	{
		if (m_RaceComponent.IsInTutorial())
		{
			return;
		}
		RaycastDriver driver = m_Driver;
		if (driver != null && m_RaceComponent.IsInRace() && driver.GetRaycastCarComponent().IsOneWheelGrounded())
		{
			// Divides out the tweak scale, then converts m/s to km/h: at speed 40 with scale 1, 40
			// m/s becomes 144 km/h.
			float speedKmh = general.math.MathUtilities.MStoKMH(driver.GetSpeed() / Tweaks.GetCarSpeedScale());
			if (speedKmh > m_Value)
			{
				m_Value = speedKmh;
			}
		}
	}
}
}
