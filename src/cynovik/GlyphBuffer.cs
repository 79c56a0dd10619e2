/*
 * Caches rendered characters in shared texture pages so that text can be drawn from textures. Each
 * font ID has its own map from character to a record of the page and the Glyph. On a miss,
 * PrepareGlyph measures the character, asks Alloc for space, draws it into the page's graphics
 * context and records the result. Alloc first tries free space in pages of the matching texture
 * format, then clears and reuses unclaimed pages, and only then adds a new page. Looking up or
 * preparing a glyph claims its page through the retain flag, and ReleaseAllGlyphs drops every
 * claim so the next allocation may wipe those pages.
 */
using System;
using System.Collections.Generic;

using microedition.m3g;




using Rectangle = cynovik.layout.Rectangle;
namespace cynovik
{
    /// <summary>
    /// A GlyphBuffer is a collection of GraphicsContexts stored as Texture2D pages.
    /// These are used to prerender and buffer glyphs for fonts.
    /// </summary>
    public class GlyphBuffer
    {
        /// <summary>
        /// Pages are searched in insertion order, so earlier pages fill first; Alloc relies on
        /// AddTexturePage appending each new page at the end.
        /// </summary>
        private List<BufferedGlyphPage> m_GlyphPages = new List<BufferedGlyphPage>();
        /// <summary>
        /// Keyed by font ID, then by character. Entries point at pages in m_GlyphPages and must be
        /// dropped whenever their page is wiped, which ClearBufferedGlyphPage does.
        /// </summary>
        private Dictionary<int, Dictionary<char, BufferedGlyph>> m_FontMap = new Dictionary<int, Dictionary<char, BufferedGlyph>>();
        /// <summary>
        /// Minimum size, in unscaled units, of pages that Alloc adds on demand; 256 by default and
        /// changed by SetDefaultTexturePageSize.
        /// </summary>
        private int m_DefaultPageWidth;
        private int m_DefaultPageHeight;


        public GlyphBuffer()
        {
            m_DefaultPageWidth = 256;
            m_DefaultPageHeight = 256;
        }


        /// <summary>
        /// Allocates an empty texture page (in addition to any existing ones), 
        /// into which glyphs can be prerendered. 
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public void AddTexturePage(int format, int width, int height)
        {
            AddTexturePage(format, width, height, 0);   // 0 means default content scale
        }




        /// <summary>
        /// Pairs a texture with a graphics context that draws into its image and a BoxAllocator
        /// that hands out rectangles in unscaled units; the context is cleared as soon as the page
        /// is built.
        /// </summary>
        private class BufferedGlyphPage
        {
            public int format;
            public Texture2D texture;
            public IGraphicsContext graphicsContext;
            public BoxAllocator allocator;              // a glyphCache page describes where to draw the glyphs in the given texture.
            public bool retain;                         // if a page is retained, it won't be cleared when unclaiming glyphs.


            public BufferedGlyphPage(Texture2D texture_, int format_,
                                     int width_, int height_, int contentScale_)
            {
                format = format_;
                texture = texture_;
                // The context is given the scale, and PrepareGlyph later reads it back to convert
                // allocator boxes into texel rectangles.
                graphicsContext = IGraphicsContext.Create(texture.GetImage(), contentScale_);
                allocator = new BoxAllocator(width_, height_);
                retain = false;                
                graphicsContext.Clear();
            }
        }




        /// <summary>
        /// Allocates an empty texture page (in addition to any existing ones), 
        /// into which glyphs can be prerendered. 
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public void AddTexturePage(int format, int width, int height, int contentScale)
        {
            // Zero stands for the platform's default scale; the shorter overload and the pages
            // Alloc adds both pass zero.
            if (contentScale == 0)
            {
                contentScale = Platform.GetPlatform().GetDefaultContentScale();
            }
            // The image is sized in pixels while the allocator keeps the unscaled size: a 256 x
            // 256 page at scale 2 gets a 512 x 512 image but hands out boxes within 256 x 256.
            Image2D image = new Image2D((format | 32768), width * contentScale, height * contentScale);
            Texture2D texture = new Texture2D(image);

            // Clamped wrapping stops samples at a page edge from wrapping to the opposite side;
            // only the base level is sampled, with linear filtering.
            texture.SetWrapping(Texture2D.WRAP_CLAMP, Texture2D.WRAP_CLAMP);
            texture.SetFiltering(Texture2D.FILTER_BASE_LEVEL, Texture2D.FILTER_LINEAR);

            m_GlyphPages.Add(new BufferedGlyphPage(texture, format, width, height, contentScale));
        }


        /// <summary>
        /// Affects only pages that Alloc adds later; existing pages keep their size.
        /// </summary>
        public void SetDefaultTexturePageSize(int width, int height)
        {
            m_DefaultPageWidth = width;
            m_DefaultPageHeight = height;
        }




        /// <summary>
        /// Links a cached Glyph to the page holding its pixels, so a lookup can claim that page and
        /// clearing the page can find its entries.
        /// </summary>
        private class BufferedGlyph
        {
            public BufferedGlyphPage page;
            public Glyph glyph;


            public BufferedGlyph(BufferedGlyphPage page_, Glyph glyph_)
            {
                page  = page_;
                glyph = glyph_;
            }
        }




        public void PrepareString(IFont font, string s)
        {
            Dictionary<char, BufferedGlyph> glyphMap = GetGlyphMap(font);

            PrepareGlyph(glyphMap, font, s);
        }
		
		
		/// <summary>
		/// Each character is prepared on its own, so a repeated character reuses the first cached
		/// entry and only claims its page again.
		/// </summary>
		public void PrepareCharactersInString(IFont font, string s)
		{
			Dictionary<char, BufferedGlyph> glyphMap = GetGlyphMap(font);
			
			for (int i=0; i<s.Length; i++)
			{
				PrepareGlyph(glyphMap, font, s[i]);
			}
		}


        /// <summary>
        /// Appends to the caller's list rather than replacing it. When the whole-string lookup
        /// finds nothing, each character is fetched or prepared and its Glyph appended in string
        /// order; an empty string then adds nothing.
        /// </summary>
        public void GetGlyphs(IFont font, string s, List<Glyph> glyphs)
        {
            Dictionary<char, BufferedGlyph> glyphMap = GetGlyphMap(font);

            BufferedGlyph glyph = GetGlyph(glyphMap, s);
            if (glyph != null)
            {
                glyphs.Add(glyph.glyph);
            }
            else
            {
                for (int i = 0; i < s.Length; i++)
                {
                    glyph = PrepareGlyph(glyphMap, font, s[i]);
                    glyphs.Add(glyph.glyph);
                }
            }
        }




        /// <summary>
        /// Marks all existing glyphs for clearing in the next submit.
        /// </summary>
        public void ReleaseAllGlyphs()
        {
            // Only flags change here; pixels and map entries stay until Alloc or ClearAllGlyphs
            // wipes a page.
            foreach (BufferedGlyphPage pageIt in m_GlyphPages)
            {
                pageIt.retain = false;
            }
        }


        public void ClearAllGlyphs()
        {
            // Claims are dropped first so that every page is left unclaimed after it is wiped.
            ReleaseAllGlyphs();

            foreach (BufferedGlyphPage pageIt in m_GlyphPages)
            {
                ClearBufferedGlyphPage(pageIt);
            }
        }


        public Texture2D DebugGetBufferedGlyphPageTexture(int page)
        {
            return m_GlyphPages[page].texture;
        }


        public int DebugGetBufferedGlyphPageCount()
        {
            return m_GlyphPages.Count;
        }


        public void DebugRender(SpriteGraphics sg)
        {
        }



        /// <summary>
        /// Returns the page whose allocator placed the box and writes that box into bbox, all in
        /// unscaled units; width and height already include PrepareGlyph's padding row.
        /// </summary>
        private BufferedGlyphPage Alloc(int format, int width, int height, ref Rectangle bbox)
        {
            // Find an existing page with enough space for this glyph
            foreach (BufferedGlyphPage pageIt in m_GlyphPages)
            {
                // Pages of another texture format are skipped even when they have room.
                if (pageIt.format == format && pageIt.allocator.Alloc(width, height, ref bbox))
                {
                    return pageIt;
                }
            }


            // No room in the existing pages; try to find a page that can be cleared and used.
            foreach (BufferedGlyphPage pageIt in m_GlyphPages)
            {
                // A page is wiped only when its format matches and it is unclaimed. If the glyph
                // still does not fit after clearing, the page stays empty and the search moves on.
                if (pageIt.format == format && pageIt.retain == false)
                {
                    ClearBufferedGlyphPage(pageIt);
                    if (pageIt.allocator.Alloc(width, height, ref bbox))
                    {
                        return pageIt;
                    }
                }
            }

            
            // Still no room for this glyph; add some new pages            
            int pageWidth = NextPowerOfTwo.nextPowerOfTwo((uint)Math.Max(m_DefaultPageWidth, width));
            // The new page is at least the default size and at least the glyph's size in each
            // direction, passed through NextPowerOfTwo. For example, with the default 256 and a
            // glyph 300 wide, Max gives 300 for the width.
            int pageHeight = NextPowerOfTwo.nextPowerOfTwo((uint)Math.Max(m_DefaultPageHeight, height));
            AddTexturePage(format, pageWidth, pageHeight);
            // AddTexturePage appends, so the last page in the list is the one just added.
            BufferedGlyphPage page = m_GlyphPages[m_GlyphPages.Count - 1];            
            page.allocator.Alloc(width, height, ref bbox);

            return page;
        }



        /// <summary>
        /// Creates an empty map the first time a font ID is seen; fonts that return the same ID
        /// share one map.
        /// </summary>
        private Dictionary<char, BufferedGlyph> GetGlyphMap(IFont font)
        {
            if (!m_FontMap.ContainsKey(font.GetID()))
            {
                m_FontMap[font.GetID()] = new Dictionary<char, BufferedGlyph>();
            }

            return m_FontMap[font.GetID()];
        }



        /// <summary>
        /// Lookup only. On a hit the glyph's page is claimed; on a miss or a null entry, nothing is
        /// allocated and null is returned.
        /// </summary>
        private BufferedGlyph GetGlyph(Dictionary<char, BufferedGlyph> glyphMap, char s)
        {
            if (glyphMap != null && glyphMap.ContainsKey(s))
            {
                BufferedGlyph found = glyphMap[s];
                if (found != null)
                {
                    found.page.retain = true;   // claim
                    return found;
                }
            }

            return null;
        }


        private BufferedGlyph GetGlyph(Dictionary<char, BufferedGlyph> glyphMap, string s)
        {
            return null;
        }


        /// <summary>
        /// Returns the cached entry, after claiming its page, when one exists. Otherwise it renders
        /// the character into a page and caches the result under that character.
        /// </summary>
        private BufferedGlyph PrepareGlyph(Dictionary<char, BufferedGlyph> glyphMap, IFont font, char s)
        {
            if (glyphMap != null && glyphMap.ContainsKey(s))
            {
                BufferedGlyph found = glyphMap[s];
                if (found != null)
                {
                    found.page.retain = true;   // claim
                    return found;
                }
            }

            // One extra row is requested and then taken off the end of the box, which leaves a
            // spare row after each glyph placed by the allocator.
            int padding = 1;

            Rectangle charRect = font.MeasureCharBoundingBox(s);

            Rectangle bbox = new Rectangle();
            BufferedGlyphPage page = Alloc(font.GetTextureFormat(),
                                                    charRect.Width,
                                                    charRect.Height + padding,
                                                    ref bbox);

            bbox.Height -= padding;


            
            // Without this claim, the next glyph's Alloc could wipe the page this one is drawn
            // into, because the reuse pass clears any matching page whose flag is false.
            page.retain = true;     // claim
            page.graphicsContext.Reset();
            // Subtracting the character's own bounding-box origin lands that origin on the
            // allocated corner: a box at Left 10 for a character whose Left is -2 draws it at x
            // 12.
            font.DrawChar(page.graphicsContext, s, bbox.Left - charRect.Left, bbox.Top - charRect.Top);

            // Account for content scale of backing surface
            int contentScale = page.graphicsContext.GetContentScale();
            // Allocator units become texels here: at scale 2 a box (10, 20, 8, 12) becomes (20,
            // 40, 16, 24), which is what Invalidate and the Glyph receive.
            bbox.Left *= contentScale;
            bbox.Top *= contentScale;
            bbox.Width *= contentScale;
            bbox.Height *= contentScale;


            page.texture.GetImage().Invalidate(ref bbox);


            Glyph g = new Glyph(page.texture, bbox, charRect,
                                font.MeasureCharAdvance(s), font, s);


            BufferedGlyph buffered = new BufferedGlyph(page, g);
            // Also replaces any null entry stored for this character.
            glyphMap[s] = buffered;
            return buffered;
        }


		private BufferedGlyph PrepareGlyph(Dictionary<char, BufferedGlyph> glyphMap, IFont font, string s)
		{
            return null;
		}
		
		
		/// <summary>
		/// Wipes the pixels and frees all boxes, then removes every entry, in any font's map, that
		/// points to this page, so no lookup can return a glyph whose pixels are gone.
		/// </summary>
		private void ClearBufferedGlyphPage(BufferedGlyphPage page)
        {
            page.graphicsContext.Clear();
            page.allocator.Clear();

            Dictionary<int, Dictionary<char, BufferedGlyph>>.ValueCollection fonts = m_FontMap.Values;

            foreach (Dictionary<char, BufferedGlyph> fontIt in fonts)
            {
                bool foundMatching = false;
                // Removing an entry invalidates the dictionary's enumerator. The inner loop
                // therefore stops after each removal and scans that font's map again from the
                // start, until a full pass removes nothing.
                do
                {
                    foundMatching = false;
                    foreach (KeyValuePair<char, BufferedGlyph> pair in fontIt)
                    {
                        BufferedGlyph glyph = pair.Value;
                        if (glyph.page == page)
                        {
                            fontIt.Remove(pair.Key);
                            foundMatching = true;
                            break;
                        }
                    }
                }
                while (foundMatching);
            }
        }
    }
}
