/*
 * Tracks one driver's run through a speed trap: a recorded speed that starts at 0 and an ordered
 * list of check lines, each flagged once crossed. Callers add check lines in the order they should
 * be met and flip their crossed flags, then ask how many are crossed or which comes next.
 */
using sydaro.car;
using sydaro.track;
using System.Collections.Generic;
namespace sydaro.event_
{
public class SpeedTrapInfo
{
	public SpeedTrapInfo(sydaro.car.Driver driver)
	{
		m_Driver = driver;
		m_SpeedTrapValue = 0f;
	}

	public sydaro.car.Driver GetDriver()
	{
		return m_Driver;
	}

	public float GetSpeedTrapValue()
	{
		return m_SpeedTrapValue;
	}

	public void SetSpeedTrapValue(float speed)
	{
		m_SpeedTrapValue = speed;
	}

	public System.Collections.Generic.List<CheckLineInfo> GetCheckLineInfos()
	{
		return m_CheckLineInfos;
	}

	public void AddCheckLineInfo(CheckLineInfo info)
	{
		m_CheckLineInfos.Add(info);
	}

	public int GetNumCheckLines()
	{
		return m_CheckLineInfos.Count;
	}

	public int GetNumCheckLinesCrossed()
	{
		int numCrossed = 0;
		foreach (CheckLineInfo checkLineInfo in m_CheckLineInfos)
		{
			if (checkLineInfo.crossed)
			{
				numCrossed++;
			}
		}
		return numCrossed;
	}

	/// <summary>
	/// Scans in insertion order and returns the first entry not yet crossed, or null when every
	/// entry is crossed or none were added.
	/// </summary>
	public CheckLineInfo GetNextCheckLineInfo()
	{
		foreach (CheckLineInfo checkLineInfo in m_CheckLineInfos)
		{
			if (!checkLineInfo.crossed)
			{
				return checkLineInfo;
			}
		}
		return null;
	}

	private sydaro.car.Driver m_Driver;

	private float m_SpeedTrapValue;

	private List<CheckLineInfo> m_CheckLineInfos = new List<CheckLineInfo>();

	public class CheckLineInfo
	{
		public CheckLineComponent checkLine;

		public bool crossed;

		public int index;
	}
}
}
