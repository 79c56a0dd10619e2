/*
 * Builds fonts and named font descriptions from a layout data object. Load first creates the fonts
 * listed under "fonts" in order, so their list positions are the indices that descriptions refer
 * to. It then appends one extra fixed font and builds each entry under "fontdescriptions" against
 * those indices. GetFontDescripton looks descriptions up by id.
 */
using System.Collections.Generic;
using cynovik.serialization;
namespace cynovik.layout {
	public class FontLibrary {
		private List<IFont> m_Fonts;
		private Dictionary<string, FontDescription> m_FontDescriptionsById;
		public FontLibrary() {
			m_Fonts = new List<IFont>();
			m_FontDescriptionsById = new Dictionary<string, FontDescription>();
		}
		public void Clear() {
			m_Fonts.Clear();
			m_FontDescriptionsById.Clear();
		}
		public bool Load(Object layoutRoot, string fontFileRoot) {
			Array fonts = layoutRoot.GetArray("fonts");
			for (int x = 0; x < fonts.Size(); ++x) {
				Object font = fonts.GetObject(x);

				float    size      = font.GetFloat("size");
				string   fileName  = font.GetString("fileName");
				string   face      = font.GetString("face");

				IFont result = null;
				// A non-empty file name loads the font from that file; otherwise a platform font
				// is created by face name.
				if (fileName.Length > 0) {
					result = IFont.CreateFontFromStream(fileName, size);
				} else {
					result = IFont.CreatePlatformFont(face, size);
				}
				m_Fonts.Add(result);
			}
			// This font is appended after the listed fonts, so it sits at index fonts.Size(), the
			// last position, which is used below.
			m_Fonts.Add(IFont.CreateFontFromStream("EurostileLTStd-DemiOblique.ttf", 6.0f));

			Array fontDescriptions = layoutRoot.GetArray("fontdescriptions");
			for (int i = 0; i < fontDescriptions.Size(); ++i) {
				Object fontDescription = fontDescriptions.GetObject(i);
				string descriptionId    = fontDescription.GetString("descriptionId");
				uint   color            = (uint)fontDescription.GetInt("argb");
				bool   useDropShadow    = fontDescription.GetInt("useDropShadow") != 0;
				uint   dropShadowColor  = (uint)fontDescription.GetInt("dropShadowColor");
				float  dropShadowOffsetX    = (float)fontDescription.GetInt("dropShadowXOffset");
				float  dropShadowOffsetY    = (float)fontDescription.GetInt("dropShadowYOffset");
				CaseTransform caseTransform = LayoutData.GetInstance().GetCaseTransformFromString(fontDescription.GetString("caseTransform"));
				int fontIndex           = fontDescription.GetInt("fontIndex");
				int fallbackFontIndex   = fontDescription.GetInt("fallbackFontIndex");

				// The fallback is set on the shared font object, so it applies to every
				// description using that font. A negative index means no fallback.
				if (fallbackFontIndex >= 0) {
					m_Fonts[fontIndex].SetFallback(m_Fonts[fallbackFontIndex]);
				}
				// A repeated id replaces the earlier description, and an out-of-range font index
				// makes the list indexer throw.
				m_FontDescriptionsById[descriptionId] = new FontDescription(m_Fonts[fontIndex], new Color(color), caseTransform, useDropShadow, new Color(dropShadowColor), dropShadowOffsetX, dropShadowOffsetY);
				// This id also registers a second description with the same color and shadow
				// settings but using the appended size-6 font.
				if (descriptionId == "FONT_LOCALIZATION_XSMALL_WHITE") {
					m_FontDescriptionsById["FONT_LOCALIZATION_SUPER_SMALL"] = new FontDescription(m_Fonts[m_Fonts.Count - 1], new Color(color), caseTransform, useDropShadow, new Color(dropShadowColor), dropShadowOffsetX, dropShadowOffsetY);
				}
			}
			return false;
		}
		public FontDescription GetFontDescripton(string id) {
			// An unknown id throws KeyNotFoundException.
			return m_FontDescriptionsById[id];
		}
	}
}
