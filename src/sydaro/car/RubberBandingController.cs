/*
 * Turns a signed distance to the player into a speed adjustment and a mood value for AI rubber
 * banding. SetDifficulty blends four MinMaxPair ranges from easy and hard tweak values, and
 * GetSpeedFactor and GetMoodFactor read those ranges. Positive distances use the panic ranges and
 * negative ones use the relax ranges. Small distances on either side fall in a calm region that
 * yields zero. The pairs hold the blended numbers rather than the tweak getters, so SetDifficulty
 * must run again after the tweaks change.
 */
using cynovik;

namespace sydaro.car
{
	public class RubberBandingController
	{
		/// <summary>
		/// A range used in both directions: GetFactor maps a value inside it to 0..1, and GetLerp
		/// maps a 0..1 weight back into it.
		/// </summary>
		public class MinMaxPair
		{
			private float m_MinValue;
			private float m_MaxValue;

			public MinMaxPair()
			{
				m_MinValue = 0.0f;
				m_MaxValue = 1.0f;
			}

			public MinMaxPair(float minValue, float maxValue)
			{
				m_MinValue = minValue;
				m_MaxValue = maxValue;
			}

			/// <summary>
			/// Normalizes and then clamps. With min 10 and max 30, a value of 20 gives 0.5, 5 gives
			/// 0 and 40 gives 1.
			/// </summary>
			public float GetFactor(float value)
			{
				float factor = (value - m_MinValue) / (m_MaxValue - m_MinValue);
				return cynovik.math.math.clamp(factor, 0.0f, 1.0f);
			}

			public float GetLerp(float value)
			{
				return general.math.MathUtilities.Lerp( value, GetMinValue(), GetMaxValue() );
			}

			public void SetValues(float minValue, float maxValue)
			{
				m_MinValue = minValue;
				m_MaxValue = maxValue;
			}

			public float GetMinValue()
			{
				return m_MinValue;
			}

			public float GetMaxValue()
			{
				return m_MaxValue;
			}
		}

		private float m_Difficulty;

		private MinMaxPair m_RelaxSpeedPair;
		private MinMaxPair m_RelaxDistancePair;

		private MinMaxPair m_PanicSpeedPair;
		private MinMaxPair m_PanicDistancePair;

		/// <summary>
		/// All four pairs must exist before SetDifficulty runs, because it only calls SetValues on
		/// them. The default 0..1 ranges are replaced straight away.
		/// </summary>
		public RubberBandingController()
		{
			m_Difficulty = 0.0f;
			m_RelaxSpeedPair = new MinMaxPair();
			m_RelaxDistancePair = new MinMaxPair();
			m_PanicSpeedPair = new MinMaxPair();
			m_PanicDistancePair = new MinMaxPair();

			// This will initialize the values based on the current settings
			SetDifficulty(m_Difficulty);
		}

		/// <summary>
		/// Each bound of each pair is blended separately between its own easy and hard tweak, with
		/// difficulty as the weight.
		/// </summary>
		public void SetDifficulty(float difficulty)
		{
			m_Difficulty = difficulty;

			m_RelaxSpeedPair.SetValues( general.math.MathUtilities.Lerp( difficulty, debug.Tweaks.GetAiRubberBandRelaxSpeedMinEasy(), debug.Tweaks.GetAiRubberBandRelaxSpeedMinHard() ),
									    general.math.MathUtilities.Lerp( difficulty, debug.Tweaks.GetAiRubberBandRelaxSpeedMaxEasy(), debug.Tweaks.GetAiRubberBandRelaxSpeedMaxHard() ) );

			m_RelaxDistancePair.SetValues( general.math.MathUtilities.Lerp( difficulty, debug.Tweaks.GetAiRubberBandRelaxDistMinEasy(), debug.Tweaks.GetAiRubberBandRelaxDistMinHard() ),
										   general.math.MathUtilities.Lerp( difficulty, debug.Tweaks.GetAiRubberBandRelaxDistMaxEasy(), debug.Tweaks.GetAiRubberBandRelaxDistMaxHard() ) );

			m_PanicSpeedPair.SetValues( general.math.MathUtilities.Lerp(difficulty, debug.Tweaks.GetAiRubberBandPanicSpeedMinEasy(), debug.Tweaks.GetAiRubberBandPanicSpeedMinHard()),
										general.math.MathUtilities.Lerp(difficulty, debug.Tweaks.GetAiRubberBandPanicSpeedMaxEasy(), debug.Tweaks.GetAiRubberBandPanicSpeedMaxHard()) );
			m_PanicDistancePair.SetValues( general.math.MathUtilities.Lerp(difficulty, debug.Tweaks.GetAiRubberBandPanicDistMinEasy(), debug.Tweaks.GetAiRubberBandPanicDistMinHard()),
										   general.math.MathUtilities.Lerp(difficulty, debug.Tweaks.GetAiRubberBandPanicDistMaxEasy(), debug.Tweaks.GetAiRubberBandPanicDistMaxHard()) );
		}

		public float GetSpeedFactor(float playerDistance)
		{
			float distance = System.Math.Abs(playerDistance);

			// The sign of playerDistance picks which minimum applies. Zero is tested against both,
			// so it counts as calm if either minimum is above zero.
			bool calmRegion = ( (playerDistance >= 0.0f && distance < m_PanicDistancePair.GetMinValue()) || (playerDistance <= 0.0f && distance < m_RelaxDistancePair.GetMinValue()) );

			float distanceFactor = 0.0f;
			if (calmRegion)
			{
				distanceFactor = 0.0f;
			}
			else if (playerDistance > 0.0f)
			{
				// Beyond the minimum, distance is normalized over the panic range. For example, a
				// panic range of 10..30 and a playerDistance of 20 give 0.5.
				distanceFactor = m_PanicDistancePair.GetFactor(distance);
			}
			else
			{
				distanceFactor = m_RelaxDistancePair.GetFactor(distance);
			}

			float speedFactor = 0.0f;
			if (!calmRegion)
			{
				if (playerDistance > 0.0f)
				{
				    speedFactor = m_PanicSpeedPair.GetLerp(distanceFactor);
				}
				else
				{
				    // Relax speeds are negated, so the result is positive on the panic side and
				    // negative on the relax side.
				    speedFactor = -m_RelaxSpeedPair.GetLerp(distanceFactor);
				}
			}

			return speedFactor;
		}

		/// <summary>
		/// Uses the same region test as GetSpeedFactor but returns the distance factor itself, with
		/// the opposite sign. Positive distances give -1..0 and negative ones give 0..1.
		/// </summary>
		public float GetMoodFactor(float playerDistance)
		{
			float distance =  System.Math.Abs(playerDistance);

			bool calmRegion = ((playerDistance >= 0.0f && distance < m_PanicDistancePair.GetMinValue()) || (playerDistance <= 0.0f && distance < m_RelaxDistancePair.GetMinValue()));
			
			if (calmRegion)
			{
				return 0.0f;
			}
			if ( playerDistance > 0.0f )
			{
				return -m_PanicDistancePair.GetFactor(distance);
			}
			
			return m_RelaxDistancePair.GetFactor(distance);
		}
	}
}
