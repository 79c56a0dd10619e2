/*
 * Runs a loading screen in front of a LayerLoaderTask. For a race load, the constructor takes the
 * race description and career side from multiplayer, quick race or the selected career event, then
 * fills a list of tip keys. For a return to the menu it only starts menu music. Loading starts on
 * the first pointer release. OnUpdate then fades the spinner, changes the tip every six seconds
 * and, for menu returns, finishes by itself. LoadFinished pushes a FadeLayer to the task's game
 * layer and moves the state to FADINGOUT, so it acts once. A back key press after loading offers a
 * quit dialog.
 */
using System;
using System.Collections.Generic;
using microedition.m3g;
using bullet;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using cynovik;
using cynovik.app;
using cynovik.layout;

namespace sydaro.layers
{
	public class LoadingScreenLayer : SpriteGraphicsLayer
	{
		/// <summary>
		/// Kept as ints in m_LoadingState, and the state only moves forward. It is NONE until the
		/// first pointer release, STARTED once LoadEvent starts the task, and FADINGOUT once
		/// LoadFinished has pushed the fade.
		/// </summary>
		enum LoadingState {
			LOADING_NONE = 0,
			LOADING_STARTED = 1,
			LOADING_FADINGOUT = 2
		};

		/// <summary>
		/// Marker entries stored in m_LoadingTips in place of text keys. When a marker is the
		/// current tip, UpdateLoadingTip blanks the tip text and OnDraw overlays the matching
		/// power-up tutorial layout.
		/// </summary>
		private string COP_POWERUP_TUTORIAL_ID = "CopPowerupTutorialID";
		private string RACER_POWERUP_TUTORIAL_ID = "RacerPowerupTutorialID";
		/// <summary>
		/// Seconds a tip stays on screen before OnUpdate picks another at random. Tips stop
		/// changing once loading is finished.
		/// </summary>
		private const float LOADING_TIP_DURATION = 6.0f;

		private sydaro.ui.TapToContinue m_TapToContinue;
		private LayerLoaderTask m_RaceLoaderTask;
		/// <summary>
		/// Spinner angle passed to SetImageRotation. It drops by one for each second of timestep
		/// and is never wrapped.
		/// </summary>
		private float m_LoadingIconRotation;
		/// <summary>
		/// Eases toward the task's real progress at up to 1.0 per second and never moves down.
		/// </summary>
		private float m_DisplayedProgress;
		private cynovik.TexturePack m_TexturePack;
		private bool m_ReturnToMenu;
		private int m_LoadingState;
		private System.Collections.Generic.List<string> m_LoadingTips;
		private float m_LoadingScreenTipTimer;
		/// <summary>
		/// Index into m_LoadingTips, where -1 means no tip has been chosen. UpdateLoadingTip
		/// ignores any index outside the list.
		/// </summary>
		private int m_CurrentLoadingTipIndex;
		/// <summary>
		/// Stays at 1 while loading, then falls to 0 over one second after loading finishes. It is
		/// scaled by 255 into the alpha of DOT and LOADING_CARS, and at 0 the percentage text is no
		/// longer drawn.
		/// </summary>
		private float m_LoadingIconAlphaFactor;
		/// <summary>
		/// Set while the quit dialog is on the stack, so a second back press does not push another.
		/// Either dialog callback clears it.
		/// </summary>
		private bool m_IsInDialog;

		/// <summary>
		/// returningToMenu selects the light mode. It skips layout setup, tips and the tap prompt,
		/// draws only the intro layout, starts menu music, and lets OnUpdate call LoadFinished
		/// instead of waiting for a tap.
		/// </summary>
		public LoadingScreenLayer(LayerLoaderTask loaderTask, bool returningToMenu)
		{
			m_DisplayedProgress = 0.0f;
			m_RaceLoaderTask = loaderTask;
			m_ReturnToMenu = returningToMenu;
			m_LoadingState = (int)LoadingState.LOADING_NONE;
			m_LoadingIconRotation = 0;
			m_TexturePack = null;
			m_LoadingTips = new System.Collections.Generic.List<string>();
			m_LoadingScreenTipTimer = 0.0f;
			m_CurrentLoadingTipIndex = -1;
			m_TapToContinue = null;
			m_LoadingIconAlphaFactor = 1.0f;

			// Used by every layout Draw call in OnDraw.
			m_TexturePack = sydaro.ui.LayoutLayerFactory.GetInstance().GetTexturePack("/published/texturepacks_ui/loading.m3g");

			if (!m_ReturnToMenu) { //for the moment cheese it - make sure we don't put up 
								//loading things from startup screen
				cynovik.layout.Layout loadingLayout = LayoutData.GetInstance().GetLayout((tallavo.SYDARO.TrialMode ? "UI_LOADING_LITE" : "UI_LOADING"));

				// Both alphas start at 255 because the factor is 1.0 here. OnUpdate rewrites them
				// on every update.
				loadingLayout.SetColoredEntityAlpha("LOADING_CARS", (byte)(255 * m_LoadingIconAlphaFactor));
				loadingLayout.SetColoredEntityAlpha("DOT", (byte)(255 * m_LoadingIconAlphaFactor));

				if(tallavo.SYDARO.TrialMode)
				{
					// Locale value 1 keeps the plain white font. Any other locale gives the three
					// control hints the localization font and a fixed grey colour, and each hint
					// is skipped if the layout lacks it.
					string fontId = Application.GetApplication().GetOptions().locale.GetValue() == 1 ? "FONT_XSMALL_WHITE" : "FONT_LOCALIZATION_XSMALL_WHITE";
					Color fontColor = Application.GetApplication().GetOptions().locale.GetValue() == 1 ? Color.WHITE : new Color(0xFFB0B0B0);
					cynovik.layout.AbstractText controlEntity;
					controlEntity = loadingLayout.GetTextEntity("TUTORIAL_TILT_TO_STEER");
					if(controlEntity!=null)
					{
						controlEntity.SetFontDescriptionId(fontId);
						controlEntity.SetColor(fontColor);
					}
					controlEntity = loadingLayout.GetTextEntity("TUTORIAL_PRESS_TO_BRAKE");
					if(controlEntity!=null)
					{
						controlEntity.SetFontDescriptionId(fontId);
						controlEntity.SetColor(fontColor);
					}
					controlEntity = loadingLayout.GetTextEntity("TUTORIAL_SWIPE_UP_TO_NITRO");
					if(controlEntity!=null)
					{
						controlEntity.SetFontDescriptionId(fontId);
						controlEntity.SetColor(fontColor);
					}
				}

				// Only race loads create the tap prompt, which OnEvent and OnUpdate then drive.
				m_TapToContinue = new sydaro.ui.TapToContinue(loadingLayout.GetColoredEntity("STRING_TAP_TO_CONTINUE"), false);

				sydaro.gamedata.ProgressionManager progManager = Application.GetApplication().GetProgressionManager();
				sydaro.event_.description.RaceDescriptionComponent raceDesc = null;
				sydaro.multiplayer.NFSMultiplayer multiPlayer = Application.GetApplication().GetNFSMultiplayer();
				
				sydaro.gamedata.CareerType.CareerType careerType;
				// The race and career come from one of three sources, checked in order. First an
				// active multiplayer session, with the side taken from its cop flag. Then an
				// active quick race outside trial mode, with the career taken from progression.
				// Otherwise the selected career event, with the side taken from the event itself.
				if (multiPlayer != null)
				{
					raceDesc = multiPlayer.GetData().GetRaceDescription();
					if (multiPlayer.GetData().IsCop())
					{
						careerType = sydaro.gamedata.CareerType.CareerType.CareerType_Cop;
					}
					else
					{
						careerType = sydaro.gamedata.CareerType.CareerType.CareerType_Racer;
					}

					m_LoadingTips.Add("LOADING_TIP_MP_01");
					m_LoadingTips.Add("LOADING_TIP_MP_02");

					if(sydaro.event_.EventStringDescription.GetEventType(raceDesc.GetRaceTypeFilename(), careerType) == sydaro.event_.EventStringDescription.EventType.EVENTTYPE_INTERCEPTOR_RACER)
					{
						m_LoadingTips.Add("SPEC_LOADING_TIP_05");
					}
					multiPlayer.GetData().GetCarDescription().GetID();
				}
				else
				{
					if (!tallavo.SYDARO.TrialMode && Application.GetApplication().GetQuickRaceEventsDescription().IsActive())
					{
						raceDesc = Application.GetApplication().GetQuickRaceEventsDescription().GetSelectedRace();
						careerType = progManager.GetSelectedCareer();
						string selectedCar = progManager.GetSelectedCar(careerType);
					}
					else
					{
						String selectedEventId = progManager.GetSelectedEventID();
						raceDesc = Application.GetApplication().GetGameDescription().GetRaceDescription(selectedEventId);
						if (raceDesc.IsCopEvent())
						{
							careerType = sydaro.gamedata.CareerType.CareerType.CareerType_Cop;
						}
						else
						{
							careerType = sydaro.gamedata.CareerType.CareerType.CareerType_Racer;
						}
						string selectedCar = progManager.GetSelectedCar(careerType);
					}
				}


				// The event type depends on both the race type file and the career side. For
				// example, an interceptor race can give the cop tips or the racer tips.
				sydaro.event_.EventStringDescription.EventType eventType = sydaro.event_.EventStringDescription.GetEventType(raceDesc.GetRaceTypeFilename(), careerType);
			
				InitializeLoadingTips(eventType, raceDesc);
			
				// Show either the auto-accelerate or the optional-nitro generic tip
				if (Application.GetApplication().GetOptions().autoAccelerate.GetValue())
				{
					m_LoadingTips.Add("SPEC_LOADING_TIP_01");
				}
				else
				{
					m_LoadingTips.Add("SPEC_LOADING_TIP_02");
				}
					
				
				// Add our powerup tip if the powerups are available
				if (raceDesc != null && !Application.GetApplication().GetOptions().playTutorial && !tallavo.SYDARO.TrialMode)
				{
					if (careerType == sydaro.gamedata.CareerType.CareerType.CareerType_Cop)
					{
						// CheckShowPowerupTip only ever sets these flags to true. One enabled
						// power-up is enough for showPowerupTip, and one enabled power-up not yet
						// played is enough for onlyShowPowerupTip.
						bool showPowerupTip = false;
						bool onlyShowPowerupTip = false;
						CheckShowPowerupTip(progManager, raceDesc, sydaro.powerups.PowerUpID.EMP, ref showPowerupTip, ref onlyShowPowerupTip);
						CheckShowPowerupTip(progManager, raceDesc, sydaro.powerups.PowerUpID.Roadblock, ref showPowerupTip, ref onlyShowPowerupTip);
						CheckShowPowerupTip(progManager, raceDesc, sydaro.powerups.PowerUpID.SpikeStrip, ref showPowerupTip, ref onlyShowPowerupTip);

						if (showPowerupTip)
						{
							if (onlyShowPowerupTip)
							{
								// Only show the powerup tips if they've not played with any, so erase all the loading tips
								m_LoadingTips.Clear();
							}

							m_LoadingTips.Add(COP_POWERUP_TUTORIAL_ID);
						}
					}
					else if (careerType == sydaro.gamedata.CareerType.CareerType.CareerType_Racer)
					{
						bool showPowerupTip = false;
						bool onlyShowPowerupTip = false;
						CheckShowPowerupTip(progManager, raceDesc, sydaro.powerups.PowerUpID.Jammer, ref showPowerupTip, ref onlyShowPowerupTip);
						CheckShowPowerupTip(progManager, raceDesc, sydaro.powerups.PowerUpID.Overdrive, ref showPowerupTip, ref onlyShowPowerupTip);
						CheckShowPowerupTip(progManager, raceDesc, sydaro.powerups.PowerUpID.OilSlick, ref showPowerupTip, ref onlyShowPowerupTip);

						if (showPowerupTip)
						{
							if (onlyShowPowerupTip)
							{
								// Only show the powerup tips if they've not played with any, so erase all the loading tips
								m_LoadingTips.Clear();
							}

							m_LoadingTips.Add(RACER_POWERUP_TUTORIAL_ID);
						}
					}
				}

				// Trial mode uses the PU_COP sub-layout slot for both sides, loads the cop or
				// racer lite layout into it and makes it visible.
				if (tallavo.SYDARO.TrialMode)
				{
					string puLayoutTag = "PU_COP";
					if(raceDesc.IsCopEvent())
					{
						loadingLayout.GetSubLayout(puLayoutTag).SetLayout(LayoutData.GetInstance().GetLayout("UI_LOADING_COP_LITE"));
					}
					else
					{
						loadingLayout.GetSubLayout(puLayoutTag).SetLayout(LayoutData.GetInstance().GetLayout("UI_LOADING_RACER_LITE"));
					}
					loadingLayout.SetEntityVisible(puLayoutTag, true);
				}

				// Next() modulo the count picks the first tip; for example, 47 with 10 tips gives
				// index 7. In this branch the list always holds at least SPEC_LOADING_TIP_01 or
				// _02, or a marker.
				if (m_LoadingTips.Count > 0)
				{
					m_CurrentLoadingTipIndex = Application.GetRandomFast().Next() % m_LoadingTips.Count;
				}
					
				// Puts the chosen tip's text into the layout before the first draw.
				UpdateLoadingTip();
			}		
			else
			{
				sydaro.sound.SoundManager.GetSoundManager().StartMusic("music/music/main_menu");
			}
		}

		/// <summary>
		/// Constructs a Sound for the UI tap-to-continue sound at a default btVector3 position.
		/// </summary>
		public static void PlayTapToContinueSound()
		{
			sydaro.sound.Sound tapContinueSound = new sydaro.sound.Sound(sydaro.sound.SoundLoader.GetUISoundTapToContinue(), new btVector3(), true);
		}
		
		/// <summary>
		/// Builds the return to the main menu. A new LoadingScreenLayer in menu-return mode wraps a
		/// MainMenuLoaderTask for the given screen, and a pushed FadeLayer fades to it. Cinematic
		/// voice sounds fade fast with 0.5 passed as the target. LoadFinished then runs on this
		/// layer and acts only if it is still STARTED.
		/// </summary>
		private void DoQuit(int mainMenuScreen)
		{
			sydaro.mainmenu.MainMenuLoaderTask mainMenuTask = new sydaro.mainmenu.MainMenuLoaderTask(mainMenuScreen);
			LoadingScreenLayer loadingLayer = new LoadingScreenLayer(mainMenuTask, true);
			FadeLayer fadeTransitionLayer = new FadeLayer();
			Application.GetApplication().GetLayerStack().Push(fadeTransitionLayer);
			fadeTransitionLayer.StartFade(loadingLayer, true);
			sydaro.sound.SoundManager.GetSoundManager().StartCategoryFade("sounds/vo_cinematic", sydaro.sound.SoundManager.FadeSpeed.Fast, 0.5f);
			LoadFinished();
		}

		// Called on dialog decline.
		private void OnDialogDecline()
		{
			m_IsInDialog = false;
		}

		// Called on dialog confirm.
		private void OnQuitConfirm()
		{
			m_IsInDialog = false;

			Application app = Application.GetApplication();
			RaceLayer raceLayer = app.GetRaceLayer();

			// Resets the special objects, the achievements and the tutorial flag before leaving
			// the race.
			app.GetSpecialObjectManager().Clear();
			app.GetAchievements().Reset();
			app.GetOptions().playTutorial = false;
			// Each later check overrides the earlier ones: trial mode beats first-play flow, which
			// beats an autolog event, which beats event select. For example, an autolog event in
			// trial mode loads ShowTrialMode.
			int screenToLoad = (int)sydaro.mainmenu.MainMenuLayer.ShowEventSelect;

			if (Application.GetApplication().InAutologEvent())
			{
				screenToLoad = (int)sydaro.mainmenu.MainMenuLayer.ShowMultiplayerEvents;
			}

			if (Application.GetApplication().GetOptions().firstPlayFlow)
			{
				screenToLoad = (int)sydaro.mainmenu.MainMenuLayer.ShowCareer;
			}

			if (tallavo.SYDARO.TrialMode)
			{
				screenToLoad = (int)sydaro.mainmenu.MainMenuLayer.ShowTrialMode;
			}

			DoQuit(screenToLoad);
			raceLayer.PostTelemetryEventQuit();
        
		}
		
		/// <summary>
		/// Offers the quit dialog only when loading is finished and no dialog is open. While
		/// loading, or when there is no race layer, the key goes to the base handler.
		/// </summary>
		public override bool OnHardBackKeyEvent()
		{
			// if loading has fully finished then show the dialog
			if (IsLoadingFinished() && !m_IsInDialog)
			{
				Application app = Application.GetApplication();
				RaceLayer raceLayer = app.GetRaceLayer();

				if (raceLayer != null)
				{
					sydaro.ui.DialogOptions options = new sydaro.ui.DialogOptions(TextManager.GetInstance().GetString("UI_QUIT_RACE_PROMPT_ALT3"), true);
					options.SetConfirmCallback(new sydaro.ui.DialogCallback(OnQuitConfirm));
					options.SetDeclineCallback(new sydaro.ui.DialogCallback(OnDialogDecline));
					sydaro.ui.LayoutLayer quitConfirmDialog = sydaro.ui.LayoutLayerFactory.GetInstance().CreateDialog(options);
		
					if (quitConfirmDialog != null)
					{
						m_IsInDialog = true;
						GetLayerStack().Push(quitConfirmDialog);
					}

					// The key counts as handled whenever a race layer exists, while m_IsInDialog
					// is set only if a dialog was actually pushed.
					return true;
				}
			}

			return base.OnHardBackKeyEvent();
		}

		public override bool OnEvent(Event event_)
		{
			// Until the task reports full progress, every event is swallowed. The first pointer
			// release in NONE starts loading, clearing the game layers first for menu returns.
			// Later releases do nothing because the state is then STARTED.
			if (!IsLoadingFinished())
			{
				if (m_LoadingState == (int)LoadingState.LOADING_NONE && event_.GetType() == (int)Event.CoreEventType.POINTER_RELEASE)
				{
					if (m_ReturnToMenu)
					{
						Application.GetApplication().ClearGameLayers();
					}
					LoadEvent();
				}
				return true;
			}

			if (event_.GetType() == (int)Event.CoreEventType.KEY_RELEASE)
			{
				LayerStack layerStack = GetLayerStack();
			}

			// After loading, a tap that TapToContinue accepts plays the sound and starts the fade
			// to the game layer. The event is still returned as unhandled.
			if (m_TapToContinue != null)
			{
				if (m_TapToContinue.OnEvent(event_))
				{
					PlayTapToContinueSound();
					LoadFinished();
				}
			}

			return false;
		}

		/// <summary>
		/// For an enabled power-up, sets showPowerupTip. If the player has not yet played an event
		/// with it, it also sets onlyShowPowerupTip and records the power-up as played, so the tip
		/// list is cleared only on that first load. A disabled power-up changes nothing.
		/// </summary>
		private void CheckShowPowerupTip(sydaro.gamedata.ProgressionManager progManager, sydaro.event_.description.RaceDescriptionComponent raceDesc,
			sydaro.powerups.PowerUpID powerupID, ref bool showPowerupTip, ref bool onlyShowPowerupTip)
		{
			if (raceDesc.IsPowerUpEnabled(powerupID))
			{
				showPowerupTip = true;

				if (!progManager.GetPowerupEventPlayed(powerupID))
				{
					onlyShowPowerupTip = true;
					progManager.SetPowerupEventPlayed(powerupID, true);
				}
			}
		}

		/// <summary>
		/// Appends tip keys for the event, and duplicates are kept. A key added twice, such as
		/// SPEC_LOADING_TIP_27 from both the 25-to-28 loop and the spike strip check, is twice as
		/// likely to be picked. Tutorial runs get only the first-play tip, and trial mode uses a
		/// fixed set of 14 generic keys.
		/// </summary>
		private void InitializeLoadingTips(sydaro.event_.EventStringDescription.EventType eventType, sydaro.event_.description.RaceDescriptionComponent raceDesc) {
			string strTipKey = "";

			if (Application.GetApplication().GetOptions().playTutorial) {
				m_LoadingTips.Add("FIRST_PLAY_LOADING_TIP");
				return;
			}

			// Add the generic tips
			if(!tallavo.SYDARO.TrialMode)
			{
				// Uses keys 1 to 44 except 23 and 32 to 37, 37 keys in all, zero-padded below 10.
				// For example, i=5 gives GEN_LOADING_TIP_05 and i=12 gives GEN_LOADING_TIP_12.
				for (int i = 1; i <= 44; ++i) {
					switch (i) {
					case 23:
					case 32:
					case 33:
					case 34:
					case 35:
					case 36:
					case 37:
						continue;
					}
					strTipKey = "GEN_LOADING_TIP_" + (i < 10 ? "0" : "") + i;
					m_LoadingTips.Add(strTipKey);
				}
			}
			else
			{
				//display trial event related code
				m_LoadingTips.Add("GEN_LOADING_TIP_01");
				m_LoadingTips.Add("GEN_LOADING_TIP_02");
				m_LoadingTips.Add("GEN_LOADING_TIP_04");
				m_LoadingTips.Add("GEN_LOADING_TIP_07");
				m_LoadingTips.Add("GEN_LOADING_TIP_17");
				m_LoadingTips.Add("GEN_LOADING_TIP_18");
				m_LoadingTips.Add("GEN_LOADING_TIP_19");
				m_LoadingTips.Add("GEN_LOADING_TIP_20");
				m_LoadingTips.Add("GEN_LOADING_TIP_22");
				m_LoadingTips.Add("GEN_LOADING_TIP_24");
				m_LoadingTips.Add("GEN_LOADING_TIP_25");
				m_LoadingTips.Add("GEN_LOADING_TIP_26");
				m_LoadingTips.Add("GEN_LOADING_TIP_36");
				m_LoadingTips.Add("GEN_LOADING_TIP_43");
			}

			// Always add the NOS tip
			m_LoadingTips.Add("GEN_LOADING_TIP_NITRO");

			// Adds the event-specific keys, and an event type with no case here adds nothing.
			// Loops starting at 25 or 29 never need the zero pad, giving keys like
			// SPEC_LOADING_TIP_25.
			switch (eventType)
			{
				case sydaro.event_.EventStringDescription.EventType.EVENTTYPE_APB:
					m_LoadingTips.Add("SPEC_LOADING_TIP_08");
					for (int i = 25; i <= 28; ++i) {
						strTipKey = "SPEC_LOADING_TIP_" + (i < 10 ? "0" : "") + i;
						m_LoadingTips.Add(strTipKey);
					}
					break;
				case sydaro.event_.EventStringDescription.EventType.EVENTTYPE_CRACKDOWN:
					m_LoadingTips.Add("SPEC_LOADING_TIP_10");
					if(!tallavo.SYDARO.TrialMode)
					{
						for (int i = 25; i <= 28; ++i) {
							strTipKey = "SPEC_LOADING_TIP_" + (i < 10 ? "0" : "") + i;
							m_LoadingTips.Add(strTipKey);
						}
					}
					else
					{
						m_LoadingTips.Add("SPEC_LOADING_TIP_27");
					}
					m_LoadingTips.Add("SPEC_LOADING_TIP_39");
					break;
				case sydaro.event_.EventStringDescription.EventType.EVENTTYPE_ELIMINATOR:
					m_LoadingTips.Add("SPEC_LOADING_TIP_14");
					break;
				case sydaro.event_.EventStringDescription.EventType.EVENTTYPE_INTERCEPTOR_COP:
					m_LoadingTips.Add("SPEC_LOADING_TIP_04");
					for (int i = 25; i <= 28; ++i) {
						strTipKey = "SPEC_LOADING_TIP_" + (i < 10 ? "0" : "") + i;
						m_LoadingTips.Add(strTipKey);
					}
					m_LoadingTips.Add("SPEC_LOADING_TIP_39");
					if (raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.Jammer))
					{
						m_LoadingTips.Add("SPEC_LOADING_TIP_33");
					}
					break;
				case sydaro.event_.EventStringDescription.EventType.EVENTTYPE_INTERCEPTOR_RACER:
					for (int i = 29; i <= 32; ++i) {
						strTipKey = "SPEC_LOADING_TIP_" + (i < 10 ? "0" : "") + i;
						m_LoadingTips.Add(strTipKey);
					}
					if (raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.Jammer) && raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.EMP))
					{
						m_LoadingTips.Add("SPEC_LOADING_TIP_34");
					}

					if (raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.Overdrive) && raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.Roadblock))
					{
						m_LoadingTips.Add("SPEC_LOADING_TIP_40");
					}
					break;
				case sydaro.event_.EventStringDescription.EventType.EVENTTYPE_HOTPURSUIT:
					m_LoadingTips.Add("SPEC_LOADING_TIP_12");
					if (raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.Jammer) && raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.EMP))
					{
						m_LoadingTips.Add("SPEC_LOADING_TIP_34");
					}
		
					if (raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.Overdrive) && raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.Roadblock))
					{
						m_LoadingTips.Add("SPEC_LOADING_TIP_40");
					}
					break;
				case sydaro.event_.EventStringDescription.EventType.EVENTTYPE_ROADRACE:
					m_LoadingTips.Add("SPEC_LOADING_TIP_15");
					for (int i = 29; i <= 32; ++i) {
						strTipKey = "SPEC_LOADING_TIP_" + (i < 10 ? "0" : "") + i;
						m_LoadingTips.Add(strTipKey);
					}
					break;
				case sydaro.event_.EventStringDescription.EventType.EVENTTYPE_SPEEDTRAP:
					m_LoadingTips.Add("SPEC_LOADING_TIP_16");
					break;
				case sydaro.event_.EventStringDescription.EventType.EVENTTYPE_TIMEATTACK:
					m_LoadingTips.Add("SPEC_LOADING_TIP_06");
					break;
			}

			
			// Extra tips for specific powerups
			if (raceDesc.IsCopEvent())
			{
				// Outside trial mode, cop events add one tip each for enabled EMP, spike strip and
				// roadblock, plus SPEC_LOADING_TIP_25 when all three are on. Trial cop events add
				// nothing here.
				if(!tallavo.SYDARO.TrialMode)
				{
					if (raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.EMP))
					{
						m_LoadingTips.Add("SPEC_LOADING_TIP_26");
						m_LoadingTips.Add("SPEC_LOADING_TIP_37");
						m_LoadingTips.Add("SPEC_LOADING_TIP_38");
					}
					if (raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.SpikeStrip))
					{
						m_LoadingTips.Add("SPEC_LOADING_TIP_27");
					}
					if (raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.Roadblock))
					{
						m_LoadingTips.Add("SPEC_LOADING_TIP_28");
					}
					if (raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.EMP) && raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.SpikeStrip) 
						&& raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.Roadblock))
					{
						m_LoadingTips.Add("SPEC_LOADING_TIP_25");
					}
				}
			}
			else
			{ 
				// For racer events, the oil slick tip is added in every mode, and the others only
				// outside trial mode.
				if(!tallavo.SYDARO.TrialMode && raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.Jammer) && raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.OilSlick) 
					&& raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.Overdrive))
				{
					m_LoadingTips.Add("SPEC_LOADING_TIP_29");
				}

				if (raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.OilSlick))
				{
					m_LoadingTips.Add("SPEC_LOADING_TIP_30");
				}

				if(!tallavo.SYDARO.TrialMode)
				{
					if (raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.Jammer))
					{
						m_LoadingTips.Add("SPEC_LOADING_TIP_31");
					}

					if (raceDesc.IsPowerUpEnabled(sydaro.powerups.PowerUpID.Overdrive))
					{
						m_LoadingTips.Add("SPEC_LOADING_TIP_32");
					}
				}
			}
		}

		/// <summary>
		/// Draws the base content first, then lets the loader task render with the same renderer.
		/// </summary>
		public override void OnDraw(microedition.m3g.Renderer renderer)
		{
			base.OnDraw(renderer);
			m_RaceLoaderTask.UpdateRender(renderer);
		}

		/// <summary>
		/// Chooses the layout by mode: UI_LOADING_INTRO for menu returns, UI_LOADING_LITE in trial
		/// mode, and UI_LOADING otherwise. Each is drawn full-size with the current spinner angle.
		/// </summary>
		public override void OnDraw(SpriteGraphics sg)
		{
			cynovik.layout.Layout loadingLayout;
			if (!m_ReturnToMenu)
			{
				if(tallavo.SYDARO.TrialMode)
				{
					loadingLayout = LayoutData.GetInstance().GetLayout("UI_LOADING_LITE");
					loadingLayout.SetImageRotation("LOADING_CARS", m_LoadingIconRotation);
					loadingLayout.Draw(sg, m_TexturePack, 0.0f, 0.0f, GetWidth(), GetHeight());

					if(m_LoadingIconAlphaFactor > 0.0f)
					{
						FloatRectangle loadingSpinnerRect = loadingLayout.GetEntityRect("LOADING_CARS", 0.0f, 0.0f, GetWidth(), GetHeight());
						//.. magic number to move text
						loadingSpinnerRect.Top += 25;

						// The percentage is truncated to a whole number; for example, progress
						// 0.456 gives 45%. It is drawn grey and centred in the spinner rectangle
						// moved down 25, and PushAppearance/PopAppearance keep the font and colour
						// change local.
						String progressPercent = ((int)(m_RaceLoaderTask.GetProgress() * 100.0f)) + "%";

						cynovik.layout.FontDescription fontDesc = LayoutData.GetInstance().GetFontDescription("FONT_LOCALIZATION_XSMALL_WHITE");
						if (fontDesc != null)
						{
							TextAlignment alignment = new TextAlignment(TextAlignment.HorizontalAlignment.HCENTER, TextAlignment.VerticalAlignment.VCENTER);

							sg.PushAppearance();

							sg.SetFont(fontDesc.GetFont());
							sg.SetColor(Color.GRAY);

							sg.DrawString(progressPercent, new Rectangle(loadingSpinnerRect), alignment);

							sg.PopAppearance();
						}
					}
				}
				else
				{
					loadingLayout = LayoutData.GetInstance().GetLayout("UI_LOADING");
					loadingLayout.SetImageRotation("LOADING_CARS", m_LoadingIconRotation);
					loadingLayout.Draw(sg, m_TexturePack, 0.0f, 0.0f, GetWidth(), GetHeight());

					if(m_LoadingIconAlphaFactor > 0.0f)
					{
						FloatRectangle loadingSpinnerRect = loadingLayout.GetEntityRect("LOADING_CARS", 0.0f, 0.0f, GetWidth(), GetHeight());
						//.. magic number to move text
						loadingSpinnerRect.Top += 25;

						// Same percentage text as in the trial branch, placed the same way.
						String progressPercent = ((int)(m_RaceLoaderTask.GetProgress() * 100.0f)) + "%";

						cynovik.layout.FontDescription fontDesc = LayoutData.GetInstance().GetFontDescription("FONT_LOCALIZATION_XSMALL_WHITE");
						if (fontDesc != null)
						{
							TextAlignment alignment = new TextAlignment(TextAlignment.HorizontalAlignment.HCENTER, TextAlignment.VerticalAlignment.VCENTER);

							sg.PushAppearance();

							sg.SetFont(fontDesc.GetFont());
							sg.SetColor(Color.GRAY);

							sg.DrawString(progressPercent, new Rectangle(loadingSpinnerRect), alignment);

							sg.PopAppearance();
						}
					}

					// The constructor always sets this index for race loads, because their tip
					// list is never empty. A marker tip draws the power-up tutorial layout over
					// the loading layout.
					if (m_LoadingTips[m_CurrentLoadingTipIndex] == RACER_POWERUP_TUTORIAL_ID)
					{
						loadingLayout = LayoutData.GetInstance().GetLayout("UI_LOADING_PU_RACER");
						loadingLayout.Draw(sg, m_TexturePack, 0.0f, 0.0f, GetWidth(), GetHeight());
					}
					else if (m_LoadingTips[m_CurrentLoadingTipIndex] == COP_POWERUP_TUTORIAL_ID)
					{
						loadingLayout = LayoutData.GetInstance().GetLayout("UI_LOADING_PU_COP");
						loadingLayout.Draw(sg, m_TexturePack, 0.0f, 0.0f, GetWidth(), GetHeight());
					}
				}
			}
			else
			{
				loadingLayout = LayoutData.GetInstance().GetLayout("UI_LOADING_INTRO");
				loadingLayout.SetImageRotation("LOADING_CARS", m_LoadingIconRotation);
				loadingLayout.Draw(sg, m_TexturePack, 0.0f, 0.0f, GetWidth(), GetHeight());
			}
		}

		public override bool OnUpdate(Timestep timestep)
		{
			float dT = timestep.GetSeconds();

			m_LoadingScreenTipTimer += dT;

			// Once loading is done, alpha falls by the elapsed seconds and is clamped at 0. For
			// example, after 0.5 s it is 0.5, which gives an alpha byte of 127.
			if (IsLoadingFinished())
			{
				m_LoadingIconAlphaFactor -= dT;
				if (m_LoadingIconAlphaFactor < 0.0f)
				{
					m_LoadingIconAlphaFactor = 0.0f;
				}
			}
			else
			{
				m_LoadingIconAlphaFactor = 1.0f;
			}

			// Writes the alpha into the race loading layout even in menu-return mode, where that
			// layout is not drawn.
			cynovik.layout.Layout loadingLayout = LayoutData.GetInstance().GetLayout((tallavo.SYDARO.TrialMode ? "UI_LOADING_LITE" : "UI_LOADING"));
			loadingLayout.SetColoredEntityAlpha("DOT", (byte)(255 * m_LoadingIconAlphaFactor));
			loadingLayout.SetColoredEntityAlpha("LOADING_CARS", (byte)(255 * m_LoadingIconAlphaFactor));

			// Handle loading tips
			if ((m_LoadingScreenTipTimer >= LOADING_TIP_DURATION) && !IsLoadingFinished())
			{
				// The timer resets only when a tip falls due during loading, so after loading the
				// last tip stays. The new random pick can repeat the current tip.
				m_LoadingScreenTipTimer = 0.0f;
				if (m_LoadingTips.Count > 0)
				{
					m_CurrentLoadingTipIndex = Application.GetRandomFast().Next() % m_LoadingTips.Count;
				}

				UpdateLoadingTip();
			}

			if (m_TapToContinue != null)
			{
				m_TapToContinue.Update(timestep);
				// The prompt is hidden until loading finishes.
				m_TapToContinue.SetVisible(IsLoadingFinished());
			}

			// Update the loader spinners
			float rotateSpeed = -1.0f;
			m_LoadingIconRotation += rotateSpeed * timestep.GetSeconds();

			float newProgress = m_RaceLoaderTask.GetProgress();
			// The progress bar will lerp to the new loading progress
			if (m_DisplayedProgress < newProgress)
			{
				// For example, displayed 0.2, target 0.9 and a 0.016 s step give 0.216.
				m_DisplayedProgress = (System.Math.Min(m_DisplayedProgress + timestep.GetSeconds(), newProgress));
			}

			// Menu returns have no tap prompt, so they finish here on the first update after the
			// task completes. LoadFinished's STARTED check makes later updates do nothing.
			if (m_ReturnToMenu && m_LoadingState == (int)LoadingState.LOADING_STARTED && IsLoadingFinished())
			{
				LoadFinished();
			}

			return false;
		}

		/// <summary>
		/// Finished means the task reports progress of at least 1.0. The dialog, event handling,
		/// alpha fade, tip rotation and tap prompt all test this.
		/// </summary>
		public bool IsLoadingFinished() {
			return ((m_RaceLoaderTask.GetProgress() >= 1.0f));
		}

		/// <summary>
		/// Acts only while STARTED and attached to a layer stack. Moving to FADINGOUT means
		/// repeated taps or updates push only one fade to the task's game layer.
		/// </summary>
		public void LoadFinished() {
			if ((GetLayerStack() != null) && m_LoadingState == (int)LoadingState.LOADING_STARTED) {
				FadeLayer fadeTransitionLayer = new FadeLayer();
				GetLayerStack().Push(fadeTransitionLayer);
				fadeTransitionLayer.StartFade(this, m_RaceLoaderTask.GetGameLayer(), true);
				m_LoadingState = (int)LoadingState.LOADING_FADINGOUT;
			}
		}

		private void LoadEvent() {
			// clear the m3gs from the cache that are referenced to save on memory
			Application.GetApplication().ClearM3GCache();

			// The M3G cache is cleared before the task starts. STARTED is what lets LoadFinished
			// act later.
			m_RaceLoaderTask.Start();
			m_LoadingState = (int)LoadingState.LOADING_STARTED;
		}

		private void UpdateLoadingTip() {
			// A text key is looked up through TextManager. A marker blanks the LOADING text,
			// because OnDraw shows a tutorial layout instead.
			if (m_CurrentLoadingTipIndex >= 0 && m_CurrentLoadingTipIndex < m_LoadingTips.Count) {
				cynovik.layout.Layout loadingLayout = LayoutData.GetInstance().GetLayout((tallavo.SYDARO.TrialMode ? "UI_LOADING_LITE" : "UI_LOADING"));
				if (m_LoadingTips[m_CurrentLoadingTipIndex] != RACER_POWERUP_TUTORIAL_ID && m_LoadingTips[m_CurrentLoadingTipIndex] != COP_POWERUP_TUTORIAL_ID)
				{
					loadingLayout.SetMutableText("LOADING", TextManager.GetInstance().GetString(m_LoadingTips[m_CurrentLoadingTipIndex]));
				}
				else
				{
					loadingLayout.SetMutableText("LOADING", "");
				}
			}
		}
	}
}
