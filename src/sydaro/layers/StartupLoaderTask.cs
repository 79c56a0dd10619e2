using cynovik;
using cynovik.app;

namespace sydaro.layers
{
	class StartupLoaderTask : cynovik.Task
	{
		/// <summary>
		/// This corresponds to the progress when
		/// the loading-screen has been layouted.
		/// </summary>
		public const float ProgressLoadingLayout = 0.1f;

		/// <summary>
		/// This corresponds to the progress when
		/// all loading is complete.
		/// </summary>
		public const float ProgressComplete = 1.0f;

        public StartupLoaderTask()
			: base(0.05f)
		{
		}

		public override void Run()
		{
			// Make sure the gui-layer has had a change to render at least one frame.
            IThread.Sleep(0.2f);
			IThread.SetName("sydaro::layers::StartupLoadertask");

			// Make sure the loading layout has been rendered.
			Application.GetApplication().GetM3GCache().SetTask(this);
			Application.GetApplication().PreInit();
			Application.GetApplication().InitLoadingLayout();
			// Each progress value is set only after the step it names has finished.
			SetProgress(ProgressLoadingLayout);
			// Load startup content.
			Application.GetApplication().Init();
			// The cache holds this task from before PreInit until Init returns, and it is cleared
			// before ProgressComplete is reported.
			Application.GetApplication().GetM3GCache().SetTask(null);
			SetProgress(ProgressComplete);

			// The base Run starts only after completion is reported.
			base.Run();
		}
	}
}
