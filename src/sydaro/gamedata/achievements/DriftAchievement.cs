/*
 * Counts, in seconds, the time a driver spends drifting. Drift start and stop events set and clear
 * a flag, and each update with the flag set and a driver present adds the timestep to the
 * inherited value. Reset and StartEvent both clear the flag, so a drift left open by an earlier
 * event adds no time.
 */
using cynovik;

using sydaro.car;
using sydaro.event_;

using sydaro.gamedata.CareerType;
using sydaro.gamedata.AchievementID;

namespace sydaro.gamedata.achievements
{
public class DriftAchievement : FloatingPointAchievementFloat
{
	public DriftAchievement(float[] requirements, int[] reward, Achievements owner, CareerType.CareerType career, sydaro.gamedata.AchievementID.AchievementID id, string idstring, int[] wp7_APoints)
		: base(requirements, reward, owner,career, id,idstring,wp7_APoints)
	{
	}

	public override void UpdateEvent(Timestep timestep)
	{
		RaycastDriver driver = m_Driver;
		if (driver != null && m_ActionActive)
		{
			m_Value += timestep.GetSeconds();
		}
	}

	public override bool OnEvent(cynovik.Event event_)
	{
		if (event_.GetType() == (int)sydaro.GameEvent.GameEvent.DRIVERACTION_DriftStart)
		{
			m_ActionActive = true;
		}
		else if (event_.GetType() == (int)sydaro.GameEvent.GameEvent.DRIVERACTION_DriftStop)
		{
			m_ActionActive = false;
		}
		// Returns false for every event, including the two drift events it reacts to.
		return false;
	}

	public override void Reset()
	{
		base.Reset();
		m_ActionActive = false;
	}

	public override void StartEvent(EventLoaderTask loader)
	{
		base.StartEvent(loader);
		m_ActionActive = false;
	}

	protected bool m_ActionActive;
}
}
