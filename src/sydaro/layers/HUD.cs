/*
 * Runs the in-race heads-up display: speedometer, nitro gauge, health bar, minimap, power-up
 * buttons, start countdown, warning text, opponent car markers, the spike-strip aiming guide and
 * two queues of pop-up notifications. Incoming events are handled in OnEvent, which sets flags,
 * alphas and queued messages. OnUpdate advances timers, interpolators and the jammer or EMP shake
 * each frame. OnDraw reads that state, positions entities of the "HUD_MINIMAP" layout through
 * OnDraw2, and then draws it. Entities are looked up by name and cached in Reset and Reset2, which
 * Load calls after creating the minimap, so Load must run before the layer is updated or drawn.
 * Subclasses plug in mode-specific behaviour through protected hooks such as DrawInfo, DrawTimer,
 * SetCountdownLayout, SetPlayerHealthBar and SetCountdownTimeLeftMillis.
 */
using System;
using System.Collections.Generic;
using general.math;
using cynovik;
using cynovik.app;
using cynovik.ipsp;
using cynovik.layout;
using sydaro.car;
using sydaro.debug;
using sydaro.driveractions;
using sydaro.event_;
using sydaro.minimap;
using sydaro.powerups;
using sydaro.sound;
using sydaro.ui;
using sydaro.cameras;
using sydaro.carmarkers;

namespace sydaro.layers
{

    /// <summary>
    /// Abstract base for mode-specific HUD layers. It holds the state shared by all modes and is
    /// registered as an event listener with the layout factory, the driving pointer input layer and
    /// the local driver, so OnEvent receives events from all three.
    /// </summary>
    public abstract class HUDLayer : SpriteGraphicsLayer
    {
        /// <summary>
        /// NONE means no warning is pending. WRONGWAY is set only by OnUpdate's wrong-way check,
        /// and OTHER is set by SetWarningMessageString and SetWarningMessageStringID. OnUpdate only
        /// starts a wrong-way warning while the state is NONE, so a custom warning blocks it until
        /// SetWarningMessageVisible(false) returns the state to NONE.
        /// </summary>
        public enum WarningMessageState {
            WARNINGMESSAGE_NONE = 0,
            WARNINGMESSAGE_WRONGWAY = 1,
            WARNINGMESSAGE_OTHER = 2,
            WARNINGMESSAGE_COUNT = 3
        }
        /// <summary>
        /// FULL plays the rotating 3-2-1-GO numerals with beeps. ONLY_VIGNETTE hides every numeral
        /// and disc, so only the vignette and the rest of the countdown layout are drawn.
        /// </summary>
        protected enum CountdownLayoutType {
            COUNTDOWN_FULL = 0,
            COUNTDOWN_ONLY_VIGNETTE = 1
        }
        /// <summary>
        /// Written by OnDraw2 from the nitro level. NOTREADY applies below the activation
        /// threshold, READY applies from the threshold up to just below full, and FULL is entered
        /// only from READY once the level reaches 1.
        /// </summary>
        private enum NitroBarState {
            NITROBARSTATE_NONE = 0,
            NITROBARSTATE_NOTREADY = 1,
            NITROBARSTATE_READY = 2,
            NITROBARSTATE_FULL = 3,
            NITROBARSTATE_COUNT = 4
        }
        /// <summary>
        /// Display time in seconds handed to HUDMessageOptions for each intensity message that
        /// ProcessIntensityEvent posts.
        /// </summary>
        public const float EVENT_DESCRIPTION_TIME_SECS = 2.0f;
        /// <summary>
        /// Shake noise input advances by this much per second of game time, so each second covers
        /// 400 units of Perlin noise and the jitter changes every frame.
        /// </summary>
        private readonly float SHAKE_FREQ = 400.0f;
        /// <summary>
        /// Largest anchor offset, in layout units, that the jammer or EMP shake applies at full
        /// effect factor. Noise is scaled by this and by the effect factor.
        /// </summary>
        private readonly float SHAKE_MAG = 0.013f;
        protected MutableText m_TimerGetawayEntity;
        private bool m_IsJammerOrEMPTarget;
        /// <summary>
        /// Entities whose vertices are jittered by UpdateJammerOrEMPEffect. It is filled in Reset
        /// with the minimap base, nitro icon and background, nitro fill and health bar.
        /// </summary>
        private List<Entity> m_ShakingMiniMapEntities;
        /// <summary>
        /// Recoloured toward red during a jammer or EMP hit. The order matters: indices 0 and 1
        /// take the nitro icon colour and every later index takes the bar colour (see
        /// UpdateJammerOrEMPEffect).
        /// </summary>
        private List<AbstractColoredEntity> m_EmpColoredEntities;
        private List<AbstractColoredEntity> m_PowerUpIcons;
        private Color m_SpikeStripHUDColor = default(Color);
        private Color m_SpeedoColor = default(Color);
        private List<AbstractColoredEntity> m_JammedIcons;
        private HUDMessageQueue m_ProfileActionMessageQueue = new HUDMessageQueue();
        private HUDMessageQueue m_PowerUpMessageQueue = new HUDMessageQueue();
        /// <summary>
        /// Running input to the Perlin noise used for the shake. It grows by SHAKE_FREQ per second
        /// and is never reset here.
        /// </summary>
        private float m_ShakeTimer;
        /// <summary>
        /// Strength of the jammer or EMP effect, kept in [0, 1]. It ramps up while
        /// m_IsJammerOrEMPTarget is set and down otherwise, over 0.3 s for a full swing, and it
        /// dims the minimap, tints entities red and scales the shake.
        /// </summary>
        private float m_JammerOrEMPEffectFactor;
        private string m_TempString;
        private MutableText m_SpeedEntity;
        private MutableText m_SpeedUnitsEntity;
        private MutableText m_TextBountyEntity;
        /// <summary>
        /// Seconds taken by m_HudAlphaTimer to go from 0 to 1 once the race component says the HUD
        /// should be drawn.
        /// </summary>
        private const float ALPHA_FADE_DURATION = 1.0f;
        /// <summary>
        /// Seconds taken by a control icon alpha to fall from 1 to 0 after a key-down or swipe sets
        /// it.
        /// </summary>
        private const float ICON_FADE_OUT_TIME = 1.0f;
        /// <summary>
        /// Last speed written to the speed text. It starts at -1, and the displayed speed comes
        /// from an absolute value so it is never negative, so the first drawn frame always formats
        /// the text.
        /// </summary>
        private int m_StoredSpeed = -1;
        private ImageRegion m_IconNitroEntity;
        private ImageRegion m_NitroFillEntity;
        private AbstractColoredEntity m_BtnAcceleratorEntity;
        private AbstractColoredEntity m_BtnHandBrakeEntity;
        private AbstractColoredEntity m_BtnBrakeEntity;
        private MutableText m_WrongWayEntity;
        private Color m_ColorHUDGrey1;
        private Color m_ColorDefaultWhite;
        /// <summary>
        /// Hold-off before OnDrawMarkers may switch to a new driver in front. It is set to 0.5 s on
        /// each switch and counts down in OnUpdate, going negative while idle.
        /// </summary>
        private float m_CarMarkerTimer;
        private Driver m_DriverInFront;
        private Driver m_DriverBehind;
        /// <summary>
        /// Rankings of the tracked front and behind drivers, or -1 when there is no such driver.
        /// </summary>
        private int m_DriverInFrontRanking;
        private int m_DriverBehindRanking;
        protected float POWERUP_COLOR_FADE_TIME = 3000;
        /// <summary>
        /// m_InfoTextSwitchTimer wraps back to 0 once it passes this many seconds, so it cycles
        /// through roughly [0, 4].
        /// </summary>
        protected float POS_LAP_COUNT_SWITCH_TIME = 4.0f;
        private bool m_SpikeStripHUDEnabled;
        private bool m_SpikeStripHUDGreen;
        /// <summary>
        /// Alpha of the spike-strip aiming HUD. It is held at 1 while the strip is armed and fades
        /// linearly to 0 over 1 s once it is deployed or cancelled.
        /// </summary>
        private InterpolatorFloat m_SpikeStripHUDAlpha;
        /// <summary>
        /// These three interpolators drive the spin-and-fade of the behind-car marker after a hit:
        /// the animation runs 2 s and reports the marker as rotating, the rotation time runs 1 s
        /// and then starts the 1 s alpha fade.
        /// </summary>
        private InterpolatorFloat m_BehindCarMarkerAnimation;
        private InterpolatorFloat m_BehindCarMarkerRotationTime;
        private InterpolatorFloat m_BehindCarMarkerAlphaFactor;
        /// <summary>
        /// Spin angle in radians handed to the behind marker. It decreases by 4π per second while
        /// m_CarMarkerRotating is set and is zeroed when a spin starts or fully ends.
        /// </summary>
        private float m_BehindCarMarkerAngle;
        private bool m_CarMarkerRotating;
        private bool m_BehindCarMarkerDrawn;
        /// <summary>
        /// Longitudinal offset of the behind car divided by the tweakable accurate extent. Values
        /// in [-1, 1] count as on target. For example, an extent of 5 and an offset of 2.5 give
        /// 0.5.
        /// </summary>
        private float m_BehindCarSpikeStripAccuracy;
        /// <summary>
        /// Milliseconds the behind car has stayed within the accurate band while the spike strip is
        /// armed. It turns the guide green and can trigger an automatic drop.
        /// </summary>
        private int m_AccurateTime;
        private bool m_CanDropSpikeStripNow;
        /// <summary>
        /// Countdown time from the previous SetCountdownTimeLeftMillis call. It is compared with
        /// the new time to detect crossing each beep threshold exactly once.
        /// </summary>
        private float m_PreviousTimeLeftMillis;
        /// <summary>
        /// Race-timer seconds from the previous UpdateRaceTimerSound call, used to detect crossing
        /// whole seconds.
        /// </summary>
        private float m_PreviousTimeSeconds;
        private NitroBarState m_NitroBarState;
        private SubLayout m_HealthBarSubLayout;
        private TutorialHUD m_TutorialHUD;
        private Layout m_CountdownLayout;
        private DiscBacking m_CountdownLayoutDiscBacking;
        private Layout m_IntroVignetteLayout;
        /// <summary>
        /// Used as a flag: 0 while the numeric countdown runs and 1 after EndCountdown starts the
        /// GO slide-out. SetCountdownTimeLeftMillis sets it back to 0.
        /// </summary>
        private float m_CountdownEnd;
        /// <summary>
        /// Seconds left in the 2 s GO phase. The last 0.5 s of it slide the GO graphic off before
        /// the countdown layout is dropped.
        /// </summary>
        private float m_CountdownEndTimeLeftSecs;
        /// <summary>
        /// Drives the 5 Hz flash of the nitro icon when the bar is full. Tapping nitro resets it,
        /// so the flash restarts in its on phase.
        /// </summary>
        private float m_NitroFlashTimer;
        private CountdownLayoutType m_CountdownLayoutType;
        private NFSScene m_NfsScene;
        private RaceComponent m_RaceComponent;
        private CameraType m_CurrentCameraType;
        private Minimap m_Minimap;
        /// <summary>
        /// Pending minimap jam: after m_MiniMapDisableTimer seconds have counted down, the
        /// enemy-icon layer is disabled for m_MiniMapDisableDuration seconds and the pending flag
        /// is cleared.
        /// </summary>
        private float m_MiniMapDisableDuration;
        private float m_MiniMapDisableTimer;
        private bool m_MiniMapWillBeDisabled;
        /// <summary>
        /// Text shown in the WRONG_WAY entity, whether it is the wrong-way notice or a custom
        /// warning.
        /// </summary>
        private string m_WarningMessageString;
        private WarningMessageState m_WarningMessageState;
        private Color m_NitroBarOrange;
        private Color m_PowerUpTextOrange;
        /// <summary>
        /// When false, OnDraw draws nothing except outro messages, and pause taps and pointer
        /// events are ignored.
        /// </summary>
        private bool m_Visible;
        private List<CarMarker> m_CarMarkers;
        /// <summary>
        /// Triangular clip regions that expose an arc of the curved health bar. GetHealthBarClip
        /// rewrites their vertices from fractions of the bar.
        /// </summary>
        private IClipRegion m_HealthBarClipRegion;
        private IClipRegion m_HealthBarFlashClipRegion;
        private float m_ProfileActionMessageY;
        /// <summary>
        /// Vertical position at which power-up messages are drawn, read from the
        /// HUD_PU_NOTIFICATION_POS entity in Reset.
        /// </summary>
        private float m_PowerUpMessageY;
        private SubLayout m_PowerUpMessageSublayout;
        private SubLayout m_ProfileActionMessageSublayout;
        private SubLayout m_ProfileActionMultiplierSublayout;
        protected TexturePack m_HudTexturePack;
        protected Color m_OpponentColor;
        protected Color m_PlayerColor;
        private List<PowerUpButton> m_PowerUpButtons;
        /// <summary>
        /// Phase of the sinusoidal glow on the power-up buttons, in seconds.
        /// </summary>
        private float m_PowerupButtonGlowTimer;
        /// <summary>
        /// Null when the local driver has no health component shown. In that case the health bar
        /// entity is hidden and the health updates are skipped.
        /// </summary>
        protected HealthBarState m_PlayerHealthBarState;
        protected Color m_HealthBarColor;
        /// <summary>
        /// Alphas of the on-screen brake, accelerate and handbrake icons in [0, 1]. Input sets one
        /// to 1 and OnUpdate fades it out.
        /// </summary>
        private float m_BrakeIconAlpha;
        private float m_AccelerateIconAlpha;
        private float m_HandbrakeIconAlpha;
        /// <summary>
        /// Fade-in progress of the whole HUD, clamped to [0, 1]. Reset sets it to 0 and the
        /// countdown can preset it.
        /// </summary>
        private float m_HudAlphaTimer;
        protected float m_InfoTextSwitchTimer;
        /// <summary>
        /// Delay before a visible warning is actually shown. It counts down while the warning is
        /// flagged visible, and the text appears once it reaches 0 or below.
        /// </summary>
        private float m_WrongWayMessageTimer;
        /// <summary>
        /// Width fraction of the wipe that reveals the profile-action message. It grows over the
        /// message transition time and drops to 0 when the queue empties or the combo expires.
        /// </summary>
        private float m_ProfileActionMessageAlphaFactor;
        public bool GetWarningMessageVisible() {
            return m_WarningMessageVisible;
        }
        private bool m_WarningMessageVisible;
        public WarningMessageState GetWarningMessageState() {
            return m_WarningMessageState;
        }
        /// <summary>
        /// Handles the power-up related event types and returns true when the type is one of them.
        /// A PowerUpActivated event for an ID not listed in the switch, such as nitro, returns
        /// false. Each cast with `as` relies on the event object matching its type tag.
        /// </summary>
        private bool ProcessPowerUpEvent(Event event_)
        {
            // Only EMP and jammer end the target flag, and UpdateJammerOrEMPEffect then ramps the
            // shake and red tint back down over 0.3 s.
            if (event_.GetType() == EventType.EventType_StoppedBeingPowerUpTarget) {
                StoppedBeingPowerUpTargetEvent stoppedBeingPowerUpTargetEvent = event_ as StoppedBeingPowerUpTargetEvent;
                if (stoppedBeingPowerUpTargetEvent.m_PowerUpID == PowerUpID.EMP ||
                    stoppedBeingPowerUpTargetEvent.m_PowerUpID == PowerUpID.Jammer) {
                    m_IsJammerOrEMPTarget = false;
                }
            } else if (event_.GetType() == EventType.EventType_PowerUpEvaded) {
                // Evading an EMP also clears the target flag at once. A dodged spike strip only
                // posts a message.
                EvadedPowerupEvent evadedPowerupEvent = event_ as EvadedPowerupEvent;
                if (evadedPowerupEvent.m_PowerUpID == PowerUpID.EMP) {
                    m_PowerUpMessageQueue.AddMessage(new HUDMessage("RACER_ACTION_EMP_EVADED"));
                    m_IsJammerOrEMPTarget = false;
                } else if (evadedPowerupEvent.m_PowerUpID == PowerUpID.SpikeStrip) {
                    m_PowerUpMessageQueue.AddMessage(new HUDMessage("RACER_ACTION_SPIKESTRIP_DODGED"));
                }
            }
            else if(event_.GetType() == EventType.EventType_PowerUpSuccess) {
                // When the player's oil slick hits the tracked driver behind, the behind marker
                // starts the same spin as a successful spike strip: 2 s of animation, a 1 s
                // rotation, then the alpha fade that OnUpdate starts.
                PowerupSuccessEvent powerupSuccessEvent = event_ as PowerupSuccessEvent;
                bool fromPlayer = powerupSuccessEvent.m_FromPlayer;
                if (fromPlayer && powerupSuccessEvent.m_PowerUpID == PowerUpID.OilSlick) {
                    if(m_DriverBehind != null && m_DriverBehind.IsAffectedByPowerUp(PowerUpID.OilSlick)) {
                        m_BehindCarMarkerAnimation.Reset(0.0f, 1.0f, 2000, InterpolationType.INTERP_Linear);
                        m_BehindCarMarkerRotationTime.Reset(0.0f, 1.0f, 1000, InterpolationType.INTERP_Linear);
                        m_BehindCarMarkerAlphaFactor.SetConstantValue(1.0f);
                        m_BehindCarMarkerAngle = 0;
                        m_CarMarkerRotating = true;
                    }
                }
            }
            else if(event_.GetType() == EventType.EventType_PowerUpFailure) {
                // Only the player's own failures produce a message; see PowerupFailure.
                PowerupFailureEvent powerupFailureEvent = event_ as PowerupFailureEvent;
                PowerupFailure(powerupFailureEvent);
            }
            else if (event_.GetType() == EventType.EventType_PowerUpActivated) {
                PowerUpActivatedEvent powerUpActivatedEvent = event_ as PowerUpActivatedEvent;
                bool fromPlayer = powerUpActivatedEvent.m_FromPlayer;
                // Picks the player or opponent message variant from the event's m_FromPlayer flag.
                switch (powerUpActivatedEvent.m_PowerUpID) {
                    case PowerUpID.Overdrive: {
                            m_PowerUpMessageQueue.AddMessage(new HUDMessage(fromPlayer ? "PU_PLAYER_ACTIVATED_OVERDRIVE" : "PU_OPPONENT_ACTIVATED_OVERDRIVE"));
                            break;
                        }
                    case PowerUpID.OilSlick: {
                            m_PowerUpMessageQueue.AddMessage(new HUDMessage(fromPlayer ? "PU_PLAYER_ACTIVATED_OILSLICK" : "PU_OPPONENT_ACTIVATED_OILSLICK"));
                            break;
                        }
                    case PowerUpID.Jammer: {
                            m_PowerUpMessageQueue.AddMessage(new HUDMessage(fromPlayer ? "PU_PLAYER_ACTIVATED_JAMMER" : "PU_OPPONENT_ACTIVATED_JAMMER"));
                            break;
                        }
                    case PowerUpID.Roadblock: {
                            m_PowerUpMessageQueue.AddMessage(new HUDMessage(fromPlayer ? "PU_PLAYER_ACTIVATED_ROADBLOCK" : "PU_OPPONENT_ACTIVATED_ROADBLOCK"));
                            break;
                        }
                    case PowerUpID.SpikeStrip: {
                            m_PowerUpMessageQueue.AddMessage(new HUDMessage(fromPlayer ? "PU_PLAYER_ACTIVATED_SPIKESTRIP" : "PU_OPPONENT_ACTIVATED_SPIKESTRIP"));
                            break;
                        }
                    case PowerUpID.EMP: {
                            m_PowerUpMessageQueue.AddMessage(new HUDMessage(fromPlayer ? "PU_PLAYER_ACTIVATED_EMP" : "PU_OPPONENT_ACTIVATED_EMP"));
                            break;
                        }
                    // Returning false here lets the event fall through to the rest of the OnEvent
                    // chain.
                    default: {
                            return false;
                        }
                }
            } else if (event_.GetType() == EventType.EventType_JammedMiniMap) {
                // Arms a delayed minimap jam. OnUpdate counts the delay down and then disables the
                // enemy-icon layer for the tweaked duration.
                m_MiniMapWillBeDisabled = true;
                m_MiniMapDisableDuration = Tweaks.GetJammerMiniMapDisableTime();
                m_MiniMapDisableTimer = Tweaks.GetJammerDisableDelayTime();
            } else if (event_.GetType() == EventType.EventType_NotifyUIJammerHit) {
                // Starts the shake and red tint. Only StoppedBeingPowerUpTarget or an evaded EMP
                // clear this flag.
                m_IsJammerOrEMPTarget = true;
            }
            else {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Queues a profile-action message. DrawMessages shows its points as "+N" next to the text
        /// while the combo timer is running.
        /// </summary>
        public void PostProfileActionMessage(string msg, int points) {
            m_ProfileActionMessageQueue.AddMessage(new HUDMessage(msg, points));
        }

        /// <summary>
        /// Drops every pending message in both queues, for example when the race restarts.
        /// </summary>
        public void ClearMessageQueues() {
            m_ProfileActionMessageQueue.Clear();
            m_PowerUpMessageQueue.Clear();
        }

        /// <summary>
        /// Event descriptions share the power-up message queue and its on-screen slot. The extra
        /// true argument is passed through to HUDMessageQueue.AddMessage.
        /// </summary>
        public void PostEventMessage(HUDMessageOptions message) {
            m_PowerUpMessageQueue.AddMessage(new HUDMessage(message), true);
        }

        /// <summary>
        /// The range test relies on every intensity event type being declared between
        /// Intensity_1_Distance and Intensity_1_Control. A type inside that range with no case in
        /// the switch returns false.
        /// </summary>
        private bool ProcessIntensityEvent(Event event_)
        {
            if (event_.GetType() >= EventType.EventType_Intensity_1_Distance &&
                event_.GetType() <= EventType.EventType_Intensity_1_Control
            ) {
                // The race component is taken from the application's race layer here instead of
                // the one held in m_RaceComponent.
                RaceComponent raceComponent = cynovik.app.Application.GetApplication().GetRaceLayer().GetRaceComponent();

                string descriptionStringId = null;
                bool filenameSuffixOnly = false;
                switch (event_.GetType()) {
                    case EventType.EventType_Intensity_1_Minute: {
                            descriptionStringId = "UI_INTENSITY_1_MIN";
                            break;
                        }
                    case EventType.EventType_Intensity_30_Seconds: {
                            descriptionStringId = "UI_INTENSITY_30_SECS";
                            break;
                        }
                    case EventType.EventType_Intensity_50_Health: {
                            // A cop local driver gets the _RACER variant of the health message,
                            // and a racer gets the plain one.
                            if (raceComponent.GetLocalDriver().IsCop()) {
                                descriptionStringId = "UI_INTENSITY_50_HEALTH_RACER";
                            } else {
                                descriptionStringId = "UI_INTENSITY_50_HEALTH";
                            }
                            break;
                        }
                    case EventType.EventType_Intensity_25_Health: {
                            if (raceComponent.GetLocalDriver().IsCop()) {
                                descriptionStringId = "UI_INTENSITY_25_HEALTH_RACER";
                            } else {
                                descriptionStringId = "UI_INTENSITY_25_HEALTH";
                            }
                            break;
                        }
                    case EventType.EventType_Intensity_3_Controls: {
                            // Only time-attack and speed-trap modes choose a string. In any other
                            // mode descriptionStringId stays null and a message with a null ID is
                            // still posted.
                            if (raceComponent is TimeAttackComponent) {
                                descriptionStringId = "UI_INTENSITY_3_CHECKPOINTS";
                            } else if (raceComponent is SpeedTrapComponent) {
                                descriptionStringId = "UI_INTENSITY_3_SPEEDTRAPS";
                            }

                            break;
                        }
                    case EventType.EventType_Intensity_1_Control: {
                            if (raceComponent is TimeAttackComponent) {
                                descriptionStringId = "UI_INTENSITY_1_CHECKPOINT";
                            } else if (raceComponent is SpeedTrapComponent) {
                                descriptionStringId = "UI_INTENSITY_1_SPEEDTRAP";
                            }

                            break;
                        }
                    case EventType.EventType_Intensity_1_Target: {
                            descriptionStringId = "UI_INTENSITY_1_TARGET";
                            break;
                        }
                    case EventType.EventType_Intensity_1_Distance: {
                            // This case builds finished text from the localised template and unit
                            // name instead of a string ID. It is the only case that sets
                            // filenameSuffixOnly to true.
                            bool useKPH = Application.GetApplication().GetOptions().useKPH.GetValue();
                            string unitString = useKPH ? "UI_KILOMETRE" : "UI_MILE";
                            descriptionStringId = Format_.Format(TextManager.GetInstance().GetString("UI_INTENSITY_1_DISTANCE"), TextManager.GetInstance().GetString(unitString));
                            filenameSuffixOnly = true;
                            break;
                        }
                    case EventType.EventType_Intensity_1_Lap: {
                            descriptionStringId = "UI_INTENSITY_1_LAP";
                            break;
                        }
                    default: {
                            return false;
                        }
                }

                // Posted with score 0 and the standard 2 s display time.
                PostEventMessage(new HUDMessageOptions(descriptionStringId, 0, false, EVENT_DESCRIPTION_TIME_SECS, 1, filenameSuffixOnly));
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Posts a failure notice only for power-ups the local player launched. Opponent failures,
        /// and IDs not listed, add nothing.
        /// </summary>
        protected void PowerupFailure(PowerupFailureEvent e)
        {
            var fromPlayer=e.m_FromPlayer;
            if(fromPlayer)
            {
                if(e.m_PowerUpID==PowerUpID.Roadblock)
                    m_PowerUpMessageQueue.AddMessage(new HUDMessage("PU_PLAYER_FAILED_ROADBLOCK"));
                else if(e.m_PowerUpID==PowerUpID.EMP)
                    m_PowerUpMessageQueue.AddMessage(new HUDMessage("PU_PLAYER_FAILED_EMP"));
                else if (e.m_PowerUpID == PowerUpID.SpikeStrip)
                    m_PowerUpMessageQueue.AddMessage(new HUDMessage("PU_PLAYER_FAILED_SPIKESTRIP"));
                else if (e.m_PowerUpID == PowerUpID.OilSlick)
                    m_PowerUpMessageQueue.AddMessage(new HUDMessage("PU_PLAYER_FAILED_OILSLICK"));
                else if (e.m_PowerUpID == PowerUpID.Jammer)
                    m_PowerUpMessageQueue.AddMessage(new HUDMessage("PU_PLAYER_FAILED_JAMMER"));
                
            }
        }

        /// <summary>
        /// Sets every field to a starting value, picks player colours from the local driver's role
        /// and creates one CarMarker for each driver whose vehicle actor is not the player's.
        /// Layout entities are not fetched here; Load must run before the layer is updated or
        /// drawn.
        /// </summary>
        public HUDLayer(NFSScene nfsScene, RaceComponent raceComponent)
        {
            m_RaceComponent = raceComponent;
            m_NfsScene = nfsScene;
            m_Minimap = new Minimap(nfsScene);
            m_HudTexturePack = null;
            m_OpponentColor = default(Color);
            m_PlayerColor = default(Color);
            m_Visible = true;
            m_CarMarkers = new List<CarMarker>();
            m_CurrentCameraType = CameraType.CameraChase;
            m_BrakeIconAlpha = 0.0f;
            m_AccelerateIconAlpha = 0.0f;
            m_HandbrakeIconAlpha = 0.0f;
            m_CountdownEnd = 0.0f;
            m_CountdownEndTimeLeftSecs = 0.0f;
            m_CountdownLayoutType = CountdownLayoutType.COUNTDOWN_FULL;
            // The orange used for the nitro gauge, timer and titles, and blended toward red by the
            // jammer effect.
            m_NitroBarOrange = LayoutData.GetInstance().GetColorByID("NITRO_BAR_ORANGE");
            // Color takes alpha first, as FadeColorToWhite shows, so this is opaque with red 255,
            // green 120 and blue 0.
            m_PowerUpTextOrange = new Color(255, 255, 120, 0);
            m_HealthBarColor = new Color(255, 255, 255, 255);
            m_InfoTextSwitchTimer = 0.0f;
            m_HudAlphaTimer = 0.0f;
            m_ShakingMiniMapEntities = new List<Entity>();
            m_EmpColoredEntities = new List<AbstractColoredEntity>();
            m_MiniMapDisableDuration = 0.0f;
            m_MiniMapDisableTimer = 0.0f;
            m_MiniMapWillBeDisabled = true;
            m_ShakeTimer = 0.0f;
            m_JammerOrEMPEffectFactor = 0.0f;
            m_IsJammerOrEMPTarget = false;
            m_PowerUpIcons = new List<AbstractColoredEntity>();
            m_JammedIcons = new List<AbstractColoredEntity>();
            m_HealthBarSubLayout = null;
            m_CountdownLayout = null;
            m_CountdownLayoutDiscBacking = new DiscBacking();
            m_IntroVignetteLayout = null;
            m_ProfileActionMessageQueue = new HUDMessageQueue();
            m_PowerUpMessageQueue = new HUDMessageQueue();
            m_PowerUpMessageSublayout = null;
            m_ProfileActionMessageSublayout = null;
            m_ProfileActionMultiplierSublayout = null;
            m_ProfileActionMessageY = 0.0f;
            m_PowerUpMessageY = 0.0f;
            // The wrong-way text waits this long after being flagged before it appears.
            m_WrongWayMessageTimer = Tweaks.GetWrongWayMessageDelay();
            m_NitroFlashTimer = 0.0f;
            m_TutorialHUD = new TutorialHUD();
            m_CarMarkerTimer = 0.0f;
            m_DriverInFront = null;
            m_DriverBehind = null;
            m_DriverInFrontRanking = -1;
            m_DriverBehindRanking = -1;
            // Both health clip regions are triangles from the minimap centre, reshaped by
            // GetHealthBarClip every time the health changes.
            m_HealthBarFlashClipRegion = new ClipPolygon();
            m_HealthBarClipRegion = new ClipPolygon();
            m_PowerUpButtons = new List<PowerUpButton>();
            m_SpikeStripHUDEnabled = false;
            m_SpikeStripHUDAlpha = new InterpolatorFloat(0.0f);
            m_BehindCarMarkerAnimation = new InterpolatorFloat(0.0f);
            m_BehindCarMarkerRotationTime = new InterpolatorFloat(0.0f);
            m_BehindCarMarkerAngle = 0;
            m_BehindCarMarkerAlphaFactor = new InterpolatorFloat(1.0f);
            m_BehindCarMarkerDrawn = false;
            m_BehindCarSpikeStripAccuracy = 0.0f;
            m_AccurateTime = 0;
            m_SpikeStripHUDColor = default(Color);
            m_CanDropSpikeStripNow = false;
            m_PowerupButtonGlowTimer = 0.0f;
            // Default warning text. OnUpdate sets the same ID again each time a wrong-way warning
            // starts.
            m_WarningMessageString = TextManager.GetInstance().GetString("PLAYER_NOTIFY_WRONGWAY");
            m_WarningMessageVisible = false;
            m_ProfileActionMessageAlphaFactor = 0.0f;
            m_PreviousTimeLeftMillis = 0.0f;
            m_PreviousTimeSeconds = 0.0f;
            m_SpeedoColor = Color.WHITE;
            m_NitroBarState = NitroBarState.NITROBARSTATE_NONE;
            m_WarningMessageState = WarningMessageState.WARNINGMESSAGE_NONE;

            // The local driver's role selects the HUD colours here and the power-up set in
            // InitPowerupHUD.
            bool localDriverIsCop = m_RaceComponent.GetLocalDriver().IsCop();
            m_HudTexturePack = LayoutLayerFactory.GetInstance().GetTexturePack("/published/texturepacks_ui/in_game.m3g");


            // The player colour tints the speedometer, the coloured layout entities and the jammer
            // blend for the minimap base.
            m_PlayerColor = localDriverIsCop ? LayoutLayerFactory.GetInstance().GetCopUIEntityColour() : LayoutLayerFactory.GetInstance().GetRacerUIEntityColour();
            m_OpponentColor = !localDriverIsCop ? LayoutLayerFactory.GetInstance().GetRacerUIEntityColour() : LayoutLayerFactory.GetInstance().GetCopUIEntityColour();
            m_SpeedoColor = m_PlayerColor;

            string behindMarkerPath = "hud/hud_car_marker_behind.tif";
            string aheadMarkerPath = "hud/hud_car_marker_behind.tif";

            RaceLayer raceLayer = Application.GetApplication().GetRaceLayer();
            cynovik.componentsold.Actor playerActor = nfsScene.GetPlayer().GetVehicleActor();

            // One marker is created per opponent, matched later to drivers by comparing transform
            // components in OnDrawMarkers.
            List<Driver> racers = m_RaceComponent.GetDrivers();
            foreach (Driver racer in racers) {
                cynovik.componentsold.Actor driverActor = racer.GetVehicleActor();
                if (driverActor != playerActor) {
                    CarMarker marker = new CarMarker(raceLayer, behindMarkerPath, aheadMarkerPath, driverActor.GetTransformComponent(), m_HudTexturePack);
                    m_CarMarkers.Add(marker);
                }
            }

            // Registering with the layout factory lets its events reach OnEvent.
            LayoutLayerFactory.GetInstance().AddEventListener(this);
        }
        /// <summary>
        /// Releases the minimap and resets the cached text entities before the base destructor
        /// runs. Those entities are assigned in Reset2, so this expects Load to have run.
        /// </summary>
        public override void Destructor()
        {
            m_NfsScene = null;
            if (m_Minimap != null) {
                m_Minimap.Destructor();
            }
            m_TimerGetawayEntity.Reset();
            m_SpeedEntity.Reset();
            m_SpeedUnitsEntity.Reset();
            m_TextBountyEntity.Reset();
            m_WrongWayEntity.Reset();
            base.Destructor();

        }

        /// <summary>
        /// Creates the minimap only the first time, so a repeated Load reuses it. It then
        /// subscribes to driving-pointer input, rebuilds the HUD through Reset, and runs
        /// PrepareGlyphs on the renderer thread.
        /// </summary>
        public void Load(Task task)
        {
            if (!m_Minimap.IsCreated())
            {
                m_Minimap.Create(task, m_RaceComponent, Application.GetApplication().GetOptions().playTutorial);
            }

            Application.GetApplication().GetRaceLayer().GetDrivingPointerInputLayer().AddEventListener(this);
            Reset();
            task.RunWithRenderer(PrepareGlyphs);
        }

        private void PrepareGlyphs(microedition.m3g.Renderer renderer) {
        }

        override public void OnPrepare(SpriteGraphics sg) {
        }

        /// <summary>
        /// The plain draw entry point always includes the car markers.
        /// </summary>
        override public void OnDraw(SpriteGraphics sg) {
            OnDraw(sg, true);
        }

        /// <summary>
        /// Three cases are handled. During an outro that hides the HUD, only the messages are
        /// drawn. When the debug option or SetVisible hides the HUD, nothing is drawn. Otherwise
        /// the countdown and tutorial are drawn first, and the rest only while the race component
        /// says the HUD should be drawn.
        /// </summary>
        virtual public void OnDraw(SpriteGraphics sg, bool drawMarkers) {
            if (m_RaceComponent.ShouldDrawHUDMessagesInOutro() && !m_RaceComponent.ShouldDrawHUD()) {
                DrawMessages(sg);
            } else if (DebugOptions.HideRaceHUD() || !GetVisible()) {
            } else {
                if (m_CountdownLayout != null) {
                    OnDrawCountdown(sg);
                }

                m_TutorialHUD.Draw(sg, m_HudTexturePack);

                if (!m_RaceComponent.ShouldDrawHUD()) {
                    return;
                }

                OnDrawMinimap(sg);

                Layout layout = LayoutData.GetInstance().GetLayout("HUD_MINIMAP");
                // Speed is converted from metres per second to the chosen unit and truncated. The
                // text is reformatted only when the whole number changes.
                int speed = MetersPerSecToCurrentUnit(System.Math.Abs(m_RaceComponent.GetLocalDriver().GetScaledSpeed()));
                if (speed != m_StoredSpeed) {
                    m_TempString = Format_.Format("{0}", speed);
                    m_SpeedEntity.SetText(m_TempString);
                    m_StoredSpeed = speed;
                }
                m_SpeedEntity.SetColor(m_SpeedoColor);

                bool useKPH = Application.GetApplication().GetOptions().useKPH.GetValue();
                // The units label is refreshed every frame, so switching between metric and
                // imperial in the options takes effect at once.
                m_SpeedUnitsEntity.SetText(TextManager.GetInstance().GetString(useKPH ? "UNIVERSAL_SPEEDOMETER_METRIC" : "UNIVERSAL_SPEEDOMETER_IMPERIAL"));

                // OnDraw2 does the per-frame positioning and then draws the layout.
                OnDraw2(sg, layout, drawMarkers);
            }
        }

        override public void OnDraw(microedition.m3g.Renderer renderer) {
            base.OnDraw(renderer);
        }

        public void RenderMinimapTexture() {
            if (m_Minimap != null) {
                m_Minimap.RenderMinimapTexture();
            }
        }
        /// <summary>
        /// Turns the hardware back key into a pause tap. A press and a release one pixel inside the
        /// HLP_PAUSE position are fed through OnEvent, so the layout's tap callback for the pause
        /// button fires as if it were touched.
        /// </summary>
        public override bool OnHardBackKeyEvent()
        {
            Layout hudLayout = LayoutData.GetInstance().GetLayout("HUD_MINIMAP");
            if (hudLayout != null)
            {
                Vectormath.Aos.Vector2 pausePos = hudLayout.GetEntityPosition("HLP_PAUSE", 0, 0, (float)GetWidth(), (float)GetHeight());

                PointerPressEvent myEvent = new PointerPressEvent((int)(pausePos.mX + 1), (int)(pausePos.mY + 1), 0);
                PointerReleaseEvent myEvent2 = new PointerReleaseEvent((int)(pausePos.mX + 1), (int)(pausePos.mY + 1), 0);

                bool consumed = false;

                // Using |= runs both calls, so the release is delivered even when the press was
                // consumed.
                consumed |= OnEvent(myEvent);
                consumed |= OnEvent(myEvent2);

                return consumed;
            }
            return false;
        }
        /// <summary>
        /// Checks the event type against a chain of cases, and the first matching branch wins. A
        /// pointer press that the HUD layout consumes is marked invalid for the driving input
        /// layer, so touching a HUD button does not also steer. Handled intensity events and
        /// consumed releases return true. Power-up events and every other case return false.
        /// </summary>
        public override bool OnEvent(Event event_) {
            if (event_.GetType() == EventType.EventType_Insert) {
                OnInsert();
            } else if (event_.GetType() == EventType.EventType_HUD_PauseTapped && GetVisible()) {
                // A pause tap is ignored once the race has ended.
                if (m_RaceComponent != null && !m_RaceComponent.IsRaceEnded()) {
                    OnPauseTapped();
                }
            } else if (event_.GetType() == EventType.EventType_SwipeUpStarted) {
                // A swipe up fires nitro only when the race layer is not paused, but the layout's
                // state for that pointer is reset either way.
                if (!Application.GetApplication().GetRaceLayer().IsPaused()) {
                    OnNitroTapped();
                }
                SwipeUpStartedEvent swipeUpStartedEvent = event_ as SwipeUpStartedEvent;
                Layout layout = LayoutData.GetInstance().GetLayout("HUD_MINIMAP");
                layout.ResetPointerState(swipeUpStartedEvent.m_PointerNum);
            } else if (event_.GetType() == EventType.EventType_SwipeDownStarted) {
                SwipeDownStartedEvent swipeDownStartedEvent = event_ as SwipeDownStartedEvent;
                Layout layout = LayoutData.GetInstance().GetLayout("HUD_MINIMAP");
                layout.ResetPointerState(swipeDownStartedEvent.m_PointerNum);
                // A swipe down shows the handbrake icon at full alpha, and OnUpdate fades it out
                // over 1 s.
                m_HandbrakeIconAlpha = 1.0f;
            } else if(event_.GetType() == EventType.EventType_PointerPress && GetVisible() && GetHUDAlphaFactor() > 0) {
                PointerPressEvent pointerPressEvent = event_ as PointerPressEvent;
                Layout layout = LayoutData.GetInstance().GetLayout("HUD_MINIMAP");
                if(pointerPressEvent != null) {
                    if (layout.OnPointerPressed(0, 0, GetWidth(), GetHeight(), pointerPressEvent.GetX(), pointerPressEvent.GetY(), pointerPressEvent.GetPointer())) {
                        // The layout consumed the press, so the driving input layer is told to
                        // ignore this pointer until it is released.
                        Application.GetApplication().GetRaceLayer().GetDrivingPointerInputLayer().SetInvalidPointerId(pointerPressEvent.GetPointer());
                    } else {
                        Application.GetApplication().GetRaceLayer().GetDrivingPointerInputLayer().ClearInvalidPointerId(pointerPressEvent.GetPointer());
                    }
                }
            }
            else if(event_.GetType() == EventType.EventType_PointerRelease && GetVisible() && GetHUDAlphaFactor() > 0 && (m_RaceComponent.IsInRace() || m_RaceComponent.IsInTutorial())) {
                PointerReleaseEvent pointerReleaseEvent = event_ as PointerReleaseEvent;
                Layout layout = LayoutData.GetInstance().GetLayout("HUD_MINIMAP");

                if (pointerReleaseEvent != null) {
                    Application.GetApplication().GetRaceLayer().GetDrivingPointerInputLayer().ClearInvalidPointerId(pointerReleaseEvent.GetPointer());
                    if (layout.OnPointerReleased(0, 0, GetWidth(), GetHeight(), pointerReleaseEvent.GetX(), pointerReleaseEvent.GetY(), pointerReleaseEvent.GetPointer())) {
                        return true;
                    }
                }
            }
            else if (ProcessPowerUpEvent(event_)) 
                return false;
            else if (ProcessIntensityEvent(event_))
                return true;
            else if(event_.GetType() == EventType.EventType_KeyDown_Accelerate){
                m_AccelerateIconAlpha = 1.0f;
            }
            else if(event_.GetType() == EventType.EventType_KeyDown_Brake){
                m_BrakeIconAlpha = 1.0f;
            }
            else if(event_.GetType() == EventType.EventType_KeyDown_HandBrake){
                m_HandbrakeIconAlpha = 1.0f;
            }
            else if(event_.GetType() == EventType.EventType_KeyUp_Accelerate){
                m_AccelerateIconAlpha = 0.0f;
            }
            else if(event_.GetType() == EventType.EventType_KeyUp_Brake){
                m_BrakeIconAlpha = 0.0f;
            }
            else if(event_.GetType() == EventType.EventType_KeyUp_HandBrake){
                m_HandbrakeIconAlpha = 0.0f;
            }
            else {
                EventDispatch dispatch = new EventDispatch(event_);
            }
            return false;
        }

        /// <summary>
        /// Advances all HUD timers once per frame and returns false. The jammer effect is updated
        /// after the minimap alpha is set, so the minimap alpha uses the previous frame's effect
        /// factor.
        /// </summary>
        override public bool OnUpdate(Timestep timestep) {
            float timestepInSeconds = timestep.GetSeconds();

            // Fade-in grows only while the HUD should be drawn and never shrinks here. At 60 fps
            // it adds about 0.0167 per frame and reaches 1 after about 60 frames.
            m_HudAlphaTimer += m_RaceComponent.ShouldDrawHUD() ? timestepInSeconds / ALPHA_FADE_DURATION : 0;
            m_HudAlphaTimer = cynovik.math.math.clamp(m_HudAlphaTimer, 0, 1);

            m_NitroFlashTimer += timestepInSeconds;

            m_PowerupButtonGlowTimer += timestepInSeconds;

            // Every button gets the same glow alpha, 0.5 + 0.5·sin(3t), which cycles between 0 and
            // 1 about every 2.09 s.
            for (int i = 0; i < m_PowerUpButtons.Count; i++) {
                m_PowerUpButtons[i].SetJammerOrEMPEffectFactor(m_JammerOrEMPEffectFactor);
                m_PowerUpButtons[i].SetGlowAlphaFactor((float)(0.5 + 0.5 * System.Math.Sin(3.0f * m_PowerupButtonGlowTimer)));
                m_PowerUpButtons[i].Update(timestep);
            }

            // Wrong-way detection is skipped in the tutorial. A wrong-way warning starts only when
            // no warning is visible and the state is NONE.
            if (!m_RaceComponent.IsInTutorial()) {
                if (m_RaceComponent.DriverGoingWrongWay(m_RaceComponent.GetLocalDriver()) && !m_WarningMessageVisible && (m_WarningMessageState == WarningMessageState.WARNINGMESSAGE_NONE)) {
                    m_WarningMessageVisible = true;
                    // SetWarningMessageStringID marks the state OTHER, so WRONGWAY has to be
                    // assigned after it.
                    SetWarningMessageStringID("PLAYER_NOTIFY_WRONGWAY");
                    m_WarningMessageState = WarningMessageState.WARNINGMESSAGE_WRONGWAY;
                } else if (!m_RaceComponent.DriverGoingWrongWay(m_RaceComponent.GetLocalDriver()) &&
                    m_WarningMessageVisible && (m_WarningMessageState == WarningMessageState.WARNINGMESSAGE_WRONGWAY)) {
                        // This hides the warning and returns the state to NONE, so another
                        // wrong-way or custom warning can start.
                        SetWarningMessageVisible(false);
                        m_WrongWayMessageTimer = Tweaks.GetWrongWayMessageDelay();
        }
            }

            // The delay counts down while the warning is flagged visible. It can go negative, and
            // OnDraw2 uses the negative value as the pulsing phase.
            if(m_WarningMessageVisible) {
                m_WrongWayMessageTimer -= timestepInSeconds;
            }

            LayoutData.GetInstance().GetLayout("HUD_MINIMAP").SetAlphaFactor(GetHUDAlphaFactor());
            // The minimap fades as the jammer effect grows. For example, an effect factor of 0.5
            // with a HUD alpha of 1 gives a minimap alpha of 0.5, and at factor 1 it is invisible.
            m_Minimap.SetAlphaFactor((1.0f - m_JammerOrEMPEffectFactor) * GetHUDAlphaFactor());
            UpdateJammerOrEMPEffect(timestep);
            m_TutorialHUD.Update(timestep);
            m_ProfileActionMessageQueue.Update(timestep);
            m_PowerUpMessageQueue.Update(timestep);


            DriverActionManager driverActionManager = Application.GetApplication().GetRaceLayer().GetDriverActionManager();
            // Fraction of the combo window left: 1 right after a driver action and 0 or below once
            // it has run out.
            float comboTimerFraction = driverActionManager.GetComboTimer() / Tweaks.GetDriverActionComboTimeout();

            float messageTransitionTime = Tweaks.GetHUDMessageTransitionTime();
            // The profile-action wipe grows over the message transition time. It is forced to 0
            // when the queue is empty or the combo has expired, so each new message reveals itself
            // again from the left.
            m_ProfileActionMessageAlphaFactor += timestepInSeconds / messageTransitionTime;
            if (m_ProfileActionMessageQueue.IsEmpty()) {
                m_ProfileActionMessageAlphaFactor = 0;
            } else if (comboTimerFraction <= 0) {
                m_ProfileActionMessageAlphaFactor = 0;
            }
            m_ProfileActionMessageAlphaFactor = cynovik.math.math.clamp(m_ProfileActionMessageAlphaFactor, 0, 1);


            // After the jam delay passes, the minimap's enemy icons are disabled for the stored
            // duration, and the pending flag is cleared so this runs once per jam.
            if (m_Minimap != null && m_MiniMapWillBeDisabled) {
                m_MiniMapDisableTimer -= timestep.GetSeconds();
                if (m_MiniMapDisableTimer < 0) {
                    GetMinimap().DisableLayer(Minimap.MinimapLayer.MinimapLayer_EnemyIcon, m_MiniMapDisableDuration);
                    m_MiniMapWillBeDisabled = false;
                }
            }

            if (m_PlayerHealthBarState != null) {
                m_PlayerHealthBarState.Update(timestep);
            }


            m_Minimap.OnUpdate(timestep);

            // The info text timer wraps to 0 after passing POS_LAP_COUNT_SWITCH_TIME.
            m_InfoTextSwitchTimer += timestepInSeconds;
            if (m_InfoTextSwitchTimer > POS_LAP_COUNT_SWITCH_TIME) {
                m_InfoTextSwitchTimer = 0;
            }

            // Each icon fades by 1 per second, clamped at 0. Half a second after a press its alpha
            // is 0.5, which OnDraw2 turns into the byte 127.
            m_BrakeIconAlpha -= timestepInSeconds / ICON_FADE_OUT_TIME;
            m_BrakeIconAlpha = m_BrakeIconAlpha < 0 ? 0 : m_BrakeIconAlpha;

            m_HandbrakeIconAlpha -= timestepInSeconds / ICON_FADE_OUT_TIME;
            m_HandbrakeIconAlpha = m_HandbrakeIconAlpha < 0 ? 0 : m_HandbrakeIconAlpha;

            m_AccelerateIconAlpha -= timestepInSeconds / ICON_FADE_OUT_TIME;
            m_AccelerateIconAlpha = m_AccelerateIconAlpha < 0 ? 0 : m_AccelerateIconAlpha;

            OnUpdateCountdown(timestep);

            // The marker hold-off keeps counting down below zero, and OnDrawMarkers treats any
            // value at or below 0 as expired.
            m_CarMarkerTimer -= timestepInSeconds;


            // The aiming HUD is enabled only while the spike strip power-up is active but not yet
            // deployed.
            SpikeStripPowerUp spikeStripPowerUp = m_RaceComponent.GetLocalDriver().GetPowerUpManager().GetPowerUpUnsafe(PowerUpID.SpikeStrip) as SpikeStripPowerUp;
            bool spikeStripHUDEnabledOld = m_SpikeStripHUDEnabled;
            m_SpikeStripHUDEnabled = spikeStripPowerUp != null && spikeStripPowerUp.IsActive() && !spikeStripPowerUp.HasBeenDeployed();


            // On the frame the enabled state changes, enabling snaps the HUD alpha to 1 and
            // disabling fades it over 1 s. If the guide was green when the strip went down, the
            // behind marker starts its 2 s spin.
            if (m_SpikeStripHUDEnabled != spikeStripHUDEnabledOld) {
                if (m_SpikeStripHUDEnabled) {
                    m_SpikeStripHUDAlpha.SetConstantValue(1.0f);
                } else {
                    int fadeTimeMillis = 1000;
                    m_SpikeStripHUDAlpha.Reset(1.0f, 0.0f, fadeTimeMillis, InterpolationType.INTERP_Linear);

                    if (m_SpikeStripHUDGreen) {
                        m_BehindCarMarkerAnimation.Reset(0.0f, 1.0f, 2 * fadeTimeMillis, InterpolationType.INTERP_Linear);
                        m_BehindCarMarkerRotationTime.Reset(0.0f, 1.0f, fadeTimeMillis, InterpolationType.INTERP_Linear);
                        m_BehindCarMarkerAlphaFactor.SetConstantValue(1.0f);
                        m_BehindCarMarkerAngle = 0;
                        m_CarMarkerRotating = true;
                    }
                }
            }

            if (m_CarMarkerRotating) {
                // The rotation rate is two full turns per second clockwise, which is -4π rad/s. At
                // 60 fps that is about -0.209 rad per frame.
                float angleVelocity = timestep.GetSeconds() * cynovik.math.math.radians(-360.0f) * 2;
                m_BehindCarMarkerAngle += angleVelocity;
            }

            // When the 1 s rotation phase completes, the marker's 1 s alpha fade starts and the
            // rotation time is parked at a constant 0.
            if (!m_BehindCarMarkerRotationTime.IsFinished()) {
                m_BehindCarMarkerRotationTime.OnUpdate(timestep);
                if (m_BehindCarMarkerRotationTime.IsFinished()) {
                    int fadeTimeMillis = 1000;
                    m_BehindCarMarkerAlphaFactor.Reset(1.0f, 0.0f, fadeTimeMillis, InterpolationType.INTERP_Linear);
                    m_BehindCarMarkerRotationTime.SetConstantValue(0.0f);
                }
            }

            m_SpikeStripHUDAlpha.OnUpdate(timestep);
            m_BehindCarMarkerAnimation.OnUpdate(timestep);
            m_BehindCarMarkerAlphaFactor.OnUpdate(timestep);


            // Accurate time builds only while the strip is armed, the behind car is within the
            // accurate band and its marker was reported drawn. m_BehindCarMarkerDrawn reflects the
            // most recent OnDraw2, which runs after this update. Disarming zeroes the time and
            // cancels any automatic drop.
            if (m_SpikeStripHUDEnabled && System.Math.Abs(m_BehindCarSpikeStripAccuracy) <= 1.0f && m_BehindCarMarkerDrawn) {
                m_AccurateTime += timestep.GetMilliseconds();
            } else if (!m_SpikeStripHUDEnabled) {
                m_AccurateTime = 0;
                m_CanDropSpikeStripNow = false;
            }



            foreach (CarMarker marker in m_CarMarkers) {
                marker.OnUpdate(timestep);
            }

            return false;
        }

        /// <summary>
        /// Converts to km/h or mph according to the options and truncates toward zero, so 27.9
        /// becomes 27.
        /// </summary>
        public static int MetersPerSecToCurrentUnit(float metersPerSec) {
            bool useKPH = Application.GetApplication().GetOptions().useKPH.GetValue();
            return (int)(useKPH ? MathUtilities.MStoKMH(metersPerSec) : MathUtilities.MStoMPH(metersPerSec));
        }

        /// <summary>
        /// Converts miles per hour to km/h when metric units are selected. Otherwise it returns the
        /// mph value truncated.
        /// </summary>
        public static int MphToCurrentUnit(float mph) {
            bool useKPH = Application.GetApplication().GetOptions().useKPH.GetValue();
            if (useKPH) {
                return (int)MathUtilities.MitoKm(mph);
            }
            return (int)mph;
        }

        public static string GetCurrentUnitsString() {
            bool useKPH = Application.GetApplication().GetOptions().useKPH.GetValue();
            return TextManager.GetInstance().GetString(useKPH ? "UI_KPH" : "UI_MPH");
        }

        /// <summary>
        /// Hook for subclasses, called when an insert event reaches OnEvent.
        /// </summary>
        virtual public void OnInsert() { }

        /// <summary>
        /// Rebuilds the HUD from the layout: it resets entities, reads message positions and
        /// sublayouts, recolours entities, registers tap callbacks, creates the power-up buttons
        /// and fills the shake and EMP lists, then clears both message queues. The HUD alpha is set
        /// to 0 so the HUD fades in again, and Reset2 then caches individual entities.
        /// </summary>
        virtual public void Reset() {
            Layout hudLayout = LayoutData.GetInstance().GetLayout("HUD_MINIMAP");
            ResetEntities(hudLayout);

            m_ProfileActionMessageY = hudLayout.GetEntityPosition("HUD_PA_NOTIFICATION_POS", 0, 0, (float)GetWidth(), (float)GetHeight()).mY;
            m_PowerUpMessageY = hudLayout.GetEntityPosition("HUD_PU_NOTIFICATION_POS", 0, 0, (float)GetWidth(), (float)GetHeight()).mY;
            m_PowerUpMessageSublayout = hudLayout.GetSubLayout("HUD_PU_NOTIFICATION_BG");
            m_ProfileActionMessageSublayout = hudLayout.GetSubLayout("HUD_PA_NOTIFICATION_BG");
            m_ProfileActionMultiplierSublayout = hudLayout.GetSubLayout("HUD_PA_NOTIFICATION_COMBO");
            // The combo multiplier stays hidden until DrawMessages decides to show it.
            m_ProfileActionMultiplierSublayout.SetVisible(false);


            m_IsJammerOrEMPTarget = false;

            m_TutorialHUD.ResetTutorial();

            // Timer, titles, nitro parts and info titles use the nitro orange, and the power-up
            // text uses its own orange.
            hudLayout.SetColoredEntityColor("TIME", m_NitroBarOrange);
            hudLayout.SetColoredEntityColor("TEXT_BOUNTY_TITLE", m_NitroBarOrange);
            hudLayout.SetColoredEntityColor("POWERUP", m_PowerUpTextOrange);

            hudLayout.SetColoredEntityColor("NITRO_FILL", m_NitroBarOrange);
            hudLayout.SetColoredEntityColor("TEXT_INFO_TITLE_2", m_NitroBarOrange);
            hudLayout.SetColoredEntityColor("TEXT_INFO_TITLE", m_NitroBarOrange);
            hudLayout.SetColoredEntityColor("ICON_NITRO", m_NitroBarOrange);
            hudLayout.SetColoredEntityColor("TIMER_GETAWAY", Color.WHITE);

            // Tapping the camera or pause helper entities in the layout calls back into this
            // layer.
            hudLayout.RegisterOnTapCallback("HLP_CAMERA", OnCameraIconTapped);
            hudLayout.RegisterOnTapCallback("HLP_PAUSE", OnPauseTapped);
            hudLayout.SetColoredEntityColors(m_PlayerColor, 1);

            // The power-up buttons must exist before the shake code offsets them.
            InitPowerupHUD();

            // Each of these layout entities is jittered during a jammer or EMP hit.
            m_ShakingMiniMapEntities.Add(hudLayout.GetEntity("MINIMAP_BASE"));
            m_ShakingMiniMapEntities.Add(hudLayout.GetEntity("ICON_NITRO_BG"));
            m_ShakingMiniMapEntities.Add(hudLayout.GetEntity("ICON_NITRO"));
            m_ShakingMiniMapEntities.Add(hudLayout.GetEntity("NITRO_FILL"));
            m_ShakingMiniMapEntities.Add(hudLayout.GetEntity("HUD_HEALTH_BAR"));

            // The order matters: the nitro icon and fill take the icon colour and the minimap base
            // takes the bar colour in UpdateJammerOrEMPEffect.
            m_EmpColoredEntities.Add(hudLayout.GetColoredEntity("ICON_NITRO"));
            m_EmpColoredEntities.Add(hudLayout.GetColoredEntity("NITRO_FILL"));
            m_EmpColoredEntities.Add(hudLayout.GetColoredEntity("MINIMAP_BASE"));

            m_HealthBarSubLayout = hudLayout.GetSubLayout("HUD_HEALTH_BAR");

            m_ProfileActionMessageQueue.Clear();
            m_PowerUpMessageQueue.Clear();
            // Zeroing the fade makes the whole HUD fade in again over ALPHA_FADE_DURATION.
            m_HudAlphaTimer = 0;
            Reset2();
        }

        /// <summary>
        /// Caches entities from the HUD layout by name. Each `as` cast gives null if an entity has
        /// a different type. It also subscribes to the local driver's events, restores the saved
        /// camera, attaches the health clip regions and applies the time-of-day tint.
        /// </summary>
        public void Reset2() {
            LayoutData layoutData = LayoutData.GetInstance();
            Layout hudLayout = LayoutData.GetInstance().GetLayout("HUD_MINIMAP");
            m_SpeedEntity = hudLayout.GetEntity("SPEED") as MutableText;
            m_SpeedUnitsEntity = hudLayout.GetEntity("SPEED_UNITS") as MutableText;
            m_TextBountyEntity = hudLayout.GetEntity("TEXT_BOUNTY") as MutableText;
            m_IconNitroEntity = hudLayout.GetEntity("ICON_NITRO") as ImageRegion;
            m_NitroFillEntity = hudLayout.GetEntity("NITRO_FILL") as ImageRegion;
            // A pivot at the corner makes the SetRotation call in OnDraw2 swing the nitro fill
            // around that corner.
            m_NitroFillEntity.SetRelativeRotationPivot(0, 0);
            m_BtnAcceleratorEntity = hudLayout.GetColoredEntity("BTN_ACCELERATOR");
            m_BtnHandBrakeEntity = hudLayout.GetColoredEntity("BTN_HAND_BRAKE");
            m_BtnBrakeEntity = hudLayout.GetColoredEntity("BTN_BRAKE");
            m_WrongWayEntity = hudLayout.GetEntity("WRONG_WAY") as MutableText;
            m_TimerGetawayEntity = hudLayout.GetEntity("TIMER_GETAWAY") as MutableText;

            m_ColorHUDGrey1 = layoutData.GetColorByID("HUD_GREY1");
            m_ColorDefaultWhite = layoutData.GetColorByID("DEFAULT_WHITE");

            m_RaceComponent.GetLocalDriver().AddEventListener(this);

            // The camera mode saved in the options is reapplied, so the camera choice survives a
            // reset.
            SetCurrentCameraType((CameraType)Application.GetApplication().GetOptions().cameraMode.GetValue());

            Layout minimapLayout = LayoutData.GetInstance().GetLayout("HUD_MINIMAP");
            minimapLayout.RegisterOnTapCallback("HLP_PAUSE", OnPauseTapped);

            Layout healthBarLayout = LayoutData.GetInstance().GetLayout("HUD_HEALTH_BAR");
            // Each health bar image is drawn through its own clip triangle, which GetHealthBarClip
            // reshapes.
            healthBarLayout.GetEntity("HEALTH_BAR_FLASH").SetClipRegion(m_HealthBarFlashClipRegion);
            healthBarLayout.GetEntity("HEALTH_BAR").SetClipRegion(m_HealthBarClipRegion);

            // The flash starts covering only 0.1% of the arc, so it is effectively hidden, while
            // the health clip covers the whole arc.
            GetHealthBarClip(m_HealthBarFlashClipRegion as ClipPolygon, 0.0f, 0.001f);
            GetHealthBarClip(m_HealthBarClipRegion as ClipPolygon, 0.0f, 1.0f);

            ApplyTimeOfDayColor();
        }

        public Minimap GetMinimap() {
            return m_Minimap;
        }

        public NFSScene GetNFSScene() {
            return m_NfsScene;
        }

        public RaceComponent GetRaceComponent() {
            return m_RaceComponent;
        }

        public void SetVisible(bool visible) {
            m_Visible = visible;
        }

        public bool GetVisible() {
            return m_Visible;
        }

        public List<CarMarker> GetCarMarkers() {
            return m_CarMarkers;
        }

        public TutorialHUD GetTutorialHUD() {
            return m_TutorialHUD;
        }

        /// <summary>
        /// Receives the behind car's position relative to the player and returns how its marker
        /// should look. The mX component is taken as the longitudinal displacement. If it falls
        /// outside the accurate extent, the accurate time restarts. For example, with an extent of
        /// 5, an mX of -7.5 gives -1.5 and a reset. The colour comes from UpdateSpikeStripHUD, the
        /// angle and alpha come from the spin state, and the marker counts as rotating until the 2
        /// s animation has finished.
        /// </summary>
        public void OnBehindCarMarkerDrawn(Vectormath.Aos.Vector3 relativePosition, out Color color, out float rotation, out float alpha, out bool rotating) {
            m_BehindCarMarkerDrawn = true;
            float longitudinalDisplacement = relativePosition.mX;
            m_BehindCarSpikeStripAccuracy = longitudinalDisplacement / Tweaks.GetInstance().spikeStripHUDAccurateExtent;
            if (System.Math.Abs(m_BehindCarSpikeStripAccuracy) > 1.0f) {
                m_AccurateTime = 0;
            }

            UpdateSpikeStripHUD();
            color = m_SpikeStripHUDColor;
            rotation = m_BehindCarMarkerAngle;
            alpha = m_BehindCarMarkerAlphaFactor.GetValue();
            rotating = !m_BehindCarMarkerAnimation.IsFinished();
        }

        /// <summary>
        /// True once the guide has stayed green long enough for an automatic drop; see
        /// UpdateSpikeStripHUD.
        /// </summary>
        public bool CanDropSpikeStripNow() {
            return m_CanDropSpikeStripNow;
        }
        /// <summary>
        /// Both warning setters mark the state OTHER, which stops OnUpdate from replacing the text
        /// with the wrong-way warning until the warning is hidden again.
        /// </summary>
        public void SetWarningMessageStringID(string stringID) {
            m_WarningMessageString = TextManager.GetInstance().GetString(stringID);
            m_WarningMessageState = WarningMessageState.WARNINGMESSAGE_OTHER;
        }
        public void SetWarningMessageString(string string_) {
            m_WarningMessageString = string_;
            m_WarningMessageState = WarningMessageState.WARNINGMESSAGE_OTHER;
        }
        /// <summary>
        /// Showing a warning zeroes the delay so it appears on the next draw. Hiding it restores
        /// the wrong-way delay and returns the state to NONE.
        /// </summary>
        public void SetWarningMessageVisible(bool visible) {
            m_WarningMessageVisible = visible;
            m_WrongWayMessageTimer = 0;
            if (!visible) {
                m_WrongWayMessageTimer = Tweaks.GetWrongWayMessageDelay();
                m_WarningMessageState = WarningMessageState.WARNINGMESSAGE_NONE;
            }
        }

        /// <summary>
        /// Steps the camera enum value down by one, wrapping within three values: 2 becomes 1, 1
        /// becomes 0, and 0 becomes 2. The +3 keeps the left operand non-negative, because C# %
        /// keeps the sign of the dividend. The tap plays a sound and, outside trial mode, logs the
        /// new camera name.
        /// </summary>
        protected void OnCameraIconTapped() {
            int currentIndex = ((int)m_CurrentCameraType - 1 + 3) % 3;
            SetCurrentCameraType((CameraType)(currentIndex));

            new Sound(SoundLoader.GetUISoundCamera(), new bullet.btVector3(), true);

            if(!tallavo.SYDARO.TrialMode) {
                string cameraMode = "Unknown";
                int assetNetId;

                switch(currentIndex) {
                    case 0:
                        cameraMode = "Bumper";
                        break;
                    case 1:
                        cameraMode = "Bonnet";
                        break;
                    case 2:
                        cameraMode = "Chase";
                        break;
                }

                assetNetId = 1094;
                IPSP.GetIPSP().LogEAServer(assetNetId, 15, cameraMode);
            }
        }

        protected void OnDrawMinimap(SpriteGraphics sg) {
            m_Minimap.OnDraw(sg);
        }

        /// <summary>
        /// Decides which opponent markers to draw. In road race and eliminator modes, only the
        /// drivers directly ahead of and behind the local driver get markers. This is re-chosen
        /// only while the local ranking is in 0..3; otherwise the previous frame's choice is kept.
        /// Any other mode clears both tracked drivers and draws every marker.
        /// </summary>
        protected void OnDrawMarkers(SpriteGraphics sg) {
            int rankingOfLocalOccupant = m_RaceComponent.GetRanking(m_RaceComponent.GetLocalDriver());
            if (rankingOfLocalOccupant >= 0 && rankingOfLocalOccupant <= 3) {
                // The mode is identified by comparing type names.
                if(m_RaceComponent.GetType().GetName() == RoadRaceComponent.Type().GetName() || m_RaceComponent.GetType().GetName() == EliminatorComponent.Type().GetName())
                {
                    bool driverInFrontExists = false;
                    bool driverBehindExists = false;

                    List<Driver> drivers = m_RaceComponent.GetDrivers();
                    foreach (Driver occupant in drivers) {
                        if (occupant != m_RaceComponent.GetLocalDriver()) {
                            Driver driver = occupant;
                            int driverRanking = m_RaceComponent.GetRanking(driver);

                            // Rankings are treated as zero-based, so ranking 0 has no one ahead.
                            // For a local ranking of 2, the ranking-1 driver is the one in front
                            // and the ranking-3 driver is the one behind.
                            if (rankingOfLocalOccupant > 0 && driverRanking == rankingOfLocalOccupant - 1) {
                                // The driver in front changes only after the 0.5 s hold-off has
                                // expired. Until then the previous choice stays, but it still
                                // counts as existing.
                                if (m_CarMarkerTimer <= 0) {
                                    m_DriverInFront = driver;
                                    m_DriverInFrontRanking = driverRanking;

                                    //delay refreshing the driver in front to avoid jerking
                                    m_CarMarkerTimer = 0.5f;
                                }
                                driverInFrontExists = true;
                            } else if (rankingOfLocalOccupant < 3 && driverRanking == rankingOfLocalOccupant + 1) {
                                m_DriverBehind = driver;
                                m_DriverBehindRanking = driverRanking;
                                driverBehindExists = true;
                            }
                        }
                    }

                    // If no one holds the neighbouring rank this frame, the tracked driver is
                    // cleared and its ranking set to -1.
                    if (!driverInFrontExists) {
                        m_DriverInFront = null;
                        m_DriverInFrontRanking = -1;
                    }

                    if (!driverBehindExists) {
                        m_DriverBehind = null;
                        m_DriverBehindRanking = -1;
                    }
                }
                else
                {
                    //don't care about position, so don't show drivers ahead/behind
                    m_DriverInFront = null;
                    m_DriverBehind = null;
                }
            }

                foreach (CarMarker marker in m_CarMarkers) {
                    // A marker's ranking is cleared every frame unless it is mid-spin, and it is
                    // set again below if the marker belongs to a tracked driver.
                    if (!marker.IsRotating()) {
                        marker.SetRanking(-1);
                    }

                    bool drawMarker = false;
                    if(m_RaceComponent.GetType().GetName() == RoadRaceComponent.Type().GetName() || m_RaceComponent.GetType().GetName() == EliminatorComponent.Type().GetName())
                    {
                        if (m_DriverInFront != null) {
                            cynovik.componentsold.transforms.TransformComponent driverTransformComponent = m_DriverInFront.GetVehicleActor().GetTransformComponent();
                            if (driverTransformComponent == marker.GetDriverTransformComponent()) {
                                //don't reset the marker ranking whilst it's still rotating
                                //otherwise there's a visual pop
                                if (!marker.IsRotating()) {
                                    marker.SetRanking(m_DriverInFrontRanking);
                                }

                                drawMarker = true;
                            }
                        }

                        // A marker already matched to the driver in front is not tested against
                        // the driver behind.
                        if (m_DriverBehind != null && !drawMarker) {
                            cynovik.componentsold.transforms.TransformComponent driverTransformComponent = m_DriverBehind.GetVehicleActor().GetTransformComponent();
                            if (driverTransformComponent == marker.GetDriverTransformComponent()) {
                                //don't reset the marker ranking whilst it's still rotating
                                //otherwise there's a visual pop
                                if (!marker.IsRotating()) {
                                    marker.SetRanking(m_DriverBehindRanking);
                                }

                                drawMarker = true;
                            }
                        }
                    }
                    else
                    {
                        // In modes without placing, every opponent marker is drawn.
                        drawMarker = true;
                    }

                    if (drawMarker) {
                        marker.OnDraw(sg);
                    }
                }
        }

        /// <summary>
        /// Blends each colour channel toward 255 by a factor clamped to [0, 1] and keeps alpha. For
        /// example, a red of 200 at factor 0.5 gives 227.5, which the cast truncates to 227.
        /// </summary>
        protected Color FadeColorToWhite(Color c, float factor) {
            factor = System.Math.Max(0, System.Math.Min(1, factor));
            return new Color(c.GetAlpha(), ((byte)(255 * factor + (1 - factor) * c.GetRed())), ((byte)(255 * factor + (1 - factor) * c.GetGreen())), ((byte)(255 * factor + (1 - factor) * c.GetBlue())));
        }

        /// <summary>
        /// Returns the local driver's display level for a power-up, or 0 when the manager has no
        /// state for it.
        /// </summary>
        protected float GetPlayerPowerUpDisplayLevel(PowerUpID id) {
            PowerUpState powerUpState = m_RaceComponent.GetLocalDriver().GetPowerUpManager().GetPowerUpState(id);
            if (powerUpState != null) {
                return powerUpState.GetDisplayLevel();
            }
            return 0.0f;
        }

        /// <summary>
        /// Runs only after EndCountdown has set m_CountdownEnd. It counts the 2 s GO phase down
        /// and, in its last 0.5 s, slides the GO graphic and disc backing up by as much as 0.4. At
        /// 0.25 s left the offset is 0.4 × (1 − 0.5) = 0.2. At zero the layout is dropped, which
        /// stops countdown drawing.
        /// </summary>
        protected virtual void OnUpdateCountdown(Timestep timestep) {
            if (m_CountdownLayout != null && m_CountdownEnd != 0) {
                m_CountdownEndTimeLeftSecs -= timestep.GetSeconds();
                if (m_CountdownEndTimeLeftSecs <= 0) {
                    m_CountdownEndTimeLeftSecs = 0;
                    // The disc offset is cleared before the layout reference is removed, so the
                    // backing is left unshifted.
                    m_CountdownLayoutDiscBacking.SetLayoutOffset(0, 0);
                    m_CountdownLayout = null;
                    m_CountdownLayoutDiscBacking.SetLayout(m_CountdownLayout);
                }

                float slideOutTimeSecs = 0.5f;
                if (m_CountdownLayout != null && m_CountdownEndTimeLeftSecs <= slideOutTimeSecs) {
                    float slideOutDistance = 0.4f;
                    float slideOffset = slideOutDistance * (1 - m_CountdownEndTimeLeftSecs / slideOutTimeSecs);
                    m_CountdownLayout.GetEntity("count_go").SetAnchorOffset(0, -slideOffset);
                    m_CountdownLayoutDiscBacking.SetLayoutOffset(0, -slideOffset);
                }
            }
        }

        /// <summary>
        /// Switches a full countdown to its GO frame once: numerals are hidden, rotations and
        /// offsets are zeroed, and the 2 s exit timer starts. A vignette-only countdown, or one
        /// already ending, is left alone.
        /// </summary>
        protected void EndCountdown() {
            if (m_CountdownLayout != null && m_CountdownEnd == 0 && m_CountdownLayoutType == CountdownLayoutType.COUNTDOWN_FULL) {
                m_CountdownLayout.SetEntityVisible("count_go", true);
                m_CountdownLayout.SetEntityVisible("count_1", false);
                m_CountdownLayout.SetEntityVisible("count_2", false);
                m_CountdownLayout.SetEntityVisible("count_3", false);
                m_CountdownLayout.SetEntityVisible("DISC_COP", true);
                m_CountdownLayout.SetEntityVisible("DISC_RACER", true);
                m_CountdownLayout.SetImageRotation("count_go", 0);
                m_CountdownLayout.GetEntity("count_go").SetAnchorOffset(0, 0);
                m_CountdownLayoutDiscBacking.SetCountdownRotation(0);
                m_CountdownEnd = 1;

                float countdownEndDurationSecs = 2.0f;
                m_CountdownEndTimeLeftSecs = countdownEndDurationSecs;
            }
        }

        /// <summary>
        /// HUD fade-in progress, clamped to [0, 1]. It is used as the alpha for the layout and
        /// minimap and to gate pointer input.
        /// </summary>
        protected float GetHUDAlphaFactor() {
            return cynovik.math.math.clamp(m_HudAlphaTimer, 0, 1);
        }

        protected void OnDraw2(SpriteGraphics sg, ref Layout layout) {
            OnDraw2(sg, layout, true);
        }

        /// <summary>
        /// Updates every HUD entity for this frame and then draws. The steps are: nitro colour and
        /// fill, timer and info hooks, control icons, messages, warning text, car markers, the
        /// spike-strip guide, the layout in two passes, and the health bar.
        /// </summary>
        protected void OnDraw2(SpriteGraphics sg, Layout layout, bool drawMarkers) {
            bool nitroFull = GetPlayerPowerUpDisplayLevel(PowerUpID.Nitro) >= 1.0f;
            if (nitroFull && m_NitroBarState == NitroBarState.NITROBARSTATE_READY) {
                m_NitroBarState = NitroBarState.NITROBARSTATE_FULL;
            }

            // When full, the icon flashes on for the first 100 ms of every 200 ms. At 0.35 s, 350
            // % 200 = 150, so it is off.
            bool nitroFlashOn = nitroFull && (int)(1000.0f * m_NitroFlashTimer) % 200 < 100;
            float nitroLevel = GetPlayerPowerUpDisplayLevel(PowerUpID.Nitro);
            float nitroThreshold = m_RaceComponent.GetLocalDriver().IsCop() ? Tweaks.GetNitroActivationThresholdCop() : Tweaks.GetNitroActivationThresholdRacer();

            Color nitroColor = m_NitroBarOrange;
            Color nitroNotReadyColor = new Color(255, 220, 220, 220);
            // Active nitro is drawn pure red, a level below the role's activation threshold is
            // light grey, and anything else keeps the orange.
            if (IsNitroActive()) {
                nitroColor = new Color(255, 255, 0, 0);
            } else if (nitroLevel < nitroThreshold) {
                nitroColor = nitroNotReadyColor;
                m_NitroBarState = NitroBarState.NITROBARSTATE_NOTREADY;
            }

            if (nitroLevel >= nitroThreshold && !nitroFull) {
                m_NitroBarState = NitroBarState.NITROBARSTATE_READY;
            }

            m_IconNitroEntity.SetColor(nitroFlashOn && !IsNitroActive() ? new Color(255, 255, 255, 255) : nitroColor);
            m_NitroFillEntity.SetColor(nitroColor);
            // The fill rotates a quarter turn back as the level drops, by −(π/2)(1 − level). At
            // level 0.5 that is −π/4, and at level 1 it is 0.
            m_NitroFillEntity.SetRotation(-(float)(0.5 * System.Math.PI) * (1 - nitroLevel));
            m_NitroFillEntity.SetClip(0, 1, 0, 1);

            DrawTimer(layout);
            DrawInfo(layout);

            // With auto-accelerate on, the accelerator icon stays fully transparent.
            m_BtnAcceleratorEntity.SetAlpha(Application.GetApplication().GetOptions().autoAccelerate.GetValue() ? (byte)0 : (byte)(255 * m_AccelerateIconAlpha));
            if (m_BtnHandBrakeEntity != null) {
                m_BtnHandBrakeEntity.SetAlpha((byte)(255 * m_HandbrakeIconAlpha));
            }
            m_BtnBrakeEntity.SetAlpha((byte)(255 * m_BrakeIconAlpha));

            DrawMessages(sg);

            // The warning appears only once its delay has run out. Its colour pulses between
            // UI_RED and white following 0.5 + 0.5·sin(8t), where t is the negative time since the
            // delay ended.
            if (m_WarningMessageVisible && m_WrongWayMessageTimer <= 0) {
                m_WrongWayEntity.SetText(m_WarningMessageString);
                m_WrongWayEntity.SetColor(FadeColorToWhite(LayoutData.GetInstance().GetColorByID("UI_RED"), (float)(0.5 + 0.5 * System.Math.Sin(8.0f * m_WrongWayMessageTimer))));
            }
            m_WrongWayEntity.SetVisible(m_WarningMessageVisible && m_WrongWayMessageTimer <= 0);

            // The flag is cleared before drawing markers. If the behind marker is drawn,
            // OnBehindCarMarkerDrawn sets it again and updates the spike-strip state itself.
            m_BehindCarMarkerDrawn = false;
            if (drawMarkers) {
                OnDrawMarkers(sg);
            }

            // When no behind marker was drawn, the spike-strip state is still refreshed here, with
            // the accuracy and accurate time zeroed.
            if (!m_BehindCarMarkerDrawn) {
                UpdateSpikeStripHUD();
            }

            // The aiming guide is drawn while armed and during its 1 s fade-out.
            if (m_SpikeStripHUDEnabled || !m_SpikeStripHUDAlpha.IsFinished()) {
                DrawSpikeStripHUD(sg);
            }

            layout.Draw(sg, m_HudTexturePack, 0, 0, (float)GetWidth(), (float)GetHeight(), 1);
            layout.Draw(sg, m_HudTexturePack, 0, 0, (float)GetWidth(), (float)GetHeight(), 2);

            DrawPowerUpHUD(sg);
        }

        /// <summary>
        /// Default timer display. A negative race time is clamped to 0 before formatting.
        /// </summary>
        protected virtual void DrawTimer(Layout layout) {
            if (m_RaceComponent.GetRaceTimer() != null) {
                m_TempString = LocaleUtilities.GetTimeString(System.Math.Max(0.0f, m_RaceComponent.GetRaceTimer().GetSeconds()));
                m_TimerGetawayEntity.SetText(m_TempString);
            }
        }

        /// <summary>
        /// Hook for subclasses to fill the info texts; the base draws nothing.
        /// </summary>
        protected virtual void DrawInfo(Layout layout) {
        }

        /// <summary>
        /// The base version only refreshes the player's health bar sublayout.
        /// </summary>
        protected void DrawPowerUpHUD(SpriteGraphics sg) {
            UpdatePlayerHealthBar(m_HealthBarSubLayout.GetLayout());
        }

        /// <summary>
        /// Colours and clips the curved health bar. Red rises from 0 at full health to 1 at half
        /// health, and green stays at 1 down to half health and then falls. At 0.75 health that
        /// gives red 0.5 and green 1; at 0.25 it gives red 1 and green 0.5. While flashing, the
        /// flash arc covers the health lost since the hit.
        /// </summary>
        protected void UpdatePlayerHealthBar(Layout layout) {
            if (m_PlayerHealthBarState != null) {
                float alpha = 1.0f;
                float healthPercent = m_PlayerHealthBarState.GetCurrentHealthFraction() * 100;
                float damagePercent;
                if (m_PlayerHealthBarState.IsFlashing()) {
                    damagePercent = m_PlayerHealthBarState.GetBeforeDamageHealthFraction() * 100 - healthPercent;
                } else {
                    damagePercent = 0;
                }

                // The flash shows only during the bright half of the damage flash, when its value
                // is above 0.5.
                bool flashVisible = m_PlayerHealthBarState.IsFlashing() && m_PlayerHealthBarState.GetDamageFlashValue() > 0.5f;
                float red = cynovik.math.math.clamp((1 - m_PlayerHealthBarState.GetCurrentHealthFraction()) * 2, 0, 1);
                float green = cynovik.math.math.clamp(m_PlayerHealthBarState.GetCurrentHealthFraction() * 2, 0, 1);
                m_HealthBarColor = new Color((byte)(255 * alpha), (byte)(red * 255), (byte)(green * 255), (byte)0);

                // The health clip spans from the empty end to the current fraction. For example,
                // 60% health sets it to the range 0 to 0.6.
                GetHealthBarClip(m_HealthBarClipRegion as ClipPolygon, 0, (float)(0.01 * healthPercent));
                layout.SetColoredEntityAlpha("HEALTH_BAR_FLASH", (byte)(255 * alpha));
                layout.SetColoredEntityColor("HEALTH_BAR_BG", m_HealthBarColor);
                layout.SetColoredEntityColor("HEALTH_BAR", m_HealthBarColor);

                if (flashVisible) {
                    layout.SetEntityVisible("HEALTH_BAR_FLASH", true);
                    GetHealthBarClip(m_HealthBarFlashClipRegion as ClipPolygon, (float)(0.01 * healthPercent), (float)(0.01 * (healthPercent + damagePercent)));
                } else {
                    layout.SetEntityVisible("HEALTH_BAR_FLASH", false);
                }
            }
        }

        /// <summary>
        /// Reshapes a clip triangle so that it exposes the part of the curved health bar between
        /// fractions min and max. Angles are measured around the minimap centre: startAngle lies
        /// between the point straight below the centre and HELP_HEALTH_END, and sweepAngle spans
        /// from the end to HELP_HEALTH. Because Acos returns values in [0, π], the sweep is at most
        /// half a turn. A null polygon is ignored.
        /// </summary>
        protected void GetHealthBarClip(ClipPolygon poly, float min, float max) {
            if (poly == null) {
                return;
            }

            Layout hudLayout = LayoutData.GetInstance().GetLayout("HUD_MINIMAP");
            Vectormath.Aos.Vector2 centre = hudLayout.GetHelperPointPosition("HUD_MINIMAP_CENTRE", 0, 0, (float)GetWidth(), (float)GetHeight());
            FloatRectangle healthBarRect = hudLayout.GetEntityRect("HUD_HEALTH_BAR", 0, 0, (float)GetWidth(), (float)GetHeight());
            Vectormath.Aos.Vector2 healthEnd = hudLayout.GetHelperPointPosition("HELP_HEALTH_END", healthBarRect.Left, healthBarRect.Top, healthBarRect.Width, healthBarRect.Height);
            Vectormath.Aos.Vector2 healthStart = hudLayout.GetHelperPointPosition("HELP_HEALTH", healthBarRect.Left, healthBarRect.Top, healthBarRect.Width, healthBarRect.Height);

            float deltaX = centre.mX - healthEnd.mX;
            float deltaY = centre.mY - healthEnd.mY;
            // The radius is the distance from the minimap centre to the health bar's end helper,
            // and the same radius is assumed for the start helper.
            float radius = (float)System.Math.Sqrt(deltaX * deltaX + deltaY * deltaY);

            Vectormath.Aos.Vector2 bottom = new Vectormath.Aos.Vector2(centre.mX, centre.mY + radius);
            Vectormath.Aos.Vector2 toBottom = new Vectormath.Aos.Vector2(bottom - centre);
            Vectormath.Aos.Vector2 toEnd = new Vectormath.Aos.Vector2(healthEnd - centre);
            Vectormath.Aos.Vector2 toStart = new Vectormath.Aos.Vector2(healthStart - centre);

            float startAngle = (float)System.Math.Acos((toBottom.mX * toEnd.mX + toBottom.mY * toEnd.mY) / (radius * radius));
            float sweepAngle = (float)System.Math.Acos((toEnd.mX * toStart.mX + toEnd.mY * toStart.mY) / (radius * radius));
            // Fractions are measured from the HELP_HEALTH_END point toward HELP_HEALTH, so min 0
            // and max 0.5 expose the half of the arc nearest the end.
            float minAngle = startAngle + min * sweepAngle;
            float maxAngle = startAngle + max * sweepAngle;

            // Corners are pushed out to 10 radii so the triangle covers the bar's full thickness
            // well beyond the arc.
            float extent = 10.0f;
            // An angle of 0 gives the point at centre.mY + radius, the same bottom point from
            // which startAngle is measured.
            Vectormath.Aos.Vector2 minPoint = new Vectormath.Aos.Vector2((float)(centre.mX - extent * radius * System.Math.Sin(minAngle)), (float)(centre.mY + extent * radius * System.Math.Cos(minAngle)));
            Vectormath.Aos.Vector2 maxPoint = new Vectormath.Aos.Vector2((float)(centre.mX - extent * radius * System.Math.Sin(maxAngle)), (float)(centre.mY + extent * radius * System.Math.Cos(maxAngle)));
            poly.SetVertices(centre, minPoint, maxPoint);
        }

        /// <summary>
        /// Passing null hides the health bar and stops the health updates. Otherwise a new
        /// HealthBarState tracks the component.
        /// </summary>
        protected void SetPlayerHealthBar(HealthComponent playerHealthComponent) {
            Layout hudLayout = LayoutData.GetInstance().GetLayout("HUD_MINIMAP");
            if (playerHealthComponent != null) {
                m_PlayerHealthBarState = new HealthBarState(playerHealthComponent);
                hudLayout.SetEntityVisible("HUD_HEALTH_BAR", true);
            } else {
                m_PlayerHealthBarState = null;
                hudLayout.SetEntityVisible("HUD_HEALTH_BAR", false);
            }
        }

        protected bool HasCountdownLayout() {
            return m_CountdownLayout != null;
        }

        /// <summary>
        /// Starts drawing the given countdown layout. Its HUD_VIGNETTE sublayout, if present,
        /// becomes the vignette that OnDrawCountdown fades out as the HUD fades in.
        /// </summary>
        protected void SetCountdownLayout(Layout layout) {
            m_CountdownLayout = layout;
            m_CountdownLayoutDiscBacking.SetLayout(layout);
            SubLayout vignetteSubLayout = layout.GetSubLayout("HUD_VIGNETTE");
            if (vignetteSubLayout != null) {
                m_IntroVignetteLayout = vignetteSubLayout.GetLayout();
            }
        }

        /// <summary>
        /// Resets the layout and fills its texts with starting values. Subclasses extend this to
        /// reset their own entities.
        /// </summary>
        protected virtual void ResetEntities(Layout hudLayout) {
            hudLayout.Reset();
            hudLayout.SetMutableText("TEXT_BOUNTY_TITLE", TextManager.GetInstance().GetString("UI_BOUNTY"));
            hudLayout.SetMutableText("TEXT_BOUNTY", LocaleUtilities.GetBountyString(0));
            hudLayout.SetMutableText("TIMER_GETAWAY", "[uninitialised]");
            hudLayout.SetMutableText("TEXT_INFO_TITLE", "[uninitialised]");
            hudLayout.SetMutableText("TEXT_INFO", "[uninitialised]");
            hudLayout.SetEntityVisible("TEXT_INFO_2", false);
            hudLayout.SetEntityVisible("TEXT_INFO_TITLE_2", false);
            // The health bar is shown only if SetPlayerHealthBar has supplied a component.
            hudLayout.SetEntityVisible("HUD_HEALTH_BAR", m_PlayerHealthBarState != null);
        }

        /// <summary>
        /// Plays a beep each time the race timer crosses a whole second from 10 down to 0. For
        /// example, a previous value of 5.02 followed by 4.98 crosses 5 and beeps once. A jump
        /// across several seconds beeps once for each one in the same call.
        /// </summary>
        protected void UpdateRaceTimerSound(float timeSeconds) {
            if (timeSeconds <= 10) {
                for (int second = 10; second >= 0; second--) {
                    float secondThreshold = second;
                    if (timeSeconds <= secondThreshold && m_PreviousTimeSeconds > secondThreshold) {
                        new Sound("ui/unique/racetimer_beep", new bullet.btVector3(), true);
                    }
                }
            }
            m_PreviousTimeSeconds = timeSeconds;
        }

        protected Color GetPlayerColor() {
            return m_PlayerColor;
        }

        protected void SetSpeedoColor(Color color) {
            m_SpeedoColor = color;
        }

        /// <summary>
        /// Draws an opponent's health bar above its car marker. The bar is raised by the tweaked
        /// offset, skipped when that point is off screen, tilted with the horizon around its own
        /// centre, and filled from the left in proportion to health, with a white flash segment for
        /// recent damage. Every exit path pops the graphics state it pushed.
        /// </summary>
        protected void DrawOpponentHealthBar(SpriteGraphics sg, TextureImage bgImage, TextureImage barImage, float alphaFactor, float scale, CarMarker carMarker, HealthBarState healthBarState) {
            float healthFraction = healthBarState.GetCurrentHealthFraction();
            // The flash segment is drawn only during the bright half of the damage flash, and its
            // width is the health lost since the hit.
            bool flashVisible = healthBarState.IsFlashing() && healthBarState.GetDamageFlashValue() > 0.5f;
            float damageFraction = flashVisible ? healthBarState.GetBeforeDamageHealthFraction() - healthFraction : 0;
            float red = cynovik.math.math.clamp((1 - healthFraction) * 2, 0, 1);
            float green = cynovik.math.math.clamp(healthFraction * 2, 0, 1);
            Color barColor = new Color((byte)(alphaFactor * 255), (byte)(red * 255), (byte)(green * 255), (byte)0);

            sg.Push();
            sg.SetColor(barColor);

            float horizonTilt = carMarker.GetHorizonTiltRadians();
            bool tilted = horizonTilt != 0;

            Vectormath.Aos.Vector2 barPosition = carMarker.GetCarMarkerScreenPosTop();
            barPosition.mY -= Tweaks.GetOpponentCarHealthBarHeightOffset() * scale;

            FloatRectangle screenRect = new FloatRectangle(0, 0, (float)GetWidth(), (float)GetHeight());
            // Pop before returning keeps the push and pop calls balanced on the early exit.
            if (!screenRect.ContainsPoint(barPosition.mX, barPosition.mY)) {
                sg.Pop();
                return;
            }

            FloatRectangle bgRect = new FloatRectangle();
            bgRect.Width = bgImage.GetWidth() * scale * Tweaks.GetOpponentCarHealthBarWidthScale();
            bgRect.Height = bgImage.GetHeight() * scale * Tweaks.GetOpponentCarHealthBarHeightScale();
            bgRect.Left = -bgRect.Width / 2;
            bgRect.Top = -bgRect.Height / 2;

            // Translating to the bar position, rotating and translating back tilts the bar about
            // its centre.
            sg.Translate(barPosition.mX, barPosition.mY);
            if (tilted) {
                sg.Rotate(-horizonTilt);
            }
            sg.Translate(-barPosition.mX, -barPosition.mY);

            sg.DrawImage(bgImage, barPosition.mX + bgRect.Left, barPosition.mY + bgRect.Top, barPosition.mX + bgRect.Right(), barPosition.mY + bgRect.Bottom());

            sg.PushAppearance();
            sg.SetColor(barColor);
            FloatRectangle barRect = new FloatRectangle();
            barRect.Width = barImage.GetWidth() * scale * Tweaks.GetOpponentCarHealthBarWidthScale();
            barRect.Height = barImage.GetHeight() * scale * Tweaks.GetOpponentCarHealthBarHeightScale();
            barRect.Left = -barRect.Width / 2;
            barRect.Top = -barRect.Height / 2;

            // The health rectangle copies the bar and keeps its left edge, so health shrinks
            // toward the left. At 0.4 health it is 40% as wide.
            FloatRectangle healthRect = new FloatRectangle(barRect);
            healthRect.Width *= healthFraction;
            sg.DrawImage(barImage, barPosition.mX + healthRect.Left, barPosition.mY + healthRect.Top, barPosition.mX + healthRect.Right(), barPosition.mY + healthRect.Bottom());
            sg.PopAppearance();

            if (flashVisible) {
                sg.PushAppearance();
                sg.SetColor(new Color(barColor.GetAlpha(), (byte)255, (byte)255, (byte)255));
                FloatRectangle damageRect = new FloatRectangle(barRect);
                damageRect.Width *= damageFraction;
                // The damage segment starts where the health fill ends, so together they cover the
                // health held before the hit.
                damageRect.Left = healthRect.Right();
                sg.DrawImage(barImage, barPosition.mX + damageRect.Left, barPosition.mY + damageRect.Top, barPosition.mX + damageRect.Right(), barPosition.mY + damageRect.Bottom());
                sg.PopAppearance();
            }

            sg.Pop();
        }

        /// <summary>
        /// True while the local driver's nitro power-up is active.
        /// </summary>
        private bool IsNitroActive() {
            return m_RaceComponent.GetLocalDriver().GetPowerUpManager().GetPowerUpState(PowerUpID.Nitro).IsActive();
        }

        /// <summary>
        /// Toggles nitro through the driving input layer, only while racing or in the tutorial, and
        /// restarts the icon flash phase.
        /// </summary>
        private void OnNitroTapped() {
            RaceLayer raceLayer = cynovik.app.Application.GetApplication().GetRaceLayer();
            RaceComponent raceComponent = raceLayer.GetRaceComponent();

            if (raceComponent.IsInRace() || raceComponent.IsInTutorial()) {
                DrivingPointerInputLayer inputLayout = raceLayer.GetDrivingPointerInputLayer();
                inputLayout.ToggleNitro();
                m_NitroFlashTimer = 0;
            }
        }

        /// <summary>
        /// Pushes the multiplayer pause screen when a multiplayer session exists, otherwise the
        /// single-player one, and plays the toggle sound.
        /// </summary>
        private void OnPauseTapped() {
            if (Application.GetApplication().GetNFSMultiplayer() != null) {
                GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateLayoutLayer((int)Screen.SCREEN_MULTI_PAUSE));
            } else {
                GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateLayoutLayer((int)Screen.SCREEN_INGAME_PAUSE));
            }

            new Sound(SoundLoader.GetUISoundToggle(), new bullet.btVector3(), true);
        }

        /// <summary>
        /// Saves the mode in the options, so Reset2 restores it later, and switches the scene
        /// camera.
        /// </summary>
        private void SetCurrentCameraType(CameraType cameraType) {
            Application.GetApplication().GetOptions().cameraMode.SetValue((int)cameraType);
            m_CurrentCameraType = cameraType;
            NFSScene scene = m_NfsScene;
            scene.SwitchInGameCamera(m_CurrentCameraType);
        }

        /// <summary>
        /// Tints the whole HUD layout for dusk or night races and leaves it white otherwise.
        /// </summary>
        private void ApplyTimeOfDayColor() {
            string timeOfDayStringID = m_RaceComponent.GetTimeOfDayStringID();
            Color color = Color.WHITE;
            if (timeOfDayStringID == "UI_DUSK") {
                color = LayoutData.GetInstance().GetColorByID("HUD_DUSK");
            } else if (timeOfDayStringID == "UI_NIGHT") {
                color = LayoutData.GetInstance().GetColorByID("HUD_NIGHT");
            }

            LayoutData.GetInstance().GetLayout("HUD_MINIMAP").SetModulationColor(color);
        }

        /// <summary>
        /// Updates the bounty text and draws the two message slots. Profile-action messages and the
        /// combo multiplier appear only while the HUD should be drawn. Power-up and event messages
        /// also appear during outros. Both slots reveal themselves with a growing clip rectangle.
        /// </summary>
        private void DrawMessages(SpriteGraphics sg) {
            // The multiplier is hidden first, so it stays hidden whenever the branch below that
            // shows it does not run.
            m_ProfileActionMultiplierSublayout.SetVisible(false);

            Layout layout = LayoutData.GetInstance().GetLayout("HUD_MINIMAP");

            //update the top bar info
            DriverActionManager driverActionManager = Application.GetApplication().GetRaceLayer().GetDriverActionManager();
            int driverActionPoints = driverActionManager.GetTotalDriverActionPoints();

            m_TextBountyEntity.SetText(LocaleUtilities.GetBountyString(driverActionPoints));

            //update messages
            float comboTimerFraction = driverActionManager.GetComboTimer() / Tweaks.GetDriverActionComboTimeout();

            if (m_RaceComponent.ShouldDrawHUD()) {
                if (m_ProfileActionMessageSublayout != null && !m_ProfileActionMessageQueue.IsEmpty()) {
                    Layout messageLayout = m_ProfileActionMessageSublayout.GetLayout();
                    FloatRectangle backgroundRect = m_ProfileActionMessageSublayout.GetRect(0, 0, GetWidth(), GetHeight());
                    HUDMessageOptions message = m_ProfileActionMessageQueue.GetActiveMessage().GetMessage();
                    // The message fades as the combo timer runs out, because the remaining-time
                    // fraction is used as its alpha.
                    messageLayout.SetAlphaFactor(comboTimerFraction);

                    AbstractText textEntity = messageLayout.GetTextEntity("TEXT_PA");

                    if (message.IsLocalised()) {
                        messageLayout.SetMutableText("TEXT_PA", message.GetMessage());
                    } else {
                        messageLayout.SetMutableText("TEXT_PA", TextManager.GetInstance().GetString(message.GetMessage()));
                    }

                    // The font steps down until the text fits 130 units. For example, a text 150
                    // wide in the first font and 125 wide in the second keeps the second font. A
                    // text still too wide after that gets the smallest font.
                    string fontDesc = "FONT_XSMALL_WHITE";

                    textEntity.SetFontDescriptionId(fontDesc);

                    float fontMaxWidth = 130;

                    if (textEntity.GetTextBoundingBox().Width > fontMaxWidth) {
                        fontDesc = "FONT_LOCALIZATION_XSMALL_WHITE";
                    }
                    textEntity.SetFontDescriptionId(fontDesc);

                    if (textEntity.GetTextBoundingBox().Width > fontMaxWidth) {
                        fontDesc = "FONT_LOCALIZATION_SUPER_SMALL";
                        textEntity.SetFontDescriptionId(fontDesc);
                    }

                    string pointsString = Format_.Format("+{0}", message.GetScore());
                    textEntity = messageLayout.GetTextEntity("TEXT_PA_NUMBERS");
                    messageLayout.SetMutableText("TEXT_PA_NUMBERS", pointsString);

                    float fraction = m_ProfileActionMessageAlphaFactor;
                    // The clip reveals the background from its left edge in proportion to the wipe
                    // fraction, so a fraction of 0.5 shows the left half.
                    FloatRectangle clip = new FloatRectangle(backgroundRect.MinX(), 0, fraction * backgroundRect.Width, (float)GetHeight());
                    sg.SetClip(clip);
                    messageLayout.Draw(sg, m_HudTexturePack, backgroundRect.MinX(), backgroundRect.MinY(), backgroundRect.Width, backgroundRect.Height);
                    sg.UnsetClip();
                }

                if (m_ProfileActionMultiplierSublayout != null) {
                    m_ProfileActionMultiplierSublayout.SetVisible(true);
                    DriverActionManager manager = Application.GetApplication().GetRaceLayer().GetDriverActionManager();
                    m_ProfileActionMultiplierSublayout.GetLayout().SetAlphaFactor(comboTimerFraction);
                    int comboMultiplier = manager.GetComboMultiplier();
                    // A multiplier of 0 hides the combo badge. Otherwise it shows, for example,
                    // "x3".
                    if (comboMultiplier == 0) {
                        m_ProfileActionMultiplierSublayout.SetVisible(false);
                    } else {
                        m_ProfileActionMultiplierSublayout.SetVisible(true);
                        string comboMultiplierString = Format_.Format("x{0}", comboMultiplier);
                        m_ProfileActionMultiplierSublayout.GetLayout().SetMutableText("TEXT_COMBO", comboMultiplierString);
                    }
                }
            }

            //powerup messages
            if (m_PowerUpMessageSublayout != null && !m_PowerUpMessageQueue.IsEmpty()) {
                Layout messageLayout = m_PowerUpMessageSublayout.GetLayout();
                float screenCenterX = GetWidth() / 2;
                // Only the active message of the queue is drawn, and its alpha also drives the
                // reveal width.
                HUDMessage message = m_PowerUpMessageQueue.GetActiveMessage();
                float alphaFactor = message.GetAlphaFactor();
                messageLayout.SetAlphaFactor(alphaFactor);

                if (message.GetMessage().IsLocalised()) {
                    messageLayout.SetMutableText("TEXT_PU", message.GetMessage().GetMessage());
                } else {
                    messageLayout.SetMutableText("TEXT_PU", TextManager.GetInstance().GetString(message.GetMessage().GetMessage()));
                }

                AbstractText textEntity = messageLayout.GetTextEntity("TEXT_PU");
                string fontDesc = "FONT_SMALL_ITALIC_WHITE";
                textEntity.SetFontDescriptionId(fontDesc);
                FloatRectangle textBoundingBox = textEntity.GetTextBoundingBox();
                // Font fitting uses the TEXT_PU width measured against the full view size. If the
                // text overflows that width, a smaller font is used.
                float textMaxWidth = Application.GetApplication().GetM3GView().GetWidth();
                float textMaxHeight = Application.GetApplication().GetM3GView().GetHeight();
                FloatRectangle position = messageLayout.GetEntityRect("TEXT_PU", 0, 0, textMaxWidth, textMaxHeight);
                float availableTextWidth = position.Width;
                if (textEntity.GetTextBoundingBox().Width > availableTextWidth) {
                    fontDesc = "FONT_LOCALIZATION_XSMALL_WHITE";
                    textEntity.SetFontDescriptionId(fontDesc);
                    textBoundingBox = textEntity.GetTextBoundingBox();
                }

                float minX = messageLayout.GetTextEntity("TEXT_PU").GetVertices()[0].GetX();
                // The message box is centred on the screen. Its width is 1.03 times the text
                // extent plus twice the text's left inset, and the clip grows from its left edge
                // with the message alpha.
                float alphaAnimTime = 1.03f * (textBoundingBox.Width - textBoundingBox.MinX()) + minX * 2;

                FloatRectangle clip = new FloatRectangle(screenCenterX - alphaAnimTime / 2, 0, alphaAnimTime * alphaFactor, GetHeight());

                sg.SetClip(clip);
                messageLayout.Draw(sg, m_HudTexturePack, screenCenterX - alphaAnimTime / 2, m_PowerUpMessageY, alphaAnimTime, 0);
                sg.UnsetClip();

                // The backgrounds are toggled after drawing, so a text-only message hides them
                // from the next draw on.
                messageLayout.SetEntityVisible("PU_NOTIFICATION_BG", !message.GetMessage().IsTextOnly());
                messageLayout.SetEntityVisible("PROFILE_ACTIONS_BG", !message.GetMessage().IsTextOnly());
            }
        }

        /// <summary>
        /// Rebuilds the power-up buttons from the power-ups available to the local role, in a fixed
        /// order for cops and for racers. One button goes in the centre slot PU_3, two go in PU_2
        /// and PU_4, and three go in PU_1, PU_3 and PU_5. With none available, no buttons are
        /// created.
        /// </summary>
        private void InitPowerupHUD() {
            m_PowerUpButtons.Clear();

            Layout layoutMinimap = LayoutData.GetInstance().GetLayout("HUD_MINIMAP");

            List<PowerUpID> powerUpIDs = new List<PowerUpID>();
            bool localPlayerIsCop = GetRaceComponent().GetLocalDriver().IsCop();
            PowerUpManager powerUpManager = GetRaceComponent().GetLocalDriver().GetPowerUpManager();

            if (localPlayerIsCop) {
                if (powerUpManager.IsPowerUpAvailable(PowerUpID.SpikeStrip)) {
                    powerUpIDs.Add(PowerUpID.SpikeStrip);
                }
                if (powerUpManager.IsPowerUpAvailable(PowerUpID.Roadblock)) {
                    powerUpIDs.Add(PowerUpID.Roadblock);
                }
                if (powerUpManager.IsPowerUpAvailable(PowerUpID.EMP)) {
                    powerUpIDs.Add(PowerUpID.EMP);
                }
            } else {
                if (powerUpManager.IsPowerUpAvailable(PowerUpID.Overdrive)) {
                    powerUpIDs.Add(PowerUpID.Overdrive);
                }
                if (powerUpManager.IsPowerUpAvailable(PowerUpID.Jammer)) {
                    powerUpIDs.Add(PowerUpID.Jammer);
                }
                if (powerUpManager.IsPowerUpAvailable(PowerUpID.OilSlick)) {
                    powerUpIDs.Add(PowerUpID.OilSlick);
                }
            }

            if (powerUpIDs.Count == 1) {
                m_PowerUpButtons.Add(new PowerUpButton(powerUpIDs[0], layoutMinimap.GetSubLayout("PU_3"), layoutMinimap.GetEntity("HLP_PU_3")));
            }
            else if (powerUpIDs.Count == 2) {
                m_PowerUpButtons.Add(new PowerUpButton(powerUpIDs[0], layoutMinimap.GetSubLayout("PU_2"), layoutMinimap.GetEntity("HLP_PU_2")));
                m_PowerUpButtons.Add(new PowerUpButton(powerUpIDs[1], layoutMinimap.GetSubLayout("PU_4"), layoutMinimap.GetEntity("HLP_PU_4")));
            }
            else if (powerUpIDs.Count == 3) {
                m_PowerUpButtons.Add(new PowerUpButton(powerUpIDs[0], layoutMinimap.GetSubLayout("PU_1"), layoutMinimap.GetEntity("HLP_PU_1")));
                m_PowerUpButtons.Add(new PowerUpButton(powerUpIDs[1], layoutMinimap.GetSubLayout("PU_3"), layoutMinimap.GetEntity("HLP_PU_3")));
                m_PowerUpButtons.Add(new PowerUpButton(powerUpIDs[2], layoutMinimap.GetSubLayout("PU_5"), layoutMinimap.GetEntity("HLP_PU_5")));
            }
        }

        /// <summary>
        /// Drives the countdown from the time left, called each frame by a subclass. In the full
        /// layout, numeral 3 shows between 3250 and 2000 ms, 2 between 2250 and 1000 ms, 1 below
        /// 1250 ms, and GO below 250 ms. Overlaps let each numeral rotate out while the next
        /// rotates in. Nothing happens without a countdown layout.
        /// </summary>
        protected void SetCountdownTimeLeftMillis(int timeLeftMillis, CountdownLayoutType layoutType) {
            if (m_CountdownLayout == null) {
                return;
            }

            m_CountdownLayoutType = layoutType;

            switch (layoutType) {
                case CountdownLayoutType.COUNTDOWN_FULL: {
                        int width = GetWidth();
                        int height = GetHeight();
                        int unitTimeMillis = 1000;
                        int delayMillis = 250;
                        int count3Millis = unitTimeMillis;
                        int count2Millis = count3Millis + unitTimeMillis;
                        int count1Millis = count2Millis + unitTimeMillis;

                        // Each threshold plays its sound only on the call where the time passes
                        // it, and the else-if chain allows at most one sound per call.
                        if (m_PreviousTimeLeftMillis > count1Millis + delayMillis && timeLeftMillis <= count1Millis + delayMillis) {
                            new Sound("ui/unique/countdown", new bullet.btVector3(), true);
                        }
                        else if (m_PreviousTimeLeftMillis > count2Millis + delayMillis && timeLeftMillis <= count2Millis + delayMillis) {
                            new Sound("ui/unique/countdown", new bullet.btVector3(), true);
                        }
                        else if (m_PreviousTimeLeftMillis > count3Millis + delayMillis && timeLeftMillis <= count3Millis + delayMillis) {
                            new Sound("ui/unique/countdown", new bullet.btVector3(), true);
                        }
                        else if (m_PreviousTimeLeftMillis > delayMillis && timeLeftMillis <= delayMillis) {
                            new Sound("ui/unique/go", new bullet.btVector3(), true);
                        }


                        m_PreviousTimeLeftMillis = (float)timeLeftMillis;


                        m_CountdownLayout.SetEntityVisible("count_go", timeLeftMillis < delayMillis);
                        m_CountdownLayout.SetEntityVisible("count_1", timeLeftMillis < count3Millis + delayMillis);
                        m_CountdownLayout.SetEntityVisible("count_2", count3Millis < timeLeftMillis && timeLeftMillis < count2Millis + delayMillis);
                        m_CountdownLayout.SetEntityVisible("count_3", count2Millis < timeLeftMillis && timeLeftMillis < count1Millis + delayMillis);

                        m_CountdownLayout.SetEntityVisible("DISC_COP", timeLeftMillis < count1Millis + delayMillis);
                        m_CountdownLayout.SetEntityVisible("DISC_RACER", timeLeftMillis < count1Millis + delayMillis);

                        // In the last 250 ms the HUD fade is preset to (250 − t)/1000, so it is
                        // already 0.25 at zero. OnUpdate carries on from there.
                        if (timeLeftMillis < delayMillis) {
                            m_HudAlphaTimer = (delayMillis - timeLeftMillis) / 1000.0f;
                            m_HudAlphaTimer = cynovik.math.math.clamp(m_HudAlphaTimer, 0.0f, 1.0f);
                        }

                        // The disc turns a quarter turn per second. For most of each second the
                        // rotation holds at a quarter turn times (tick + 1), then eases back to a
                        // quarter turn times tick over the last 250 ms using a cubic curve. At t =
                        // 2600 it is 3π/2. At t = 2100 it is π + 0.4³·π/2, about 3.242.
                        int tickNumber = timeLeftMillis / unitTimeMillis;
                        int tickOffset = timeLeftMillis - tickNumber * unitTimeMillis;

                        float quarterCircle = (float)(0.5 * System.Math.PI);
                        float rotation = quarterCircle * tickNumber;

                        if (tickOffset < delayMillis) {
                            float tickLerp = (float)tickOffset / (float)delayMillis;
                            float actualLerp = tickLerp * tickLerp * tickLerp;
                            rotation += actualLerp * quarterCircle;
                        } else {
                            rotation += quarterCircle;
                        }

                        float sinRotation = (float)System.Math.Sin(-rotation);
                        float cosRotation = (float)System.Math.Cos(-rotation);
                        m_CountdownLayout.SetImageRotation("count_go", rotation);
                        // The numerals sit a quarter turn apart, so each one reaches the upright
                        // slot in turn as the disc rotates.
                        m_CountdownLayout.SetImageRotation("count_1", rotation + 3 * quarterCircle);
                        m_CountdownLayout.SetImageRotation("count_2", rotation + 2 * quarterCircle);
                        m_CountdownLayout.SetImageRotation("count_3", rotation + quarterCircle);
                        m_CountdownLayoutDiscBacking.SetCountdownRotation(rotation);

                        // Each numeral's anchor offset is the tick point's displacement from the
                        // pivot, as a fraction of the screen size, rotated by its quarter turn and
                        // then offset by the unrotated displacement. At rotation 0, count_go gets
                        // offset (0, 0).
                        Vectormath.Aos.Vector2 tickOffsetVector = new Vectormath.Aos.Vector2(m_CountdownLayout.GetHelperPointPosition("tick_offset", 0, 0, width, height));
                        tickOffsetVector -= m_CountdownLayout.GetHelperPointPosition("back_pivot", 0, 0, width, height);
                        tickOffsetVector.mX /= width;
                        tickOffsetVector.mY /= height;
                        Vectormath.Aos.Vector2 bottomOffset = new Vectormath.Aos.Vector2(-tickOffsetVector);
                        Vectormath.Aos.Vector2 topOffset = new Vectormath.Aos.Vector2(tickOffsetVector);

                        tickOffsetVector.mX = cosRotation * topOffset.mX - sinRotation * topOffset.mY;
                        tickOffsetVector.mY = cosRotation * topOffset.mY + sinRotation * topOffset.mX;
                        m_CountdownLayout.GetEntity("count_go").SetAnchorOffset(bottomOffset.mX + tickOffsetVector.mX, bottomOffset.mY + tickOffsetVector.mY);
                        m_CountdownLayout.GetEntity("count_1").SetAnchorOffset(bottomOffset.mX - tickOffsetVector.mY, bottomOffset.mY + tickOffsetVector.mX);
                        m_CountdownLayout.GetEntity("count_2").SetAnchorOffset(bottomOffset.mX - tickOffsetVector.mX, bottomOffset.mY - tickOffsetVector.mY);
                        m_CountdownLayout.GetEntity("count_3").SetAnchorOffset(bottomOffset.mX + tickOffsetVector.mY, bottomOffset.mY - tickOffsetVector.mX);

                        m_CountdownLayoutDiscBacking.SetLayoutOffset(0, 0);

                        // The tutorial prompt is hidden in the last 500 ms, or in the last 100 ms
                        // in trial mode, unless it is animating or already inactive.
                        float requiredTutorialPromptDuration = 1000.0f * (tallavo.SYDARO.TrialMode ? 0.1f : 0.5f);
                        if (timeLeftMillis < requiredTutorialPromptDuration && !m_TutorialHUD.IsTutorialTextAnimating() && !m_TutorialHUD.IsTutorialTextInactive()) {
                            m_TutorialHUD.HideTutorialText();
                        }

                    } break;

                case CountdownLayoutType.COUNTDOWN_ONLY_VIGNETTE: {
                        m_CountdownLayout.SetEntityVisible("count_go", false);
                        m_CountdownLayout.SetEntityVisible("count_1", false);
                        m_CountdownLayout.SetEntityVisible("count_2", false);
                        m_CountdownLayout.SetEntityVisible("count_3", false);
                        m_CountdownLayout.SetEntityVisible("DISC_COP", false);
                        m_CountdownLayout.SetEntityVisible("DISC_RACER", false);

                    } break;
            }

            // Clearing this lets a later EndCountdown start the GO phase again.
            m_CountdownEnd = 0;
        }

        /// <summary>
        /// The vignette fades out exactly as the HUD fades in.
        /// </summary>
        private void OnDrawCountdown(SpriteGraphics sg) {
            m_IntroVignetteLayout.SetAlphaFactor(1 - GetHUDAlphaFactor());
            m_CountdownLayout.Draw(sg, m_HudTexturePack, 0, 0, GetWidth(), GetHeight());
        }

        /// <summary>
        /// Eases the jammer or EMP effect factor toward 1 while targeted and toward 0 otherwise,
        /// moving 1/0.3 per second. At 60 fps a full swing takes about 18 frames. It then jitters
        /// the HUD entities, health bar and power-up buttons with Perlin noise scaled by SHAKE_MAG
        /// and the previous frame's factor, and tints them toward red.
        /// </summary>
        private void UpdateJammerOrEMPEffect(Timestep timestep) {
            //Transition to screen shake level
            float mainTransitionTimeSecs = 0.3f;
            float timeSeconds = timestep.GetSeconds();
            float oldEffectsFactor = m_JammerOrEMPEffectFactor * SHAKE_MAG;
            m_JammerOrEMPEffectFactor += m_IsJammerOrEMPTarget ? (timeSeconds / mainTransitionTimeSecs) : -(timeSeconds / mainTransitionTimeSecs);
            m_JammerOrEMPEffectFactor = System.Math.Max(System.Math.Min(1.0f, m_JammerOrEMPEffectFactor), 0);

            m_ShakeTimer += SHAKE_FREQ * timestep.GetSeconds();

            Color iconColor = Color.Interpolate(m_NitroBarOrange, Color.RED, m_JammerOrEMPEffectFactor);
            Color newBarColor = Color.Interpolate(m_PlayerColor, Color.RED, m_JammerOrEMPEffectFactor);
            for (int i = 0; i < m_ShakingMiniMapEntities.Count; i++) {
                float noiseInput = 20.0f;
                // The three entity groups read the noise at different offsets (20, 40, 60), so
                // they move independently. At factor 0.5, noise is scaled by 0.0065.
                float noise1 = oldEffectsFactor * PerlinNoise.Noise1(m_ShakeTimer + noiseInput);
                float noise2 = oldEffectsFactor * PerlinNoise.Noise1(m_ShakeTimer + noiseInput);


                if (m_ShakingMiniMapEntities[i] != null) {
                    for (int j = 0; j < m_ShakingMiniMapEntities[i].GetVertices().Count; j++) {
                        m_ShakingMiniMapEntities[i].GetVertices()[j].SetAnchorOffsetX(noise1);
                        m_ShakingMiniMapEntities[i].GetVertices()[j].SetAnchorOffsetY(noise2);
                    }
                }
            }




            float noiseInput2 = 40.0f;
            float noise3 = oldEffectsFactor * PerlinNoise.Noise1(m_ShakeTimer + noiseInput2);
            float noise4 = oldEffectsFactor * PerlinNoise.Noise1(m_ShakeTimer + noiseInput2);

            // Only the first two vertices of the health bar sublayout are shifted.
            m_HealthBarSubLayout.GetVertices()[0].SetAnchorOffsetX(noise3);
            m_HealthBarSubLayout.GetVertices()[1].SetAnchorOffsetX(noise3);

            m_HealthBarSubLayout.GetVertices()[0].SetAnchorOffsetY(noise4);
            m_HealthBarSubLayout.GetVertices()[1].SetAnchorOffsetY(noise4);


            float noiseInput3 = 60.0f;
            float noise5 = oldEffectsFactor * PerlinNoise.Noise1(m_ShakeTimer + noiseInput3);
            float noise6 = oldEffectsFactor * PerlinNoise.Noise1(m_ShakeTimer + noiseInput3);

            for (int i = 0; i < m_PowerUpButtons.Count; i++) {
                m_PowerUpButtons[i].SetPositionOffset(noise5, noise6);
            }


            // Indices 0 and 1, the nitro icon and fill, blend from the nitro orange, and every
            // later entity blends from the player colour.
            for (int i = 0; i != m_EmpColoredEntities.Count; ++i) {
                m_EmpColoredEntities[i].SetColor(i < 2 ? iconColor : newBarColor);
            }


            // The health bar blends from the colour UpdatePlayerHealthBar last computed, so the
            // red tint is layered over the health colouring.
            newBarColor = Color.Interpolate(m_HealthBarColor, Color.RED, m_JammerOrEMPEffectFactor);
            m_HealthBarSubLayout.GetLayout().SetColoredEntityColor("HEALTH_BAR_BG", newBarColor);
            m_HealthBarSubLayout.GetLayout().SetColoredEntityColor("HEALTH_BAR", newBarColor);
        }

        /// <summary>
        /// Places the aiming guide across the spike-strip frame according to accuracy. The position
        /// is 0.0865 plus a step times the accuracy, clamped to [0, 0.173]. With the 0.0593 step,
        /// an accuracy of 0 gives 0.0865, an accuracy of 1 gives 0.1458, and an accuracy of −2
        /// clamps to 0. The smaller 0.02183 step keeps the guide nearer the centre.
        /// </summary>
        private void DrawSpikeStripHUD(SpriteGraphics sg) {
            Layout spikeStripHUDLayout = LayoutData.GetInstance().GetLayout("HUD_SPIKE_STRIP");
            spikeStripHUDLayout.SetAlphaFactor(m_SpikeStripHUDAlpha.GetValue());
            Layout hudMinimapLayout = LayoutData.GetInstance().GetLayout("HUD_MINIMAP");

            if (spikeStripHUDLayout != null && hudMinimapLayout != null) {
                float guidePositionBase = 0.0865f;
                float guidePosition = 0.0593f;
                if (Tweaks.GetInstance().stayInsideSpikeStripIndicator) {
                    guidePosition = 0.02183f;
                }

                float absoluteGuidePosition = cynovik.math.math.clamp(guidePositionBase + guidePosition * m_BehindCarSpikeStripAccuracy, 0, guidePositionBase * 2);




                spikeStripHUDLayout.GetEntity("SPIKE_STRIP_GUIDE").SetAnchorOffset(absoluteGuidePosition, 0);
                // The guide shows only when the behind marker was drawn this frame.
                spikeStripHUDLayout.GetEntity("SPIKE_STRIP_GUIDE").SetVisible(m_BehindCarMarkerDrawn);
                spikeStripHUDLayout.SetColoredEntityColor("SPIKE_STRIP_GUIDE", m_SpikeStripHUDColor);
                spikeStripHUDLayout.SetColoredEntityColor("SPIKE_STRIP_FRAME", m_SpikeStripHUDColor);

                // The aiming HUD is drawn at the position of the HUD_SPIKE_STRIP entity in the
                // main layout.
                FloatRectangle dynamicPos = hudMinimapLayout.GetEntityRect("HUD_SPIKE_STRIP", 0, 0, GetWidth(), GetHeight());
                spikeStripHUDLayout.Draw(sg, m_HudTexturePack, dynamicPos.Left, dynamicPos.Top, GetWidth(), GetHeight());
            }
        }

        /// <summary>
        /// Refreshes the spike-strip colour and the automatic-drop flag. Accuracy and accurate time
        /// are zeroed when no behind marker was drawn. While armed, the guide turns green after the
        /// tweaked time on target, and an automatic drop is allowed after a further interval if the
        /// strip has been active long enough and the feature is enabled. While disarmed, the marker
        /// spin state is cleared once all three of its interpolators have finished.
        /// </summary>
        private void UpdateSpikeStripHUD() {
            if (!m_BehindCarMarkerDrawn) {
                m_BehindCarSpikeStripAccuracy = 0.0f;
                m_AccurateTime = 0;
            }

            if (m_SpikeStripHUDEnabled) {
                SpikeStripPowerUp spikeStripPowerUp = m_RaceComponent.GetLocalDriver().GetPowerUpManager().GetPowerUpUnsafe(PowerUpID.SpikeStrip) as SpikeStripPowerUp;

                bool spikeStripShouldBeGreen = spikeStripPowerUp != null && m_AccurateTime > Tweaks.GetInstance().spikeStripHUDGreenTimeMS;
                bool canDropSpikeStrip = spikeStripPowerUp != null && m_AccurateTime > Tweaks.GetInstance().spikeStripHUDGreenTimeMS + Tweaks.GetInstance().dropSpikeStripAfterGreenTimeMS && spikeStripPowerUp.TimeSinceActivation() > Tweaks.GetInstance().dropSpikeStripAfterGreenMinTimeMS && Tweaks.GetInstance().dropSpikeStripAfterGreenTimeEnabled;
                m_CanDropSpikeStripNow = canDropSpikeStrip;

                m_SpikeStripHUDColor = spikeStripShouldBeGreen ? LayoutData.GetInstance().GetColorByID("UI_GREEN") :
                                                                   LayoutData.GetInstance().GetColorByID("UI_RED");
                m_SpikeStripHUDGreen = spikeStripShouldBeGreen;



                // The fraction of the deployment window left is scaled to 0–63. For example, a
                // fraction of 0.52 gives 33.28, which truncates to 33, and 33 − 1 = 32. When
                // nextPowerOfTwo returns that value unchanged, the guide is tinted halfway to
                // white.
                float timeFraction = cynovik.math.math.clamp((float)spikeStripPowerUp.RemainingTimeUntilDeployment() / (float)spikeStripPowerUp.MaximumTimeUntilDeployment(), 0.0f, 1.0f);
                int divisor = System.Math.Max((int)(64 * timeFraction) - 1, 0);

                bool isGoodDivisor = false;
                if ((NextPowerOfTwo.nextPowerOfTwo((uint)(divisor))) == (divisor)) {
                    isGoodDivisor = true;
                }

                if (isGoodDivisor) {
                    m_SpikeStripHUDColor = Color.Interpolate(m_SpikeStripHUDColor, Color.WHITE, 0.5f);
                }
            } else {
                m_CanDropSpikeStripNow = false;

                // The spin is torn down only after its animation, rotation and fade have all
                // finished, so a marker mid-spin is not cut short.
                if (m_BehindCarMarkerAnimation.IsFinished() && m_BehindCarMarkerRotationTime.IsFinished() && m_BehindCarMarkerAlphaFactor.IsFinished()) {
                    m_SpikeStripHUDGreen = false;
                    m_SpikeStripHUDColor = LayoutData.GetInstance().GetColorByID("UI_RED");
                    m_CarMarkerRotating = false;
                    m_BehindCarMarkerAngle = 0;

                    m_BehindCarMarkerRotationTime.SetConstantValue(0.0f);
                    m_BehindCarMarkerAnimation.SetConstantValue(0);
                }
            }

        }
    }
}
