namespace cynovik
{
	public interface IApplication
	{
		IPlatformDelegate GetPlatformDelegate();
	}

	// What the platform tells the application. The ThreadUnsafe calls come straight from the platform's
	// thread; the others run on the application's run loop.
	public interface IPlatformDelegate
	{
		void OnCreate();
		void OnDestroy();
		void OnDestroyThreadUnsafe();
		void OnActivate();
		void OnActivateThreadUnsafe();
		void OnDeactivate();
		void OnDeactivateThreadUnsafe();
		void OnSuspend();
		void OnSuspendThreadUnsafe();
		void OnResume();
		void OnResumeThreadUnsafe();
		void OnMemoryWarning();
		void OnOrientationChange();
		void OnMusicPlayerStateChange();
	}

	public interface IRunLoopDelegate
	{
		void OnRunLoopTick();
		void OnDrawLoopTick();
	}

	public enum DevicePlatform
	{
		Simulator,
		iPhoneSimulator,
		iPhone4Simulator,
		iPadSimulator,
		iPhoneGen1,
		iPhoneGen13G,
		iPhone3GS,
		iPhone4,
		iPhoneUnknown,
		iPodGen1,
		iPodGen2,
		iPodGen3,
		iPodGen4,
		iPodUnknown,
		iPad,
		iPadUnknown,
		WP7
	}

	public enum MusicPlayerState
	{
		MusicPlayerStateStopped,
		MusicPlayerStatePlaying
	}
}
