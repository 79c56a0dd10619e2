/*
 * Drives an upsell flow across two screens. Screen 60 plays a trailer video through a small
 * VideoState machine over a black fill, and screen 61 shows a localized background with a buy
 * button that opens the marketplace and a back button to screen 16. UpdateCurrentScreen moves the
 * screen state from IN to READY, runs the pending transition on OUT, and on screen 60 steps the
 * video from loading to playing to ended before switching to 61. OnEvent pauses or resumes the
 * video when the app is deactivated or resumed. The buy button built in
 * InitializeInputCallbacksOnLayouts is later used by OnLayoutEvent and OnTransitionIn.
 */
using sydaro;
using cynovik;
using cynovik.layout;
using sydaro.sound;
using Microsoft.Xna.Framework.GamerServices;
using cynovik.ipsp; 


namespace sydaro.ui
{
	public class UpsellLayoutLayer : LayoutLayer
	{
		private IViewVideo m_VideoView;
		private bool m_AdViewPushedOnStack;
		private VideoState m_VideoState;
		private Button m_BuyGameButton;
		/// <summary>
		/// Seconds of playback counted in UpdateCurrentScreen and reset when playback starts;
		/// VideoEnded compares it to a 40-second duration.
		/// </summary>
		private float m_VideoTimer;

		public UpsellLayoutLayer(int initialScreen) : base(initialScreen)
    {
      m_VideoState = VideoState.VideoStateShowAd;
      
			m_BuyGameButton = null;
			m_VideoTimer = 0;
			m_AdViewPushedOnStack = false;
			
			// The view exists from construction, but no URL is set until LoadVideo runs.
			m_VideoView = IViewVideo.CreateViewVideo();
		}

		/// <summary>
		/// Releases the locale-specific upsell texture pack. The path is built from the same locale
		/// code that OnTransitionIn uses for the background image, so both refer to the same
		/// locale.
		/// </summary>
		public void Dispose()
		{
            string texturePackPath = "/published/texturepacks_ui/upsell_";
            texturePackPath += GetCurrentLocaleCode();
            texturePackPath += ".m3g"; 
            LayoutLayerFactory.GetInstance().ClearTexturePack(texturePackPath);
		}
		
		public override bool OnLayoutEvent(Event event_)
		{
			base.OnLayoutEvent(event_);
			
			// The buy button receives layout events only once screen 61 is READY, so it cannot be
			// pressed during the slide-in. The field is assigned only in
			// InitializeInputCallbacksOnLayouts when the BUY_NOW sublayout exists.
			if((GetCurrentScreen() == 61) && (GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_READY))
			{
				m_BuyGameButton.OnEvent(event_);
			}
			
			return false;
		}
		
		public override bool OnEvent(Event event_)
		{
      var deactivateEvent = event_ as AppDeactivateEvent;

      // On deactivation the video is paused only while it is actually playing; in the other states
      // there is nothing to pause.
      if (deactivateEvent != null)
			{
				if(m_VideoState == VideoState.VideoStateVideo)
				{
					m_VideoView.Pause();
				}
			}
      else
      {
        var resumedEvent = event_ as cynovik.app.ResumedGameEvent;

        if (resumedEvent != null)
        {
            // A resume during loading restarts LoadVideo, which sets the URL again; a resume
            // during playback continues the paused video.
            if (m_VideoState == VideoState.VideoStateLoadVideo)
            {
                LoadVideo();
            }
            else if (m_VideoState == VideoState.VideoStateVideo)
            {
                m_VideoView.Play();
            }
        }
      }

      // While the video screen is current, base handling is skipped, so sub layers receive no
      // events. The return is false whichever branch ran.
      if (GetCurrentScreen() != 60)
      {
        // Handle sub layer events.
        base.OnEvent(event_);
      }
			
			return false;
		}
		
		public override void OnDraw(SpriteGraphics sg)
		{
			base.OnDraw(sg);

      // Drawn after the base layer, so the black fill covers the whole layer behind the pushed
      // video view.
      if (GetCurrentScreen() == 60)
      {
          sg.SetColor(Color.BLACK);
          sg.FillRect(0, 0, GetWidth(), GetHeight());
      }
		}
		
		protected override void OnTransitionIn()
		{
			base.OnTransitionIn();

			if (GetCurrentScreen() != 60)
			{
				// Arriving at 61 from any screen except 16 stops video sound and user music and
				// re-enables the buy button fill; arriving from 16 only logs event 30008.
				if ((GetCurrentScreen() == 61) && LayoutLayerFactory.GetInstance().GetPreviousScreen() != 16)
				{
					SoundManager.GetSoundManager().KillOrResumeMusicIfUserMusic();
					
					SoundManager.GetSoundManager().StopVideo();
					
					m_BuyGameButton.SetFillVisibleOnUp(true);
				}
				else if ((GetCurrentScreen() == 61) && LayoutLayerFactory.GetInstance().GetPreviousScreen() == 16)
				{
					IPSP.GetIPSP().LogEAServer(30008);
				}
			}



      // The background texture name is built from the current locale code, so each language shows
      // its own image on both upsell screens.
      if (GetCurrentScreen() == 61 || GetCurrentScreen() == 60)
            {
              var upsellBG = GetCurrentLayout().GetEntity("UPSELL_BG") as AbstractImageEntity;
                
                if(upsellBG != null)
                {
                    string textureName = "upsell/upsell_";
                    textureName += GetCurrentLocaleCode();
                    textureName += ".png";
                    
                    upsellBG.SetTextureImageName(textureName);
                }
            }
		}
		
    protected override void OnTransitionOut()
		{
			base.OnTransitionOut();
		}
		
		protected override void CreateAnimations()
		{
			base.CreateAnimations();
			
			float screenWidth = cynovik.app.Application.GetApplication().GetM3GView().GetWidth();
			float screenHeight = cynovik.app.Application.GetApplication().GetM3GView().GetHeight();

			// Full-screen rectangle passed to CreateAnimatedEntity for both screen-61 entities.
			var screenRect = new FloatRectangle(0, 0, (float)screenWidth, (float)screenHeight);
			
			var upsellLayout = GetLayout(61);

			var animateBuyBackdropMenu = upsellLayout.GetEntity("BUY_NOW");
			
			CreateAnimatedEntity(animateBuyBackdropMenu, screenRect, 61);
			
			var backDrop = upsellLayout.GetEntity("UPSELL_BG");

			CreateAnimatedEntity(backDrop, screenRect, 61);
		}
			
	  protected override void InitializeAnimations()
		{
			base.InitializeAnimations();
			
			var layout = GetCurrentLayout();
				
			// The default is a slide in from the right with a fade in; the OUT state reverses it
			// to a slide to the right with a fade out.
			var transitionType = TransitionType.FROM_RIGHT;
			var transitionFlags = TransitionFlags.ALPHA_FADEIN;
				
			// If we're going to the back menu, animate it off the screen
      if (GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_OUT)
      {
          transitionType = TransitionType.TO_RIGHT;
          transitionFlags = TransitionFlags.ALPHA_FADEOUT;
      }


            // Coming in from the video screen, BUY_NOW gets no slide or fade, and false is passed
            // to InitializeCommonAnimations, so 61 appears straight after the trailer.
            if (LayoutLayerFactory.GetInstance().GetPreviousScreen() == 60 && GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_IN)
            {
                transitionType = TransitionType.TRANSITIONTYPE_NONE;
                transitionFlags = TransitionFlags.TRANSITIONFLAG_NONE;
                InitializeCommonAnimations(false, (ScreenState)GetCurrentScreenState());
            }
            else
            {
                InitializeCommonAnimations(true, (ScreenState)GetCurrentScreenState());
            }
			
			AnimateEntity(layout.GetEntity("BUY_NOW"), transitionType, transitionFlags, 0);
            // The background never slides; it only uses the fade flags chosen above.
            AnimateEntity(layout.GetEntity("UPSELL_BG"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, 0);
		}
			
		protected override void InitializeInputCallbacksOnLayouts()
		{
			var upsellLayout = GetLayout(61);

			var uiBtnBack = upsellLayout.GetSubLayout("UI_BUTTON_BACK");

			if (uiBtnBack != null)
			{
				// The referenced back-button layout is cloned before its button is looked up and
				// wrapped in a LayoutButton.
				uiBtnBack.CloneReferencedLayout();
				
				var btnBack = uiBtnBack.GetLayout();
				
				if (btnBack != null)
				{
					if (upsellLayout != null)
					{
						AddButton(new LayoutButton(btnBack, "BTN_BACK", OnBackPressed, SoundLoader.GetUISoundBack()));
					}
				}
			}

			if (GetLayout(61).GetSubLayout("BUY_NOW") != null)
			{
				m_BuyGameButton = Button.Create(GetLayout(61).GetSubLayout("BUY_NOW"), "BTN_TEXT", OnBuyPressed, SoundLoader.GetUISoundSelect());
		
				GetLayout(61).GetSubLayout("BUY_NOW").GetLayout().SetMutableText("BTN_TEXT", TextManager.GetInstance().GetString("UI_BUY_NOW"));

				AbstractText textEntity = GetLayout(61).GetSubLayout("BUY_NOW").GetLayout().GetTextEntity("BTN_TEXT");

				if (textEntity != null)
				{
					string fontDescriptionId = "FONT_MEDIUM_ITALIC_WHITE";

					// Locale value 1 keeps the medium italic font; any other locale switches the
					// buy text to the small italic font.
					if (cynovik.app.Application.GetApplication().GetOptions().locale.GetValue() != 1)
                    {    
						fontDescriptionId = "FONT_SMALL_ITALIC_WHITE";
                    }

					textEntity.SetFontDescriptionId(fontDescriptionId);
				}
		
				GetLayout(61).SetEntityVisible("BUY_NOW", true);
				
				m_BuyGameButton.SetFillVisibleOnUp(true);
			}
		}

		protected override void UpdateCurrentScreen(Timestep timestep)
		{
			int currentState = GetCurrentScreenState();
			
      switch (currentState)
      {
        case (int)(ScreenState.SCREENSTATE_IN):
          // IN becomes READY only after the entry transition has finished.
          if (!IsTransitioning())
          {
            TransitionToScreenState((int)ScreenState.SCREENSTATE_READY);

          }
          break;
        case (int)(ScreenState.SCREENSTATE_READY):
          {
          }
          break;
        case (int)(ScreenState.SCREENSTATE_OUT):
            {
                // restored is always true, so the OUT branch waits only for the UI camera and the
                // transition to be idle before calling ScreenTransition.
                bool restored = true;

            int currentScreen = GetCurrentScreen();
	
                
		    if (!LayoutLayerFactory.GetInstance().IsUICameraAnimating() && !IsTransitioning())
            {
              if (restored)
              {
                if (m_AdViewPushedOnStack)
                {
                  m_AdViewPushedOnStack = false;
                  
                }

                ScreenTransition();
                
              }
			}
            }
          break;
      }

      switch(GetCurrentScreen())
      {
        case 60:
          switch (m_VideoState)
          {
            case VideoState.VideoStateShowAd:
              // In ShowAd, only trial mode moves on: it marks the video Ended and goes straight to
              // 61 without loading the trailer.
              if(tallavo.SYDARO.TrialMode)
              {
                  m_VideoState = VideoState.VideoStateEnded;
                  
                  TransitionToScreen(61);
                  ScreenTransition();
              }
              break;
              
            case VideoState.VideoStateInit:
              
              LoadVideo();
              break;
              
            case VideoState.VideoStateLoadVideo:
              
              // Playback starts once the view reports it preloaded. The view is oriented to match
              // the M3G view and pushed onto the platform view stack, and the timer is reset to
              // zero.
              if(m_VideoView != null && m_VideoView.IsPreloaded())
              {
                m_VideoView.Play();
                m_VideoView.SetOrientation(cynovik.app.Application.GetApplication().GetM3GView().GetOrientation());
                Platform.GetPlatform().PushView(m_VideoView);
                m_VideoState = VideoState.VideoStateVideo;
                m_VideoTimer = 0;
              }
              break;
              
            case VideoState.VideoStateVideo:
              if(m_VideoView != null && !m_VideoView.ControlsEnabled())
              {
                m_VideoView.EnableControls();
              }
              
              // The timer advances every frame in this state, including frames after IsFinished
              // first reports true, until VideoEnded runs.
              m_VideoTimer += timestep.GetSeconds();
              
              if(m_VideoView != null && m_VideoView.IsFinished())
              {
                VideoEnded();
              }
              break;
              
            case VideoState.VideoStateEnded:
              
              // The state is set to None before the transition so this case runs only once.
              m_VideoState = VideoState.VideoStateNone;
              TransitionToScreen(61);
              ScreenTransition();
              break;
              
            case VideoState.VideoStateNone:
              break;
              
            default:
              break;
          }
          break;
      }
	}
	
	protected override void OnPointerPress(PointerPressEvent e)
	{
		
	}

	protected override void OnPointerMove(PointerMoveEvent e)
	{
    }

  protected override void OnPointerRelease(PointerReleaseEvent e)
  {	
	}
	
    /// <summary>
    /// Video flow on screen 60: Init or a resume leads to LoadVideo, which is polled until
    /// preloaded; Video then plays until finished, and Ended or VideoEnded ends in None with a
    /// switch to 61.
    /// </summary>
    private enum VideoState
    {
        VideoStateShowAd,
        VideoStateInit,
        VideoStateLoadVideo,
        VideoStateVideo,
        VideoStateEnded,
        VideoStateNone
    
    }

    /// <summary>
    /// The state is set before the URL so a resume during loading re-enters here. The listed older
    /// iPhone and iPod models and the Simulator get the iphone trailer; every other device type,
    /// WP7 included, falls through to the iphone4 trailer.
    /// </summary>
    private void LoadVideo()
    {
        m_VideoState = VideoState.VideoStateLoadVideo;

        switch (Platform.GetPlatform().GetDeviceType())
        {
            // Older devices and the simulator
            case DevicePlatform.iPhoneGen1:
            case DevicePlatform.iPodGen1:
            case DevicePlatform.iPhoneGen13G:
            case DevicePlatform.iPodGen2:
            case DevicePlatform.iPhone3GS:
            case DevicePlatform.iPodGen3:
            case DevicePlatform.Simulator:
                m_VideoView.InitURL(Platform.GetPlatform().GetResourcePath() + "/published/video/trailer_iphone.mp4");
                break;

            case DevicePlatform.iPad:

            case DevicePlatform.iPodGen4:
            // The unknown and the simulators
            case DevicePlatform.iPhoneUnknown:
            case DevicePlatform.iPodUnknown:
            case DevicePlatform.iPadUnknown:
            case DevicePlatform.iPhoneSimulator:
            case DevicePlatform.iPhone4Simulator:
            case DevicePlatform.iPadSimulator:
            case DevicePlatform.WP7:
            default:
                m_VideoView.InitURL(Platform.GetPlatform().GetResourcePath() + "/published/video/trailer_iphone4.mp4");
                break;
        }
    }
    

    private void VideoEnded()
    {
      // The state becomes None before the view is dropped, so OnEvent never calls Pause or Play on
      // the null view.
      Platform.GetPlatform().SetScreenDimEnabled(false);  
      m_VideoState = VideoState.VideoStateNone;
        
        if(m_VideoView != null)
        {
            if(m_VideoView.IsSkipped())
            {
				IPSP.GetIPSP().LogEAServer(30023);
            }
            else if (Platform.GetPlatform().CompareDeviceVersion("3.2") == -1)
            {
	            float durationS = 40;
	            // On devices whose version compares below 3.2, a trailer that stopped more than 2
	            // seconds short counts as skipped: a timer of 37.5 leaves 2.5 and is logged, while
	            // 39 leaves 1 and is not.
	            if ((durationS - m_VideoTimer) > 2)
	            {
		            IPSP.GetIPSP().LogEAServer(30023);
	            }
            }
        }
        
        // UpdateCurrentScreen checks for null before every use of the view after this point.
        m_VideoView = null;
        
        TransitionToScreen(61);
        ScreenTransition();
    }
	
	private bool OnBackPressed()
	{
		// Returns true after requesting the move to screen 16.
		TransitionToScreen(16);

		return true;
	}

	private void OnBuyPressed()
	{
		// Opens the marketplace page through the XNA Guide for player one.
		Guide.ShowMarketplace(Microsoft.Xna.Framework.PlayerIndex.One);
	}

	private void OnWifi3gConnectionNotFound()
	{
	}

  }	
}
