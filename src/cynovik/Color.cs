/*
 * Holds a colour as four bytes and converts it between packed integer layouts, blends two colours
 * by linear interpolation, and modulates them channel by channel; InterpolatorColor animates it
 * through Interpolate.
 */
namespace cynovik
{
	// A 32 bit colour with alpha, red, green and blue channels.
	public struct Color
	{
		private byte m_A;
		private byte m_R;
		private byte m_G;
		private byte m_B;

		/// <summary>
		/// The arguments run alpha, red, green, blue, so every constant here is fully opaque.
		/// </summary>
		public static readonly Color WHITE = new Color(255, 255, 255, 255);
		public static readonly Color BLACK = new Color(255, 0, 0, 0);
		public static readonly Color RED = new Color(255, 255, 0, 0);
		public static readonly Color GREEN = new Color(255, 0, 255, 0);
		public static readonly Color BLUE = new Color(255, 0, 0, 255);
		public static readonly Color YELLOW = new Color(255, 255, 255, 0);
		public static readonly Color MAGENTA = new Color(255, 255, 0, 255);
		public static readonly Color CYAN = new Color(255, 0, 255, 255);
		public static readonly Color GRAY = new Color(255, 128, 128, 128);
		public static readonly Color LIGHT_GRAY = new Color(255, 192, 192, 192);
		public static readonly Color DARK_GRAY = new Color(255, 64, 64, 64);
		public static readonly Color DARK_RED = new Color(255, 128, 0, 0);
		public static readonly Color DARK_GREEN = new Color(255, 0, 128, 0);

		public Color(int a, int r, int g, int b)
		{
			// The cast keeps only the low 8 bits, so 300 becomes 44 and -1 becomes 255.
			m_A = (byte)a;
			m_R = (byte)r;
			m_G = (byte)g;
			m_B = (byte)b;
		}

		/// <summary>
		/// Unpacks 0xAARRGGBB: 0x80FF4000 gives alpha 128, red 255, green 64 and blue 0.
		/// </summary>
		public Color(uint argb)
			: this((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb)
		{
		}

		public Color(Color other)
			: this(other.m_A, other.m_R, other.m_G, other.m_B)
		{
		}

		public void assign(Color other)
		{
			this = other;
		}

		public byte GetAlpha() { return m_A; }
		public byte GetRed() { return m_R; }
		public byte GetGreen() { return m_G; }
		public byte GetBlue() { return m_B; }

		public void SetAlpha(byte a) { m_A = a; }
		public void SetRed(byte r) { m_R = r; }
		public void SetGreen(byte g) { m_G = g; }
		public void SetBlue(byte b) { m_B = b; }

		public int GetARGB()
		{
			// Alpha sits in the top byte, so any alpha of 128 or more makes the result negative.
			return (m_A << 24) | (m_R << 16) | (m_G << 8) | m_B;
		}

		public void GetARGB(ref byte a, ref byte r, ref byte g, ref byte b)
		{
			a = m_A;
			r = m_R;
			g = m_G;
			b = m_B;
		}

		public uint GetABGR()
		{
			// Red and blue trade places compared with GetARGB, so red ends up in the lowest byte.
			return ((uint)m_A << 24) | ((uint)m_B << 16) | ((uint)m_G << 8) | m_R;
		}

		public uint GetPremultipliedABGR()
		{
			// Each colour channel is scaled by alpha/255 in integer arithmetic, rounding down:
			// blue 200 with alpha 128 gives 25600/255 = 100.
			return ((uint)m_A << 24) | ((uint)(m_B * m_A / 255) << 16) | ((uint)(m_G * m_A / 255) << 8) | (uint)(m_R * m_A / 255);
		}

		public static Color Interpolate(Color from, Color to, float f)
		{
			return new Color(
				Lerp(from.m_A, to.m_A, f),
				Lerp(from.m_R, to.m_R, f),
				Lerp(from.m_G, to.m_G, f),
				Lerp(from.m_B, to.m_B, f));
		}

		public static Color Modulate(Color a, Color b)
		{
			return a * b;
		}

		public static Color operator *(Color a, Color b)
		{
			// Multiplies channels as fractions of 255 with integer division: 128 times 128 gives
			// 16384/255 = 64, and 255 leaves the other channel unchanged.
			return new Color(
				(byte)(a.m_A * b.m_A / 255),
				(byte)(a.m_R * b.m_R / 255),
				(byte)(a.m_G * b.m_G / 255),
				(byte)(a.m_B * b.m_B / 255));
		}

		public static bool operator ==(Color a, Color b)
		{
			return a.m_A == b.m_A && a.m_R == b.m_R && a.m_G == b.m_G && a.m_B == b.m_B;
		}

		public static bool operator !=(Color a, Color b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is Color && this == (Color)obj;
		}

		public override int GetHashCode()
		{
			// Uses the packed value, so colours that are equal under == share a hash.
			return GetARGB();
		}

		private static byte Lerp(byte a, byte b, float f)
		{
			// Adding 0.5 before the cast rounds to the nearest value: 0 to 255 at f = 0.5 gives
			// 127.5 + 0.5 = 128.
			return (byte)(a + (b - a) * f + 0.5f);
		}
	}
}
