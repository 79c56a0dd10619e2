/*
 * Runs the in-race pause overlay: creating the layer pauses the race, clears driving touch input
 * and fades in-game and cinematic sound to silence. During layout setup it registers a resume
 * button and, from the radial icon layout, buttons for options, help, restart and quit, then
 * builds a RadialMenu whose items follow the same tutorial rules. Input reaches the radial menu
 * only on the PAUSE screen once it is active, and a release the menu does not take resumes the
 * race. Restart, quit and tutorial skip each go through a confirmation dialog; m_Restarting tells
 * the removal step whether to unpause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using cynovik;
using cynovik.app;
using cynovik.layout;




namespace sydaro.ui
{
    public class PauseLayoutLayer : LayoutLayer
    {
        /// <summary>
        /// Null until CreateRadialMenu finds both the radial layout and a local driver; drawing and
        /// event handling check for null before using it.
        /// </summary>
        private RadialMenu m_RadialMenu; // display menu in race
        /// <summary>
        /// Set only by OnRestartConfirm, just before the layer removes itself, so
        /// OnRemovedTransition can leave the race paused and the in-game sound muted while the
        /// restart runs.
        /// </summary>
        private bool m_Restarting;

        public PauseLayoutLayer(int initialScreen)
            : base(initialScreen)
        {
            m_RadialMenu = null;
            m_Restarting = false;

            // Pausing happens at construction, so the race stops and sound fades out as soon as
            // the layer exists, before any transition plays.
            PauseGame(true);
        }

        /// <summary>
        /// The base handler always runs first; the radial menu then sees input only while the
        /// screen is ACTIVE, the current screen is PAUSE and no button-select animation is playing.
        /// The method returns true on every path.
        /// </summary>
        public override bool OnLayoutEvent(Event event_)
        {
            base.OnLayoutEvent(event_);
            if (GetCurrentScreenState() != (int)ScreenState.SCREENSTATE_ACTIVE)
            {
                // no input, wait till the screen is active

            }
            else
            {
                // switch thru the screens
                switch (GetCurrentScreen())
                {
                    case LayoutLayerFactory.PAUSE:

                        // check for ok button on radial menu
                        if (m_RadialMenu != null && !m_RadialMenu.IsButtonSelectAnimationPlaying() && GetCurrentScreen() == LayoutLayerFactory.PAUSE)
                        {
                            // When the radial menu does not handle the event, a pointer release
                            // anywhere else acts as the resume button.
                            if (!m_RadialMenu.OnEvent(event_))
                            {
                                if (event_.GetType() == (int)Event.CoreEventType.POINTER_RELEASE)
                                {
                                    OnResumePressed();
                                }

                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            return true;
        }

        public override bool OnLayoutUpdate(Timestep timestep)
        {
            base.OnLayoutUpdate(timestep);

            return true;
        }

        public override void OnDraw(SpriteGraphics sg)
        {
            base.OnDraw(sg);
            // The menu is drawn on top of the base layout only while the layer is enabled and the
            // menu exists.
            if (GetEnabled() && m_RadialMenu != null)
            {
                m_RadialMenu.Draw(sg);
            }
        }

        // transition to the first screen
        protected override void OnTransitionIn()
        {
            base.OnTransitionIn();

            // The radial menu runs its own entry animation alongside the layout's; the title is
            // set only when entering on the PAUSE screen.
            m_RadialMenu.InitTransitionIn();
            if (GetCurrentScreen() == LayoutLayerFactory.PAUSE)
            {
                // language service, UI_PAUSED = Paused
                UpdateTitle("UI_PAUSED");
            }
        }

        // transition from the last screen
        protected override void OnTransitionOut()
        {
            base.OnTransitionOut();

            // Starts the radial menu's exit animation so it leaves together with the layout.
            m_RadialMenu.InitTransitionOut();
        }


        protected override void InitializeInputCallbacksOnLayouts()
        {
            Application theApp = Application.GetApplication();
            // Being in the tutorial intro counts as being in the tutorial; CreateRadialMenu works
            // out the same two flags again the same way.
            bool inTutorial = theApp.GetRaceLayer().GetRaceComponent().IsInTutorial() || theApp.GetRaceLayer().GetRaceComponent().IsInTutorialIntro();
            bool tutorialComplete = theApp.GetProgressionManager().IsTutorialComplete();

            // resume text button
            AddButton(
                new LayoutButton(GetCurrentLayout(), "HLP_PAUSE", new LayoutButtonTapCallback(this.OnResumePressed), sydaro.sound.SoundLoader.GetUISoundBack()));

            // Buttons are placed on the radial icon regions so taps on those icons reach the same
            // callbacks; if the layout is missing, resume is the only button.
            cynovik.layout.Layout layout = cynovik.layout.LayoutData.GetInstance().GetLayout("UI_RADIAL_BUTTON");
            if (null != layout)
            {
                // add timer button callbacks
                AddButton(new LayoutButton(layout.GetImageRegion("ICON_OPTIONS"), new LayoutButtonTapCallback(this.OnOptionsPressed)));
                AddButton(new LayoutButton(layout.GetImageRegion("ICON_HELP"), new LayoutButtonTapCallback(this.OnHelpPressed)));

                // Restart is not offered during the tutorial. The quit slot skips the tutorial
                // only while in it and not yet complete; for example, replaying a completed
                // tutorial shows no restart and the normal quit.
                if (!inTutorial )
                {
                    AddButton(new LayoutButton(layout.GetImageRegion("ICON_RESTART"), new LayoutButtonTapCallback(this.OnRestartPressed), sydaro.sound.SoundLoader.GetUISoundPopup()));
                }

                if ( inTutorial && !tutorialComplete )
                {
                    AddButton(new LayoutButton(layout.GetImageRegion("ICON_QUIT"), new LayoutButtonTapCallback(this.OnSkipTutorialPressed), sydaro.sound.SoundLoader.GetUISoundPopup()));
                }
                else
                {
                    AddButton(new LayoutButton(layout.GetImageRegion("ICON_QUIT"), new LayoutButtonTapCallback(this.OnQuitPressed), sydaro.sound.SoundLoader.GetUISoundPopup()));                
                }
            }

            // create radial menu
            if (Application.GetApplication().GetRaceLayer() != null && Application.GetApplication().GetRaceLayer().GetRaceComponent() != null && Application.GetApplication().GetRaceLayer().GetRaceComponent().GetLocalDriver() != null)
            {
                // The menu is tinted with the cop or racer UI colour of the local driver; without
                // a race layer, race component or local driver no menu is built.
                if (Application.GetApplication().GetRaceLayer().GetRaceComponent().GetLocalDriver().IsCop())
                {
                    this.CreateRadialMenu(LayoutLayerFactory.GetInstance().GetCopUIEntityColour());
                }
                else
                {
                    this.CreateRadialMenu(LayoutLayerFactory.GetInstance().GetRacerUIEntityColour());
                }
           
            }


            // Hides the multiplayer opponent info entity while paused.
            GetCurrentLayout().SetEntityVisible("HUD_PAUSE_MULTIPLAYER", false);   // ie, no opponents info box
        }

        protected override void CreateAnimations()
        {
            base.CreateAnimations();

            // The animated entities are given the full view rectangle as bounds.
            float width = Application.GetApplication().GetM3GView().GetWidth();
            float height = Application.GetApplication().GetM3GView().GetHeight();
            FloatRectangle bounds = new FloatRectangle(0.0f, 0.0f, width, height);

            Layout l = GetLayout(LayoutLayerFactory.PAUSE);

            CreateAnimatedEntity(l.GetEntity("BTN_PLAY"), bounds, LayoutLayerFactory.PAUSE);
            CreateAnimatedEntity(l.GetEntity("BTN_PLAY_BG"), bounds, LayoutLayerFactory.PAUSE);
            CreateAnimatedEntity(l.GetEntity("HUD_VIGNETTE"), bounds, LayoutLayerFactory.PAUSE);
        }

        protected override void InitializeAnimations()
        {
            base.InitializeAnimations();

            // The shared animations are set up first; the three pause entities then get only an
            // alpha fade.
            InitializeCommonAnimations(true, (ScreenState)GetCurrentScreenState());

            Layout gameLayout = GetCurrentLayout();

            TransitionFlags alphaFadeFlag = TransitionFlags.TRANSITIONFLAG_NONE;
            // The fade follows the screen state: ANIMATEIN fades in, ANIMATEOUT fades out, and any
            // other state, such as ACTIVE, gets no fade.
            if (GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_ANIMATEIN)
            {
                alphaFadeFlag = TransitionFlags.ALPHA_FADEIN;
            }
            else if (GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_ANIMATEOUT)
            {
                alphaFadeFlag = TransitionFlags.ALPHA_FADEOUT;
            }

            AnimateEntity(gameLayout.GetEntity("BTN_PLAY"), TransitionType.TRANSITIONTYPE_NONE, alphaFadeFlag, 0.0f);
            AnimateEntity(gameLayout.GetEntity("BTN_PLAY_BG"), TransitionType.TRANSITIONTYPE_NONE, alphaFadeFlag, 0.0f);
            AnimateEntity(gameLayout.GetEntity("HUD_VIGNETTE"), TransitionType.TRANSITIONTYPE_NONE, alphaFadeFlag, 0.0f);
        }



        protected override void UpdateCurrentScreen(Timestep timestep)
        {
            base.UpdateCurrentScreen(timestep);

            // The play button's alpha follows the radial menu's glow on every update, so both
            // pulse together.
            GetCurrentLayout().SetColoredEntityAlpha("BTN_PLAY", m_RadialMenu.GetGlowAlpha());

            // update radial menu
            if (m_RadialMenu != null)
            {
                m_RadialMenu.Update(timestep);
            }
        }

        // pointer event handlers
        protected override void OnPointerPress(PointerPressEvent e)
        {
        }

        /// <summary>
        /// These pointer hooks are left empty in this layer; pause input is handled in
        /// OnLayoutEvent.
        /// </summary>
        protected override void OnPointerMove(PointerMoveEvent e)
        {

        }

        protected override void OnPointerRelease(PointerReleaseEvent e)
        {
        }


        /// <summary>
        /// Runs when the layer finishes leaving. Without auto-accelerate, the driving input is put
        /// back into manual control.
        /// </summary>
        protected override void OnRemovedTransition()
        {
            if (!Application.GetApplication().GetOptions().autoAccelerate.GetValue())
            {
                Application.GetApplication().GetRaceLayer().GetDrivingPointerInputLayer().ManualControlSet();
            }

            // During a restart the race stays paused and in-game sound stays muted. Otherwise the
            // race resumes and in-game sound fades back to full volume 1.0.
            if (!m_Restarting)
            {
                PauseGame(false);
                sydaro.sound.SoundManager.GetSoundManager().StartCategoryFade("sounds/in_game", sydaro.sound.SoundManager.FadeSpeed.Fast, 1.0f);
            }

            // Cinematic voice comes back to half volume 0.5 in every case, including a restart.
            sydaro.sound.SoundManager.GetSoundManager().StartCategoryFade("sounds/vo_cinematic", sydaro.sound.SoundManager.FadeSpeed.Fast, 0.5f);      
        }


        // unlocks
        protected override void UpdateCheckUnlocks()
        {
        }



        // create a radial menu
        private void CreateRadialMenu(Color color)
        {
            // Items are built in a fixed order: options at 0, help at 1, restart at 2 when
            // offered, and quit or skip tutorial last. Help is therefore always at index 1, which
            // is what the return-from-help selection relies on.
            Layout layout = LayoutData.GetInstance().GetLayout("UI_RADIAL_BUTTON");
            if (layout != null)
            {
                List<RadialMenuItem> items = new List<RadialMenuItem>();

                Application theApp = Application.GetApplication();

                bool inTutorial = 
                    theApp.GetRaceLayer().GetRaceComponent().IsInTutorial() || theApp.GetRaceLayer().GetRaceComponent().IsInTutorialIntro();
                bool tutorialComplete = theApp.GetProgressionManager().IsTutorialComplete();

                items.Add(new RadialMenuItem(layout.GetImageRegion("ICON_OPTIONS"), "UI_OPTIONS", sydaro.sound.SoundLoader.GetUISoundSelect()));
                items.Add(new RadialMenuItem(layout.GetImageRegion("ICON_HELP"), "UI_HELP", sydaro.sound.SoundLoader.GetUISoundSelect()));

                if (!inTutorial )
                {
                    items.Add(new RadialMenuItem(layout.GetImageRegion("ICON_RESTART"), "UI_RESTART", sydaro.sound.SoundLoader.GetUISoundSelect()));
                }

                if ( inTutorial && !tutorialComplete )
                {
                    items.Add(new RadialMenuItem(layout.GetImageRegion("ICON_QUIT"), "UI_SKIP_TUTORIAL", sydaro.sound.SoundLoader.GetUISoundSelect()));
                }
                else
                {
                    items.Add(new RadialMenuItem(layout.GetImageRegion("ICON_QUIT"), "UI_QUIT", sydaro.sound.SoundLoader.GetUISoundSelect()));
                }
             
                TexturePack pack = GetCurrentTexturePack();

                // don't need raceComponent here since we're not using a racecomponent to measure anything
                
                m_RadialMenu = new RadialMenu("UI_RADIAL_MENU", pack, items, color, false);

                // Coming back from the help screen, index 1 puts the cursor on Help, the item that
                // was used to leave.
                if( LayoutLayerFactory.GetInstance().GetPreviousScreen() == LayoutLayerFactory.HELP )
                {
                    // coming back from help, select the help item
                    m_RadialMenu.SetCurrentItemIndex(1);
                }
            }
        }

        private bool OnOptionsPressed()
        {
            TransitionToScreen(LayoutLayerFactory.OPTIONS);
            return true;
        }

        /// <summary>
        /// Only opens a dialog; restarting happens in OnRestartConfirm if the player confirms, and
        /// declining just closes the dialog.
        /// </summary>
        private bool OnRestartPressed()
        {
            DialogOptions dialog = new DialogOptions(cynovik.TextManager.GetInstance().GetString("UI_RESTART_RACE_PROMPT"), true);
            dialog.SetConfirmCallback(OnRestartConfirm);
            dialog.SetDeclineCallback(OnDialogDecline);
            TransitionToDialog(dialog);
            return true;
        }

        private void OnRestartConfirm()
        {
            // With no race layer, confirming does nothing and the pause layer stays.
            if (Application.GetApplication().GetRaceLayer() != null)
            {
                Application.GetApplication().GetRaceLayer().BeginRestart();
                // The flag must be set before TransitionAndRemove, because the removal step reads
                // it to decide whether to unpause.
                m_Restarting = true;
                TransitionAndRemove();
            }
        }

        private void OnDialogDecline()
        {
            // do nothing
        }

        /// <summary>
        /// Like restart, quitting only opens a confirm dialog; OnQuitConfirm does the work.
        /// </summary>
        private bool OnQuitPressed()
        {
            DialogOptions dialog = new DialogOptions(cynovik.TextManager.GetInstance().GetString("UI_QUIT_RACE_PROMPT_ALT2"), true);
            dialog.SetConfirmCallback(OnQuitConfirm);
            dialog.SetDeclineCallback(OnDialogDecline);
            TransitionToDialog(dialog);
            return true;
        }

        /// <summary>
        /// Before leaving it clears special objects, resets achievements and turns tutorial play
        /// off, then picks a main-menu screen.
        /// </summary>
        private void OnQuitConfirm()
        {
            Application app = Application.GetApplication();

            sydaro.layers.RaceLayer raceLayer = app.GetRaceLayer();

            app.GetSpecialObjectManager().Clear();
            app.GetAchievements().Reset();
            app.GetOptions().playTutorial = false;

            // default is to go back to main menu root
            int mainMenuScreen = 3;

            // Each later check overrides the earlier ones, so the last true condition wins; for
            // example, an autolog event in trial mode ends on CAREERMODESELECT.
            if (app.InAutologEvent())
            {
                // autolog events go back to the autolog screen
                mainMenuScreen = sydaro.mainmenu.MainMenuLayer.AUTOLOG;
            }

            // first go to showroom to see the unlocked car
            if (app.GetOptions().firstPlayFlow)
            {
                mainMenuScreen = 2;
            }


            // if you are in trial mode you return to career mode selection screen from a race
            if (tallavo.SYDARO.TrialMode)
            {
                mainMenuScreen = sydaro.mainmenu.MainMenuLayer.CAREERMODESELECT;
            }


            // anything that got unlocked we have to go to the showroom fist
            if (app.GetProgressionManager().HasNewUnlocks(sydaro.gamedata.ProgressionType.ProgressionType.ProgressionType_Car))
            {
                ReturnToShowroom();
            }
            else
            {
                DoQuit(mainMenuScreen);
            }

            // post critical telemetry event
            raceLayer.PostTelemetryEventQuit();
        }

        private bool OnHelpPressed()
        {
            TransitionToScreen(LayoutLayerFactory.HELP);
            return true;
        }

        /// <summary>
        /// Only offered while in the tutorial and it is not yet complete; confirming leads to
        /// OnSkipTutorialConfirmed.
        /// </summary>
        private bool OnSkipTutorialPressed()
        {
            DialogOptions dialog = new DialogOptions(cynovik.TextManager.GetInstance().GetString("UI_SKIP_TUTORIAL_PROMPT"), true);
            dialog.SetConfirmCallback(OnSkipTutorialConfirmed);
            dialog.SetDeclineCallback(OnDialogDecline);
            TransitionToDialog(dialog);
            return true;
        }

        /// <summary>
        /// Marks the tutorial complete and saves before leaving, so the skip is stored even if
        /// nothing later in this method runs.
        /// </summary>
        private void OnSkipTutorialConfirmed()
        {
            Application app = Application.GetApplication();
            // clear Special Object tutorial flags
            app.GetSpecialObjectManager().Clear();
            app.GetAchievements().Reset();
            app.GetOptions().playTutorial = false;
            app.GetProgressionManager().SetTutorialComplete(true);
            app.GetSaveGame().Save();

            // The exit screen depends on where the tutorial was started; for any other value no
            // quit is started here and the layer stays.
            switch (MainMenuLayoutLayer.m_TutorialCalledFromWhere)
            {
                case (int)MainMenuLayoutLayer.AutoLogEvents.CALLEDFROMEVENT:
                    DoQuit(sydaro.mainmenu.MainMenuLayer.EVENTSELECT);
                    break;
                case (int)MainMenuLayoutLayer.AutoLogEvents.CALLEDFROMAUTOLOGLIST:
                    DoQuit(2);
                    break;
                case (int)MainMenuLayoutLayer.AutoLogEvents.CALLEDFROMTOURNAMENTLIST:
                    DoQuit(sydaro.mainmenu.MainMenuLayer.TOURNAMENTS);
                    break;
                default:
                    break;
            }

            // Reads the local driver after the quit has begun, to choose the track name that is
            // logged.
            bool isCop = app.GetRaceLayer().GetRaceComponent().GetLocalDriver().IsCop();
            string tutorialTrack = isCop ? "Cop Tutorial Track" : "Racer Tutorial Track";

            // until trial directory does not exist lets skip it
            if (!tallavo.SYDARO.TrialMode)
            {
                cynovik.ipsp.IPSP.GetIPSP().LogEAServer(30033, 0x0F, tutorialTrack);		// Log gameflow tutorial skipped
            }
        }

        /// <summary>
        /// Resuming removes the layer; since m_Restarting is false, OnRemovedTransition then
        /// unpauses and restores sound.
        /// </summary>
        private bool OnResumePressed()
        {
            TransitionAndRemove();
            return true;
        }

        /// <summary>
        /// Unpausing here only clears the race layer's pause flag; restoring sound is left to
        /// OnRemovedTransition.
        /// </summary>
        private void PauseGame(bool pause)
        {
            Application theApp = Application.GetApplication();

            sydaro.layers.RaceLayer layer = theApp.GetRaceLayer();
            
            if (layer != null)
            {
                layer.SetPaused(pause);
            }
            
            // Driving pointer input is reset on pause so touches held when the pause began do not
            // stay active afterwards.
            if (pause)
            {
                // if we're paused, we have to clear out the pointer layer inputs
                if (layer != null)
                {
                    layer.GetDrivingPointerInputLayer().Reset();
                }
        
                sydaro.sound.SoundManager.GetSoundManager().StartCategoryFade("sounds/in_game", sydaro.sound.SoundManager.FadeSpeed.Fast, 0.0f);
                sydaro.sound.SoundManager.GetSoundManager().StartCategoryFade("sounds/vo_cinematic", sydaro.sound.SoundManager.FadeSpeed.Fast, 0.0f);
            }

        }

        /// <summary>
        /// Builds a loading screen for the chosen main-menu screen and fades to it through a fade
        /// layer pushed on the application's layer stack, then marks this layer to be destroyed.
        /// </summary>
        private void DoQuit(int mainMenuScreen)
        {
            sydaro.mainmenu.MainMenuLoaderTask task = new sydaro.mainmenu.MainMenuLoaderTask(mainMenuScreen);
            sydaro.layers.LoadingScreenLayer loadingLayer = new sydaro.layers.LoadingScreenLayer(task, true);

            sydaro.layers.FadeLayer fadeLayer = new sydaro.layers.FadeLayer();
            Application.GetApplication().GetLayerStack().Push(fadeLayer);
            fadeLayer.StartFade(loadingLayer, true);
            sydaro.sound.SoundManager.GetSoundManager().StartCategoryFade("sounds/vo_cinematic", sydaro.sound.SoundManager.FadeSpeed.Fast, 0.5f);      

            // go into remove and destroy mode
            TransitionToScreenState((int)ScreenState.SCREENSTATE_TOBEDESTROYED);
        }

        /// <summary>
        /// After clearing the factory's screen stack it records MENUROOT, then quick race or
        /// TIERSELECT, then the event-select screen for the event's tier when known, and EVENTLIST,
        /// so the menu history ends at the event list. It then fades to a showroom loading screen
        /// the same way DoQuit fades to the menu.
        /// </summary>
        private void ReturnToShowroom()
        {
            LayoutLayerFactory factory = LayoutLayerFactory.GetInstance();

            factory.ClearScreenStack();

            Application theApp = Application.GetApplication();

            string eventId = theApp.GetProgressionManager().GetSelectedEventID();

            sydaro.event_.description.RaceDescriptionComponent raceDescription = theApp.GetGameDescription().GetRaceDescription(eventId);

            factory.ChangedToScreen(sydaro.mainmenu.MainMenuLayer.MENUROOT);

            

            // update what parts of the main menu are available
            if ((Application.GetApplication().GetQuickRaceEventsDescription().IsActive() && !tallavo.SYDARO.TrialMode)){
                factory.ChangedToScreen((int)Screen.SCREEN_QUICK_RACE);
            }
            else
            {
                factory.ChangedToScreen(sydaro.mainmenu.MainMenuLayer.TIERSELECT);
            }

            // Check the event type by what is was called from
            sydaro.gamedata.CareerType.CareerType careerType;
            // A missing race description is treated as a racer event.
            if (raceDescription != null && raceDescription.IsCopEvent())
            {
                careerType = sydaro.gamedata.CareerType.CareerType.CareerType_Cop;
            }                    
            else
            {
                careerType = sydaro.gamedata.CareerType.CareerType.CareerType_Racer;
            }

            // it will be the parent tier of the event to get us to the right list of events
            if (raceDescription != null)
            {
                // The event-select screen needs the tier's index within the career, taken from the
                // event's parent tier; with no description this step is skipped and EVENTLIST
                // follows MENUROOT and the tier or quick-race screen directly.
                factory.ChangedToScreen(sydaro.mainmenu.MainMenuLayer.GetEventSelectScreen(theApp.GetProgressionManager().GetTierIndexInCareer(raceDescription.GetParentTier().GetTierID()), careerType));  // tier list
            }
            factory.ChangedToScreen(sydaro.mainmenu.MainMenuLayer.EVENTLIST);

            // switch screen stack to show the showroom
            sydaro.showroom.ShowroomLoaderTask task = new sydaro.showroom.ShowroomLoaderTask(0);
            sydaro.layers.LoadingScreenLayer loadingLayer = new sydaro.layers.LoadingScreenLayer(task, true);

            sydaro.layers.FadeLayer fadeLayer = new sydaro.layers.FadeLayer();
            Application.GetApplication().GetLayerStack().Push(fadeLayer);
            fadeLayer.StartFade(loadingLayer, true);
            sydaro.sound.SoundManager.GetSoundManager().StartCategoryFade("sounds/vo_cinematic", sydaro.sound.SoundManager.FadeSpeed.Fast, 0.5f);      

            // go into remove and destroy mode
            TransitionToScreenState((int)ScreenState.SCREENSTATE_TOBEDESTROYED);
        }

    }

}
