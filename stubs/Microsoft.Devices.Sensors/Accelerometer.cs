// Stand-in for the phone's Microsoft.Devices.Sensors.Accelerometer: a device lying flat on its back
// (X 0, Y 0, Z -1 g) unless a caller sets a reading with SetReading.
using System;

namespace Microsoft.Devices.Sensors
{
    public class AccelerometerReadingEventArgs : EventArgs
    {
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }

        internal AccelerometerReadingEventArgs(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public class Accelerometer : IDisposable
    {
        static double s_X = 0.0, s_Y = 0.0, s_Z = -1.0;
        static event Action s_Changed;

        public event EventHandler<AccelerometerReadingEventArgs> ReadingChanged;

        public static void SetReading(double x, double y, double z)
        {
            s_X = x;
            s_Y = y;
            s_Z = z;
            if (s_Changed != null)
            {
                s_Changed();
            }
        }

        public void Start()
        {
            s_Changed -= Report;
            s_Changed += Report;
            Report();
        }

        public void Stop()
        {
            s_Changed -= Report;
        }

        public void Dispose()
        {
            Stop();
        }

        void Report()
        {
            EventHandler<AccelerometerReadingEventArgs> handler = ReadingChanged;
            if (handler != null)
            {
                handler(this, new AccelerometerReadingEventArgs(s_X, s_Y, s_Z));
            }
        }
    }
}
