/*
 * Holds one glyph's texture, bounding box, advance, character and owning font, and at construction
 * turns its pixel rectangle in the texture into normalized texture coordinates.
 */
using System;
using microedition.m3g;

using Rectangle = cynovik.layout.Rectangle;
namespace cynovik
{
    /// <summary>
    /// Represents information about a glyph in a font texture set.
    /// </summary>
    public class Glyph
    {
        public const Char STRING_CHARACTER = '\x0001';

        IFont m_Font;
        Texture2D m_Texture;
        Rectangle m_GlyphBoundingBox;
        float m_Advance;
        Char m_Character;
        /// <summary>
        /// Stored as left u, top v, right u and bottom v, each divided by the texture image's size.
        /// </summary>
        float[] m_UVS = new float[4];

        public Glyph(Texture2D texture, Rectangle uvBounds, Rectangle glyphBoundingBox, float advance, IFont font, Char character)
        {
            m_Font = font;
            m_Texture = texture;
            m_GlyphBoundingBox = glyphBoundingBox;
            m_Advance = advance;
            m_Character = character;
            float w = texture.GetImage().GetWidth();
            float h = texture.GetImage().GetHeight();
            // For example, a 256-pixel-wide image with Left 64 and Width 32 gives u running from
            // 0.25 to 0.375.
            m_UVS[0] = uvBounds.Left / w;
            m_UVS[1] = uvBounds.Top / h;
            m_UVS[2] = m_UVS[0] + (uvBounds.Width / w);
            m_UVS[3] = m_UVS[1] + (uvBounds.Height / h);
        }

        public Texture2D GetTexture()
        {
            return m_Texture;
        }

        public Rectangle GetBoundingBox()
        {
            return m_GlyphBoundingBox;
        }

        /// <summary>
        /// Returns the glyph's own array, so writes by a caller change this glyph's coordinates.
        /// </summary>
        public float[] GetUVs()
        {
            return m_UVS;
        }

        public float GetAdvance()
        {
            return m_Advance;
        }

        public Char GetCharacter()
        {
            return m_Character;
        }

        public IFont GetFont()
        {
            return m_Font;
        }
    }
}
