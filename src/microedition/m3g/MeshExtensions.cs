namespace microedition.m3g
{
    // What the game adds to a mesh: a colour that multiplies its appearances' colours.
    public class MeshExtensions
    {
        /// <summary>
        /// Red, green, blue and alpha; all 1.0 so a new mesh leaves its appearances' colours
        /// unchanged.
        /// </summary>
        public float[] m_Colour = new float[] { 1.0f, 1.0f, 1.0f, 1.0f };
    }
}
