using System.Collections.Generic;
using cynovik;
using microedition.m3g;
using Xunit;

namespace Tests.App
{
    public class LayerStackTests
    {
        // A layer that notes the pointer events it is offered and takes them or not.
        private class TestLayer : Layer
        {
            private List<string> m_Log;
            private bool m_Takes;
            private bool m_Opaque;

            public TestLayer(string name, List<string> log, bool takes, bool opaque) : base(name)
            {
                m_Log = log;
                m_Takes = takes;
                m_Opaque = opaque;
            }

            public override void OnDraw(Renderer renderer) { }

            public override bool IsOpaque() { return m_Opaque; }

            public override bool OnEvent(Event event_)
            {
                if (event_ is PointerEvent)
                {
                    m_Log.Add(GetDebugName());
                    return m_Takes;
                }
                if (event_ is LayerExposeEvent) m_Log.Add(GetDebugName() + " exposed");
                if (event_ is LayerUnexposeEvent) m_Log.Add(GetDebugName() + " unexposed");
                return false;
            }
        }

        private static LayerStack NewStack()
        {
            LayerStack stack = new LayerStack();
            stack.SetOrientation(new Orientation(480, 320, 0));
            return stack;
        }

        [Fact]
        public void EventsReachTheTopLayerFirstAndStopWhereALayerTakesThem()
        {
            List<string> log = new List<string>();
            LayerStack stack = NewStack();
            stack.Push(new TestLayer("bottom", log, false, false));
            stack.Push(new TestLayer("middle", log, true, false));
            stack.Push(new TestLayer("top", log, false, false));
            // Pushing can send expose events to the layers. The log is cleared so only the pointer
            // event's path is checked.
            log.Clear();

            Assert.True(stack.OnEvent(new PointerPressEvent(10, 20, 0)));
            // Bottom never sees the event because middle takes it, and the stack then reports it
            // as taken.
            Assert.Equal(new[] { "top", "middle" }, log);
        }

        [Fact]
        public void AnOpaqueLayerKeepsEventsFromTheLayersBelowAndHiddenLayersGetNone()
        {
            List<string> log = new List<string>();
            LayerStack stack = NewStack();
            stack.Push(new TestLayer("bottom", log, true, false));
            stack.Push(new TestLayer("screen", log, false, true));
            TestLayer hidden = new TestLayer("hidden", log, true, false);
            stack.Push(hidden);
            // The hidden layer sits on top and would take the event, so an empty result also shows
            // that hidden layers are skipped.
            hidden.SetVisible(false);
            log.Clear();

            Assert.False(stack.OnEvent(new PointerMoveEvent(0, 0, 1)));
            // Screen does not take the event but is opaque, so bottom, which would take it, never
            // sees it, and the stack reports false.
            Assert.Equal(new[] { "screen" }, log);
        }

        [Fact]
        public void TheOverlayStaysOnTopAndTheTopLayerIsExposed()
        {
            List<string> log = new List<string>();
            LayerStack stack = NewStack();
            TestLayer first = new TestLayer("first", log, false, false);
            stack.Push(first);
            // The overlay is pushed before second and still ends above it.
            stack.PushOverlay(new TestLayer("overlay", log, false, false));
            TestLayer second = new TestLayer("second", log, false, false);
            stack.Push(second);
            log.Clear();

            stack.OnEvent(new PointerReleaseEvent(0, 0, 0));
            Assert.Equal(new[] { "overlay", "second", "first" }, log);

            log.Clear();
            stack.Remove(second);
            // The removed layer is unexposed first, then the layer now on top is exposed.
            Assert.Equal(new[] { "second unexposed", "overlay exposed" }, log);
            Assert.False(stack.Contains(second));
        }
    }
}
