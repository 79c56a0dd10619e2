/*
 * Drives one menu layer with three kinds of screen: a tier overview with a rank progress bar and
 * 24 small event markers, eight tiered event-select screens, and an event info screen. The
 * event-select screens come in two sets of four, each showing six large markers over a map that
 * scrolls per tier, and the info screen lists star requirements and rewards and starts the event.
 * The constructor copies new unlocks and new ratings out of the progression manager and clears
 * them there. InitializeEventSelect and UpdateTierButtonSelection turn those copies into queued
 * EventUnlock reveal animations, which UpdateCurrentScreen plays, tiers before events, before it
 * lets the screen reach its ON state. The chosen tier and event live in m_TierSelected,
 * m_EventSelected, m_TierIDs and m_EventIDs; the button callbacks change them, write them back to
 * the progression manager, and then switch screens.
 */
using System;
using System.Collections.Generic;
using cynovik;
using cynovik.app;
using cynovik.layout;
using sydaro.debug;
using sydaro.event_;
using sydaro.event_.description;
using sydaro.event_.Rating;
using sydaro.gamedata;
using sydaro.gamedata.CareerType;
using sydaro.gamedata.ProgressionType;
using sydaro.layers;
using sydaro.mainmenu;
using sydaro.sound;
using sydaro.tips;

namespace sydaro.ui
{
    /// <summary>
    /// Every method here acts on the layout of the current screen, found through GetCurrentScreen()
    /// and m_Layouts. Most methods therefore first branch on the screen id to decide which entities
    /// they may read or animate. A helper that names EVENT_MAP, CLOUDS or the tier strip expects
    /// the current screen to be one that has them.
    /// </summary>
    public class EventSelectLayoutLayer : LayoutLayer
    {
        /// <summary>
        /// Set once in the constructor from HasNewUnlocks, before the progression manager's unlocks
        /// are reset. OnFinishedTransitionIn offers the grind tip only while this is false.
        /// </summary>
        bool m_HasUnlocks;
        /// <summary>
        /// Set by OnCareerPressed and cleared by InitializeEventSelect. While it is set,
        /// UpdateTierButtonSelection returns before touching any tier button, and
        /// InitializeAnimations slides the tier strip instead of holding it still.
        /// </summary>
        bool m_SwappedCareer;
        /// <summary>
        /// Raised by OnAcceptPressed once an event load has been requested. While it is set, the
        /// TRANSITIONOUT branch of UpdateCurrentScreen skips its bar update, glow hiding and
        /// ScreenTransition call. OnTransitionIn lowers it again.
        /// </summary>
        bool m_LoadingEvent;
        /// <summary>
        /// Guards InitializeInputCallbacksOnLayouts, so buttons are added to the layouts only on
        /// its first call.
        /// </summary>
        bool m_CallbacksInitialised;

        /// <summary>
        /// Tier ids of the selected career, in career order. Index 0 to 3 is the tier number used
        /// by the screens, the tier buttons and the EVENT_ handle numbering. OnConstruction and
        /// OnCareerPressed refill it. The button setup and the strip update index it up to 3, so it
        /// needs four entries.
        /// </summary>
        List<string> m_TierIDs;
        /// <summary>
        /// Race ids of the tier being shown. The event index passed to the callbacks and used by
        /// the marker loops indexes this list, and six entries are expected for each tier.
        /// </summary>
        List<string> m_EventIDs;
        /// <summary>
        /// True while the selected career is the cop career. It picks the title text and the
        /// tier-change sound, and OnCareerPressed flips it.
        /// </summary>
        bool m_IsCop;
        /// <summary>
        /// Index into m_TierIDs of the tier being shown. InitializeTierSelect sets it to -1,
        /// because the overview shows all tiers at once.
        /// </summary>
        int m_TierSelected;
        /// <summary>
        /// Tier shown before the last change. InitializeAnimations pairs it with m_TierSelected to
        /// move the map between the two tiers' offsets.
        /// </summary>
        int m_PreviousTierSelected;
        /// <summary>
        /// Index into m_EventIDs of the highlighted event. InitializeEventSelect sets it to -1
        /// while it still has no candidate, and it can stay -1 in a locked tier.
        /// </summary>
        int m_EventSelected;
        /// <summary>
        /// Marker colours, one per environment, used for both small and large markers. An
        /// environment other than coast, mountain or desert keeps the default Color().
        /// </summary>
        Color m_CoastEventColour;
        Color m_MountainEventColour;
        Color m_DesertEventColour;
        /// <summary>
        /// Tint that UpdateMarkerSelected gives the selected marker's name and marker entities;
        /// unselected markers get white.
        /// </summary>
        Color m_SelectedEventColour;
        /// <summary>
        /// Set when UpdateUnlockTiers finishes its last tier reveal. The next completed
        /// TRANSITIONIN in UpdateCurrentScreen calls CheckTierUnlockedPopups once and then clears
        /// it.
        /// </summary>
        bool m_TierUnlocked;
        /// <summary>
        /// The overview's four tier entries. InitialiseTierButton binds each one to its sublayout,
        /// and OnLayoutEvent forwards input to them only on that screen.
        /// </summary>
        Button m_Tier1Button;
        Button m_Tier2Button;
        Button m_Tier3Button;
        Button m_Tier4Button;
        /// <summary>
        /// Cloud layers taken from the current layout in InitializeAnimations. UpdateCloudPosition
        /// scrolls them every frame and keeps CLOUDS2 one full offset behind CLOUDS.
        /// </summary>
        Entity m_Clouds;
        Entity m_Clouds2;
        /// <summary>
        /// Seconds accumulated by UpdateCurrentScreen since construction; only the cloud scroll
        /// reads it.
        /// </summary>
        float m_Time;
        /// <summary>
        /// Fill of the rank progress bar, from 0 to 1. InitializeTierSelect sets its target,
        /// OnTransitionOut sends it back to 0, and UpdateCurrentScreen advances it and draws it.
        /// </summary>
        InterpolatorFloat m_RankBarValue;
        /// <summary>
        /// Rating pairs copied from the progression manager in the constructor.
        /// InitializeEventSelect checks whether the first pair's key is UNRATED to decide how to
        /// auto-select. Both the overview and the info screen clear the list, so that check can act
        /// only on the first event-select visit after construction.
        /// </summary>
        List<KeyValuePair<sydaro.event_.Rating.Rating, sydaro.event_.Rating.Rating>> m_NewEventRatings;

        /// <summary>
        /// Event and tier unlocks that are new with this layer, copied in the constructor. An entry
        /// here makes its event or tier appear locked until its reveal animation has played. The
        /// unlock update methods clear each list once its animations are done.
        /// </summary>
        List<UnlockInfo> m_EventUnlocks = new List<UnlockInfo>();
        List<UnlockInfo> m_TierUnlocks = new List<UnlockInfo>();

        /// <summary>
        /// Reveal record for one event marker or tier button. Its phase moves from Waiting to
        /// ScalingIn, ScalingOut and Finished. The Start methods move Waiting entries to ScalingIn.
        /// The Update methods advance an entry each time its animated entity reports finished, and
        /// they remove Finished entries from their list in the same update.
        /// </summary>
        class EventUnlock
        {
            /// <summary>
            /// Animated entity of the marker or tier button; its IsFinished result decides when the
            /// phase advances.
            /// </summary>
            public AnimatedEntity buttonAnimatedEntity;
            public Phase phase;
            /// <summary>
            /// Layout handle of the marker or button, such as EVENT_07 or BTN_TIER_2.
            /// UpdateTierButtonSelection compares it to avoid queuing a tier twice, and
            /// UpdateUnlockTiers derives the icon id from it.
            /// </summary>
            public string markerId;
            /// <summary>
            /// Race shown by an event marker. It is passed back to InitialiseLargeEventMarker to
            /// redraw the marker as unlocked, and is null for tier entries.
            /// </summary>
            public RaceDescriptionComponent raceDescriptionComponent;
            /// <summary>
            /// Tier index of a tier entry, handed to OnTierPressed when its reveal ends; -1 for
            /// event entries.
            /// </summary>
            public int tier;

            /// <summary>
            /// Shorthand constructors that fill the missing tier with -1 and the missing race with
            /// null.
            /// </summary>
            public EventUnlock(AnimatedEntity animatedEntity, string marker)
                : this(animatedEntity, marker, -1, null)
            {
            }

            public EventUnlock(AnimatedEntity animatedEntity, string marker, int tierIndex)
                : this(animatedEntity, marker, tierIndex, null)
            {
            }

            /// <summary>
            /// Every entry starts in Waiting, so the next StartUnlockTiers or StartUnlockEvents
            /// call picks it up.
            /// </summary>
            public EventUnlock(AnimatedEntity animatedEntity, string marker, int tierIndex, RaceDescriptionComponent raceDescription)
            {
                buttonAnimatedEntity = animatedEntity;
                phase = Phase.Waiting;
                markerId = marker;
                raceDescriptionComponent = raceDescription;
                tier = tierIndex;
            }

            public enum Phase
            {
                Waiting,
                ScalingIn,
                ScalingOut,
                Finished
            }
        }

        /// <summary>
        /// Queued reveal animations. UpdateTierButtonSelection adds tier entries and
        /// InitialiseLargeEventMarker adds event entries. While either list has entries,
        /// UpdateCurrentScreen keeps the screen in TRANSITIONIN, and it plays the whole tier list
        /// before the event list.
        /// </summary>
        List<EventUnlock> m_EventUnlockAnimations = new List<EventUnlock>();
        List<EventUnlock> m_TierUnlockAnimations = new List<EventUnlock>();        

        /// <summary>
        /// The screen number goes to the base layer. Most of the fields set here are reset again by
        /// the Initialize methods on each transition in.
        /// </summary>
        public EventSelectLayoutLayer(int initialScreen)
            : base(initialScreen)
        {
            // The career is read again in InitializeInputCallbacksOnLayouts and toggled in
            // OnCareerPressed.
            m_IsCop = Application.GetApplication().GetProgressionManager().GetSelectedCareer() == CareerType.CareerType_Cop;
            m_TierSelected = 0;
            m_EventSelected = 0;
            m_TierIDs = new List<string>();
            m_EventIDs = new List<string>();
            m_CoastEventColour = new Color(255, 0, 234, 255);
            m_MountainEventColour = new Color(255, 127, 226, 16);
            m_DesertEventColour = new Color(255, 236, 112, 1);
            m_SelectedEventColour = new Color(255, 253, 206, 40);

            // Tier Selection buttons.
            m_Tier1Button = new Button();
            m_Tier2Button = new Button();
            m_Tier3Button = new Button();
            m_Tier4Button = new Button();

            m_Time = 0;
            // Starts at 0, so the first overview fills the bar from empty.
            m_RankBarValue = new InterpolatorFloat(0.0f);
            m_PreviousTierSelected = 0;

            m_TierUnlocked = false;

            m_HasUnlocks = false;
            m_SwappedCareer = false;
            m_LoadingEvent = false;
            m_CallbacksInitialised = false;

            // New ratings and unlocks are copied first and then reset in the progression manager,
            // so this layer holds the only record of them. A layer built afterwards would find
            // none. The ProgressionType argument chooses whether event unlocks or tier unlocks are
            // copied into each list.
            var progressionManager = Application.GetApplication().GetProgressionManager();
            m_HasUnlocks = progressionManager.HasNewUnlocks();
            m_NewEventRatings = progressionManager.GetEventNewRatingsAchieved();
            progressionManager.ResetEventNewRatingsAchieved();
            progressionManager.GetNewUnlocks(ref m_EventUnlocks, ProgressionType.ProgressionType_Event);
            progressionManager.GetNewUnlocks(ref m_TierUnlocks, ProgressionType.ProgressionType_Tier);
            progressionManager.ResetNewUnlocks();
        }

        /// <summary>
        /// The base layer handles the event first, and only the overview forwards it to the four
        /// tier buttons. UpdateTierButtonSelection runs after every event on every screen, so its
        /// check against already-queued tier reveals is what keeps it from queuing duplicates.
        /// Returns false in every case.
        /// </summary>
        public override bool OnLayoutEvent(Event event_)
        {
            base.OnLayoutEvent(event_);
            if (GetCurrentScreen() == LayoutLayerFactory.TIER_SELECT_SCREEN)
            {
                m_Tier1Button.OnEvent(event_);
                m_Tier2Button.OnEvent(event_);
                m_Tier3Button.OnEvent(event_);
                m_Tier4Button.OnEvent(event_);
            }
            UpdateTierButtonSelection();
            return false;
        }

        public override bool IsOpaque()
        {
            return GetCurrentScreen() != LayoutLayerFactory.EVENT_SELECT_20_INFO_SCREEN && false;
        }

        /// <summary>
        /// True only for the eight tiered event-select screens. The overview and the info screen
        /// return false, and many branches rely on this to tell them apart.
        /// </summary>
        public static bool IsEventSelectScreen(int screen)
        {
            if (screen == LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EASY_SCREEN ||
               screen == LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_MEDIUM_SCREEN ||
               screen == LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_HARD_SCREEN ||
               screen == LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EXPERT_SCREEN ||
               screen == LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_EASY_SCREEN ||
               screen == LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_MEDIUM_SCREEN ||
               screen == LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_HARD_SCREEN ||
               screen == LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_EXPERT_SCREEN)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        // ------------------------------------------------------------
        // GetStarRequirementsString
        // ------------------------------------------------------------
        public static string GetStarRequirementsString(RaceDescriptionComponent raceDescription, CareerType careerType, sydaro.event_.Rating.Rating rating)
        {
            // Builds the localized text that says what is needed for the given star rating in a
            // race. The event type comes from the race type file and the career. Each case fetches
            // its description component from the race's actor and fills a format string. The
            // result stays null when the type has no case, when the rating is not BRONZE, SILVER
            // or GOLD, or when the needed component is missing.
            string starString = null;

            EventStringDescription.EventType eventType = EventStringDescription.GetEventType(raceDescription.GetRaceTypeFilename(), careerType);
            switch (eventType)
            {
                // Placing types: bronze, silver and gold ask for third, second and first place.
                // Each fills the same template with a localized ordinal.
                case EventStringDescription.EventType.EVENTTYPE_APB:
                    if (rating == sydaro.event_.Rating.Rating.BRONZE)
                    {
                        string P3 = TextManager.GetInstance().GetString("UI_3RD");
                        starString = Format_.Format(TextManager.GetInstance().GetString("UI_COP_APB_NEXT_STAR"), P3);
                    }
                    else if (rating == sydaro.event_.Rating.Rating.SILVER)
                    {
                        string P2 = TextManager.GetInstance().GetString("UI_2ND");
                        starString = Format_.Format(TextManager.GetInstance().GetString("UI_COP_APB_NEXT_STAR"), P2);
                    }
                    else if (rating == sydaro.event_.Rating.Rating.GOLD)
                    {
                        string P1 = TextManager.GetInstance().GetString("UI_1ST");
                        starString = Format_.Format(TextManager.GetInstance().GetString("UI_COP_APB_NEXT_STAR"), P1);
                    }
                    break;

                // Same placing scheme as above, with the road race template.
                case EventStringDescription.EventType.EVENTTYPE_ROADRACE:
                    if (rating == sydaro.event_.Rating.Rating.BRONZE)
                    {
                        string P3 = TextManager.GetInstance().GetString("UI_3RD");
                        starString = Format_.Format(TextManager.GetInstance().GetString("UI_RACER_ROAD_RACE_NEXT_STAR"), P3);
                    }
                    else if (rating == sydaro.event_.Rating.Rating.SILVER)
                    {
                        string P2 = TextManager.GetInstance().GetString("UI_2ND");
                        starString = Format_.Format(TextManager.GetInstance().GetString("UI_RACER_ROAD_RACE_NEXT_STAR"), P2);
                    }
                    else if (rating == sydaro.event_.Rating.Rating.GOLD)
                    {
                        string P1 = TextManager.GetInstance().GetString("UI_1ST");
                        starString = Format_.Format(TextManager.GetInstance().GetString("UI_RACER_ROAD_RACE_NEXT_STAR"), P1);
                    }
                    break;

                // Bronze uses a fixed special-case string, while silver and gold show
                // remaining-time thresholds. The cast to int drops the fractional part before
                // formatting, so a value of 75.9 is formatted as 75.
                case EventStringDescription.EventType.EVENTTYPE_INTERCEPTOR_COP:
                    var copInterceptor = raceDescription.GetActorUnsafe().GetComponent<InterceptorDescriptionComponent>(InterceptorDescriptionComponent.Type());
                    if (copInterceptor != null)
                    {
                        if (rating == sydaro.event_.Rating.Rating.BRONZE)
                        {
                            starString = TextManager.GetInstance().GetString("UI_COP_INTERCEPTOR_SPECIAL_CASE");
                        }
                        else if (rating == sydaro.event_.Rating.Rating.SILVER)
                        {
                            string requirement = Format_.Format("{0:m}", new Format_.Timespan((float)(int)copInterceptor.GetSilverTimeRemaining()));
                            starString = Format_.Format(TextManager.GetInstance().GetString("UI_COP_INTERCEPTOR_NEXT_STAR"), requirement);
                        }
                        else if (rating == sydaro.event_.Rating.Rating.GOLD)
                        {
                            string requirement = Format_.Format("{0:m}", new Format_.Timespan((float)(int)copInterceptor.GetGoldTimeRemaining()));
                            starString = Format_.Format(TextManager.GetInstance().GetString("UI_COP_INTERCEPTOR_NEXT_STAR"), requirement);
                        }
                    }
                    break;

                // All three levels show a time limit from the interceptor component, truncated the
                // same way and filled into one template.
                case EventStringDescription.EventType.EVENTTYPE_INTERCEPTOR_RACER:
                    var racerInterceptor = raceDescription.GetActorUnsafe().GetComponent<InterceptorDescriptionComponent>(InterceptorDescriptionComponent.Type());
                    if (racerInterceptor != null)
                    {
                        if (rating == sydaro.event_.Rating.Rating.BRONZE)
                        {
                            string timeSpan = Format_.Format("{0:m}", new Format_.Timespan((float)(int)racerInterceptor.GetBronzeTime()));
                            starString = Format_.Format(TextManager.GetInstance().GetString("UI_ESCAPE_IN_X"), timeSpan);
                        }
                        else if (rating == sydaro.event_.Rating.Rating.SILVER)
                        {
                            string timeSpan = Format_.Format("{0:m}", new Format_.Timespan((float)(int)racerInterceptor.GetSilverTime()));
                            starString = Format_.Format(TextManager.GetInstance().GetString("UI_ESCAPE_IN_X"), timeSpan);
                        }
                        else if (rating == sydaro.event_.Rating.Rating.GOLD)
                        {
                            string timeSpan = Format_.Format("{0:m}", new Format_.Timespan((float)(int)racerInterceptor.GetGoldTime()));
                            starString = Format_.Format(TextManager.GetInstance().GetString("UI_ESCAPE_IN_X"), timeSpan);
                        }
                    }
                    break;

                // Follows the cop interceptor case: a fixed bronze string, and truncated remaining
                // times for silver and gold.
                case EventStringDescription.EventType.EVENTTYPE_HOTPURSUIT:
                    var hotPursuit = raceDescription.GetActorUnsafe().GetComponent<HotPursuitDescriptionComponent>(HotPursuitDescriptionComponent.Type());
                    if (hotPursuit != null)
                    {
                        if (rating == sydaro.event_.Rating.Rating.BRONZE)
                        {
                            starString = TextManager.GetInstance().GetString("UI_RACER_HOT_PURSUIT_SPECIAL_CASE");
                        }
                        else if (rating == sydaro.event_.Rating.Rating.SILVER)
                        {
                            string requirement = Format_.Format("{0:m}", new Format_.Timespan((float)(int)hotPursuit.GetSilverTimeRemaining()));
                            starString = Format_.Format(TextManager.GetInstance().GetString("UI_RACER_HOT_PURSUIT_NEXT_STAR"), requirement);
                        }
                        else if (rating == sydaro.event_.Rating.Rating.GOLD)
                        {
                            string requirement = Format_.Format("{0:m}", new Format_.Timespan((float)(int)hotPursuit.GetGoldTimeRemaining()));
                            starString = Format_.Format(TextManager.GetInstance().GetString("UI_RACER_HOT_PURSUIT_NEXT_STAR"), requirement);
                        }
                    }
                    break;

                // Opponent counts. For bronze, a count of exactly 1 switches to the special-case
                // string, so the counted template is filled there only with other counts. Silver
                // and gold always use the counted template.
                case EventStringDescription.EventType.EVENTTYPE_CRACKDOWN:
                    var crackdown = raceDescription.GetActorUnsafe().GetComponent<CrackdownDescriptionComponent>(CrackdownDescriptionComponent.Type());
                    if (crackdown != null)
                    {
                        int starsToEarn;
                        if (rating == sydaro.event_.Rating.Rating.BRONZE)
                        {
                            starsToEarn = crackdown.GetBronzeOpponentsToBeat();
                            starString = starsToEarn == 1 ? TextManager.GetInstance().GetString("UI_COP_CRACKDOWN_NEXT_STAR_SPECIAL_CASE") : Format_.Format(TextManager.GetInstance().GetString("UI_COP_CRACKDOWN_NEXT_STAR"), starsToEarn);
                        }
                        else if (rating == sydaro.event_.Rating.Rating.SILVER)
                        {
                            starString = Format_.Format(TextManager.GetInstance().GetString("UI_COP_CRACKDOWN_NEXT_STAR"), crackdown.GetSilverOpponentsToBeat());
                        }
                        else if (rating == sydaro.event_.Rating.Rating.GOLD)
                        {
                            starString = Format_.Format(TextManager.GetInstance().GetString("UI_COP_CRACKDOWN_NEXT_STAR"), crackdown.GetGoldOpponentsToBeat());
                        }
                    }
                    break;

                // Speed thresholds pass through HUDLayer.MphToCurrentUnit before formatting, so
                // the text follows the player's unit setting.
                case EventStringDescription.EventType.EVENTTYPE_SPEEDTRAP:
                    var speedTrap = raceDescription.GetActorUnsafe().GetComponent<SpeedTrapDescriptionComponent>(SpeedTrapDescriptionComponent.Type());
                    if (speedTrap != null)
                    {
                        if (rating == sydaro.event_.Rating.Rating.BRONZE)
                        {
                            starString = Format_.Format(TextManager.GetInstance().GetString("UI_RACER_SPEED_TRAP_NEXT_STAR"), HUDLayer.MphToCurrentUnit(speedTrap.GetBronzeSpeedScore()));
                        }
                        else if (rating == sydaro.event_.Rating.Rating.SILVER)
                        {
                            starString = Format_.Format(TextManager.GetInstance().GetString("UI_RACER_SPEED_TRAP_NEXT_STAR"), HUDLayer.MphToCurrentUnit(speedTrap.GetSilverSpeedScore()));
                        }
                        else if (rating == sydaro.event_.Rating.Rating.GOLD)
                        {
                            starString = Format_.Format(TextManager.GetInstance().GetString("UI_RACER_SPEED_TRAP_NEXT_STAR"), HUDLayer.MphToCurrentUnit(speedTrap.GetGoldSpeedScore()));
                        }
                    }
                    break;

                // Unlike the other timed cases, silver and gold pass the remaining time on without
                // truncation or time formatting.
                case EventStringDescription.EventType.EVENTTYPE_TIMEATTACK:
                    var timeAttack = raceDescription.GetActorUnsafe().GetComponent<TimeAttackDescriptionComponent>(TimeAttackDescriptionComponent.Type());
                    if (timeAttack != null)
                    {
                        if (rating == sydaro.event_.Rating.Rating.BRONZE)
                        {
                            starString = TextManager.GetInstance().GetString("UI_COP_TIME_ATTACK_SPECIAL_CASE");
                        }
                        else if (rating == sydaro.event_.Rating.Rating.SILVER)
                        {
                            starString = Format_.Format(TextManager.GetInstance().GetString("UI_COP_TIME_ATTACK_NEXT_STAR"), timeAttack.GetSilverTimeRemaining());
                        }
                        else if (rating == sydaro.event_.Rating.Rating.GOLD)
                        {
                            starString = Format_.Format(TextManager.GetInstance().GetString("UI_COP_TIME_ATTACK_NEXT_STAR"), timeAttack.GetGoldTimeRemaining());
                        }
                    }
                    break;

                // Needs no description component: silver and gold fill the template with the fixed
                // counts 2 and 3.
                case EventStringDescription.EventType.EVENTTYPE_ELIMINATOR:
                    if (rating == sydaro.event_.Rating.Rating.BRONZE)
                    {
                        starString = TextManager.GetInstance().GetString("UI_RACER_ELIMINATOR_NEXT_STAR_SPECIAL_CASE");
                    }
                    else if (rating == sydaro.event_.Rating.Rating.SILVER)
                    {
                        starString = Format_.Format(TextManager.GetInstance().GetString("UI_RACER_ELIMINATOR_NEXT_STAR"), 2);
                    }
                    else if (rating == sydaro.event_.Rating.Rating.GOLD)
                    {
                        starString = Format_.Format(TextManager.GetInstance().GetString("UI_RACER_ELIMINATOR_NEXT_STAR"), 3);
                    }
                    break;
            }

            return starString;
        }

        public override void OnDraw(SpriteGraphics sg)
        {
            base.OnDraw(sg);
        }

        /// <summary>
        /// Runs each time one of this layer's screens is entered. Clearing m_LoadingEvent here
        /// re-enables the TRANSITIONOUT handling in UpdateCurrentScreen. The career colour is
        /// applied before the screen initialiser runs.
        /// </summary>
        protected override void OnTransitionIn()
        {
            base.OnTransitionIn();
            m_LoadingEvent = false;
            UpdateColourForCareer(m_IsCop);

            if (IsEventSelectScreen(GetCurrentScreen()))
            {
                InitializeEventSelect();
            }
            else if (GetCurrentScreen() == LayoutLayerFactory.TIER_SELECT_SCREEN)
            {
                InitializeTierSelect();
            }
            else if (GetCurrentScreen() == LayoutLayerFactory.EVENT_SELECT_20_INFO_SCREEN)
            {
                InitializeEventInfo();
            }

            // The layer stack, when there is one, is refreshed only after the screen's content has
            // been filled in.
            if (GetLayerStack() != null)
            {
                GetLayerStack().Refresh();
            }
        }

        /// <summary>
        /// Leaving the overview sends the rank bar back to 0, so the next visit animates it up from
        /// empty.
        /// </summary>
        protected override void OnTransitionOut()
        {
            base.OnTransitionOut();
            if (GetCurrentScreen() == LayoutLayerFactory.TIER_SELECT_SCREEN)
                m_RankBarValue.SetTargetValue(0.0f, 500, InterpolationType.INTERP_Smooth);
        }

        /// <summary>
        /// Registers the button callbacks for every screen of the layer at once. The career flag is
        /// refreshed on every call, even though the buttons are added only the first time.
        /// </summary>
        protected override void InitializeInputCallbacksOnLayouts()
        {
            m_IsCop = Application.GetApplication().GetProgressionManager().GetSelectedCareer() == CareerType.CareerType_Cop;
            if (m_CallbacksInitialised)
                return;

            // Adds a BTN_CAREER button, calling OnCareerPressed, on each event-select layout that
            // has one.
            SetupEventSelectButtons(LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EASY_SCREEN);
            SetupEventSelectButtons(LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_MEDIUM_SCREEN);
            SetupEventSelectButtons(LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_HARD_SCREEN);
            SetupEventSelectButtons(LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EXPERT_SCREEN);
            SetupEventSelectButtons(LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_EASY_SCREEN);
            SetupEventSelectButtons(LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_MEDIUM_SCREEN);
            SetupEventSelectButtons(LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_HARD_SCREEN);
            SetupEventSelectButtons(LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_EXPERT_SCREEN);

            // Tier Buttons
            SubLayout eventSelectBackHome = GetLayout(LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EASY_SCREEN).GetSubLayout("UI_BUTTON_TIER_SELECT");
            if (eventSelectBackHome != null)
            {
                string[] tierHandles = { "BTN_TIER_1", "BTN_TIER_2", "BTN_TIER_3", "BTN_TIER_4" };
                // For each tier the icon id comes from the handle: BTN_TIER_3 gives Substring(4) =
                // TIER_3, so the icon is ICON_TIER_3. The tier index is the argument passed to
                // OnTierPressed. m_TierIDs must already hold at least four ids. A locked tier
                // shows ICON_LOCKED and also uses it as the button's icon.
                for (int tier = 0; tier < 4; tier++)
                {
                    LayoutButton layoutButton = new LayoutButton(eventSelectBackHome.GetLayout(), tierHandles[tier], OnTierPressed, tier, "");
                    AddButton(layoutButton);
                    string tierNumber = tierHandles[tier].Substring(4);
                    string iconID = "ICON_" + tierNumber;
                    Layout subLayout = eventSelectBackHome.GetLayout().GetSubLayout(tierHandles[tier]).GetLayout();
                    if (Application.GetApplication().GetProgressionManager().IsTierUnlocked(m_TierIDs[tier]))
                    {
                        subLayout.SetEntityVisible(iconID, true);
                        subLayout.SetEntityVisible("ICON_LOCKED", false);
                    }
                    else
                    {
                        subLayout.SetEntityVisible(iconID, false);
                        subLayout.SetEntityVisible("ICON_LOCKED", true);
                        layoutButton.SetIcon(subLayout.GetEntity("ICON_LOCKED"));
                    }
                }
            }

            // Back Home Buttons
            eventSelectBackHome = GetLayout(LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EASY_SCREEN).GetSubLayout("UI_BUTTON_BACK_HOME");
            if (eventSelectBackHome != null)
            {
                AddButton(new LayoutButton(eventSelectBackHome.GetLayout(), "BTN_BACK", OnBackPressed, SoundLoader.GetUISoundBack()));
                AddButton(new LayoutButton(eventSelectBackHome.GetLayout(), "BTN_HOME", OnHomePressed, SoundLoader.GetUISoundHome()));
            }

            // Car and play buttons; play glows while idle and has its own sound path. From an
            // event-select screen OnAcceptPressed opens the info screen.
            eventSelectBackHome = GetLayout(LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EASY_SCREEN).GetSubLayout("UI_BUTTON_EVENT_SELECT");
            if (eventSelectBackHome != null)
            {
                AddButton(new LayoutButton(eventSelectBackHome.GetLayout(), "BTN_CAR", OnCarPressed, SoundLoader.GetUISoundSelect()));

                LayoutButton buttonOk = new LayoutButton(eventSelectBackHome.GetLayout(), "BTN_OK", OnAcceptPressed, "ui/unique/event/play");
                buttonOk.SetButtonIdleState(LayoutButton.ButtonIdleState.BUTTONIDLE_GLOW);
                AddButton(buttonOk);
            }

            // Hides BTN_AUTOLOG on every layout whose screen id lies between SCREEN_EVENT_SELECT
            // and the last interceptor screen. This relies on those ids forming a numeric range,
            // and ids without a layout are skipped.
            for (int screen = (int)Screen.SCREEN_EVENT_SELECT; screen <= LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_EXPERT_SCREEN; ++screen)
            {
                Layout layout = GetLayout(screen);
                if (layout != null)
                {
                    layout.SetEntityVisible("BTN_AUTOLOG", false);
                }
            }
            // Event Buttons
            for (int i = 0; i < 6; ++i)
            {
                // Handles are zero-padded to two digits: tier 0 uses EVENT_01 to EVENT_06, tier 1
                // uses EVENT_07 to EVENT_12, and so on. The callback argument is the position 0 to
                // 5 within the tier, not the handle number, because m_EventIDs holds only the
                // current tier's races. Each handle is registered on both layouts of the same
                // tier.
                string handle = "EVENT_" + (i + 1 < 10 ? "0" : "") + (i + 1);
                AddButton(new LayoutButton(GetLayout(LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EASY_SCREEN), handle, OnEventPressed, i, ""));
                AddButton(new LayoutButton(GetLayout(LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_EASY_SCREEN), handle, OnEventPressed, i, ""));
            }

            for (int i = 0; i < 6; ++i)
            {
                string handle = "EVENT_" + (i + 1 + 6 < 10 ? "0" : "") + (i + 1 + 6);
                AddButton(new LayoutButton(GetLayout(LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_MEDIUM_SCREEN), handle, OnEventPressed, i, ""));
                AddButton(new LayoutButton(GetLayout(LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_MEDIUM_SCREEN), handle, OnEventPressed, i, ""));
            }

            for (int i = 0; i < 6; ++i)
            {
                // Example for the third tier: i = 3 gives 3 + 1 + 12 = 16, so EVENT_16 is bound
                // with the argument 3.
                string handle = "EVENT_" + (i + 1 + 12 < 10 ? "0" : "") + (i + 1 + 12);
                AddButton(new LayoutButton(GetLayout(LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_HARD_SCREEN), handle, OnEventPressed, i, ""));
                AddButton(new LayoutButton(GetLayout(LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_HARD_SCREEN), handle, OnEventPressed, i, ""));
            }

            for (int i = 0; i < 6; ++i)
            {
                string handle = "EVENT_" + (i + 1 + 18 < 10 ? "0" : "") + (i + 1 + 18);
                AddButton(new LayoutButton(GetLayout(LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EXPERT_SCREEN), handle, OnEventPressed, i, ""));
                AddButton(new LayoutButton(GetLayout(LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_EXPERT_SCREEN), handle, OnEventPressed, i, ""));
            }

            // Event Info buttons.
            SubLayout eventInfoSubLayout = GetLayout(LayoutLayerFactory.EVENT_SELECT_20_INFO_SCREEN).GetSubLayout("UI_BUTTON_BACK_HOME");
            // The info screen has its own back/home pair. Its play button, in the autolog
            // sublayout, also calls OnAcceptPressed, which on that screen loads the event.
            if (eventInfoSubLayout != null)
            {
                AddButton(new LayoutButton(eventInfoSubLayout.GetLayout(), "BTN_BACK", OnBackPressed, SoundLoader.GetUISoundBack()));
                AddButton(new LayoutButton(eventInfoSubLayout.GetLayout(), "BTN_HOME", OnHomePressed, SoundLoader.GetUISoundHome()));
            }

            SubLayout autologEventLayout = GetLayout(LayoutLayerFactory.EVENT_SELECT_20_INFO_SCREEN).GetSubLayout("UI_BUTTON_AUTOLOG_PRERACE");
            if (autologEventLayout != null)
            {
                LayoutButton buttonOk = new LayoutButton(autologEventLayout.GetLayout(), "BTN_OK", OnAcceptPressed, "ui/unique/event/select");
                buttonOk.SetButtonIdleState(LayoutButton.ButtonIdleState.BUTTONIDLE_GLOW);
                AddButton(buttonOk);
            }

            // Set only after every button has been added; a later call returns before adding any
            // duplicates.
            m_CallbacksInitialised = true;
        }

        /// <summary>
        /// Per-frame update. It advances the cloud clock, redraws the rank bar, steps the
        /// screen-state machine and then advances whichever unlock list is active. The state
        /// machine holds TRANSITIONIN until the layout's own transition is over and both unlock
        /// lists are empty. In TRANSITIONOUT it calls ScreenTransition once the layout has
        /// finished, unless an event is loading.
        /// </summary>
        protected override void UpdateCurrentScreen(Timestep timestep)
        {
            int state = GetCurrentScreenState();

            m_Time += timestep.GetSeconds();

            if (GetCurrentScreen() == LayoutLayerFactory.TIER_SELECT_SCREEN)
            {
                // On the overview the bar is redrawn from the interpolator every frame, in any
                // state.
                if (GetCurrentLayout().GetSubLayout("BAR_PROGRESS") != null)
                {
                    UpdateSubLayoutBar(GetCurrentLayout().GetSubLayout("BAR_PROGRESS"), m_RankBarValue.GetValue());
                }
            }

            if (state == (int)ScreenState.SCREENSTATE_TRANSITIONIN)
            {
                // The bar advances only after its own entry animation has finished, so it does not
                // fill while it is still sliding in.
                if (GetCurrentScreen() == LayoutLayerFactory.TIER_SELECT_SCREEN &&
                    m_Layouts[GetCurrentScreen()].GetAnimatedEntity(GetCurrentLayout().GetSubLayout("BAR_PROGRESS")).IsFinished())
                {
                    m_RankBarValue.OnUpdate(timestep);
                }

                if (!m_Layouts[GetCurrentScreen()].IsInTransition())
                {
                    // Called every frame until the lists drain. Only entries still in Waiting are
                    // started, so repeated calls leave running reveals alone.
                    if (IsEventSelectScreen(GetCurrentScreen()))
                    {
                        StartUnlockTiers();
                    }

                    // The screen reaches ON only when nothing is queued. Both the tier popups and
                    // the jump to an unlocked event's tier wait for this point.
                    if (m_EventUnlockAnimations.Count == 0 && m_TierUnlockAnimations.Count == 0)
                    {
                        TransitionToScreenState((int)ScreenState.SCREENSTATE_ON);
                        if (m_TierUnlocked)
                        {
                            Application.GetApplication().GetProgressionManager().CheckTierUnlockedPopups();
                            m_TierUnlocked = false;
                        }

                        // If unlocked events remain after the tier reveals and the first one
                        // belongs to another tier, the layer switches to that tier. OnTierPressed
                        // drops the current event reveals, and InitializeEventSelect on the new
                        // screen queues them again from m_EventUnlocks.
                        if (m_EventUnlocks.Count > 0)
                        {
                            var gameDescriptionComponent = Application.GetApplication().GetGameDescription();
                            var progressionManager = Application.GetApplication().GetProgressionManager();

                            var raceDescriptionComponent = gameDescriptionComponent.GetRaceDescription(m_EventUnlocks[0].GetID());

                            var tierID = raceDescriptionComponent.GetParentTier().GetTierID();
                            var tierIndex = progressionManager.GetTierIndexInCareer(tierID);

                            if (tierIndex != m_TierSelected)
                            {
                                // OnTierPressed does nothing for an index outside m_TierIDs, so an
                                // unknown tier id leaves the screen where it is.
                                OnTierPressed(tierIndex);
                            }
                        }
                    }
                }
            }
            else if (state == (int)ScreenState.SCREENSTATE_ON)
            {
                // In ON the bar keeps easing toward its target.
                m_RankBarValue.OnUpdate(timestep);
            }
            else if (state == (int)ScreenState.SCREENSTATE_TRANSITIONOUT)
            {
                // While an event is loading this branch does nothing, so the layer is never moved
                // to its next screen from here.
                if (!m_LoadingEvent)
                {
                    m_RankBarValue.OnUpdate(timestep);
                    if (GetCurrentLayout().GetSubLayout("UI_BUTTON_EVENT_SELECT") != null)
                    {
                        // Hides the play button's white glow on the way out.
                        GetCurrentLayout().GetSubLayout("UI_BUTTON_EVENT_SELECT").GetLayout().GetSubLayout("BTN_OK").GetLayout().GetColoredEntity("BTN_WHITE_GLOW").SetVisible(false);
                    }
                    if (!m_Layouts[GetCurrentScreen()].IsInTransition())
                    {
                        ScreenTransition();
                    }
                }
            }

            // The cloud scroll and the unlock animations advance in every state. Tier reveals run
            // first, and event reveals wait until the tier list is empty.
            UpdateCloudPosition();

            if(m_TierUnlockAnimations.Count > 0)
            {
                UpdateUnlockTiers();
            }
            else if(m_EventUnlockAnimations.Count > 0)
            {
                UpdateUnlockEvents();
            }
        }

        protected override void OnPointerPress(PointerPressEvent e)
        {
        }

        protected override void OnPointerMove(PointerMoveEvent e)
        {
        }

        /// <summary>
        /// On release over the tier strip, this finds which tier button was hit, using the strip's
        /// on-screen rectangle as the frame. If the hit tier is not the current screen's tier, the
        /// current tier's button is drawn unselected. It keeps its tier icon, or ICON_LOCKED when
        /// that tier is locked.
        /// </summary>
        protected override void OnPointerRelease(PointerReleaseEvent e)
        {
            SubLayout eventSelectFooter = GetCurrentLayout().GetSubLayout("UI_BUTTON_TIER_SELECT");
            if (eventSelectFooter != null)
            {
                FloatRectangle selectedRegion = GetCurrentLayout().GetEntityRect("UI_BUTTON_TIER_SELECT", 0.0f, 0.0f, this.GetWidth(), this.GetHeight());
                string[] tierHandles = { "BTN_TIER_1", "BTN_TIER_2", "BTN_TIER_3", "BTN_TIER_4" };
                for (int tier = 0; tier < 4; tier++)
                {
                    SubLayout buttonTierSubLayout = eventSelectFooter.GetLayout().GetSubLayout(tierHandles[tier]);
                    if (buttonTierSubLayout != null &&
                        buttonTierSubLayout.ContainsPoint(selectedRegion.Left, selectedRegion.Top, selectedRegion.Width, selectedRegion.Height, e.GetX(), e.GetY()))
                    {
                        // The tier of the current screen, not of the button hit, picks which
                        // button is redrawn.
                        int selectedEventSelectScreenTier = (GetTierFromEventSelectScreen(GetCurrentScreen()));
                        string tierNumber = tierHandles[selectedEventSelectScreenTier].Substring(4);
                        string iconID = "ICON_" + tierNumber;

                        if (tier != selectedEventSelectScreenTier)
                        {
                            if (Application.GetApplication().GetProgressionManager().IsTierUnlocked(m_TierIDs[selectedEventSelectScreenTier]))
                            {
                                SetButtonSelected("UI_BUTTON_TIER_SELECT", tierHandles[selectedEventSelectScreenTier], iconID, false);
                            }
                            else
                            {
                                SetButtonSelected("UI_BUTTON_TIER_SELECT", tierHandles[selectedEventSelectScreenTier], "ICON_LOCKED", false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the selected career's tier ids before the base construction runs. On an
        /// event-select screen it also derives the tier from the screen id, stores it as the
        /// career's selected tier and loads that tier's race ids. An index outside m_TierIDs leaves
        /// m_EventIDs as it was.
        /// </summary>
        public override void OnConstruction()
        {
            GameDescriptionComponent gameDescriptionComponent = Application.GetApplication().GetGameDescription();
            CareerType selectedCareerType = Application.GetApplication().GetProgressionManager().GetSelectedCareer();
            m_TierIDs = gameDescriptionComponent.GetCareerDescription(selectedCareerType).GetTierIDs();

            if (IsEventSelectScreen(GetCurrentScreen()))
            {
                m_TierSelected = GetTierFromEventSelectScreen(GetCurrentScreen());
                if (m_TierSelected >= 0 && m_TierSelected < m_TierIDs.Count)
                {
                    ProgressionManager progressionManager = Application.GetApplication().GetProgressionManager();
                    progressionManager.SetSelectedTierID(m_TierIDs[m_TierSelected], selectedCareerType);
                    m_EventIDs = gameDescriptionComponent.GetCareerDescription(progressionManager.GetSelectedCareer()).GetTierDescription(m_TierIDs[m_TierSelected]).GetRaceIDs();
                }
            }

            base.OnConstruction();
        }

        /// <summary>
        /// Registers an animated entity for each entity that the transitions move, per screen
        /// layout. The full window is the reference rectangle for every one of them.
        /// </summary>
        protected override void CreateAnimations()
        {
            base.CreateAnimations();

            float width = Application.GetApplication().GetM3GView().GetWidth();
            float height = Application.GetApplication().GetM3GView().GetHeight();

            FloatRectangle rect = new FloatRectangle(0, 0, width, height);

            foreach (KeyValuePair<int, LayoutContainer> containerEntry in m_Layouts)
            {
                Layout layout = containerEntry.Value.GetLayout();

                switch (containerEntry.Key)
                {
                    case LayoutLayerFactory.TIER_SELECT_SCREEN:
                        {
                            // Overview: the four tier buttons and their event buttons, the 24
                            // small markers named by tier, area letter and number, the rank and
                            // bounty texts, the bar and the clouds.
                            CreateAnimatedEntity(layout.GetEntity("BTN_TIER1"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_TIER2"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_TIER3"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_TIER4"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("UI_BUTTON_EVENT_TIER1"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("UI_BUTTON_EVENT_TIER2"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("UI_BUTTON_EVENT_TIER3"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("UI_BUTTON_EVENT_TIER4"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T1_D1"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T1_D2"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T1_C1"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T1_C2"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T1_M1"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T1_M2"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T2_D1"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T2_D2"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T2_C1"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T2_C2"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T2_M1"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T2_M2"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T3_D1"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T3_D2"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T3_C1"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T3_C2"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T3_M1"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T3_M2"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T4_D1"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T4_D2"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T4_C1"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T4_C2"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T4_M1"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_T4_M2"), rect, containerEntry.Key);

                            CreateAnimatedEntity(layout.GetEntity("TXT_NEXT"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("TXT_CURRENT"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("PROGRESS_NEXT"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("PROGRESS_CURRENT"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BAR_PROGRESS"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("RANK"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("CAREER"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("TXT_CAREER"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("TXT_RANK"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("TXT_BOUNTY"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("CLOUDS"), rect, containerEntry.Key);
                            break;
                        }
                    case LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EASY_SCREEN:
                    case LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_MEDIUM_SCREEN:
                    case LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_HARD_SCREEN:
                    case LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EXPERT_SCREEN:
                    case LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_EASY_SCREEN:
                    case LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_MEDIUM_SCREEN:
                    case LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_HARD_SCREEN:
                    case LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_EXPERT_SCREEN:
                        {
                            // Each event-select layout registers only its own tier's six markers,
                            // using the same zero-padded EVENT_ handles as the button setup.
                            int tier = GetTierFromEventSelectScreen(containerEntry.Key);
                            bool didNotAnimate = false;
                            for (int i = 0; i < 6; ++i)
                            {
                                string entityID = "EVENT_" + (i + 1 + tier * 6 < 10 ? "0" : "") + (i + 1 + tier * 6);
                                // The marker's referenced layout is cloned before registration,
                                // and the MARKER_EVENT_SELECTED child registered below is taken
                                // from the clone.
                                layout.GetSubLayout(entityID).CloneReferencedLayout();
                                CreateAnimatedEntity(layout.GetEntity(entityID), rect, containerEntry.Key);
                                Entity entity = layout.GetEntity(entityID);
                                List<Vertex> vertices = entity.GetVertices();
                                // The first marker decides for all six. If its first vertex is not
                                // at the x stored in nonAdjustedX for this screen, didNotAnimate
                                // becomes true and no marker is moved. The array index is the
                                // screen id minus the first road race screen id, so the eight
                                // screen ids must map onto 0 to 7.
                                if (i == 0)
                                {
                                    if (vertices[0].GetX() != nonAdjustedX[containerEntry.Key - LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EASY_SCREEN])
                                    {
                                        didNotAnimate = true;
                                    }
                                }

                                if (!didNotAnimate)
                                {
                                    // Moves the marker sideways and keeps its width and height.
                                    // The midpoint x is scaled by 533/480 and the vertices are
                                    // placed around it: x0 = 100 and x1 = 140 give xc = 120, which
                                    // becomes 133.25, so the vertices move to 113.25 and 153.25.
                                    // Afterwards the first vertex no longer equals the stored x,
                                    // so a later pass leaves the markers alone.
                                    float x0 = vertices[0].GetX();
                                    float y0 = vertices[0].GetY();
                                    float x1 = vertices[1].GetX();
                                    float y1 = vertices[1].GetY();
                                    float xc = (x0 + x1) / 2.0f;
                                    float yc = y0;

                                    float desiredX = xc * 533.0f / 480.0f;

                                    float desiredY = yc;

                                    vertices[0].SetXY(desiredX - (xc - x0), desiredY);
                                    vertices[1].SetXY(desiredX + (x1 - xc), desiredY + (y1 - y0));
                                }

                                CreateAnimatedEntity(layout.GetSubLayout(entityID).GetLayout().GetEntity("MARKER_EVENT_SELECTED"), rect, containerEntry.Key);
                            }

                            CreateAnimatedEntity(layout.GetEntity("EVENT_TITLE"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BTN_CAREER"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("EVENT_DESCRIPTION"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("UI_BACKGROUND_EVENT"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("EVENT_MAP"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("CLOUDS"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("CLOUDS2"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BG_HEADING"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("EVENT_TITLE"), rect, containerEntry.Key);

                            AddBottomRightPageButton("UI_BUTTON_EVENT_SELECT", "BTN_CAR", rect, containerEntry.Key);
                            AddBottomRightPageButton("UI_BUTTON_EVENT_SELECT", "BTN_OK", rect, containerEntry.Key);

                            // The tier strip is optional for each layout; its four buttons and
                            // LINE are registered only if it exists.
                            SubLayout subButton = layout.GetSubLayout("UI_BUTTON_TIER_SELECT");
                            if (subButton != null)
                            {
                                CreateAnimatedEntity(subButton.GetLayout().GetEntity("BTN_TIER_1"), rect, containerEntry.Key);
                                CreateAnimatedEntity(subButton.GetLayout().GetEntity("BTN_TIER_2"), rect, containerEntry.Key);
                                CreateAnimatedEntity(subButton.GetLayout().GetEntity("BTN_TIER_3"), rect, containerEntry.Key);
                                CreateAnimatedEntity(subButton.GetLayout().GetEntity("BTN_TIER_4"), rect, containerEntry.Key);
                                CreateAnimatedEntity(subButton.GetLayout().GetEntity("LINE"), rect, containerEntry.Key);
                            }

                            // The six star entities of the description panel, one for one star,
                            // two for two and three for three.
                            CreateAnimatedEntity(layout.GetEntity("STAR_1"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("STAR_2A"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("STAR_2B"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("STAR_3A"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("STAR_3B"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("STAR_3C"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("EVENT_DESCRIPTION_LOCKED"), rect, containerEntry.Key);
                        }
                        break;

                    case LayoutLayerFactory.EVENT_SELECT_20_INFO_SCREEN:
                        {
                            // Info screen: map, clouds, the three star requirement texts and their
                            // icons, the condition and environment texts, the section backgrounds,
                            // and the play button of the autolog sublayout.
                            CreateAnimatedEntity(layout.GetEntity("EVENT_MAP"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("CLOUDS"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("CLOUDS2"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("STAR_UNLOCK_1"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("STAR_UNLOCK_2"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("STAR_UNLOCK_3"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("ICON_STAR_1"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("ICON_STAR_2A"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("ICON_STAR_2B"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("ICON_STAR_3A"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("ICON_STAR_3B"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("ICON_STAR_3C"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("CONDITIONS"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("ENVIRONMENT"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("TXT_CONDITIONS"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("TXT_ENVIRONMENT"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("EVENT_DECRIPTION"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BG_SECTION_1"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("BG_SECTION_2"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("EVENT"), rect, containerEntry.Key);
                            CreateAnimatedEntity(layout.GetEntity("TXT_EVENT"), rect, containerEntry.Key);

                            string sublayout = "UI_BUTTON_AUTOLOG_PRERACE";
                            AddBottomRightPageButton(sublayout, "BTN_OK", rect, containerEntry.Key);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Sets up the entry or exit animation for the current screen's entities. It serves both
        /// directions: the state decides whether entities come in from a side or leave toward it,
        /// and the stagger order is reversed on the way out. It also takes the cloud entities from
        /// the current layout, which UpdateCloudPosition then uses every frame.
        /// </summary>
        protected override void InitializeAnimations()
        {
            base.InitializeAnimations();

            ScreenState state = (ScreenState)GetCurrentScreenState();

            TransitionType transitionType = TransitionType.FROM_BOTTOM;
            TransitionFlags transitionFlags = TransitionFlags.ALPHA_FADEIN;

            bool isEnteringScreen = true;

            Layout layout = GetCurrentLayout();

            InitializeCommonAnimations(isEnteringScreen, state, 1.5f);

            // Delays step by 0.15. On entry, with a first delay d, the second to seventh delays
            // run from d + 0.15 up to d + 0.9. delayEigth defaults to d.
            float delayFirst = GetMinInitialDelay();
            float delaySecond = delayFirst + 0.15f;
            float delayThird = delaySecond + 0.15f;
            float delayFourth = delayThird + 0.15f;
            float delayFifth = delayFourth + 0.15f;
            float delaySixth = delayFifth + 0.15f;
            float delaySeventh = delaySixth + 0.15f;
            float delayEigth = delayFirst; // Default for first entry.

            // On exit the chain is rebuilt from the seventh back to the second. The seventh gets d
            // + 0.15 and the second d + 0.9, so whatever came in first leaves last; delayFirst and
            // delayEigth are unchanged.
            if (state == ScreenState.SCREENSTATE_TRANSITIONOUT)
            {
                transitionFlags = TransitionFlags.ALPHA_FADEOUT;
                transitionType = TransitionType.TO_BOTTOM;
                delaySeventh = delayFirst + 0.15f;
                delaySixth = delaySeventh + 0.15f;
                delayFifth = delaySixth + 0.15f;
                delayFourth = delayFifth + 0.15f;
                delayThird = delayFourth + 0.15f;
                delaySecond = delayThird + 0.15f;
            }

            // Reassigned here for the layout being animated, so UpdateCloudPosition works on the
            // clouds of this screen.
            m_Clouds = layout.GetEntity("CLOUDS");
            m_Clouds2 = layout.GetEntity("CLOUDS2");

            UpdateCloudPosition();

            switch (GetCurrentScreen())
            {
                case LayoutLayerFactory.TIER_SELECT_SCREEN:
                    {

                        // Tier n's buttons, event button and small markers share one delay, so
                        // each tier's row arrives together, starting with tier 1. The rank and
                        // bounty texts come from the other side at the first delay.
                        transitionType = TransitionType.FROM_RIGHT;
                        if (state == ScreenState.SCREENSTATE_TRANSITIONOUT)
                        {
                            transitionType = TransitionType.TO_RIGHT;
                        }
                        AnimateEntity(layout.GetEntity("BTN_TIER1"), transitionType, transitionFlags, delaySecond);
                        AnimateEntity(layout.GetEntity("BTN_TIER2"), transitionType, transitionFlags, delayThird);
                        AnimateEntity(layout.GetEntity("BTN_TIER3"), transitionType, transitionFlags, delayFourth);
                        AnimateEntity(layout.GetEntity("BTN_TIER4"), transitionType, transitionFlags, delayFifth);
                        AnimateEntity(layout.GetEntity("UI_BUTTON_EVENT_TIER1"), transitionType, transitionFlags, delaySecond);
                        AnimateEntity(layout.GetEntity("UI_BUTTON_EVENT_TIER2"), transitionType, transitionFlags, delayThird);
                        AnimateEntity(layout.GetEntity("UI_BUTTON_EVENT_TIER3"), transitionType, transitionFlags, delayFourth);
                        AnimateEntity(layout.GetEntity("UI_BUTTON_EVENT_TIER4"), transitionType, transitionFlags, delayFifth);
                        AnimateEntity(layout.GetEntity("BTN_T1_D1"), transitionType, transitionFlags, delaySecond);
                        AnimateEntity(layout.GetEntity("BTN_T1_D2"), transitionType, transitionFlags, delaySecond);
                        AnimateEntity(layout.GetEntity("BTN_T1_C1"), transitionType, transitionFlags, delaySecond);
                        AnimateEntity(layout.GetEntity("BTN_T1_C2"), transitionType, transitionFlags, delaySecond);
                        AnimateEntity(layout.GetEntity("BTN_T1_M1"), transitionType, transitionFlags, delaySecond);
                        AnimateEntity(layout.GetEntity("BTN_T1_M2"), transitionType, transitionFlags, delaySecond);
                        AnimateEntity(layout.GetEntity("BTN_T2_D1"), transitionType, transitionFlags, delayThird);
                        AnimateEntity(layout.GetEntity("BTN_T2_D2"), transitionType, transitionFlags, delayThird);
                        AnimateEntity(layout.GetEntity("BTN_T2_C1"), transitionType, transitionFlags, delayThird);
                        AnimateEntity(layout.GetEntity("BTN_T2_C2"), transitionType, transitionFlags, delayThird);
                        AnimateEntity(layout.GetEntity("BTN_T2_M1"), transitionType, transitionFlags, delayThird);
                        AnimateEntity(layout.GetEntity("BTN_T2_M2"), transitionType, transitionFlags, delayThird);
                        AnimateEntity(layout.GetEntity("BTN_T3_D1"), transitionType, transitionFlags, delayFourth);
                        AnimateEntity(layout.GetEntity("BTN_T3_D2"), transitionType, transitionFlags, delayFourth);
                        AnimateEntity(layout.GetEntity("BTN_T3_C1"), transitionType, transitionFlags, delayFourth);
                        AnimateEntity(layout.GetEntity("BTN_T3_C2"), transitionType, transitionFlags, delayFourth);
                        AnimateEntity(layout.GetEntity("BTN_T3_M1"), transitionType, transitionFlags, delayFourth);
                        AnimateEntity(layout.GetEntity("BTN_T3_M2"), transitionType, transitionFlags, delayFourth);
                        AnimateEntity(layout.GetEntity("BTN_T4_D1"), transitionType, transitionFlags, delayFifth);
                        AnimateEntity(layout.GetEntity("BTN_T4_D2"), transitionType, transitionFlags, delayFifth);
                        AnimateEntity(layout.GetEntity("BTN_T4_C1"), transitionType, transitionFlags, delayFifth);
                        AnimateEntity(layout.GetEntity("BTN_T4_C2"), transitionType, transitionFlags, delayFifth);
                        AnimateEntity(layout.GetEntity("BTN_T4_M1"), transitionType, transitionFlags, delayFifth);
                        AnimateEntity(layout.GetEntity("BTN_T4_M2"), transitionType, transitionFlags, delayFifth);

                        transitionType = TransitionType.FROM_LEFT;
                        if (state == ScreenState.SCREENSTATE_TRANSITIONOUT)
                        {
                            transitionType = TransitionType.TO_LEFT;
                        }
                        AnimateEntity(layout.GetEntity("TXT_NEXT"), transitionType, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("TXT_CURRENT"), transitionType, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("PROGRESS_NEXT"), transitionType, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("PROGRESS_CURRENT"), transitionType, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("BAR_PROGRESS"), transitionType, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("RANK"), transitionType, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("CAREER"), transitionType, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("TXT_CAREER"), transitionType, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("TXT_RANK"), transitionType, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("TXT_BOUNTY"), transitionType, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("CLOUDS"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);
                        break;
                    }
                // Event-select screens: the description, background, stars and locked text use the
                // default bottom transition at the first delay.
                case LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EASY_SCREEN:
                case LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_MEDIUM_SCREEN:
                case LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_HARD_SCREEN:
                case LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EXPERT_SCREEN:
                case LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_EASY_SCREEN:
                case LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_MEDIUM_SCREEN:
                case LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_HARD_SCREEN:
                case LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_EXPERT_SCREEN:
                    {
                        AnimateEntity(layout.GetEntity("EVENT_DESCRIPTION"), transitionType, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("UI_BACKGROUND_EVENT"), transitionType, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("STAR_1"), transitionType, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("STAR_2A"), transitionType, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("STAR_2B"), transitionType, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("STAR_3A"), transitionType, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("STAR_3B"), transitionType, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("STAR_3C"), transitionType, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("EVENT_DESCRIPTION_LOCKED"), transitionType, transitionFlags, delayFirst);

                        transitionType = TransitionType.FROM_RIGHT;
                        if (state == ScreenState.SCREENSTATE_TRANSITIONOUT)
                        {
                            transitionType = TransitionType.TO_RIGHT;
                        }

                        // The tier strip, heading, title and career button slide unless the layer
                        // is entering from another event-select screen or leaving for a different
                        // one. A dialog transition or a pending career swap makes them slide
                        // anyway. Otherwise they are shown with no transition, so they stay in
                        // place while the rest of the screen changes.
                        SubLayout subLayout = layout.GetSubLayout("UI_BUTTON_TIER_SELECT");
                        if (subLayout != null)
                        {
                            if (((!IsEventSelectScreen(LayoutLayerFactory.GetInstance().GetPreviousScreen()) ||
                                 GetCurrentScreenState() != (int)ScreenState.SCREENSTATE_TRANSITIONIN) &&
                                (!IsEventSelectScreen(GetNextScreen()) ||
                                 GetNextScreen() == GetCurrentScreen()))
                                || IsDialogTransition() || m_SwappedCareer)
                            {
                                AnimateEntity(subLayout.GetLayout().GetEntity("BTN_TIER_1"), transitionType, transitionFlags, delaySecond);
                                AnimateEntity(subLayout.GetLayout().GetEntity("BTN_TIER_2"), transitionType, transitionFlags, delayThird);
                                AnimateEntity(subLayout.GetLayout().GetEntity("BTN_TIER_3"), transitionType, transitionFlags, delayFourth);
                                AnimateEntity(subLayout.GetLayout().GetEntity("BTN_TIER_4"), transitionType, transitionFlags, delayFifth);
                                AnimateEntity(subLayout.GetLayout().GetEntity("LINE"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFifth);

                                transitionType = TransitionType.FROM_LEFT;
                                if (state == ScreenState.SCREENSTATE_TRANSITIONOUT)
                                {
                                    transitionType = TransitionType.TO_LEFT;
                                }
                                AnimateEntity(layout.GetEntity("BG_HEADING"), transitionType, transitionFlags, delayFirst);
                                AnimateEntity(layout.GetEntity("EVENT_TITLE"), transitionType, transitionFlags, delayFirst);
                                AnimateEntity(layout.GetEntity("BTN_CAREER"), transitionType, transitionFlags, delayFirst);
                            }
                            else
                            {
                                AnimateEntity(subLayout.GetLayout().GetEntity("BTN_TIER_1"), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.TRANSITIONFLAG_NONE, delaySecond);
                                AnimateEntity(subLayout.GetLayout().GetEntity("BTN_TIER_2"), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.TRANSITIONFLAG_NONE, delayThird);
                                AnimateEntity(subLayout.GetLayout().GetEntity("BTN_TIER_3"), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.TRANSITIONFLAG_NONE, delayFourth);
                                AnimateEntity(subLayout.GetLayout().GetEntity("BTN_TIER_4"), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.TRANSITIONFLAG_NONE, delayFifth);
                                AnimateEntity(subLayout.GetLayout().GetEntity("LINE"), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.TRANSITIONFLAG_NONE, delayFifth);

                                AnimateEntity(layout.GetEntity("BG_HEADING"), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.TRANSITIONFLAG_NONE, delayFirst);
                                AnimateEntity(layout.GetEntity("EVENT_TITLE"), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.TRANSITIONFLAG_NONE, delayFirst);
                                AnimateEntity(layout.GetEntity("BTN_CAREER"), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.TRANSITIONFLAG_NONE, delayFirst);
                            }
                        }

                        // Leaving for any screen but the overview collapses the stagger: every
                        // marker uses the first delay, and the map and clouds follow 0.15 later.
                        if (state == ScreenState.SCREENSTATE_TRANSITIONOUT && GetNextScreen() != LayoutLayerFactory.TIER_SELECT_SCREEN)
                        {
                            delayEigth = delayFirst + 0.15f;
                            delayFourth = delayThird = delaySixth = delayFifth = delayFirst;
                            delaySecond = delayFirst;
                            delaySeventh = delayFirst;
                        }

                        // By operator precedence this reads: entering from a screen that is not
                        // event-select, not a dialog and not the info screen; or leaving for a
                        // screen that is neither event-select nor the info screen; or a dialog
                        // transition. In those cases the map is held at the current tier's offset
                        // and fades with the clouds instead of sliding.
                        if ((!IsEventSelectScreen(LayoutLayerFactory.GetInstance().GetPreviousScreen()) &&
                             !IsDialogScreen(LayoutLayerFactory.GetInstance().GetPreviousScreen()) &&
                             LayoutLayerFactory.GetInstance().GetPreviousScreen() != LayoutLayerFactory.EVENT_SELECT_20_INFO_SCREEN &&
                            (state == ScreenState.SCREENSTATE_TRANSITIONIN) ||
                            ((!IsEventSelectScreen(GetNextScreen()) &&
                             GetNextScreen() != LayoutLayerFactory.EVENT_SELECT_20_INFO_SCREEN &&
                             (state == ScreenState.SCREENSTATE_TRANSITIONOUT)) ||
                             IsDialogTransition())))
                        {
                            // The same value serves as both the start and the end target, so the
                            // map does not travel.
                            float startYOffset = GetEventMapAnchorYOffset(m_TierSelected);
                            m_Layouts[GetCurrentScreen()].GetAnimatedEntity(layout.GetEntity("EVENT_MAP")).SetTargetPosition(0.0f, startYOffset, 0.0f, startYOffset, InterpolationType.INTERP_Smooth);
                            AnimateEntity(layout.GetEntity("EVENT_MAP"), TransitionType.TO_POSITION, transitionFlags, delayEigth);
                            AnimateEntity(layout.GetEntity("CLOUDS"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayEigth);
                            AnimateEntity(layout.GetEntity("CLOUDS2"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayEigth);
                            UpdateCloudPosition();
                        }
                        else if (IsEventSelectScreen(GetNextScreen()))
                        {
                            float startYOffset = GetEventMapAnchorYOffset(m_TierSelected);
                            float endYOffset = GetEventMapAnchorYOffset(m_PreviousTierSelected);

                            if (state == ScreenState.SCREENSTATE_TRANSITIONOUT)
                            {
                                m_Layouts[GetCurrentScreen()].GetAnimatedEntity(layout.GetEntity("EVENT_MAP")).SetTargetPosition(0.0f, endYOffset, 0.0f, startYOffset, InterpolationType.INTERP_Smooth);
                            }
                            else if (state == ScreenState.SCREENSTATE_TRANSITIONIN)
                            {
                                m_Layouts[GetCurrentScreen()].GetAnimatedEntity(layout.GetEntity("EVENT_MAP")).SetTargetPosition(0.0f, startYOffset, 0.0f, startYOffset, InterpolationType.INTERP_Smooth);
                            }
                            AnimateEntity(layout.GetEntity("EVENT_MAP"), TransitionType.TO_POSITION, TransitionFlags.TRANSITIONFLAG_NONE, delayEigth);
                            AnimateEntity(layout.GetEntity("CLOUDS"), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.TRANSITIONFLAG_NONE, delayEigth);
                            AnimateEntity(layout.GetEntity("CLOUDS2"), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.TRANSITIONFLAG_NONE, delayEigth);
                            UpdateCloudPosition();
                        }

                        // In a locked tier, unless everything is cheat-unlocked, the play, car and
                        // line entities are sent at once to target position 1, 0, with no fade.
                        if (!Cheats.EverythingUnlocked() && !Application.GetApplication().GetProgressionManager().IsTierUnlocked(m_TierIDs[GetTierFromEventSelectScreen(GetCurrentScreen())]))
                        {
                            if (layout.GetSubLayout("UI_BUTTON_EVENT_SELECT") != null)
                            {
                                m_Layouts[GetCurrentScreen()].GetAnimatedEntity(layout.GetSubLayout("UI_BUTTON_EVENT_SELECT").GetLayout().GetEntity("BTN_OK")).SetTargetPosition(1.0f, 0.0f, 1.0f, 0.0f, InterpolationType.INTERP_Smooth);
                                AnimateEntity(layout.GetSubLayout("UI_BUTTON_EVENT_SELECT").GetLayout().GetEntity("BTN_OK"), TransitionType.TO_POSITION, TransitionFlags.TRANSITIONFLAG_NONE, 0);

                                m_Layouts[GetCurrentScreen()].GetAnimatedEntity(layout.GetSubLayout("UI_BUTTON_EVENT_SELECT").GetLayout().GetEntity("BTN_CAR")).SetTargetPosition(1.0f, 0.0f, 1.0f, 0.0f, InterpolationType.INTERP_Smooth);
                                AnimateEntity(layout.GetSubLayout("UI_BUTTON_EVENT_SELECT").GetLayout().GetEntity("BTN_CAR"), TransitionType.TO_POSITION, TransitionFlags.TRANSITIONFLAG_NONE, 0);

                                m_Layouts[GetCurrentScreen()].GetAnimatedEntity(layout.GetSubLayout("UI_BUTTON_EVENT_SELECT").GetLayout().GetEntity("LINE")).SetTargetPosition(1.0f, 0.0f, 1.0f, 0.0f, InterpolationType.INTERP_Smooth);
                                AnimateEntity(layout.GetSubLayout("UI_BUTTON_EVENT_SELECT").GetLayout().GetEntity("LINE"), TransitionType.TO_POSITION, TransitionFlags.TRANSITIONFLAG_NONE, 0);
                            }
                        }

                        transitionType = TransitionType.FROM_TOP;
                        if (state == ScreenState.SCREENSTATE_TRANSITIONOUT)
                        {
                            transitionType = TransitionType.TO_TOP;
                        }

                        // The six markers drop in from the top one delay step apart: event 1 at
                        // the second delay through event 6 at the seventh.
                        int tier = GetTierFromEventSelectScreen(GetCurrentScreen());
                        for (int i = 0; i < 6; ++i)
                        {
                            string entityID = "EVENT_" + (i + 1 + tier * 6 < 10 ? "0" : "") + (i + 1 + tier * 6);

                            float transitionStart = 0.0f;
                            switch (i)
                            {
                                case 0:
                                    transitionStart = delaySecond;
                                    break;
                                case 1:
                                    transitionStart = delayThird;
                                    break;
                                case 2:
                                    transitionStart = delayFourth;
                                    break;
                                case 3:
                                    transitionStart = delayFifth;
                                    break;
                                case 4:
                                    transitionStart = delaySixth;
                                    break;
                                case 5:
                                    transitionStart = delaySeventh;
                                    break;
                            }
                            AnimateEntity(layout.GetEntity(entityID), transitionType, transitionFlags, transitionStart);
                        }
                        break;
                    }
                // Info screen: the texts and stars fade without moving, all at the first delay.
                case LayoutLayerFactory.EVENT_SELECT_20_INFO_SCREEN:
                    {
                        AnimateEntity(layout.GetEntity("STAR_UNLOCK_1"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("STAR_UNLOCK_2"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("STAR_UNLOCK_3"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("ICON_STAR_1"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("ICON_STAR_2A"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("ICON_STAR_2B"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("ICON_STAR_3A"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("ICON_STAR_3B"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("ICON_STAR_3C"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("CONDITIONS"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("ENVIRONMENT"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("TXT_CONDITIONS"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("TXT_ENVIRONMENT"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("EVENT_DECRIPTION"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("BG_SECTION_1"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("BG_SECTION_2"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("EVENT"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);
                        AnimateEntity(layout.GetEntity("TXT_EVENT"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delayFirst);

                        // Moving between the info screen and an event-select screen swaps the map
                        // and cloud fade for ALPHA_ONE, unless the next screen is one of the three
                        // listed menu screens.
                        if (GetNextScreen() != LayoutLayerFactory.TIER_SELECT_20_COP_CAREER_SCREEN &&
                            GetNextScreen() != LayoutLayerFactory.MM_1_CAREER_MENU_SCREEN &&
                            GetNextScreen() != LayoutLayerFactory.MM_5_MAIN_MENU_SCREEN)
                        {
                            if (IsEventSelectScreen(LayoutLayerFactory.GetInstance().GetPreviousScreen()) ||
                                IsEventSelectScreen(GetNextScreen()))
                            {
                                transitionFlags = TransitionFlags.ALPHA_ONE;
                            }
                        }

                        float startYOffset = GetEventMapAnchorYOffset(m_TierSelected);
                        // The map is held at the current tier's offset and starts at once, with
                        // the clouds following it.
                        m_Layouts[GetCurrentScreen()].GetAnimatedEntity(layout.GetEntity("EVENT_MAP")).SetTargetPosition(0.0f, startYOffset, 0.0f, startYOffset, InterpolationType.INTERP_Smooth);
                        AnimateEntity(layout.GetEntity("EVENT_MAP"), TransitionType.TO_POSITION, transitionFlags, 0.0f);
                        AnimateEntity(layout.GetEntity("CLOUDS"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, 0.0f);
                        AnimateEntity(layout.GetEntity("CLOUDS2"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, 0.0f);
                        UpdateCloudPosition();

                        // A locked event's play button is sent at once to target position 1, 1.
                        // m_EventSelected must be a valid index here.
                        if (!Application.GetApplication().GetProgressionManager().IsEventUnlocked(m_EventIDs[m_EventSelected]) && !Cheats.EverythingUnlocked())
                        {
                            Entity ok_entity = GetCurrentLayout().GetEntity("BTN_OK");

                            if (ok_entity != null)
                            {
                                m_Layouts[GetCurrentScreen()].GetAnimatedEntity(ok_entity).SetTargetPosition(1.0f, 1.0f, 1.0f, 1.0f, InterpolationType.INTERP_SmoothIn);
                                AnimateEntity(ok_entity, TransitionType.TO_POSITION, TransitionFlags.TRANSITIONFLAG_NONE, 0.0f);
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Queues tip popups once the screen has fully entered, each only when its ShouldCheck
        /// allows. On event-select screens these are a career-complete tip when exactly one of the
        /// two careers is complete, the first-play tip of the current career, and the event-select
        /// tip. The grind tip can be queued on any screen.
        /// </summary>
        protected override void OnFinishedTransitionIn()
        {
            bool copFinished = Application.GetApplication().GetProgressionManager().IsCareerComplete(CareerType.CareerType_Cop);
            bool racerFinished = Application.GetApplication().GetProgressionManager().IsCareerComplete(CareerType.CareerType_Racer);

            if (IsEventSelectScreen(GetCurrentScreen()))
            {
                if (copFinished && !racerFinished)
                {
                    if (PopUpTipManager.GetInstance().copCareerComplete.ShouldCheck())
                        PopUpTipManager.GetInstance().copCareerComplete.Enqueue();
                }
                else if (racerFinished && !copFinished)
                {
                    if (PopUpTipManager.GetInstance().racerCareerComplete.ShouldCheck())
                        PopUpTipManager.GetInstance().racerCareerComplete.Enqueue();
                }

                if (m_IsCop)
                {
                    if (PopUpTipManager.GetInstance().copFirstPlay.ShouldCheck())
                        PopUpTipManager.GetInstance().copFirstPlay.Enqueue();
                }
                else
                {
                    if (PopUpTipManager.GetInstance().racerFirstPlay.ShouldCheck())
                        PopUpTipManager.GetInstance().racerFirstPlay.Enqueue();
                }

                if (PopUpTipManager.GetInstance().eventSelectScreen.ShouldCheck())
                    PopUpTipManager.GetInstance().eventSelectScreen.Enqueue();
            }

            // Grind tip: no new unlocks came with this layer, no unlocked unrated event remains in
            // m_EventIDs, the shown tier is the highest unlocked one, and it is not the last tier.
            // On the overview m_TierSelected is -1, so there it matches only when no tier is
            // unlocked.
            if (!m_HasUnlocks && FindFirstUnratedEvent() == -1 && GetHighestUnlockedTier() == m_TierSelected && m_TierSelected != m_TierIDs.Count - 1)
            {
                if (PopUpTipManager.GetInstance().grind.ShouldCheck())
                    PopUpTipManager.GetInstance().grind.Enqueue();
            }
        }

        /// <summary>
        /// Left empty, so the base layer's own clearing of animated entities is not run through
        /// this call.
        /// </summary>
        protected override void ClearAnimatedEntities()
        {
        }

        /// <summary>
        /// From an event-select screen the unfinished-event flag is cleared and saved before going
        /// to the career menu. From the info screen it returns to the base layer's back screen.
        /// Always returns true.
        /// </summary>
        bool OnBackPressed()
        {
            if (IsEventSelectScreen(GetCurrentScreen()))
            {
                Application.GetApplication().GetProgressionManager().SetHasUnfinishedEvent(false);
                Application.GetApplication().GetSaveGame().Save();

                TransitionToScreen(LayoutLayerFactory.MM_1_CAREER_MENU_SCREEN);
            }
            else
            {
                TransitionToScreen(GetBackButtonScreen());
            }
            return true;
        }

        /// <summary>
        /// On event-select screens this clears the flag and saves, as Back does. It then posts the
        /// main-menu event before switching to the main menu screen. Always returns true.
        /// </summary>
        bool OnHomePressed()
        {
            if (IsEventSelectScreen(GetCurrentScreen()))
            {
                Application.GetApplication().GetProgressionManager().SetHasUnfinishedEvent(false);
                Application.GetApplication().GetSaveGame().Save();
            }

            LayoutLayerFactory.GetInstance().PostEvent(new TransitionToMainMenuEvent());
            TransitionToScreen(LayoutLayerFactory.MM_5_MAIN_MENU_SCREEN);
            return true;
        }

        /// <summary>
        /// Switches to another tier's event-select screen; an index equal to the current tier or
        /// outside m_TierIDs causes no switch. Pending event reveals are dropped because their
        /// animated entities belong to the old screen's layout. The old tier is kept for the map
        /// movement, and the new tier is stored in the progression manager before its race ids are
        /// reloaded.
        /// </summary>
        bool OnTierPressed(int tierIndex)
        {
            if (tierIndex != m_TierSelected && tierIndex >= 0 && tierIndex < m_TierIDs.Count)
            {
                ProgressionManager progressionManager = Application.GetApplication().GetProgressionManager();

                m_EventUnlockAnimations.Clear();

                m_PreviousTierSelected = m_TierSelected;
                m_TierSelected = tierIndex;

                CareerType selectedCareerType = progressionManager.GetSelectedCareer();

                progressionManager.SetSelectedTierID(m_TierIDs[tierIndex], selectedCareerType);
                GameDescriptionComponent gameDescriptionComponent = Application.GetApplication().GetGameDescription();
                m_EventIDs = gameDescriptionComponent.GetCareerDescription(progressionManager.GetSelectedCareer()).GetTierDescription(m_TierIDs[tierIndex]).GetRaceIDs();

                // The target screen comes from MainMenuLayer for the new tier and the current
                // career.
                TransitionToScreen(MainMenuLayer.GetEventSelectScreen(m_TierSelected, progressionManager.GetSelectedCareer()));

                string soundName = m_IsCop ? "ui/unique/select_tier/cop" : "ui/unique/select_tier/racer";

                new Sound(soundName, new bullet.btVector3(), true);
            }

            // Reached after a switch, where m_TierSelected now equals tierIndex, and when the
            // current tier is pressed again. Either way the tier's button is drawn selected, with
            // its tier icon or with ICON_LOCKED when the tier is locked.
            if (tierIndex == m_TierSelected)
            {
                string[] tierHandles = { "BTN_TIER_1", "BTN_TIER_2", "BTN_TIER_3", "BTN_TIER_4" };
                string tierNumber = tierHandles[tierIndex].Substring(4);
                string iconID = "ICON_" + tierNumber;

                if (Application.GetApplication().GetProgressionManager().IsTierUnlocked(m_TierIDs[tierIndex]))
                {
                    SetButtonSelected("UI_BUTTON_TIER_SELECT", tierHandles[tierIndex], iconID, true);
                }
                else
                {
                    SetButtonSelected("UI_BUTTON_TIER_SELECT", tierHandles[tierIndex], "ICON_LOCKED", true);
                }
            }
            return true;
        }

        /// <summary>
        /// Selects an event of the current tier. The press is ignored while any layout button is
        /// animating, when the event is already selected, or when the index is outside m_EventIDs.
        /// It is also ignored in a locked tier unless cheats unlock everything. A locked event in
        /// an unlocked tier is still selected, with the locked sound and a tip.
        /// </summary>
        bool OnEventPressed(int eventIndex)
        {
            ProgressionManager progressionManager = Application.GetApplication().GetProgressionManager();
            List<LayoutButton> Layoutbuttons = GetLayoutButtons();
            bool animating = false;
            foreach (LayoutButton b in Layoutbuttons)
            {
                if (b.IsAnimating())
                {
                    animating = true;
                }
            }
            if (!animating && m_EventSelected != eventIndex && eventIndex >= 0 && eventIndex < m_EventIDs.Count)
            {
                if (progressionManager.IsTierUnlocked(m_TierIDs[m_TierSelected]) || Cheats.EverythingUnlocked())
                {
                    // The choice is written to the progression manager before the markers are
                    // redrawn.
                    m_EventSelected = eventIndex;
                    progressionManager.SetSelectedEventID(m_EventIDs[eventIndex]);

                    if (progressionManager.IsEventUnlocked(m_EventIDs[eventIndex]))
                    {
                        new Sound(SoundLoader.GetUISoundSelect(), new bullet.btVector3(), true);
                    }
                    else
                    {
                        new Sound(SoundLoader.GetUISoundLocked(), new bullet.btVector3(), true);

                        if (PopUpTipManager.GetInstance().tierSelectScreenTappedLockedEvent.ShouldCheck())
                            PopUpTipManager.GetInstance().tierSelectScreenTappedLockedEvent.Enqueue();
                    }

                    // Redraws all six markers, so the old one is deselected. The marker at
                    // eventIndex also rewrites the description text.
                    for (int i = 0; i < 6; ++i)
                    {
                        string eventEntityID = "EVENT_" + (i + 1 + m_TierSelected * 6 < 10 ? "0" : "") + (i + 1 + m_TierSelected * 6);
                        UpdateMarkerSelected(eventEntityID, eventIndex == i);
                    }
                }
            }
            return true;
        }

        bool OnEventInfoPressed()
        {
            if (m_TierSelected >= 0 && m_TierSelected < m_TierIDs.Count &&
                m_EventSelected >= 0 && m_EventSelected < m_EventIDs.Count)
            {
                TransitionToScreen(LayoutLayerFactory.EVENT_SELECT_20_INFO_SCREEN);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Toggles between the cop and racer careers from an event-select screen and reloads the
        /// new career's tier ids. The current screen's tier is kept unless it lies above the new
        /// career's highest unlocked tier, in which case it drops to that tier. If no tier is
        /// unlocked the index becomes -1, and the stored tier and race ids are left as they were.
        /// </summary>
        bool OnCareerPressed()
        {
            m_IsCop = !m_IsCop;
            m_PreviousTierSelected = m_TierSelected;

            CareerType career;
            if (m_IsCop)
            {
                career = CareerType.CareerType_Cop;
            }
            else
            {
                career = CareerType.CareerType_Racer;
            }

            Application.GetApplication().GetProgressionManager().SetSelectedCareer(career);
            ProgressionManager progressionManager = Application.GetApplication().GetProgressionManager();

            GameDescriptionComponent gameDescriptionComponent = Application.GetApplication().GetGameDescription();
            m_TierIDs = gameDescriptionComponent.GetCareerDescription(career).GetTierIDs();

            if (IsEventSelectScreen(GetCurrentScreen()))
            {
                m_TierSelected = GetTierFromEventSelectScreen(GetCurrentScreen());

                int highestUnlockedTierIndex = GetHighestUnlockedTier();
                if (m_TierSelected > highestUnlockedTierIndex)
                {
                    m_TierSelected = highestUnlockedTierIndex;
                }

                if (m_TierSelected >= 0 && m_TierSelected < m_TierIDs.Count)
                {
                    progressionManager.SetSelectedTierID(m_TierIDs[m_TierSelected], career);
                    m_EventIDs = gameDescriptionComponent.GetCareerDescription(progressionManager.GetSelectedCareer()).GetTierDescription(m_TierIDs[m_TierSelected]).GetRaceIDs();
                }
            }

            // Set before the switch, so the tier strip slides and UpdateTierButtonSelection leaves
            // the buttons alone until the new screen initialises.
            m_SwappedCareer = true;

            TransitionToScreen(MainMenuLayer.GetEventSelectScreen(m_TierSelected, progressionManager.GetSelectedCareer()));

            string soundName = m_IsCop ? "ui/unique/select_tier/cop" : "ui/unique/select_tier/racer";

            new Sound(soundName, new bullet.btVector3(), true);

            return true;
        }
        #region Initializing UI
        #region Tier Select Screen
        /// <summary>
        /// Fills the overview: career and rank texts, the bounty figures and bar target, the 24
        /// small markers and the four tier buttons. m_TierSelected becomes -1 here.
        /// m_NewEventRatings is emptied, so the first-completion check in InitializeEventSelect
        /// will not act after this.
        /// </summary>
        void InitializeTierSelect()
        {
            m_NewEventRatings.Clear();
            m_TierSelected = -1;

            GameDescriptionComponent gameDescriptionComponent = Application.GetApplication().GetGameDescription();
            CareerType careerType = Application.GetApplication().GetProgressionManager().GetSelectedCareer();

            float currentBounty = Application.GetApplication().GetProgressionManager().GetCareerPoints(careerType);
            // The current and next ranks are looked up from the bounty truncated to an int.
            RankDescriptionComponent current = gameDescriptionComponent.GetCurrentRank(careerType, (int)currentBounty);
            RankDescriptionComponent next = gameDescriptionComponent.GetNextRank(careerType, (int)currentBounty);

            string careerTypeText = null;
            if (careerType == CareerType.CareerType_Cop)
            {
                careerTypeText = "UI_COP";
            }
            else if (careerType == CareerType.CareerType_Racer)
            {
                careerTypeText = "UI_RACER";
            }

            GetCurrentLayout().SetMutableText("CAREER", TextManager.GetInstance().GetString(careerTypeText));
            GetCurrentLayout().SetMutableText("RANK", TextManager.GetInstance().GetString(current.GetRankTitle()));

            GetCurrentLayout().SetMutableText("PROGRESS_CURRENT", LocaleUtilities.GetBountyString((int)currentBounty));

            if (next != null)
            {
                // Fraction of the way from the current rank to the next, computed in floating
                // point because currentBounty is a float. Example: current rank at 1000, next at
                // 3000 and a bounty of 2000 give (2000 - 1000) / (3000 - 1000) = 0.5.
                float rankProgress = (currentBounty - current.GetCareerPointsRequired()) / (next.GetCareerPointsRequired() - current.GetCareerPointsRequired());

                // Update Rank Progress Bar.
                GetCurrentLayout().SetMutableText("PROGRESS_NEXT", LocaleUtilities.GetBountyString(next.GetCareerPointsRequired()));
                m_RankBarValue.SetTargetValue(rankProgress, 500, InterpolationType.INTERP_Smooth);
            }
            else
            {
                // With no next rank the next figure is blank and the bar fills completely.
                GetCurrentLayout().SetMutableText("PROGRESS_NEXT", "");
                m_RankBarValue.SetTargetValue(1.0f, 500, InterpolationType.INTERP_Smooth);
            }
            // Update Event Markers.
            List<RaceDescriptionComponent> raceDescriptions = gameDescriptionComponent.GetRaceDescriptions(careerType);
            // Races are taken in career order, six per tier: index tier * 6 + k goes to that
            // tier's C1, C2, M1, M2, D1 and D2 markers in that order, so index 9 is BTN_T2_M2.
            // With fewer than 24 races no marker is set.
            if (raceDescriptions.Count >= 24)
            {
                InitialiseSmallEventMarker("BTN_T1_C1", raceDescriptions[0]);
                InitialiseSmallEventMarker("BTN_T1_C2", raceDescriptions[1]);
                InitialiseSmallEventMarker("BTN_T1_M1", raceDescriptions[2]);
                InitialiseSmallEventMarker("BTN_T1_M2", raceDescriptions[3]);
                InitialiseSmallEventMarker("BTN_T1_D1", raceDescriptions[4]);
                InitialiseSmallEventMarker("BTN_T1_D2", raceDescriptions[5]);

                InitialiseSmallEventMarker("BTN_T2_C1", raceDescriptions[6]);
                InitialiseSmallEventMarker("BTN_T2_C2", raceDescriptions[7]);
                InitialiseSmallEventMarker("BTN_T2_M1", raceDescriptions[8]);
                InitialiseSmallEventMarker("BTN_T2_M2", raceDescriptions[9]);
                InitialiseSmallEventMarker("BTN_T2_D1", raceDescriptions[10]);
                InitialiseSmallEventMarker("BTN_T2_D2", raceDescriptions[11]);

                InitialiseSmallEventMarker("BTN_T3_C1", raceDescriptions[12]);
                InitialiseSmallEventMarker("BTN_T3_C2", raceDescriptions[13]);
                InitialiseSmallEventMarker("BTN_T3_M1", raceDescriptions[14]);
                InitialiseSmallEventMarker("BTN_T3_M2", raceDescriptions[15]);
                InitialiseSmallEventMarker("BTN_T3_D1", raceDescriptions[16]);
                InitialiseSmallEventMarker("BTN_T3_D2", raceDescriptions[17]);

                InitialiseSmallEventMarker("BTN_T4_C1", raceDescriptions[18]);
                InitialiseSmallEventMarker("BTN_T4_C2", raceDescriptions[19]);
                InitialiseSmallEventMarker("BTN_T4_M1", raceDescriptions[20]);
                InitialiseSmallEventMarker("BTN_T4_M2", raceDescriptions[21]);
                InitialiseSmallEventMarker("BTN_T4_D1", raceDescriptions[22]);
                InitialiseSmallEventMarker("BTN_T4_D2", raceDescriptions[23]);
            }

            // Initialize Tier Buttons.
            if (m_TierIDs.Count >= 4)
            {
                // Each tier button is bound to its sublayouts and unlock state; with fewer than
                // four tier ids the buttons are left unset.
                InitialiseTierButton(m_Tier1Button, "UI_BUTTON_EVENT_TIER1", "BTN_TIER1", m_TierIDs[0]);
                InitialiseTierButton(m_Tier2Button, "UI_BUTTON_EVENT_TIER2", "BTN_TIER2", m_TierIDs[1]);
                InitialiseTierButton(m_Tier3Button, "UI_BUTTON_EVENT_TIER3", "BTN_TIER3", m_TierIDs[2]);
                InitialiseTierButton(m_Tier4Button, "UI_BUTTON_EVENT_TIER4", "BTN_TIER4", m_TierIDs[3]);
            }

            UpdateTitle("UI_EVENTS");
        }
        #endregion


        #region Event Select Screen
        /// <summary>
        /// Fills an event-select screen and chooses the highlighted event. Markers are drawn from
        /// their unlock state, and events with a pending unlock are shown locked and queued for a
        /// reveal. The selection then comes from the first of these that gives an index: the
        /// unfinished event, the event being unlocked, the tier's stored selection, then the first
        /// unlocked unrated event. It ends by setting and saving the unfinished-event flag.
        /// </summary>
        void InitializeEventSelect()
        {
            // Starts with no selection; each fallback below runs only while it is still -1.
            m_EventSelected = -1;

            // Clearing the swap flag lets UpdateTierButtonSelection update the strip again on this
            // screen.
            m_SwappedCareer = false;
            m_TierSelected = GetTierFromEventSelectScreen(GetCurrentScreen());
            GetCurrentLayout().SetEntityVisible("STRING_AUTOLOG", false);
            int eventToBeUnlocked = -1;
            if (m_TierSelected >= 0 && m_TierSelected < m_TierIDs.Count)
            {
                InitialiseEventMap();

                GetCurrentLayout().SetEntityVisible("STAR_1", false);
                GetCurrentLayout().SetEntityVisible("STAR_2A", false);
                GetCurrentLayout().SetEntityVisible("STAR_2B", false);
                GetCurrentLayout().SetEntityVisible("STAR_3A", false);
                GetCurrentLayout().SetEntityVisible("STAR_3B", false);
                GetCurrentLayout().SetEntityVisible("STAR_3C", false);

                GameDescriptionComponent gameDescriptionComponent = Application.GetApplication().GetGameDescription();
                CareerType careerType = Application.GetApplication().GetProgressionManager().GetSelectedCareer();

                // Update Event Entities.
                if (m_EventIDs.Count >= 6)
                {
                    // Markers are updated only when the tier has at least six races; marker i
                    // shows race i of m_EventIDs.
                    for (int i = 0; i < 6; ++i)
                    {
                        string eventEntityID = "EVENT_" + (i + 1 + m_TierSelected * 6 < 10 ? "0" : "") + (i + 1 + m_TierSelected * 6);
                        RaceDescriptionComponent raceDescriptionComponent = gameDescriptionComponent.GetRaceDescription(careerType, m_TierIDs[m_TierSelected], m_EventIDs[i]);

                        bool unlockWillBeGiven = false;
                        bool eventUnlocked = Application.GetApplication().GetProgressionManager().IsEventUnlocked(raceDescriptionComponent.GetRaceID());

                        // An event found in m_EventUnlocks is drawn locked for now and queued for
                        // a reveal. Every matching event is queued, but only the first becomes
                        // eventToBeUnlocked, which serves as a selection fallback below.
                        foreach (UnlockInfo unlock in m_EventUnlocks)
                        {
                            if (unlock.GetID() == m_EventIDs[i])
                            {
                                eventUnlocked = false;
                                unlockWillBeGiven = true;

                                // Only allow 1 event to be unlocked.
                                if (eventToBeUnlocked != -1)
                                    break;

                                eventToBeUnlocked = i;
                                break;
                            }
                        }

                        InitialiseLargeEventMarker(eventEntityID, eventUnlocked, unlockWillBeGiven, raceDescriptionComponent);
                    }
                }

                // The title shows the tier's localized name.
                UpdateTitle(TextManager.GetInstance().GetString(gameDescriptionComponent.GetTierDescription(m_TierIDs[m_TierSelected]).GetTierName()));
            }

            string selectedEvent = "";

            // This lookup sits outside the range check above, so the screen's tier index must be
            // valid in m_TierIDs.
            bool isLocked = !Application.GetApplication().GetProgressionManager().IsTierUnlocked(m_TierIDs[m_TierSelected]);

            // The flag is set at the end of this method and cleared by Back and Home. When it is
            // set and the tier is unlocked, the stored event id is looked up in this tier;
            // raceIndex stays -1 if the id is not among its races.
            if (Application.GetApplication().GetProgressionManager().HasUnfinishedEvent())
            {
                if (!isLocked)
                {
                    selectedEvent = Application.GetApplication().GetProgressionManager().GetSelectedEventID();

                    int raceIndex = -1;

                    for (int i = 0; i < m_EventIDs.Count; ++i)
                    {
                        if (selectedEvent == m_EventIDs[i])
                        {
                            raceIndex = i;
                        }
                    }

                    // If the first new rating pair has an UNRATED key, the next unlocked unrated
                    // event around the stored one is chosen, forward first. Failing that, the
                    // stored event is used, and failing that, event 0. Any other key keeps the
                    // stored event.
                    if (m_NewEventRatings.Count > 0)
                    {
                        if (m_NewEventRatings[0].Key == sydaro.event_.Rating.Rating.UNRATED)
                        {
                            m_EventSelected = FindAutoSelectedEventAfterFirstTimeCompleted(raceIndex);

                            if (m_EventSelected == -1)
                            {
                                m_EventSelected = raceIndex;

                                if (m_EventSelected == -1)
                                {
                                    if (!isLocked)
                                    {
                                        m_EventSelected = 0;
                                    }
                                }
                            }
                        }
                        else
                        {
                            m_EventSelected = raceIndex;
                        }
                    }
                    else
                    {
                        m_EventSelected = raceIndex;
                    }
                }
            }

            // Next fallback: the first event being unlocked on this screen.
            if (m_EventSelected == -1 && eventToBeUnlocked != -1)
            {
                m_EventSelected = eventToBeUnlocked;
            }

            // Then the event the progression manager remembers for this tier, matched against
            // m_EventIDs. Locked tiers skip this step and the next, so they can end with nothing
            // selected.
            if (m_EventSelected == -1)
            {
                if (!isLocked)
                {
                    selectedEvent = Application.GetApplication().GetProgressionManager().GetSelectedEventIDInTier(m_TierIDs[m_TierSelected]);
                    for (int i = 0; i < m_EventIDs.Count; ++i)
                    {
                        if (selectedEvent == m_EventIDs[i])
                        {
                            m_EventSelected = i;
                        }
                    }
                }
            }

            if (m_EventSelected == -1)
            {
                if (!isLocked)
                {
                    m_EventSelected = FindFirstUnratedEvent();
                }
            }

            // Only a valid index is written back as the selected event.
            if (m_EventSelected >= 0 && m_EventSelected < m_EventIDs.Count)
            {
                Application.GetApplication().GetProgressionManager().SetSelectedEventID(m_EventIDs[m_EventSelected]);
            }

            GetCurrentLayout().SetMutableText("EVENT_DESCRIPTION", "");

            // Update Event Markers.
            if (m_EventUnlocks.Count == 0)
            {
                // While reveals are pending the markers are left to UpdateUnlockEvents, which
                // redraws the selection when the last reveal ends.
                for (int i = 0; i < 6; ++i)
                {
                    string eventEntityID = "EVENT_" + (i + 1 + m_TierSelected * 6 < 10 ? "0" : "") + (i + 1 + m_TierSelected * 6);
                    UpdateMarkerSelected(eventEntityID, m_EventSelected == i);
                }
            }

            // Refreshes the strip; this is also where reveals for newly unlocked tiers get queued.
            UpdateTierButtonSelection();

            // In a locked tier the locked description names the earlier tier and the rank needed,
            // and the stars are hidden. The tier argument is the zero-based index, which equals
            // the one-based number of the tier before: a locked third tier, index 2, passes 2. The
            // rank title comes from the tier's required rank id.
            if (isLocked)
            {
                string nextUnlockedTierIndex = Application.GetApplication().GetGameDescription().GetTierDescription(m_TierIDs[m_TierSelected]).GetRankRequiredToUnlockID();
                string event_description_text = Format_.Format(TextManager.GetInstance().GetString("UI_TIER_REQUIRED_PREVIOUS_TIER_AND_RANK"), m_TierSelected, TextManager.GetInstance().GetString(Application.GetApplication().GetGameDescription().GetRankDescription(nextUnlockedTierIndex).GetRankTitle()));
                GetCurrentLayout().SetMutableText("EVENT_DESCRIPTION_LOCKED", event_description_text);
                GetCurrentLayout().SetEntityVisible("EVENT_DESCRIPTION_LOCKED", true);
                GetCurrentLayout().SetEntityVisible("EVENT_DESCRIPTION", false);
                GetCurrentLayout().SetEntityVisible("STAR_1", !isLocked);
                GetCurrentLayout().SetEntityVisible("STAR_2A", !isLocked);
                GetCurrentLayout().SetEntityVisible("STAR_2B", !isLocked);
                GetCurrentLayout().SetEntityVisible("STAR_3A", !isLocked);
                GetCurrentLayout().SetEntityVisible("STAR_3B", !isLocked);
                GetCurrentLayout().SetEntityVisible("STAR_3C", !isLocked);
                if (PopUpTipManager.GetInstance().tierSelectScreenTappedLockedTier.ShouldCheck())
                    PopUpTipManager.GetInstance().tierSelectScreenTappedLockedTier.Enqueue();
            }

            string eventTitleText;
            if (m_IsCop)
            {
                eventTitleText = "UI_COP_EVENT";
            }
            else
            {
                eventTitleText = "UI_RACER_EVENT";
            }
            GetCurrentLayout().SetMutableText("EVENT_TITLE", TextManager.GetInstance().GetString(eventTitleText));
            // Marks the visit as unfinished and saves at once, so the flag is in the save from
            // here on.
            Application.GetApplication().GetProgressionManager().SetHasUnfinishedEvent(true);

            Application.GetApplication().GetSaveGame().Save();
        }
        #endregion

        /// <summary>
        /// Draws the four strip buttons as selected or not, with their tier icon or ICON_LOCKED. A
        /// tier that is unlocked but also listed in m_TierUnlocks is drawn locked. If no entry for
        /// its button is queued yet, it gets a reveal at 1.2 speed. While a career swap is pending
        /// the method returns on the first tier, before changing anything.
        /// </summary>
        void UpdateTierButtonSelection()
        {
            string[] tierHandles = { "BTN_TIER_1", "BTN_TIER_2", "BTN_TIER_3", "BTN_TIER_4" };
            for (int tier = 0; tier < 4; ++tier)
            {
                string buttonID = tierHandles[tier];
                string tierNumber = buttonID.Substring(4);
                string iconID = "ICON_" + tierNumber;

                bool unlockWillBeGiven = false;
                bool isTierUnlocked = Application.GetApplication().GetProgressionManager().IsTierUnlocked(m_TierIDs[tier]);
                if (isTierUnlocked && m_TierUnlocks.Count > 0)
                {
                    foreach (UnlockInfo unlock in m_TierUnlocks)
                    {
                        if (unlock.GetID() == m_TierIDs[tier])
                        {
                            isTierUnlocked = false;
                            unlockWillBeGiven = true;
                            break;
                        }
                    }
                }

                int selected = m_TierSelected;
                if (m_SwappedCareer)
                {
                    return;
                }

                if (isTierUnlocked)
                {
                    SetButtonSelected("UI_BUTTON_TIER_SELECT", buttonID, iconID, (tier == selected));
                }
                else
                {
                    SetButtonSelected("UI_BUTTON_TIER_SELECT", buttonID, "ICON_LOCKED", (tier == selected));

                    // This runs on every layout event, so checking the queued entries' handles
                    // keeps the queue to one entry per button.
                    foreach (EventUnlock eventUnlock in m_TierUnlockAnimations)
                    {
                        if (eventUnlock.markerId == buttonID)
                        {
                            unlockWillBeGiven = false;
                            break;                            
                        }
                    }

                    if (unlockWillBeGiven)
                    {
                        AnimatedEntity tierAnimatedEntity = m_Layouts[GetCurrentScreen()].GetAnimatedEntity(GetCurrentLayout().GetSubLayout(buttonID));
                        tierAnimatedEntity.SetAnimationSpeedScale(1.2f);
                        m_TierUnlockAnimations.Add(new EventUnlock(tierAnimatedEntity, buttonID, tier));
                    }
                }
            }
        }

        /// <summary>
        /// Places the map at the selected tier's vertical offset, with no horizontal offset.
        /// Without a stretching EVENT_MAP in the layout it does nothing.
        /// </summary>
        void InitialiseEventMap()
        {
            StretchingImageRegion mapRegion = GetCurrentLayout().GetEntity("EVENT_MAP") as StretchingImageRegion;

            if (mapRegion != null)
            {
                float startXOffset = 0.0f;
                mapRegion.SetAnchorOffset(startXOffset, GetEventMapAnchorYOffset(m_TierSelected));
            }
        }

        /// <summary>
        /// Returns the vertical anchor offset, as a fraction of the window height, that scrolls the
        /// map to a tier. The overflow beyond the window is split into three steps for tiers 0 to
        /// 3. Example: a window of 480 and a map of 1440 give 960 of overflow, 320 per tier; tier 2
        /// gives -(2 * 320 / 480) = -1.333, nudged by +0.01 to -1.323. Tier 0 and a missing map
        /// give 0.
        /// </summary>
        float GetEventMapAnchorYOffset(int tierIndex)
        {
            float eventMapAnchorYOffset = 0.0f;

            StretchingImageRegion mapRegion = GetCurrentLayout().GetEntity("EVENT_MAP") as StretchingImageRegion;

            if (mapRegion != null)
            {
                float windowHeight = Application.GetApplication().GetM3GView().GetHeight();

                float normalAnchorOffsetX = mapRegion.GetAnchorOffsetX();
                float normalAnchorOffsetY = mapRegion.GetAnchorOffsetY();

                // The height is measured with the anchor offset cleared, so it does not depend on
                // where the map sits now; the old offset is restored right after.
                mapRegion.SetAnchorOffset(0.0f, 0.0f);
                float pixelOffset = mapRegion.GetHeight(0, windowHeight) - windowHeight;

                mapRegion.SetAnchorOffset(normalAnchorOffsetX, normalAnchorOffsetY);

                float pixelsPerTier = pixelOffset / 3;
                eventMapAnchorYOffset = -((float)tierIndex * pixelsPerTier / windowHeight);

                if (eventMapAnchorYOffset != 0)
                    eventMapAnchorYOffset += 0.01f;
            }

            return eventMapAnchorYOffset;
        }

        void SetEntityOffset(String entityID, float anchorOffsetX, float anchorOffsetY)
        {
            if (GetCurrentLayout().GetEntity(entityID) != null)
            {
                GetCurrentLayout().GetEntity(entityID).SetAnchorOffset(anchorOffsetX, anchorOffsetY);
            }
        }

        #region Initialise Event Select Screen
        /// <summary>
        /// Binds a Button to the tier's sublayout and sets the locked or unlocked visuals. It does
        /// nothing if either sublayout or the button is missing. Only unlocked tiers get
        /// BTN_TIER_ON as their fill entity and start unselected; locked tiers hide that entity.
        /// The play icon shows for unlocked tiers and the lock icon for locked ones, and the tier
        /// name is always set.
        /// </summary>
        void InitialiseTierButton(Button tierButton, string tierButtonID, string tierIconButtonID, string tierID)
        {
            SubLayout tierButtonSubLayout = GetCurrentLayout().GetSubLayout(tierButtonID);
            SubLayout tierIconButtonSubLayout = GetCurrentLayout().GetSubLayout(tierIconButtonID);
            GameDescriptionComponent gameDescriptionComponent = Application.GetApplication().GetGameDescription();
            bool isUnlocked = Application.GetApplication().GetProgressionManager().IsTierUnlocked(tierID);

            if (tierButtonSubLayout != null && tierIconButtonSubLayout != null && tierButton != null)
            {
                // The sublayout is cloned before the button is bound to it.
                tierButtonSubLayout.CloneReferencedLayout();
                tierButton.SetSubLayout(tierButtonSubLayout);

                if (isUnlocked)
                {
                    tierButton.AddFillEntity("BTN_TIER_ON");
                    tierButton.SetSelected(false);
                }
                else
                {
                    tierButtonSubLayout.GetLayout().SetEntityVisible("BTN_TIER_ON", false);
                }

                tierButtonSubLayout.GetLayout().SetEntityVisible("BTN_TIER", true);
                tierButtonSubLayout.GetLayout().SetEntityVisible("BTN_TIER_LOCKED", !isUnlocked);
                tierIconButtonSubLayout.GetLayout().SetEntityVisible("ICON_PLAY", isUnlocked);
                tierIconButtonSubLayout.GetLayout().SetEntityVisible("ICON_LOCKED", !isUnlocked);

                tierButtonSubLayout.GetLayout().SetMutableText("TEXT_TIER", TextManager.GetInstance().GetString(gameDescriptionComponent.GetTierDescription(tierID).GetTierName()));
            }
        }

        /// <summary>
        /// Draws one small overview marker: the colour comes from the race's environment, the stars
        /// from its rating, and lock entities show when the race is locked.
        /// </summary>
        void InitialiseSmallEventMarker(string markerID, RaceDescriptionComponent raceDescriptionComponent)
        {
            SubLayout markerEntity = GetCurrentLayout().GetSubLayout(markerID);

            if (markerEntity != null)
            {
                // Update Event Markers.
                cynovik.Color eventIconColour = new Color();

                switch (raceDescriptionComponent.GetEnvironmentType())
                {
                    case RaceDescriptionComponent.Environment.ENVIRONMENT_COAST:
                        eventIconColour = m_CoastEventColour;
                        break;

                    case RaceDescriptionComponent.Environment.ENVIRONMENT_MOUNTAIN:
                        eventIconColour = m_MountainEventColour;
                        break;

                    case RaceDescriptionComponent.Environment.ENVIRONMENT_DESERT:
                        eventIconColour = m_DesertEventColour;
                        break;
                }

                // Stars.
                markerEntity.CloneReferencedLayout();
                bool eventUnlocked = Application.GetApplication().GetProgressionManager().IsEventUnlocked(raceDescriptionComponent.GetRaceID());
                int rating = (int)Application.GetApplication().GetProgressionManager().GetEventRating(raceDescriptionComponent.GetRaceID());
                // A lower rating value counts as more stars: GOLD shows all three full stars, a
                // rating up to SILVER shows the second and first, and up to BRONZE the first. The
                // stars nest only if the rating values rise from GOLD through SILVER to BRONZE.
                // Empty stars show whenever the event is unlocked.
                markerEntity.GetLayout().SetEntityVisible("STAR_FULL_3", eventUnlocked && rating == (int)sydaro.event_.Rating.Rating.GOLD);
                markerEntity.GetLayout().SetColoredEntityColor("STAR_FULL_3", eventIconColour);
                markerEntity.GetLayout().SetEntityVisible("STAR_FULL_2", eventUnlocked && rating <= (int)sydaro.event_.Rating.Rating.SILVER);
                markerEntity.GetLayout().SetColoredEntityColor("STAR_FULL_2", eventIconColour);
                markerEntity.GetLayout().SetEntityVisible("STAR_FULL_1", eventUnlocked && rating <= (int)sydaro.event_.Rating.Rating.BRONZE);
                markerEntity.GetLayout().SetColoredEntityColor("STAR_FULL_1", eventIconColour);
                markerEntity.GetLayout().SetEntityVisible("STAR_EMPTY_3", eventUnlocked);
                markerEntity.GetLayout().SetColoredEntityColor("STAR_EMPTY_3", eventIconColour);
                markerEntity.GetLayout().SetEntityVisible("STAR_EMPTY_2", eventUnlocked);
                markerEntity.GetLayout().SetColoredEntityColor("STAR_EMPTY_2", eventIconColour);
                markerEntity.GetLayout().SetEntityVisible("STAR_EMPTY_1", eventUnlocked);
                markerEntity.GetLayout().SetColoredEntityColor("STAR_EMPTY_1", eventIconColour);
                markerEntity.GetLayout().SetEntityVisible("ICON_LOCKED_SMALL", !eventUnlocked);
                markerEntity.GetLayout().SetColoredEntityColor("ICON_LOCKED_SMALL", eventIconColour);
                markerEntity.GetLayout().SetEntityVisible("MARKER_EVENT_LOCKED", !eventUnlocked);
                markerEntity.GetLayout().SetEntityVisible("MARKER_EVENT", eventUnlocked);
                markerEntity.GetLayout().SetColoredEntityColor("MARKER_EVENT_BASE_COLOUR", eventIconColour);
            }
        }

        /// <summary>
        /// Draws one large marker on an event-select screen and, when willUnlock is set, queues its
        /// reveal. Unrated events get a fixed star colour in place of the environment colour, while
        /// the lock icon and base colour always use the environment colour. The selection marker is
        /// hidden here, and UpdateMarkerSelected shows it again.
        /// </summary>
        void InitialiseLargeEventMarker(string markerID, bool eventUnlocked, bool willUnlock, RaceDescriptionComponent raceDescriptionComponent)
        {
            SubLayout markerEntity = GetCurrentLayout().GetSubLayout(markerID);
            cynovik.Color eventIconColour = new Color();
            if (markerEntity != null)
            {
                // Update Event Markers.
                switch (raceDescriptionComponent.GetEnvironmentType())
                {
                    case RaceDescriptionComponent.Environment.ENVIRONMENT_COAST:
                        eventIconColour = m_CoastEventColour;
                        break;

                    case RaceDescriptionComponent.Environment.ENVIRONMENT_MOUNTAIN:
                        eventIconColour = m_MountainEventColour;
                        break;

                    case RaceDescriptionComponent.Environment.ENVIRONMENT_DESERT:
                        eventIconColour = m_DesertEventColour;
                        break;
                }

                // Stars.
                sydaro.event_.Rating.Rating rating = Application.GetApplication().GetProgressionManager().GetEventRating(raceDescriptionComponent.GetRaceID());
                cynovik.Color starColour = eventIconColour;
                if (rating == sydaro.event_.Rating.Rating.UNRATED)
                {
                    starColour = new Color(255, 111, 111, 111);
                }

                Layout raceDescriptionLayout = markerEntity.GetLayout();

                raceDescriptionLayout.SetEntityVisible("STAR_FULL_3", eventUnlocked && rating == sydaro.event_.Rating.Rating.GOLD);
                raceDescriptionLayout.SetColoredEntityColor("STAR_FULL_3", starColour);

                raceDescriptionLayout.SetEntityVisible("STAR_FULL_2", eventUnlocked && rating <= sydaro.event_.Rating.Rating.SILVER);
                raceDescriptionLayout.SetColoredEntityColor("STAR_FULL_2", starColour);

                raceDescriptionLayout.SetEntityVisible("STAR_FULL_1", eventUnlocked && rating <= sydaro.event_.Rating.Rating.BRONZE);
                raceDescriptionLayout.SetColoredEntityColor("STAR_FULL_1", starColour);

                raceDescriptionLayout.SetEntityVisible("STAR_EMPTY_3", eventUnlocked);
                raceDescriptionLayout.SetColoredEntityColor("STAR_EMPTY_3", starColour);

                raceDescriptionLayout.SetEntityVisible("STAR_EMPTY_2", eventUnlocked);
                raceDescriptionLayout.SetColoredEntityColor("STAR_EMPTY_2", starColour);

                raceDescriptionLayout.SetEntityVisible("STAR_EMPTY_1", eventUnlocked);
                raceDescriptionLayout.SetColoredEntityColor("STAR_EMPTY_1", starColour);

                raceDescriptionLayout.SetEntityVisible("ICON_LOCKED", !eventUnlocked);
                raceDescriptionLayout.SetColoredEntityColor("ICON_LOCKED", eventIconColour);

                raceDescriptionLayout.SetEntityVisible("MARKER_EVENT_LOCKED", !eventUnlocked);
                raceDescriptionLayout.SetEntityVisible("MARKER_EVENT", eventUnlocked);
                raceDescriptionLayout.SetEntityVisible("MARKER_EVENT_SELECTED", false);
                raceDescriptionLayout.SetColoredEntityColor("MARKER_EVENT_BASE_COLOUR", eventIconColour);
                // A locked event shows no name.
                if (m_TierSelected >= 0 && m_TierSelected < m_TierIDs.Count)
                {
                    string eventNameText = eventUnlocked ? TextManager.GetInstance().GetString(raceDescriptionComponent.GetRaceName()) : "";
                    raceDescriptionLayout.SetMutableText("EVENT_NAME", eventNameText);
                }

                // The reveal runs at 1.2 speed. UpdateUnlockEvents later calls this method again
                // with eventUnlocked true and willUnlock false to draw the final state.
                if (willUnlock)
                {
                    AnimatedEntity eventAnimatedEntity = m_Layouts[GetCurrentScreen()].GetAnimatedEntity(markerEntity);
                    eventAnimatedEntity.SetAnimationSpeedScale(1.2f);
                    m_EventUnlockAnimations.Add(new EventUnlock(eventAnimatedEntity, markerID, -1, raceDescriptionComponent));
                }
            }
            // The marker entity's own colour is set even when its sublayout is missing, in which
            // case it gets the default Color().
            GetCurrentLayout().SetColoredEntityColor(markerID, eventIconColour);
        }


        /// <summary>
        /// Shows or hides one marker's MARKER_EVENT_SELECTED and sets its tint. When selected, it
        /// also writes the description of the event at m_EventSelected, not of the marker passed
        /// in. Callers therefore set m_EventSelected first and pass true only for that marker.
        /// </summary>
        void UpdateMarkerSelected(string markerID, bool selected)
        {
            SubLayout markerEntity = GetCurrentLayout().GetSubLayout(markerID);
            GameDescriptionComponent gameDescriptionComponent = Application.GetApplication().GetGameDescription();
            CareerType careerType = Application.GetApplication().GetProgressionManager().GetSelectedCareer();

            if (markerEntity != null)
            {
                markerEntity.GetLayout().SetEntityVisible("MARKER_EVENT_SELECTED", selected);

                cynovik.Color colour = cynovik.Color.WHITE;
                if (selected)
                {
                    // Update Text.
                    string eventText = null;
                    bool eventUnlocked = Application.GetApplication().GetProgressionManager().IsEventUnlocked(m_EventIDs[m_EventSelected]);
                    RaceDescriptionComponent raceDescriptionComponent = gameDescriptionComponent.GetRaceDescription(careerType, m_TierIDs[m_TierSelected], m_EventIDs[m_EventSelected]);

                    if (raceDescriptionComponent != null)
                    {
                        string eventType = EventStringDescription.GetEventTypeName(raceDescriptionComponent.GetRaceTypeFilename(), careerType);
                        // A locked event's text is its type followed by what is still needed: a
                        // rank, a number of events, or both.
                        if (!eventUnlocked)
                        {
                            // Update how many to complete.
                            int numToComplete = Application.GetApplication().GetProgressionManager().GetAdditionalEventsCompletedRequiredToUnlock(m_EventIDs[m_EventSelected]);
                            string rankID = Application.GetApplication().GetProgressionManager().GetAdditionalRankRequiredToUnlockEvent(m_EventIDs[m_EventSelected]);
                            string requiredText;
                            string rankTitle;

                            // With a rank, 0 or fewer events gives the rank-only string, exactly 1
                            // the singular events-and-rank string, and more the plural one.
                            // Without a rank, the event count alone is shown, singular for 1 or
                            // fewer. Example: 3 events and a rank give UI_REQUIRED_EVENTS_AND_RANK
                            // filled with 3 and the rank title.
                            if (rankID.Length > 0)
                            {
                                rankTitle = TextManager.GetInstance().GetString(Application.GetApplication().GetGameDescription().GetRankDescription(rankID).GetRankTitle());

                                if (numToComplete <= 0)
                                {
                                    requiredText = Format_.Format(TextManager.GetInstance().GetString("UI_REQUIRED_RANK"), rankTitle);
                                }
                                else
                                {
                                    string stringReqEventsAndRank = "UI_REQUIRED_EVENTS_AND_RANK";
                                    if (numToComplete == 1)
                                    {
                                        stringReqEventsAndRank = "UI_REQUIRED_EVENT_AND_RANK";
                                    }
                                    requiredText = Format_.Format(TextManager.GetInstance().GetString(stringReqEventsAndRank), numToComplete, rankTitle);
                                }
                            }
                            else
                            {
                                string stringReqEvents = "UI_REQUIRED_EVENTS";
                                if (numToComplete <= 1)
                                {
                                    stringReqEvents = "UI_REQUIRED_EVENT";
                                }
                                requiredText = Format_.Format(TextManager.GetInstance().GetString(stringReqEvents), numToComplete);
                            }
                            eventText = Format_.Format("{0}\n{1}", TextManager.GetInstance().GetString(eventType), requiredText);
                        }
                        else
                        {
                            // An unlocked event's text lists its type and the bounty rewards for
                            // bronze, silver and gold, each computed against the current rating.
                            eventText = TextManager.GetInstance().GetString(eventType);
                            sydaro.event_.Rating.Rating rating = Application.GetApplication().GetProgressionManager().GetEventRating(raceDescriptionComponent.GetRaceID());

                            sydaro.event_.Rating.Rating nextStars = (sydaro.event_.Rating.Rating)((int)rating - 1);

                            string starRequirements = GetStarRequirementsString(raceDescriptionComponent, careerType, nextStars);


                            string nextUnlock = LocaleUtilities.GetBountyString(raceDescriptionComponent.GetReward(nextStars, rating));
                            string rewardString = Format_.Format(TextManager.GetInstance().GetString("UI_NEXT_STAR_UNLOCK"), nextUnlock);

                            eventText = Format_.Format("{0}\n{1}\n{2}\n{3}",
                                                        eventText,
                                                        LocaleUtilities.GetBountyString(raceDescriptionComponent.GetReward(sydaro.event_.Rating.Rating.BRONZE, rating)),
                                                        LocaleUtilities.GetBountyString(raceDescriptionComponent.GetReward(sydaro.event_.Rating.Rating.SILVER, rating)),
                                                        LocaleUtilities.GetBountyString(raceDescriptionComponent.GetReward(sydaro.event_.Rating.Rating.GOLD, rating)));
                        }
                    }

                    // The stars and the normal description show only for an unlocked event; a
                    // locked one shows its text in EVENT_DESCRIPTION_LOCKED instead.
                    GetCurrentLayout().SetEntityVisible("STAR_1", eventUnlocked);
                    GetCurrentLayout().SetEntityVisible("STAR_2A", eventUnlocked);
                    GetCurrentLayout().SetEntityVisible("STAR_2B", eventUnlocked);
                    GetCurrentLayout().SetEntityVisible("STAR_3A", eventUnlocked);
                    GetCurrentLayout().SetEntityVisible("STAR_3B", eventUnlocked);
                    GetCurrentLayout().SetEntityVisible("STAR_3C", eventUnlocked);

                    if (eventUnlocked)
                    {
                        GetCurrentLayout().SetMutableText("EVENT_DESCRIPTION", eventText);
                    }
                    else
                    {
                        GetCurrentLayout().SetMutableText("EVENT_DESCRIPTION_LOCKED", eventText);
                    }
                    GetCurrentLayout().SetEntityVisible("EVENT_DESCRIPTION", eventUnlocked);
                    GetCurrentLayout().SetEntityVisible("EVENT_DESCRIPTION_LOCKED", !eventUnlocked);

                    colour = m_SelectedEventColour;
                }

                // Update markers.
                markerEntity.GetLayout().SetColoredEntityColor("EVENT_NAME", colour);
                markerEntity.GetLayout().SetColoredEntityColor("MARKER_EVENT", colour);
                markerEntity.GetLayout().SetColoredEntityColor("MARKER_EVENT_LOCKED", colour);
                markerEntity.GetLayout().SetColoredEntityColor("MARKER_EVENT_SELECTED", colour);

                // Animates MARKER_EVENT_SELECTED with opposite scale targets for selecting and
                // deselecting, at half speed. Markers without a registered animated entity skip
                // this.
                AnimatedEntity selectEntity = m_Layouts[GetCurrentScreen()].GetAnimatedEntity(markerEntity.GetLayout().GetEntity("MARKER_EVENT_SELECTED"));

                if (selectEntity != null)
                {
                    if (selected)
                    {
                        selectEntity.SetTargetScale(0.0f, 0.0f, 1.0f, 1.0f, InterpolationType.INTERP_SmoothOut);
                    }
                    else
                    {
                        selectEntity.SetTargetScale(1.0f, 1.0f, 1.0f, 1.0f, InterpolationType.INTERP_SmoothOut);
                    }
                    selectEntity.SetAnimationSpeedScale(0.5f);
                    AnimateEntity(markerEntity.GetLayout().GetEntity("MARKER_EVENT_SELECTED"));
                }
            }
        }

        #endregion

        /// <summary>
        /// On an event-select screen this opens the info screen when a valid event is selected, and
        /// returns false. On the info screen it loads the selected event if that is unlocked or
        /// cheats allow it, and returns true either way. On other screens, or with no valid
        /// selection, it returns false.
        /// </summary>
        bool OnAcceptPressed()
        {
            if (IsEventSelectScreen(GetCurrentScreen()))
            {
                if (m_EventSelected >= 0 && m_EventSelected < m_EventIDs.Count)
                {
                    TransitionToScreen(LayoutLayerFactory.EVENT_SELECT_20_INFO_SCREEN);
                }
            }
            else if (GetCurrentScreen() == LayoutLayerFactory.EVENT_SELECT_20_INFO_SCREEN && m_EventSelected >= 0 && m_EventSelected < m_EventIDs.Count)
            {
                if (Application.GetApplication().GetProgressionManager().IsEventUnlocked(m_EventIDs[m_EventSelected]) || Cheats.EverythingUnlocked())
                {
                    // Saves before loading. The tier comes from the progression manager's stored
                    // selection rather than from m_TierSelected.
                    Application.GetApplication().GetSaveGame().Save();
                    Application.GetApplication().SetInAutologEvent(false);

                    CareerType careerType = Application.GetApplication().GetProgressionManager().GetSelectedCareer();
                    string tierID = Application.GetApplication().GetProgressionManager().GetSelectedTierID(careerType);
                    RaceDescriptionComponent raceDescriptionComponent = Application.GetApplication().GetGameDescription().GetRaceDescription(careerType, tierID, m_EventIDs[m_EventSelected]);
                    Application.GetApplication().LoadEvent(raceDescriptionComponent);

                    // m_LoadingEvent keeps UpdateCurrentScreen from calling ScreenTransition.
                    // Pointer input is cancelled and the state is forced to TRANSITIONOUT.
                    m_LoadingEvent = true;
                    CancelPointerInput();
                    SetCurrentScreenState((int)ScreenState.SCREENSTATE_TRANSITIONOUT);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens the car selection screen for the selected career; any other career type leaves the
        /// screen unchanged. Always returns true.
        /// </summary>
        bool OnCarPressed()
        {
            CareerType careerType = Application.GetApplication().GetProgressionManager().GetSelectedCareer();
            if (careerType == CareerType.CareerType_Cop)
            {
                TransitionToScreen((int)Screen.SCREEN_CAR_SELECT_COP);
            }
            else if (careerType == CareerType.CareerType_Racer)
            {
                TransitionToScreen((int)Screen.SCREEN_CAR_SELECT_RACER);
            }
            return true;
        }

        #region Initialise Event Info Screen
        // ------------------------------------------------------------
        // InitializeEventInfo
        // ------------------------------------------------------------
        void InitializeEventInfo()
        {
            // Fills the info screen for the selected tier and event, so m_TierSelected and
            // m_EventSelected must be valid indices. Clearing m_NewEventRatings means a return to
            // the event-select screen will not repeat the first-completion jump. Each star line
            // joins the reward for that level, under the current rating, with its requirement
            // text.
            m_NewEventRatings.Clear();

            GameDescriptionComponent gameDescriptionComponent = Application.GetApplication().GetGameDescription();
            CareerType careerType = Application.GetApplication().GetProgressionManager().GetSelectedCareer();

            InitialiseEventMap();

            RaceDescriptionComponent raceDescriptionComponent = gameDescriptionComponent.GetRaceDescription(careerType, m_TierIDs[m_TierSelected], m_EventIDs[m_EventSelected]);

            GetCurrentLayout().SetMutableText("EVENT_DECRIPTION", TextManager.GetInstance().GetString(raceDescriptionComponent.GetRaceName()));
            GetCurrentLayout().SetMutableText("CONDITIONS", TextManager.GetInstance().GetString(raceDescriptionComponent.GetTimeOfDayStringID()));
            GetCurrentLayout().SetMutableText("ENVIRONMENT", TextManager.GetInstance().GetString(raceDescriptionComponent.GetEnvironmentStringID()));
            GetCurrentLayout().SetMutableText("EVENT", TextManager.GetInstance().GetString(EventStringDescription.GetEventTypeName(raceDescriptionComponent.GetRaceTypeFilename(), careerType)));

            string bronzeStarRequirement = GetStarRequirementsString(raceDescriptionComponent, careerType, sydaro.event_.Rating.Rating.BRONZE);
            string silverStarRequirement = GetStarRequirementsString(raceDescriptionComponent, careerType, sydaro.event_.Rating.Rating.SILVER);
            string goldStarRequirement = GetStarRequirementsString(raceDescriptionComponent, careerType, sydaro.event_.Rating.Rating.GOLD);

            sydaro.event_.Rating.Rating rating = Application.GetApplication().GetProgressionManager().GetEventRating(raceDescriptionComponent.GetRaceID());

            GetCurrentLayout().SetMutableText("STAR_UNLOCK_1", Format_.Format("{0} - {1}", LocaleUtilities.GetBountyString(raceDescriptionComponent.GetReward(sydaro.event_.Rating.Rating.BRONZE, rating)), bronzeStarRequirement));
            GetCurrentLayout().SetMutableText("STAR_UNLOCK_2", Format_.Format("{0} - {1}", LocaleUtilities.GetBountyString(raceDescriptionComponent.GetReward(sydaro.event_.Rating.Rating.SILVER, rating)), silverStarRequirement));
            GetCurrentLayout().SetMutableText("STAR_UNLOCK_3", Format_.Format("{0} - {1}", LocaleUtilities.GetBountyString(raceDescriptionComponent.GetReward(sydaro.event_.Rating.Rating.GOLD, rating)), goldStarRequirement));

            // Fits each star line into a width of 315 by trying three fonts in turn. Small italic
            // comes first, then extra small if it is still too wide, then the localization extra
            // small font if extra small is too wide as well. The last font is kept without
            // checking its width.
            for (int i = 1; i <= 3; ++i)
            {
                string id = "STAR_UNLOCK_" + i;
                AbstractText entity = GetCurrentLayout().GetTextEntity(id);
                if (entity != null)
                {
                    string fontFamily = "FONT_SMALL_ITALIC_WHITE";
                    entity.SetFontDescriptionId(fontFamily);
                    float maxSize = 315;
                    if (entity.GetTextBoundingBox().Width > maxSize)
                    {
                        fontFamily = "FONT_XSMALL_WHITE";
                    }

                    entity.SetFontDescriptionId(fontFamily);
                    if (entity.GetTextBoundingBox().Width > maxSize)
                    {
                        fontFamily = "FONT_LOCALIZATION_XSMALL_WHITE";
                    }

                    entity.SetFontDescriptionId(fontFamily);
                }
            }
        }
        #endregion
        #endregion

        #region Helper methods
        /// <summary>
        /// Index of the first event in the tier that is unlocked and still unrated, or -1 if there
        /// is none.
        /// </summary>
        int FindFirstUnratedEvent()
        {
            for (int i = 0; i < m_EventIDs.Count; ++i)
            {
                bool eventUnlocked = Application.GetApplication().GetProgressionManager().IsEventUnlocked(m_EventIDs[i]);
                sydaro.event_.Rating.Rating rating = Application.GetApplication().GetProgressionManager().GetEventRating(m_EventIDs[i]);

                if (eventUnlocked && rating == sydaro.event_.Rating.Rating.UNRATED)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Looks for an unlocked unrated event after completedEventIndex, then before it, nearest
        /// first in each direction. Example: with six events, index 2 completed and only events 0
        /// and 4 unlocked and unrated, it returns 4. With no match it returns the index it was
        /// given. For -1 that is -1, after the forward search has already covered the whole list.
        /// </summary>
        int FindAutoSelectedEventAfterFirstTimeCompleted(int completedEventIndex)
        {
            for (int i = completedEventIndex + 1; i < m_EventIDs.Count; ++i)
            {
                bool eventUnlocked = Application.GetApplication().GetProgressionManager().IsEventUnlocked(m_EventIDs[i]);
                sydaro.event_.Rating.Rating rating = Application.GetApplication().GetProgressionManager().GetEventRating(m_EventIDs[i]);

                if (eventUnlocked && rating == sydaro.event_.Rating.Rating.UNRATED)
                {
                    return i;
                }
            }

            for (int i = completedEventIndex - 1; i >= 0; --i)
            {
                bool eventUnlocked = Application.GetApplication().GetProgressionManager().IsEventUnlocked(m_EventIDs[i]);
                sydaro.event_.Rating.Rating rating = Application.GetApplication().GetProgressionManager().GetEventRating(m_EventIDs[i]);

                if (eventUnlocked && rating == sydaro.event_.Rating.Rating.UNRATED)
                {
                    return i;
                }
            }

            return completedEventIndex;
        }
        #endregion
        /// <summary>
        /// Vertical pixel offset of the map: its first vertex's vertical anchor offset times the
        /// map's laid-out height. Returns 0 if the layout has no map.
        /// </summary>
        float GetMapPixelOffsetY()
        {
            Entity map = GetCurrentLayout().GetEntity("EVENT_MAP");
            if (map == null)
                return 0;

            FloatRectangle rect = map.GetRect(0.0f, 0.0f, GetWidth(), GetHeight());


            return map.GetVertex(0).GetAnchorOffsetY() * rect.Height;
        }

        /// <summary>
        /// Scrolls both cloud layers with the map and with time. The offset is 0.8 times the map's
        /// pixel offset divided by the cloud height, plus a time term of 0.05 per second that wraps
        /// every 20 seconds. Example: m_Time = 30 gives 1.5 mod 1 = 0.5. A negative total is raised
        /// by one. A cloud height that rounds to 0 skips the update.
        /// </summary>
        void UpdateCloudPosition()
        {
            float cloudSpeed = 0.05f;
            float mapHeight = (int)(m_Clouds.GetRect(0.0f, 0.0f, GetWidth(), GetHeight()).Height + 0.5);
            if (mapHeight != 0)
            {
                float mapScale = 0.8f;
                float mapPos = mapScale * GetMapPixelOffsetY() / mapHeight;
                float cloudOffset = mapPos + (m_Time * cloudSpeed % 1.0f);

                if (cloudOffset < 0)
                    cloudOffset++;

                if (m_Clouds != null)
                {
                    m_Clouds.SetAnchorOffset(0, cloudOffset);
                }
                if (m_Clouds2 != null)
                {
                    // CLOUDS2 sits at the same offset minus 1, so the two layers stack one above
                    // the other.
                    m_Clouds2.SetAnchorOffset(0, -1.0f + cloudOffset);
                }
            }
        }

        /// <summary>
        /// Adds a career toggle on the given screen when its layout has BTN_CAREER.
        /// </summary>
        void SetupEventSelectButtons(int screen)
        {
            if (GetLayout(screen).GetSubLayout("BTN_CAREER") != null)
            {
                AddButton(new LayoutButton(GetLayout(screen), "BTN_CAREER", OnCareerPressed, SoundLoader.GetUISoundSelect()));
            }
        }

        /// <summary>
        /// Tier index 0 to 3 for each event-select screen, with the two sets paired by difficulty.
        /// Any other screen gives 0.
        /// </summary>
        int GetTierFromEventSelectScreen(int screen)
        {
            switch (screen)
            {
                case LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EASY_SCREEN:
                case LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_EASY_SCREEN:
                    {
                        return 0;
                    }
                case LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_MEDIUM_SCREEN:
                case LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_MEDIUM_SCREEN:
                    {
                        return 1;
                    }
                case LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_HARD_SCREEN:
                case LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_HARD_SCREEN:
                    {
                        return 2;
                    }
                case LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EXPERT_SCREEN:
                case LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_EXPERT_SCREEN:
                    {
                        return 3;
                    }
            }

            // Return a valid tier just in case.
            return 0;
        }

        /// <summary>
        /// Styles one button inside a sublayout as selected or not, and makes iconID the button's
        /// icon. Selected means a fill in the layout colour with a white icon; unselected means a
        /// black fill with the icon in the layout colour. A missing sublayout or button leaves
        /// everything unchanged.
        /// </summary>
        void SetButtonSelected(string sublayoutID, string buttonID, string iconID, bool selected)
        {
            if (GetCurrentLayout().GetSubLayout(sublayoutID) != null)
            {
                Layout layout = GetCurrentLayout().GetSubLayout(sublayoutID).GetLayout();

                if (layout.GetSubLayout(buttonID) != null)
                {
                    Entity entity = layout.GetSubLayout(buttonID);
                    layout = layout.GetSubLayout(buttonID).GetLayout();
                    GetLayoutButton(entity).SetIcon(layout.GetEntity(iconID));
                    layout.SetEntityVisible("BTN_WHITE_FILL", true);
                    if (selected)
                    {
                        layout.SetColoredEntityColor("BTN_WHITE_FILL", GetCurrentLayoutEntityColour());
                        layout.SetColoredEntityColor(iconID, Color.WHITE);
                    }
                    else
                    {
                        layout.SetColoredEntityColor("BTN_WHITE_FILL", Color.BLACK);
                        layout.SetColoredEntityColor(iconID, GetCurrentLayoutEntityColour());
                    }
                }
            }
        }

        /// <summary>
        /// Highest index in m_TierIDs whose tier is unlocked, or -1 if none is; lower tiers are not
        /// checked.
        /// </summary>
        int GetHighestUnlockedTier()
        {
            int highestTier = -1;
            if (m_TierIDs.Count > 0)
            {
                for (int i = 0; i < m_TierIDs.Count; ++i)
                {
                    if (Application.GetApplication().GetProgressionManager().IsTierUnlocked(m_TierIDs[i]))
                    {
                        highestTier = i;
                    }
                }
            }
            return highestTier;
        }

        int GetTierScreenForCurrentCareer(int screenID)
        {
            if (m_IsCop)
            {
                switch (screenID)
                {
                    case LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_EASY_SCREEN:
                        return LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EASY_SCREEN;

                    case LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_MEDIUM_SCREEN:
                        return LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_MEDIUM_SCREEN;

                    case LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_HARD_SCREEN:
                        return LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_HARD_SCREEN;

                    case LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_EXPERT_SCREEN:
                        return LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EXPERT_SCREEN;
                    default:
                        break;
                }
            }
            else
            {
                switch (screenID)
                {
                    case LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EASY_SCREEN:
                        return LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_EASY_SCREEN;

                    case LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_MEDIUM_SCREEN:
                        return LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_MEDIUM_SCREEN;

                    case LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_HARD_SCREEN:
                        return LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_HARD_SCREEN;

                    case LayoutLayerFactory.EVENT_SELECT_1_ROADRACE_EXPERT_SCREEN:
                        return LayoutLayerFactory.EVENT_SELECT_2_INTERACEPTOR_GR_EXPERT_SCREEN;
                }
            }

            return screenID;
        }

        bool OnAutologPressed()
        {
            DialogOptions options = new DialogOptions(TextManager.GetInstance().GetString("UI_NO_INTERNET"));
            options.SetConfirmCallback(OnWifi3gConnectionNotFound);
            TransitionToDialog(options);
            return true;
        }

        bool OnAutologEventDetailsPressed()
        {
            DialogOptions options = new DialogOptions(TextManager.GetInstance().GetString("UI_NO_INTERNET"));
            options.SetConfirmCallback(OnWifi3gConnectionNotFound);
            TransitionToDialog(options);
            return true;
        }

        void OnWifi3gConnectionNotFound()
        {
        }

        #region Event Unlock Animations
        /// <summary>
        /// Starts every Waiting event reveal, each 0.6 later than the one before. The unlock sound
        /// plays once for each entry started.
        /// </summary>
        void StartUnlockEvents()
        {
            float duration = 0.0f;
            foreach (EventUnlock eventUnlock in m_EventUnlockAnimations)
            {
                if (eventUnlock.phase == EventUnlock.Phase.Waiting)
                {
                    AnimateEntity(eventUnlock.buttonAnimatedEntity.GetEntity(), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.SCALE, duration);
                    eventUnlock.buttonAnimatedEntity.SetTargetScale(1.0f, 1.0f, 0.0f, 0.0f, InterpolationType.INTERP_SmoothIn);

                    duration += 0.6f;

                    eventUnlock.phase = EventUnlock.Phase.ScalingIn;

                    new Sound("ui/unique/event/unlock", new bullet.btVector3(), true);
                }
            }
        }

        /// <summary>
        /// Advances event reveals. When an entry finishes ScalingIn, its marker is redrawn unlocked
        /// and scaled back; when it finishes ScalingOut, it is removed. Removal happens after the
        /// loop because a List must not change while foreach walks it. When the last entry goes,
        /// m_EventUnlocks is cleared, so UpdateCurrentScreen stops steering to their tier, and the
        /// markers are redrawn with the current selection.
        /// </summary>
        void UpdateUnlockEvents()
        {
            if (m_EventUnlockAnimations.Count == 0)
            {
                return;
            }

            List<EventUnlock> finishedAnimations = new List<EventUnlock>(m_EventUnlockAnimations.Count);
            foreach (EventUnlock eventUnlock in m_EventUnlockAnimations)
            {
                if (eventUnlock.buttonAnimatedEntity.IsFinished())
                {
                    switch (eventUnlock.phase)
                    {
                        case EventUnlock.Phase.ScalingIn:
                            {
                                InitialiseLargeEventMarker(eventUnlock.markerId, true, false, eventUnlock.raceDescriptionComponent);
                                AnimateEntity(eventUnlock.buttonAnimatedEntity.GetEntity(), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.SCALE, 0.0f);
                                eventUnlock.buttonAnimatedEntity.SetTargetScale(0, 0, 1, 1, InterpolationType.INTERP_SmoothOut);
                                eventUnlock.phase = EventUnlock.Phase.ScalingOut;
                            }
                            break;
                        case EventUnlock.Phase.ScalingOut:
                            {
                                eventUnlock.phase = EventUnlock.Phase.Finished;
                                finishedAnimations.Add(eventUnlock);
                            }
                            break;
                    }
                }
            }

            foreach (EventUnlock eventUnlock in finishedAnimations)
            {
                m_EventUnlockAnimations.Remove(eventUnlock);
            }
            finishedAnimations.Clear();
            finishedAnimations = null;

            // No animations remaining?
            if (m_EventUnlockAnimations.Count == 0)
            {
                m_EventUnlocks.Clear();
                m_EventUnlockAnimations.Clear();

                // Ensure selected icons are updated
                for (int i = 0; i < 6; ++i)
                {
                    string eventEntityID = "EVENT_" + (i + 1 + m_TierSelected * 6 < 10 ? "0" : "") + (i + 1 + m_TierSelected * 6);
                    UpdateMarkerSelected(eventEntityID, m_EventSelected == i);
                }
            }
        }
        #endregion

        #region Tier Unlock Animations
        /// <summary>
        /// Starts the tier reveals, or the event reveals when no tier reveal is queued. Tier
        /// entries all start together, with no delay.
        /// </summary>
        void StartUnlockTiers()
        {
            if (m_TierUnlockAnimations.Count == 0)
            {
                StartUnlockEvents();
                return;
            }

            foreach (EventUnlock tierUnlock in m_TierUnlockAnimations)
            {
                if (tierUnlock.phase == EventUnlock.Phase.Waiting)
                {
                    AnimateEntity(tierUnlock.buttonAnimatedEntity.GetEntity(), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.SCALE, 0.0f);
                    tierUnlock.buttonAnimatedEntity.SetTargetScale(1.0f, 1.0f, 0.0f, 0.0f, InterpolationType.INTERP_SmoothIn);
                    tierUnlock.phase = EventUnlock.Phase.ScalingIn;
                }
            }
        }

        /// <summary>
        /// Advances tier reveals. At the end of ScalingIn the button is redrawn unselected with its
        /// tier icon before it scales back. When the last entry finishes, m_TierUnlocks is cleared,
        /// the state goes to ON, and OnTierPressed selects the tier of the last entry, in list
        /// order, that finished in that update. m_TierUnlocked then makes the next completed
        /// transition in run the tier popup check.
        /// </summary>
        void UpdateUnlockTiers()
        {
            if (m_TierUnlockAnimations.Count == 0)
            {
                return;
            }
            int tierToSelect = -1;
            List<EventUnlock> finishedAnimations = new List<EventUnlock>(m_TierUnlockAnimations.Count);
            foreach (EventUnlock tierUnlock in m_TierUnlockAnimations)
            {
                if (tierUnlock.buttonAnimatedEntity.IsFinished())
                {
                    switch (tierUnlock.phase)
                    {
                        case EventUnlock.Phase.ScalingIn:
                            {
                                string buttonID = tierUnlock.markerId;
                                // The icon id comes from the handle: BTN_TIER_2 gives TIER_2 and
                                // so ICON_TIER_2.
                                string tierNumber = buttonID.Substring(4);
                                string iconID = "ICON_" + tierNumber;
                                SetButtonSelected("UI_BUTTON_TIER_SELECT", buttonID, iconID, false);
                                AnimateEntity(tierUnlock.buttonAnimatedEntity.GetEntity(), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.SCALE, 0.0f);
                                tierUnlock.buttonAnimatedEntity.SetTargetScale(0, 0, 1, 1, InterpolationType.INTERP_SmoothOut);
                                tierUnlock.phase = EventUnlock.Phase.ScalingOut;
                            }
                            break;
                        case EventUnlock.Phase.ScalingOut:
                            {
                                tierToSelect = tierUnlock.tier;
                                tierUnlock.phase = EventUnlock.Phase.Finished;
                                finishedAnimations.Add(tierUnlock);
                            }
                            break;
                    }
                }
            }

            foreach (EventUnlock tierUnlock in finishedAnimations)
            {
                m_TierUnlockAnimations.Remove(tierUnlock);
            }
            finishedAnimations.Clear();
            finishedAnimations = null;

            // No animations remaining?
            if (m_TierUnlockAnimations.Count == 0)
            {
                m_TierUnlocks.Clear();
                TransitionToScreenState((int)ScreenState.SCREENSTATE_ON);
                OnTierPressed(tierToSelect);
                m_TierUnlocked = true;
            }
        }
        #endregion

        /// <summary>
        /// Expected first-vertex x of the first marker for each event-select screen, indexed by
        /// screen id minus the first road race screen id. CreateAnimations repositions the markers
        /// only while this value still matches.
        /// </summary>
        static float[] nonAdjustedX = { -268, -378, -445, -445, -113, -213, -235, -260 };
    }
}
