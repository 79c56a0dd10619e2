using System.Threading;
using cynovik;
using Xunit;

namespace Tests.App
{
    public class TimestepTests
    {
        [Fact]
        public void TimestepAdvancesByTheFramesTime()
        {
            GameTimer timer = new GameTimer();
            Thread.Sleep(40);
            Timestep step = new Timestep(timer.Tick());
            // The lower bound comes from the 40 ms sleep. The upper bound leaves room for a slow
            // machine.
            Assert.InRange(step.GetMilliseconds(), 40, 5000);
            Assert.Equal(step.GetMilliseconds() / 1000f, step.GetSeconds(), 5);
            // GetTimestep gives the value of the last Tick.
            Assert.Equal(step.GetMilliseconds(), timer.GetTimestep());
        }

        [Fact]
        public void TickIsKeptWithinTheMinimumAndMaximumTimestep()
        {
            GameTimer timer = new GameTimer();
            timer.SetMaximumTimestep(10);
            Thread.Sleep(40);
            // About 40 ms have passed, and the maximum cuts that to 10.
            Assert.Equal(10, timer.Tick());
            timer.SetMinimumTimestep(1000);
            // The maximum is lifted so it does not sit below the new minimum of 1000.
            timer.SetMaximumTimestep(int.MaxValue);
            Assert.Equal(1000, timer.Tick());
            // 1000 ms is 1.0 s.
            Assert.Equal(1.0f, timer.GetTimestepSeconds(), 5);
        }
    }
}
