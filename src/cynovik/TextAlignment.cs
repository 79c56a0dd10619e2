namespace cynovik
{
	// Where a string is placed against its anchor point or its bounds.
	public struct TextAlignment
	{
		public enum HorizontalAlignment
		{
			LEFT,
			HCENTER,
			RIGHT
		}

		public enum VerticalAlignment
		{
			TOP,
			VCENTER,
			BOTTOM,
			BASELINE
		}

		public HorizontalAlignment horizontal;
		public VerticalAlignment vertical;

		public TextAlignment(HorizontalAlignment horizontal_, VerticalAlignment vertical_)
		{
			horizontal = horizontal_;
			vertical = vertical_;
		}

		// The left edge of a line of the given width anchored at x.
		public float GetX(float width, float x)
		{
			switch (horizontal)
			{
				case HorizontalAlignment.HCENTER: return x - width / 2;
				case HorizontalAlignment.RIGHT: return x - width;
			}
			return x;
		}

		public float GetX(float width, cynovik.layout.Rectangle bounds)
		{
			switch (horizontal)
			{
				case HorizontalAlignment.HCENTER: return bounds.Left + (bounds.Width - width) / 2;
				case HorizontalAlignment.RIGHT: return bounds.Right() - width;
			}
			return bounds.Left;
		}

		// The top of a line of the font anchored at y.
		public float GetY(IFont font, float y)
		{
			switch (vertical)
			{
				case VerticalAlignment.VCENTER: return y - font.GetLineHeight() / 2;
				case VerticalAlignment.BOTTOM: return y - font.GetLineHeight();
				case VerticalAlignment.BASELINE: return y - font.GetAscent();
			}
			return y;
		}

		// The top of the first of the given number of lines inside the bounds.
		public float GetY(IFont font, int lineCount, cynovik.layout.Rectangle bounds)
		{
			float height = lineCount * font.GetLineHeight();
			switch (vertical)
			{
				case VerticalAlignment.VCENTER: return bounds.Top + (bounds.Height - height) / 2;
				case VerticalAlignment.BOTTOM: return bounds.Bottom() - height;
			}
			return bounds.Top;
		}
	}
}
