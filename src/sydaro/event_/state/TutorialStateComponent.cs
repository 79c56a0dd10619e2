/*
 * Runs a guided driving tutorial as a race state, stepping through intro delay, accelerate,
 * steering, brake, nitro, bounty pop-up, handbrake turn and complete in that fixed order.
 * OnActivate sets driver and traffic states, disables power-ups, registers for the local driver's
 * events and enters the intro delay. Each fixed update advances a timer that pauses while tutorial
 * text animates and checks the current step's objective. The state moves on once the objective is
 * met and the step's minimum time has passed. The handbrake objective arrives through OnEvent, and
 * Skip jumps straight to complete. The complete step records tutorial completion and saves, then
 * calls Finish after the text hides.
 */
using System;
using cynovik;
using cynovik.componentsold;
using cynovik.app;
using cynovik.serialization;
using cynovik.ipsp;
using sydaro.car;
using sydaro.debug;
using sydaro.layers;
using sydaro.powerups;

namespace sydaro.event_.state
{
	public class TutorialStateComponent : RaceStateComponent, IEventListener
	{
		private enum SubState
		{
			SUBSTATE_NONE = 0,
			SUBSTATE_INTRO_DELAY,
			SUBSTATE_ACCELERATE,
			SUBSTATE_STEERING,
			SUBSTATE_BRAKE,
			SUBSTATE_NITRO,
			SUBSTATE_BOUNTY_POP_UP,
			SUBSTATE_HANDBRAKE_TURN,
			SUBSTATE_COMPLETE,
			SUBSTATE_COUNT
		}
		
		/// <summary>
		/// Starts at SUBSTATE_NONE so the first TransitionToSubState skips FinishCurrentSubState.
		/// </summary>
		private TutorialStateComponent.SubState m_CurrentSubState;
		
		/// <summary>
		/// Seconds spent in the current step. It is reset on each step start and only advanced
		/// while tutorial text is not animating, so animation time does not count toward the
		/// minimums.
		/// </summary>
		private float m_TimeInCurrentSubState;
		
		private RaycastDriver m_LocalDriver;
		
		/// <summary>
		/// The objective flags below are set once and not cleared in this class. m_NitroStarted
		/// marks that nitro became active, so completion can wait for it to end.
		/// </summary>
		private bool m_SteeringObjectiveComplete;
		
		private bool m_AccelerationObjectiveComplete;
		
		private bool m_BrakeObjectiveComplete;
		
		private bool m_NitroEnabled;
		
		private bool m_NitroStarted;
		
		private bool m_NitroObjectiveComplete;
				
		private bool m_ActionsEnabled;
		
		private bool m_HandbrakeEnabled;
		
		private bool m_HandbrakeTurnObjectiveComplete;
		
		/// <summary>
		/// Set once the completion text has been asked to hide, so Finish waits for that hide
		/// animation.
		/// </summary>
		private bool m_WaitingForTutorialTextToHide;
		
		/// <summary>
		/// Set by Skip so the complete step shows the skipped text and does not report completion.
		/// </summary>
		private bool m_WasSkipped;

		public TutorialStateComponent()
			: base()
		{
			this.m_CurrentSubState = TutorialStateComponent.SubState.SUBSTATE_NONE;
			this.m_TimeInCurrentSubState = 0f;
			this.m_LocalDriver = null;
			this.m_SteeringObjectiveComplete = false;
			this.m_AccelerationObjectiveComplete = false;
			this.m_BrakeObjectiveComplete = false;
			this.m_NitroEnabled = false;
			this.m_NitroStarted = false;
			this.m_NitroObjectiveComplete = false;
			this.m_HandbrakeTurnObjectiveComplete = false;
			this.m_WaitingForTutorialTextToHide = false;
			this.m_WasSkipped = false;
		}

		public static ComponentType Type()
		{
			return TutorialStateComponent.s_Type;
		}

		public override ComponentType GetType()
		{
			return TutorialStateComponent.Type();
		}

		public static Component Create()
		{
			return new TutorialStateComponent();
		}

		/// <summary>
		/// Reads nothing; all state comes from the constructor and OnActivate.
		/// </summary>
		public static void Deserialize( Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
		{
		}

		protected override void OnFixedUpdate( Timestep timestep)
		{
			base.OnFixedUpdate(timestep);
			this.FixedUpdateSubState(timestep);
		}

		public override bool OnEvent( Event event_)
		{
			// Counts a handbrake action only during the handbrake step and only once its text has
			// stopped animating, so presses made while the prompt animates are ignored. It returns
			// false in every case.
			if (this.m_CurrentSubState == TutorialStateComponent.SubState.SUBSTATE_HANDBRAKE_TURN && event_.GetType() == (int)sydaro.GameEvent.GameEvent.DRIVERACTION_Handbrake && !Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD().IsTutorialTextAnimating())
			{
				this.m_HandbrakeTurnObjectiveComplete = true;
				Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD().HideAllTutorialAnimations();
			}
			return false;
		}

		protected override void OnActivate()
		{
			this.m_RaceLayer.GetRaceComponent().SetDriverStates(RaceComponent.DriverStateMod.DRIVER_STATE_INGAME, RaceComponent.DriverStateMod.DRIVER_STATE_DISABLED, RaceComponent.TrafficState.TRAFFIC_INACTIVE);
			this.m_RaceLayer.GetNFSScene().GetCameraControllerManager().SnapToInGameCamera();
			this.m_LocalDriver = this.m_RaceLayer.GetRaceComponent().GetLocalDriver();
			// Registering as a listener is what lets OnEvent see the handbrake action;
			// OnDeactivate removes it and restores power-ups.
			this.m_LocalDriver.AddEventListener(this);
			this.m_LocalDriver.GetPowerUpManager().DisablePowerUpsForTutorial();
			this.m_RaceLayer.GetHUDLayer().GetTutorialHUD().InitialiseForTutorial();
			// Resetting to SUBSTATE_NONE first means the move into the intro delay does not run
			// FinishCurrentSubState for a step left over from an earlier activation.
			this.m_CurrentSubState = TutorialStateComponent.SubState.SUBSTATE_NONE;
			this.TransitionToSubState(TutorialStateComponent.SubState.SUBSTATE_INTRO_DELAY);
			bool isCop = this.m_RaceLayer.GetRaceComponent().GetLocalDriver().IsCop();
			string eventName = isCop ? "Cop Tutorial Track" : "Racer Tutorial Track";
			// Reports the tutorial start through IPSP, with the track name picked by whether the
			// local driver is a cop.
			IPSP.GetIPSP().LogEAServer(30045, 15, eventName);
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			this.m_LocalDriver.GetPowerUpManager().EnablePowerUps();
			this.m_LocalDriver.RemoveEventListener(this);
			Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD().ResetAfterTutorial();
			// Cleared only after the listener is removed and power-ups re-enabled, since both
			// steps need the driver reference.
			this.m_LocalDriver = null;
		}

		protected override bool EnableHorizonTilt()
		{
			return true;
		}

		public void Skip()
		{
			// Ignored once complete, so a repeated skip neither restarts the completion timer nor
			// saves again.
			if (this.m_CurrentSubState != TutorialStateComponent.SubState.SUBSTATE_COMPLETE)
			{
				this.m_WasSkipped = true;
				this.TransitionToSubState(TutorialStateComponent.SubState.SUBSTATE_COMPLETE);
			}
		}

		private void TransitionToSubState( TutorialStateComponent.SubState subState)
		{
			// Ends the old step's HUD animations and warning before the new step starts. Running
			// it afterwards would hide the animation the new step just showed.
			if (this.m_CurrentSubState != TutorialStateComponent.SubState.SUBSTATE_NONE)
			{
				this.FinishCurrentSubState();
			}
			this.m_CurrentSubState = subState;
			this.StartCurrentSubState();
		}

		private void StartCurrentSubState()
		{
			Application application = Application.GetApplication();
			TutorialHUD tutorialHUD = application.GetRaceLayer().GetHUDLayer().GetTutorialHUD();
			this.m_TimeInCurrentSubState = 0f;
			switch (this.m_CurrentSubState)
			{
			case TutorialStateComponent.SubState.SUBSTATE_ACCELERATE:
			{
				// With auto-accelerate on, the objective is met at once and the step only waits
				// out its 5 second minimum.
				bool value = Application.GetApplication().GetOptions().autoAccelerate.GetValue();
				if (!value)
				{
					tutorialHUD.ShowTutorialText("TUTORIAL_ACCELERATE_MANUALLY");
				}
				else
				{
					this.m_AccelerationObjectiveComplete = true;
					tutorialHUD.ShowTutorialText("TUTORIAL_ACCELERATE_AUTOMATICALLY");
				}
				break;
			}
			case TutorialStateComponent.SubState.SUBSTATE_STEERING:
				tutorialHUD.ShowTutorialText("TUTORIAL_TILT_TO_STEER");
				tutorialHUD.ShowTutorialSteeringAnimation();
				break;
			case TutorialStateComponent.SubState.SUBSTATE_BRAKE:
				tutorialHUD.ShowTutorialText("TUTORIAL_PRESS_TO_BRAKE");
				tutorialHUD.ShowTutorialBrakeAnimation();
				break;
			case TutorialStateComponent.SubState.SUBSTATE_NITRO:
				tutorialHUD.ShowTutorialText("TUTORIAL_SWIPE_UP_TO_NITRO");
				tutorialHUD.ShowTutorialNitroAnimation();
				break;
			case TutorialStateComponent.SubState.SUBSTATE_BOUNTY_POP_UP:
				// Driver actions are enabled here and again on the step's first update after its
				// text stops animating.
				tutorialHUD.EnableBountyTotalDuringTutorial();
				tutorialHUD.ShowTutorialText("TUTORIAL_ACTIONS_FOR_BOUNTY");
				application.GetRaceLayer().GetDriverActionManager().EnableDuringTutorial();
				break;
			case TutorialStateComponent.SubState.SUBSTATE_HANDBRAKE_TURN:
				tutorialHUD.ShowTutorialText("TUTORIAL_HANDBRAKE_180");
				tutorialHUD.ShowTutorialHandBrakeAnimation();
				break;
			case TutorialStateComponent.SubState.SUBSTATE_COMPLETE:
				// Actions are disabled both here and at the end of the handbrake step, so a skip
				// from any step also turns driver actions off.
				Application.GetApplication().GetRaceLayer().GetDriverActionManager().DisableAllDuringTutorial();
				if (this.m_WasSkipped)
				{
					tutorialHUD.ShowTutorialText("TUTORIAL_SKIPPED");
				}
				else
				{
					tutorialHUD.ShowTutorialText("TUTORIAL_COMPLETE");
					// Must be read before playTutorial is cleared below; completion is reported
					// only when that option was still set.
					if (application.GetOptions().playTutorial)
					{
						bool isCop = application.GetRaceLayer().GetRaceComponent().GetLocalDriver().IsCop();
						string eventName = isCop ? "Cop Tutorial Track" : "Racer Tutorial Track";
						IPSP.GetIPSP().LogEAServer(30034, 15, eventName);
					}
				}
				// Runs for both skipped and completed tutorials: the option is cleared,
				// progression is marked complete and the save is written.
				application.GetOptions().playTutorial = false;
				application.GetProgressionManager().SetTutorialComplete(true);
				application.GetSaveGame().Save();
				break;
			}
		}

		private void FinishCurrentSubState()
		{
			Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD().HideAllTutorialAnimations();
			Application.GetApplication().GetRaceLayer().GetHUDLayer().SetWarningMessageVisible(false);
		}

		private void FixedUpdateSubState( Timestep timestep)
		{
			// The timer accumulates only when no text is animating. For example, 2 seconds of
			// animation then 1.6 seconds idle gives 1.6, enough to pass a 1.5 second minimum.
			if (!Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD().IsTutorialTextAnimating())
			{
				this.m_TimeInCurrentSubState += timestep.GetSeconds();
			}
			switch (this.m_CurrentSubState)
			{
			case TutorialStateComponent.SubState.SUBSTATE_INTRO_DELAY:
				// The intro delay has no objective, only the 1.5 second minimum.
				if (this.m_TimeInCurrentSubState > this.GetMinTimeForCurrentSubState())
				{
					this.TransitionToSubState(TutorialStateComponent.SubState.SUBSTATE_ACCELERATE);
				}
				break;
			case TutorialStateComponent.SubState.SUBSTATE_ACCELERATE:
				// Each objective step returns early while its text animates, so inputs made before
				// the prompt finishes do not count.
				if (Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD().IsTutorialTextAnimating())
				{
					break;
				}
				if (!this.m_AccelerationObjectiveComplete && this.m_LocalDriver.GetRaycastCarComponent().GetVehicleInputStateComponent().GetInput(VehicleInputStateComponent.InputType.Throttle) > 0f)
				{
					this.m_AccelerationObjectiveComplete = true;
				}
				if (this.m_AccelerationObjectiveComplete && this.m_TimeInCurrentSubState > this.GetMinTimeForCurrentSubState())
				{
					this.TransitionToSubState(TutorialStateComponent.SubState.SUBSTATE_STEERING);
				}
				break;
			case TutorialStateComponent.SubState.SUBSTATE_STEERING:
				if (Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD().IsTutorialTextAnimating())
				{
					break;
				}
				// Needs the in-race controller to be a PlayerCarController. The raw angle's
				// magnitude must exceed the tweak threshold in degrees, so steering in either
				// direction counts.
				if (!this.m_SteeringObjectiveComplete && Math.Abs(((PlayerCarController)this.m_LocalDriver.GetInRaceController()).GetRawSteeringAngle()) > Tweaks.GetTutorialMinSteeringAngleDegrees())
				{
					this.m_SteeringObjectiveComplete = true;
				}
				if (this.m_SteeringObjectiveComplete && this.m_TimeInCurrentSubState > this.GetMinTimeForCurrentSubState())
				{
					this.TransitionToSubState(TutorialStateComponent.SubState.SUBSTATE_BRAKE);
				}
				break;
			case TutorialStateComponent.SubState.SUBSTATE_BRAKE:
				if (Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD().IsTutorialTextAnimating())
				{
					break;
				}
				if (!this.m_BrakeObjectiveComplete && this.m_LocalDriver.GetRaycastCarComponent().GetVehicleInputStateComponent().GetInput(VehicleInputStateComponent.InputType.Brake) > 0f)
				{
					this.m_BrakeObjectiveComplete = true;
				}
				if (this.m_BrakeObjectiveComplete && this.m_TimeInCurrentSubState > this.GetMinTimeForCurrentSubState())
				{
					this.TransitionToSubState(TutorialStateComponent.SubState.SUBSTATE_NITRO);
				}
				break;
			case TutorialStateComponent.SubState.SUBSTATE_NITRO:
				if (Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD().IsTutorialTextAnimating())
				{
					break;
				}
				// Nitro is enabled only after the prompt finishes, and only once, guarded by
				// m_NitroEnabled.
				if (!this.m_NitroEnabled)
				{
					this.m_LocalDriver.GetPowerUpManager().EnableNitroForTutorial();
					Application.GetApplication().GetRaceLayer().GetDriverActionManager().EnableNitroOnlyDuringTutorial();
					this.m_NitroEnabled = true;
				}
				if (!this.m_NitroStarted && this.m_LocalDriver.GetPowerUpManager().IsPowerUpActive(PowerUpID.Nitro))
				{
					this.m_NitroStarted = true;
					Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD().HideAllTutorialAnimations();
				}
				// The objective completes only after nitro has been seen active and then inactive,
				// so a full nitro run must end before the step can advance.
				if (this.m_NitroStarted && !this.m_LocalDriver.GetPowerUpManager().IsPowerUpActive(PowerUpID.Nitro))
				{
					this.m_NitroObjectiveComplete = true;
				}
				if (this.m_NitroObjectiveComplete && this.m_TimeInCurrentSubState > this.GetMinTimeForCurrentSubState())
				{
					this.TransitionToSubState(TutorialStateComponent.SubState.SUBSTATE_BOUNTY_POP_UP);
				}
				break;
			case TutorialStateComponent.SubState.SUBSTATE_BOUNTY_POP_UP:
				if (Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD().IsTutorialTextAnimating())
				{
					break;
				}
				if (!this.m_ActionsEnabled)
				{
					Application.GetApplication().GetRaceLayer().GetDriverActionManager().EnableDuringTutorial();
					this.m_ActionsEnabled = true;
				}
				// No player objective here: the step advances after 10 seconds of non-animating
				// time.
				if (this.m_TimeInCurrentSubState > this.GetMinTimeForCurrentSubState())
				{
					this.TransitionToSubState(TutorialStateComponent.SubState.SUBSTATE_HANDBRAKE_TURN);
				}
				break;
			case TutorialStateComponent.SubState.SUBSTATE_HANDBRAKE_TURN:
				if (Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD().IsTutorialTextAnimating())
				{
					break;
				}
				if (!this.m_HandbrakeEnabled)
				{
					Application.GetApplication().GetRaceLayer().GetDriverActionManager().EnableHandbrakeOnlyDuringTutorial();
					this.m_HandbrakeEnabled = true;
				}
				// While the player is below the handbrake speed, the speed-up warning replaces the
				// animation; at or above that speed, the animation returns. Each branch checks the
				// warning's current visibility, so it only fires on a change.
				if (Application.GetApplication().GetRaceLayer().GetNFSScene().GetPlayer().GetRaycastCarComponent().GetAverageSpeed() < Tweaks.GetMinimumHandbrakeSpeedTutorial() && !Application.GetApplication().GetRaceLayer().GetHUDLayer().GetWarningMessageVisible())
				{
					Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD().HideTutorialHandBrakeAnimation();
					Application.GetApplication().GetRaceLayer().GetHUDLayer().SetWarningMessageStringID("PLAYER_NOTIFY_SPEED_UP");
					Application.GetApplication().GetRaceLayer().GetHUDLayer().SetWarningMessageVisible(true);
				}
				else if (Application.GetApplication().GetRaceLayer().GetNFSScene().GetPlayer().GetRaycastCarComponent().GetAverageSpeed() >= Tweaks.GetMinimumHandbrakeSpeedTutorial() && Application.GetApplication().GetRaceLayer().GetHUDLayer().GetWarningMessageVisible())
				{
					Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD().ShowTutorialHandBrakeAnimation();
					Application.GetApplication().GetRaceLayer().GetHUDLayer().SetWarningMessageVisible(false);
				}
				// m_HandbrakeTurnObjectiveComplete is set by OnEvent, not here.
				if (this.m_TimeInCurrentSubState > this.GetMinTimeForCurrentSubState() && this.m_HandbrakeTurnObjectiveComplete)
				{
					Application.GetApplication().GetRaceLayer().GetDriverActionManager().DisableAllDuringTutorial();
					this.TransitionToSubState(TutorialStateComponent.SubState.SUBSTATE_COMPLETE);
				}
				break;
			case TutorialStateComponent.SubState.SUBSTATE_COMPLETE:
				// Two phases: once more than 5 seconds pass with no text animating, the text is
				// hidden once. Then, possibly in this same update, Finish is called as soon as the
				// HUD reports no text animation.
				if (!this.m_WaitingForTutorialTextToHide && !Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD().IsTutorialTextAnimating() && this.m_TimeInCurrentSubState > this.GetMinTimeForCurrentSubState())
				{
					Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD().HideTutorialText();
					this.m_WaitingForTutorialTextToHide = true;
				}
				if (this.m_WaitingForTutorialTextToHide && !Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD().IsTutorialTextAnimating())
				{
					this.Finish();
				}
				break;
			}
		}

		/// <summary>
		/// Minimum seconds per step: 5 for accelerate and complete, 10 for bounty pop-up and 1.5
		/// for the rest. Callers always compare with a strict greater-than.
		/// </summary>
		private float GetMinTimeForCurrentSubState()
		{
			switch (this.m_CurrentSubState)
			{
			case TutorialStateComponent.SubState.SUBSTATE_ACCELERATE:
				return 5f;
			case TutorialStateComponent.SubState.SUBSTATE_BOUNTY_POP_UP:
				return 10f;
			case TutorialStateComponent.SubState.SUBSTATE_COMPLETE:
				return 5f;
			default:
				return 1.5f;
			}
		}

		/// <summary>
		/// Registers under RaceStateComponent's type with a create callback and the empty
		/// deserialize callback.
		/// </summary>
		private static readonly ComponentType s_Type = new ComponentType("TutorialStateComponent", RaceStateComponent.Type(), new ComponentType.CreateCallback(TutorialStateComponent.Create), new ComponentType.DeserializeCallback(TutorialStateComponent.Deserialize));
	}
}
