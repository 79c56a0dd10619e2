/*
 * Layout layer that runs two screens: a vertically scrolling credits screen and a game complete
 * screen. The credits text is built from two localized strings, and Finished is called when the
 * scroll ends. The game complete screen waits for a tap through TapToContinue while it spins the
 * cop and racer disc backings off one looping angle. Finished picks the next destination: the game
 * complete screen, the showroom when new cars are unlocked, the main menu screen, or a fade into a
 * newly loaded main menu.
 */
using System.Text;

using cynovik;
using cynovik.app;
using cynovik.layout;
using cynovik.math;
using sydaro.gamedata;
using CareerType = sydaro.gamedata.CareerType;
using ProgressionType = sydaro.gamedata.ProgressionType;

namespace sydaro.ui
{
	public class CreditsLayoutLayer:LayoutLayer
	{		
		private AbstractText m_Text;
		/// <summary>
		/// Shared rotation in radians for both game complete discs; it sweeps from 0 to -2π and
		/// restarts whenever it finishes.
		/// </summary>
		private InterpolatorFloat m_DiscAngle;
		/// <summary>
		/// Stars spin at five times and numbers at three times the base angle; at a base angle of
		/// -π/2 the stars sit at -5π/2 and the numbers at -3π/2.
		/// </summary>
		private float m_DiscStarsMultiplier;
		private float m_DiscNumbersMultiplier;
		private TapToContinue m_TapToContinue;

		public CreditsLayoutLayer(int initialScreen):base(initialScreen)
		{
			m_Text = null;
			m_TapToContinue = null;
			m_DiscStarsMultiplier = 5.0f;
			m_DiscNumbersMultiplier = 3.0f;

			m_DiscAngle = new InterpolatorFloat(0.0f);
		}
		#region LayoutLayer

		public override bool OnLayoutEvent(Event event_)
		{
			// Base handling runs first for every event; this layer then always returns false,
			// whether or not the tap was consumed.
			base.OnLayoutEvent(event_);
			
			// Only accept tap events while the game complete screen is active
			if(     GetCurrentScreen() == (int)Screen.SCREEN_GAMECOMPLETE 
				&&	GetCurrentScreenState() == (int)ScreenState.LAYOUT_STATE_ACTIVE)
			{
				// A tap that TapToContinue reports as handled ends the game complete screen
				// through Finished.
				if (m_TapToContinue != null && m_TapToContinue.OnEvent(event_)) 
				{
					Finished();
				}
			}

			return false;
		}

		public override void OnConstruction()
		{
			// Built from the TAP_TO_CONTINUE entity of the game complete layout before
			// base.OnConstruction runs; event and update code still check it for null.
			m_TapToContinue = new TapToContinue(	GetLayout((int)Screen.SCREEN_GAMECOMPLETE)
												.GetColoredEntity("TAP_TO_CONTINUE"));
			base.OnConstruction();
		}

		public override void OnDraw(SpriteGraphics sg)
		{
			base.OnDraw(sg);
		}

		protected override void OnTransitionIn()
		{
			base.OnTransitionIn();
		}
		
        protected override void OnTransitionOut()
		{
			base.OnTransitionOut();
		}

		protected override void InitializeInputCallbacksOnLayouts()
		{
			// Only the credits screen gets set up here; a missing layout or CREDITS entity leaves
			// m_Text null, so the scroll-end check never fires.
			Layout layout = GetLayout((int)Screen.SCREEN_CREDITS_SCROLL);
			if (layout != null)
			{
				m_Text = layout.GetTextEntity("CREDITS");
				if (m_Text != null)
				{
                    m_Text.SetScrollMode(AbstractText.ScrollMode.SCROLLMODE_VERTICAL);

					string Credits_String = TextManager.GetInstance().GetString("UI_CREDITS_TEXT_1") + "\n"
											+ TextManager.GetInstance().GetString("UI_CREDITS_TEXT_2");

					layout.SetMutableText("CREDITS", Credits_String);
					// Scrolling is reset after the text is replaced, so the scroll starts over for
					// the new contents.
					m_Text.ResetScrolling();
				}
			}
		}

		protected override void CreateAnimations()
		{
			base.CreateAnimations();

			// Setup animations
			float screenWidth = Application.GetApplication().GetM3GView().GetWidth();
			float screenHeight = Application.GetApplication().GetM3GView().GetHeight();
			FloatRectangle sceneRect = new FloatRectangle(0, 0, screenWidth, screenHeight);

			Layout layout = GetLayout((int)Screen.SCREEN_CREDITS_SCROLL);
			CreateAnimatedEntity(layout.GetEntity("IM_LOGO"), sceneRect, (int)Screen.SCREEN_CREDITS_SCROLL);
			CreateAnimatedEntity(layout.GetEntity("CREDITS"), sceneRect, (int)Screen.SCREEN_CREDITS_SCROLL);

			// Game Complete
			layout = GetLayout((int)Screen.SCREEN_GAMECOMPLETE);

			// Setup Backings
			SubLayout copSubLayout = layout.GetSubLayout("DISC_COP_HUD");
			// The cop disc sublayout and its nested UI_DISC_BG_HUD are cloned before their inner
			// entities are fetched and registered; the racer disc sublayout is registered without
			// cloning.
			copSubLayout.CloneReferencedLayout();
			copSubLayout.GetLayout().GetSubLayout("UI_DISC_BG_HUD").CloneReferencedLayout();

			CreateAnimatedEntity(layout.GetEntity("TXT_CONGRATULATIONS"), sceneRect, (int)Screen.SCREEN_GAMECOMPLETE);
			CreateAnimatedEntity(layout.GetEntity("HEADING"), sceneRect, (int)Screen.SCREEN_GAMECOMPLETE);
			CreateAnimatedEntity(layout.GetEntity("BG_HEADING"), sceneRect, (int)Screen.SCREEN_GAMECOMPLETE);
			CreateAnimatedEntity(layout.GetEntity("BG_TAP_TO_CONTINUE"), sceneRect, (int)Screen.SCREEN_GAMECOMPLETE);

			CreateAnimatedEntity(layout.GetEntity("DISC_COP_HUD"), sceneRect, (int)Screen.SCREEN_GAMECOMPLETE);
			CreateAnimatedEntity(copSubLayout.GetLayout().GetEntity("DISC_STARS_HUD"), sceneRect, (int)Screen.SCREEN_GAMECOMPLETE);
			CreateAnimatedEntity(copSubLayout.GetLayout().GetEntity("DISC_LOGO"), sceneRect, (int)Screen.SCREEN_GAMECOMPLETE);
			CreateAnimatedEntity(copSubLayout.GetLayout().GetEntity("DISC_BG"), sceneRect, (int)Screen.SCREEN_GAMECOMPLETE);
			CreateAnimatedEntity(copSubLayout.GetLayout().GetEntity("UI_DISC_BG_HUD"), sceneRect, (int)Screen.SCREEN_GAMECOMPLETE);

			CreateAnimatedEntity(layout.GetEntity("DISC_RACER_HUD"), sceneRect, (int)Screen.SCREEN_GAMECOMPLETE);
			SubLayout racerSubLayout = layout.GetSubLayout("DISC_RACER_HUD");
			CreateAnimatedEntity(racerSubLayout.GetLayout().GetEntity("DISC_NUMBERS"), sceneRect, (int)Screen.SCREEN_GAMECOMPLETE);
			CreateAnimatedEntity(racerSubLayout.GetLayout().GetEntity("DISC_LOGO"), sceneRect, (int)Screen.SCREEN_GAMECOMPLETE);
			CreateAnimatedEntity(racerSubLayout.GetLayout().GetEntity("DISC_BG"), sceneRect, (int)Screen.SCREEN_GAMECOMPLETE);
			CreateAnimatedEntity(racerSubLayout.GetLayout().GetEntity("UI_DISC_BG_HUD"), sceneRect, (int)Screen.SCREEN_GAMECOMPLETE);
		}

		protected override void InitializeAnimations()
		{
			base.InitializeAnimations();
			InitializeCommonAnimations(true, (ScreenState)GetCurrentScreenState());

			Layout layout = GetCurrentLayout();
			// Fades follow the screen state: fade in while transitioning in, fade out while
			// transitioning out, none otherwise. The disc HUDs slide in from the left and right,
			// and when leaving they slide out to the left and right.
			TransitionFlags flags = TransitionFlags.TRANSITIONFLAG_NONE;

			TransitionType copBGDiscHUDTransitionIn  = TransitionType.FROM_LEFT;
			TransitionType RacerBGDiscHUDTransitionIn = TransitionType.FROM_RIGHT;

			if (GetCurrentScreenState() == (int)ScreenState.LAYOUT_STATE_TRANSITIONIN)
			{
				flags = TransitionFlags.ALPHA_FADEIN;
			}
			else if (GetCurrentScreenState() == (int)ScreenState.LAYOUT_STATE_TRANSITIONOUT)
			{
				flags = TransitionFlags.ALPHA_FADEOUT;

				copBGDiscHUDTransitionIn  = TransitionType.TO_LEFT;
				RacerBGDiscHUDTransitionIn = TransitionType.TO_RIGHT;
			}

			if (GetCurrentScreen() == (int)Screen.SCREEN_CREDITS_SCROLL)
			{
				AnimateEntity(layout.GetEntity("IM_LOGO"), TransitionType.TRANSITIONTYPE_NONE, flags, 0.0f);
				AnimateEntity(layout.GetEntity("CREDITS"), TransitionType.TRANSITIONTYPE_NONE, flags, 0.0f);
				AnimateEntity(layout.GetEntity("BG"), TransitionType.TRANSITIONTYPE_NONE, flags, 0.0f);
			}
			else if (GetCurrentScreen() == (int)Screen.SCREEN_GAMECOMPLETE)
			{
				// Game complete entities share the base class's minimum initial delay; the disc
				// HUDs move but get no fade flag.
				float delay = GetMinInitialDelay();
				AnimateEntity(layout.GetEntity("TXT_CONGRATULATIONS"), TransitionType.TRANSITIONTYPE_NONE, flags, delay);
				AnimateEntity(layout.GetEntity("HEADING"), TransitionType.TRANSITIONTYPE_NONE, flags, delay);
				AnimateEntity(layout.GetEntity("BG_HEADING"), TransitionType.TRANSITIONTYPE_NONE, flags, delay);
				AnimateEntity(layout.GetEntity("BG_TAP_TO_CONTINUE"), TransitionType.TRANSITIONTYPE_NONE, flags, delay);
				AnimateEntity(layout.GetEntity("DISC_COP_HUD"), copBGDiscHUDTransitionIn, TransitionFlags.TRANSITIONFLAG_NONE, delay);
				AnimateEntity(layout.GetEntity("DISC_RACER_HUD"), RacerBGDiscHUDTransitionIn, TransitionFlags.TRANSITIONFLAG_NONE, delay);
			}
		}

		protected override void UpdateCurrentScreen(Timestep timestep)
		{
			base.UpdateCurrentScreen(timestep);	
		
			if(GetCurrentScreenState() == (int)ScreenState.LAYOUT_STATE_ACTIVE)
			{
				if (GetCurrentScreen() == (int)Screen.SCREEN_CREDITS_SCROLL)
				{
					// When the credits finish scrolling, Finished decides where to go next.
					if (m_Text != null &&  m_Text.IsVerticalScrollFinished()) 
					{
						Finished();
					}
				}
				else if (GetCurrentScreen() == (int)Screen.SCREEN_GAMECOMPLETE)
				{
					if (m_TapToContinue != null)
					{
						m_TapToContinue.Update(timestep);
					}

					// Update the backing rotation
					if (m_DiscAngle.IsFinished())
					{
						// A finished interpolator restarts as a linear sweep from 0 to -360
						// degrees over 30000, so the discs keep turning; the angle advances only
						// while this screen is active.
						m_DiscAngle.Reset(0.0f, cynovik.math.math.radians(-360.0f), 30000, InterpolationType.INTERP_Linear);
					}
					m_DiscAngle.OnUpdate(timestep);	

					Layout layout			= GetLayout(GetCurrentScreen());

					// Cop HUD
					AnimatedEntity animEnt = null;
                    // Animated entities are looked up in this screen's layout set by the entities
                    // registered in CreateAnimations; a missing sublayout or entity is skipped.
                    cynovik.layout.SubLayout copBackingSubLayout = layout.GetSubLayout("DISC_COP_HUD");
                    if (copBackingSubLayout != null)
                    {
                        Layout backing = copBackingSubLayout.GetLayout();

                        // Stars
                        animEnt = m_Layouts[GetCurrentScreen()].GetAnimatedEntity(backing.GetEntity("DISC_STARS_HUD"));
                        if (animEnt != null)
                        {
                            animEnt.SetAngle(m_DiscAngle.GetValue() * this.m_DiscStarsMultiplier);
                        }

                        // Outter bg
                        animEnt = m_Layouts[GetCurrentScreen()].GetAnimatedEntity(backing.GetEntity("DISC_BG"));
                        if (animEnt != null)
                        {
                            animEnt.SetAngle(m_DiscAngle.GetValue());
                        }
                    }

					// Racer HUD
					cynovik.layout.SubLayout racerBackingSubLayout = layout.GetSubLayout("DISC_RACER_HUD");
					if (racerBackingSubLayout != null)
					{
						Layout backing = racerBackingSubLayout.GetLayout();

						// Numbers
						animEnt = m_Layouts[GetCurrentScreen()].GetAnimatedEntity(backing.GetEntity("DISC_NUMBERS"));
						if (animEnt != null)
						{
							// Numbers turn at three times the base angle; the racer's outer
							// background turns at the base angle, as the cop one does.
							animEnt.SetAngle(m_DiscAngle.GetValue() * this.m_DiscNumbersMultiplier);
						}

						// Outter bg
						animEnt = m_Layouts[GetCurrentScreen()].GetAnimatedEntity(backing.GetEntity("DISC_BG"));
						if (animEnt != null)
						{
							animEnt.SetAngle(m_DiscAngle.GetValue());
						}
					}
				}
			}
		}

		/// <summary>
		/// Pointer press, move and release do nothing here; because base is not called, the base
		/// class's handling of them is skipped.
		/// </summary>
		protected override void OnPointerPress(PointerPressEvent e){}
		protected override void OnPointerMove(PointerMoveEvent e){}
		protected override void OnPointerRelease(PointerReleaseEvent e){}

        #endregion

		#region CreditsLayoutLayer

		/// <summary>
		/// Checks run in order and the first match wins: from the credits screen with career
		/// complete pending, go to the game complete screen and keep this layer. Otherwise new car
		/// unlocks lead to the showroom, a main menu predecessor leads back to that screen, and
		/// anything else fades into a new main menu. From the game complete screen the first check
		/// never applies.
		/// </summary>
		void Finished()
		{
			if (GetCurrentScreen() == (int)Screen.SCREEN_CREDITS_SCROLL && this.ShouldShowCareerComplete())
			{
				TransitionToScreen((int)Screen.SCREEN_GAMECOMPLETE);
			}
			else if(Application.GetApplication().GetProgressionManager().HasNewUnlocks(ProgressionType.ProgressionType.ProgressionType_Car))
			{
				ReturnToShowroom();
				TransitionAndRemove();
			}
			else if(LayoutLayerFactory.GetInstance().GetPreviousScreen() == (int)Screen.SCREEN_MAINMENU)
			{
				TransitionToScreen((int)Screen.SCREEN_MAINMENU);
			}
			else
			{
				// load the main menu
				sydaro.mainmenu.MainMenuLoaderTask m = new sydaro.mainmenu.MainMenuLoaderTask(1);
				sydaro.layers.LoadingScreenLayer l = new sydaro.layers.LoadingScreenLayer(m, true);
				
				sydaro.layers.FadeLayer fade = new sydaro.layers.FadeLayer();	
				Application.GetApplication().GetLayerStack().Push(fade);
				fade.StartFade(l, true);
				
				TransitionAndRemove();
			}
		}
		
		/// <summary>
		/// Rebuilds the screen history as if the player had navigated to the showroom, then fades
		/// into a showroom loading screen.
		/// </summary>
		void ReturnToShowroom()
		{
			LayoutLayerFactory lf = LayoutLayerFactory.GetInstance();
			
			// The stack is cleared and refilled in order: main menu, then quick race or cop
			// career, then the event select screen for the selected event's tier, then the
			// showroom.
			lf.ClearScreenStack();
			string eventID = Application.GetApplication().GetProgressionManager().GetSelectedEventID();
			sydaro.event_.description.RaceDescriptionComponent raceDescription
				= Application.GetApplication().GetGameDescription().GetRaceDescription(eventID);
			
			lf.ChangedToScreen((int)Screen.SCREEN_MAINMENU);
			// Quick race is used only when its events are active and the game is not in trial
			// mode; otherwise the cop career screen is pushed.
			if(Application.GetApplication().GetQuickRaceEventsDescription().IsActive() && !tallavo.SYDARO.TrialMode)
			{
				lf.ChangedToScreen((int)Screen.SCREEN_QUICKRACE);
			}
			else
			{
				lf.ChangedToScreen((int)Screen.SCREEN_CAREER_COP);
			}
			
			CareerType.CareerType careerType;
			// A cop event picks the cop career; a missing race description or any other event
			// picks racer, and a missing description also skips the event select screen.
			if(raceDescription != null && raceDescription.IsCopEvent())
			{
				careerType = CareerType.CareerType.CareerType_Cop;
			}
			else
			{
				careerType = CareerType.CareerType.CareerType_Racer;
			}
			if(raceDescription != null)
			{
				// The parent tier's ID is turned into a tier index within the career, which
				// together with the career type picks the event select screen.
				LayoutLayerFactory.GetInstance().ChangedToScreen(sydaro.mainmenu.MainMenuLayer.GetEventSelectScreen(Application.GetApplication().GetProgressionManager().GetTierIndexInCareer(raceDescription.GetParentTier().GetTierID()), careerType));
			}
			lf.ChangedToScreen((int)Screen.SCREEN_SHOWROOM);

			sydaro.showroom.ShowroomLoaderTask sht			= new sydaro.showroom.ShowroomLoaderTask(0);//index doesnt matter
			sydaro.layers.LoadingScreenLayer LT				= new sydaro.layers.LoadingScreenLayer(sht, true);
			
			sydaro.layers.FadeLayer fadelayer = new sydaro.layers.FadeLayer();	
			Application.GetApplication().GetLayerStack().Push(fadelayer);
			fadelayer.StartFade(LT, true);
		}
		
		bool ShouldShowCareerComplete()
		{
             if (Application.GetApplication().GetRaceLayer() != null &&
				Application.GetApplication().GetRaceLayer().GetRaceComponent() != null )
			{
				sydaro.event_.RaceComponent raceComponent = Application.GetApplication().GetRaceLayer().GetRaceComponent();
				return raceComponent.ShowCareerComplete();
			}
			return false;
		}
		#endregion
	}

}
