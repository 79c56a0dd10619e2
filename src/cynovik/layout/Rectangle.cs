/*
 * An integer rectangle given by its top-left corner and its size, with helpers for edges, centre
 * and hit tests.
 */
namespace cynovik.layout
{
	public struct Rectangle
	{
		public int Left, Top, Width, Height;

		public Rectangle(int Left_, int Top_, int Width_, int Height_)
		{
			Left = Left_;
			Top = Top_;
			Width = Width_;
			Height = Height_;
		}

		public Rectangle(Rectangle other)
			: this(other.Left, other.Top, other.Width, other.Height)
		{
		}

		/// <summary>
		/// The casts truncate toward zero: Left 2.7 gives 2 and Left -2.7 gives -2, so edges are
		/// not rounded.
		/// </summary>
		public Rectangle(FloatRectangle other)
			: this((int)other.Left, (int)other.Top, (int)other.Width, (int)other.Height)
		{
		}

		public void assign(Rectangle other)
		{
			this = other;
		}

		public void assign(int Left_, int Top_, int Width_, int Height_)
		{
			Left = Left_;
			Top = Top_;
			Width = Width_;
			Height = Height_;
		}

		public int Right()
		{
			return Left + Width;
		}

		public int Bottom()
		{
			return Top + Height;
		}

		public int MinX()
		{
			return Left;
		}

		public int MinY()
		{
			return Top;
		}

		public int MaxX()
		{
			return Left + Width;
		}

		public int MaxY()
		{
			return Top + Height;
		}

		public int CenterX()
		{
			// Integer division rounds toward zero: Left 0 with Width 5 gives 2.
			return Left + Width / 2;
		}

		public int CenterY()
		{
			return Top + Height / 2;
		}

		public bool Contains(int x, int y)
		{
			// Left and top edges are inside, right and bottom edges outside: with Left 0 and Width
			// 10, x 10 is outside.
			return x >= Left && x < Left + Width && y >= Top && y < Top + Height;
		}
	}
}
