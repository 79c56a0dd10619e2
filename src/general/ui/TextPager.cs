using System;
using System.Collections.Generic;
using System.Text;
using cynovik;
using cynovik.layout;

namespace general.ui
{
    // Breaks a text into the pages that fit a text entity of a layout, and shows one page in it.
    public class TextPager
    {
        private Layout m_Layout;
        private string m_EntityId;
        private float m_PageWidth;
        private float m_PageHeight;
        private List<string> m_Pages = new List<string>();
        private int m_CurrentPageIndex;
        private float m_Remainder;
        private float m_FinalPageWhiteSpace;

        /// <summary>
        /// Call this before SetText: the page width and height come from the entity's rectangle in
        /// the layout.
        /// </summary>
        public void SetTextEntity(Layout layout, string entityId, float x, float y, float width, float height)
        {
            m_Layout = layout;
            m_EntityId = entityId;

            FloatRectangle rect = layout.GetEntityRect(entityId, x, y, width, height);
            m_PageWidth = rect.Width;
            m_PageHeight = rect.Height;
        }

        public void SetText(string text)
        {
            m_Pages.Clear();
            m_CurrentPageIndex = 0;
            m_Remainder = 0;
            m_FinalPageWhiteSpace = 0;

            // Without a font the text cannot be measured, so all of it becomes one page and both
            // heights stay 0.
            IFont font = m_Layout.GetTextEntity(m_EntityId).GetFont();
            if (font == null)
            {
                m_Pages.Add(text);
            }
            else
            {
                float lineHeight = font.GetLineHeight();
                // A page always holds at least one line, even when it is shorter than a line. For
                // example, height 100 and line height 18 give 5 lines.
                int linesPerPage = Math.Max(1, (int)(m_PageHeight / lineHeight));

                StringBuilder page = new StringBuilder();
                int linesOnPage = 0;
                foreach (STextLayout.Line line in new STextLayout(text, m_PageWidth, font).GetLines())
                {
                    // Lines on a page are joined with '\n', with no newline after the last one.
                    if (linesOnPage > 0)
                    {
                        page.Append('\n');
                    }
                    page.Append(line.glyphs);

                    if (++linesOnPage == linesPerPage)
                    {
                        m_Pages.Add(page.ToString());
                        page.Clear();
                        linesOnPage = 0;
                    }
                }
                // This keeps the partly filled last page. An empty text still gives one empty
                // page, so page 0 always exists. When the lines fill whole pages exactly, the
                // final-page white space stays 0.
                if (linesOnPage > 0 || m_Pages.Count == 0)
                {
                    m_Pages.Add(page.ToString());
                    m_FinalPageWhiteSpace = (linesPerPage - linesOnPage) * lineHeight;
                }

                // For example, 100 - 5 * 18 = 10. This is negative when a single line is taller
                // than the page.
                m_Remainder = m_PageHeight - linesPerPage * lineHeight;
            }

            // The first page is shown at once.
            m_Layout.SetMutableText(m_EntityId, GetPage(m_CurrentPageIndex));
        }

        public string GetPage(int index)
        {
            // An index out of range gives an empty page instead of throwing.
            if (index < 0 || index >= m_Pages.Count)
            {
                return "";
            }
            return m_Pages[index];
        }

        public int GetPageCount()
        {
            return m_Pages.Count;
        }

        public int GetCurrentPageIndex()
        {
            return m_CurrentPageIndex;
        }

        public void NextPage()
        {
            // This stops at the last page, and the entity's text is not rewritten when nothing
            // moves.
            if (m_CurrentPageIndex < m_Pages.Count - 1)
            {
                m_CurrentPageIndex++;
                m_Layout.SetMutableText(m_EntityId, GetPage(m_CurrentPageIndex));
            }
        }

        public void PreviousPage()
        {
            if (m_CurrentPageIndex > 0)
            {
                m_CurrentPageIndex--;
                m_Layout.SetMutableText(m_EntityId, GetPage(m_CurrentPageIndex));
            }
        }

        // The height left under the lines of a full page.
        public float GetRemainder()
        {
            return m_Remainder;
        }

        // The height left under the lines of the last page.
        public float GetFinalPageWhiteSpace()
        {
            return m_FinalPageWhiteSpace;
        }
    }
}
