using Vectormath.Aos;

namespace sydaro.cameras
{
    // A camera that stays where its owner puts it
    public class DumbCameraController : CameraController
    {
        /// <summary>
        /// Each setter forwards unchanged to the base, so the camera moves only when its owner
        /// calls these.
        /// </summary>
        public new void SetPosition(Vector3 position)
        {
            base.SetPosition(position);
        }

        public new void SetRotation(Quat rotation)
        {
            base.SetRotation(rotation);
        }

        public new void SetFov(float fov)
        {
            base.SetFov(fov);
        }
    }
}
