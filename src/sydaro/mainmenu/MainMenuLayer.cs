/*
 * Drives the main menu's 3D backdrop: a scene with a cop car and a racer car on a scrolling road,
 * and a cutscene player that moves the camera, with camera animations chosen in response to UI
 * screen events. The constructor takes the prebuilt scene objects from a loader task and picks a
 * start screen. The layout layer for that screen is pushed on the first update after the
 * unfinished-event dialog flag is set. Each update advances cutscenes, camera controllers, the car
 * roll state, noise, car poses, road segments and components in that order, then starts a queued
 * camera animation once the current one has stopped. A car change runs through a small state
 * machine: roll off, load while offscreen, swap the actor, roll back on, then post a loaded event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using cynovik;
using cynovik.app;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.componentsold.cameras;

using general.components;
using general.math;

using microedition.m3g;

using sydaro.GameEvent;
using sydaro.gamedata.CareerType;
using sydaro.event_.description;
using sydaro.cameras;
using sydaro.car;
using sydaro.debug;
using sydaro.layers;
using sydaro.mainmenu;
using sydaro.multiplayer;
using sydaro.sound;
using sydaro.ui;
using sydaro.rendering;
using tallavo;

using Vectormath.Aos;

namespace sydaro.mainmenu
{
	using GameEvent = sydaro.GameEvent.GameEvent;

	/// <summary>
	/// The layer owns the scene, both car actors, their raycast car components and the cutscene
	/// player taken from the loader task, and destroys them in Destructor.
	/// </summary>
	public class MainMenuLayer : Layer
	{
		/// <summary>
		/// Start screens the layer can open on. The constructor stores the chosen value as an int
		/// in m_TransitionToScreen, and OnUpdate matches it once to decide which layout layer to
		/// push first.
		/// </summary>
		public enum TransitionToScreen
		{
			SCREEN_INTRO,
			SCREEN_MAINMENU,
			SCREEN_CAREER,
			SCREEN_EVENT,
			SCREEN_CAR_SELECT_COP,
			SCREEN_CAR_SELECT_RACER,
			SCREEN_MULTIPLAYER,
			SCREEN_QUICKRACE,
			SCREEN_AUTOLOG,
			SCREEN_UPSELL,
			SCREEN_LEADERBOARD,

			// the trial start opens the upsell screen
			Purchase = SCREEN_UPSELL,
			/// <summary>
			/// Purchase and Promo have the same value as SCREEN_UPSELL, so a comparison cannot tell
			/// the three apart.
			/// </summary>
			Promo = SCREEN_UPSELL
		};

		// the screens the loader task opens the main menu on
		public const TransitionToScreen ShowEventSelect = TransitionToScreen.SCREEN_EVENT;
		public const TransitionToScreen ShowMultiplayerEvents = TransitionToScreen.SCREEN_AUTOLOG;
		public const TransitionToScreen ShowCareer = TransitionToScreen.SCREEN_CAREER;
		/// <summary>
		/// ShowTrialMode and ShowCareer share the value SCREEN_CAREER, so both enter the career
		/// branch of OnUpdate, which skips the camera animation in trial mode.
		/// </summary>
		public const TransitionToScreen ShowTrialMode = TransitionToScreen.SCREEN_CAREER;
		/// <summary>
		/// These int forms suit callers that pass the start screen through the constructor's int
		/// parameter.
		/// </summary>
		public const int EVENTSELECT = (int)TransitionToScreen.SCREEN_EVENT;
		public const int CAREERMODESELECT = (int)TransitionToScreen.SCREEN_CAREER;
		public const int AUTOLOG = (int)TransitionToScreen.SCREEN_AUTOLOG;
		public const int TOURNAMENTS = (int)TransitionToScreen.SCREEN_QUICKRACE;

		// the screens of the way back from the showroom
		public const int MENUROOT = (int)Screen.SCREEN_MAINMENU;
		public const int TIERSELECT = (int)Screen.SCREEN_CAREER_SELECT;
		public const int EVENTLIST = (int)Screen.SCREEN_EVENT_INFO;

		/// <summary>
		/// Selects which car gets m_CarZTranslation in UpdateCarActor. It starts as CareerType_ALL,
		/// so neither car is shifted until a car change event sets Cop or Racer.
		/// </summary>
		CareerType m_SelectedCarType;
		/// <summary>
		/// UpdateCarActor copies each node's X/Z translation and orientation onto the matching
		/// actor every frame, so the nodes are the source of the car pose.
		/// </summary>
		Node m_CopNode;
		Node m_RacerNode;
		
		/// <summary>
		/// Read again from Tweaks on every update. It scrolls the road segments along Z and sets
		/// the wheel spin rate.
		/// </summary>
		float m_RoadSpeed;
		CutscenePlayer m_CutscenePlayer;
		FreelookCameraController m_FreelookCameraController;
		CameraControllerManager m_CameraControllerManager;
		/// <summary>
		/// The empty list is replaced in the constructor by the loader task's list of road segment
		/// actors.
		/// </summary>
		List<Actor> m_RoadMeshes = new List<Actor>();
		Scene m_Scene;
		Actor m_CopActor;
		Actor m_RacerActor;
		RaycastCarComponent m_CopRaycastCarComponent;
		RaycastCarComponent m_RacerRaycastCarComponent;
		/// <summary>
		/// OnUpdate runs FixedUpdate and then FrameUpdate on this manager. SwapCarActor moves
		/// actors in and out of it.
		/// </summary>
		ComponentUpdateManager m_ComponentUpdateManager;
		/// <summary>
		/// Pushed onto the layer stack and faded in when this layer receives LAYER_INSERT. This
		/// layer's OnUpdate advances it.
		/// </summary>
		sydaro.layers.FadeLayer m_FadeLayer;

		/// <summary>
		/// Set when the start screen's layout layer is pushed, so that push happens only once per
		/// layer.
		/// </summary>
		bool m_UiCreated;
		/// <summary>
		/// Holds a TransitionToScreen value as an int. The constructor and ContinuePreviousEvent
		/// may overwrite it before OnUpdate first reads it to push the start screen.
		/// </summary>
		int m_TransitionToScreen;
		/// <summary>
		/// Created by a car change handler, started when the drive-off ramp ends, polled in the
		/// offscreen state, and set back to null after its actor is swapped in.
		/// </summary>
		CarLoaderTask m_CarLoaderTask;
		/// <summary>
		/// Each flag is set when its car change event arrives and cleared in UpdateCarState once
		/// the loaded actor has replaced the old one.
		/// </summary>
		bool m_CopCarLoading;
		bool m_RacerCarLoading;

		/// <summary>
		/// Counts quick taps for skipping the intro. Example: taps 200 ms apart give 1 (the first
		/// tap only resets the timer), then 2, then 3; the next update sees more than 2, stops the
		/// cutscene and resets the count to 1.
		/// </summary>
		int m_PointerTapCount;
		/// <summary>
		/// Milliseconds since the last pointer release. It starts at 10000 so the first tap never
		/// counts as quick, and OnUpdate stops advancing it once it reaches 10000.
		/// </summary>
		int m_TimeSinceLastTap;
		/// <summary>
		/// Makes the triple tap stop the cutscene only once. Later triple taps just reset the
		/// counter.
		/// </summary>
		bool m_IntroSkipped;

		/// <summary>
		/// While true, OnUpdate returns right after the IPSP update and OnEvent handles only the
		/// dialog-closed and screen-state events. UI_DIALOG_CLOSED clears it.
		/// </summary>
		bool m_ContinueGameDialogShowing;

		/// <summary>
		/// Sign of the roll offset: forward rolls off toward +Z and comes back from -Z. Backward
		/// mirrors both.
		/// </summary>
		private enum CarDirection
		{
			CARDIRECTION_NONE,
			CARDIRECTION_FORWARD,
			CARDIRECTION_BACKWARD,

			CARDIRECTION_COUNT
		};

		/// <summary>
		/// NONE does nothing, IDLE holds a zero offset, DRIVEOFF ramps out and then starts the
		/// loader, OFFSCREEN waits for the load and swaps actors, and DRIVEON ramps back in and
		/// posts the loaded event.
		/// </summary>
		private enum CarState
		{
			CARSTATE_NONE,
			CARSTATE_DRIVEON,
			CARSTATE_DRIVEOFF,
			CARSTATE_IDLE,
			CARSTATE_OFFSCREEN,

			CARSTATE_COUNT
		};

		/// <summary>
		/// The durations are compared with m_CarStateTime, which is also in milliseconds. The
		/// distances are the largest Z offset reached by the ramps.
		/// </summary>
		float CAR_ROLLOFF_DURATION = 400.0f;	// In ms
		float CAR_ROLLON_DURATION = 400.0f;	// In ms
		float CAR_ROLLOFF_DISTANCE = 16.0f;
		float CAR_ROLLON_DISTANCE = 16.0f;

		CarState m_CarState;
		CarDirection m_CarDirection;
		/// <summary>
		/// Added to the Z position of the selected car only, on top of its node translation and
		/// noise.
		/// </summary>
		float m_CarZTranslation;
		/// <summary>
		/// Milliseconds since the last SetCarState call. UpdateCarState divides it by the ramp
		/// durations.
		/// </summary>
		float m_CarStateTime;

		/// <summary>
		/// When true, OnDraw also renders the cutscene player's root node. Freelook clears it.
		/// Camera animation helpers and the transition handlers set it.
		/// </summary>
		bool m_RenderCameraMeshes;

		Background m_Background;

		/// <summary>
		/// Screen ints of the last UI_SCREEN_TRANSITION, compared against Screen values in
		/// OnScreenTransitionEvent.
		/// </summary>
		int m_CurrentScreenFrom;
		int m_CurrentScreenTo;
		/// <summary>
		/// False while a start-up dialog hides the 3D scene. ContinueToMenu restores it, as does an
		/// event-select screen reaching its display state.
		/// </summary>
		bool m_RenderScene;

		/// <summary>
		/// Racer car id kept when a racer change arrives during a cop load. After the cop rolls
		/// back on, it is replayed only in trial mode.
		/// </summary>
		String m_ResetRacerCarID;
		/// <summary>
		/// Camera animation to start once the current cutscene stops. An empty string means none is
		/// queued, and OnUpdate resets it to empty after starting it.
		/// </summary>
		string m_NextCameraAnimID = "";

		/// <summary>
		/// Noise input, advanced each update by seconds times the interpolated noise speed.
		/// </summary>
		float m_NoiseTimer;
		/// <summary>
		/// Each filter moves toward a target over 1000 ms when screen events change it. Freelook
		/// sets all three targets to 0, so the cars settle while the player inspects them.
		/// </summary>
		InterpolatorFloat m_NoiseSpeedFilter;
		InterpolatorFloat m_NoiseSizeXFilter;
		InterpolatorFloat m_NoiseSizeZFilter;

		/// <summary>
		/// Opens on the main menu start screen.
		/// </summary>
		public MainMenuLayer(MainMenuLoaderTask loaderTask) : this(loaderTask, (int)TransitionToScreen.SCREEN_MAINMENU)
		{
		}

		/// <summary>
		/// transitionToScreen is a TransitionToScreen value as an int. An active multiplayer
		/// session or quick race below can replace it.
		/// </summary>
		public MainMenuLayer(MainMenuLoaderTask loaderTask, int transitionToScreen)
		{
			// Each delegate is built once and kept in a field so OnEvent can pass it to
			// EventDispatch on every event.
			OnTransitionMainMenuEventDelegate = new EventDispatch.DispathEventToTypeCallback(this.OnTransitionMainMenuEvent);
			OnTransitionCareerEventDelegate = new EventDispatch.DispathEventToTypeCallback(this.OnTransitionCareerEvent);
			OnScreenTransitionEventDelegate = new EventDispatch.DispathEventToTypeCallback(this.OnScreenTransitionEvent);
			OnChangedCareerItemEventDelegate = new EventDispatch.DispathEventToTypeCallback(this.OnChangedCareerItemEvent);
			OnPlayerCopCarChangedEventDelegate = new EventDispatch.DispathEventToTypeCallback(this.OnPlayerCopCarChangedEvent);
			OnPlayerRacerCarChangedEventDelegate = new EventDispatch.DispathEventToTypeCallback(this.OnPlayerRacerCarChangedEvent);
			OnRacerCarColourChangedEventDelegate = new EventDispatch.DispathEventToTypeCallback(this.OnRacerCarColourChangedEvent);
			OnTransitionToFreelookEventDelegate = new EventDispatch.DispathEventToTypeCallback(this.OnTransitionToFreelookEvent);
			OnTransitionFromFreelookEventDelegate = new EventDispatch.DispathEventToTypeCallback(this.OnTransitionFromFreelookEvent);
			OnTransitionToCarSelectEventDelegate = new EventDispatch.DispathEventToTypeCallback(this.OnTransitionToCarSelectEvent);
			OnTransitionFromCarSelectEventDelegate = new EventDispatch.DispathEventToTypeCallback(this.OnTransitionFromCarSelectEvent);

			m_FadeLayer = new FadeLayer();

			// These objects come from the loader task. Destructor destroys the scene, actors, car
			// components and cutscene player taken here.
			m_CopNode = loaderTask.GetCopNode();
			m_RacerNode = loaderTask.GetRacerNode();
			m_RacerActor = loaderTask.GetRacerActor();
			m_CopActor = loaderTask.GetCopActor();
			m_RoadSpeed = 0.0f;

			m_CutscenePlayer = loaderTask.GetCutscenePlayer();
			m_CameraControllerManager = loaderTask.GetCameraControllerManager();

			m_Scene = loaderTask.GetScene();
			m_RoadMeshes = loaderTask.GetRoadMeshes();
			m_ComponentUpdateManager = loaderTask.GetComponentUpdateManager();
			m_CopRaycastCarComponent = loaderTask.GetCopRaycastCarComponent();
			m_RacerRaycastCarComponent = loaderTask.GetRacerRaycastCarComponent();

			m_UiCreated = false;
			m_TransitionToScreen = transitionToScreen;

			m_CarLoaderTask = null;
			m_CopCarLoading = false;
			m_RacerCarLoading = false;

			m_FreelookCameraController = loaderTask.GetFreelookCameraController();

			// A count of 1 means a single tap. A timer of 10000 keeps the first tap from counting
			// as a quick follow-up.
			m_PointerTapCount = 1;
			m_TimeSinceLastTap = 10000;

			m_IntroSkipped = false;

			m_ContinueGameDialogShowing = false;

			m_CarDirection = CarDirection.CARDIRECTION_NONE;
			// Cars start at rest with no offset, until a car change event calls DriveOff.
			m_CarState = CarState.CARSTATE_IDLE;
			m_CarZTranslation = 0.0f;
			m_CarStateTime = 0.0f;

			// CareerType_ALL matches neither branch in UpdateCarActor, so no car is offset until a
			// car change.
			m_SelectedCarType = CareerType.CareerType_ALL;

			m_RenderCameraMeshes = false;

			m_Background = new Background();

			m_NoiseTimer = 0;
			// The filters start at the main-menu tweak values, so the cars wobble from the first
			// frame.
			m_NoiseSpeedFilter = new InterpolatorFloat(Tweaks.GetCarNoiseSpeedInMainMenu());
			m_NoiseSizeXFilter = new InterpolatorFloat(Tweaks.GetCarNoiseSizeXInMainMenu());
			m_NoiseSizeZFilter = new InterpolatorFloat(Tweaks.GetCarNoiseSizeZInMainMenu());
			
			m_CurrentScreenFrom = 0;
			m_CurrentScreenTo = 0;
			m_NextCameraAnimID = "";

			m_RenderScene = true;

			m_ResetRacerCarID = null;
			
			// Only depth is cleared. OnDraw passes this background to renderer.Clear before
			// drawing the scene.
			m_Background.SetDepthClearEnable(true);
			m_Background.SetColorClearEnable(false);


			// The looping camera cutscene starts only for the main menu or the trial-mode upsell
			// start. This check uses the passed-in screen, before the overrides below change it.
			if (m_TransitionToScreen == (int)TransitionToScreen.SCREEN_MAINMENU ||
				(m_TransitionToScreen == (int)TransitionToScreen.SCREEN_UPSELL && SYDARO.TrialMode))
			{
				m_RenderCameraMeshes = true;
				m_CutscenePlayer.StartLoopingCutscene("CAMERA_MAINMENU_LOOP");
			}

			// An existing multiplayer object forces the multiplayer start screen. Failing that, an
			// active quick race forces the quick race screen, but only outside trial mode.
			if (Application.GetApplication().GetNFSMultiplayer() != null)
			{
				m_TransitionToScreen = (int)TransitionToScreen.SCREEN_MULTIPLAYER;
			}
			else if (!SYDARO.TrialMode && Application.GetApplication().GetQuickRaceEventsDescription().IsActive())
			{
				m_TransitionToScreen = (int)TransitionToScreen.SCREEN_QUICKRACE;
			}

			// For an autolog start, the camera jumps to the end of the cop or racer career
			// animation so it is already in place. Any career other than Cop uses the racer
			// animation.
			if (m_TransitionToScreen == (int)TransitionToScreen.SCREEN_AUTOLOG)
			{
				CareerType career = Application.GetApplication().GetProgressionManager().GetSelectedCareer();
				if (career == CareerType.CareerType_Cop)
				{
					SnapCameraAnimationToEnd("CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_COP");
				}
				else
				{
					SnapCameraAnimationToEnd("CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_RACER");
				}
			}

			// Set true whichever branch ran above.
			m_RenderCameraMeshes = true;

			// Clearing first leaves this layer as the factory's only event listener. The factory
			// also gets the cutscene player so layout screens can use it.
			LayoutLayerFactory.GetInstance().ClearEventListeners();
			LayoutLayerFactory.GetInstance().AddEventListener(this);
			LayoutLayerFactory.GetInstance().SetCutscenePlayer(m_CutscenePlayer);
		}

		/// <summary>
		/// Unregisters from the factory before destroying anything, then destroys each owned object
		/// and nulls its field, so a repeated call skips them.
		/// </summary>
		public override void Destructor()
		{
			LayoutLayerFactory.GetInstance().RemoveEventListener(this);
			LayoutLayerFactory.GetInstance().ClearCutscenePlayer();

			if (m_Scene != null)
			{
				m_Scene.Destructor();
				m_Scene = null;
			}

			if (m_CopActor != null)
			{
				m_CopActor.Destructor();
				m_CopActor = null;
			}

			if (m_RacerActor != null)
			{
				m_RacerActor.Destructor();
				m_RacerActor = null;
			}

			if (m_CopRaycastCarComponent != null)
			{
				m_CopRaycastCarComponent.Destructor();
				m_CopRaycastCarComponent = null;
			}

			if (m_RacerRaycastCarComponent != null)
			{
				m_RacerRaycastCarComponent.Destructor();
				m_RacerRaycastCarComponent = null;
			}

			if (m_CutscenePlayer != null)
			{
				m_CutscenePlayer.Destructor();
				m_CutscenePlayer = null;
			}

			base.Destructor();
		}

		/// <summary>
		/// True from the arrival of a car change event until the loaded actor replaces the old one.
		/// </summary>
		public bool IsCarLoading()
		{
			return m_CopCarLoading || m_RacerCarLoading;
		}

		/// <summary>
		/// m_Scene is dereferenced without a check, so this runs correctly only between
		/// construction and Destructor.
		/// </summary>
		public override void SetOrientation(Orientation orientation)
		{
			base.SetOrientation(orientation);

			// Example: 800 by 480 gives a ratio of about 1.667.
			float ratio = (float)GetWidth()/(float)GetHeight();

			if (m_Scene.GetDefaultCamera() != null)
			{
				m_Scene.GetDefaultCamera().SetAspectRatio(ratio);
			}
		}

		/// <summary>
		/// Always returns false. The main work waits while the continue or low-memory dialog is
		/// showing.
		/// </summary>
		public override bool OnUpdate(Timestep timestep)
		{
			// Runs even while a dialog blocks the rest of the update.
			cynovik.ipsp.IPSP.GetIPSP().Update();

			if (m_ContinueGameDialogShowing)
			{
				return false;
			}

			m_RoadSpeed = Tweaks.GetMainMenuRoadSpeed();

			// The tap timer stops advancing once it reaches 10000. After 1000 ms without a tap,
			// the count falls back to 1.
			if (m_TimeSinceLastTap < 10000)
			{
				m_TimeSinceLastTap += timestep.GetMilliseconds();
				if (m_TimeSinceLastTap > 1000)
				{
					m_PointerTapCount=1;
				}
			}

			// A count above 2 means three taps, each within 350 ms of the previous one.
			if (m_PointerTapCount > 2)
			{
				if (!m_IntroSkipped)
				{
					m_CutscenePlayer.StopCutscene();
					m_IntroSkipped = true;
				}
				m_PointerTapCount = 1;
			}

			if (m_CutscenePlayer != null)
			{
				m_CutscenePlayer.Update(timestep);
			}

			if (m_CameraControllerManager != null)
			{
				m_CameraControllerManager.UpdateControllers(timestep);
			}

			// The car state runs before UpdateCarActor so the offset computed this frame is
			// applied this frame.
			UpdateCarState(timestep);

			UpdateNoise(timestep);

			// Both the node and the actor must exist. A car whose actor was nulled is skipped.
			if (m_CopNode != null && m_CopActor != null)
			{
				UpdateCarActor(timestep, m_CopActor, m_CopRaycastCarComponent, m_CopNode, GetNoise(true));
			}

			if (m_RacerNode != null && m_RacerActor != null)
			{
				UpdateCarActor(timestep, m_RacerActor, m_RacerRaycastCarComponent, m_RacerNode, GetNoise(false));
			}

			UpdateRoadMeshes(timestep);
			
			// Components get their fixed step before the frame step, after the car poses have been
			// written.
			m_ComponentUpdateManager.FixedUpdate(timestep);
			m_ComponentUpdateManager.FrameUpdate(timestep);

			m_FadeLayer.OnUpdate(timestep);

			// Waits for the unfinished-event dialog flag, which is set at the end of the first
			// update. The start UI therefore appears no earlier than the second update. If the
			// continue dialog was shown, it appears after the dialog closes, with any screen
			// chosen by ContinuePreviousEvent.
			if (Application.GetApplication().GetHasShownUnfinishedEventDialog() == true && m_UiCreated == false)
			{
				m_UiCreated = true;

				// The device token is registered together with the locale code of the current
				// options locale, only when the platform returns a token.
				byte[] deviceToken = cynovik.Platform.GetPlatform().GetDeviceToken();
				if (deviceToken != null)
				{
					LocaleUtilities.Locale locale = (LocaleUtilities.Locale) Application.GetApplication().GetOptions().locale.GetValue();
					cynovik.ipsp.IPSP.GetIPSP().RegisterDeviceToken(deviceToken, LocaleUtilities.GetLocaleCode(locale));
				}
				
				if(m_TransitionToScreen == (int)TransitionToScreen.SCREEN_MAINMENU)
				{
					GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateLayoutLayer(Screen.SCREEN_MAINMENU));

					m_NoiseSpeedFilter.SetTargetValue(Tweaks.GetCarNoiseSpeedInMainMenu(), 1000, InterpolationType.INTERP_Linear);
					m_NoiseSizeXFilter.SetTargetValue(Tweaks.GetCarNoiseSizeXInMainMenu(), 1000, InterpolationType.INTERP_Linear);
					m_NoiseSizeZFilter.SetTargetValue(Tweaks.GetCarNoiseSizeZInMainMenu(), 1000, InterpolationType.INTERP_Linear);
				}
				else if(m_TransitionToScreen == (int)TransitionToScreen.SCREEN_UPSELL && SYDARO.TrialMode)
				{
					GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateLayoutLayer(Screen.SCREEN_UPSELL_FIRST));

					m_NoiseSpeedFilter.SetTargetValue(Tweaks.GetCarNoiseSpeedInMainMenu(), 1000, InterpolationType.INTERP_Linear);
					m_NoiseSizeXFilter.SetTargetValue(Tweaks.GetCarNoiseSizeXInMainMenu(), 1000, InterpolationType.INTERP_Linear);
					m_NoiseSizeZFilter.SetTargetValue(Tweaks.GetCarNoiseSizeZInMainMenu(), 1000, InterpolationType.INTERP_Linear);
				}
				else if(m_TransitionToScreen == (int)TransitionToScreen.SCREEN_CAREER)
				{
					// In trial mode the career screen opens without the cop camera animation.
					if(!SYDARO.TrialMode)
					{
						PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_COP");
					}
					GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateLayoutLayer(Screen.SCREEN_CAREER_SELECT));

					m_NoiseSpeedFilter.SetTargetValue(Tweaks.GetCarNoiseSpeedInMainMenu(), 1000, InterpolationType.INTERP_Linear);
					m_NoiseSizeXFilter.SetTargetValue(Tweaks.GetCarNoiseSizeXInMainMenu(), 1000, InterpolationType.INTERP_Linear);
					m_NoiseSizeZFilter.SetTargetValue(Tweaks.GetCarNoiseSizeZInMainMenu(), 1000, InterpolationType.INTERP_Linear);
				}
				else if(m_TransitionToScreen == (int)TransitionToScreen.SCREEN_LEADERBOARD)
				{
					GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateLayoutLayer(Screen.SCREEN_LB_SELECT_COP_OR_RACER));

					m_NoiseSpeedFilter.SetTargetValue(Tweaks.GetCarNoiseSpeedInMainMenu(), 1000, InterpolationType.INTERP_Linear);
					m_NoiseSizeXFilter.SetTargetValue(Tweaks.GetCarNoiseSizeXInMainMenu(), 1000, InterpolationType.INTERP_Linear);
					m_NoiseSizeZFilter.SetTargetValue(Tweaks.GetCarNoiseSizeZInMainMenu(), 1000, InterpolationType.INTERP_Linear);
				}
				else if(m_TransitionToScreen == (int)TransitionToScreen.SCREEN_EVENT)
				{
					// A career that is neither Cop nor Racer plays no animation.
					// GetEventSelectScreen then falls back to cop tier 1.
					CareerType career = Application.GetApplication().GetProgressionManager().GetSelectedCareer();
					if (career == CareerType.CareerType_Cop)
					{
						PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_COP");
					}
					else if (career == CareerType.CareerType_Racer)
					{
						PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_RACER");
					}

					String selectedTierID = Application.GetApplication().GetProgressionManager().GetSelectedTierID(career);
					// Turns the selected tier's index within the career into the matching
					// event-select screen.
					GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateLayoutLayer(GetEventSelectScreen(Application.GetApplication().GetProgressionManager().GetTierIndexInCareer(selectedTierID), career)));
				}
				else if(m_TransitionToScreen == (int)TransitionToScreen.SCREEN_CAR_SELECT_COP)
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_COP_TO_CARSELECT");
					GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateLayoutLayer(Screen.SCREEN_CAR_SELECT_COP));

					m_NoiseSpeedFilter.SetTargetValue(Tweaks.GetCarNoiseSpeedInCarSelect(), 1000, InterpolationType.INTERP_Linear);
					m_NoiseSizeXFilter.SetTargetValue(Tweaks.GetCarNoiseSizeXInCarSelect(), 1000, InterpolationType.INTERP_Linear);
					m_NoiseSizeZFilter.SetTargetValue(Tweaks.GetCarNoiseSizeZInCarSelect(), 1000, InterpolationType.INTERP_Linear);
				}
				else if(m_TransitionToScreen == (int)TransitionToScreen.SCREEN_CAR_SELECT_RACER)
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_RACER_TO_CARSELECT");
					GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateLayoutLayer(Screen.SCREEN_CAR_SELECT_RACER));

					m_NoiseSpeedFilter.SetTargetValue(Tweaks.GetCarNoiseSpeedInCarSelect(), 1000, InterpolationType.INTERP_Linear);
					m_NoiseSizeXFilter.SetTargetValue(Tweaks.GetCarNoiseSizeXInCarSelect(), 1000, InterpolationType.INTERP_Linear);
					m_NoiseSizeZFilter.SetTargetValue(Tweaks.GetCarNoiseSizeZInCarSelect(), 1000, InterpolationType.INTERP_Linear);			
				}
				else if(m_TransitionToScreen == (int)TransitionToScreen.SCREEN_MULTIPLAYER)
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_MAINMENU_TO_CAREERSELECT");

					// A connected session opens the friends screen. Otherwise the connecting
					// screen is pushed.
					NFSMultiplayer multiplayer = Application.GetApplication().GetNFSMultiplayer();
					if(multiplayer != null && multiplayer.IsConnected())
					{
						GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateLayoutLayer(Screen.SCREEN_LIVE_WITH_FRIENDS));
					}
					else
					{
						multiplayer = null;
						GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateLayoutLayer(Screen.SCREEN_CUSTOM_MATCH_CONNECTING));					
					}
					m_NoiseSpeedFilter.SetTargetValue(Tweaks.GetCarNoiseSpeedInMainMenu(), 1000, InterpolationType.INTERP_Linear);
					m_NoiseSizeXFilter.SetTargetValue(Tweaks.GetCarNoiseSizeXInMainMenu(), 1000, InterpolationType.INTERP_Linear);
					m_NoiseSizeZFilter.SetTargetValue(Tweaks.GetCarNoiseSizeZInMainMenu(), 1000, InterpolationType.INTERP_Linear);
				}
				else if(m_TransitionToScreen == (int)TransitionToScreen.SCREEN_QUICKRACE)
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_MAINMENU_TO_CAREERSELECT");
					GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateLayoutLayer(Screen.SCREEN_QUICK_RACE));
					
					m_NoiseSpeedFilter.SetTargetValue(Tweaks.GetCarNoiseSpeedInMainMenu(), 1000, InterpolationType.INTERP_Linear);
					m_NoiseSizeXFilter.SetTargetValue(Tweaks.GetCarNoiseSizeXInMainMenu(), 1000, InterpolationType.INTERP_Linear);
					m_NoiseSizeZFilter.SetTargetValue(Tweaks.GetCarNoiseSizeZInMainMenu(), 1000, InterpolationType.INTERP_Linear);
				}
				else if(m_TransitionToScreen == (int)TransitionToScreen.SCREEN_AUTOLOG)
				{
					// Makes the autolog screens' back button return to the main menu.
					Application.GetApplication().SetAutologBackButtonScreen((int)Screen.SCREEN_MAINMENU);
					if (Application.GetApplication().InAutologEvent())
					{
						GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateLayoutLayer(Screen.SCREEN_AUTOLOG_IN_EVENT));
					}
					else
					{
						GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateLayoutLayer(Screen.SCREEN_AUTOLOG_CONTENT));
					}
				}
			}

			// A queued animation starts only once the current cutscene stops, which chains
			// two-step camera moves such as a zoom followed by a career move.
			if (!m_CutscenePlayer.IsRunning() && m_NextCameraAnimID.Length != 0)
			{
				m_CutscenePlayer.StartCutscene(m_NextCameraAnimID);
				m_NextCameraAnimID = "";
			}

			// The composite camera is updated after any queued cutscene has started, so the
			// cutscene's camera is included this frame.
			if (m_CameraControllerManager != null)
			{
				m_CameraControllerManager.UpdateCompositeCamera(timestep);
			}

			// Checked on every update, but once the dialog is showing the early return above stops
			// it from being pushed again.
			if (Application.GetApplication().IsOutOfPersistantMemory())
			{
				DialogOptions options = new DialogOptions(TextManager.GetInstance().GetString("STRING_LOWMEMORYSAVE"));

				// The update callback always returns false.
				options.SetUpdateCallback(EternalWait);

				GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateDialog(options));

				Application.GetApplication().GetSaveGame().NoAvailablePersistantMemory();
				m_ContinueGameDialogShowing = true;
				m_RenderScene = false;
			}
			else if(Application.GetApplication().GetProgressionManager().HasUnfinishedEvent() && Application.GetApplication().GetHasShownUnfinishedEventDialog() == false)
			{
				string selectedEventID = Application.GetApplication().GetProgressionManager().GetSelectedEventID();
				RaceDescriptionComponent raceDesc = Application.GetApplication().GetGameDescription().GetRaceDescription(selectedEventID);

				String stringID;
				// A missing race description gives the racer text.
				if (raceDesc != null && raceDesc.IsCopEvent())
				{
					stringID = "UI_CONTINUE_PREVIOUS_EVENT_COP";
				}
				else
				{
					stringID = "UI_CONTINUE_PREVIOUS_EVENT_RACER";
				}

				DialogOptions options = new DialogOptions(TextManager.GetInstance().GetString(stringID));

				// Confirming resumes the previous event through ContinuePreviousEvent. Declining
				// returns to the menu through ContinueToMenu.
				options.SetConfirmCallback(this.ContinuePreviousEvent);
				options.SetDeclineCallback(this.ContinueToMenu);

				GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateDialog(options));
				m_ContinueGameDialogShowing = true;
				m_RenderScene = false;				
			}

			// Set on every update, which also unlocks the one-time UI push on the next update.
			Application.GetApplication().SetHasShownUnfinishedEventDialog(true);

			return false;
		}

		/// <summary>
		/// Static scratch transforms reused on every draw, shared by all instances of this layer.
		/// </summary>
		static Transform transform = new Transform();
		static Transform cutsceneTransform = new Transform();

		/// <summary>
		/// Draws nothing, not even the clear, until the scene has a default camera.
		/// </summary>
		public override void OnDraw(Renderer renderer)
		{
			if (m_Scene != null && m_Scene.GetDefaultCamera() != null)
			{
				renderer.Clear(m_Background);

				// The scene stays hidden while a dialog is up or the scene is switched off.
				if (!m_ContinueGameDialogShowing && m_RenderScene)
				{
					CameraComponent camComp = m_Scene.GetDefaultCamera();
					TransformComponent camTransform = camComp.GetActorUnsafe().GetTransformComponent();

					// Copies the camera actor's world transform into the scratch transform passed
					// to the renderer.
					transform.Set(camTransform.GetWorldTransform());

					renderer.SetCamera(camComp.GetM3GCamera(), transform);
					renderer.Render(m_Scene);

					// The cutscene root is drawn with an identity transform, so its node positions
					// are used as given.
					if (m_RenderCameraMeshes)
					{
						cutsceneTransform.SetIdentity();

						renderer.Render(m_CutscenePlayer.GetRootNode(), cutsceneTransform);
					}
				}
			}
		}

		/// <summary>
		/// Returns the combined result of the handlers below, or false while blocked.
		/// </summary>
		public override bool OnEvent(Event event_)
		{
			// While blocked, only two events are acted on, and every event is reported unhandled.
			if(m_ContinueGameDialogShowing || !m_RenderScene)
			{
				if (event_.GetType() == (int)GameEvent.UI_DIALOG_CLOSED)
				{
					m_ContinueGameDialogShowing = false;
				}

				if (event_.GetType() == (int)GameEvent.UI_SCREEN_STATE_TRANSITIONED)
				{
					ScreenStateTransitionEvent screenStateTransitionEvent = event_ as ScreenStateTransitionEvent;

					// Once an event-select screen reaches its display state, the 3D scene is drawn
					// again. This ends the hidden period after ContinuePreviousEvent.
					if (screenStateTransitionEvent != null && EventSelectLayoutLayer.IsEventSelectScreen(screenStateTransitionEvent.m_CurrentScreen))
					{
						if (screenStateTransitionEvent.m_ScreenState == (int)ScreenState.SCREENSTATE_DISPLAY)
						{
							m_RenderScene = true;
						}
					}
				}
				
				return false;
			}

			// Camera controllers receive every event that reaches this point, before the specific
			// handlers.
			m_CameraControllerManager.OnEvent(event_);
			
			// Arrival on the layer stack adds the fade layer, fades in and starts the menu music.
			if(event_.GetType() == (int)Event.CoreEventType.LAYER_INSERT)
			{
				GetLayerStack().Push(m_FadeLayer);
				m_FadeLayer.FadeIn();
				SoundManager.GetSoundManager().StartMusic("music/music/main_menu");
			}

			if(event_.GetType() == (int)Event.CoreEventType.POINTER_RELEASE)
			{
				// A release within 350 ms of the previous one counts as a quick tap. Every release
				// restarts the timer.
				if(m_TimeSinceLastTap < 350)
				{
					m_PointerTapCount++;
				}

				m_TimeSinceLastTap = 0;
			}

			// Each Dispatch call runs its handler only for the matching event type.
			// UI_SCREEN_TRANSITION is passed to OnScreenTransitionEvent and then to
			// OnChangedCareerItemEvent.
			EventDispatch dispatch = new EventDispatch(event_);
			dispatch.Dispatch(this, OnTransitionMainMenuEventDelegate, GameEvent.UI_TRANSITION_MAIN_MENU);
			dispatch.Dispatch(this, OnTransitionCareerEventDelegate, GameEvent.UI_TRANSITION_CAREER);
			dispatch.Dispatch(this, OnScreenTransitionEventDelegate, GameEvent.UI_SCREEN_TRANSITION);
			dispatch.Dispatch(this, OnChangedCareerItemEventDelegate, GameEvent.UI_SCREEN_TRANSITION);
			dispatch.Dispatch(this, OnPlayerCopCarChangedEventDelegate, GameEvent.UI_PLAYER_COP_CAR_CHANGED);			
			dispatch.Dispatch(this, OnPlayerRacerCarChangedEventDelegate, GameEvent.UI_PLAYER_RACER_CAR_CHANGED);			
			dispatch.Dispatch(this, OnRacerCarColourChangedEventDelegate, GameEvent.UI_RACER_CAR_COLOUR_CHANGED);
			dispatch.Dispatch(this, OnTransitionToFreelookEventDelegate, GameEvent.UI_TRANSITION_TO_FREELOOK);
			dispatch.Dispatch(this, OnTransitionFromFreelookEventDelegate, GameEvent.UI_TRANSITION_FROM_FREELOOK);
			dispatch.Dispatch(this, OnTransitionToCarSelectEventDelegate, GameEvent.UI_TRANSITION_TO_CARSELECT);
			dispatch.Dispatch(this, OnTransitionFromCarSelectEventDelegate, GameEvent.UI_TRANSITION_FROM_CARSELECT);

			return dispatch.GetResult();
		}

		/// <summary>
		/// Poses one car each frame. X and Z come from the node and Y from the actor's own current
		/// position, then the roll offset (selected car only) and the noise are added. Rotation is
		/// copied from the node, and each wheel spins in step with the road speed.
		/// </summary>
		private void UpdateCarActor(Timestep timestep, Actor carActor, RaycastCarComponent raycastCarComponent, Node carNode, Vector3 noise)
		{
			Vector3 position = new Vector3(carNode.GetXTranslation(),
											  carActor.GetTransformComponent().GetLocalPosition().mY,
											  carNode.GetZTranslation());

			// Only the car matching m_SelectedCarType receives the roll offset. The other stays on
			// its node position.
			if (m_SelectedCarType == CareerType.CareerType_Racer)
			{
				if (carActor == m_RacerActor)
				{
					position.mZ += m_CarZTranslation;
				}
			}
			else if (m_SelectedCarType == CareerType.CareerType_Cop)
			{
				if (carActor == m_CopActor)
				{
					position.mZ += m_CarZTranslation;
				}
			}

			position += noise;

			carActor.GetTransformComponent().SetLocalPosition(position);

			// A new four-float array is allocated on each call to receive the node's orientation
			// quaternion.
			float[] quat = new float[4];
			carNode.GetOrientationQuat(ref quat);
			carActor.GetTransformComponent().SetLocalRotation(new Quat(quat[0], quat[1], quat[2], quat[3]));

			List<RaycastAxleComponent> axles = raycastCarComponent.GetAxles();
			foreach (RaycastAxleComponent axle in axles)
			{
				List<RaycastAxleComponent.WheelAttachment> wheelAttachments = axle.GetWheelAttachments();
				foreach (RaycastAxleComponent.WheelAttachment wheelAttachment in wheelAttachments)
				{
					RaycastWheelComponent wheel = wheelAttachment.GetWheel();
					// Road speed divided by wheel circumference, times the frame seconds, gives
					// the rotation passed in negated. Example: speed 20 and circumference 2 give
					// 10, and over 0.016 s the value passed is -0.16.
					float arcSize = m_RoadSpeed / wheel.GetCircumference();
					wheel.RotateWheelAroundAxle(-arcSize * timestep.GetSeconds());
				}
			}
		}

		/// <summary>
		/// Scrolls each road segment toward -Z and moves any segment that passes the reset point
		/// forward by the length of the whole strip, so the segments loop end to end.
		/// </summary>
		private void UpdateRoadMeshes(Timestep timestep)
		{
			float segmentLength = 256.0f;

			// Example with 5 segments: resetStart = -(256 + 256*2/2) = -512 and segmentOffset =
			// 1280, so a segment at -515 jumps to 765.
			float resetStart = -(segmentLength + ((segmentLength*((float)(m_RoadMeshes.Count - 3)))/2.0f));
			float segmentOffset = segmentLength*m_RoadMeshes.Count;

			foreach (Actor roadMesh in m_RoadMeshes)
			{
				TransformComponent roadTransform = roadMesh.GetTransformComponent();
				Vector3 position = roadTransform.GetLocalPosition();
				position.mZ -= m_RoadSpeed*timestep.GetSeconds();

				if (position.mZ <= resetStart)
				{
					position.mZ += segmentOffset;
				}

				roadTransform.SetLocalPosition(position);
			}
		}

		/// <summary>
		/// Chooses camera animations for a screen change. The first switch handles what the player
		/// left and the second what they entered, so one event can start two animations in that
		/// order and may also queue a third in m_NextCameraAnimID. Always returns true.
		/// </summary>
		public bool OnScreenTransitionEvent(Event e)
		{
			ScreenTransitionEvent screenTransitionEvent = e as ScreenTransitionEvent;

			m_CurrentScreenFrom = screenTransitionEvent.m_ScreenFrom;
			m_CurrentScreenTo = screenTransitionEvent.m_ScreenTo;

			switch((Screen)m_CurrentScreenFrom)
			{
			case Screen.SCREEN_MAINMENU:
				// Going to career select or the leaderboard choice plays the zoom version of the
				// main-menu move.
				if(m_CurrentScreenTo == (int)Screen.SCREEN_CAREER_SELECT ||
					m_CurrentScreenTo == (int)Screen.SCREEN_LB_SELECT_COP_OR_RACER)
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_MAINMENU_TO_CAREERSELECT_ZOOM");
				}
				else if(m_CurrentScreenTo == (int)Screen.SCREEN_AUTOLOG_CONNECTING || m_CurrentScreenTo == (int)Screen.SCREEN_AUTOLOG_MAIN ||
						m_CurrentScreenTo == (int)Screen.SCREEN_AUTOLOG_CONTENT)
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_MAINMENU_TO_CAREERSELECT_ZOOM");

					CareerType career = Application.GetApplication().GetProgressionManager().GetSelectedCareer();
					if (career == CareerType.CareerType_Cop)
					{
						m_NextCameraAnimID = "CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_COP";
					}
					else
					{
						m_NextCameraAnimID = "CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_RACER";
					}				
				}
				else
				{
					// Any other target plays the plain main-menu move. Only the cop career select
					// target also queues the cop view.
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_MAINMENU_TO_CAREERSELECT");
					if(m_CurrentScreenTo == (int)Screen.SCREEN_CAREER_COP_SELECT)
					{
						m_NextCameraAnimID = "CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_COP";
					}				
				}
				break;
			// Leaving car select for the in-event autolog screen moves the camera to the selected
			// career's car.
			case Screen.SCREEN_CAR_SELECT_COP:
			case Screen.SCREEN_CAR_SELECT_RACER:
				if(m_CurrentScreenTo == (int)Screen.SCREEN_AUTOLOG_IN_EVENT)
				{
					CareerType career = Application.GetApplication().GetProgressionManager().GetSelectedCareer();
					if (career == CareerType.CareerType_Cop)
					{
						PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_CARSELECT_TO_COP");
					}
					else
					{
						PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_CARSELECT_TO_RACER");
					}
				}
				break;
			}

			switch((Screen)m_CurrentScreenTo)
			{
			case Screen.SCREEN_MAINMENU:
				// Returning from career select or the leaderboard choice plays the zoom-out.
				// Returning from cop career select first goes back to career select and then
				// queues the move to the main menu.
				if(m_CurrentScreenFrom == (int)Screen.SCREEN_CAREER_SELECT ||
				   m_CurrentScreenFrom == (int)Screen.SCREEN_LB_SELECT_COP_OR_RACER)
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_MAINMENU_ZOOM");
				}
				else if(m_CurrentScreenFrom != (int)Screen.SCREEN_CAREER_COP_SELECT)
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_MAINMENU");
				}
				else
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_COP_TO_CAREERSELECT");
					m_NextCameraAnimID = "CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_MAINMENU";
				}
				break;
			// Coming from upsell or cop select opened from the main menu plays no animation. In
			// trial mode the camera first moves to the cop and then queues the move into car
			// select.
			case Screen.SCREEN_CAR_SELECT_COP:
				m_RenderCameraMeshes = true;
				if(m_CurrentScreenFrom != (int)Screen.SCREEN_UPSELL && 
				   m_CurrentScreenFrom != (int)Screen.SCREEN_CAR_SELECT_COP_FROM_MAINMENU)
				{     
					if(SYDARO.TrialMode)
					{
						PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_COP");
						m_NextCameraAnimID = "CAMERA_MAINMENU_TRANSITION_COP_TO_CARSELECT";
					}
					else
					{
						PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_COP_TO_CARSELECT");
					}
				}
				break;
			case Screen.SCREEN_CAR_SELECT_RACER:
				// The same rule as for the cop, with the racer-from-main-menu screen also
				// excluded. Here the camera meshes are switched on only inside the condition.
				if(m_CurrentScreenFrom != (int)Screen.SCREEN_CAR_SELECT_RACER_FROM_MAINMENU && 
				   m_CurrentScreenFrom != (int)Screen.SCREEN_UPSELL && 
					m_CurrentScreenFrom != (int)Screen.SCREEN_CAR_SELECT_COP_FROM_MAINMENU)
				{
					m_RenderCameraMeshes = true;
					if(SYDARO.TrialMode)
					{
						PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_RACER");
						m_NextCameraAnimID = "CAMERA_MAINMENU_TRANSITION_RACER_TO_CARSELECT";
					}
					else
					{
						PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_RACER_TO_CARSELECT");
					}
				}
				break;
			case Screen.SCREEN_CAREER_SELECT:
				// Leaving a cop tier plays cop-to-career. Leaving a racer tier plays
				// racer-to-career.
				if(m_CurrentScreenFrom == (int)Screen.SCREEN_EVENT_SELECT_COP_TIER1 ||
				   m_CurrentScreenFrom == (int)Screen.SCREEN_EVENT_SELECT_COP_TIER2 ||
					m_CurrentScreenFrom == (int)Screen.SCREEN_EVENT_SELECT_COP_TIER3 ||
					m_CurrentScreenFrom == (int)Screen.SCREEN_EVENT_SELECT_COP_TIER4)
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_COP_TO_CAREERSELECT");
				}
				else if(m_CurrentScreenFrom == (int)Screen.SCREEN_EVENT_SELECT_RACER_TIER1 ||
						m_CurrentScreenFrom == (int)Screen.SCREEN_EVENT_SELECT_RACER_TIER2 ||
						m_CurrentScreenFrom == (int)Screen.SCREEN_EVENT_SELECT_RACER_TIER3 ||
					    m_CurrentScreenFrom == (int)Screen.SCREEN_EVENT_SELECT_RACER_TIER4)
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_RACER_TO_CAREERSELECT");
				}
				// In trial mode, coming back from car select plays car-to-car-view and queues the
				// move out to career select.
				if(SYDARO.TrialMode)
				{
					if(m_CurrentScreenFrom == (int)Screen.SCREEN_CAR_SELECT_COP)
					{
						PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_CARSELECT_TO_COP");
						m_NextCameraAnimID = "CAMERA_MAINMENU_TRANSITION_COP_TO_CAREERSELECT";
					}
					else if(m_CurrentScreenFrom == (int)Screen.SCREEN_CAR_SELECT_RACER)
					{
						PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_CARSELECT_TO_RACER");
						m_NextCameraAnimID = "CAMERA_MAINMENU_TRANSITION_RACER_TO_CAREERSELECT";
					}
				}
				break;
			// Entering a cop tier comes from car select or from career select, each with its own
			// animation. Any other source plays nothing.
			case Screen.SCREEN_EVENT_SELECT_COP_TIER1:
			case Screen.SCREEN_EVENT_SELECT_COP_TIER2:
			case Screen.SCREEN_EVENT_SELECT_COP_TIER3:
			case Screen.SCREEN_EVENT_SELECT_COP_TIER4:
				if(m_CurrentScreenFrom == (int)Screen.SCREEN_CAR_SELECT_COP)
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_CARSELECT_TO_COP");
				}
				else if(m_CurrentScreenFrom == (int)Screen.SCREEN_CAREER_SELECT)
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_COP");
				}
				break;
			case Screen.SCREEN_EVENT_SELECT_RACER_TIER1:
			case Screen.SCREEN_EVENT_SELECT_RACER_TIER2:
			case Screen.SCREEN_EVENT_SELECT_RACER_TIER3:
			case Screen.SCREEN_EVENT_SELECT_RACER_TIER4:
				if(m_CurrentScreenFrom == (int)Screen.SCREEN_CAR_SELECT_RACER)
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_CARSELECT_TO_RACER");
				}
				else if(m_CurrentScreenFrom == (int)Screen.SCREEN_CAREER_SELECT)
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_RACER");
				}
				break;
			// Leaving a leaderboard side returns the camera from that car to the selection view.
			case Screen.SCREEN_LB_SELECT_COP_OR_RACER:
				if(m_CurrentScreenFrom == (int)Screen.SCREEN_LB_COP_SELECT)
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_COP_TO_CAREERSELECT");
				}
				else if(m_CurrentScreenFrom == (int)Screen.SCREEN_LB_RACER_SELECT)
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_RACER_TO_CAREERSELECT");
				}
				break;
			case Screen.SCREEN_LB_COP_SELECT:
				if(m_CurrentScreenFrom == (int)Screen.SCREEN_LB_SELECT_COP_OR_RACER)
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_COP");
				}
				break;
			case Screen.SCREEN_LB_RACER_SELECT:
				if(m_CurrentScreenFrom == (int)Screen.SCREEN_LB_SELECT_COP_OR_RACER)
				{
					PlayCameraAnimation("CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_RACER");
				}
				break;
			// These screens are listed with no camera change.
			case Screen.SCREEN_CAREER_COP_SELECT:
				break;
			case Screen.SCREEN_CAREER_COP_LOBBY:
				break;
			case Screen.SCREEN_CAREER_RACER_LOBBY:
				break;
			case Screen.SCREEN_CAREER_STATS_COP:
				break;
			case Screen.SCREEN_CAREER_ACHIEVEMENTS_COP:
				break;
			case Screen.SCREEN_CAREER_STATS_RACER:
				break;
			case Screen.SCREEN_CAREER_ACHIEVEMENTS_RACER:
				break;
			}
			return true;
		}

		/// <summary>
		/// A next career of 1 snaps the camera to the cop view. Any other value snaps it to the
		/// racer view.
		/// </summary>
		public bool OnChangedCareerItemEvent(Event e)
		{
			ChangedCareerItemEvent changedCareerItemEvent = e as ChangedCareerItemEvent;

			if (changedCareerItemEvent.m_NextCareer == 1)
			{
				SnapCameraAnimationToEnd("CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_COP"); 
			}
			else
			{
				SnapCameraAnimationToEnd("CAMERA_MAINMENU_TRANSITION_CAREERSELECT_TO_RACER"); 
			}
			return true;
		}

		/// <summary>
		/// Starts replacing the racer car. When no cop load is running, it builds a loader and
		/// rolls the current racer off, forward or backward as the event asks. Otherwise it only
		/// stores the car id in m_ResetRacerCarID.
		/// </summary>
		public bool OnPlayerRacerCarChangedEvent(Event e)
		{
			PlayerRacerCarChanged playerRacerCarChangedEvent = e as PlayerRacerCarChanged;

			m_RacerCarLoading = true;

			String carID = playerRacerCarChangedEvent.m_CarID;
			CareerType career = CareerType.CareerType_Racer;
			// The description supplies the prefab file. The colour comes from the player's saved
			// progression for this car.
			CarDescriptionComponent carDescriptionComponent = Application.GetApplication().GetGameDescription().GetCarDescription(carID, career);

			Color bodyColor = Application.GetApplication().GetProgressionManager().GetCarColor(carID);

			Texture2D environmentMap = HemisphereMapDatabase.GetFrontEndRacerTexture();

			// With a cop load in flight, the racer load is deferred and m_RacerCarLoading stays
			// true.
			if (m_CopCarLoading == false)
			{
				m_CarLoaderTask = new CarLoaderTask(carDescriptionComponent.GetPrefabFilename(), true, false, false, bodyColor, environmentMap, m_CameraControllerManager);

				m_SelectedCarType = CareerType.CareerType_Racer;

				CarDirection carDirection = CarDirection.CARDIRECTION_BACKWARD;
				if (playerRacerCarChangedEvent.m_DriveForward)
				{
					carDirection = CarDirection.CARDIRECTION_FORWARD;
				}

				DriveOff(carDirection);
			}
			else
			{
				m_ResetRacerCarID = carID;
			}

			return true;
		}

		/// <summary>
		/// Starts replacing the cop car. It builds a loader with no check for a running load,
		/// replacing any in m_CarLoaderTask, and rolls the cop off.
		/// </summary>
		public bool OnPlayerCopCarChangedEvent(Event e)
		{
			PlayerCopCarChanged playerCopCarChangedEvent = e as PlayerCopCarChanged;

			m_CopCarLoading = true;

			String carID = playerCopCarChangedEvent.m_CarID;
			CareerType career = CareerType.CareerType_Cop;
			CarDescriptionComponent carDescriptionComponent = Application.GetApplication().GetGameDescription().GetCarDescription(carID, career);
			Color bodyColor = Application.GetApplication().GetProgressionManager().GetCarColor(carID);

			Texture2D environmentMap = HemisphereMapDatabase.GetFrontEndCopTexture();

			m_CarLoaderTask = new CarLoaderTask(carDescriptionComponent.GetPrefabFilename(), true, false, false, bodyColor, environmentMap, m_CameraControllerManager);

			m_SelectedCarType = CareerType.CareerType_Cop;

			CarDirection carDirection = CarDirection.CARDIRECTION_BACKWARD;
			if (playerCopCarChangedEvent.m_DriveForward)
			{
				carDirection = CarDirection.CARDIRECTION_FORWARD;
			}

			DriveOff(carDirection);

			return true;
		}

		/// <summary>
		/// Detaches the freelook controller from its car, removes the old actor from the component
		/// manager and the scene, then adds and activates the new one. This method does not call
		/// Destructor on the old actor.
		/// </summary>
		void SwapCarActor(Actor currentCarActor, Actor newCarActor)
		{
			m_FreelookCameraController.SetCarActor(null);
			m_ComponentUpdateManager.RemoveActor(currentCarActor);
			m_Scene.RemoveRootActor(currentCarActor);

			m_ComponentUpdateManager.AddActor(newCarActor);
			m_Scene.AddRootActor(newCarActor);
			m_ComponentUpdateManager.Activate();	
		}

		/// <summary>
		/// The new colour is applied to the current racer actor in place, with no reload.
		/// </summary>
		public bool OnRacerCarColourChangedEvent(Event e)
		{
			RacerCarColourChanged racerCarColourChangedEvent = e as RacerCarColourChanged;

			CarLoader.ApplyColor(m_RacerActor, racerCarColourChangedEvent.m_Color, false);

			return true;
		}

		/// <summary>
		/// Restarts the looping main-menu camera cutscene.
		/// </summary>
		public bool OnTransitionMainMenuEvent(Event e)
		{
			m_RenderCameraMeshes = true;
			m_CutscenePlayer.StartLoopingCutscene("CAMERA_MAINMENU_LOOP");
			return true;
		}

		/// <summary>
		/// In trial mode the career loop is not started, but camera meshes are still switched on.
		/// </summary>
		public bool OnTransitionCareerEvent(Event e)
		{
			m_RenderCameraMeshes = true;
			if (!SYDARO.TrialMode)
			{
				m_CutscenePlayer.StartLoopingCutscene("CAMERA_MAINMENU_CAREERSELECT_LOOP");
			}
			return true;
		}

		/// <summary>
		/// Hides the camera meshes and attaches the freelook camera to whichever car-select screen
		/// is on the screen stack, checking cop first and starting from the cutscene camera's
		/// position. It then cross-fades over 1.0 and sets the noise targets to zero. If neither
		/// screen is on the stack, the car actor is left unchanged.
		/// </summary>
		public bool OnTransitionToFreelookEvent(Event e)
		{
			m_RenderCameraMeshes = false;
			 
			if (LayoutLayerFactory.GetInstance().ScreenStackContainsScreen((int)Screen.SCREEN_CAR_SELECT_COP))
			{
				m_FreelookCameraController.SetCarActor(m_CopActor);
				m_FreelookCameraController.InitiliseFreelook(m_CutscenePlayer.GetCameraController().GetPosition());
			}
			else if (LayoutLayerFactory.GetInstance().ScreenStackContainsScreen((int)Screen.SCREEN_CAR_SELECT_RACER))
			{
				m_FreelookCameraController.SetCarActor(m_RacerActor);
				m_FreelookCameraController.InitiliseFreelook(m_CutscenePlayer.GetCameraController().GetPosition());
			}

			m_CameraControllerManager.CrossFadeTo(m_FreelookCameraController, 1.0f);

			m_NoiseSpeedFilter.SetTargetValue(0, 1000, InterpolationType.INTERP_Linear);
			m_NoiseSizeXFilter.SetTargetValue(0, 1000, InterpolationType.INTERP_Linear);
			m_NoiseSizeZFilter.SetTargetValue(0, 1000, InterpolationType.INTERP_Linear);

			return true;
		}

		public bool OnTransitionFromFreelookEvent(Event e)
		{
			// Cross-fades back to the cutscene camera in polar form around the freelook look-at
			// point, and restores the main-menu noise.
			m_CameraControllerManager.CrossFadeToInPolar(m_CutscenePlayer.GetCameraController(), 1.0f, m_FreelookCameraController.GetLookAt());

			m_NoiseSpeedFilter.SetTargetValue(Tweaks.GetCarNoiseSpeedInMainMenu(), 1000, InterpolationType.INTERP_Linear);
			m_NoiseSizeXFilter.SetTargetValue(Tweaks.GetCarNoiseSizeXInMainMenu(), 1000, InterpolationType.INTERP_Linear);
			m_NoiseSizeZFilter.SetTargetValue(Tweaks.GetCarNoiseSizeZInMainMenu(), 1000, InterpolationType.INTERP_Linear);

			return true;
		}

		public bool OnTransitionToCarSelectEvent(Event e)
		{
			// Car select uses its own noise speed and size, reached over 1000 ms.
			m_NoiseSpeedFilter.SetTargetValue(Tweaks.GetCarNoiseSpeedInCarSelect(), 1000, InterpolationType.INTERP_Linear);
			m_NoiseSizeXFilter.SetTargetValue(Tweaks.GetCarNoiseSizeXInCarSelect(), 1000, InterpolationType.INTERP_Linear);
			m_NoiseSizeZFilter.SetTargetValue(Tweaks.GetCarNoiseSizeZInCarSelect(), 1000, InterpolationType.INTERP_Linear);			

			return true;
		}

		public bool OnTransitionFromCarSelectEvent(Event e)
		{
			m_NoiseSpeedFilter.SetTargetValue(Tweaks.GetCarNoiseSpeedInMainMenu(), 1000, InterpolationType.INTERP_Linear);
			m_NoiseSizeXFilter.SetTargetValue(Tweaks.GetCarNoiseSizeXInMainMenu(), 1000, InterpolationType.INTERP_Linear);
			m_NoiseSizeZFilter.SetTargetValue(Tweaks.GetCarNoiseSizeZInMainMenu(), 1000, InterpolationType.INTERP_Linear);			
			
			return true;
		}

		/// <summary>
		/// Only unregisters from the factory and clears its cutscene player. Unlike Destructor, it
		/// destroys nothing.
		/// </summary>
		public void Dispose()
		{
			LayoutLayerFactory.GetInstance().RemoveEventListener(this);
			LayoutLayerFactory.GetInstance().ClearCutscenePlayer();
		}

		EventDispatch.DispathEventToTypeCallback OnScreenTransitionEventDelegate;
		EventDispatch.DispathEventToTypeCallback OnChangedCareerItemEventDelegate;
		EventDispatch.DispathEventToTypeCallback OnPlayerRacerCarChangedEventDelegate;
		EventDispatch.DispathEventToTypeCallback OnPlayerCopCarChangedEventDelegate;
		EventDispatch.DispathEventToTypeCallback OnRacerCarColourChangedEventDelegate;
		EventDispatch.DispathEventToTypeCallback OnTransitionMainMenuEventDelegate;
		EventDispatch.DispathEventToTypeCallback OnTransitionCareerEventDelegate;
		EventDispatch.DispathEventToTypeCallback OnTransitionToFreelookEventDelegate;
		EventDispatch.DispathEventToTypeCallback OnTransitionFromFreelookEventDelegate;
		EventDispatch.DispathEventToTypeCallback OnTransitionToCarSelectEventDelegate;
		EventDispatch.DispathEventToTypeCallback OnTransitionFromCarSelectEventDelegate;

		/// <summary>
		/// Resumes the unfinished event. It reports the main menu and then career select to the
		/// factory, sets the career from the race (racer when the description is missing) and the
		/// tier when known. It then retargets the start screen to event select, so OnUpdate pushes
		/// it once the dialog has closed. m_RenderScene stays false until that screen displays.
		/// </summary>
		private void ContinuePreviousEvent()
		{
			string selectedEventID = Application.GetApplication().GetProgressionManager().GetSelectedEventID();
			RaceDescriptionComponent raceDesc = Application.GetApplication().GetGameDescription().GetRaceDescription(selectedEventID);
			
			LayoutLayerFactory.GetInstance().ChangedToScreen((int)Screen.SCREEN_MAINMENU);
			LayoutLayerFactory.GetInstance().ChangedToScreen((int)Screen.SCREEN_CAREER_SELECT);

			CareerType career;
			if (raceDesc != null && raceDesc.IsCopEvent())
			{
				career = CareerType.CareerType_Cop;
			}
			else
			{
				career = CareerType.CareerType_Racer;
			}
			Application.GetApplication().GetProgressionManager().SetSelectedCareer(career);

			if (raceDesc != null)
			{
				Application.GetApplication().GetProgressionManager().SetSelectedTierID(raceDesc.GetParentTier().GetTierID(), career);
			}
			
			m_TransitionToScreen = (int)TransitionToScreen.SCREEN_EVENT;
		}
		
		/// <summary>
		/// Drops the unfinished event, saves, and shows the scene again. The start screen is
		/// unchanged.
		/// </summary>
		private void ContinueToMenu()
		{
			Application.GetApplication().GetProgressionManager().SetHasUnfinishedEvent(false);
			Application.GetApplication().GetSaveGame().Save();

			m_RenderScene = true;
		}
		
		/// <summary>
		/// Always false. It is the update callback of the low-memory dialog.
		/// </summary>
		private bool EternalWait(Timestep t)
		{
			return false;
		}

		/// <summary>
		/// Records the roll direction and restarts the state timer in the drive-off state.
		/// </summary>
		void DriveOff(CarDirection direction)
		{
			m_CarDirection = direction;
			SetCarState(CarState.CARSTATE_DRIVEOFF);
		}

		/// <summary>
		/// Resets the timer, so each state's ramp starts from zero.
		/// </summary>
		void SetCarState(CarState carState)
		{
			m_CarState = carState;
			m_CarStateTime = 0.0f;
		}

		/// <summary>
		/// Advances the car roll state machine by one frame. Examples with forward direction: 200
		/// ms into drive-off gives (200/400)^2 * 16 = 4, and 200 ms into drive-on gives
		/// -((200/400)^2 * 16) = -4. The car leaves toward +16 and returns from -16, and backward
		/// flips both signs.
		/// </summary>
		void UpdateCarState(Timestep timestep)
		{
			m_CarStateTime += timestep.GetMilliseconds();

			switch (m_CarState)
			{
			case CarState.CARSTATE_NONE:

				break;
			case CarState.CARSTATE_IDLE:
				m_CarZTranslation = 0.0f;
				break;
			case CarState.CARSTATE_DRIVEOFF:
				// At or after 400 ms the loader starts and the car stays offscreen. The offset
				// keeps the last ramp value set before that frame.
				if (m_CarStateTime >= CAR_ROLLOFF_DURATION)
				{
					m_CarLoaderTask.Start();
					SetCarState(CarState.CARSTATE_OFFSCREEN);
				}
				else
				{
					// Squaring gives an ease-in, so the car starts slowly and speeds up as it
					// leaves.
					float t = m_CarStateTime / CAR_ROLLOFF_DURATION;
					t *= t;
					float offset = t * CAR_ROLLOFF_DISTANCE;

					if (m_CarDirection == CarDirection.CARDIRECTION_BACKWARD)
					{
						offset = -offset;
					}
					m_CarZTranslation = offset;
				}
				break;

			case CarState.CARSTATE_DRIVEON:
				if (m_CarStateTime >= CAR_ROLLON_DURATION)
				{
					// When the roll-on completes, the loaded event for the selected career is
					// posted. In trial mode a racer change deferred during the cop load is
					// replayed here.
					SetCarState(CarState.CARSTATE_IDLE);

					if (m_SelectedCarType == CareerType.CareerType_Cop)
					{
						LayoutLayerFactory.GetInstance().PostEvent(new PlayerCopCarLoaded());

						if (SYDARO.TrialMode && m_ResetRacerCarID != null)
						{
							OnPlayerRacerCarChangedEvent(new PlayerRacerCarChanged(m_ResetRacerCarID, true));
							m_ResetRacerCarID = null;
						}
					}
					else if (m_SelectedCarType == CareerType.CareerType_Racer)
					{
						LayoutLayerFactory.GetInstance().PostEvent(new PlayerRacerCarLoaded());
					}
				}
				else
				{
					float t = (CAR_ROLLON_DURATION - m_CarStateTime) / CAR_ROLLON_DURATION;	// t will move from 1 to 0
					t *= t;
					float offset = -(t * CAR_ROLLON_DISTANCE);

					if (m_CarDirection == CarDirection.CARDIRECTION_BACKWARD)
					{
						offset = -offset;
					}
					m_CarZTranslation = offset;
				}
				break;
			case CarState.CARSTATE_OFFSCREEN:
				// The cop load is checked first. The loaded actor replaces the old one and its
				// raycast component is fetched again, then the M3G cache is cleared and the
				// roll-on begins. If no load flag is set, the state stays offscreen.
				if (m_CopCarLoading && m_CarLoaderTask.GetProgress() >= 1.0f)
				{
					m_CopCarLoading = false;
					SwapCarActor(m_CopActor, m_CarLoaderTask.GetCarActor());
					m_CopActor = m_CarLoaderTask.GetCarActor();
					m_CopRaycastCarComponent = m_CopActor.GetComponent<RaycastCarComponent>(RaycastCarComponent.Type());
					m_CarLoaderTask = null;
					Application.GetApplication().ClearM3GCache();
					SetCarState(CarState.CARSTATE_DRIVEON);
				}
				else if (m_RacerCarLoading && m_CarLoaderTask.GetProgress() >= 1.0f)
				{
					m_RacerCarLoading = false;
					SwapCarActor(m_RacerActor, m_CarLoaderTask.GetCarActor());
					m_RacerActor = m_CarLoaderTask.GetCarActor();
					m_RacerRaycastCarComponent = m_RacerActor.GetComponent<RaycastCarComponent>(RaycastCarComponent.Type());
					m_CarLoaderTask = null;
					Application.GetApplication().ClearM3GCache();
					SetCarState(CarState.CARSTATE_DRIVEON);
				}
				
				break;
			}
		}

		/// <summary>
		/// Maps a tier index from 0 to 3 to tier screens 1 to 4 for the cop or racer career.
		/// Example: racer with index 2 gives SCREEN_EVENT_SELECT_RACER_TIER3. Any other index or
		/// career gives cop tier 1.
		/// </summary>
		public static int GetEventSelectScreen(int tierIndex, CareerType careerType)
		{
			if (careerType == CareerType.CareerType_Cop)
			{
				if(tierIndex == 0) return (int)Screen.SCREEN_EVENT_SELECT_COP_TIER1;
				else if(tierIndex == 1) return (int)Screen.SCREEN_EVENT_SELECT_COP_TIER2;
				else if(tierIndex == 2) return (int)Screen.SCREEN_EVENT_SELECT_COP_TIER3;
				else if(tierIndex == 3) return (int)Screen.SCREEN_EVENT_SELECT_COP_TIER4;
			}
			else if (careerType == CareerType.CareerType_Racer)
			{
				if(tierIndex == 0) return (int)Screen.SCREEN_EVENT_SELECT_RACER_TIER1;
				else if(tierIndex == 1) return (int)Screen.SCREEN_EVENT_SELECT_RACER_TIER2;
				else if(tierIndex == 2) return (int)Screen.SCREEN_EVENT_SELECT_RACER_TIER3;
				else if(tierIndex == 3) return (int)Screen.SCREEN_EVENT_SELECT_RACER_TIER4;
			}
			return (int)Screen.SCREEN_EVENT_SELECT_COP_TIER1;
		}
		
		/// <summary>
		/// The filters are advanced first so the timer uses this frame's speed. Example: speed 0.5
		/// over 0.016 s adds 0.008.
		/// </summary>
		private void UpdateNoise(Timestep timestep)
		{
			m_NoiseSpeedFilter.OnUpdate(timestep);
			m_NoiseSizeXFilter.OnUpdate(timestep);
			m_NoiseSizeZFilter.OnUpdate(timestep);

			m_NoiseTimer += timestep.GetSeconds() * m_NoiseSpeedFilter.GetValue();
		}

		/// <summary>
		/// Samples one-dimensional Perlin noise at fixed offsets from the shared timer, so the cop
		/// and racer, and the X and Z axes, wobble independently. Example: the cop at timer 1.2
		/// samples 1001.2 for X and 2001.2 for Z. Y is always zero.
		/// </summary>
		private Vector3 GetNoise(bool cop)
		{
			float copMutator = cop ? 1000.0f : 3000.0f;
			float copMutator2 = cop ? 2000.0f : 4000.0f;

			Vector3 noise = new Vector3(0, 0, 0);

			noise.mX = PerlinNoise.Noise1(m_NoiseTimer + copMutator)*m_NoiseSizeXFilter.GetValue();
			noise.mZ = PerlinNoise.Noise1(m_NoiseTimer + copMutator2)*m_NoiseSizeZFilter.GetValue();

			return noise;
		}

		/// <summary>
		/// Also switches on the camera meshes, so every camera animation started here is drawn in
		/// OnDraw.
		/// </summary>
		private void PlayCameraAnimation(string animID)
		{
			m_RenderCameraMeshes = true;
			m_CutscenePlayer.StartCutscene(animID);
		}

		/// <summary>
		/// Jumps the camera to the animation's final pose instead of playing it, and also switches
		/// on the camera meshes.
		/// </summary>
		private void SnapCameraAnimationToEnd(string animID)
		{
			m_RenderCameraMeshes = true;
			m_CutscenePlayer.SnapCutsceneToEnd(animID);
		}
	}
}
