/*
 * Counts the seconds the nitro power-up stays active, checking the inherited manager on each
 * update and adding the timestep's seconds to the inherited value; nothing is added while the
 * manager is null.
 */
using cynovik;

using sydaro.car;

using sydaro.gamedata.CareerType;
using sydaro.gamedata.AchievementID;
using sydaro.powerups;

namespace sydaro.gamedata.achievements
{
public class NitrousAchievement : FloatingPointAchievementFloat
{
	public NitrousAchievement(float[] requirements, int[] reward, Achievements owner, CareerType.CareerType career, sydaro.gamedata.AchievementID.AchievementID id, string idstring, int[] wp7_APoints)
		: base(requirements, reward, owner,career, id, idstring,wp7_APoints)
	{
	}

	public override void UpdateEvent(Timestep timestep)
	{
		if (m_Manager != null && m_Manager.IsPowerUpActive(PowerUpID.Nitro))
		{
			m_Value += timestep.GetSeconds();
		}
	}
}
}
