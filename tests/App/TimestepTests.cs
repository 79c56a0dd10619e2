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
            Assert.InRange(step.GetMilliseconds(), 40, 5000);
            Assert.Equal(step.GetMilliseconds() / 1000f, step.GetSeconds(), 5);
            Assert.Equal(step.GetMilliseconds(), timer.GetTimestep());
        }

        [Fact]
        public void TickIsKeptWithinTheMinimumAndMaximumTimestep()
        {
            GameTimer timer = new GameTimer();
            timer.SetMaximumTimestep(10);
            Thread.Sleep(40);
            Assert.Equal(10, timer.Tick());
            timer.SetMinimumTimestep(1000);
            timer.SetMaximumTimestep(int.MaxValue);
            Assert.Equal(1000, timer.Tick());
            Assert.Equal(1.0f, timer.GetTimestepSeconds(), 5);
        }

        [Fact]
        public void KeyframeTrackPlaysThroughItsKeyframesByTheTimesteps()
        {
            KeyframeTrack track = new KeyframeTrack(0.0f);
            track.AddKeyframe(0, 0.0f, InterpolationType.INTERP_Linear);
            track.AddKeyframe(100, 1.0f, InterpolationType.INTERP_Linear);
            track.AddKeyframe(200, 0.5f, InterpolationType.INTERP_Linear);

            track.OnUpdate(new Timestep(50));
            Assert.Equal(0.0f, track.GetValue(), 5);    // not playing yet

            track.Play();
            track.OnUpdate(new Timestep(25));
            Assert.Equal(0.25f, track.GetValue(), 5);
            track.OnUpdate(new Timestep(125));
            Assert.Equal(0.75f, track.GetValue(), 5);   // half way from 1 down to 0.5
            Assert.False(track.IsFinished());
            track.OnUpdate(new Timestep(500));
            Assert.True(track.IsFinished());
            Assert.Equal(0.5f, track.GetValue(), 5);
        }

        [Fact]
        public void ReversedTrackPlaysTheKeyframesBackwards()
        {
            KeyframeTrack track = new KeyframeTrack(0.0f);
            track.AddKeyframe(0, 0.0f, InterpolationType.INTERP_Linear);
            track.AddKeyframe(100, 1.0f, InterpolationType.INTERP_Linear);
            KeyframeTrack reversed = track.Reverse(track.GetMaxTime());
            reversed.Play();
            Assert.Equal(1.0f, reversed.GetValue(), 5);
            reversed.OnUpdate(new Timestep(75));
            Assert.Equal(0.25f, reversed.GetValue(), 5);
        }

        [Fact]
        public void InterpolatorMovesAlongItsCurveAndFinishesAtTheTarget()
        {
            InterpolatorFloat value = new InterpolatorFloat(2.0f);
            Assert.True(value.IsFinished());
            value.SetTargetValue(6.0f, 200, InterpolationType.INTERP_Linear);
            value.OnUpdate(new Timestep(50));
            Assert.Equal(3.0f, value.GetValue(), 5);
            Assert.Equal(2.0f, value.GetMin(), 5);
            Assert.Equal(6.0f, value.GetMax(), 5);

            value.Reset(0.0f, 1.0f, 100, InterpolationType.INTERP_SmoothOut);
            value.OnUpdate(new Timestep(50));
            Assert.Equal(0.75f, value.GetValue(), 5);   // 1 - (1 - 0.5)^2
            value.OnUpdate(new Timestep(80));
            Assert.True(value.IsFinished());
            Assert.Equal(1.0f, value.GetValue(), 5);
        }

        [Fact]
        public void PulseLoopGoesBackAndForthAndNeverFinishes()
        {
            InterpolatorColor colour = new InterpolatorColor(Color.BLACK);
            colour.Reset(Color.BLACK, Color.WHITE, 100, InterpolationType.INTERP_PulseLoop);
            colour.OnUpdate(new Timestep(100));
            Assert.Equal(255, colour.GetValue().GetRed());
            colour.OnUpdate(new Timestep(100));
            Assert.Equal(0, colour.GetValue().GetRed());
            Assert.False(colour.IsFinished());
        }
    }
}
