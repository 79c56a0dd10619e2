/*
 * Breaks a string into lines using SLineBreakIterator, trims the trailing spaces and newlines from
 * each line, measures it with the font, and sums the line heights.
 */
using System.Collections.Generic;

namespace cynovik
{
	// A string broken into lines that fit a width, measured with a font.
	public class STextLayout
	{
		public class Line
		{
			public string glyphs;
			public float width;

			public Line(string glyphs_, float width_)
			{
				glyphs = glyphs_;
				width = width_;
			}
		}

		private List<Line> m_Lines = new List<Line>();
		private float m_Height;

		public STextLayout()
		{
		}

		public STextLayout(string s, float width, IFont font)
		{
			Layout(s, width, font);
		}

		public void Layout(string s, float width, IFont font)
		{
			m_Lines.Clear();
			m_Height = 0;
			// Null or empty text leaves no lines and a height of zero.
			if (string.IsNullOrEmpty(s))
			{
				return;
			}

			SLineBreakIterator it = new SLineBreakIterator(s, width, font);
			int begin = 0;
			while (begin < s.Length)
			{
				int end = it.GetI();
				// When the iterator gives no position past begin, the rest of the string becomes
				// one line, so each pass moves begin forward.
				if (end <= begin)
				{
					end = s.Length;
				}
				string line = s.Substring(begin, end - begin).TrimEnd(' ', '\n');
				m_Lines.Add(new Line(line, GetGlyphsWidth(line, font)));
				begin = end;
				if (begin < s.Length)
				{
					it.Next();
				}
			}
			// Three lines with a line height of 20 give 60.
			m_Height = m_Lines.Count * font.GetLineHeight();
		}

		public List<Line> GetLines()
		{
			return m_Lines;
		}

		public float GetHeight()
		{
			return m_Height;
		}

		public static float GetGlyphsWidth(string s, IFont font)
		{
			return font.MeasureStringAdvance(s);
		}
	}
}
