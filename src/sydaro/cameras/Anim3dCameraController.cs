using Vectormath.Aos;

namespace sydaro.cameras
{
    // A camera that follows the look-from and look-at nodes of an animated cutscene
    public class Anim3dCameraController : CameraController
    {
        /// <summary>
        /// Hides the protected base method to make it public.
        /// </summary>
        public new void SetFov(float fov)
        {
            base.SetFov(fov);
        }

        public void SetTransform(Matrix4 cameraLocalTransform, Matrix4 targetLocalTransform, Matrix4 originTransform)
        {
            // Only the nodes' positions are used. Their rotations are dropped, and up is always
            // world +Y.
            Point3 lookFrom = new Point3((originTransform * cameraLocalTransform).getTranslation());
            Point3 lookAt = new Point3((originTransform * targetLocalTransform).getTranslation());
            SetTransform(Matrix4.lookAt(lookFrom, lookAt, new Vector3(0.0f, 1.0f, 0.0f)));
        }
    }
}
