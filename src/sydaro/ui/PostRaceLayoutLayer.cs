using cynovik;
using sydaro.layers;

namespace sydaro.ui
{
	/// <summary>
	/// Waits for a single tap and then reports finished through IsFinished, which the owner polls.
	/// </summary>
	public class PostRaceLayoutLayer : LayoutLayer
	{
		TapToContinue m_TapToContinue;
		bool m_Finished;

		public PostRaceLayoutLayer(int initialScreen)
			: base(initialScreen)
		{
			m_Finished=false;
		}

		public override void OnConstruction()
		{
			m_TapToContinue=new TapToContinue(GetLayout(GetCurrentScreen()).GetColoredEntity("TAP_TO_CONTINUE"));

			base.OnConstruction();
		}

		public override bool OnLayoutEvent(Event event_)
		{
			base.OnLayoutEvent(event_);

			// m_Finished ensures the tap sound plays only once.
			if(!m_Finished&&GetCurrentScreenState()==(int)ScreenState.SCREENSTATE_DISPLAY&&m_TapToContinue.OnEvent(event_))
			{
				LoadingScreenLayer.PlayTapToContinueSound();
				m_Finished=true;
			}

			return false;
		}

		public override bool OnLayoutUpdate(Timestep timestep)
		{
			base.OnLayoutUpdate(timestep);

			m_TapToContinue.Update(timestep);

			return false;
		}

		protected override void UpdateCheckUnlocks()
		{
		}

		public bool IsFinished()
		{
			return m_Finished;
		}
	}
}
