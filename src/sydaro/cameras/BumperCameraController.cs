/*
 * Places the camera at a bumper offset read from tweak values, and leaves the rest of the camera
 * behaviour to the fixed-position controller.
 */
using cynovik;
using sydaro.debug;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.math;
using sydaro.track;
using Vectormath.Aos;
using Matrix4 = Vectormath.Aos.Matrix4;
using general.math;
using sydaro.physics;
using sydaro.car;
using cynovik.componentsold.m3g;
using sydaro.queries;
using sydaro.layers;
using sydaro.traffic;

namespace sydaro.cameras
{
    public class BumperCameraController : FixedPositionCameraController
    {
        public BumperCameraController() { }

        public override void OnUpdate(Timestep timestep)
        {
            // The offset is read again on every update before the base runs, so tweak changes take
            // effect on the next frame.
            m_DesiredOffset.mX = Tweaks.GetCameraBumperOffsetX();
            m_DesiredOffset.mY = Tweaks.GetCameraBumperOffsetY();
            m_DesiredOffset.mZ = Tweaks.GetCameraBumperOffsetZ();

            base.OnUpdate(timestep);
        }
    }
}
