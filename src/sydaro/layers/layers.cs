/*
 * Follows a health component frame by frame to drive the damage flash of a health bar. Update
 * samples the health and compares it with the previous sample. A drop starts the flash, recording
 * the health before the damage, or keeps a running flash alive. A rise stops the flash, and
 * unchanged health ages it until it ends one second after the last drop. While flashing, the flash
 * value switches between 1 and 0 every 0.1 s, counted from when the damage began.
 */
using cynovik;

namespace sydaro {
namespace layers {
/* HealthBarState */
public class HealthBarState
{
	public HealthBarState(sydaro.car.HealthComponent healthComponent)
	{
		m_HealthComponent = healthComponent;
		
		m_CurrentHealth = 0;
		m_CurrentHealthFraction = 0.0f;
		m_BeforeDamageHealth = 0;
		m_BeforeDamageHealthFraction = 0.0f;
		m_TimeSinceDamageStarted = 0.0f;
		m_TimeSinceLastDamage = 0.0f;
		
		m_IsFlashing = false;
		m_DamageFlashValue = 0.0f;
		m_IsFirstUpdate = true;
	}
	
	public sydaro.car.HealthComponent GetHealthComponent() { return m_HealthComponent; }
	
	public float GetCurrentHealthFraction() { return m_CurrentHealthFraction; }
	
	public float GetBeforeDamageHealthFraction() { return m_BeforeDamageHealthFraction; }
	
	public bool IsFlashing() { return m_IsFlashing; }
	
	public float GetDamageFlashValue() { return m_DamageFlashValue; }
	
	public void Update(Timestep timestep)
	{
		float previousHealth = m_CurrentHealth;
		// The fraction is health over maximum health; for example, 75 of 100 gives 0.75.
		m_CurrentHealth = m_HealthComponent.GetHealth();
		
		/// The fraction should be relative to the maximum health
		m_CurrentHealthFraction = m_CurrentHealth / m_HealthComponent.GetMaxHealth();
		
		// The first call only records a baseline. Skipping the comparison keeps the constructor's
		// zero from reading as a health rise.
		if ( ! m_IsFirstUpdate)
		{
			if (m_CurrentHealth < previousHealth)
			{
				if ( ! m_IsFlashing)
				{
					// The health before the hit is kept so the bar can show the lost part, between
					// the before-damage fraction and the current fraction.
					StartFlashing(previousHealth);
				}
				else
				{
					// Further hits reset only the time since the last damage. The time since the
					// damage started keeps running, so the blink phase carries on.
					ContinueFlashing(true, timestep);
				}
			}
			else if (m_CurrentHealth > previousHealth)
			{
				StopFlashing();
			}
			else /// m_CurrentHealth == previousHealth
			{
				/// If not taking any damge
				if (m_IsFlashing)
				{
					ContinueFlashing(false, timestep);
				}
			}
		}
		float flashDuration = 1.0f;
		// The one-second timeout is counted from the last frame that took damage. On the frame the
		// flash starts, that time is zero.
		if (m_IsFlashing && m_TimeSinceLastDamage > flashDuration)
		{
			StopFlashing();
		}
		
		/// Update the visual aspect of the bar now state for the frame is finished
		if (m_IsFlashing)
		{
			UpdateDamageFlashValue();
		}

		m_IsFirstUpdate = false;
	}
	
	
	private void StartFlashing(float previousHealth)
	{
		m_BeforeDamageHealth = previousHealth;
		m_BeforeDamageHealthFraction = m_BeforeDamageHealth / m_HealthComponent.GetMaxHealth();
		m_TimeSinceDamageStarted = 0.0f;
		m_TimeSinceLastDamage = 0.0f;
		m_IsFlashing = true;
	}
	
	/// <summary>
	/// Time since the start grows on every continuing frame. StartFlashing resets it to 0 and adds
	/// nothing on its own frame.
	/// </summary>
	private void ContinueFlashing(bool tookDamage, Timestep timestep)
	{
		/// Add on the time since the start of the damage
		m_TimeSinceDamageStarted += timestep.GetSeconds();
		
		if (tookDamage)
		{
			m_TimeSinceLastDamage = 0.0f;
		}
		else
		{
			m_TimeSinceLastDamage += timestep.GetSeconds();
		}
	}
	
	private void StopFlashing()
	{
		m_BeforeDamageHealth = 0.0f;
		m_BeforeDamageHealthFraction = 0.0f;
		m_TimeSinceDamageStarted = 0.0f;
		m_TimeSinceLastDamage = 0.0f;
		m_IsFlashing = false;
		m_DamageFlashValue = 0.0f;
	}
	
	private void UpdateDamageFlashValue()
	{
		float flashPeriodSeconds = 0.1f;
		if (m_IsFlashing)
		{
			// For example, 0.25 s / 0.1 = 2.5, which truncates to 2 (even), so the value is 1. At
			// 0.35 s it truncates to 3 (odd), so the value is 0. The bar is lit during the first
			// 0.1 s.
			float iterations = m_TimeSinceDamageStarted / flashPeriodSeconds;
			if ((int)iterations % 2 == 0)
			{
				m_DamageFlashValue = 1.0f;
			}
			else
			{
				m_DamageFlashValue = 0.0f;
			}
		}
	}
	
	private sydaro.car.HealthComponent m_HealthComponent;
	private float m_CurrentHealth;
	private float m_CurrentHealthFraction;
	private float m_BeforeDamageHealth;
	private float m_BeforeDamageHealthFraction;
	private float m_TimeSinceDamageStarted;
	private float m_TimeSinceLastDamage;
	private bool m_IsFlashing;
	private float m_DamageFlashValue;
	private bool m_IsFirstUpdate;
}
}
}
