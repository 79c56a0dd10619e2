namespace microedition.m3g
{
    // Lighting material of an appearance; the game draws unlit, so it only identifies the material.
    public class Material : Object3D
    {
        public new const int M3G_UNIQUE_CLASS_ID = 13;

        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }
    }
}
