// Stand-in for the phone's Microsoft.Devices.Sensors.Accelerometer: a device lying flat on its back
// (X 0, Y 0, Z -1 g).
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

    public class Accelerometer
    {
        public event EventHandler<AccelerometerReadingEventArgs> ReadingChanged;

        /// <summary>
        /// Raises one fixed reading, at once inside Start; the phone's sensor keeps raising them.
        /// </summary>
        public void Start()
        {
            EventHandler<AccelerometerReadingEventArgs> handler = ReadingChanged;
            if (handler != null)
            {
                handler(this, new AccelerometerReadingEventArgs(0.0, 0.0, -1.0));
            }
        }
    }
}
