using System.Collections.Generic;
using cynovik;
using microedition.m3g;
using Xunit;

namespace Tests.App
{
    public class RunLoopTests
    {
        // The application without a window: it notes what the platform and the run loop call.
        private class TestApplication : M3GApplication
        {
            public List<string> log = new List<string>();

            public override void OnCreate() { log.Add("create"); GetLayerStack().SetOrientation(new Orientation(480, 320, 0)); }
            public override void OnActivate() { log.Add("activate"); base.OnActivate(); }
            public override void OnDeactivate() { log.Add("deactivate"); }
        }

        private class UpdateLayer : Layer
        {
            /// <summary>
            /// Starts at -1, so any value of 0 or more shows that OnUpdate ran.
            /// </summary>
            public int milliseconds = -1;

            public override void OnDraw(Renderer renderer) { }

            public override bool OnUpdate(Timestep timestep)
            {
                milliseconds = timestep.GetMilliseconds();
                return false;
            }
        }

        [Fact]
        public void TheRunLoopCreatesAndActivatesTheApplicationOnceAndUpdatesItsLayers()
        {
            TestApplication app = new TestApplication();
            UpdateLayer layer = new UpdateLayer();
            XnaRunLoop runLoop = (XnaRunLoop)app.GetRunLoop();
            // The run loop is not threaded, so each Tick runs on the test's thread and its effects
            // can be checked straight after it.
            Assert.False(runLoop.IsThreaded());

            runLoop.Tick();
            // The layer is pushed after the first Tick, so only the second Tick can update it.
            app.GetLayerStack().Push(layer);
            runLoop.Tick();
            // Two ticks still give one create and one activate.
            Assert.Equal(new[] { "create", "activate" }, app.log);
            Assert.True(layer.milliseconds >= 0);

            // Platform calls come straight through when the run loop shares the platform's thread.
            app.GetPlatformDelegate().OnDeactivate();
            Assert.Equal("deactivate", app.log[app.log.Count - 1]);
        }
    }
}
