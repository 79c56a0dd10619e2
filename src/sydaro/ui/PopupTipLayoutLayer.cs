using cynovik;
using cynovik.layout;
using sydaro.debug;
using sydaro.tips;

namespace sydaro.ui
{
	/// <summary>
	/// Shows queued popup tips one after another over a dimmed screen, then removes itself when the
	/// queue is empty.
	/// </summary>
	public class PopupTipLayoutLayer : LayoutLayer
	{
		TapToContinue m_TapToContinue;
		float m_DisplayTime;

		public PopupTipLayoutLayer(int initialScreen)
			: base(initialScreen)
		{
		}

		public override void OnConstruction()
		{
			m_TapToContinue=new TapToContinue(GetLayout(GetCurrentScreen()).GetColoredEntity("TAP_TO_CONTINUE"),false);
			ShowCurrentTip();

			base.OnConstruction();
		}

		public override void OnDraw(SpriteGraphics sg)
		{
			// A black fill with the tweakable alpha dims everything drawn beneath the tip.
			sg.SetColor(new Color((byte)Tweaks.GetPopupTipScreenDimAlpha(),(byte)0,(byte)0,(byte)0));
			sg.FillRect(0,0,GetWidth(),GetHeight());

			base.OnDraw(sg);
		}

		public override bool OnLayoutEvent(Event event_)
		{
			base.OnLayoutEvent(event_);

			// Taps are ignored until the tip's display time runs out. Each dismissal advances the
			// queue.
			if(GetCurrentScreenState()==(int)ScreenState.SCREENSTATE_DISPLAY&&m_DisplayTime<=0.0f&&m_TapToContinue.OnEvent(event_))
			{
				PopUpTipManager.GetInstance().OnCurrentTipDismissed();

				if(PopUpTipManager.GetInstance().GetCurrentTip()!=null)
				{
					ShowCurrentTip();
				}
				else
				{
					TransitionAndRemove();
				}
			}

			return true;
		}

		public override bool OnLayoutUpdate(Timestep timestep)
		{
			base.OnLayoutUpdate(timestep);

			// This keeps counting below zero; only the sign matters.
			m_DisplayTime-=timestep.GetSeconds();
			m_TapToContinue.SetVisible(m_DisplayTime<=0.0f);
			m_TapToContinue.Update(timestep);

			return true;
		}

		protected override void UpdateCheckUnlocks()
		{
		}

		private void ShowCurrentTip()
		{
			PopUpTip tip=PopUpTipManager.GetInstance().GetCurrentTip();
			if(tip!=null)
			{
				GetCurrentLayout().SetMutableText("NOTIFICATION",TextManager.GetInstance().GetString(tip.GetTextID()));
				// A non-positive per-tip time falls back to the global default.
				m_DisplayTime=tip.GetDisplayTipTime()>0.0f?tip.GetDisplayTipTime():Tweaks.GetPopupTipDisplayTime();
			}
		}
	}
}
