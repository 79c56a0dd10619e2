/*
 * Keeps a ring of the newest accelerometer readings for the game to poll. The sensor raises
 * readings; OnReadingChanged turns each one into the view's axes by the current orientation,
 * stamps it with the platform clock and writes it into the ring under a lock on this object.
 * GetSamples copies readings out newest first, and SetBufferSize swaps in a new ring that keeps
 * only the newest reading. One instance is created on first request and shared after that.
 */
using Microsoft.Devices.Sensors;
using Vectormath.Aos;

namespace cynovik
{
	// One reading of the accelerometer, in g, in the axes of the view's orientation.
	public struct AccelerationSample
	{
		public Vector3 acceleration;
		public long timestamp;
	}

	// The phone's accelerometer: keeps the latest readings, turned into the axes of the view's orientation.
	public class WP7_Accelerometer : IAccelerometer
	{
		private static WP7_Accelerometer s_Accelerometer;

		private Microsoft.Devices.Sensors.Accelerometer m_Sensor;
		private Orientation m_Orientation;
		private float m_Frequency = 30.0f;
		/// <summary>
		/// Ring of readings: m_Next is the slot the next reading goes to, and m_Count is how many
		/// slots hold readings, never more than the length.
		/// </summary>
		private AccelerationSample[] m_Buffer = new AccelerationSample[1];
		private int m_Count;
		private int m_Next;

		public static IAccelerometer getAccelerometerWP7()
		{
			if (s_Accelerometer == null)
			{
				s_Accelerometer = new WP7_Accelerometer();
			}
			return s_Accelerometer;
		}

		private WP7_Accelerometer()
		{
			m_Sensor = new Microsoft.Devices.Sensors.Accelerometer();
			// The handler is attached before Start so that the first reading is not missed.
			m_Sensor.ReadingChanged += OnReadingChanged;
			m_Sensor.Start();
		}

		private void OnReadingChanged(object sender, AccelerometerReadingEventArgs e)
		{
			float x = (float)e.X;
			float y = (float)e.Y;
			// Rotates x and y by the view's turn, with no orientation counted as 0: at 90, a
			// reading (x 1, y 0) becomes (0, 1); other angles leave the axes as read.
			switch (m_Orientation != null ? m_Orientation.GetDegreesCCW() : 0)
			{
				case 90: { float t = x; x = -y; y = t; } break;
				case -90: { float t = x; x = y; y = -t; } break;
				case 180: x = -x; y = -y; break;
			}
			lock (this)
			{
				AccelerationSample sample;
				sample.acceleration = new Vector3(x, y, (float)e.Z);
				sample.timestamp = Platform.GetPlatform().GetTime();
				m_Buffer[m_Next] = sample;
				// With a ring of 3, after writes to slots 0, 1 and 2, m_Next wraps to 0 and the
				// oldest reading is overwritten next.
				m_Next = (m_Next + 1) % m_Buffer.Length;
				if (m_Count < m_Buffer.Length)
				{
					m_Count++;
				}
			}
		}

		public override void SetOrientation(Orientation orientation)
		{
			m_Orientation = orientation;
		}

		public override Orientation GetOrientation()
		{
			return m_Orientation;
		}

		public override void SetFrequency(float samplesPerSecond)
		{
			m_Frequency = samplesPerSecond;
		}

		public override float GetFrequency()
		{
			return m_Frequency;
		}

		public override void SetBufferSize(int samples)
		{
			lock (this)
			{
				AccelerationSample[] latest = null;
				// Reads the newest reading before the swap; GetSamples takes the same lock again,
				// which C# allows on the same thread.
				int n = GetSamples(1, ref latest);
				m_Buffer = new AccelerationSample[System.Math.Max(1, samples)];
				m_Count = n;
				// The kept reading sits in slot 0, so the next one goes to slot 1, or back to 0
				// when the new size is 1; with no reading, n is 0 and the ring starts empty.
				m_Next = n % m_Buffer.Length;
				if (n > 0)
				{
					m_Buffer[0] = latest[0];
				}
			}
		}

		// Copies up to 'samples' of the latest readings, newest first, and returns how many.
		public override int GetSamples(int samples, ref AccelerationSample[] buffer)
		{
			lock (this)
			{
				int n = System.Math.Min(samples, m_Count);
				// A caller may pass its own array to reuse; a null or shorter one is replaced, so
				// callers must use the returned count, not the array's length.
				if (buffer == null || buffer.Length < n)
				{
					buffer = new AccelerationSample[n];
				}
				for (int i = 0; i < n; i++)
				{
					// Walks back from the slot before m_Next; adding the length keeps the index
					// from going negative: with length 3 and m_Next 0, i 0 gives slot 2.
					buffer[i] = m_Buffer[(m_Next - 1 - i + m_Buffer.Length) % m_Buffer.Length];
				}
				return n;
			}
		}
	}
}
