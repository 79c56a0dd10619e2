/*
 * Draws the time-attack race HUD: a checkpoint counter, a large countdown timer whose colour
 * signals a recent checkpoint or low time, a line map drawn beneath the base HUD, and the intro
 * countdown. OnInsert must run before the update and draw methods, because it fetches the
 * time-attack component and builds the line map and timer entity that they use. OnUpdate watches
 * the crossed-checkpoint count and restarts a bonus window when it rises, and DrawTimer reads that
 * window to colour the timer and append the bonus. Reset clears this state and rebuilds the line
 * map.
 */
using cynovik;
using cynovik.app;
using cynovik.layout;
using microedition.m3g;
using sydaro.event_;
using sydaro.event_.state;
using sydaro.layers;
using sydaro.sound;
using sydaro.debug;
using sydaro.ui;
using System;

namespace sydaro.layers
{
    public class TimeAttackHUDLayer : HUDLayer
    {
        /// <summary>
        /// Length in seconds of the green bonus display after a checkpoint; OnUpdate loads it into
        /// m_ExtraTimeDisplayTimer.
        /// </summary>
        public const float EXTRA_TIME_DISPLAY_DURATION = 3;

        private TimeAttackComponent m_TimeAttackComponent;
        private LineMap m_LineMap;

        private MutableText m_OverSizeTimer;

        /// <summary>
        /// Counts down from EXTRA_TIME_DISPLAY_DURATION and keeps falling below zero once expired;
        /// only a positive value shows the bonus.
        /// </summary>
        private float m_ExtraTimeDisplayTimer;
        /// <summary>
        /// Checkpoint count seen on the previous update, compared against to detect a new crossing.
        /// </summary>
        private int m_PrevNumCheckpointsPassed;

        private Color m_CheckpointGreen;
        private Color m_DefaultYellow;
        private Color m_LowTimeRed;

        public TimeAttackHUDLayer(NFSScene nfsScene, RaceComponent raceComponent)
            :base(nfsScene, raceComponent)
        {
            // Stays null until OnInsert, yet DrawInfo, OnUpdate, DrawTimer and OnUpdateCountdown
            // all dereference it.
            m_TimeAttackComponent = null;
            // Has no component; OnInsert and Reset replace it with a map built from the
            // time-attack component and the HUD texture pack.
            m_LineMap = new LineMap();

            m_CheckpointGreen = LayoutData.GetInstance().GetColorByID("UI_GREEN");
            m_DefaultYellow = LayoutData.GetInstance().GetColorByID("HUD_YELLOW");
            m_LowTimeRed = LayoutData.GetInstance().GetColorByID("UI_RED");

            m_ExtraTimeDisplayTimer = 0;
            m_PrevNumCheckpointsPassed = 0;
        }

        

        public override void OnPrepare(SpriteGraphics sg)
        {
            base.OnPrepare(sg);
        }

        public override void OnDraw(SpriteGraphics sg)
        {
            // Drawing the map before the base HUD places the HUD elements over it.
            m_LineMap.OnDraw(sg);
            base.OnDraw(sg);
        }

        protected override void DrawInfo(Layout layout)
        {
            int totalCheckpoints = m_TimeAttackComponent.GetNumCheckpoints();
            int numLinesCrossed = m_TimeAttackComponent.GetNumCheckLinesCrossed();
            String checkpointInfo;
            // For example, 3 lines crossed out of 8 checkpoints gives "3/8".
            checkpointInfo = Format_.Format("{0}/{1}", numLinesCrossed, totalCheckpoints);
            layout.SetMutableText("TEXT_INFO", checkpointInfo);
            layout.SetMutableText("TEXT_INFO_TITLE", TextManager.GetInstance().GetString("RACE_CHECKPOINT_COUNT"));
        }

        public override bool OnUpdate(Timestep timestep)
        {
            int numChecksCrossed = m_TimeAttackComponent.GetNumCheckLinesCrossed();
            // For example, 3.0 seconds minus six 0.5-second steps reaches 0, which hides the
            // bonus.
            m_ExtraTimeDisplayTimer -= timestep.GetSeconds();
            // A rise of any size restarts the full window, and an unchanged count lets it keep
            // running down.
            if (numChecksCrossed > m_PrevNumCheckpointsPassed)
            {
                m_ExtraTimeDisplayTimer = EXTRA_TIME_DISPLAY_DURATION;
            }
            m_PrevNumCheckpointsPassed = numChecksCrossed;

            return base.OnUpdate(timestep);
        }

        public override void OnInsert()
        {
            NFSScene nfsScene = Application.GetApplication().GetRaceLayer().GetNFSScene();
            nfsScene.GetPlayer().GetVehicleActor();

            // The "as" cast yields null if the race layer's component is not a
            // TimeAttackComponent.
            m_TimeAttackComponent = Application.GetApplication().GetRaceLayer().GetRaceComponent() as TimeAttackComponent;
            m_LineMap = new LineMap(m_TimeAttackComponent, m_HudTexturePack);

            // The timer entity comes from the HUD_MINIMAP layout, not from the layout that is
            // passed to DrawTimer.
            m_OverSizeTimer = LayoutData.GetInstance().GetLayout("HUD_MINIMAP").GetEntity("TIMER_TIMEATTACK") as MutableText;
        }

        public override void Reset()
        {
            base.Reset();
            m_ExtraTimeDisplayTimer = 0;
            m_PrevNumCheckpointsPassed = 0;
            m_LineMap = new LineMap(m_TimeAttackComponent, m_HudTexturePack);
        }

        protected override void DrawTimer(Layout layout)
        {
            m_TimerGetawayEntity.SetVisible(false);

            float lowTimeThreshold = Tweaks.GetTimeAttackLowTimeWarningThreshold();
            float timeLeft = m_TimeAttackComponent.GetTimeRemaining();

            m_OverSizeTimer.SetVisible(true);

            // Green during the bonus window takes priority over the red low-time warning, and both
            // take priority over the default yellow.
            if (m_ExtraTimeDisplayTimer > 0)
            {
                m_OverSizeTimer.SetColor(m_CheckpointGreen);
            }
            else if (timeLeft < lowTimeThreshold)
            {
                m_OverSizeTimer.SetColor(m_LowTimeRed);
            }
            else
            {
                m_OverSizeTimer.SetColor(m_DefaultYellow);
            }

            // The bonus is cast to int, so 5.7 seconds added per checkpoint shows as the time
            // string followed by " +5".
            String text = m_ExtraTimeDisplayTimer > 0 ?
                Format_.Format("{0} +{1}", LocaleUtilities.GetTimeString(timeLeft), (int)m_TimeAttackComponent.GetTimeAddedPerCheckpoint()) :
                LocaleUtilities.GetTimeString(timeLeft);
            m_OverSizeTimer.SetText(text);

            // Update the timer last ten seconds sound
            UpdateRaceTimerSound(timeLeft);
        }

        protected override void OnUpdateCountdown(cynovik.Timestep timestep)
        {
            base.OnUpdateCountdown(timestep);

            // During the intro, the countdown layout is installed once and then fed the remaining
            // cinematic time; otherwise the countdown is ended on every call.
            if (m_TimeAttackComponent.IsInIntro())
            {
                // Handle the 3, 2, 1, GO! countdown
                if (!HasCountdownLayout())
                {
                    // Set up the new layout
                    Layout countdownLayout = LayoutData.GetInstance().GetLayout("HUD_COUNTER_COP");
                    SetCountdownLayout(countdownLayout);
                }


                CinematicStateComponent cinematicStateComponent = m_TimeAttackComponent.GetCurrentState() as CinematicStateComponent;
                if (cinematicStateComponent != null)
                {
                    // Converts seconds to milliseconds with truncation: 2.35 becomes 2350 and
                    // 2.3499 becomes 2349. This runs only while the current state is a
                    // CinematicStateComponent.
                    SetCountdownTimeLeftMillis((int)(1000 * cinematicStateComponent.GetTimeLeftSecs()), CountdownLayoutType.COUNTDOWN_FULL);
                }
            }
            else
            {
                // Make sure that the countdown is deactivated
                EndCountdown();
            }
        }

        protected override void ResetEntities(Layout hudLayout)
        {
            base.ResetEntities(hudLayout);
        }

        public override bool OnEvent(Event event_)
        {
            return base.OnEvent(event_);
        }
    }
}
