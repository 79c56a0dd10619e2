namespace cynovik
{
	// A view that plays a video file full screen. No video player runs here: the view reports the video
	// loaded at once, and finished as soon as it plays (stand-in for the phone's media player).
	public class IViewVideo : IView
	{
		private string m_URL;
		private bool m_Playing;
		private bool m_Finished;
		private bool m_ControlsEnabled;
		private Orientation m_Orientation;

		public static IViewVideo CreateViewVideo()
		{
			return new IViewVideo();
		}

		public void InitURL(string url)
		{
			m_URL = url;
			m_Finished = false;
		}

		public bool IsPreloaded()
		{
			return m_URL != null;
		}

		public void Play()
		{
			m_Playing = false;
			m_Finished = true;
		}

		public void Pause()
		{
			m_Playing = false;
		}

		public bool IsPlaying()
		{
			return m_Playing;
		}

		public bool IsFinished()
		{
			return m_Finished;
		}

		public bool IsSkipped()
		{
			return false;
		}

		public void EnableControls()
		{
			m_ControlsEnabled = true;
		}

		public bool ControlsEnabled()
		{
			return m_ControlsEnabled;
		}

		public override int GetUntransformedWidth()
		{
			return GetOrientation().GetUntransformedWidth();
		}

		public override int GetUntransformedHeight()
		{
			return GetOrientation().GetUntransformedHeight();
		}

		public override void ClearInput()
		{
		}

		public override Orientation GetOrientation()
		{
			return m_Orientation != null ? m_Orientation : Platform.GetPlatform().GetOrientation();
		}

		public override bool SetOrientation(Orientation orientation)
		{
			m_Orientation = orientation;
			return true;
		}

		public override IEventListener GetListener()
		{
			return null;
		}
	}

	// A view that shows a web page.
	public abstract class IViewWebView : IView
	{
		public abstract bool DidFailToLoad();
	}
}
