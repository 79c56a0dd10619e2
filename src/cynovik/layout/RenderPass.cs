namespace cynovik.layout
{
	// The passes a layout is drawn in: its images first, then its texts.
	public static class RenderPass
	{
		public const int RenderPassColorBuffer = 1;
		public const int IMAGES = 1;
		public const int TEXT = 2;
		public const int EVERYTHING = 0xFF;
	}
}
