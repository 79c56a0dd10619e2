/*
 * Holds keyframes sorted by time and plays them: OnUpdate advances the time while playing and
 * stops at the last key, and GetValue finds the segment around that time.
 */
using System.Collections.Generic;

namespace cynovik
{
	// A value animated through keyframes: each keyframe is reached at its time along its own curve.
	public class KeyframeTrack
	{
		private struct Key
		{
			public int time;
			public float value;
			public InterpolationType type;
		}

		private List<Key> m_Keys = new List<Key>();
		private float m_InitialValue;
		private int m_Time;
		private bool m_Playing;

		public KeyframeTrack(float initialValue)
		{
			m_InitialValue = initialValue;
		}

		public void AddKeyframe(int timeMillis, float value, InterpolationType type)
		{
			Key key;
			key.time = timeMillis;
			key.value = value;
			key.type = type;
			int i = m_Keys.Count;
			// Walks back past later keys so the list stays sorted; a key with an equal time goes
			// after the existing ones.
			while (i > 0 && m_Keys[i - 1].time > timeMillis)
			{
				i--;
			}
			m_Keys.Insert(i, key);
		}

		public void Play()
		{
			m_Playing = true;
		}

		public void Reset()
		{
			m_Time = 0;
			m_Playing = false;
		}

		public void OnUpdate(Timestep timestep)
		{
			if (m_Playing)
			{
				m_Time += timestep.GetMilliseconds();
				if (m_Time >= GetMaxTime())
				{
					m_Time = (int)GetMaxTime();
				}
			}
		}

		public float GetMaxTime()
		{
			return m_Keys.Count > 0 ? m_Keys[m_Keys.Count - 1].time : 0;
		}

		public bool IsFinished()
		{
			return m_Time >= GetMaxTime();
		}

		public float GetValue()
		{
			if (m_Keys.Count == 0)
			{
				return m_InitialValue;
			}
			// Before the first key, the first key's value holds.
			if (m_Time <= m_Keys[0].time)
			{
				return m_Keys[0].value;
			}
			for (int i = 1; i < m_Keys.Count; i++)
			{
				Key to = m_Keys[i];
				if (m_Time < to.time)
				{
					Key from = m_Keys[i - 1];
					float t = (float)(m_Time - from.time) / (to.time - from.time);
					// The curve stored on the later key shapes the segment: keys 0 → 0 and 100 →
					// 10 with Linear give 2.5 at time 25.
					return from.value + (to.value - from.value) * Interpolator<float>.Curve(to.type, t);
				}
			}
			return m_Keys[m_Keys.Count - 1].value;
		}

		// The same keyframes played backwards from maxTime.
		public KeyframeTrack Reverse(float maxTime)
		{
			KeyframeTrack reversed = new KeyframeTrack(m_InitialValue);
			for (int i = m_Keys.Count - 1; i >= 0; i--)
			{
				// The curve of segment i to i+1 lives on key i+1; when reversed, key i ends that
				// same segment, so it takes the type of key i+1.
				InterpolationType type = i + 1 < m_Keys.Count ? m_Keys[i + 1].type : m_Keys[i].type;
				reversed.AddKeyframe((int)maxTime - m_Keys[i].time, m_Keys[i].value, type);
			}
			return reversed;
		}
	}
}
