using cynovik;

namespace sydaro.lighting
{
    // The ambient light at a point of the track: its colour and how much of the environment tint it takes
    public class AmbientLightingPointInfo
    {
        public AmbientLightingPointInfo(Color colour, float environmentTintWeight)
        {
            m_Colour = colour;
            m_EnvironmentTintWeight = environmentTintWeight;
        }

        /// <summary>
        /// A node gives weight 0 when it opts out of the environment tint and 1 otherwise.
        /// Fractional weights come only from Lerp.
        /// </summary>
        public AmbientLightingPointInfo(AmbientLightingNodeComponent node)
            : this(node.GetColour(), node.GetNoEnvironmentTint() ? 0.0f : 1.0f)
        {
        }

        /// <summary>
        /// The weight is blended linearly alongside the colour. For example, a weight of 0 at
        /// start, 1 at end and t = 0.25 gives 0.25.
        /// </summary>
        public static AmbientLightingPointInfo Lerp(AmbientLightingNodeComponent start, AmbientLightingNodeComponent end, float t)
        {
            AmbientLightingPointInfo from = new AmbientLightingPointInfo(start);
            AmbientLightingPointInfo to = new AmbientLightingPointInfo(end);
            return new AmbientLightingPointInfo(Color.Interpolate(from.m_Colour, to.m_Colour, t),
                                                from.m_EnvironmentTintWeight + (to.m_EnvironmentTintWeight - from.m_EnvironmentTintWeight) * t);
        }

        public Color GetColour()
        {
            return m_Colour;
        }

        public void SetColour(Color colour)
        {
            m_Colour = colour;
        }

        public float GetEnvironmentTintWeight()
        {
            return m_EnvironmentTintWeight;
        }

        public Color ApplyEnvironmentTint(Color environmentTint)
        {
            // Weight 0 modulates by white, leaving the colour unchanged. Weight 1 applies the full
            // tint.
            return Color.Modulate(m_Colour, Color.Interpolate(Color.WHITE, environmentTint, m_EnvironmentTintWeight));
        }

        public string ToDebugString()
        {
            return "RGB " + m_Colour.GetRed() + "," + m_Colour.GetGreen() + "," + m_Colour.GetBlue() + " tint " + m_EnvironmentTintWeight;
        }

        private Color m_Colour;
        private float m_EnvironmentTintWeight;
    }
}
