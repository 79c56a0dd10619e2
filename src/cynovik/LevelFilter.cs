/*
 * Moves a value toward a target at a capped rate and reports arrival. Speed is kept internally as
 * units per millisecond (default 1); the per-second and ms-per-unit setters convert into it.
 * SetValue changes only the current value, SetTargetValue only the goal, and SetSteadyValue both.
 * Callers advance the value with Update.
 */
using Microsoft.Xna.Framework;

namespace cynovik
{
public class LevelFilter {
	public LevelFilter() {
		m_Value = 0.0f;
		m_TargetValue = 0.0f;
		m_UnitsPerMS = 1;
	}
	
	public void SetValue(float value) {
		m_Value = value;
	}
	
	public float GetValue() {
		return m_Value;
	}
	
	public void SetSteadyValue(float value) {
		m_Value = value;
		m_TargetValue = value;
	}
	
	public void SetTargetValue(float value) {
		m_TargetValue = value;
	}
	
	public float GetTargetValue() {
		return m_TargetValue;
	}
	
	public void SetSpeedMSPerUnit(float msPerUnit) {
		m_UnitsPerMS = 1.0f / msPerUnit;
	}
	
	public float GetSpeedMSPerUnit() {
		return 1.0f / m_UnitsPerMS;
	}

	public void SetSpeedUnitsPerMS(float unitsPerMS) {
		m_UnitsPerMS = unitsPerMS;
	}
	
	public float GetSpeedUnitsPerMS() {
		return m_UnitsPerMS;
	}
	
	public void SetSpeedUnitsPerSec(float unitsPerSec) {
		// 500 units per second is stored as 0.5 units per millisecond.
		m_UnitsPerMS = unitsPerSec * 0.001f;
	}
	
	public float GetSpeedUnitsPerSec() {
		return m_UnitsPerMS * 1000.0f;
	}
	
	public bool AtTarget() {
		return (m_Value == m_TargetValue);
	}
	
	public void SnapToTarget() {
		m_Value = m_TargetValue;
	}
	
	/// <summary>
	/// Moves at most timeStep × speed toward the target and returns true once there. Example: value
	/// 0, target 10, speed 2/ms: Update(3) gives 6 and false, the next Update(3) snaps to 10 and
	/// returns true.
	/// </summary>
	public bool Update(int timeStep) {
		float distance = m_TargetValue - m_Value;
		if (distance > 0.0f) {
			float maxDistance = timeStep * m_UnitsPerMS;
			if (distance > maxDistance) {
				m_Value += maxDistance;
				return false;
			} else {
				m_Value = m_TargetValue;
				return true;
			}
		} else if (distance < 0.0f) {
			// maxDistance is negative here, so distance < maxDistance means the target is farther
			// than one step away.
			float maxDistance = timeStep * -m_UnitsPerMS;
			if (distance < maxDistance) {
				m_Value += maxDistance;
				return false;
			} else {
				m_Value = m_TargetValue;
				return true;
			}
		} else {
			// Already on target
			return true;
		}
	}

	private float m_Value;
	private float m_TargetValue;
	private float m_UnitsPerMS;
}

}
