/*
 * Shows one end-of-chase banner. The constructor picks the busted or escaped image from the
 * end_screens texture pack. OnDraw draws that image in white at x 0, y 75, while update and event
 * calls are reported as unhandled.
 */
using cynovik;
using cynovik.app;

namespace sydaro.layers
{
	public class InterceptorResultLayer : SpriteGraphicsLayer
	{
		private TextureImage m_Result;
		private bool m_Win;

		public InterceptorResultLayer(bool win, bool cop) {
			m_Result = null;
			m_Win = win;

			TexturePack texturePack = TexturePack.Load("/published/texturepacks_ui/end_screens.m3g", Application.GetApplication().GetM3GCache());

			// COP and WON = BUSTED!
			// COP and LOST = ESCAPED
			// RACER and WON = ESCAPED!
			// RACER and LOST = BUSTED

			bool busted = (cop && win || !cop && !win);
			// busted is true exactly when cop equals win. For example, cop=true with win=true
			// gives busted, and cop=false with win=true gives escaped.
			if (busted) 
			{
				m_Result = texturePack.GetImage("end_screens/ui_banner_busted.tif");
			} 
			else 
			{
				m_Result = texturePack.GetImage("end_screens/ui_banner_escaped.tif");
			}
		}

		public override void OnPrepare(SpriteGraphics sg) {
		}

		public override void OnDraw(SpriteGraphics sg) {
			sg.SetColor(new Color(255, 255, 255, 255));
			if (m_Result != null)
			{
				sg.DrawImage(m_Result, 0, 75);
			}
		}

		public override bool OnUpdate(Timestep timestep) {
			return false;
		}

		public virtual void OnInsert() {}
		public virtual void Reset() {}
		public override bool OnEvent(Event event_) { return false; }
	}
}
