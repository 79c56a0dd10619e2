using microedition.m3g;
using Xunit;

namespace Tests.M3G
{
    public class AnimationTests
    {
        static KeyframeSequence Sequence(int interpolation, int repeat, int duration, int t0, float[] v0, int t1, float[] v1)
        {
            KeyframeSequence sequence = new KeyframeSequence(2, v0.Length, interpolation);
            sequence.SetKeyframe(0, t0, v0);
            sequence.SetKeyframe(1, t1, v1);
            sequence.SetRepeatMode(repeat);
            sequence.SetDuration(duration);
            return sequence;
        }

        static float[] TranslationAt(KeyframeSequence sequence, AnimationController controller, int worldTime)
        {
            Group group = new Group();
            AnimationTrack track = new AnimationTrack(sequence, AnimationTrack.TRANSLATION);
            track.SetController(controller);
            group.AddAnimationTrack(track);
            group.Animate(worldTime);
            float[] xyz = new float[3];
            group.GetTranslation(ref xyz);
            return xyz;
        }

        [Fact]
        public void KeyframesInterpolateAtTheWorldTime()
        {
            // a mesh's colour track: (1,0,0,1) at 0 ms, (0,0,1,0.5) at 1000 ms; at 500 ms (0.5,0,0.5,0.75)
            Mesh mesh = new Mesh();
            AnimationTrack track = new AnimationTrack(Sequence(KeyframeSequence.LINEAR, KeyframeSequence.CONSTANT, 1000,
                0, new float[] { 1f, 0f, 0f, 1f }, 1000, new float[] { 0f, 0f, 1f, 0.5f }), AnimationTrack.COLOR);
            track.SetController(new AnimationController());
            mesh.AddAnimationTrack(track);
            Group root = new Group();
            root.AddChild(mesh);

            root.Animate(500);

            // 0.5 * 255 -> 127, 0.75 * 255 -> 191: ARGB 0xBF7F007F
            Assert.Equal(unchecked((int)0xBF7F007F), mesh.GetColor());
        }

        [Fact]
        public void RepeatModesAndStep()
        {
            float[] from = { 0f, 0f, 0f };
            float[] to = { 10f, 20f, 0f };
            AnimationController controller = new AnimationController();

            KeyframeSequence loop = Sequence(KeyframeSequence.LINEAR, KeyframeSequence.LOOP, 1000, 0, from, 1000, to);
            Assert.Equal(new float[] { 2.5f, 5f, 0f }, TranslationAt(loop, controller, 1250));

            KeyframeSequence constant = Sequence(KeyframeSequence.LINEAR, KeyframeSequence.CONSTANT, 2000, 500, from, 1000, to);
            Assert.Equal(from, TranslationAt(constant, controller, 100));
            Assert.Equal(to, TranslationAt(constant, controller, 1500));

            KeyframeSequence step = Sequence(KeyframeSequence.STEP, KeyframeSequence.CONSTANT, 1000, 0, from, 1000, to);
            Assert.Equal(from, TranslationAt(step, controller, 999));
        }

        [Fact]
        public void ControllerMapsWorldTimeToSequenceTime()
        {
            KeyframeSequence sequence = Sequence(KeyframeSequence.LINEAR, KeyframeSequence.CONSTANT, 1000,
                0, new float[] { 0f, 0f, 0f }, 1000, new float[] { 10f, 0f, 0f });

            // sequence time 0 at world time 1000, twice as fast: world 1125 -> sequence 250
            AnimationController controller = new AnimationController();
            controller.SetPosition(0f, 1000);
            controller.SetSpeed(2f, 1000);
            Assert.Equal(2.5f, TranslationAt(sequence, controller, 1125)[0]);

            // outside its active interval the controller leaves the property alone
            controller.SetActiveInterval(0, 1100);
            Assert.Equal(0f, TranslationAt(sequence, controller, 1125)[0]);
        }

        [Fact]
        public void TracksOnOnePropertyBlendByWeight()
        {
            Group group = new Group();
            float[][] targets = { new float[] { 4f, 0f, 0f }, new float[] { 0f, 8f, 0f } };
            float[] weights = { 0.25f, 0.75f };
            for (int i = 0; i < 2; i++)
            {
                AnimationController controller = new AnimationController();
                controller.SetWeight(weights[i]);
                AnimationTrack track = new AnimationTrack(Sequence(KeyframeSequence.STEP, KeyframeSequence.CONSTANT, 1000,
                    0, targets[i], 1000, targets[i]), AnimationTrack.TRANSLATION);
                track.SetController(controller);
                group.AddAnimationTrack(track);
            }
            group.Animate(0);
            float[] xyz = new float[3];
            group.GetTranslation(ref xyz);
            Assert.Equal(new float[] { 1f, 6f, 0f }, xyz);
        }

        [Fact]
        public void OrientationSlerpsHalfway()
        {
            // identity to 90 degrees about y; halfway is 45 degrees about y
            float s = (float)System.Math.Sqrt(0.5);
            KeyframeSequence sequence = Sequence(KeyframeSequence.SLERP, KeyframeSequence.CONSTANT, 1000,
                0, new float[] { 0f, 0f, 0f, 1f }, 1000, new float[] { 0f, s, 0f, s });
            Group group = new Group();
            AnimationTrack track = new AnimationTrack(sequence, AnimationTrack.ORIENTATION);
            track.SetController(new AnimationController());
            group.AddAnimationTrack(track);

            group.Animate(500);

            float[] angleAxis = new float[4];
            group.GetOrientation(ref angleAxis);
            Assert.Equal(45f, angleAxis[0], 3);
            Assert.Equal(1f, angleAxis[2], 4);
        }
    }
}
