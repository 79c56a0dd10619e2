/*
 * Holds one set of text styling values: font, color, case transform, and drop-shadow enablement,
 * color and offsets. The values are set only through the constructors and read back through
 * getters, with no setters.
 */
namespace cynovik.layout {
	public class FontDescription {
		private IFont m_Font;
		private Color m_Color;
		private CaseTransform m_CaseTransform;
		
		private bool m_UseDropShadow;
		private Color m_DropShadowColor;
		private float m_DropShadowOffsetX;
		private float m_DropShadowOffsetY;
		/// <summary>
		/// Leaves the font null and disables the shadow; both color fields keep their type's
		/// default value.
		/// </summary>
		public FontDescription() {
			m_Font                  = null;
			m_CaseTransform         = CaseTransform.None;
			m_UseDropShadow         = false;
			m_DropShadowOffsetX     = 0.0f;
			m_DropShadowOffsetY     = 0.0f;
		}
		/// <summary>
		/// Stores every value as given, without validation or conversion.
		/// </summary>
		public FontDescription(IFont font, Color color, CaseTransform caseTransform, bool useDropShadow, Color dropShadowColor, float dropShadowOffsetX, float dropShadowOffsetY) {
			m_Font = font;
			m_Color = color;
			m_CaseTransform = caseTransform;
			m_UseDropShadow = useDropShadow;
			m_DropShadowColor = dropShadowColor;
			m_DropShadowOffsetX = dropShadowOffsetX;
			m_DropShadowOffsetY = dropShadowOffsetY;
		}
		public IFont GetFont() {
			return m_Font;
		}
		public Color GetColor() {
			return m_Color;
		}
		public Color GetDropShadowColor() {
			return m_DropShadowColor;
		}
		public bool HasDropShadow() {
			return m_UseDropShadow;
		}
		public float GetDropShadowOffsetX() {
			return m_DropShadowOffsetX;
		}
		public float GetDropShadowOffsetY() {
			return m_DropShadowOffsetY;
		}
		public CaseTransform GetCaseTransform() {
			return m_CaseTransform;
		}
	}
}
