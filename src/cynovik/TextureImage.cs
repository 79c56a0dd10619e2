using microedition.m3g;

using Rectangle = cynovik.layout.Rectangle;

namespace cynovik
{
	// An image of a texture pack: a region of a texture, with the part of it that holds pixels.
	public class TextureImage
	{
		private Texture2D m_Texture;
		private float[] m_UVs;
		private int m_Width;
		private int m_Height;
		private Rectangle m_CropBounds;

		// The whole of the texture.
		public TextureImage(Texture2D texture)
		{
			m_Texture = texture;
			m_UVs = new float[] { 0, 0, 1, 1 };
			m_Width = texture.GetImage().GetWidth();
			m_Height = texture.GetImage().GetHeight();
			m_CropBounds = new Rectangle(0, 0, m_Width, m_Height);
		}

		public Texture2D GetTexture()
		{
			return m_Texture;
		}

		public float[] GetUVs()
		{
			return m_UVs;
		}

		public int GetWidth()
		{
			return m_Width;
		}

		public int GetHeight()
		{
			return m_Height;
		}

		public Rectangle GetCropBounds()
		{
			return m_CropBounds;
		}
	}
}
