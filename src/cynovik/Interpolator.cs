/*
 * Animates a value between two endpoints over a duration in milliseconds: OnUpdate advances the
 * elapsed time, and GetValue turns it into a 0..1 fraction, shapes it with Curve and passes it to
 * the subclass's Lerp. SignalFilter instead chases a target that can move on every update.
 */
using System;

namespace cynovik
{
	public enum InterpolationType
	{
		INTERP_Linear,
		INTERP_Smooth,
		INTERP_SmoothIn,
		INTERP_SmoothOut,
		INTERP_SmoothInCubic,
		INTERP_PulseLoop
	}

	// Moves a value from a start to a target over a time, along a curve.
	public abstract class Interpolator<T>
	{
		protected T m_Min;
		protected T m_Max;
		private int m_Time;
		private int m_Duration;
		private InterpolationType m_Type;

		protected Interpolator(T value)
		{
			SetConstantValue(value);
		}

		protected abstract T Lerp(T from, T to, float f);

		public void Reset(T from, T to, int durationMillis, InterpolationType type)
		{
			m_Min = from;
			m_Max = to;
			m_Time = 0;
			m_Duration = durationMillis;
			m_Type = type;
		}

		public void SetTargetValue(T target, int durationMillis, InterpolationType type)
		{
			// Starts from the value shown now, so changing the target mid-animation does not make
			// the value jump.
			Reset(GetValue(), target, durationMillis, type);
		}

		public void SetConstantValue(T value)
		{
			// A zero duration makes GetFraction return 1, so the value is this constant at once.
			Reset(value, value, 0, InterpolationType.INTERP_Linear);
		}

		public void OnUpdate(Timestep timestep)
		{
			m_Time += timestep.GetMilliseconds();
			if (m_Type == InterpolationType.INTERP_PulseLoop && m_Duration > 0)
			{
				// Wraps over a full there-and-back cycle: with a duration of 500, a time of 1200
				// becomes 200.
				m_Time %= 2 * m_Duration;
			}
			else if (m_Time > m_Duration)
			{
				m_Time = m_Duration;
			}
		}

		public T GetValue()
		{
			return Lerp(m_Min, m_Max, GetFraction());
		}

		public T GetTargetValue()
		{
			return m_Max;
		}

		public T GetMin()
		{
			return m_Min;
		}

		public T GetMax()
		{
			return m_Max;
		}

		public InterpolationType GetInterpolationType()
		{
			return m_Type;
		}

		public bool IsFinished()
		{
			return m_Type != InterpolationType.INTERP_PulseLoop && m_Time >= m_Duration;
		}

		private float GetFraction()
		{
			// Zero or negative durations jump straight to the end, which also keeps the division
			// below from dividing by zero.
			if (m_Duration <= 0)
			{
				return 1.0f;
			}
			float t = (float)m_Time / m_Duration;
			if (m_Type == InterpolationType.INTERP_PulseLoop && t > 1.0f)
			{
				// The second half of a pulse cycle mirrors the first: t = 1.4 becomes 0.6.
				t = 2.0f - t;
			}
			return Curve(m_Type, t);
		}

		public static float Curve(InterpolationType type, float t)
		{
			switch (type)
			{
				case InterpolationType.INTERP_Smooth:
				case InterpolationType.INTERP_PulseLoop:
					// Smoothstep, 3t² − 2t³, starts and ends with zero slope; t = 0.25 gives
					// 0.15625.
					return t * t * (3 - 2 * t);
				case InterpolationType.INTERP_SmoothIn:
					return t * t;
				case InterpolationType.INTERP_SmoothOut:
					return 1 - (1 - t) * (1 - t);
				case InterpolationType.INTERP_SmoothInCubic:
					return t * t * t;
			}
			// Linear, and any type not listed above, uses t unchanged.
			return t;
		}
	}

	public class InterpolatorFloat : Interpolator<float>
	{
		public InterpolatorFloat(float value) : base(value) { }

		protected override float Lerp(float from, float to, float f)
		{
			return from + (to - from) * f;
		}
	}

	public class InterpolatorColor : Interpolator<Color>
	{
		public InterpolatorColor(Color value) : base(value) { }

		protected override Color Lerp(Color from, Color to, float f)
		{
			return Color.Interpolate(from, to, f);
		}
	}

	// Smooths a signal: the filtered value follows the target with the given rise time in milliseconds,
	// as a first order low pass (type 0) or as a straight ramp (type 1).
	public class SignalFilter
	{
		private int m_Type;
		private float m_RiseTime;
		private float m_Value;
		private float m_Target;
		private float m_RampStart;
		private float m_RampTime;

		public SignalFilter(int type, float riseTimeMillis, float value)
		{
			m_Type = type;
			m_RiseTime = riseTimeMillis;
			SetSteadyState(value);
		}

		public void SetSteadyState(float value)
		{
			m_Value = value;
			m_Target = value;
			m_RampStart = value;
			m_RampTime = m_RiseTime;
		}

		public void SetTargetValue(float target)
		{
			if (target != m_Target)
			{
				m_RampStart = m_Value;
				// Only a changed target restarts the ramp from the current filtered value;
				// repeating the same target leaves the ramp running.
				m_RampTime = 0;
			}
			m_Target = target;
		}

		public float GetTargetValue()
		{
			return m_Target;
		}

		public float GetFilteredValue()
		{
			return m_Value;
		}

		public void Update(int milliseconds)
		{
			if (m_RiseTime <= 0)
			{
				m_Value = m_Target;
				return;
			}
			if (m_Type == 1)
			{
				// Ramp: with a rise time of 200, going from 0 toward 10, 50 ms moves the value to
				// 10 × 50/200 = 2.5.
				m_RampTime = Math.Min(m_RiseTime, m_RampTime + milliseconds);
				m_Value = m_RampStart + (m_Target - m_RampStart) * (m_RampTime / m_RiseTime);
			}
			else
			{
				// Low pass: each update closes the fraction 1 − e^(−ms/rise) of the remaining gap,
				// about 63% when ms equals the rise time, and never quite reaches the target.
				m_Value += (m_Target - m_Value) * (1.0f - (float)Math.Exp(-milliseconds / m_RiseTime));
			}
		}
	}
}
