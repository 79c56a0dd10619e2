/*
 * Holds one advert for the store: its image, the width and height the caller gives for it, and the
 * link that goes with it, all fixed when the object is built.
 */
using microedition.m3g;

namespace cynovik.ipsp
{
	// An advert image that the store server sends.
	public class Banner
	{
		private Image2D m_Image;
		private int m_ImageWidth;
		private int m_ImageHeight;
		private string m_URL;

		public Banner(Image2D image, int imageWidth, int imageHeight, string url)
		{
			m_Image = image;
			m_ImageWidth = imageWidth;
			m_ImageHeight = imageHeight;
			m_URL = url;
		}

		public Image2D GetImage()
		{
			return m_Image;
		}

		public int GetImageWidth()
		{
			return m_ImageWidth;
		}

		public int GetImageHeight()
		{
			return m_ImageHeight;
		}

		public string GetURL()
		{
			return m_URL;
		}
	}
}
