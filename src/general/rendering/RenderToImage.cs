using microedition.m3g;

namespace general.rendering
{
	/// <summary>
	/// An offscreen image of the given size (with or without a depth buffer) that a renderer draws into,
	/// used for anti-aliasing by drawing larger than the screen.
	/// </summary>
	public class RenderToImage
	{
		private int m_Width;
		private int m_Height;
		private bool m_Depth;
		private Renderer m_Renderer;

		public RenderToImage(int width, int height, bool depth, Renderer renderer)
		{
			m_Width = width;
			m_Height = height;
			m_Depth = depth;
			m_Renderer = renderer;
		}
	}
}
