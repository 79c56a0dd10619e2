/*
 * Wraps the platform accelerometer. When a device exists, the constructor sets its sampling
 * frequency and a one-sample buffer, and Update copies the newest sample into the stored
 * acceleration that GetAcceleration returns; with no device the value stays at zero.
 */
using Vectormath.Aos;

namespace cynovik
{
	public class Accelerometer
	{
		public Accelerometer()
		{
			if (IAccelerometer.GetAccelerometer() != null)
			{
				m_Acceleration = new Vector3(0.0f,0.0f,0.0f);

				//setup accelerometer
				if(Platform.GetPlatform().GetDeviceType() == DevicePlatform.iPhoneGen1 || Platform.GetPlatform().GetDeviceType() == DevicePlatform.iPhoneGen13G
					|| Platform.GetPlatform().GetDeviceType() == DevicePlatform.iPodGen1 || Platform.GetPlatform().GetDeviceType() == DevicePlatform.iPodGen2)
				{
					// The four listed older devices sample at 30 per second; every other device
					// samples at 60.
					IAccelerometer.GetAccelerometer().SetFrequency(30.0f);
				}
				else
				{	
					IAccelerometer.GetAccelerometer().SetFrequency(60.0f);
				}

				IAccelerometer.GetAccelerometer().SetBufferSize(1);
			}
			else
			{
				m_Acceleration = new Vector3(0.0f);
			}
		}

		public virtual void Update()
		{
			if (IAccelerometer.GetAccelerometer() != null)
			{
				int nbSamples = IAccelerometer.GetAccelerometer().GetSamples( 1, ref sample);
				// When no sample arrived, the last acceleration read is kept.
				if (nbSamples > 0)
				{
					m_Acceleration = sample[0].acceleration;
				}
			}
		}

		public Vector3 GetAcceleration()
		{
			return m_Acceleration;
		}

		private Vector3 m_Acceleration;
		AccelerationSample[] sample;	
	}
}
