/*
 * Bonnet camera that, on every update, replaces the desired offset with the bonnet offset tweak
 * values before the fixed-position controller places the camera at that offset plus the default
 * offset.
 */
using sydaro.debug;
using sydaro.cameras;
using cynovik;
using Vectormath.Aos;

namespace sydaro.cameras
{
    public class BonnetCameraController : FixedPositionCameraController
    {
        public BonnetCameraController()
        {

        }

        public BonnetCameraController(Vector3 defaultOffset)
        {
            m_DefaultOffset = defaultOffset;
        }

        public override void OnUpdate(Timestep timestep)
        {
            // Apply offset tweaks
            this.m_DesiredOffset.mX = Tweaks.GetCameraBonnetOffsetX();
            this.m_DesiredOffset.mY = Tweaks.GetCameraBonnetOffsetY();
            this.m_DesiredOffset.mZ = Tweaks.GetCameraBonnetOffsetZ();

            base.OnUpdate(timestep);
        }
    }
}
