/*
 * Abstract accelerometer contract: callers set orientation, sampling frequency and buffer size,
 * then read samples through a ref array, and the static factory hands off to WP7_Accelerometer.
 */
namespace cynovik
{
	public abstract class IAccelerometer
    {
		public abstract void SetOrientation(Orientation orientation);

		public abstract Orientation GetOrientation();
		
		public abstract void SetFrequency(float samplesPerSecond);

		public abstract float GetFrequency();
		
		public abstract void SetBufferSize(int samples);

		public abstract int GetSamples(int samples, ref AccelerationSample[]buffer);

        public static IAccelerometer GetAccelerometer()
        {
            return WP7_Accelerometer.getAccelerometerWP7();
        }
	}
}
