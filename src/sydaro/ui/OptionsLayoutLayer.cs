/*
 * Runs a two-page options menu, shown either from the front end or in game, whose widgets edit
 * local copies of the volume, language, horizon tilt, acceleration, speed unit and tilt
 * sensitivity settings. The volume sliders preview sound live through their change callbacks, and
 * the toggle and arrow buttons only set pending fields. OnAcceptPressed writes everything to the
 * application options, saves, logs what changed and leaves; OnBackPressed restores the stored
 * volumes and leaves. OnConstruction must run first: it picks the career colour and binds every
 * widget to its layout before the base builds the screens. A confirmed data reset fades out and,
 * once the fade ends, replaces the whole layer stack with the intro splash.
 */
namespace sydaro.ui
{
    using System;
    using System.Collections.Generic;
    using general.http.autolog;
    using general.math;
    using cynovik;
    using cynovik.app;
    using cynovik.ipsp;
    using cynovik.layout;
    using layers;
    using sydaro.debug;
    using sydaro.gamedata;
    using sydaro.gamedata.CareerType;
    using sydaro.sound;
    using tallavo;

    /// <summary>
    /// Front-end pages are SCREEN_OPTIONS_PAGE1/2 and in-game pages are
    /// SCREEN_INGAME_OPTIONS_PAGE1/2. Most methods first test which pair the current screen belongs
    /// to, then pick layouts, colours, log IDs and exit screens to match.
    /// </summary>
    public class OptionsLayoutLayer : LayoutLayer
    {
        /// <summary>
        /// Identifiers passed to the server logging call: this one for a language change, and the
        /// two below for option changes. Which of the two is used depends on whether the front-end
        /// or the in-game pages are showing.
        /// </summary>
        private const int LOG_ID_UI_LANGUAGE = 50012;

        private const int LOG_ID_UIUX_OPTIONS = 50014;

        private const int LOG_ID_UIUX_INGAMEMENU_OPTS = 50016;

        /// <summary>
        /// Category value passed twice in every logging call made by OnAcceptPressed.
        /// </summary>
        private const int LOG_CATEGORY_UIUX = 15;

        /// <summary>
        /// Language picker; it is bound to a layout only on page 1 of the front-end pair, because
        /// InitialiseOptionsPage1 looks up UI_BUTTON_LEFT_RIGHT and skips the box when that
        /// sublayout is absent.
        /// </summary>
        private ArrowBox m_LanguageBox;

        /// <summary>
        /// Each toggle shows two choices. The left choice maps to on, manual and mph, and the right
        /// choice to off, auto and kph.
        /// </summary>
        private ToggleButton m_HorizonTiltToggle;

        private ToggleButton m_AccelerationToggle;

        private ToggleButton m_SpeedToggle;

        /// <summary>
        /// Pending choices, seeded from the options in the constructor. They are stored inverted
        /// where the option is phrased the other way: manual is !autoAccelerate and mph is !useKPH.
        /// Nothing reaches the options until OnAcceptPressed.
        /// </summary>
        bool m_ManualAcceleration;

        bool m_Mph;

        bool m_HorizonTilt;

        /// <summary>
        /// Direction of the latest page change and of the one before it. InitializeAnimations reads
        /// both to choose the slide side and whether to reverse the stagger order.
        /// </summary>
        ArrowPress m_ArrowPress = ArrowPress.ArrowPress_None;

        ArrowPress m_PrevArrowPress = ArrowPress.ArrowPress_None;

        /// <summary>
        /// Screen that back and accept return to from the front-end pages, captured from
        /// GetBackButtonScreen after base.OnConstruction has run.
        /// </summary>
        int m_InitialBackButton = 0;

        /// <summary>
        /// Pushed above this layer on LAYER_INSERT and faded out by OnResetConfirm ahead of the
        /// game restart.
        /// </summary>
        FadeLayer m_FadeLayer = new FadeLayer();

        /// <summary>
        /// Set by OnResetConfirm. While it is true, OnDraw draws nothing and OnLayoutUpdate waits
        /// for the fade to finish before rebuilding the layer stack.
        /// </summary>
        bool m_RestartGame = false;

        /// <summary>
        /// The three volume sliders belong to page 1 and the tilt sensitivity slider to page 2.
        /// Every position is normalised to the range 0..1.
        /// </summary>
        private SliderArrowBox m_SfxSlider;

        private SliderArrowBox m_MusicSlider;

        private SliderArrowBox m_MasterSlider;
        private SliderArrowBox m_TiltSensitivitySlider;

        /// <summary>
        /// Becomes true once a press lands outside the BG entity. A swipe changes page only while
        /// it is set, and it is cleared on pointer release or after one swipe is used.
        /// </summary>
        bool m_PointerPressedNotOnBG = false;

        /// <summary>
        /// Set when moving the music slider had to force music on to preview the volume.
        /// OnBackPressed then calls PlayUserMusic instead of restoring the stored music volume.
        /// </summary>
        bool m_RestoreUserMusic = false;

        /// <summary>
        /// Live preview for the sound effects slider. The position goes straight to the "sounds"
        /// category, and the stored option only changes on accept.
        /// </summary>
        private void SoundsVolumeChanged()
        {
            SoundManager lSoundManager = SoundManager.GetSoundManager();
            lSoundManager.SetCategoryVolume("sounds", m_SfxSlider.GetNormalisedSliderPosition());
        }

        private void MusicVolumeChanged()
        {
            SoundManager lSoundManager = SoundManager.GetSoundManager();
            // When music is disabled, the slider could not be heard. Music is forced on and the
            // fact is remembered so that backing out can hand playback back to the user's music.
            if(!lSoundManager.IsMusicEnabled())
            {
                lSoundManager.ForceEnableMusic();
                m_RestoreUserMusic = true;
            }

            // Music plays at 70% of the slider value, the same 0.7 scale OnBackPressed uses when
            // it restores. For example, a slider at 0.5 sets the category to 0.35, while accepting
            // stores 0.5 in the options.
            lSoundManager.SetCategoryVolume("music", m_MusicSlider.GetNormalisedSliderPosition() * 0.7f);
        }

        /// <summary>
        /// Live preview for the master volume, handled the same way as the sound effects slider.
        /// </summary>
        private void MasterVolumeChanged()
        {
            SoundManager lSoundManager = SoundManager.GetSoundManager();
            lSoundManager.SetCategoryVolume("master", m_MasterSlider.GetNormalisedSliderPosition());
        }

        /// <summary>
        /// The widgets are created here but stay unbound to any layout until OnConstruction calls
        /// the two page initialisers.
        /// </summary>
        public OptionsLayoutLayer(int initialScreen)
            : base(initialScreen)
        {
            m_LanguageBox = new ArrowBox();
            m_HorizonTiltToggle = new ToggleButton();
            m_AccelerationToggle = new ToggleButton();
            m_SpeedToggle = new ToggleButton();
            // The pending fields start from the stored options, so accepting without touching a
            // toggle writes back the same values.
            m_HorizonTilt = Application.GetApplication().GetOptions().horizonTilt.GetValue();
            m_Mph = !Application.GetApplication().GetOptions().useKPH.GetValue();
            m_ManualAcceleration = !Application.GetApplication().GetOptions().autoAccelerate.GetValue();

            m_SfxSlider = new SliderArrowBox();
            m_MusicSlider = new SliderArrowBox();
            m_MasterSlider = new SliderArrowBox();
            m_TiltSensitivitySlider = new SliderArrowBox();

            // The tilt sensitivity slider gets no callback; its value is only read on accept.
            m_SfxSlider.SetChangedCallback(SoundsVolumeChanged);

            // With external music the music slider gets no callback, and InitialiseOptionsPage1
            // also disables it and greys it out, so moving it never changes the music category.
            if (!SYDARO.externalMusic)
            {
                m_MusicSlider.SetChangedCallback(MusicVolumeChanged);
            }
            
            m_MasterSlider.SetChangedCallback(MasterVolumeChanged);
        }

        public override bool OnEvent(Event event_)
        {
            // After the app resumes, music may have been switched off while the menu was open, so
            // the slider is set to zero to match. The second argument passed here is false.
            if (event_.GetType() == (int)sydaro.GameEvent.GameEvent.APP_RESUMED_GAME)
            {
                if(!SoundManager.GetSoundManager().IsMusicEnabled())
                {
                    m_MusicSlider.SetNormalisedSliderPosition(0f, false);
                }
            }

            return base.OnEvent(event_);
        }

        /// <summary>
        /// Forwards events to the widgets of the page that is showing, handles swipes between the
        /// two pages, and returns true only on the in-game pages.
        /// </summary>
        public override bool OnLayoutEvent(Event event_)
        {
            // The base result is not used. The return value depends only on which page pair is
            // showing.
            base.OnLayoutEvent(event_);

            int lScreen1 = (int)Screen.SCREEN_OPTIONS_PAGE1;
            int lScreen2 = (int)Screen.SCREEN_OPTIONS_PAGE2;

            // On insertion a fade layer goes on top of this one, and NoFade is called so nothing
            // is faded until a reset asks for it.
            if(event_.GetType() == (int)Event.CoreEventType.LAYER_INSERT)
            {
                GetLayerStack().Push(m_FadeLayer);
                m_FadeLayer.NoFade();
            }
            
            // Defaults to the front-end pair and switches both page IDs when an in-game page is
            // current, so the comparisons below work for either pair.
            if(GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE1 || GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE2)
            {
                lScreen1 = (int)Screen.SCREEN_INGAME_OPTIONS_PAGE1;
                lScreen2 = (int)Screen.SCREEN_INGAME_OPTIONS_PAGE2;
            }

            // Widgets only get events while the screen is running, so input that arrives during a
            // transition is not passed to them.
            if(GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_RUNNING)
            {
                int lSwitcherScreen = 0;

                // Page 1 holds the language box and volume sliders, and page 2 holds the tilt
                // slider and the three toggles. lSwitcherScreen is set to the other page of the
                // same pair.
                if(GetCurrentScreen() == lScreen1)
                {
                    m_LanguageBox.OnEvent(event_);
                    m_SfxSlider.OnEvent(event_);
                    m_MusicSlider.OnEvent(event_);
                    m_MasterSlider.OnEvent(event_);

                    lSwitcherScreen = lScreen2;
                }
                else if(GetCurrentScreen() == lScreen2)
                {
                    m_TiltSensitivitySlider.OnEvent(event_);
                    m_HorizonTiltToggle.OnEvent(event_);
                    m_AccelerationToggle.OnEvent(event_);
                    m_SpeedToggle.OnEvent(event_);

                    lSwitcherScreen = lScreen1;
                }

                // Both swipe directions go to the other page, since there are only two. They
                // differ only in the direction recorded: swipe left records Previous and swipe
                // right records Next, which sets the slide direction of the transition.
                if(event_.GetType() == (int)sydaro.GameEvent.GameEvent.SWIPE_LEFT_FINISHED)
                {
                    // The swipe is honoured only if the press began outside the BG entity.
                    // Clearing the flag afterwards limits each press to one page change.
                    if(m_PointerPressedNotOnBG)
                    {
                        m_ArrowPress = ArrowPress.ArrowPress_Previous;
                        TransitionToScreen(lSwitcherScreen);
                        m_PointerPressedNotOnBG = false;
                    }
                }
                else if(event_.GetType() == (int)sydaro.GameEvent.GameEvent.SWIPE_RIGHT_FINISHED)
                {
                    if(m_PointerPressedNotOnBG)
                    {
                        m_ArrowPress = ArrowPress.ArrowPress_Next;
                        TransitionToScreen(lSwitcherScreen);
                        m_PointerPressedNotOnBG = false;
                    }
                }
            }

            // In-game pages report the event as handled; front-end pages return false.
            if(GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE1 || GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE2)
            {
                return true;
            }
            return false;    
        }
            
        /// <summary>
        /// Returns true straight after the base update on in-game pages, so the restart check below
        /// runs only on the front-end pages.
        /// </summary>
        public override bool OnLayoutUpdate(Timestep timestep)
        {
            base.OnLayoutUpdate(timestep);
            if(GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE1 || GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE2)
            {
                return true;
            }

            // Waits for the fade started in OnResetConfirm. Music is killed first; clearing the
            // stack then removes this layer and the fade layer. A black background goes in before
            // the intro splash, whose video is then started.
            if(m_RestartGame && m_FadeLayer.FadeFinished())
            {
                // Get the layer stack.
                LayerStack stack = GetLayerStack();

                SoundManager.GetSoundManager().KillMusic();

                // Tell the stack to clear the current layers.
                stack.Clear();
                stack.Push(new SYDAROBackgroundLayer(Color.BLACK));
                
                SoundManager.GetSoundManager().StopMusic();
                
                IntroSplashLayer lIntroSplashLayer = new IntroSplashLayer();
                stack.Push(lIntroSplashLayer);

                lIntroSplashLayer.StartVideo();
            }

            return false;
        }

        /// <summary>
        /// Drawing stops once a restart is pending, so the menu does not show under the fading
        /// layer.
        /// </summary>
        public override void OnDraw(SpriteGraphics sg)
        {
            if(!m_RestartGame)
            {
                base.OnDraw(sg);
            }
        }

        protected override void OnTransitionIn()
        { 
            base.OnTransitionIn();
            // Both page pairs use the same title string. Only the in-game pair is recoloured for
            // the selected career.
            UpdateTitle("UI_OPTIONS");
            
            if(GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE1 || GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE2)
            {
                CareerType lCareer = Application.GetApplication().GetProgressionManager().GetSelectedCareer();
                UpdateColourForCareer((int)lCareer);
            }
        }

        protected override void OnTransitionOut()
        {
            base.OnTransitionOut();
        }

        /// <summary>
        /// Registers the buttons of page 1 of the current pair, then calls
        /// InitializeInputCallbacksOnLayouts2 for page 2. Only the page 1 layout is kept in
        /// lLayoutA.
        /// </summary>
        protected override void InitializeInputCallbacksOnLayouts()
        {
            Layout lLayoutA = null;
            if(GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE1 || GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE2)
            {
                lLayoutA = GetLayout((int)Screen.SCREEN_INGAME_OPTIONS_PAGE1);
                GetLayout((int)Screen.SCREEN_INGAME_OPTIONS_PAGE2);
            }
            else
            {
                lLayoutA = GetLayout((int)Screen.SCREEN_OPTIONS_PAGE1);
                GetLayout((int)Screen.SCREEN_OPTIONS_PAGE2);
            }

            // Each sublayout is looked up by name and skipped when absent. A layout without a back
            // sublayout gets no back button, and the same holds for the other sublayouts.
            SubLayout sublayout = lLayoutA.GetSubLayout("UI_BUTTON_BACK");
            if (sublayout != null)
            {            
                sublayout.CloneReferencedLayout();
                AddButton(new LayoutButton(sublayout.GetLayout(), "BTN_BACK", OnBackPressed, SoundLoader.GetUISoundBack()));
            }
            
            sublayout = lLayoutA.GetSubLayout("UI_BUTTON_OPTIONS");
            if (sublayout != null)
            {
                // In trial mode the options sublayout is swapped for the lite layout, which is set
                // up through InitButtonSublayouts, and its reset entity is hidden. Only the OK
                // button is then registered for it.
                if (SYDARO.TrialMode == true)
                {
                    Layout lButtonOptionsLite = LayoutData.GetInstance().GetLayout("UI_BUTTON_OPTIONS_LITE");
                    LayoutLayerFactory.GetInstance().InitButtonSublayouts(lButtonOptionsLite, 0);
                    sublayout.SetLayout(lButtonOptionsLite);
                    lButtonOptionsLite.SetEntityVisible("BTN_RESET_DATA", false);
                }
                
                sublayout.CloneReferencedLayout();
                // Reset and tutorial buttons exist only outside trial mode, matching the entities
                // animated by CreateAnimations.
                if(!SYDARO.TrialMode)
                {
                    AddButton(new LayoutButton(sublayout.GetLayout(), "BTN_RESET_DATA", OnResetPressed, "ui/unique/reset"));
                    AddButton(new LayoutButton(sublayout.GetLayout(), "BTN_TUTORIAL", OnTutorialPressed, SoundLoader.GetUISoundPopup()));
                }
                AddButton(new LayoutButton(sublayout.GetLayout(), "BTN_OK", OnAcceptPressed, SoundLoader.GetUISoundSelect()));
            }
            else
            {
                sublayout = lLayoutA.GetSubLayout("UI_BUTTON_PAUSE_OPTIONS");
                if (sublayout != null)
                {
                    sublayout.CloneReferencedLayout();
                    AddButton(new LayoutButton(sublayout.GetLayout(), "BTN_OK", OnAcceptPressed, SoundLoader.GetUISoundSelect())); 
                }
            }
            
            //****************************** Screen 0 ******************************
            AddButton(new LayoutButton(lLayoutA, "HLP_LEFT", OnArrowPressed, 2, SoundLoader.GetUISoundNavigate()));
            AddButton(new LayoutButton(lLayoutA, "HLP_RIGHT", OnArrowPressed, 1, SoundLoader.GetUISoundNavigate()));

            
            InitializeInputCallbacksOnLayouts2();
        }

        /// <summary>
        /// Mirrors the page 1 registration for the page 2 layout of the current pair, and adds the
        /// three toggle pairs. The method is virtual, so a subclass can replace the page 2 wiring.
        /// </summary>
        protected virtual void InitializeInputCallbacksOnLayouts2()
        {
            Layout lLayoutA = null;
            if(GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE1 || GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE2)
            {
                GetLayout((int)Screen.SCREEN_INGAME_OPTIONS_PAGE1);
                lLayoutA = GetLayout((int)Screen.SCREEN_INGAME_OPTIONS_PAGE2);
            }
            else
            {
                GetLayout((int)Screen.SCREEN_OPTIONS_PAGE1);
                lLayoutA = GetLayout((int)Screen.SCREEN_OPTIONS_PAGE2);
            }

            SubLayout sublayout = lLayoutA.GetSubLayout("UI_BUTTON_BACK");
            if (sublayout != null)
            {            
                sublayout.CloneReferencedLayout();
                AddButton(new LayoutButton(sublayout.GetLayout(), "BTN_BACK", OnBackPressed, SoundLoader.GetUISoundBack()));
            }
            
            sublayout = lLayoutA.GetSubLayout("UI_BUTTON_OPTIONS");
            if (sublayout != null)
            {
                if (SYDARO.TrialMode == true)
                {
                    Layout lButtonOptionsLite = LayoutData.GetInstance().GetLayout("UI_BUTTON_OPTIONS_LITE");
                    LayoutLayerFactory.GetInstance().InitButtonSublayouts(lButtonOptionsLite, 0);
                    sublayout.SetLayout(lButtonOptionsLite);
                    lButtonOptionsLite.SetEntityVisible("BTN_RESET_DATA", false);
                }
                
                sublayout.CloneReferencedLayout();
                if(!SYDARO.TrialMode)
                {
                    AddButton(new LayoutButton(sublayout.GetLayout(), "BTN_RESET_DATA", OnResetPressed, "ui/unique/reset"));
                    AddButton(new LayoutButton(sublayout.GetLayout(), "BTN_TUTORIAL", OnTutorialPressed, SoundLoader.GetUISoundPopup()));
                }
                AddButton(new LayoutButton(sublayout.GetLayout(), "BTN_OK", OnAcceptPressed, SoundLoader.GetUISoundSelect()));
            }
            else
            {
                sublayout = lLayoutA.GetSubLayout("UI_BUTTON_PAUSE_OPTIONS");
                if (sublayout != null)
                {
                    sublayout.CloneReferencedLayout();
                    AddButton(new LayoutButton(sublayout.GetLayout(), "BTN_OK", OnAcceptPressed, SoundLoader.GetUISoundSelect())); 
                }
            }
            
            //****************************** Screen 1 ******************************
            sublayout = lLayoutA.GetSubLayout("UI_BUTTON_ROUNDED_LARGE_1");
            if (sublayout != null)
            {            
                sublayout.CloneReferencedLayout();
                AddButton(new LayoutButton(sublayout.GetLayout(), "UI_BUTTON_ROUNDED_ANGLE_LARGE_L", OnHorizonTiltPressed, 1, SoundLoader.GetUISoundToggle()));
                AddButton(new LayoutButton(sublayout.GetLayout(), "UI_BUTTON_ROUNDED_ANGLE_LARGE_R", OnHorizonTiltPressed, 0, SoundLoader.GetUISoundToggle()));
       
            }
            
            sublayout = lLayoutA.GetSubLayout("UI_BUTTON_ROUNDED_LARGE_2");
            if (sublayout != null)
            {            
                sublayout.CloneReferencedLayout();
                AddButton(new LayoutButton(sublayout.GetLayout(), "UI_BUTTON_ROUNDED_ANGLE_LARGE_L", OnAccelPressed, 1, SoundLoader.GetUISoundToggle()));
                AddButton(new LayoutButton(sublayout.GetLayout(), "UI_BUTTON_ROUNDED_ANGLE_LARGE_R", OnAccelPressed, 0, SoundLoader.GetUISoundToggle()));    
            }
            
            sublayout = lLayoutA.GetSubLayout("UI_BUTTON_ROUNDED_LARGE_3");
            if (sublayout != null)
            {            
                sublayout.CloneReferencedLayout();
                AddButton(new LayoutButton(sublayout.GetLayout(), "UI_BUTTON_ROUNDED_ANGLE_LARGE_L", OnSpeedPressed, 1, SoundLoader.GetUISoundToggle()));
                AddButton(new LayoutButton(sublayout.GetLayout(), "UI_BUTTON_ROUNDED_ANGLE_LARGE_R", OnSpeedPressed, 0, SoundLoader.GetUISoundToggle()));    
            }

            AddButton(new LayoutButton(lLayoutA, "HLP_LEFT", OnArrowPressed, 2, SoundLoader.GetUISoundNavigate()));
            AddButton(new LayoutButton(lLayoutA, "HLP_RIGHT", OnArrowPressed, 1, SoundLoader.GetUISoundNavigate()));
        }

        /// <summary>
        /// Registers which entities of each layout take part in transition animations. For the
        /// current page it registers the language and volume rows; for the partner page it
        /// registers the slider, toggle and label entities. InitializeAnimations then drives them.
        /// </summary>
        protected override void CreateAnimations()
        {
            base.CreateAnimations();

            float lScreenWidth = Application.GetApplication().GetM3GView().GetWidth();
            float lScreenHeight = Application.GetApplication().GetM3GView().GetHeight();

            FloatRectangle lScreenFullSize = new FloatRectangle(0f, 0f, lScreenWidth, lScreenHeight);
            // Sets the partner page for the pair. For the in-game page 2, the current page is
            // remapped to page 1 and the partner to page 2, so both in-game layouts register the
            // same entities whichever page opens first.
            Screen lCurrentScreen = (Screen)GetCurrentScreen();
            Screen lOtherScreen = Screen.SCREEN_NONE;
            if(lCurrentScreen == Screen.SCREEN_OPTIONS_PAGE1)
            {
                lOtherScreen = Screen.SCREEN_OPTIONS_PAGE2;
            }
            else if(lCurrentScreen == Screen.SCREEN_INGAME_OPTIONS_PAGE1)
            {
                lOtherScreen = Screen.SCREEN_INGAME_OPTIONS_PAGE2;
            }
            else if(lCurrentScreen == Screen.SCREEN_INGAME_OPTIONS_PAGE2)
            {
                lCurrentScreen = Screen.SCREEN_INGAME_OPTIONS_PAGE1;
                lOtherScreen = Screen.SCREEN_INGAME_OPTIONS_PAGE2;
            }
            
            foreach (KeyValuePair<int, LayoutContainer> lEntry in m_Layouts)
            {
              int lKey = lEntry.Key;
              Layout lLayout = lEntry.Value.GetLayout();  
              // Default row background names for the front-end page 1, where BG_BTN_1 sits behind
              // the language row.
              string lOptionsText = "BG_BTN_1";  
              string lSoundFXText = "BG_BTN_2";  
              string lMusicText = "BG_BTN_3";  
              string lMasterText = "BG_BTN_4";  
                
              if(lKey == (int)lCurrentScreen)   
              { 
                if(lKey == (int)Screen.SCREEN_OPTIONS_PAGE1)
                {
                    // Main Options Screen 1
                    CreateAnimatedEntity(lLayout.GetEntity("UI_BUTTON_LEFT_RIGHT"), lScreenFullSize, lKey);
                    CreateAnimatedEntity(lLayout.GetEntity("TXT_LANGUAGE"), lScreenFullSize, lKey);
                    CreateAnimatedEntity(lLayout.GetEntity(lOptionsText), lScreenFullSize, lKey);
                }
                else if(lKey == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE1)   
                {
                    // Pause Options Screen 1
                    lSoundFXText = "BG_BTN_1";  
                    lMusicText = "BG_BTN_2";  
                    lMasterText = "BG_BTN_3";  
                }
  
                CreateAnimatedEntity(lLayout.GetEntity("UI_BUTTON_LEFT_RIGHT_FILL_1"), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity("UI_BUTTON_LEFT_RIGHT_FILL_2"), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity("UI_BUTTON_LEFT_RIGHT_FILL_3"), lScreenFullSize, lKey);
                
                CreateAnimatedEntity(lLayout.GetEntity("TXT_SOUND_FX"), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity("TXT_MUSIC"), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity("TXT_MASTER"), lScreenFullSize, lKey);
                    
                CreateAnimatedEntity(lLayout.GetEntity(lSoundFXText), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity(lMusicText), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity(lMasterText), lScreenFullSize, lKey);
            }
            else if(lKey == (int)lOtherScreen)
            { 
                CreateAnimatedEntity(lLayout.GetEntity("UI_BUTTON_LEFT_RIGHT_FILL"), lScreenFullSize, lKey);
                    
                CreateAnimatedEntity(lLayout.GetEntity("UI_BUTTON_ROUNDED_LARGE_1"), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity("UI_BUTTON_ROUNDED_LARGE_2"), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity("UI_BUTTON_ROUNDED_LARGE_3"), lScreenFullSize, lKey);
                
                CreateAnimatedEntity(lLayout.GetEntity("TXT_SENSITIVITY"), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity("TXT_HORIZON_TILT"), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity("TXT_ACCELERATION"), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity("TXT_SPEED_UNITS"), lScreenFullSize, lKey);
                
                CreateAnimatedEntity(lLayout.GetEntity("TEXT_ON"), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity("TEXT_OFF"), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity("TEXT_MANUAL"), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity("TEXT_AUTO"), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity("TEXT_MPH"), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity("TEXT_KPH"), lScreenFullSize, lKey);
                
                CreateAnimatedEntity(lLayout.GetEntity(lOptionsText), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity(lSoundFXText), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity(lMusicText), lScreenFullSize, lKey);
                CreateAnimatedEntity(lLayout.GetEntity(lMasterText), lScreenFullSize, lKey);
            }
              
            
            // The bottom-right buttons are registered per layout key, not per current page. Each
            // layout of a pair therefore gets its own reset, tutorial and OK entries, or the pause
            // OK entry for in-game layouts.
            if(lKey == (int)Screen.SCREEN_OPTIONS_PAGE1 || lKey == (int)Screen.SCREEN_OPTIONS_PAGE2)
            {
                string lButtonId = "UI_BUTTON_OPTIONS";
            
                if (SYDARO.TrialMode == false)
                {
                    AddBottomRightPageButton(lButtonId, "BTN_RESET_DATA", lScreenFullSize, lKey);        
                    AddBottomRightPageButton(lButtonId, "BTN_TUTORIAL", lScreenFullSize, lKey);        
                }
                AddBottomRightPageButton(lButtonId, "BTN_OK", lScreenFullSize, lKey);
            }
            else if(lKey == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE1 || lKey == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE2)
            {
                string lButtonId2 = "UI_BUTTON_PAUSE_OPTIONS";
                AddBottomRightPageButton(lButtonId2, "BTN_OK", lScreenFullSize, lKey);
            }
          }
        }

        /// <summary>
        /// Chooses the slide direction, fade flag and stagger timing for the entities registered by
        /// CreateAnimations, then animates the ones on the current page.
        /// </summary>
        protected override void InitializeAnimations()
        {
            base.InitializeAnimations();

            float lScreenWidth = Application.GetApplication().GetM3GView().GetWidth();
            float lScreenHeight = Application.GetApplication().GetM3GView().GetHeight();

            ScreenState lState = (ScreenState)GetCurrentScreenState();
            // lIsEnteringMenu is true when the screen being come from, or gone to, is outside all
            // four option pages, or when the transition involves a dialog. A page-to-page change
            // inside the menu leaves it false.
            bool lIsEnteringMenu = false;
            if(lState == ScreenState.SCREENSTATE_TRANSITIONIN)
            {
                Screen lPreviousScreen = (Screen)LayoutLayerFactory.GetInstance().GetPreviousScreen();
                if((lPreviousScreen != Screen.SCREEN_OPTIONS_PAGE1 && lPreviousScreen != Screen.SCREEN_OPTIONS_PAGE2 &&
                    lPreviousScreen != Screen.SCREEN_INGAME_OPTIONS_PAGE1 && lPreviousScreen != Screen.SCREEN_INGAME_OPTIONS_PAGE2) || IsDialogTransition())
                {
                    lIsEnteringMenu = true;
                }
            }
            else if(lState == ScreenState.SCREENSTATE_TRANSITIONOUT)
            {
                Screen lNextScreen = (Screen)GetNextScreen();
                if((lNextScreen != Screen.SCREEN_OPTIONS_PAGE1 && lNextScreen != Screen.SCREEN_OPTIONS_PAGE2 &&
                    lNextScreen != Screen.SCREEN_INGAME_OPTIONS_PAGE1 && lNextScreen != Screen.SCREEN_INGAME_OPTIONS_PAGE2) || IsDialogTransition())
                {
                    lIsEnteringMenu = true;
                }
            }
            
            // 0.15 is passed as the last argument to the shared animation setup.
            InitializeCommonAnimations(lIsEnteringMenu, lState, 0.15f);
            
            TransitionType type = TransitionType.FROM_LEFT;
            TransitionFlags flags = TransitionFlags.ALPHA_FADEIN;

            // Rows start 0.05 s apart after the minimum delay. For example, with a minimum delay
            // of 0.2 the four times are 0.2, 0.25, 0.3 and 0.35, and lTimeA..D map to them top to
            // bottom.
            float lTime1 = GetMinInitialDelay() + 0f;
            float lTime2 = GetMinInitialDelay() + 0.05f;
            float lTime3 = GetMinInitialDelay() + 0.1f;
            float lTime4 = GetMinInitialDelay() + 0.15f;
            float lTimeA = lTime1;
            float lTimeB = lTime2;
            float lTimeC = lTime3;
            float lTimeD = lTime4;

            // Previous slides the incoming page in from the right and the outgoing page out to the
            // left. Next does the opposite.
            if(m_ArrowPress == ArrowPress.ArrowPress_Previous)
            {
                if(lState == ScreenState.SCREENSTATE_TRANSITIONIN)
                {
                    type = TransitionType.FROM_RIGHT;
                }
                else if(lState == ScreenState.SCREENSTATE_TRANSITIONOUT)
                {
                    type = TransitionType.TO_LEFT;

                    // When leaving after a direction reversal, the stagger is inverted so that the
                    // bottom row moves first, at lTime1, and the top row last, at lTime4.
                    if(m_PrevArrowPress == ArrowPress.ArrowPress_Next)
                    {
                        lTimeA = lTime4;
                        lTimeB = lTime3;
                        lTimeC = lTime2;
                        lTimeD = lTime1;
                    }
                }
            }
            else if(m_ArrowPress == ArrowPress.ArrowPress_Next)
            {
                if(lState == ScreenState.SCREENSTATE_TRANSITIONIN)
                {
                    type = TransitionType.FROM_LEFT;
                }
                else if(lState == ScreenState.SCREENSTATE_TRANSITIONOUT)
                {
                    type = TransitionType.TO_RIGHT;

                    if(m_PrevArrowPress == ArrowPress.ArrowPress_Previous)
                    {
                        lTimeA = lTime4;
                        lTimeB = lTime3;
                        lTimeC = lTime2;
                        lTimeD = lTime1;
                    }
                }
            }

            // Entities fade out on the way out; the fade-in flag set above covers every other
            // state.
            if(lState == ScreenState.SCREENSTATE_TRANSITIONOUT)
            {
                flags = TransitionFlags.ALPHA_FADEOUT;
            }
            
            // The switch on the screen that is showing differs from CreateAnimations, which remaps
            // the in-game page 2 to page 1.
            Screen lCurrentScreen = (Screen)GetCurrentScreen();
            Layout lLayout = GetLayout((int)lCurrentScreen);

            string lOptionsText = "BG_BTN_1";
            string lSoundFXText = "BG_BTN_2";
            string lMusicText = "BG_BTN_3";
            string lMasterText = "BG_BTN_4";
        
            if(lCurrentScreen == Screen.SCREEN_OPTIONS_PAGE1 || lCurrentScreen == Screen.SCREEN_INGAME_OPTIONS_PAGE1)
            {
                if(lCurrentScreen == Screen.SCREEN_OPTIONS_PAGE1)
                {
                    AnimateEntity(lLayout.GetEntity("UI_BUTTON_LEFT_RIGHT"), type, flags, lTimeA);
                    AnimateEntity(lLayout.GetEntity("TXT_LANGUAGE"), type, flags, lTimeA);
                    AnimateEntity(lLayout.GetEntity(lOptionsText), type, flags, lTimeA);
                }
                else if(lCurrentScreen == Screen.SCREEN_INGAME_OPTIONS_PAGE1)
                {
                    lSoundFXText = "BG_BTN_1";
                    lMusicText = "BG_BTN_2";
                    lMasterText = "BG_BTN_3";
                }

                // With no language row on the in-game page 1, the three volume rows move up one
                // slot. B, C and D become lTime1, lTime2 and lTime3, so the first row does not
                // wait for an empty slot.
                if(lCurrentScreen == Screen.SCREEN_INGAME_OPTIONS_PAGE1)
                {
                    // Reset times, no entities on screen for In-Game Options to transition off.
                    lTimeB = lTime1;
                    lTimeC = lTime2;
                    lTimeD = lTime3;
                }

                AnimateEntity(lLayout.GetEntity("UI_BUTTON_LEFT_RIGHT_FILL_1"), type, flags, lTimeB);
                AnimateEntity(lLayout.GetEntity("UI_BUTTON_LEFT_RIGHT_FILL_2"), type, flags, lTimeC);
                AnimateEntity(lLayout.GetEntity("UI_BUTTON_LEFT_RIGHT_FILL_3"), type, flags, lTimeD);
                
                AnimateEntity(lLayout.GetEntity("TXT_SOUND_FX"), type, flags, lTimeB);
                AnimateEntity(lLayout.GetEntity("TXT_MUSIC"), type, flags, lTimeC);
                AnimateEntity(lLayout.GetEntity("TXT_MASTER"), type, flags, lTimeD);

                AnimateEntity(lLayout.GetEntity(lSoundFXText), type, flags, lTimeB);
                AnimateEntity(lLayout.GetEntity(lMusicText), type, flags, lTimeC);
                AnimateEntity(lLayout.GetEntity(lMasterText), type, flags, lTimeD);

                // When moving between the in-game pages, the BG panel scales vertically towards
                // the height of the other page's BG. For example, a 600 high panel heading to a
                // 300 high one scales to 0.5.
                if(lCurrentScreen == Screen.SCREEN_INGAME_OPTIONS_PAGE1 && GetNextScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE2)
                {
                    AnimatedEntity lAnimatedEntity = m_Layouts[GetCurrentScreen()].GetAnimatedEntity(lLayout.GetEntity("BG"));

                    FloatRectangle lFullRect = GetCurrentLayout().GetEntityRect("BG", 0f, 0f, lScreenWidth, lScreenHeight);
                    FloatRectangle lShrinkRect = GetLayout((int)Screen.SCREEN_INGAME_OPTIONS_PAGE2).GetEntityRect("BG", 0f, 0f, lScreenWidth, lScreenHeight);

                    float lScaleToUse = lShrinkRect.Height / lFullRect.Height;

                    if(lAnimatedEntity != null)
                    {
                        lAnimatedEntity.SetTargetScale(1.0f, 1.0f, 1.0f, lScaleToUse, InterpolationType.INTERP_SmoothOut);

                        AnimateEntity(lLayout.GetEntity("BG"), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.SCALE, 0f);
                    }
                }
            }
            else if(lCurrentScreen == Screen.SCREEN_OPTIONS_PAGE2 || lCurrentScreen == Screen.SCREEN_INGAME_OPTIONS_PAGE2)
            {
                AnimateEntity(lLayout.GetEntity("UI_BUTTON_LEFT_RIGHT_FILL"), type, flags, lTimeA);
                    
                AnimateEntity(lLayout.GetEntity("UI_BUTTON_ROUNDED_LARGE_1"), type, flags, lTimeB);
                AnimateEntity(lLayout.GetEntity("UI_BUTTON_ROUNDED_LARGE_2"), type, flags, lTimeC);
                AnimateEntity(lLayout.GetEntity("UI_BUTTON_ROUNDED_LARGE_3"), type, flags, lTimeD);
                
                AnimateEntity(lLayout.GetEntity("TXT_SENSITIVITY"), type, flags, lTimeA);
                AnimateEntity(lLayout.GetEntity("TXT_HORIZON_TILT"), type, flags, lTimeB);
                AnimateEntity(lLayout.GetEntity("TXT_ACCELERATION"), type, flags, lTimeC);
                AnimateEntity(lLayout.GetEntity("TXT_SPEED_UNITS"), type, flags, lTimeD);
                
                AnimateEntity(lLayout.GetEntity("TEXT_ON"), type, flags, lTimeB);
                AnimateEntity(lLayout.GetEntity("TEXT_OFF"), type, flags, lTimeB);
                AnimateEntity(lLayout.GetEntity("TEXT_MANUAL"), type, flags, lTimeC);
                AnimateEntity(lLayout.GetEntity("TEXT_AUTO"), type, flags, lTimeC);
                AnimateEntity(lLayout.GetEntity("TEXT_MPH"), type, flags, lTimeD);
                AnimateEntity(lLayout.GetEntity("TEXT_KPH"), type, flags, lTimeD);
                
                AnimateEntity(lLayout.GetEntity(lOptionsText), type, flags, lTimeA);
                AnimateEntity(lLayout.GetEntity(lSoundFXText), type, flags, lTimeB);
                AnimateEntity(lLayout.GetEntity(lMusicText), type, flags, lTimeC);
                AnimateEntity(lLayout.GetEntity(lMasterText), type, flags, lTimeD);
            
                if(lCurrentScreen == Screen.SCREEN_INGAME_OPTIONS_PAGE2 && GetNextScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE1)
                {
                    AnimatedEntity lAnimatedEntity = m_Layouts[GetCurrentScreen()].GetAnimatedEntity(lLayout.GetEntity("BG"));

                    FloatRectangle lFullRect = GetCurrentLayout().GetEntityRect("BG", 0f, 0f, lScreenWidth, lScreenHeight);
                    FloatRectangle lShrinkRect = GetLayout((int)Screen.SCREEN_INGAME_OPTIONS_PAGE1).GetEntityRect("BG", 0f, 0f, lScreenWidth, lScreenHeight);

                    float lScaleToUse = lShrinkRect.Height / lFullRect.Height;

                    if(lAnimatedEntity != null)
                    {
                        lAnimatedEntity.SetTargetScale(1.0f, 1.0f, 1.0f, lScaleToUse, InterpolationType.INTERP_SmoothOut);

                        AnimateEntity(lLayout.GetEntity("BG"), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.SCALE, 0f);
                    }
                }
            }
        }

        /// <summary>
        /// The slider rects are recomputed from the current layout and view size every frame before
        /// the sliders update, so they follow the layout's animated positions. Then the base
        /// updates the screen.
        /// </summary>
        protected override void UpdateCurrentScreen(Timestep timestep)
        {
            float lScreenWidth = Application.GetApplication().GetM3GView().GetWidth();
            float lScreenHeight = Application.GetApplication().GetM3GView().GetHeight();

            // All four sliders are positioned from the current layout, including the ones whose
            // entity names belong to the other page.
            Layout lProperLayout = m_Layouts[GetCurrentScreen()].GetLayout();

            // Set up all Left/Right Slider Boxes.
            m_SfxSlider.SetParentLayoutRect(lProperLayout.GetEntityRect("UI_BUTTON_LEFT_RIGHT_FILL_1", 0f, 0f, lScreenWidth, lScreenHeight));
            m_MusicSlider.SetParentLayoutRect(lProperLayout.GetEntityRect("UI_BUTTON_LEFT_RIGHT_FILL_2", 0f, 0f, lScreenWidth, lScreenHeight));
            m_MasterSlider.SetParentLayoutRect(lProperLayout.GetEntityRect("UI_BUTTON_LEFT_RIGHT_FILL_3", 0f, 0f, lScreenWidth, lScreenHeight));

            m_TiltSensitivitySlider.SetParentLayoutRect(lProperLayout.GetEntityRect("UI_BUTTON_LEFT_RIGHT_FILL", 0f, 0f, lScreenWidth, lScreenHeight));

            m_SfxSlider.OnUpdate(timestep);
            m_MusicSlider.OnUpdate(timestep);
            m_MasterSlider.OnUpdate(timestep);

            m_TiltSensitivitySlider.OnUpdate(timestep);

            base.UpdateCurrentScreen(timestep);
        }

        /// <summary>
        /// Only presses outside the BG entity arm the swipe flag; presses inside the dialog panel
        /// do not. If the layout has no BG entity, the flag is never set.
        /// </summary>
        protected override void OnPointerPress(PointerPressEvent e)
        {
            Entity lDialogBG = GetCurrentLayout().GetEntity("BG");
            float lScreenWidth = Application.GetApplication().GetM3GView().GetWidth();
            float lScreenHeight = Application.GetApplication().GetM3GView().GetHeight();
            // Check if legal touch.
            if(lDialogBG != null && !lDialogBG.ContainsPoint(0f, 0f, lScreenWidth, lScreenHeight, e.GetX(), e.GetY()))
            {
                m_PointerPressedNotOnBG = true;
            }
        }

        protected override void OnPointerMove(PointerMoveEvent e)
        {
        }

        /// <summary>
        /// Any release disarms the swipe, so a later swipe needs a fresh press outside BG.
        /// </summary>
        protected override void OnPointerRelease(PointerReleaseEvent e)
        {
            m_PointerPressedNotOnBG = false;
        }

        

        /// <summary>
        /// The in-game career colour is set before the pages are initialised because the
        /// initialisers read GetCurrentLayoutEntityColour when colouring the sliders and language
        /// box. The back screen is read only after base.OnConstruction.
        /// </summary>
        public override void OnConstruction()
        {
            if(GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE1 || GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE2)
            {
                CareerType lCareer = Application.GetApplication().GetProgressionManager().GetSelectedCareer();
                if(lCareer == CareerType.CareerType_Cop)
                {
                    SetCurrentLayoutEntityColour(LayoutLayerFactory.GetInstance().GetCopUIEntityColour());
                }
                else
                {
                    SetCurrentLayoutEntityColour(LayoutLayerFactory.GetInstance().GetRacerUIEntityColour());
                }
            }

            // Page 1 and page 2 are both set up now, whichever page is shown first, so switching
            // pages later finds every widget bound and seeded.
            InitialiseOptionsPage1();
            InitialiseOptionsPage2();

            base.OnConstruction();
            m_InitialBackButton = GetBackButtonScreen();
        }

        /// <summary>
        /// The unlock check from the base runs only on the front-end pages.
        /// </summary>
        protected override void UpdateCheckUnlocks()
        {
            if(GetCurrentScreen() != (int)Screen.SCREEN_INGAME_OPTIONS_PAGE1 && GetCurrentScreen() != (int)Screen.SCREEN_INGAME_OPTIONS_PAGE2)
            {
                base.UpdateCheckUnlocks();
            }
        }

        /// <summary>
        /// Back discards pending changes. The three categories are reset from the stored options,
        /// undoing the live slider previews, and the pending toggle and language values are simply
        /// dropped.
        /// </summary>
        private bool OnBackPressed()
        {
            Application application = Application.GetApplication();// BACK button pressed no need to save.
            SoundManager lSoundManager = SoundManager.GetSoundManager();
            lSoundManager.SetCategoryVolume("sounds", application.GetOptions().soundVolume.GetValue());
            // The stored music volume is restored only if music is enabled and was not forced on
            // by the preview. Otherwise playback goes back to the user's music below.
            if(lSoundManager.IsMusicEnabled() && !(m_RestoreUserMusic))
            {
                lSoundManager.SetCategoryVolume("music", application.GetOptions().musicVolume.GetValue() * 0.7f);
            }

            if(m_RestoreUserMusic)
            {
                lSoundManager.PlayUserMusic();
            }

            lSoundManager.SetCategoryVolume("master", application.GetOptions().masterVolume.GetValue());


            ReturnToPreviousScreen();

            return true;
        }

        /// <summary>
        /// Resets the direction record to a plain forward move, then leaves. Front-end pages go to
        /// the screen captured at construction, and in-game pages go to the multiplayer or
        /// single-player options screen, depending on whether a multiplayer object exists.
        /// </summary>
        private void ReturnToPreviousScreen()
        {
            Application lApplication = Application.GetApplication();

            m_PrevArrowPress = ArrowPress.ArrowPress_None;
            m_ArrowPress = ArrowPress.ArrowPress_Next;

            if(GetCurrentScreen() == (int)Screen.SCREEN_OPTIONS_PAGE1 || GetCurrentScreen() == (int)Screen.SCREEN_OPTIONS_PAGE2)
            {
                TransitionToScreen(m_InitialBackButton);
            }
            else
            {
                if(lApplication.GetNFSMultiplayer() != null)
                {
                    TransitionToScreen((int)Screen.SCREEN_MP_OPTIONS);
                }
                else
                {
                    TransitionToScreen((int)Screen.SCREEN_SP_OPTIONS);
                }
            }
        }

        private bool OnHomePressed()
        {
            m_PrevArrowPress = ArrowPress.ArrowPress_None;
            m_ArrowPress = ArrowPress.ArrowPress_Next;
            TransitionToScreen((int)Screen.SCREEN_HOME);
            return true;
        }

        /// <summary>
        /// Commits every pending value to the options, saves if anything is unsaved, logs the
        /// changes outside trial mode, then leaves like back. The initial values are read before
        /// each write so they can be compared afterwards.
        /// </summary>
        private bool OnAcceptPressed()
        {
            m_PrevArrowPress = ArrowPress.ArrowPress_None;
            m_ArrowPress = ArrowPress.ArrowPress_Next;

            Application lApplication = Application.GetApplication();
            Options lOptions = lApplication.GetOptions();

            bool lInitialHorizonTilt = lOptions.horizonTilt.GetValue();
            bool lInitialAutoAcceleration = lOptions.autoAccelerate.GetValue();
            bool lInitialMph = lOptions.useKPH.GetValue();

            // The pending fields are inverted back into the options' phrasing: autoAccelerate is
            // !manual and useKPH is !mph.
            lOptions.horizonTilt.SetValue(m_HorizonTilt);
            lOptions.autoAccelerate.SetValue(!m_ManualAcceleration);
            lOptions.useKPH.SetValue(!m_Mph);

            float lInitialSfxValue = lOptions.soundVolume.GetValue();
            float lInitialMusicValue = lOptions.musicVolume.GetValue();
            float lInitialMasterValue = lOptions.masterVolume.GetValue();

            lOptions.soundVolume.SetValue(m_SfxSlider.GetNormalisedSliderPosition());
            // The music volume is stored only while music is enabled. When music is off the slider
            // shows 0, and this check keeps that 0 from overwriting the saved level.
            if(SoundManager.GetSoundManager().IsMusicEnabled())
            {
                lOptions.musicVolume.SetValue(m_MusicSlider.GetNormalisedSliderPosition());
            }
            lOptions.masterVolume.SetValue(m_MasterSlider.GetNormalisedSliderPosition());

            // Language changes are possible only from the front-end pages, because only there is
            // the language box bound to a layout.
            if(GetCurrentScreen() == (int)Screen.SCREEN_OPTIONS_PAGE1 || GetCurrentScreen() == (int)Screen.SCREEN_OPTIONS_PAGE2)
            {
                int lInitialLanguage = lOptions.locale.GetValue();
                // The locale is 1-based while the box index is 0-based. For example, item index 0,
                // the first item added, maps to locale 1.
                int lNewLanguage = m_LanguageBox.GetCurrentItemIndex() + 1;

                if(lInitialLanguage != lNewLanguage)
                {
                    lOptions.locale.SetValue(lNewLanguage);
                    // On a real change, the logging locale is updated, and cached layout strings
                    // are cleared before the strings are reloaded, so no text from the old
                    // language stays cached.
                    Autolog.SetLocale(LocaleUtilities.GetAutologLocaleCode((LocaleUtilities.Locale)lNewLanguage));

                    LayoutData.GetInstance().ClearCachedStrings();
                    LocaleUtilities.ReloadStrings((LocaleUtilities.Locale)lNewLanguage);
                    if(!SYDARO.TrialMode)
                    {
                        IPSP.GetIPSP().LogEAServer(LOG_ID_UI_LANGUAGE, LOG_CATEGORY_UIUX, LocaleUtilities.GetLocaleCode((LocaleUtilities.Locale)lNewLanguage));
                    }
                }
            }

            float lInitialTiltSensitivity = lOptions.tiltSensitivity.GetValue();
            // Maps the normalised slider position back into the Tweaks tilt range, the inverse of
            // the Normalize call in InitialiseOptionsPage2.
            float lNewTiltSensitivity = MathUtilities.Lerp(m_TiltSensitivitySlider.GetNormalisedSliderPosition(), Tweaks.GetMinTiltSensitivity(), Tweaks.GetMaxTiltSensitivity());
            lOptions.tiltSensitivity.SetValue(lNewTiltSensitivity);

            // The save runs only when an option reports an unsaved value, so accepting without
            // changes writes nothing.
            if (lOptions.AreAnyValuesUnsaved() == true)
            {
                lApplication.GetSaveGame().Save();
            }
            
            if(!SYDARO.TrialMode)
            {
                Screen lCurrentScreen = (Screen)GetCurrentScreen();
                int lOptionsLogID = LOG_ID_UIUX_OPTIONS;
                if(lCurrentScreen == Screen.SCREEN_INGAME_OPTIONS_PAGE1 || lCurrentScreen == Screen.SCREEN_INGAME_OPTIONS_PAGE2)
                {
                    lOptionsLogID = LOG_ID_UIUX_INGAMEMENU_OPTS;
                }

                if(lInitialHorizonTilt != m_HorizonTilt)
                {
                    string lHorizonTiltString = m_HorizonTilt ? "HorizonTilt:On" : "HorizonTilt:Off";
                    IPSP.GetIPSP().LogEAServer(lOptionsLogID, LOG_CATEGORY_UIUX, "Options Menu", LOG_CATEGORY_UIUX, lHorizonTiltString);
                }
                // autoAccelerate and manual are opposites, so the setting changed exactly when the
                // old auto value equals the new manual flag. For example, old auto true with new
                // manual true means the player switched to manual. The mph check below uses the
                // same test.
                if(lInitialAutoAcceleration == m_ManualAcceleration)
                {
                    string lAccelString = m_ManualAcceleration ? "Acceleration:Manual" : "Acceleration:Auto";
                    IPSP.GetIPSP().LogEAServer(lOptionsLogID, LOG_CATEGORY_UIUX, "Options Menu", LOG_CATEGORY_UIUX, lAccelString);
                }
                if(lInitialMph == m_Mph)
                {
                    string lMphString = m_Mph ? "Units:MpH" : "Units:KpH";
                    IPSP.GetIPSP().LogEAServer(lOptionsLogID, LOG_CATEGORY_UIUX, "Options Menu", LOG_CATEGORY_UIUX, lMphString);
                }
                // Changes of 0.05 or less, in tilt units or normalised volume, are not logged, so
                // slider jitter does not produce entries.
                if(Math.Abs(lInitialTiltSensitivity - lNewTiltSensitivity) > 0.05f)
                {
                    float lMinTiltSensitivity = Tweaks.GetMinTiltSensitivity();
                    float lMaxTiltSensitivity = Tweaks.GetMaxTiltSensitivity();
                    // The tilt range is split into thirds. For example, with a minimum of 1 and a
                    // maximum of 4 the step is 1: values below 2 log Low, above 3 log High, and
                    // anything else logs Med.
                    float lDifference = (lMaxTiltSensitivity - lMinTiltSensitivity) / 3.0f;
                    
                    string lTiltString = "TiltSensitivity:Med";
                    if(lNewTiltSensitivity < lMinTiltSensitivity + lDifference)
                    {
                        lTiltString = "TiltSensitivity:Low";
                    }
                    else if(lNewTiltSensitivity > lMaxTiltSensitivity - lDifference)
                    {
                        lTiltString = "TiltSensitivity:High";
                    }
                    IPSP.GetIPSP().LogEAServer(lOptionsLogID, LOG_CATEGORY_UIUX, "Options Menu", LOG_CATEGORY_UIUX, lTiltString);
                }
                if(Math.Abs(lInitialSfxValue - m_SfxSlider.GetNormalisedSliderPosition()) > 0.05f)
                {
                    IPSP.GetIPSP().LogEAServer(lOptionsLogID, LOG_CATEGORY_UIUX, "Options Menu", LOG_CATEGORY_UIUX, "Sound Vol. Changed");
                }
                // The music comparison uses the slider position even when the option was not
                // written because music was off.
                if(Math.Abs(lInitialMusicValue - m_MusicSlider.GetNormalisedSliderPosition()) > 0.05f)
                {
                    IPSP.GetIPSP().LogEAServer(lOptionsLogID, LOG_CATEGORY_UIUX, "Options Menu", LOG_CATEGORY_UIUX, "Music Vol. Changed");
                }
                if(Math.Abs(lInitialMasterValue - m_MasterSlider.GetNormalisedSliderPosition()) > 0.05f)
                {
                    IPSP.GetIPSP().LogEAServer(lOptionsLogID, LOG_CATEGORY_UIUX, "Options Menu", LOG_CATEGORY_UIUX, "Master Vol. Changed");
                }
            }
            
            ReturnToPreviousScreen();

            return true;
        }

        /// <summary>
        /// Asks for confirmation before resetting. The work happens in OnResetConfirm, and the
        /// prompt text has a lite variant for trial mode.
        /// </summary>
        private bool OnResetPressed()
        {
            m_PrevArrowPress = ArrowPress.ArrowPress_None;
            m_ArrowPress = ArrowPress.ArrowPress_Next;
            
            string lResetDataPromptStringID = "UI_RESET_DATA_PROMPT";
            if (SYDARO.TrialMode == true)
            {
                lResetDataPromptStringID = "UI_RESET_DATA_PROMPT_LITE";
            }

            DialogOptions lDialogOptions = new DialogOptions(TextManager.GetInstance().GetString(lResetDataPromptStringID));
            lDialogOptions.SetConfirmCallback(OnResetConfirm);
            lDialogOptions.SetDeclineCallback(OnDialogDecline);
            TransitionToDialog(lDialogOptions);
            return true;
        }

        /// <summary>
        /// Binds page 1 widgets to the page 1 layout of the current pair and seeds them from the
        /// options. Each widget is skipped when its sublayout is missing, which is how the in-game
        /// pair ends up without a language box.
        /// </summary>
        private void InitialiseOptionsPage1()
        {
            float lScreenWidth = Application.GetApplication().GetM3GView().GetWidth();
            float lScreenHeight = Application.GetApplication().GetM3GView().GetHeight();

            // Screen Options 1.
            Layout lOptionsLayout =  GetLayout((int)Screen.SCREEN_OPTIONS_PAGE1);
            if(GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE1 || GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE2)
            {
                lOptionsLayout = GetLayout((int)Screen.SCREEN_INGAME_OPTIONS_PAGE1);
            }

            //****************************** Screen 0 ******************************
            if (lOptionsLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT") != null)
            {
                lOptionsLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT").CloneReferencedLayout();
                
                m_LanguageBox.SetLayout(lOptionsLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT").GetLayout());
                
                // The order of the items defines the locale mapping used on accept: index i stands
                // for locale i + 1.
                m_LanguageBox.AddItem("UI_ENGLISH");
                m_LanguageBox.AddItem("UI_FRENCH");
                m_LanguageBox.AddItem("UI_GERMAN");
                m_LanguageBox.AddItem("UI_ITALIAN");
                m_LanguageBox.AddItem("UI_SPANISH");

                m_LanguageBox.SetUpUIEntityColour(GetCurrentLayoutEntityColour());
                
                m_LanguageBox.SetParentLayoutRect(lOptionsLayout.GetEntityRect("UI_BUTTON_LEFT_RIGHT", 0f, 0f, lScreenWidth, lScreenHeight));
                
                // The current item is seeded as locale - 1. For example, locale 3 selects index 2,
                // the third item added.
                m_LanguageBox.SetCurrentItem(Application.GetApplication().GetOptions().locale.GetValue() - 1);
            }
            
            if (lOptionsLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_FILL_1") != null)
            {               
                lOptionsLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_FILL_1").CloneReferencedLayout();
                
                m_SfxSlider.SetLayout(lOptionsLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_FILL_1").GetLayout());
                
                m_SfxSlider.SetUpUIEntityColour(GetCurrentLayoutEntityColour());
                
                m_SfxSlider.SetParentLayoutRect(lOptionsLayout.GetEntityRect("UI_BUTTON_LEFT_RIGHT_FILL_1", 0f, 0f, lScreenWidth, lScreenHeight));
                
                m_SfxSlider.SetNormalisedSliderPosition(Application.GetApplication().GetOptions().soundVolume.GetValue());
                
            }
            if (lOptionsLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_FILL_2") != null)
            {               
                lOptionsLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_FILL_2").CloneReferencedLayout();
                
                m_MusicSlider.SetLayout(lOptionsLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_FILL_2").GetLayout());
                
                // With external music the slider is disabled and greyed out instead of taking the
                // career colour. No change callback was attached in the constructor either.
                if (SYDARO.externalMusic)
                {
                    m_MusicSlider.SetDisabled(true);
                    m_MusicSlider.SetUpUIEntityColour(Color.GRAY, true);
                }
                else
                {
                    m_MusicSlider.SetUpUIEntityColour(GetCurrentLayoutEntityColour());
                }
                
                m_MusicSlider.SetParentLayoutRect(lOptionsLayout.GetEntityRect("UI_BUTTON_LEFT_RIGHT_FILL_2", 0f, 0f, lScreenWidth, lScreenHeight));

                // A disabled music setting shows the slider at 0 whatever volume is stored, which
                // is why OnAcceptPressed stores the music volume only when music is enabled.
                float lMusicVol = 0.0f;
                if(SoundManager.GetSoundManager().IsMusicEnabled())
                {
                    lMusicVol = Application.GetApplication().GetOptions().musicVolume.GetValue();
                }
                m_MusicSlider.SetNormalisedSliderPosition(lMusicVol);
            }
            if (lOptionsLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_FILL_3") != null)
            {               
                lOptionsLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_FILL_3").CloneReferencedLayout();
                
                m_MasterSlider.SetLayout(lOptionsLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_FILL_3").GetLayout());
                
                m_MasterSlider.SetUpUIEntityColour(GetCurrentLayoutEntityColour());
                
                m_MasterSlider.SetParentLayoutRect(lOptionsLayout.GetEntityRect("UI_BUTTON_LEFT_RIGHT_FILL_3", 0f, 0f, lScreenWidth, lScreenHeight));
                
                m_MasterSlider.SetNormalisedSliderPosition(Application.GetApplication().GetOptions().masterVolume.GetValue());
            }
        }

        /// <summary>
        /// Binds the page 2 toggles and tilt slider to the page 2 layout of the current pair. Each
        /// toggle is seeded with exactly one side selected, matching the stored option.
        /// </summary>
        private void InitialiseOptionsPage2()
        {
            float lScreenWidth = Application.GetApplication().GetM3GView().GetWidth();
            float lScreenHeight = Application.GetApplication().GetM3GView().GetHeight();

            // Screen Options 2.
            Layout lAssistLayout =  GetLayout((int)Screen.SCREEN_OPTIONS_PAGE2);
            if(GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE1 || GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE2)
            {
                lAssistLayout = GetLayout((int)Screen.SCREEN_INGAME_OPTIONS_PAGE2);
            }

            if (lAssistLayout.GetSubLayout("UI_BUTTON_ROUNDED_LARGE_1") != null)
            {
                lAssistLayout.GetSubLayout("UI_BUTTON_ROUNDED_LARGE_1").CloneReferencedLayout();
                m_HorizonTiltToggle.SetLayout(lAssistLayout.GetSubLayout("UI_BUTTON_ROUNDED_LARGE_1").GetLayout());
                // Toggles are coloured white, unlike the sliders and language box, which use the
                // current layout colour.
                m_HorizonTiltToggle.SetUpUIEntityColour(Color.WHITE);
                m_HorizonTiltToggle.SetParentLayoutRect(lAssistLayout.GetEntityRect("UI_BUTTON_ROUNDED_LARGE_1", 0f, 0f, lScreenWidth, lScreenHeight));
                // The page's on and off texts are handed to the toggle as its left and right down
                // entities. The other toggles pair manual with auto and mph with kph in the same
                // way.
                m_HorizonTiltToggle.SetLeftDownEntity(lAssistLayout.GetColoredEntity("TEXT_ON"));
                m_HorizonTiltToggle.SetRightDownEntity(lAssistLayout.GetColoredEntity("TEXT_OFF"));
                
                if(Application.GetApplication().GetOptions().horizonTilt.GetValue() == true)
                {
                    m_HorizonTiltToggle.SetLeftSelected(true);
                    m_HorizonTiltToggle.SetRightSelected(false);
                }
                else
                {
                    m_HorizonTiltToggle.SetLeftSelected(false);
                    m_HorizonTiltToggle.SetRightSelected(true);
                }
            }
            
            
            if (lAssistLayout.GetSubLayout("UI_BUTTON_ROUNDED_LARGE_2") != null)
            {
                lAssistLayout.GetSubLayout("UI_BUTTON_ROUNDED_LARGE_2").CloneReferencedLayout();
                m_AccelerationToggle.SetLayout(lAssistLayout.GetSubLayout("UI_BUTTON_ROUNDED_LARGE_2").GetLayout());
                m_AccelerationToggle.SetUpUIEntityColour(Color.WHITE);
                m_AccelerationToggle.SetParentLayoutRect(lAssistLayout.GetEntityRect("UI_BUTTON_ROUNDED_LARGE_2", 0f, 0f, lScreenWidth, lScreenHeight));
                m_AccelerationToggle.SetLeftDownEntity(lAssistLayout.GetColoredEntity("TEXT_MANUAL"));
                m_AccelerationToggle.SetRightDownEntity(lAssistLayout.GetColoredEntity("TEXT_AUTO"));

                if(Application.GetApplication().GetOptions().autoAccelerate.GetValue() == false)
                {
                    m_AccelerationToggle.SetLeftSelected(true);
                    m_AccelerationToggle.SetRightSelected(false);
                }
                else
                {
                    m_AccelerationToggle.SetLeftSelected(false);
                    m_AccelerationToggle.SetRightSelected(true);
                }
            }
            if (lAssistLayout.GetSubLayout("UI_BUTTON_ROUNDED_LARGE_3") != null)
            {
                lAssistLayout.GetSubLayout("UI_BUTTON_ROUNDED_LARGE_3").CloneReferencedLayout();
                m_SpeedToggle.SetLayout(lAssistLayout.GetSubLayout("UI_BUTTON_ROUNDED_LARGE_3").GetLayout());
                m_SpeedToggle.SetUpUIEntityColour(Color.WHITE);
                m_SpeedToggle.SetParentLayoutRect(lAssistLayout.GetEntityRect("UI_BUTTON_ROUNDED_LARGE_3", 0f, 0f, lScreenWidth, lScreenHeight));
                m_SpeedToggle.SetLeftDownEntity(lAssistLayout.GetColoredEntity("TEXT_MPH"));
                m_SpeedToggle.SetRightDownEntity(lAssistLayout.GetColoredEntity("TEXT_KPH"));

                if(Application.GetApplication().GetOptions().useKPH.GetValue() == false)
                {
                    m_SpeedToggle.SetLeftSelected(true);
                    m_SpeedToggle.SetRightSelected(false);
                }
                else
                {
                    m_SpeedToggle.SetLeftSelected(false);
                    m_SpeedToggle.SetRightSelected(true);
                }
            }

            if (lAssistLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_FILL") != null)
            {               
                lAssistLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_FILL").CloneReferencedLayout();
                m_TiltSensitivitySlider.SetLayout(lAssistLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_FILL").GetLayout());
                m_TiltSensitivitySlider.SetUpUIEntityColour(GetCurrentLayoutEntityColour());
                m_TiltSensitivitySlider.SetParentLayoutRect(lAssistLayout.GetEntityRect("UI_BUTTON_LEFT_RIGHT_FILL", 0f, 0f, lScreenWidth, lScreenHeight));

                // The stored sensitivity is normalised against the Tweaks minimum and maximum so
                // the slider can show it as a 0..1 position.
                float lNormalised = MathUtilities.Normalize(Tweaks.GetMinTiltSensitivity(), Tweaks.GetMaxTiltSensitivity(), Application.GetApplication().GetOptions().tiltSensitivity.GetValue());
                m_TiltSensitivitySlider.SetNormalisedSliderPosition(lNormalised);
            }
        }

        /// <summary>
        /// Toggle handlers only record the choice; nonzero means on, manual or mph. Returning true
        /// reports the press as handled.
        /// </summary>
        private bool OnHorizonTiltPressed(int enabled)
        {
            m_HorizonTilt = !(enabled == 0);
            return true;
        }

        private bool OnAccelPressed(int manual)
        {
            m_ManualAcceleration = !(manual == 0);
            return true;
        }

        private bool OnSpeedPressed(int mph)
        {
            m_Mph = !(mph == 0);
            return true;
        }

        /// <summary>
        /// Keeps the previous direction before storing the new one, so InitializeAnimations can see
        /// when the player reversed direction and invert the stagger.
        /// </summary>
        private bool OnArrowPressed(int arrowPress)
        {
            m_PrevArrowPress = m_ArrowPress;
            m_ArrowPress = (ArrowPress)arrowPress;

            Screen lOptionPages = Screen.SCREEN_OPTIONS_PAGE1;
            Screen lOptionPages2 = Screen.SCREEN_OPTIONS_PAGE2;

            if(GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE1 || GetCurrentScreen() == (int)Screen.SCREEN_INGAME_OPTIONS_PAGE2)
            {
                lOptionPages = Screen.SCREEN_INGAME_OPTIONS_PAGE1;
                lOptionPages2 = Screen.SCREEN_INGAME_OPTIONS_PAGE2;
            }
            // With only two pages, either arrow goes to the other page of the same pair. The arrow
            // only changes the animation direction.
            if(GetCurrentScreen() == (int)lOptionPages)
            {
                TransitionToScreen((int)lOptionPages2);
            }
            else if(GetCurrentScreen() == (int)lOptionPages2)
            {
                TransitionToScreen((int)lOptionPages);
            }

            return true;
        }

        private void OnResetConfirm()
        {
            Application.GetApplication().GetProgressionManager().GetSelectedCar(CareerType.CareerType_Cop);
            Application.GetApplication().GetProgressionManager().GetSelectedCar(CareerType.CareerType_Racer);

            // The save game is reset with the arguments true and false.
            Application.GetApplication().GetSaveGame().Reset(true, false);

            Application.GetApplication().GetProgressionManager().GetSelectedCar(CareerType.CareerType_Cop);
            Application.GetApplication().GetProgressionManager().GetSelectedCar(CareerType.CareerType_Racer);

            // The restart is deferred: the fade runs first, and OnLayoutUpdate rebuilds the stack
            // once FadeFinished reports true.
            m_FadeLayer.FadeOut();
            m_RestartGame = true;
        }

        private void OnTutorialConfirm()
        {
            // The tutorial flag is set before the tutorial starts for the Cop career, and this
            // layer then transitions out and removes itself.
            Application.GetApplication().GetOptions().playTutorial = true;
            Application.GetApplication().StartTutorial(CareerType.CareerType_Cop);
            TransitionAndRemove();
        }

        /// <summary>
        /// Shared decline handler for the reset and tutorial prompts; it leaves the options and
        /// save data untouched.
        /// </summary>
        private void OnDialogDecline()
        {

        }

        /// <summary>
        /// Only the current direction is set to Next; the previous direction is kept.
        /// </summary>
        private bool OnTutorialPressed()
        {
            m_ArrowPress = ArrowPress.ArrowPress_Next;
            DialogOptions dialogOptions = new DialogOptions(TextManager.GetInstance().GetString("UI_TUTORIAL_PROMPT"));
            dialogOptions.SetConfirmCallback(OnTutorialConfirm);
            dialogOptions.SetDeclineCallback(OnDialogDecline);
            TransitionToDialog(dialogOptions);
            return true;
        }
    }
}
