/*
 * Drives the career statistics screens: a rank progress page with a bounty bar and a grid of
 * achievement icons, each shown for the cop or racer career, plus post-race variants that animate
 * the bounty just earned. The constructor and OnConstruction capture the starting rank, the
 * achievements just awarded and the icon grid spacing. OnTransitionIn fills the current layout,
 * and UpdateCurrentScreen advances the per-frame interpolators, the blink track and, on the
 * post-race bounty page, the UpdateRankAnim state machine. Arrow taps and swipes move between
 * sibling screens and record a direction that InitializeAnimations uses. The OK button ends the
 * results through ResultsFinished, which picks the next destination.
 */
using System;
using System.Collections.Generic;
using System.Text;
using cynovik;
using cynovik.app;
using cynovik.layout;
using cynovik.math;

using sydaro;
using sydaro.event_;
using sydaro.event_.description;
using sydaro.gamedata;
using CareerType = sydaro.gamedata.CareerType;
using AchievementID = sydaro.gamedata.AchievementID;
using ProgressionType = sydaro.gamedata.ProgressionType;
using EventResultType = sydaro.event_.EventResultType;
using Rating = sydaro.event_.Rating;
using sydaro.gamedata.achievements;
using sydaro.multiplayer;
using sydaro.layers;
using sydaro.mainmenu;
using sydaro.showroom;
using sydaro.sound;
using sydaro.tips;

using tallavo;

using general.math;

namespace sydaro.ui
{
    public class CareerStatsLayoutLayer : LayoutLayer
    {
        /// <summary>
        /// Holds the screen IDs, layout entity names, string IDs and tuning numbers the layer looks
        /// up. Screen IDs are compared against GetCurrentScreen and passed to TransitionToScreen.
        /// Entity names must match the names authored in the layouts, because every lookup is by
        /// string.
        /// </summary>
        private static class GL
        {
            /// <summary>
            /// Screen IDs for the pages this layer owns. OnTransitionIn forces the cop career on
            /// the civilian pages and the racer career on the traffic pages. The post_event pages
            /// read the race component for the bounty just earned and the event result.
            /// </summary>
            public const int careerstatslayoutlayerscreen_bounty_civilian = 21;
            public const int careerstatslayoutlayerscreen_achievements_civilian = 22;
            public const int careerstatslayoutlayerscreen_bounty_traffic = 23;
            public const int careerstatslayoutlayerscreen_achievements_traffic = 24;
            public const int careerstatslayoutlayerscreen_bounty_post_event = 44;
            public const int careerstatslayoutlayerscreen_achievements_post_event = 45;
            public const int careerstatslayoutlayerscreen_achievements_civilian_post_event = 76;
            public const int careerstatslayoutlayerscreen_achievements_traffic_post_event = 77;
            public const int careerstatslayoutlayerscreen_current_main_menu_screen_back = 16;

            /// <summary>
            /// Destinations for leaving the layer: screen IDs passed to TransitionToScreen, values
            /// handed to ReturnToMenu and compared there, and screens that ReturnToMenu and
            /// ReturnToShowroom replay into the LayoutLayerFactory stack.
            /// </summary>
            public const int credits_screen_string = 56;
            public const int careercompleteLayoutScreenstring = 57;
            public const int trial_race_mode_screen_return_back = 9;
            public const int street_race_mode_screen_return_back = 2;
            public const int events_overview_return_back = 3;
            public const int race_setup_return_back = 4;
            public const int opponent_setup_return_back = 5;
            public const int MAIN_MENU_SCREEN = 16;
            public const int main_menu_return_back = 17;
            public const int RACE_SETUP_LAYOUT_SCREEN = 25;
            public const int OPPONENT_SETUP_LAYOUT_SCREEN = 26;
            public const int mult_spawngrid_back_action = 3;
            public const int quick_race_return_back = 35;
            public const int events_career_return_back = 17;
            public const int showroom_return_back = 27;

            /// <summary>
            /// Number of achievement ordinals. It is the length of both translation tables and the
            /// bound of every loop over achievement IDs, so an ID cast to int must stay below it to
            /// be a valid table index.
            /// </summary>
            public const int NUM_ACHIV_ORDINAL_TYPES = 24;
            /// <summary>
            /// The icon grid has slots ICON_ACHIEVEMENTS_01 to ICON_ACHIEVEMENTS_10; their names
            /// are built by zero-padding slot numbers below 10.
            /// </summary>
            public const int first_icon_entity_index = 1;
            public const int last_icon_entity_index = 10;

            /// <summary>
            /// Extra delay added to the secondary animations when a page transitions in. It is
            /// subtracted again on transition out, so both groups leave together.
            /// </summary>
            public const float valueToBeRefined = 1.5f;
            /// <summary>
            /// Fixed adjustments applied to the selection frame position after the per-column and
            /// per-row steps: GetAnchorOffsetsForAchievementSelection subtracts X and adds Y.
            /// </summary>
            public const float achievementSelectionOffsetX = 0.061913695f;
            public const float achievementSelectionOffsetY = 0.04375f;
            /// <summary>
            /// A newly awarded icon pops from three times its size down to normal size in
            /// AnimateAchievement.
            /// </summary>
            public const float achievementZoomFactorInitial = 3.0f;
            public const float achievementZoomFactorFinal = 1.0f;

            /// <summary>
            /// Stored in m_NextRankID when no rank follows the current one. The code paths check
            /// GetRankDescription(m_NextRankID) for null to take their top-rank branches.
            /// </summary>
            public const string MAXRANKID = "MAXRANK";
            public const string cant_go_back_string_id = "YOU_CANT_GO_BACK";
            public const string UI_STATS_TITLE = "UI_STATS";
            public const string UI_ACHIEVEMENTS_TITLE = "UI_ACHIEVEMENTS";
            public const string UI_COP_TITLE = "UI_COP";
            public const string UI_RACER_TITLE = "UI_RACER";
            public const string UI_BOUNTY_EARNED_TITLE = "UI_BOUNTY_EARNED";
            public const string UI_BOUNTY_TOTAL_TITLE = "UI_BOUNTY_TOTAL";
            public const string UI_RESTART_RACE_TITLE = "UI_RESTART_RACE";
            public const string UI_RESULTS_TITLE = "UI_RESULTS";

            public const string headingEntityName = "HEADING";
            public const string back_button_string = "UI_BUTTON_BACK";
            public const string back_button_element_string = "BTN_BACK";
            public const string ok_button_string = "UI_BUTTON_OK";
            public const string ok_button_element_string = "BTN_OK";
            public const string bounty_left_arrow = "HLP_LEFT";
            public const string bounty_right_arrow = "HLP_RIGHT";
            public const string bar_key_string = "BAR_COP";
            public const string bar_background_key_string = "BAR_COP_FLASH";
            public const string bar_backing_key_string = "BAR_BG";
            public const string whiteBtnEntityNameString = "BTN_WHITE_GLOW";
            public const string pages_key_string = "PAGES";
            public const string selected_button_key_string = "BTN_SELECTED";
            public const string gridKeyStringName = "GRID";
            public const string firstIconEntityNameString = "ICON_ACHIEVEMENTS_01";
            public const string nextIconEntityNameString = "ICON_ACHIEVEMENTS_07";
            public const string insignia_next_entity_string = "INSIGNIA_RACER_NEXT";
            public const string insignia_current_entity_string = "INSIGNIA_RACER_CURRENT";
            public const string next_text_entity_string = "TXT_NEXT";
            public const string current_text_entity_string = "TXT_CURRENT";
            public const string name_current_entity_string = "NAME_CURRENT";
            public const string name_next_entity_string = "NAME_NEXT";
            public const string current_entity_string = "CURRENT";
            public const string next_entity_string = "NEXT";
            public const string bounty_total_entity_string = "BOUNTY_TOTAL";
            public const string bounty_earned_entity_string = "BOUNTY_EARNED";
            public const string current_graphic_3_entity = "CURRENT_GRAPHIC_3";
            public const string current_graphic_2_entity = "CURRENT_GRAPHIC_2";
            public const string current_graphic_1_entity = "CURRENT_GRAPHIC_1";
            public const string divider_key = "DIVIDER";
            public const string background_entity_string = "BG_INFO";
            public const string sub_heading_entity_string = "BG_SUB_HEADING";
            public const string title_backing_entity_string = "BG_HEADING";
            public const string achievement_name_key_string = "ACHIEVEMENT_NAME";
            public const string achievement_description_current_key_string = "ACHIEVEMENT_DESCRIPTION_CURRENT";
            public const string achievement_description_next_key_string = "ACHIEVEMENT_DESCRIPTION_NEXT";
            public const string achievement_icon_key_string = "UI_ICON_ACHIEVEMENTS";
            public const string achievement_score_field = "ACHIEVEMENT_SCORE_FIELD";
            public const string bg = "BG";
            public const string achievement_icons_key_string = "UI_STATS_ACHIEVEMENTS_ALL";
            public const string icon_entity_name_start = "ICON_ACHIEVEMENTS_";
            public const string lineEntityNameString = "LINE";
            public const string newInsigniaCopString = "INSIGNIA_COP_NEXT";
            public const string prevInsigniaCopString = "INSIGNIA_COP_CURRENT";
            public const string newInsigniaRacerString = "INSIGNIA_RACER_NEXT";
            public const string prevInsigniaRacerString = "INSIGNIA_RACER_CURRENT";
            public const string iconsKeyStringName = "UI_ICON_ACHIEVEMENTS";
            public const string entityNameOfIcon = "ACHIEVEMENT_ICON_01";
        }

        /// <summary>
        /// Screen that the back button returns to, captured in OnConstruction from the base class's
        /// back button screen.
        /// </summary>
        private int m_InitialBackButton;

        /// <summary>
        /// Maps an achievement ordinal (the array index) to a 1-based icon slot in the grid, or to
        /// -1 when that achievement has no slot for this career. For example, cop ordinal 12 maps
        /// to slot 6, which entity ICON_ACHIEVEMENTS_06 shows. Each table uses slots 1 to 10
        /// exactly once, and both map ordinal 0 to slot 1; OnTransitionIn relies on that when it
        /// searches for a fallback slot.
        /// </summary>
        private int[] m_CopIconsTranslations = new int[] {1, -1, 2, 3, 4, 5, -1, -1, -1, -1, -1, -1, 6, 7, -1, -1, -1, -1, 8, -1, -1, -1, 9, 10};
        private int[] m_RacerIconsTranslations = new int[] {1, -1, 2, 3, 4, 5, -1, -1, -1, -1, -1, -1, -1, -1, -1, 6, 7, 8, -1, 9, -1, 10, -1, -1};

        /// <summary>
        /// Set when the shown dialog came from the multiplayer post-race helper, so that
        /// ReturnFromDialog asks that helper for any follow-up dialog.
        /// </summary>
        private bool m_DialogIsMultiplayer;

        /// <summary>
        /// Set by OnRestartRaceChosen. OnRemovedTransition restarts the race once this layer has
        /// been removed.
        /// </summary>
        private bool m_RestartRaceChosen;

        /// <summary>
        /// Direction of the last arrow tap or swipe. InitializeAnimations reads it to slide pages
        /// in and out from matching sides.
        /// </summary>
        private enum ArrowPressed
        {
            ARROWPRESSED_NONE = 0,

            ARROWPRESSED_LEFT = 1,

            ARROWPRESSED_RIGHT = 2,

            ARROWPRESSED_COUNT = 3
        }

        /// <summary>
        /// Current step of the post-race rank-up sequence. Any value other than RANKANIM_NONE
        /// blocks the OK and back handling and holds the transition out in UpdateCurrentScreen.
        /// </summary>
        private RankAnim m_RankAnimState;

        /// <summary>
        /// Looping pulse used for the OK button glow, the selection frame and the blinking new
        /// achievement icons. It goes 1 to 0 to 1 over 1000 keyframe time units and is restarted
        /// each time it finishes.
        /// </summary>
        private KeyframeTrack m_AlphaTrack;

        private ArrowPressed m_ArrowPressed;

        /// <summary>
        /// Fraction of the bar drawn as the foreground bounty fill, normally 0 to 1 between the
        /// current and next rank thresholds. UpdateBountyString turns it back into a point value.
        /// </summary>
        InterpolatorFloat m_BountyValue;

        /// <summary>
        /// Steps of the rank-up animation, walked by UpdateRankAnim in the order TRANSITIONIN,
        /// FLASH, FILL, then, for each rank gained, TO_NEXT_RANK and FROM_NEXT_RANK back to
        /// TRANSITIONIN.
        /// </summary>
        private enum RankAnim
        {
            RANKANIM_NONE = 0,

            RANKANIM_TRANSITIONIN = 1,

            RANKANIM_FLASH = 2,

            RANKANIM_FILL = 3,

            RANKANIM_TO_NEXT_RANK = 4,

            RANKANIM_FROM_NEXT_RANK = 5,

            RANKANIM_COUNT = 6
        }

        /// <summary>
        /// Target fill of the white background bar. On the post-race page it leads with the new
        /// total, and m_BountyValue catches up to it.
        /// </summary>
        InterpolatorFloat m_BackgroundBountyValue;

        /// <summary>
        /// Achievements awarded in the last event. Entries are removed as the player selects their
        /// icons. While any entries remain, the matching icons blink and the post-race achievements
        /// page can be reached.
        /// </summary>
        List<AchievementID.AchievementID> m_AchievementsAwarded;

        /// <summary>
        /// Quick flash of the white background bar, 1 to 0 to 1 over 250 time units. The
        /// constructor replaces this initial instance, and UpdateRankAnim plays the track once per
        /// rank step.
        /// </summary>
        KeyframeTrack m_WhiteBountyBarAlphaTrack = new KeyframeTrack(0.0f);

        /// <summary>
        /// Zero-based slot (0 to 9) of the selected icon in the grid, not an achievement ordinal.
        /// </summary>
        int m_CurrentSelectedAchievementIndexInIconRange;

        /// <summary>
        /// Makes the pop-in of awarded icons run only on the first transition into the post-race
        /// achievements page.
        /// </summary>
        bool m_AchievementsAwardedAnimated;

        /// <summary>
        /// Distance between neighbouring columns and rows of the icon grid, as fractions of the
        /// view width and height, measured in OnConstruction. Both stay 0 if the grid is missing,
        /// which puts every selection on the same spot.
        /// </summary>
        private float m_AchievementIconIncrementX;

        private float m_AchievementIconIncrementY;

        private CareerType.CareerType m_CareerType;

        /// <summary>
        /// Ranks unlocked by the latest bounty, sorted by rank index in the constructor.
        /// UpdateRankAnim steps through them one at a time.
        /// </summary>
        List<UnlockInfo> m_RankUnlockInfos;

        /// <summary>
        /// Rank shown as current and the rank after it. On the post-race page both start from the
        /// points held before this race's bounty, and they advance as the rank-up animation steps
        /// through the unlocks.
        /// </summary>
        string m_CurrentRankID;

        string m_NextRankID;

        /// <summary>
        /// Position in m_RankUnlockInfos of the rank being shown; it is -1 before the first unlock
        /// is reached.
        /// </summary>
        int m_CurrentRankUnlockIndex;

        /// <summary>
        /// Looping bounty sound started when the bar flash begins. Dispose stops it and
        /// RankAnimFinished keys it off.
        /// </summary>
        Sound m_BountySound;

        /// <summary>
        /// Seconds accumulated since the last awarded icon was queued. They are compared against
        /// m_AchievementSounds, whose entries are the scheduled play times of the achieved sound.
        /// </summary>
        float m_AchievementSoundTime;

        List<float> m_AchievementSounds;

        /// <summary>
        /// Set when ResultsFinished shows the restart prompt. The transition out toward that dialog
        /// then checks the reset tip instead of calling ScreenTransition.
        /// </summary>
        bool m_ResetDialog;

        /// <summary>
        /// True while the can't-go-back dialog is open. A second back press is then ignored, and
        /// OnTransitionIn knows it is returning from that dialog.
        /// </summary>
        bool m_WasInConfirmationDialog;

        /// <summary>
        /// Picks the career, starts the pulse track, builds the flash track and reads the pending
        /// rank unlocks, then resolves the rank to show first. On the post-race bounty page the
        /// rank comes from career points minus the bounty just earned, so the animation starts
        /// where the player stood before the race. For example, with 12000 points and 3000 earned,
        /// the rank lookup uses 9000.
        /// </summary>
        public CareerStatsLayoutLayer(int initialScreen) : base(initialScreen)
        {
            m_DialogIsMultiplayer = false;
            m_RestartRaceChosen = false;
            m_InitialBackButton = 0;
            m_AchievementsAwarded = new List<AchievementID.AchievementID>();
            m_BountyValue = new InterpolatorFloat(0.0f);
            m_ArrowPressed = ArrowPressed.ARROWPRESSED_NONE;
            m_CareerType = Application.GetApplication().GetProgressionManager().GetSelectedCareer();
            m_AchievementsAwardedAnimated = false;
            m_CurrentSelectedAchievementIndexInIconRange = 0;
            m_AlphaTrack = new KeyframeTrack(0.0f);
            m_RankUnlockInfos = new List<UnlockInfo>();
            m_BackgroundBountyValue = new InterpolatorFloat(0.0f);
            m_RankAnimState = RankAnim.RANKANIM_NONE;
            m_WhiteBountyBarAlphaTrack = new KeyframeTrack(1.0f);
            m_CurrentRankUnlockIndex = -1;
            m_BountySound = null;
            m_AchievementSounds = new List<float>();
            m_AchievementSoundTime = 0.0f;
            m_AchievementIconIncrementX = 0.0f;
            m_AchievementIconIncrementY = 0.0f;
            m_ResetDialog = false;

            Application app = Application.GetApplication();

            // In multiplayer the career follows the player's role in the session rather than the
            // career selected in progression.
            if (app.GetNFSMultiplayer() != null)
            {
                m_CareerType = app.GetNFSMultiplayer().GetData().IsCop() ? CareerType.CareerType.CareerType_Cop : CareerType.CareerType.CareerType_Racer;
            }

            // A stats view event is posted for every initial page except the post-race bounty
            // page.
            if (initialScreen != GL.careerstatslayoutlayerscreen_bounty_post_event)
            {
                string statName = m_CareerType == CareerType.CareerType.CareerType_Cop ? "Cop Stats" : "Racer Stats";
                GlobalMembersCareerStatsLayoutLayer.PostStatsEvent(statName);
            }

            m_AlphaTrack.AddKeyframe(0, 1.0f, InterpolationType.INTERP_Linear);
            m_AlphaTrack.AddKeyframe(500, 0f, InterpolationType.INTERP_Linear);
            m_AlphaTrack.AddKeyframe(1000, 1.0f, InterpolationType.INTERP_Linear);
            m_AlphaTrack.Play();

            // Built here but not played; UpdateRankAnim plays it when the bar flash starts.
            m_WhiteBountyBarAlphaTrack.AddKeyframe(0, 1.0f, InterpolationType.INTERP_Linear);
            m_WhiteBountyBarAlphaTrack.AddKeyframe(125, 0f, InterpolationType.INTERP_Linear);
            m_WhiteBountyBarAlphaTrack.AddKeyframe(250, 1.0f, InterpolationType.INTERP_Linear);

            // Fills m_RankUnlockInfos with newly unlocked ranks. SortUnlockVector orders them
            // before use, so the rank-up steps run from the lowest rank to the highest.
            app.GetProgressionManager().GetNewUnlocks(ref m_RankUnlockInfos, ProgressionType.ProgressionType.ProgressionType_Rank);

            GameDescriptionComponent gdc = app.GetGameDescription();

            float careerPoints = app.GetProgressionManager().GetCareerPoints(m_CareerType);

            int bountyEarned = 0;

            // Only the post-race bounty page subtracts this race's bounty. On other pages
            // bountyEarned stays 0, and the rank reflects the full total.
            if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_bounty_post_event &&
                Application.GetApplication().GetRaceLayer() != null &&
                Application.GetApplication().GetRaceLayer().GetRaceComponent() != null)
            {
                bountyEarned = Application.GetApplication().GetRaceLayer().GetRaceComponent().GetBountyEarned();
            }

            SortUnlockVector();

            m_CurrentRankID = gdc.GetCurrentRank(m_CareerType, (int)(careerPoints - bountyEarned)).GetRankID();

            // When no rank follows, the next rank is set to MAXRANKID, and later lookups of its
            // description take the top-rank branches.
            if (gdc.GetNextRank(m_CareerType, (int)(careerPoints - bountyEarned)) != null)
            {
                m_NextRankID = gdc.GetNextRank(m_CareerType, (int)(careerPoints - bountyEarned)).GetRankID();
            }
            else
            {
                m_NextRankID = GL.MAXRANKID;
            }
        }

        /// <summary>
        /// Stops the looping bounty sound if one was started; RankAnimFinished only keys it off.
        /// </summary>
        public void Dispose()
        {
            if (m_BountySound != null)
            {
                m_BountySound.Stop();
            }
        }

        /// <summary>
        /// On both post-race pages the hardware back key is always consumed. Each check below makes
        /// it a no-op while the page is busy; otherwise it opens the can't-go-back dialog once.
        /// Other pages fall through to the base handling.
        /// </summary>
        public override bool OnHardBackKeyEvent()
        {
            if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_bounty_post_event || GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_post_event)
            {
                if (GetCurrentScreenState() != (int)ScreenState.SCREENSTATE_IDLE)
                {
                    // Make sure the back button doesn't function while in the middle of a transition.
                    // Also don't allow backing out if user is NOT consuming input
                    return true;
                }

                if (m_RankAnimState != RankAnim.RANKANIM_NONE || m_WasInConfirmationDialog)
                {
                    return true;
                }

                // Tell user that they can't go back
                m_WasInConfirmationDialog = true;

                // The flag set above stops repeated presses from stacking dialogs. The dialog only
                // needs confirming, so the confirm callback does nothing, and OnTransitionIn
                // clears the flag when the page comes back.
                DialogOptions dialogOptions = new DialogOptions(TextManager.GetInstance().GetString(GL.cant_go_back_string_id), true);
                dialogOptions.SetConfirmCallback(new DialogCallback(OnEmptyConfirm));

                TransitionToDialog(dialogOptions);

                return true;
            }

            return base.OnHardBackKeyEvent();
        }

        private void OnEmptyConfirm()
        {
            // do nothing
        }

        /// <summary>
        /// Lets the base class handle the event first, then turns completed swipes into page
        /// changes on the six listed pages: swipe left goes to the next page and swipe right to the
        /// previous one. The two main post-race pages are not in the list, so swipes do not move
        /// them. Returns false in every case.
        /// </summary>
        public override bool OnLayoutEvent(Event event_)
        {
            base.OnLayoutEvent(event_);

            if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_bounty_civilian ||
                GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_civilian ||
                GetCurrentScreen() == GL.careerstatslayoutlayerscreen_bounty_traffic ||
                GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_traffic ||
                GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_traffic_post_event ||
                GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_civilian_post_event)
            {
                switch (event_.GetType())
                {
                    case (int)sydaro.GameEvent.GameEvent.SWIPE_LEFT_FINISHED: // Next Achievements Screen
                        {
                            OnNextScreenPressed();
                        }
                        break;
                    case (int)sydaro.GameEvent.GameEvent.SWIPE_RIGHT_FINISHED: // Previous Achievements Screen
                        {
                            OnPrevScreenPressed();
                        }
                        break;

                    default:
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Maps an achievement and a career to its icon texture. The first switch covers indices
        /// shared by both careers. TUTORIAL, the four TIER ratings and the other IDs in the career
        /// switches then get a per-career index; TIER4_RATING uses 21 in both. An ID that no switch
        /// matches leaves the index at 0. The index is zero-padded to two digits, so 4 gives
        /// stats_screens/ui_achievement_04.tif and 23 gives stats_screens/ui_achievement_23.tif.
        /// </summary>
        public static string GetAchievementIconTextureFilename(AchievementID.AchievementID achievementID, CareerType.CareerType careerType)
        {
            string textureName;

            int iconIndex = 0;

            switch (achievementID)
            {
                case sydaro.gamedata.AchievementID.AchievementID.BOUNTY: iconIndex = 4; break;
                case sydaro.gamedata.AchievementID.AchievementID.MULTIPLAYER_PLAYED: iconIndex = 23; break;
                case sydaro.gamedata.AchievementID.AchievementID.MULTIPLAYER_WON: iconIndex = 24; break;
                case sydaro.gamedata.AchievementID.AchievementID.SPEED: iconIndex = 22; break;
                case sydaro.gamedata.AchievementID.AchievementID.NITROUS: iconIndex = 5; break;
                case sydaro.gamedata.AchievementID.AchievementID.DRIFT: iconIndex = 14; break;
                case sydaro.gamedata.AchievementID.AchievementID.NUDGE: iconIndex = 15; break;
                case sydaro.gamedata.AchievementID.AchievementID.NEARMISS: iconIndex = 16; break;
                case sydaro.gamedata.AchievementID.AchievementID.COLLIDABLES: iconIndex = 20; break;
                case sydaro.gamedata.AchievementID.AchievementID.HANDBRAKE: iconIndex = 18; break;
                case sydaro.gamedata.AchievementID.AchievementID.CLEANDRIVING: iconIndex = 17; break;
                case sydaro.gamedata.AchievementID.AchievementID.DISTANCE: iconIndex = 19; break;
                case sydaro.gamedata.AchievementID.AchievementID.EVENT_INTERCEPTOR: iconIndex = 10; break;
            }
            
            if (careerType == CareerType.CareerType.CareerType_Cop)
            {
                switch (achievementID)
                {
                    case sydaro.gamedata.AchievementID.AchievementID.TUTORIAL: iconIndex = 9; break;
                    case sydaro.gamedata.AchievementID.AchievementID.TIER1_RATING: iconIndex = 1; break;
                    case sydaro.gamedata.AchievementID.AchievementID.TIER2_RATING: iconIndex = 2; break;
                    case sydaro.gamedata.AchievementID.AchievementID.TIER3_RATING: iconIndex = 3; break;
                    case sydaro.gamedata.AchievementID.AchievementID.TIER4_RATING: iconIndex = 21; break;
                    case sydaro.gamedata.AchievementID.AchievementID.SPIKESTRIP_OILSLICK: iconIndex = 6; break;
                    case sydaro.gamedata.AchievementID.AchievementID.ROADBLOCK_OVERDRIVE: iconIndex = 7; break;
                    case sydaro.gamedata.AchievementID.AchievementID.EMP_JAMMER: iconIndex = 8; break;
                    case sydaro.gamedata.AchievementID.AchievementID.EVENT_APB_ROADRACE: iconIndex = 12; break;
                    case sydaro.gamedata.AchievementID.AchievementID.EVENT_CRACKDOWN_ELIMINATOR: iconIndex = 11; break;
                    case sydaro.gamedata.AchievementID.AchievementID.EVENT_TIMEATTACK_SPEEDTRAP: iconIndex = 13; break;
                }
            }

            if (careerType == CareerType.CareerType.CareerType_Racer)
            {
                switch (achievementID)
                {
                    case sydaro.gamedata.AchievementID.AchievementID.TUTORIAL: iconIndex = 34; break;
                    case sydaro.gamedata.AchievementID.AchievementID.TIER1_RATING: iconIndex = 25; break;
                    case sydaro.gamedata.AchievementID.AchievementID.TIER2_RATING: iconIndex = 26; break;
                    case sydaro.gamedata.AchievementID.AchievementID.TIER3_RATING: iconIndex = 27; break;
                    case sydaro.gamedata.AchievementID.AchievementID.TIER4_RATING: iconIndex = 21; break;
                    case sydaro.gamedata.AchievementID.AchievementID.SPIKESTRIP_OILSLICK: iconIndex = 28; break;
                    case sydaro.gamedata.AchievementID.AchievementID.ROADBLOCK_OVERDRIVE: iconIndex = 29; break;
                    case sydaro.gamedata.AchievementID.AchievementID.EMP_JAMMER: iconIndex = 30; break;
                    case sydaro.gamedata.AchievementID.AchievementID.EVENT_APB_ROADRACE: iconIndex = 31; break;
                    case sydaro.gamedata.AchievementID.AchievementID.EVENT_CRACKDOWN_ELIMINATOR: iconIndex = 32; break;
                    case sydaro.gamedata.AchievementID.AchievementID.EVENT_TIMEATTACK_SPEEDTRAP: iconIndex = 33; break;
                }
            }

            textureName = "stats_screens/ui_achievement_" + (iconIndex < 10 ? "0" : "") + iconIndex + ".tif";

            return textureName;
        }

        /// <summary>
        /// After a multiplayer post-race dialog closes, the helper may have another dialog to show;
        /// if it has none, this layer transitions out and is removed. The base handling runs in
        /// every case, including the single-player path.
        /// </summary>
        public override void ReturnFromDialog()
        {
            if (m_DialogIsMultiplayer)
            {
                PostRaceHelper postRaceHelper = Application.GetApplication().GetNFSMultiplayer().GetPostRaceHelper();
                if (postRaceHelper != null && postRaceHelper.ShowNewDialogNoArgs())
                {
                    m_DialogIsMultiplayer = true;
                    TransitionToDialog(postRaceHelper.GetDialogOptions());
                }
                else
                {
                    TransitionAndRemove();
                }
            }

            base.ReturnFromDialog();
        }

        /// <summary>
        /// Builds the insignia texture from the last two characters of the rank ID. It picks the
        /// cop set when the ID contains "cop" anywhere (case-sensitive) and the racer set
        /// otherwise. For example, an ID containing "cop" and ending in 07 gives
        /// stats_screens/ui_insignia_cop_07.tif. An ID shorter than two characters makes Substring
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public static string GetRankIconTextureFilename(string rankID)
        {
            string textureName;

            string suffix = rankID.Substring(rankID.Length - 2);

            if (rankID.IndexOf("cop") != -1)
            {
                textureName = "stats_screens/ui_insignia_cop_" + suffix + ".tif";
            }
            else
            {
                textureName = "stats_screens/ui_insignia_racer_" + suffix + ".tif";
            }

            return textureName;
        }

        public override void OnDraw(SpriteGraphics sg)
        {
            base.OnDraw(sg);
        }

        /// <summary>
        /// Prepares the page about to appear. When the can't-go-back dialog closes, it only redraws
        /// the bounty stats without animation. Otherwise it colours post-race pages for their
        /// career, forces the career from the page, picks the icon slot to preselect and fills the
        /// page. Bounty pages get the rank and bounty bar. Achievement pages get the icon grid, a
        /// heading and an awarded/available points field such as 120/480.
        /// </summary>
        protected override void OnTransitionIn()
        {
            // This runs before the career is forced below, so the fallback search inside it uses
            // the career from before this page.
            int firstAchievedAchievementIndex = GetFirstAchievedAchievementIndex();

            if (m_WasInConfirmationDialog)
            {
                m_WasInConfirmationDialog = false;
                base.OnTransitionIn();
                InitialiseCareerStats(false);
                return;
            }

            // Post-race pages recolour the layout for the career chosen in the constructor.
            if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_bounty_post_event ||
                GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_post_event)
            {
                UpdateColourForCareer((int)m_CareerType);
            }

            // Update Career Type based on current sub-screen...
            if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_bounty_traffic ||
                GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_traffic ||
                GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_traffic_post_event)
            {
                m_CareerType = CareerType.CareerType.CareerType_Racer;
            }
            else if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_bounty_civilian ||
                        GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_civilian ||
                        GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_civilian_post_event)
            {
                m_CareerType = CareerType.CareerType.CareerType_Cop;
            }

            // Get the current icon to select
            int iconIndex;

            // Preselects the icon for the lowest awarded achievement, or else the first one with a
            // level above 0. If that ordinal has no slot in this career's table, the loop scans
            // from ordinal 0 for the first positive entry. Ordinal 0 maps to slot 1 in both
            // tables, so the scan stops at once and selects slot 0. Slot numbers are 1-based,
            // hence the decrement.
            if (m_CareerType == CareerType.CareerType.CareerType_Cop)
            {
                iconIndex = m_CopIconsTranslations[firstAchievedAchievementIndex];
            }
            else
            {
                iconIndex = m_RacerIconsTranslations[firstAchievedAchievementIndex];
            }

            if (iconIndex > 0)
            {
                m_CurrentSelectedAchievementIndexInIconRange = iconIndex - 1;
            }
            else
            {
                iconIndex = 0;
                int[] translationTable = (m_CareerType == CareerType.CareerType.CareerType_Cop ? m_CopIconsTranslations : m_RacerIconsTranslations);

                while ((m_CurrentSelectedAchievementIndexInIconRange = translationTable[iconIndex]) <= 0)
                {
                    iconIndex++;
                }

                m_CurrentSelectedAchievementIndexInIconRange--;
            }

            if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_bounty_civilian ||
                GetCurrentScreen() == GL.careerstatslayoutlayerscreen_bounty_traffic)
            {
                // The non-post-race bounty pages recompute the rank from the full career points
                // each time, because the arrows switch between cop and racer pages and
                // m_CareerType changes with them.
                UpdateRankID();
                UpdateTitle(GL.UI_STATS_TITLE);
                InitialiseCareerStats();
            }
            else if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_bounty_post_event)
            {
                // The post-race bounty page keeps the pre-race rank from the constructor and
                // animates the bar from the old total to the new one.
                InitializePostRaceTitle();
                InitialiseCareerStats(true);
            }
            else if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_civilian ||
                     GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_traffic)
            {
                UpdateTitle(GL.UI_STATS_TITLE);
                InitialiseAchievements();

                ImmutableText headingText = GetCurrentLayout().GetEntity(GL.headingEntityName) as ImmutableText;
                headingText.SetStringId(GL.UI_ACHIEVEMENTS_TITLE);

                // The score field counts the career shown on this page, taken from the screen ID
                // rather than from m_CareerType.
                CareerType.CareerType careerType = (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_civilian ? CareerType.CareerType.CareerType_Cop : CareerType.CareerType.CareerType_Racer);

                int totalAchievementPointsAwarded = Application.GetApplication().GetAchievements().CalculateAwardedWP7Points(careerType);
                int totalAchievementPointsAvailable = Application.GetApplication().GetAchievements().CalculateAllWP7Points(careerType);

                GetCurrentLayout().SetMutableText("ACHIEVEMENT_SCORE_FIELD", totalAchievementPointsAwarded + "/" + totalAchievementPointsAvailable);
            }
            else if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_traffic_post_event ||
                     GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_civilian_post_event)
            {
                UpdateTitle(GL.UI_ACHIEVEMENTS_TITLE);
                InitialiseAchievements();

                ImmutableText headingText = GetCurrentLayout().GetEntity(GL.headingEntityName) as ImmutableText;
                headingText.SetStringId((GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_civilian_post_event) ? GL.UI_COP_TITLE : GL.UI_RACER_TITLE);

                CareerType.CareerType careerType = (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_civilian_post_event ? CareerType.CareerType.CareerType_Cop : CareerType.CareerType.CareerType_Racer);

                int totalAchievementPointsAwarded = Application.GetApplication().GetAchievements().CalculateAwardedWP7Points(careerType);
                int totalAchievementPointsAvailable = Application.GetApplication().GetAchievements().CalculateAllWP7Points(careerType);

                GetCurrentLayout().SetMutableText("ACHIEVEMENT_SCORE_FIELD", totalAchievementPointsAwarded + "/" + totalAchievementPointsAvailable);
            }
            else if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_post_event)
            {
                InitializePostRaceTitle();

                // When the page returns from a dialog, the grid is left as it is. The selection is
                // not reapplied, so no further awarded entry is cleared.
                if (!IsDialogTransition())
                {
                    InitialiseAchievements();
                }

                int totalAchievementPointsAwarded = Application.GetApplication().GetAchievements().CalculateAwardedWP7Points(m_CareerType);
                int totalAchievementPointsAvailable = Application.GetApplication().GetAchievements().CalculateAllWP7Points(m_CareerType);

                GetCurrentLayout().SetMutableText("ACHIEVEMENT_SCORE_FIELD", totalAchievementPointsAwarded + "/" + totalAchievementPointsAvailable);
            }

            base.OnTransitionIn();
        }

        /// <summary>
        /// Once the post-race achievements page is fully shown in single-player, the progression
        /// manager checks whether the all-achievements popup is due.
        /// </summary>
        protected override void OnFinishedTransitionIn()
        {
            int currentScreen = GetCurrentScreen();
            if (currentScreen == GL.careerstatslayoutlayerscreen_achievements_post_event)
            {
                if (Application.GetApplication().GetNFSMultiplayer() == null)
                {
                    // Career, CHECK NEW POPUP
                    Application.GetApplication().GetProgressionManager().CheckAllAchievementsUnlockedPopup();
                }
            }
        }

        protected override void OnTransitionOut()
        {
            base.OnTransitionOut();
        }

        /// <summary>
        /// Binds taps only for the bounty_civilian, bounty_post_event, achievements_civilian and
        /// achievements_post_event pages, each only if the layer contains it. Back buttons return
        /// to the initial back screen, left and right arrows call the previous and next handlers,
        /// and OK buttons finish the results. Achievement pages also get one button per icon slot.
        /// Each back or OK sub-layout is cloned before its button is attached, and a missing
        /// sub-layout is skipped.
        /// </summary>
        protected override void InitializeInputCallbacksOnLayouts()
        {
            if (ContainsScreen(GL.careerstatslayoutlayerscreen_bounty_civilian))
            {
                SubLayout subLayout = GetLayout(GL.careerstatslayoutlayerscreen_bounty_civilian).GetSubLayout(GL.back_button_string);

                if (subLayout != null)
                {
                    subLayout.CloneReferencedLayout();
                    AddButton(new LayoutButton(subLayout.GetLayout(), GL.back_button_element_string, new LayoutButtonTapCallback(OnBackPressed), SoundLoader.GetUISoundBack()));
                }

                AddButton(new LayoutButton(GetLayout(GL.careerstatslayoutlayerscreen_bounty_civilian), GL.bounty_left_arrow, new LayoutButtonTapCallback(OnPrevScreenPressed), SoundLoader.GetUISoundNavigate()));
                AddButton(new LayoutButton(GetLayout(GL.careerstatslayoutlayerscreen_bounty_civilian), GL.bounty_right_arrow, new LayoutButtonTapCallback(OnNextScreenPressed), SoundLoader.GetUISoundNavigate()));
            }

            if (ContainsScreen(GL.careerstatslayoutlayerscreen_bounty_post_event))
            {
                SubLayout subLayout = GetLayout(GL.careerstatslayoutlayerscreen_bounty_post_event).GetSubLayout(GL.ok_button_string);

                if (subLayout != null)
                {
                    subLayout.CloneReferencedLayout();
                    AddButton(new LayoutButton(subLayout.GetLayout(), GL.ok_button_element_string, new LayoutButtonTapCallback(OnOKPressed), SoundLoader.GetUISoundNavigate()));
                }
            }

            if (ContainsScreen(GL.careerstatslayoutlayerscreen_achievements_civilian))
            {
                SubLayout subLayout = GetLayout(GL.careerstatslayoutlayerscreen_achievements_civilian).GetSubLayout(GL.back_button_string);

                if (subLayout != null)
                {
                    subLayout.CloneReferencedLayout();
                    AddButton(new LayoutButton(subLayout.GetLayout(), GL.back_button_element_string, new LayoutButtonTapCallback(OnBackPressed), SoundLoader.GetUISoundBack()));
                }

                AddButton(new LayoutButton(GetLayout(GL.careerstatslayoutlayerscreen_achievements_civilian), GL.bounty_left_arrow, new LayoutButtonTapCallback(OnPrevScreenPressed), SoundLoader.GetUISoundNavigate()));
                AddButton(new LayoutButton(GetLayout(GL.careerstatslayoutlayerscreen_achievements_civilian), GL.bounty_right_arrow, new LayoutButtonTapCallback(OnNextScreenPressed), SoundLoader.GetUISoundNavigate()));

                AddAchievementButtons(GL.careerstatslayoutlayerscreen_achievements_civilian);
            }

            if (ContainsScreen(GL.careerstatslayoutlayerscreen_achievements_post_event))
            {
                SubLayout subLayout = GetLayout(GL.careerstatslayoutlayerscreen_achievements_post_event).GetSubLayout(GL.ok_button_string);

                if (subLayout != null)
                {
                    subLayout.CloneReferencedLayout();
                    AddButton(new LayoutButton(subLayout.GetLayout(), GL.ok_button_element_string, new LayoutButtonTapCallback(OnOKPressed), SoundLoader.GetUISoundNavigate()));
                }

                AddAchievementButtons(GL.careerstatslayoutlayerscreen_achievements_post_event);
            }
        }

        /// <summary>
        /// Per-frame update. The bars, pulse, queued achievement sounds and OK glow update in every
        /// state. The interpolated bar values and the rank-up machine advance only while idle, so
        /// the fill waits until the page has finished transitioning in. During transition out it
        /// waits for the UI camera, the layout and the rank animation before completing the screen
        /// change.
        /// </summary>
        protected override void UpdateCurrentScreen(Timestep timestep)
        {
            int currentScreenState = GetCurrentScreenState();

            if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_bounty_civilian ||
                GetCurrentScreen() == GL.careerstatslayoutlayerscreen_bounty_traffic ||
                GetCurrentScreen() == GL.careerstatslayoutlayerscreen_bounty_post_event)
            {
                // The bar sub-layouts are driven from the interpolators every frame, and the white
                // background bar is faded by the flash track.
                if (GetCurrentLayout().GetSubLayout(GL.bar_key_string) != null)
                {
                    UpdateSubLayoutBar(GetCurrentLayout().GetSubLayout(GL.bar_key_string), m_BountyValue.GetValue());
                    UpdateSubLayoutBar(GetCurrentLayout().GetSubLayout(GL.bar_background_key_string), m_BackgroundBountyValue.GetValue());
                    GetCurrentLayout().GetSubLayout(GL.bar_background_key_string).GetLayout().SetAlphaFactor(m_WhiteBountyBarAlphaTrack.GetValue());
                }
            }


            // The pulse track is restarted whenever it ends, so the 1-0-1 pulse loops without end.
            m_AlphaTrack.OnUpdate(timestep);
            if (m_AlphaTrack.IsFinished())
            {
                m_AlphaTrack.Reset();
                m_AlphaTrack.Play();
            }

            
            // Plays the achieved sound for every scheduled time already reached. Several entries
            // due in the same frame each create their own sound.
            m_AchievementSoundTime += timestep.GetSeconds();
            foreach (float time in m_AchievementSounds)
            {
                if (time <= m_AchievementSoundTime)
                {
                    new Sound("ui/unique/achieved", default(bullet.btVector3), true);
                }
            }

            // Due entries are removed in a separate loop, because removing inside the foreach
            // would invalidate the enumerator. Walking backwards keeps RemoveAt from skipping
            // elements.
            for (int i = m_AchievementSounds.Count - 1; i >= 0; i--)
            {
                if (m_AchievementSounds[i] <= m_AchievementSoundTime)
                {
                    m_AchievementSounds.RemoveAt(i);
                }
            }

            // When the page has an OK button, its white glow is forced visible and its alpha
            // follows the pulse track, from 255 down to 0 and back.
            if (GetCurrentLayout().GetSubLayout(GL.ok_button_string) != null)
            {
                GetCurrentLayout().GetSubLayout(GL.ok_button_string).GetLayout().GetSubLayout(GL.ok_button_element_string).GetLayout().GetColoredEntity(GL.whiteBtnEntityNameString).SetVisible(true);
                GetCurrentLayout().GetSubLayout(GL.ok_button_string).GetLayout().GetSubLayout(GL.ok_button_element_string).GetLayout().GetColoredEntity(GL.whiteBtnEntityNameString).SetAlpha((byte)(255 * m_AlphaTrack.GetValue()));
            }
            // The flash track only changes value after UpdateRankAnim has played it.
            m_WhiteBountyBarAlphaTrack.OnUpdate(timestep);

            // TRANSITIONIN ends as soon as the layout stops transitioning.
            if (currentScreenState == (int)ScreenState.SCREENSTATE_TRANSITIONIN)
            {
                if (!m_Layouts[GetCurrentScreen()].IsInTransition())
                {
                    TransitionToScreenState((int)ScreenState.SCREENSTATE_IDLE);
                }
            }
            else if (currentScreenState == (int)ScreenState.SCREENSTATE_IDLE)
            {
                // The interpolators only advance here, so a target set during the transition in
                // starts filling once the page is idle.
                m_BountyValue.OnUpdate(timestep);
                m_BackgroundBountyValue.OnUpdate(timestep);

                if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_bounty_post_event)
                {
                    UpdateRankAnim();
                    UpdateBountyString();
                }

                if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_civilian ||
                   GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_traffic   ||
                   GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_traffic_post_event ||
                   GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_civilian_post_event ||
                   GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_post_event)
                {
                    // On achievement pages the selection frame pulses, and awarded icons blink
                    // until they are selected.
                    GetCurrentLayout().GetSubLayout(GL.pages_key_string).GetLayout().GetSubLayout(GL.selected_button_key_string).GetLayout().SetAlphaFactor(m_AlphaTrack.GetValue());
                    UpdateNewAchievements();
                }
            }
            else if (currentScreenState == (int)ScreenState.SCREENSTATE_TRANSITIONOUT)
            {
                // Win screen is no longer animating
                if (!LayoutLayerFactory.GetInstance().IsUICameraAnimating() &&
                     !m_Layouts[GetCurrentScreen()].IsInTransition() &&
                     m_RankAnimState == RankAnim.RANKANIM_NONE)
                {
                    // If the restart prompt from ResultsFinished is the pending target, the reset
                    // tip is enqueued when the race was reset and the tip wants checking, and the
                    // flag is cleared. Otherwise the screen transition proceeds. Either way the
                    // update ends here.
                    if (GetNextTransition() == sydaro.ui.ScreenTransition.SCREENTRANSITION_TODIALOG && m_ResetDialog)
                    {
                        if (Application.GetApplication().GetRaceLayer() != null &&
                            Application.GetApplication().GetRaceLayer().GetRaceComponent() != null)
                        {
                            RaceComponent raceComponent = Application.GetApplication().GetRaceLayer().GetRaceComponent();

                            if (raceComponent.HasReset() && PopUpTipManager.GetInstance().epicFail.ShouldCheck())
                            {
                                PopUpTipManager.GetInstance().epicFail.Enqueue();
                            }
                        }

                        m_ResetDialog = false;
                    }
                    else
                    {
                        this.ScreenTransition();
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Press and move events are swallowed without calling the base handlers; only a release
        /// has meaning here.
        /// </summary>
        protected override void OnPointerPress(PointerPressEvent e)
        {
            // eat
        }

        protected override void OnPointerMove(PointerMoveEvent e)
        {
            // eat
        }

        /// <summary>
        /// A tap on the post-race bounty page during the rank-up animation skips it. The rank is
        /// recomputed from the full career points, and the animation is marked finished, which
        /// shows OK and checks popups. The page is then redrawn without animation, and the badge
        /// scales are reset to 1.
        /// </summary>
        protected override void OnPointerRelease(PointerReleaseEvent e)
        {
            if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_bounty_post_event)
            {
                if (m_RankAnimState != RankAnim.RANKANIM_NONE)
                {
                    Application app = Application.GetApplication();

                    GameDescriptionComponent gdc = app.GetGameDescription();

                    float careerPoints = app.GetProgressionManager().GetCareerPoints(m_CareerType);

                    m_CurrentRankID = gdc.GetCurrentRank(m_CareerType, (int)careerPoints).GetRankID();

                    if (gdc.GetNextRank(m_CareerType, (int)careerPoints) != null)
                    {
                        m_NextRankID = gdc.GetNextRank(m_CareerType, (int)careerPoints).GetRankID();
                    }
                    else
                    {
                        m_NextRankID = GL.MAXRANKID;
                    }

                    RankAnimFinished();
                    InitialiseCareerStats();
                    AnimateRankUpReset();
                }
            }
        }

        /// <summary>
        /// Takes the awarded-achievement list from the achievements system and empties it in trial
        /// mode, then measures the icon grid. Slots 01 and 07 are measured on the post-race
        /// achievements page, or on the civilian achievements page if that page is absent. With
        /// five columns, slot 07 sits one column right and one row down from slot 01, so the
        /// differences give both steps. For example, on an 800-wide view, lefts of 100 and 180 give
        /// an X step of 0.1.
        /// </summary>
        public override void OnConstruction()
        {
            m_AchievementsAwarded = Application.GetApplication().GetAchievements().GetAwardedAchievements();

            if (SYDARO.TrialMode)
            {
                m_AchievementsAwarded.Clear();
            }

            int achievementsPostEventScreen = GL.careerstatslayoutlayerscreen_achievements_post_event;

            if (!ContainsScreen(achievementsPostEventScreen))
            {
                achievementsPostEventScreen = GL.careerstatslayoutlayerscreen_achievements_civilian;
            }

            if (ContainsScreen(achievementsPostEventScreen))
            {
                SubLayout achievementGrid = GetLayout(achievementsPostEventScreen).GetSubLayout(GL.achievement_icons_key_string);

                float width = Application.GetApplication().GetM3GView().GetWidth();
                float height = Application.GetApplication().GetM3GView().GetHeight();

                if (achievementGrid != null)
                {
                    FloatRectangle firstIcon = achievementGrid.GetLayout().GetEntityRect(GL.firstIconEntityNameString, 0f, 0f, width, height);
                    FloatRectangle nextIcon = achievementGrid.GetLayout().GetEntityRect(GL.nextIconEntityNameString, 0f, 0f, width, height);
                    m_AchievementIconIncrementX = (nextIcon.Left - firstIcon.Left) / width;
                    m_AchievementIconIncrementY = (nextIcon.Top - firstIcon.Top) / height;
                }
            }

            // The back screen is read only after base construction has run.
            base.OnConstruction();
            m_InitialBackButton = GetBackButtonScreen();
        }

        /// <summary>
        /// Registers the entities that InitializeAnimations moves, for every page this layer holds,
        /// against the full view rectangle. Bounty pages register the badges, texts, bar parts and
        /// backgrounds; the post-race page skips BOUNTY_TOTAL and adds the OK button. Achievement
        /// pages register the grid, texts, selection frame and the ten icon slots, plus OK and BG
        /// on the post-race page.
        /// </summary>
        protected override void CreateAnimations()
        {
            base.CreateAnimations();

            float width = Application.GetApplication().GetM3GView().GetWidth();
            float height = Application.GetApplication().GetM3GView().GetHeight();

            FloatRectangle screenRect = new FloatRectangle(0f, 0f, width, height);

            foreach (KeyValuePair<int, LayoutContainer> layoutPair in m_Layouts)
            {
                Layout baseLayout = layoutPair.Value.GetLayout();

                switch (layoutPair.Key)
                {
                    case GL.careerstatslayoutlayerscreen_bounty_civilian:
                    case GL.careerstatslayoutlayerscreen_bounty_traffic:
                    case GL.careerstatslayoutlayerscreen_bounty_post_event:
                        {
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.insignia_next_entity_string), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.insignia_current_entity_string), screenRect, layoutPair.Key);

                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.next_text_entity_string), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.current_text_entity_string), screenRect, layoutPair.Key);

                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.name_current_entity_string), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.name_next_entity_string), screenRect, layoutPair.Key);

                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.current_entity_string), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.next_entity_string), screenRect, layoutPair.Key);

                            if (layoutPair.Key != GL.careerstatslayoutlayerscreen_bounty_post_event)
                            {
                                CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.bounty_total_entity_string), screenRect, layoutPair.Key);
                            }

                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.bounty_earned_entity_string), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.headingEntityName), screenRect, layoutPair.Key);

                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.current_graphic_3_entity), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.current_graphic_2_entity), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.current_graphic_1_entity), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.divider_key), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.background_entity_string), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.sub_heading_entity_string), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.title_backing_entity_string), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.bar_key_string), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.bar_background_key_string), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.bar_backing_key_string), screenRect, layoutPair.Key);

                            if (layoutPair.Key == GL.careerstatslayoutlayerscreen_bounty_post_event)
                            {
                                AddBottomRightPageButton(GL.ok_button_string, GL.ok_button_element_string, screenRect, layoutPair.Key);
                            }

                            break;
                        }
                    case GL.careerstatslayoutlayerscreen_achievements_civilian:
                    case GL.careerstatslayoutlayerscreen_achievements_traffic:
                    case GL.careerstatslayoutlayerscreen_achievements_post_event:
                    case GL.careerstatslayoutlayerscreen_achievements_traffic_post_event:
                    case GL.careerstatslayoutlayerscreen_achievements_civilian_post_event:
                        {
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.gridKeyStringName), screenRect, layoutPair.Key);

                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.achievement_name_key_string), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.achievement_description_current_key_string), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.achievement_description_next_key_string), screenRect, layoutPair.Key);

                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.selected_button_key_string), screenRect, layoutPair.Key);

                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.headingEntityName), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.title_backing_entity_string), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.achievement_icon_key_string), screenRect, layoutPair.Key);
                            CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.achievement_score_field), screenRect, layoutPair.Key);

                            if (layoutPair.Key == GL.careerstatslayoutlayerscreen_achievements_post_event)
                            {
                                AddBottomRightPageButton(GL.ok_button_string, GL.ok_button_element_string, screenRect, layoutPair.Key);
                                CreateAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.bg), screenRect, layoutPair.Key);
                            }

                            SubLayout achievementSubLayout = baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetSubLayout(GL.achievement_icons_key_string);
                            if (achievementSubLayout != null)
                            {
                                for (int i = GL.first_icon_entity_index; i <= GL.last_icon_entity_index; ++i)
                                {
                                    string achievementEntityName = GL.icon_entity_name_start + (i < 10 ? "0" : "") + i;

                                    CreateAnimatedEntity(achievementSubLayout.GetLayout().GetEntity(achievementEntityName), screenRect, layoutPair.Key);
                                }
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Starts the page animations for the current state. Pages enter from the left unless the
        /// left arrow was used, and leave to the right unless it was. On entry the background parts
        /// start at the minimum delay and the texts 1.5 later; on exit both groups leave together.
        /// With a minimum delay of 0.2, entry uses 0.2 and 1.7, and exit uses 0.2 for both.
        /// </summary>
        protected override void InitializeAnimations()
        {
            base.InitializeAnimations();

            ScreenState curScreenState = (ScreenState)GetCurrentScreenState();
            TransitionType transitionType = TransitionType.FROM_LEFT;
            TransitionFlags transitionFlags = TransitionFlags.ALPHA_FADEIN;

            if (m_ArrowPressed == ArrowPressed.ARROWPRESSED_LEFT)
            {
                transitionType = TransitionType.FROM_RIGHT;
            }

            bool playTitleTransition = true;

            Layout baseLayout = GetCurrentLayout();

            InitializeCommonAnimations(playTitleTransition, curScreenState, 0f);

            float initialDelay = GetMinInitialDelay();
            float secondaryAnimDelay = GL.valueToBeRefined + GetMinInitialDelay();

            if (curScreenState == ScreenState.SCREENSTATE_TRANSITIONOUT)
            {
                transitionFlags = TransitionFlags.ALPHA_FADEOUT;
                transitionType = ((m_ArrowPressed == ArrowPressed.ARROWPRESSED_LEFT) ? TransitionType.TO_LEFT : TransitionType.TO_RIGHT);
                secondaryAnimDelay -= GL.valueToBeRefined;
            }

            switch (GetCurrentScreen())
            {
                case GL.careerstatslayoutlayerscreen_bounty_civilian:
                case GL.careerstatslayoutlayerscreen_bounty_traffic:
                case GL.careerstatslayoutlayerscreen_bounty_post_event:
                    {
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.divider_key), transitionType, transitionFlags, initialDelay);
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.background_entity_string), transitionType, transitionFlags, initialDelay);
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.title_backing_entity_string), transitionType, transitionFlags, initialDelay);
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.sub_heading_entity_string), transitionType, transitionFlags, initialDelay);
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.bar_key_string), transitionType, transitionFlags, initialDelay);
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.bar_background_key_string), transitionType, transitionFlags, initialDelay);
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.bar_backing_key_string), transitionType, transitionFlags, initialDelay);

                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.current_graphic_3_entity), transitionType, transitionFlags, initialDelay);
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.current_graphic_2_entity), transitionType, transitionFlags, initialDelay);
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.current_graphic_1_entity), transitionType, transitionFlags, initialDelay);

                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.name_current_entity_string), transitionType, transitionFlags, secondaryAnimDelay);
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.name_next_entity_string), transitionType, transitionFlags, secondaryAnimDelay);

                        // Point values and labels use TRANSITIONTYPE_NONE, so they only fade,
                        // while names and insignia slide with the page.
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.current_entity_string), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, secondaryAnimDelay);
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.next_entity_string), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, secondaryAnimDelay);

                        if (GetCurrentScreen() != GL.careerstatslayoutlayerscreen_bounty_post_event)
                        {
                            AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity
                                (GL.bounty_total_entity_string), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, secondaryAnimDelay);
                        }
                        else
                        {
                            // On the post-race page the OK button and its line are held at their
                            // layout position with no delay. AnimateButtonOKOn slides them in once
                            // the rank animation finishes.
                            Entity okButton = GetCurrentLayout().GetEntity(GL.ok_button_element_string);

                            if (okButton != null)
                            {
                                m_Layouts[GetCurrentScreen()].GetAnimatedEntity(okButton).SetTargetPosition(1.0f, 1.0f, 1.0f, 1.0f, InterpolationType.INTERP_SmoothIn);
                                AnimateEntity(okButton, TransitionType.TO_POSITION, TransitionFlags.TRANSITIONFLAG_NONE, 0.0f);
                            }

                            SubLayout uiButtonOk = GetCurrentLayout().GetSubLayout(GL.ok_button_string);

                            if (uiButtonOk != null)
                            {
                                Entity line = uiButtonOk.GetLayout().GetEntity(GL.lineEntityNameString);

                                if (line != null)
                                {
                                    m_Layouts[GetCurrentScreen()].GetAnimatedEntity(line).SetTargetPosition(1.0f, 1.0f, 1.0f, 1.0f, InterpolationType.INTERP_SmoothIn);
                                    AnimateEntity(line, TransitionType.TO_POSITION, TransitionFlags.TRANSITIONFLAG_NONE, 0.0f);
                                }
                            }
                        }

                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.bounty_earned_entity_string), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, secondaryAnimDelay);
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.headingEntityName), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, secondaryAnimDelay);

                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.insignia_next_entity_string), transitionType, transitionFlags, secondaryAnimDelay);
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.insignia_current_entity_string), transitionType, transitionFlags, secondaryAnimDelay);

                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.next_text_entity_string), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, secondaryAnimDelay);
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.current_text_entity_string), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, secondaryAnimDelay);

                        // Bounty pages that are exiting hide the white background bar and return
                        // at once.
                        if (curScreenState == ScreenState.SCREENSTATE_TRANSITIONOUT)
                        {
                            GetCurrentLayout().SetEntityVisible(GL.bar_background_key_string, false);
                            return;
                        }

                        break;
                    }
                case GL.careerstatslayoutlayerscreen_achievements_civilian:
                case GL.careerstatslayoutlayerscreen_achievements_traffic:
                case GL.careerstatslayoutlayerscreen_achievements_post_event:
                case GL.careerstatslayoutlayerscreen_achievements_traffic_post_event:
                case GL.careerstatslayoutlayerscreen_achievements_civilian_post_event:
                    {
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.gridKeyStringName), transitionType, transitionFlags, initialDelay);
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.title_backing_entity_string), transitionType, transitionFlags, initialDelay);

                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.achievement_icon_key_string), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, secondaryAnimDelay);
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.achievement_name_key_string), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, secondaryAnimDelay);
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.achievement_description_current_key_string), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, secondaryAnimDelay);
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.achievement_description_next_key_string), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, secondaryAnimDelay);

                        // The selection frame moves to the preselected slot's grid position with a
                        // smooth interpolation.
                        float anchorOffsetX = 0.0f, anchorOffsetY = 0.0f;
                        GetAnchorOffsetsForAchievementSelection(m_CurrentSelectedAchievementIndexInIconRange, ref anchorOffsetX, ref anchorOffsetY);

                        AnimatedEntity selectedAnimatedEntity = m_Layouts[GetCurrentScreen()].GetAnimatedEntity(baseLayout.GetEntity(GL.selected_button_key_string));
                        selectedAnimatedEntity.SetTargetPosition(anchorOffsetX, anchorOffsetY, anchorOffsetX, anchorOffsetY, InterpolationType.INTERP_Smooth);

                        AnimateEntity(baseLayout.GetEntity(GL.selected_button_key_string), TransitionType.TO_POSITION, transitionFlags, secondaryAnimDelay);

                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.headingEntityName), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, secondaryAnimDelay);
                        AnimateEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.achievement_score_field), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, secondaryAnimDelay);

                        // Every ordinal is passed in; AnimateAchievement skips those with no slot
                        // in the current career's table.
                        for (int i = 0; i < GL.NUM_ACHIV_ORDINAL_TYPES; ++i)
                        {
                            AnimateAchievement(i, transitionFlags, secondaryAnimDelay, false);
                        }

                        // Only on the first entry into the post-race achievements page, each
                        // awarded icon pops in, starting 2.0 after the page begins and 0.25 apart.
                        // For example, three awards pop at 2.0, 2.25 and 2.5.
                        if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_post_event &&
                            curScreenState == ScreenState.SCREENSTATE_TRANSITIONIN &&
                            !m_AchievementsAwardedAnimated)
                        {
                            m_AchievementsAwardedAnimated = true;
                            float delay = 2.0f;

                            for (int i = 0; i < m_AchievementsAwarded.Count; ++i)
                            {
                                AnimateAchievement((int)m_AchievementsAwarded[i], transitionFlags, delay, true);

                                delay += 0.25f;
                            }
                        }

                        if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_post_event)
                        {
                            // The BG panel scales vertically. On entry it opens from a Y scale of
                            // 0 to 1 with a fade; on exit it closes from 1 to 0 after 0.1. In any
                            // other state it keeps a scale of 1.
                            AnimatedEntity bg = m_Layouts[GetCurrentScreen()].GetAnimatedEntity(baseLayout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.bg));

                            if (bg != null)
                            {
                                float initDelay = 0.0f;
                                TransitionFlags transFags = TransitionFlags.TRANSITIONFLAG_NONE;
                                float sx1 = 1.0f, sy1 = 1.0f, sx2 = 1.0f, sy2 = 1.0f;
                                InterpolationType it = InterpolationType.INTERP_Linear;
                                if (curScreenState == ScreenState.SCREENSTATE_TRANSITIONIN)
                                {
                                    transFags = TransitionFlags.ALPHA_FADEIN;
                                    sx1 = 1.0f;
                                    sy1 = 0.0f;
                                    sx2 = 1.0f;
                                    sy2 = 1.0f;
                                    it = InterpolationType.INTERP_SmoothOut;
                                }
                                else if (curScreenState == ScreenState.SCREENSTATE_TRANSITIONOUT)
                                {
                                    initDelay = 0.1f;
                                    transFags = TransitionFlags.ALPHA_ONE;
                                    sx1 = 1.0f;
                                    sy1 = 1.0f;
                                    sx2 = 1.0f;
                                    sy2 = 0.0f;
                                    it = InterpolationType.INTERP_SmoothInCubic;
                                }

                                bg.Reset();
                                bg.SetTransitionType(TransitionType.TRANSITIONTYPE_NONE);
                                bg.SetTransitionFlags(transFags | TransitionFlags.SCALE, InterpolationType.INTERP_SmoothOut);
                                bg.SetInitialDelay(initDelay);
                                bg.SetTargetScale(sx1, sy1, sx2, sy2, it);
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs after removal because OnRestartRaceChosen only sets the flag and starts
        /// TransitionAndRemove.
        /// </summary>
        protected override void OnRemovedTransition()
        {
            if (m_RestartRaceChosen)
            {
                RestartRace();
            }
        }

        /// <summary>
        /// Unlock checks from the base class are suppressed on both post-race pages. Here
        /// RankAnimFinished raises the rank popups and OnFinishedTransitionIn raises the
        /// achievement popup.
        /// </summary>
        protected override void UpdateCheckUnlocks()
        {
            if (GetCurrentScreen() != GL.careerstatslayoutlayerscreen_achievements_post_event &&
                GetCurrentScreen() != GL.careerstatslayoutlayerscreen_bounty_post_event)
            {
                base.UpdateCheckUnlocks();
            }
        }

        /// <summary>
        /// Returns to the screen captured in OnConstruction.
        /// </summary>
        private bool OnBackPressed()
        {
            TransitionToScreen(m_InitialBackButton);
            return true;
        }

        private bool OnHomePressed()
        {
            TransitionToScreen(GL.careerstatslayoutlayerscreen_current_main_menu_screen_back);
            return true;
        }

        /// <summary>
        /// Chooses where the results go; the first match wins. The order is credits, career
        /// complete, the showroom if a car was unlocked, the trial return screen in trial mode, the
        /// street race screen when the race has a tutorial state, and otherwise the events
        /// overview. The last branches read the race component without a null check, so a race
        /// layer must exist, as ResultsFinished ensures before calling.
        /// </summary>
        private void CheckCarUnlocked()
        {
            if (ShouldShowCredits())
            {
                TransitionToScreen(GL.credits_screen_string);
            }
            else if (ShouldShowCareerComplete())
            {
                TransitionToScreen(GL.careercompleteLayoutScreenstring);
            }
            else if (Application.GetApplication().GetProgressionManager().HasNewUnlocks(ProgressionType.ProgressionType.ProgressionType_Car))
            {
                ReturnToShowroom();
            }
            else
            {
                if (SYDARO.TrialMode)
                {
                    ReturnToMenu(GL.trial_race_mode_screen_return_back);
                    return;
                }

                RaceComponent raceComponent = Application.GetApplication().GetRaceLayer().GetRaceComponent();
                if (raceComponent.HasTutorialState())
                {
                    ReturnToMenu(GL.street_race_mode_screen_return_back);
                    return;
                }
                else
                {
                    ReturnToMenu(GL.events_overview_return_back);
                }
            }
        }

        /// <summary>
        /// Leaves for the main menu through a loading screen, then removes this layer. For the race
        /// setup and opponent setup return values, the factory's screen stack is rebuilt first:
        /// main menu, its return screen, the event select screen for the selected event's tier and
        /// career, then the setup screen itself. In multiplayer the session is switched to loadout
        /// before loading.
        /// </summary>
        private void ReturnToMenu(int screen)
        {
            bool transitionWithoutRemoving = true;

            if (transitionWithoutRemoving)
            {
                new Sound("ui/unique/back_to_menu", default(bullet.btVector3), true);

                if (screen == GL.race_setup_return_back || screen == GL.opponent_setup_return_back)
                {
                    LayoutLayerFactory layerFactory = LayoutLayerFactory.GetInstance();

                    // Clear Screen STACK
                    layerFactory.ClearScreenStack();

                    // Reset the Screen STACK up to this point
                    string eventID = Application.GetApplication().GetProgressionManager().GetSelectedEventID();

                    RaceDescriptionComponent raceDescription = Application.GetApplication().GetGameDescription().GetRaceDescription(eventID);

                    // Main Menu Stack
                    layerFactory.ChangedToScreen(GL.MAIN_MENU_SCREEN);
                    layerFactory.ChangedToScreen(GL.main_menu_return_back);

                    CareerType.CareerType careerType;

                    // The event's cop flag picks the career for the event select screen. A missing
                    // event description falls back to racer and skips that screen.
                    if (raceDescription != null && raceDescription.IsCopEvent())
                    {
                        careerType = CareerType.CareerType.CareerType_Cop;
                    }
                    else
                    {
                        careerType = CareerType.CareerType.CareerType_Racer;
                    }

                    if (raceDescription != null)
                    {
                        LayoutLayerFactory.GetInstance().ChangedToScreen(MainMenuLayer.GetEventSelectScreen(Application.GetApplication().GetProgressionManager().GetTierIndexInCareer(raceDescription.GetParentTier().GetTierID()), careerType));
                    }

                    if (screen == GL.race_setup_return_back)
                    {
                        layerFactory.ChangedToScreen(GL.RACE_SETUP_LAYOUT_SCREEN);
                    }
                    else if (screen == GL.opponent_setup_return_back)
                    {
                        layerFactory.ChangedToScreen(GL.OPPONENT_SETUP_LAYOUT_SCREEN);
                    }
                }

                if (Application.GetApplication().GetNFSMultiplayer() != null)
                {
                    Application.GetApplication().GetNFSMultiplayer().SetState(sydaro.multiplayer.NFSState.NFSState.LOADOUT);
                }

                // The fade layer is pushed onto the layer stack and then fades into the loading
                // screen, which runs the menu loader for the chosen screen.
                MainMenuLoaderTask loaderTask = new MainMenuLoaderTask(screen);
                LoadingScreenLayer loadScreenLayer = new LoadingScreenLayer(loaderTask, true);
                FadeLayer fadeLayer = new FadeLayer();
                Application.GetApplication().GetLayerStack().Push(fadeLayer);
                fadeLayer.StartFade(loadScreenLayer, true);
            }
            else
            {
                m_RestartRaceChosen = true;
            }
            TransitionAndRemove();
        }

        /// <summary>
        /// Binds slots 01 to 10 of the icon grid, passing the zero-based slot (i - 1) to
        /// OnAchievementPressed, so slot 10 passes index 9.
        /// </summary>
        private void AddAchievementButtons(int screen)
        {
            SubLayout achievementGrid = GetLayout(screen).GetSubLayout(GL.achievement_icons_key_string);

            if (achievementGrid != null)
            {
                for (int i = GL.first_icon_entity_index; i <= GL.last_icon_entity_index; ++i)
                {
                    string achievementEntityName = GL.icon_entity_name_start + (i < 10 ? "0" : "") + i;

                    AddButton(new LayoutButton(achievementGrid.GetLayout(), achievementEntityName, new LayoutButtonTapCallbackWithIndex(OnAchievementPressed), i - 1, SoundLoader.GetUISoundToggle()));
                }
            }
        }

        /// <summary>
        /// Variant without animation, used by the stats pages and when a rank-up animation is
        /// skipped.
        /// </summary>
        private void InitialiseCareerStats()
        {
            InitialiseCareerStats(false);
        }

        /// <summary>
        /// Fills the bounty page. Without animate it shows the full total and slides in the OK
        /// button; except on the post-race page, the bar grows from 0 to its fraction. With animate
        /// it shows the bounty earned, starts the bar at the pre-race points, sets the white
        /// background bar's target to the new total and starts the rank-up machine. For example,
        /// with thresholds 10000 and 20000, 16000 points and 3000 earned, the foreground starts at
        /// Normalize(10000, 20000, 13000) and the background heads for Normalize(10000, 20000,
        /// 16000).
        /// </summary>
        private void InitialiseCareerStats(bool animate)
        {
            Application app = Application.GetApplication();

            GameDescriptionComponent gdc = app.GetGameDescription();

            float careerPoints = app.GetProgressionManager().GetCareerPoints(m_CareerType);

            int bountyEarned = 0;

            if (animate)
            {
                if (Application.GetApplication().GetRaceLayer() != null &&
                    Application.GetApplication().GetRaceLayer().GetRaceComponent() != null)
                {
                    bountyEarned = Application.GetApplication().GetRaceLayer().GetRaceComponent().GetBountyEarned();

                    string bountyEarnedString = Format_.Format("{0} {1}", TextManager.GetInstance().GetString(GL.UI_BOUNTY_EARNED_TITLE), LocaleUtilities.GetBountyString(bountyEarned));
                    GetCurrentLayout().SetMutableText("BOUNTY_EARNED", bountyEarnedString);
                }
            }
            else
            {
                AnimateButtonOKOn();
            }

            UpdateRankBadges();

            // When animating, CURRENT starts at the pre-race total, and UpdateBountyString counts
            // it up as the bar fills.
            if (animate)
            {
                GetCurrentLayout().SetMutableText("CURRENT", LocaleUtilities.GetBountyString((int)(careerPoints - bountyEarned)));
            }
            else
            {
                GetCurrentLayout().SetMutableText("CURRENT", LocaleUtilities.GetBountyString((int)careerPoints));
            }

            RankDescriptionComponent currentRankDesc = gdc.GetRankDescription(m_CurrentRankID);
            RankDescriptionComponent nextRankDesc = gdc.GetRankDescription(m_NextRankID);

            // At the top rank there is no next threshold, so a full bar is shown. When animating,
            // the earned slice is measured against the span from the current threshold to the new
            // total, for example Normalize(10000, 16000, 13000).
            if (nextRankDesc != null)
            {
                float value = MathUtilities.Normalize(currentRankDesc.GetCareerPointsRequired(), nextRankDesc.GetCareerPointsRequired(), careerPoints);

                if (!animate)
                {
                    if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_bounty_post_event)
                    {
                        // The post-race page, redrawn after a skip, snaps the bar to its value,
                        // while the stats pages grow it over 500 time units.
                        m_BountyValue.SetConstantValue(value);
                    }
                    else
                    {
                        m_BountyValue.SetConstantValue(0.0f);
                        m_BountyValue.SetTargetValue(value, 500, InterpolationType.INTERP_Smooth);
                    }
                }
                else
                {
                    float value2 = MathUtilities.Normalize(currentRankDesc.GetCareerPointsRequired(), nextRankDesc.GetCareerPointsRequired(), careerPoints - bountyEarned);
                    m_BountyValue.SetConstantValue(value2);

                    m_BackgroundBountyValue.SetTargetValue(value, 500, InterpolationType.INTERP_Smooth);
                }
            }
            else
            {
                if (!animate)
                {
                    if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_bounty_post_event)
                    {
                        m_BountyValue.SetConstantValue(1.0f);
                    }
                    else
                    {
                        m_BountyValue.SetConstantValue(0.0f);
                        m_BountyValue.SetTargetValue(1.0f, 500, InterpolationType.INTERP_Smooth);
                    }
                }
                else
                {
                    float val3 = MathUtilities.Normalize(currentRankDesc.GetCareerPointsRequired(), careerPoints, careerPoints - bountyEarned);
                    m_BountyValue.SetConstantValue(val3);

                    m_BackgroundBountyValue.SetTargetValue(1.0f, 500, InterpolationType.INTERP_Smooth);
                }
            }

            // Only the animated path shows and whitens the background bar and arms the rank-up
            // sequence. Otherwise the bar is hidden and the total text is shown.
            if (!animate)
            {
                string bountyTotalTitle = Format_.Format("{0} {1}", TextManager.GetInstance().GetString(GL.UI_BOUNTY_TOTAL_TITLE), LocaleUtilities.GetBountyString((int)careerPoints));
                GetCurrentLayout().SetMutableText("BOUNTY_TOTAL", bountyTotalTitle);
                GetCurrentLayout().SetEntityVisible(GL.bar_background_key_string, false);
            }
            else
            {
                GetCurrentLayout().SetEntityVisible(GL.bar_background_key_string, true);
                GetCurrentLayout().GetSubLayout(GL.pages_key_string).GetLayout().GetSubLayout(GL.bar_background_key_string).CloneReferencedLayout();
                GetCurrentLayout().GetSubLayout(GL.pages_key_string).GetLayout().GetSubLayout(GL.bar_background_key_string).GetLayout().SetColoredEntityColors(Color.WHITE, 1);

                m_RankAnimState = RankAnim.RANKANIM_TRANSITIONIN;
            }

            // Always hide the Cop Badges... as Cops now show the Racer ones...
            GetCurrentLayout().SetEntityVisible(GL.newInsigniaCopString, false);
            GetCurrentLayout().SetEntityVisible(GL.prevInsigniaCopString, false);
        }

        /// <summary>
        /// Writes the current rank's name and insignia. For the next rank it either fills the name,
        /// threshold and insignia, or blanks and hides them at the top rank. Both insignia entities
        /// use the racer names. UpdateRankAnim calls this again after advancing m_CurrentRankID and
        /// m_NextRankID, so the badges follow each rank step.
        /// </summary>
        private void UpdateRankBadges()
        {
            GameDescriptionComponent gdc = Application.GetApplication().GetGameDescription();

            RankDescriptionComponent currentRankDesc = gdc.GetRankDescription(m_CurrentRankID);

            GetCurrentLayout().SetMutableText("NAME_CURRENT", TextManager.GetInstance().GetString(currentRankDesc.GetRankTitle()));

            AbstractImageEntity currentRankInsignia = GetCurrentLayout().GetEntity(GL.prevInsigniaRacerString) as AbstractImageEntity;
            if (currentRankInsignia != null)
            {
                // Always Racer Badges
                currentRankInsignia.SetTextureImageName(GetRankIconTextureFilename(currentRankDesc.GetRankID()));
                currentRankInsignia.SetColor(Color.WHITE);
            }

            RankDescriptionComponent nextRankDesc = gdc.GetRankDescription(m_NextRankID);

            if (nextRankDesc != null)
            {
                GetCurrentLayout().SetMutableText("NAME_NEXT", TextManager.GetInstance().GetString(nextRankDesc.GetRankTitle()));
                GetCurrentLayout().SetMutableText("NEXT", LocaleUtilities.GetBountyString(nextRankDesc.GetCareerPointsRequired()));

                AbstractImageEntity nextRankInsignia = GetCurrentLayout().GetEntity(GL.newInsigniaRacerString) as AbstractImageEntity;
                if (nextRankInsignia != null)
                {
                    nextRankInsignia.SetTextureImageName(GetRankIconTextureFilename(nextRankDesc.GetRankID()));
                    nextRankInsignia.SetColor(Color.WHITE);
                }

                GetCurrentLayout().SetEntityVisible(GL.newInsigniaRacerString, true);
                GetCurrentLayout().SetEntityVisible(GL.next_text_entity_string, true);
            }
            else
            {
                GetCurrentLayout().SetMutableText("NAME_NEXT", "");
                GetCurrentLayout().SetMutableText("NEXT", "");
                GetCurrentLayout().SetEntityVisible(GL.newInsigniaRacerString, false);
                GetCurrentLayout().SetEntityVisible(GL.next_text_entity_string, false);
            }
        }

        /// <summary>
        /// For each ordinal with a slot in this career, makes that slot visible with the
        /// achievement's texture and the colour for its current level. It then reapplies the
        /// current selection through OnAchievementPressed, so the name and descriptions match.
        /// Nothing happens when the grid sub-layout is absent.
        /// </summary>
        private void InitialiseAchievements()
        {
            SubLayout achievementGridLayout = GetCurrentLayout().GetSubLayout(GL.achievement_icons_key_string);

            // Show each achievement with the colour of its level
            if (achievementGridLayout != null)
            {
                for (int i = 0; i < GL.NUM_ACHIV_ORDINAL_TYPES; ++i)
                {
                    AchievementID.AchievementID achievementID = (AchievementID.AchievementID)i;

                    int iconIndex;

                    if (m_CareerType == CareerType.CareerType.CareerType_Cop)
                    {
                        iconIndex = m_CopIconsTranslations[i];
                    }
                    else
                    {
                        iconIndex = m_RacerIconsTranslations[i];
                    }

                    if (iconIndex > 0)
                    {
                        string achievementEntityName = GL.icon_entity_name_start + (iconIndex < 10 ? "0" : "") + iconIndex;

                        AbstractImageEntity achievementEntity = achievementGridLayout.GetLayout().GetEntity(achievementEntityName) as AbstractImageEntity;
                        if (achievementEntity != null)
                        {
                            achievementGridLayout.GetLayout().SetEntityVisible(achievementEntityName, true);
                            achievementEntity.SetTextureImageName(GetAchievementIconTextureFilename(achievementID, m_CareerType));
                            achievementEntity.SetColor(AchievementStringDescription.GetAchievementColor(achievementID, m_CareerType, Application.GetApplication().GetAchievements().GetAchievementLevel(achievementID, m_CareerType)));
                        }
                    }
                }

                OnAchievementPressed(m_CurrentSelectedAchievementIndexInIconRange);
            }
        }

        /// <summary>
        /// Sets the multiplayer session to restart when one is present, then asks the race layer to
        /// begin the restart; each step is skipped if its object is missing.
        /// </summary>
        private void RestartRace()
        {
            if (Application.GetApplication().GetNFSMultiplayer() != null)
            {
                Application.GetApplication().GetNFSMultiplayer().SetState(sydaro.multiplayer.NFSState.NFSState.RESTART);
            }

            if (Application.GetApplication().GetRaceLayer() != null)
            {
                Application.GetApplication().GetRaceLayer().BeginRestart();
            }
        }

        /// <summary>
        /// Hands the post-race helper the restart and menu callbacks along with the back action
        /// code, and shows the helper's dialog when it has one. The flag sends the dialog's return
        /// through the multiplayer branch of ReturnFromDialog.
        /// </summary>
        private void MultiplayerInitRestartRace()
        {
            NFSMultiplayer nfsMultiplayer = Application.GetApplication().GetNFSMultiplayer();
            if (nfsMultiplayer != null)
            {
                PostRaceHelper postRaceHelper = nfsMultiplayer.GetPostRaceHelper();
                postRaceHelper.SetCallbacks(new PostRaceCallback(OnRestartRaceChosen), new PostRaceToMenuCallback(ReturnToMenu), GL.mult_spawngrid_back_action);

                if (postRaceHelper.ShowNewDialogNoArgs())
                {
                    m_DialogIsMultiplayer = true;
                    TransitionToDialog(postRaceHelper.GetDialogOptions());
                }
            }
        }

        /// <summary>
        /// Marks the restart, clears the pending rank unlocks and removes the layer;
        /// OnRemovedTransition then performs the restart.
        /// </summary>
        private void OnRestartRaceChosen()
        {
            m_RestartRaceChosen = true;

            Application.GetApplication().GetProgressionManager().ResetNewUnlocks(ProgressionType.ProgressionType.ProgressionType_Rank);

            TransitionAndRemove();
        }

        /// <summary>
        /// Records the direction, then picks the sibling page. The two bounty stats pages swap with
        /// each other. The civilian achievements page goes to the traffic bounty page, and the
        /// traffic one goes to the civilian bounty page. The post-race bounty page moves to
        /// achievements only while awards remain, and unlisted pages do nothing. Always returns
        /// true.
        /// </summary>
        private bool OnNextScreenPressed()
        {
            m_ArrowPressed = ArrowPressed.ARROWPRESSED_RIGHT;
            switch (GetCurrentScreen())
            {
                case GL.careerstatslayoutlayerscreen_bounty_civilian:
                    {
                        TransitionToScreen(GL.careerstatslayoutlayerscreen_bounty_traffic);
                        break;
                    }
                case GL.careerstatslayoutlayerscreen_bounty_traffic:
                    {
                        TransitionToScreen(GL.careerstatslayoutlayerscreen_bounty_civilian);
                        break;
                    }
                case GL.careerstatslayoutlayerscreen_achievements_civilian:
                    {
                        TransitionToScreen(GL.careerstatslayoutlayerscreen_bounty_traffic);
                        break;
                    }
                case GL.careerstatslayoutlayerscreen_achievements_traffic:
                    {
                        TransitionToScreen(GL.careerstatslayoutlayerscreen_bounty_civilian);
                        break;
                    }
                case GL.careerstatslayoutlayerscreen_bounty_post_event:
                    {
                        if (m_AchievementsAwarded.Count > 0)
                        {
                            TransitionToScreen(GL.careerstatslayoutlayerscreen_achievements_post_event);
                        }
                        break;
                    }
                case GL.careerstatslayoutlayerscreen_achievements_post_event:
                    {
                        TransitionToScreen(GL.careerstatslayoutlayerscreen_bounty_post_event);
                        break;
                    }
                case GL.careerstatslayoutlayerscreen_achievements_civilian_post_event:
                    {
                        TransitionToScreen(GL.careerstatslayoutlayerscreen_achievements_traffic_post_event);
                        break;
                    }
                case GL.careerstatslayoutlayerscreen_achievements_traffic_post_event:
                    {
                        TransitionToScreen(GL.careerstatslayoutlayerscreen_achievements_civilian_post_event);
                        break;
                    }
            }
            return true;
        }

        /// <summary>
        /// Counterpart of OnNextScreenPressed for the previous page. The bounty pages still swap
        /// with each other, but each achievements page goes to the bounty page of its own side. The
        /// post-race pages swap as before.
        /// </summary>
        private bool OnPrevScreenPressed()
        {
            m_ArrowPressed = ArrowPressed.ARROWPRESSED_LEFT;
            switch (this.GetCurrentScreen())
            {
                case GL.careerstatslayoutlayerscreen_bounty_civilian:
                    {
                        TransitionToScreen(GL.careerstatslayoutlayerscreen_bounty_traffic);
                        break;
                    }
                case GL.careerstatslayoutlayerscreen_bounty_traffic:
                    {
                        TransitionToScreen(GL.careerstatslayoutlayerscreen_bounty_civilian);
                        break;
                    }
                case GL.careerstatslayoutlayerscreen_achievements_civilian:
                    {
                        TransitionToScreen(GL.careerstatslayoutlayerscreen_bounty_civilian);
                        break;
                    }
                case GL.careerstatslayoutlayerscreen_achievements_traffic:
                    {
                        TransitionToScreen(GL.careerstatslayoutlayerscreen_bounty_traffic);
                        break;
                    }
                case GL.careerstatslayoutlayerscreen_bounty_post_event:
                    {
                        if (m_AchievementsAwarded.Count > 0)
                        {
                            TransitionToScreen(GL.careerstatslayoutlayerscreen_achievements_post_event);
                        }
                        break;
                    }
                case GL.careerstatslayoutlayerscreen_achievements_post_event:
                    {
                        TransitionToScreen(GL.careerstatslayoutlayerscreen_bounty_post_event);
                        break;
                    }
                case GL.careerstatslayoutlayerscreen_achievements_civilian_post_event:
                    {
                        TransitionToScreen(GL.careerstatslayoutlayerscreen_achievements_traffic_post_event);
                        break;
                    }
                case GL.careerstatslayoutlayerscreen_achievements_traffic_post_event:
                    {
                        TransitionToScreen(GL.careerstatslayoutlayerscreen_achievements_civilian_post_event);
                        break;
                    }
            }
            return true;
        }

        /// <summary>
        /// Selects a zero-based grid slot and shows its achievement. The guard only checks the
        /// ordinal range, so the slot must be one the career table uses, 0 to 9. The search walks
        /// the table until an entry minus 1 equals the slot, which gives the achievement ordinal;
        /// in the cop table, slot 5 stops at ordinal 12. The method then fills the name, current
        /// and next descriptions and the large icon, drops a matching awarded entry and stops that
        /// icon blinking.
        /// </summary>
        private bool OnAchievementPressed(int index)
        {
            if (index < GL.NUM_ACHIV_ORDINAL_TYPES && index >= 0)
            {
                m_CurrentSelectedAchievementIndexInIconRange = index;

                int iconIndex = 0;
                int[] translationTable = (m_CareerType == CareerType.CareerType.CareerType_Cop ? m_CopIconsTranslations : m_RacerIconsTranslations);

                while (index != (translationTable[iconIndex] - 1))
                {
                    iconIndex++;
                }

                index = iconIndex;

                AchievementID.AchievementID achievementID = (AchievementID.AchievementID)index;
                Application.GetApplication().GetAchievements().FindAchievement(achievementID, m_CareerType);
                int currentLevel = Application.GetApplication().GetAchievements().GetAchievementLevel(achievementID, m_CareerType);
                int maxLevel = Application.GetApplication().GetAchievements().GetMaxAchievementLevel(achievementID, m_CareerType);

                AchievementStringDescription.AchievementInfo achievementCurrInfo = AchievementStringDescription.GetAchievementInfo(achievementID, m_CareerType, Application.GetApplication().GetAchievements().GetAchievementLevel(achievementID, m_CareerType));
                AchievementStringDescription.AchievementInfo achievementNextInfo;

                // The next-level description is left blank at the maximum level.
                if (currentLevel != maxLevel)
                {
                    achievementNextInfo = AchievementStringDescription.GetAchievementInfo(achievementID, m_CareerType, currentLevel + 1);
                    string descriptionNext = achievementNextInfo.currentLevelDescription;
                    GetCurrentLayout().SetMutableText("ACHIEVEMENT_DESCRIPTION_NEXT", descriptionNext);
                }
                else
                {
                    GetCurrentLayout().SetMutableText("ACHIEVEMENT_DESCRIPTION_NEXT", "");
                }

                // Update the achievement Position
                float anchorOffsetX = 0.0f, anchorOffsetY = 0.0f;
                GetAnchorOffsetsForAchievementSelection(m_CurrentSelectedAchievementIndexInIconRange, ref anchorOffsetX, ref anchorOffsetY);

                GetCurrentLayout().GetEntity(GL.selected_button_key_string).SetAnchorOffset(anchorOffsetX, anchorOffsetY);

                string achievementName = TextManager.GetInstance().GetString(achievementCurrInfo.titleID);
                // Update the achievement name
                GetCurrentLayout().SetMutableText("ACHIEVEMENT_NAME", TextManager.GetInstance().GetString(achievementCurrInfo.titleID));

                // Fits the name by trying fonts in order: the base font, then two smaller fallback
                // fonts, each kept only if the measured text still overflows. When the locale
                // option is LOCALE_LOCALIZATION, 10 units are taken off the available width. The
                // name was written above, so the bounding box measures this achievement's text.
                AbstractText nameText = GetCurrentLayout().GetTextEntity("ACHIEVEMENT_NAME");
                float width = Application.GetApplication().GetM3GView().GetWidth();
                float height = Application.GetApplication().GetM3GView().GetHeight();

                if (nameText != null)
                {
                    FloatRectangle textBox = GetCurrentLayout().GetEntityRect("ACHIEVEMENT_NAME", 0.0f, 0.0f, width, height);

                    string fontName = "FONT_XSMALL_WHITE";

                    nameText.SetFontDescriptionId(fontName);
                    float widthAvailable = textBox.Width;

                    if (Application.GetApplication().GetOptions().locale.GetValue() == (int)LocaleUtilities.Locale.LOCALE_LOCALIZATION)
                    {
                        widthAvailable -= 10.0f;
                    }

                    if (nameText.GetTextBoundingBox().Width > widthAvailable)
                    {
                        fontName = "FONT_LOCALIZATION_XSMALL_WHITE";
                        nameText.SetFontDescriptionId(fontName);

                        if (nameText.GetTextBoundingBox().Width > widthAvailable)
                        {
                            fontName = "FONT_LOCALIZATION_SUPER_SMALL";
                            nameText.SetFontDescriptionId(fontName);
                        }
                    }
                }

                // Update the achievement name
                GetCurrentLayout().SetMutableText("ACHIEVEMENT_NAME", achievementName);

                // Level 0 means nothing has been finished yet, so no current description is shown.
                if (currentLevel != 0)
                {
                    GetCurrentLayout().SetMutableText("ACHIEVEMENT_DESCRIPTION_CURRENT", achievementCurrInfo.finishedDescription);
                }
                else
                {
                    GetCurrentLayout().SetMutableText("ACHIEVEMENT_DESCRIPTION_CURRENT", "");
                }

                // Show the proper achievement icon
                if (GetCurrentLayout().GetSubLayout(GL.iconsKeyStringName) != null)
                {
                    AbstractImageEntity achievementEntity = GetCurrentLayout().GetSubLayout(GL.iconsKeyStringName).GetLayout().GetEntity(GL.entityNameOfIcon) as AbstractImageEntity;
                    if (achievementEntity != null)
                    {
                        achievementEntity.SetTextureImageName(GetAchievementIconTextureFilename(achievementID, m_CareerType));
                        achievementEntity.SetColor(achievementCurrInfo.achievementColor);
                    }
                }

                // Remove the first matching entry from the awarded Container

                // Iterate through all the achievements awarded
                foreach (AchievementID.AchievementID id in m_AchievementsAwarded)
                {
                    // If the achievement in TRANSLATION TABLE is the one in the iteration remove it...
                    if ((int)id == m_CurrentSelectedAchievementIndexInIconRange)
                    {
                        // Removes only the first awarded entry whose ordinal equals the selected
                        // slot number, then leaves the loop at once, because continuing the
                        // foreach after Remove would throw.
                        m_AchievementsAwarded.Remove(id);
                        break;
                    }
                }

                // STOP BLINKING...and make visible through findings of what REVERSE matches achievement ID to BUTTON INDEX
                string achievementEntityName = GL.icon_entity_name_start + ((m_CurrentSelectedAchievementIndexInIconRange + 1) < 10 ? "0" : "") + (m_CurrentSelectedAchievementIndexInIconRange + 1);

                // Sets the selected slot's icon to full alpha. UpdateNewAchievements keeps
                // blinking only the icons whose entries remain in the awarded list.
                GetCurrentLayout().GetSubLayout(GL.pages_key_string).GetLayout().GetSubLayout(GL.achievement_icons_key_string).GetLayout().GetColoredEntity(achievementEntityName).SetAlpha(255);
            }

            return true;
        }

        /// <summary>
        /// Ends the results flow. Awarded achievements are first cleared in the achievements
        /// system. Without a race component nothing else happens. Multiplayer defers to the
        /// post-race helper, and trial mode goes straight to CheckCarUnlocked. Otherwise the event
        /// details are updated, and a rated result offers a restart dialog only when there are no
        /// new unlocks, no tutorial state and the rating is UNRATED. Every other case continues to
        /// CheckCarUnlocked.
        /// </summary>
        private void ResultsFinished()
        {
            Application.GetApplication().GetAchievements().ClearAwardedAchievements();
            if (Application.GetApplication().GetRaceLayer() != null &&
                Application.GetApplication().GetRaceLayer().GetRaceComponent() != null)
            {
                RaceComponent raceComponent = Application.GetApplication().GetRaceLayer().GetRaceComponent();

                if (Application.GetApplication().GetNFSMultiplayer() != null)
                {
                    MultiplayerInitRestartRace();
                    return;
                }

                if (!SYDARO.TrialMode)
                {
                    Application.GetApplication().GetProgressionManager().UpdateCurrentEventDetails();

                    if (!Application.GetApplication().GetRaceLayer().GetRaceComponent().HasTutorialState())
                    {
                        Application.GetApplication().GetQuickRaceEventsDescription().IsActive();
                    }
                    
                    // Only a rated result can lead to the restart prompt; any other result goes
                    // straight to CheckCarUnlocked.
                    RatedEventResult ratedEventResult = raceComponent.GetEventResult(raceComponent.GetLocalDriver()) as RatedEventResult;

                    if (ratedEventResult != null)
                    {
                        if (Application.GetApplication().GetProgressionManager().HasNewUnlocks()
                            || Application.GetApplication().GetRaceLayer().GetRaceComponent().HasTutorialState()
                            || ratedEventResult.GetRating() != Rating.Rating.UNRATED)
                        {
                            CheckCarUnlocked();
                        }
                        else
                        {
                            // UpdateCurrentScreen reads this flag while transitioning out to the
                            // dialog. Confirming the dialog restarts the race, and declining
                            // continues to the normal destination.
                            m_ResetDialog = true;
                            DialogOptions dialogOptions = new DialogOptions(TextManager.GetInstance().GetString(GL.UI_RESTART_RACE_TITLE));
                            dialogOptions.SetConfirmCallback(new DialogCallback(OnRestartRaceChosen));
                            dialogOptions.SetDeclineCallback(new DialogCallback(CheckCarUnlocked));

                            TransitionToDialog(dialogOptions);
                        }
                    }
                    else
                    {
                        CheckCarUnlocked();
                    }
                }
                else
                {
                    CheckCarUnlocked();
                }
            }
        }

        /// <summary>
        /// OK on the post-race bounty page is ignored until the rank animation ends. It then either
        /// finishes the results or, when awards remain, shows the achievements page. OK on that
        /// page always finishes the results.
        /// </summary>
        private bool OnOKPressed()
        {
            if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_bounty_post_event &&
               (m_RankAnimState == RankAnim.RANKANIM_NONE))
            {
                if (m_AchievementsAwarded.Count == 0)
                {
                    ResultsFinished();
                }
                else
                {
                    TransitionToScreen(GL.careerstatslayoutlayerscreen_achievements_post_event);
                }
            }
            else if (GetCurrentScreen() == GL.careerstatslayoutlayerscreen_achievements_post_event)
            {
                ResultsFinished();
            }

            return true;
        }

        /*
         * Various functions to assist in the popping of achievements when the achievements screen was loaded
         */

        private void AnimateAchievement(int achievementIndex, TransitionFlags transitionFlags, float delay, bool scale)
        {
            // Animates the icon for one achievement ordinal and does nothing when the current
            // career has no slot for it. With scale set, the icon pops from 3x to 1x, and an
            // achieved sound is queued at delay times the animation speed scale divided by 1000.
            // The sound clock is reset on each queue, so in a burst all times count from the last
            // call.
            int iconIndex;

            if (m_CareerType == CareerType.CareerType.CareerType_Cop)
            {
                iconIndex = m_CopIconsTranslations[achievementIndex];
            }
            else
            {
                iconIndex = m_RacerIconsTranslations[achievementIndex];
            }

            if (iconIndex <= 0)
            {
                return;
            }

            string achievementEntityName = GL.icon_entity_name_start + ((iconIndex < 10 ? "0" : "") + iconIndex);

            Entity achievementEntity = GetCurrentLayout().GetSubLayout(GL.pages_key_string).GetLayout().GetSubLayout(GL.achievement_icons_key_string).GetLayout().GetEntity(achievementEntityName);
            if (achievementEntity != null)
            {
                if (scale)
                {
                    m_Layouts[GetCurrentScreen()].GetAnimatedEntity(achievementEntity).SetTargetScale(GL.achievementZoomFactorInitial, GL.achievementZoomFactorInitial, GL.achievementZoomFactorFinal, GL.achievementZoomFactorFinal, InterpolationType.INTERP_SmoothIn);
                    transitionFlags |= TransitionFlags.SCALE;
                    m_AchievementSounds.Add(delay * (sydaro.debug.Tweaks.GetMainMenuAnimationSpeedScale() / 1000.0f));
                    m_AchievementSoundTime = 0.0f;
                }

                AnimateEntity(achievementEntity, TransitionType.TRANSITIONTYPE_NONE, transitionFlags, delay);
            }
        }

        /// <summary>
        /// Converts a zero-based slot into the selection frame's anchor offset on a five-column
        /// grid. For example, slot 7 is column 2, row 1, giving X = 2 × step X − 0.061913695 and Y
        /// = 1 × step Y + 0.04375.
        /// </summary>
        private void GetAnchorOffsetsForAchievementSelection(int achievementIconIndex, ref float anchorOffsetX, ref float anchorOffsetY)
        {
            anchorOffsetX = (achievementIconIndex % 5) * m_AchievementIconIncrementX - GL.achievementSelectionOffsetX;
            anchorOffsetY = (achievementIconIndex / 5) * m_AchievementIconIncrementY + GL.achievementSelectionOffsetY;
        }

        /// <summary>
        /// Returns the lowest awarded ordinal, for example 3 for awards {12, 3}. With no awards it
        /// returns the first ordinal whose achievement exists for this career with a level above 0,
        /// and otherwise 0. The minimum search starts at NUM_ACHIV_ORDINAL_TYPES, so with awards
        /// present the result is below that only if some award is.
        /// </summary>
        private int GetFirstAchievedAchievementIndex()
        {
            if (m_AchievementsAwarded.Count > 0)
            {
                int firstIndex = GL.NUM_ACHIV_ORDINAL_TYPES;

                for (int i = 0; i < m_AchievementsAwarded.Count; i++)
                {
                    if (firstIndex > (int)m_AchievementsAwarded[i])
                    {
                        firstIndex = (int)m_AchievementsAwarded[i];
                    }
                }

                return firstIndex;
            }
            else
            {
                for (int i = 0; i < GL.NUM_ACHIV_ORDINAL_TYPES; ++i)
                {
                    // No Achievements awarded...meaning go to first FOUND achievement
                    AchievementLogic achievement = Application.GetApplication().GetAchievements().FindAchievement((AchievementID.AchievementID)i, m_CareerType);
                    if (achievement != null)
                    {
                        // If this Achievement has been COMPLETED, return this
                        if (Application.GetApplication().GetAchievements().GetAchievementLevel((AchievementID.AchievementID)i, m_CareerType) > 0)
                        {
                            return i;
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns false in trial mode and when no race component exists; otherwise the race
        /// component decides.
        /// </summary>
        private bool ShouldShowCredits()
        {
            if (SYDARO.TrialMode)
            {
                return false;
            }
            else
            {
                if (Application.GetApplication().GetRaceLayer() != null &&
                    Application.GetApplication().GetRaceLayer().GetRaceComponent() != null)
                {
                    RaceComponent raceComponent = Application.GetApplication().GetRaceLayer().GetRaceComponent();

                    return raceComponent.ShowCredits();
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same guards as ShouldShowCredits and asks the race component whether the
        /// career-complete screen is due.
        /// </summary>
        private bool ShouldShowCareerComplete()
        {
            if (SYDARO.TrialMode)
            {
                return false;
            }
            else
            {
                if (Application.GetApplication().GetRaceLayer() != null &&
                    Application.GetApplication().GetRaceLayer().GetRaceComponent() != null)
                {
                    RaceComponent raceComponent = Application.GetApplication().GetRaceLayer().GetRaceComponent();

                    return raceComponent.ShowCareerComplete();
                }
            }

            return false;
        }

        /// <summary>
        /// Slides the insignia and rank names out to the left with a fade. UpdateRankAnim waits for
        /// the layout to stop animating before it swaps their content.
        /// </summary>
        private void AnimateRankUpTransitionOut()
        {
            Layout layout = GetCurrentLayout();
            AnimateEntity(layout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.insignia_next_entity_string), TransitionType.TO_LEFT, TransitionFlags.ALPHA_FADEOUT, 0.0f);
            AnimateEntity(layout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.insignia_current_entity_string), TransitionType.TO_LEFT, TransitionFlags.ALPHA_FADEOUT, 0.0f);

            AnimateEntity(layout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.name_current_entity_string), TransitionType.TO_LEFT, TransitionFlags.ALPHA_FADEOUT, 0.0f);
            AnimateEntity(layout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.name_next_entity_string), TransitionType.TO_LEFT, TransitionFlags.ALPHA_FADEOUT, 0.0f);
        }

        /// <summary>
        /// Brings the refreshed insignia back at double size, shrinking to normal while fading in,
        /// and fades the names in place.
        /// </summary>
        private void AnimateRankUpTransitionIn()
        {
            Layout layout = GetCurrentLayout();

            Entity entity = layout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.insignia_next_entity_string);
            m_Layouts[GetCurrentScreen()].GetAnimatedEntity(entity).SetTargetScale(2.0f, 2.0f, 1.0f, 1.0f, InterpolationType.INTERP_SmoothIn);
            AnimateEntity(entity, TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.ALPHA_FADEIN | TransitionFlags.SCALE, 0.0f);

            entity = layout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.insignia_current_entity_string);
            m_Layouts[GetCurrentScreen()].GetAnimatedEntity(entity).SetTargetScale(2.0f, 2.0f, 1.0f, 1.0f, InterpolationType.INTERP_SmoothIn);
            AnimateEntity(entity, TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.ALPHA_FADEIN | TransitionFlags.SCALE, 0.0f);

            AnimateEntity(layout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.name_current_entity_string), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.ALPHA_FADEIN, 0.0f);
            AnimateEntity(layout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.name_next_entity_string), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.ALPHA_FADEIN, 0.0f);
        }

        /// <summary>
        /// Steps the post-race rank-up sequence once per idle frame. TRANSITIONIN waits for the
        /// page and the background fill, then flashes the white bar and starts the bounty sound.
        /// FLASH waits for the flash and sends the foreground after the background. FILL waits for
        /// the fill, then finishes or advances to the next unlocked rank. TO_NEXT_RANK swaps the
        /// badges, and FROM_NEXT_RANK sets the new fill target and loops. With two unlocks the
        /// index goes -1, 0, 1 over two loops, and the third FILL finishes.
        /// </summary>
        private void UpdateRankAnim()
        {
            Application app = Application.GetApplication();

            GameDescriptionComponent gdc = app.GetGameDescription();

            switch (m_RankAnimState)
            {
                case RankAnim.RANKANIM_TRANSITIONIN:
                    {
                        // BG progress bar is now open
                        if (!m_Layouts[GetCurrentScreen()].IsInTransition() && m_BackgroundBountyValue.IsFinished())
                        {
                            m_WhiteBountyBarAlphaTrack.Play();
                            m_RankAnimState = RankAnim.RANKANIM_FLASH;

                            // A new sound is created only if none is playing, so repeated passes
                            // through this state do not stack bounty sounds.
                            if (m_BountySound == null || !m_BountySound.IsPlaying())
                            {
                                m_BountySound = new Sound("ui/unique/bounty", default(bullet.btVector3), true);
                            }
                        }
                        break;
                    }
                case RankAnim.RANKANIM_FLASH:
                    {
                        if (m_WhiteBountyBarAlphaTrack.IsFinished())
                        {
                            // The foreground only moves when the background has settled at a
                            // different fraction; it then moves over 500 time units.
                            if (m_BackgroundBountyValue.IsFinished() && m_BackgroundBountyValue.GetValue() != m_BountyValue.GetValue())
                            {
                                m_BountyValue.SetTargetValue(m_BackgroundBountyValue.GetValue(), 500, InterpolationType.INTERP_Smooth);
                            }

                            m_RankAnimState = RankAnim.RANKANIM_FILL;
                        }
                        break;
                    }
                case RankAnim.RANKANIM_FILL:
                    {
                        // Fill is finished
                        if (m_BountyValue.IsFinished())
                        {
                            UpdateBountyString();

                            // The sequence finishes when no ranks were unlocked or the last
                            // unlocked rank is already shown.
                            if (m_RankUnlockInfos.Count == 0 || (m_CurrentRankUnlockIndex == (m_RankUnlockInfos.Count - 1)))
                            {
                                RankAnimFinished();
                            }
                            else
                            {
                                if (m_RankUnlockInfos.Count > 0)
                                {
                                    m_CurrentRankUnlockIndex++;

                                    if (m_CurrentRankUnlockIndex >= 0 && m_CurrentRankUnlockIndex < m_RankUnlockInfos.Count)
                                    {
                                        // The unlocked rank becomes current, and the next rank is
                                        // found from its threshold, or set to MAXRANKID at the
                                        // top.
                                        m_CurrentRankID = m_RankUnlockInfos[m_CurrentRankUnlockIndex].GetID();

                                        if (gdc.GetNextRank(m_CareerType, gdc.GetRankDescription(m_CurrentRankID).GetCareerPointsRequired()) != null)
                                        {
                                            m_NextRankID = gdc.GetNextRank(m_CareerType, gdc.GetRankDescription(m_CurrentRankID).GetCareerPointsRequired()).GetRankID();
                                        }
                                        else
                                        {
                                            m_NextRankID = GL.MAXRANKID;
                                        }
                                    }
                                }

                                AnimateRankUpTransitionOut();
                                m_RankAnimState = RankAnim.RANKANIM_TO_NEXT_RANK;
                            }
                        }

                        break;
                    }
                case RankAnim.RANKANIM_TO_NEXT_RANK:
                    {
                        if (!m_Layouts[GetCurrentScreen()].IsAnimating())
                        {
                            UpdateRankBadges();
                            AnimateRankUpTransitionIn();

                            // The bars restart empty for the new rank span; at the top rank they
                            // are left as they were.
                            if (gdc.GetRankDescription(m_NextRankID) != null)
                            {
                                m_BountyValue.SetConstantValue(0.0f);
                                m_BackgroundBountyValue.SetConstantValue(0.0f);
                            }

                            m_RankAnimState = RankAnim.RANKANIM_FROM_NEXT_RANK;
                        }

                        break;
                    }
                case RankAnim.RANKANIM_FROM_NEXT_RANK:
                    {
                        if (!m_Layouts[GetCurrentScreen()].IsAnimating() && m_BackgroundBountyValue.IsFinished())
                        {
                            float careerPoints = app.GetProgressionManager().GetCareerPoints(m_CareerType);

                            if (gdc.GetRankDescription(m_NextRankID) != null)
                            {
                                // The fraction is clamped because career points can already pass
                                // the new next threshold when several ranks were gained in one
                                // race, for example 23000 points with thresholds 15000 and 20000.
                                float value = MathUtilities.Normalize(gdc.GetRankDescription(m_CurrentRankID).GetCareerPointsRequired(), gdc.GetRankDescription(m_NextRankID).GetCareerPointsRequired(), careerPoints);
                                value = math.clamp(value, 0.0f, 1.0f);

                                m_BackgroundBountyValue.SetTargetValue(value, 500, InterpolationType.INTERP_Smooth);
                                m_RankAnimState = RankAnim.RANKANIM_TRANSITIONIN;
                            }
                            else
                            {
                                RankAnimFinished();
                            }

                            // The rank-up sound plays once per rank step, including the step that
                            // reaches the top rank.
                            new Sound("ui/unique/rank_up", default(bullet.btVector3), true);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Bubble-sorts the unlocked ranks by ascending rank index, swapping only when the earlier
        /// entry is strictly higher, so equal indices keep their order. Lists of 0 or 1 entries are
        /// left alone. For example, rank indices [5, 3, 4] become [3, 4, 5].
        /// </summary>
        private void SortUnlockVector()
        {
            if (m_RankUnlockInfos.Count > 1)
            {
                ProgressionManager pm = Application.GetApplication().GetProgressionManager();

                int backIndex = m_RankUnlockInfos.Count - 1;

                for (int front = 0; front <= backIndex; front++)
                {
                    for (int curr = backIndex; curr > front; curr--)
                    {
                        if (pm.GetRankIndex(m_RankUnlockInfos[curr - 1].GetID()) > pm.GetRankIndex(m_RankUnlockInfos[curr].GetID()))
                        {
                            UnlockInfo temp = m_RankUnlockInfos[curr - 1];
                            m_RankUnlockInfos[curr - 1] = m_RankUnlockInfos[curr];
                            m_RankUnlockInfos[curr] = temp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the points that match the current fill: fraction × span + current threshold. The
        /// span is the next threshold minus the current one, or the total minus the current
        /// threshold at the top rank. With thresholds 10000 and 20000 and a fill of 0.55, the text
        /// reads 15500. A value within 1 of the real total snaps to that total, and the update is
        /// skipped during the two badge swap states.
        /// </summary>
        private void UpdateBountyString()
        {
            Application app = Application.GetApplication();

            GameDescriptionComponent gdc = app.GetGameDescription();

            if (gdc.GetRankDescription(m_CurrentRankID) != null)
            {
                if (m_RankAnimState != RankAnim.RANKANIM_FROM_NEXT_RANK && m_RankAnimState != RankAnim.RANKANIM_TO_NEXT_RANK)
                {
                    float bounty = 0.0f;
                    float currentRankBounty = gdc.GetRankDescription(m_CurrentRankID).GetCareerPointsRequired();

                    if (gdc.GetNextRank(m_CareerType, gdc.GetRankDescription(m_CurrentRankID).GetCareerPointsRequired()) != null)
                    {
                        bounty = gdc.GetRankDescription(m_NextRankID).GetCareerPointsRequired();
                        bounty -= currentRankBounty;
                    }
                    else
                    {
                        bounty = app.GetProgressionManager().GetCareerPoints(m_CareerType) - currentRankBounty;
                    }

                    int careerPoints = (int)app.GetProgressionManager().GetCareerPoints(m_CareerType);
                    int displayedBounty = (int)(m_BountyValue.GetValue() * bounty + currentRankBounty);

                    // Snap to the real total when the animated value is within rounding distance
                    if (System.Math.Abs(displayedBounty - careerPoints) < 2)
                    {
                        displayedBounty = careerPoints;
                    }

                    GetCurrentLayout().SetMutableText("CURRENT", LocaleUtilities.GetBountyString(displayedBounty));
                }
            }
        }

        /// <summary>
        /// Returns both insignia to scale 1 and settles the names with no delay, undoing any
        /// half-finished pop from an interrupted rank step.
        /// </summary>
        private void AnimateRankUpReset()
        {
            Layout layout = GetCurrentLayout();

            Entity entity = layout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.insignia_next_entity_string);
            m_Layouts[GetCurrentScreen()].GetAnimatedEntity(entity).SetTargetScale(1.0f, 1.0f, 1.0f, 1.0f, InterpolationType.INTERP_SmoothIn);
            AnimateEntity(entity, TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.SCALE, 0.0f);

            entity = layout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.insignia_current_entity_string);
            m_Layouts[GetCurrentScreen()].GetAnimatedEntity(entity).SetTargetScale(1.0f, 1.0f, 1.0f, 1.0f, InterpolationType.INTERP_SmoothIn);
            AnimateEntity(entity, TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.SCALE, 0.0f);

            AnimateEntity(layout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.name_current_entity_string), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.TRANSITIONFLAG_NONE, 0.0f);
            AnimateEntity(layout.GetSubLayout(GL.pages_key_string).GetLayout().GetEntity(GL.name_next_entity_string), TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.TRANSITIONFLAG_NONE, 0.0f);
        }

        /// <summary>
        /// Makes the OK button and its line visible and slides them in from the right; either part
        /// is skipped when absent.
        /// </summary>
        private void AnimateButtonOKOn()
        {
            Entity entity = GetCurrentLayout().GetEntity(GL.ok_button_element_string);
            if (entity != null)
            {
                entity.SetVisible(true);
                AnimateEntity(entity, TransitionType.FROM_RIGHT, TransitionFlags.ALPHA_FADEIN, 0.0f);
            }

            SubLayout uiButtonOk = GetCurrentLayout().GetSubLayout(GL.ok_button_string);

            if (uiButtonOk != null)
            {
                Entity line = uiButtonOk.GetLayout().GetEntity(GL.lineEntityNameString);

                if (line != null)
                {
                    line.SetVisible(true);
                    AnimateEntity(line, TransitionType.FROM_RIGHT, TransitionFlags.ALPHA_FADEIN, 0.0f);
                }
            }
        }

        /// <summary>
        /// Goes to the showroom after a car unlock. The factory stack is rebuilt as the main menu,
        /// then quick race when it is active outside trial mode or the career events screen
        /// otherwise. Next come the event select screen for the event's tier and career if the
        /// event is known, and then the showroom return screen. A fade layer then loads the
        /// showroom.
        /// </summary>
        private void ReturnToShowroom()
        {
            // We always just return to the showroom choose dialog after beating an event...
            LayoutLayerFactory layerFactory = LayoutLayerFactory.GetInstance();

            // Clear Screen STACK
            layerFactory.ClearScreenStack();

            // Reset the Screen STACK up to this point
            string eventID = Application.GetApplication().GetProgressionManager().GetSelectedEventID();
            RaceDescriptionComponent raceDescription = Application.GetApplication().GetGameDescription().GetRaceDescription(eventID);

            layerFactory.ChangedToScreen(GL.MAIN_MENU_SCREEN);

            if (Application.GetApplication().GetQuickRaceEventsDescription().IsActive() && !SYDARO.TrialMode)
            {
                layerFactory.ChangedToScreen(GL.quick_race_return_back);
            }
            else
            {
                layerFactory.ChangedToScreen(GL.events_career_return_back);
            }

            CareerType.CareerType careerType;

            if (raceDescription != null && raceDescription.IsCopEvent())
            {
                careerType = CareerType.CareerType.CareerType_Cop;
            }
            else
            {
                careerType = CareerType.CareerType.CareerType_Racer;
            }

            if (raceDescription != null)
            {
                LayoutLayerFactory.GetInstance().ChangedToScreen(MainMenuLayer.GetEventSelectScreen(Application.GetApplication().GetProgressionManager().GetTierIndexInCareer(raceDescription.GetParentTier().GetTierID()), careerType));
            }
            layerFactory.ChangedToScreen(GL.showroom_return_back);

            ShowroomLoaderTask loaderTask = new ShowroomLoaderTask(0);
            LoadingScreenLayer loadScreenLayer = new LoadingScreenLayer(loaderTask, true);
            FadeLayer fadeLayer = new FadeLayer();
            Application.GetApplication().GetLayerStack().Push(fadeLayer);
            fadeLayer.StartFade(loadScreenLayer, true);
        }

        /// <summary>
        /// Makes each awarded icon that has a slot in this career blink, setting its alpha from the
        /// pulse track every idle frame. Selecting an icon removes its entry and restores full
        /// alpha.
        /// </summary>
        private void UpdateNewAchievements()
        {
            foreach (AchievementID.AchievementID achievementId in m_AchievementsAwarded)
            {
                int iconIndex;

                if (m_CareerType == CareerType.CareerType.CareerType_Cop)
                {
                    iconIndex = m_CopIconsTranslations[(int)achievementId];
                }
                else
                {
                    iconIndex = m_RacerIconsTranslations[(int)achievementId];
                }

                if (iconIndex > 0)
                {
                    string achievementEntityName = GL.icon_entity_name_start + ((iconIndex < 10 ? "0" : "") + iconIndex);

                    GetCurrentLayout().GetSubLayout(GL.pages_key_string).GetLayout().GetSubLayout(GL.achievement_icons_key_string).GetLayout().GetColoredEntity(achievementEntityName).SetAlpha((byte)(m_AlphaTrack.GetValue() * 255));
                }
            }
        }

        /// <summary>
        /// Ends the rank-up sequence. It clears the state so OK and back work again, slides in the
        /// OK button and keys off the bounty sound's "time" property. It then checks the rank
        /// unlock popups in single-player, but only the first rank-up popup in multiplayer.
        /// </summary>
        private void RankAnimFinished()
        {
            m_RankAnimState = RankAnim.RANKANIM_NONE;

            AnimateButtonOKOn();

            if (m_BountySound != null)
            {
                m_BountySound.KeyoffUserProperty("time");
            }

            if (Application.GetApplication().GetNFSMultiplayer() == null)
            {
                Application.GetApplication().GetProgressionManager().CheckRankUnlockedPopups();
            }
            else
            {
                Application.GetApplication().GetProgressionManager().CheckFirstRankUpPopup();
            }
        }

        /// <summary>
        /// Titles the post-race pages: a results title for races with a tutorial state, the event's
        /// win text for a win, and its fail text for any other result, including when no result
        /// exists.
        /// </summary>
        private void InitializePostRaceTitle()
        {
            if (Application.GetApplication().GetRaceLayer() != null &&
                Application.GetApplication().GetRaceLayer().GetRaceComponent() != null)
            {
                RaceComponent raceComponent = Application.GetApplication().GetRaceLayer().GetRaceComponent();
                if (raceComponent != null)
                {
                    EventResult eventResult = raceComponent.GetEventResult(raceComponent.GetLocalDriver());
                    EventResultType.EventResultType result = (eventResult != null) ? eventResult.GetResult() : EventResultType.EventResultType.EventResultType_Count;
                    EventStringDescription.EventStrings stringIDs = EventStringDescription.GetEventDescription(raceComponent);

                    bool isStreetRace = raceComponent.HasTutorialState();

                    if (isStreetRace)
                    {
                        UpdateTitle(GL.UI_RESULTS_TITLE);
                    }
                    else if (result == EventResultType.EventResultType.EventResultType_Win)
                    {
                        UpdateTitle(stringIDs.winResultTextID);
                    }
                    else
                    {
                        UpdateTitle(stringIDs.failResultTextID);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the current and next rank from the full career points of m_CareerType; MAXRANKID
        /// marks the top rank.
        /// </summary>
        private void UpdateRankID()
        {
            GameDescriptionComponent gdc = Application.GetApplication().GetGameDescription();

            float careerPoints = Application.GetApplication().GetProgressionManager().GetCareerPoints(m_CareerType);

            m_CurrentRankID = gdc.GetCurrentRank(m_CareerType, (int)careerPoints).GetRankID();

            if (gdc.GetNextRank(m_CareerType, (int)careerPoints) != null)
            {
                m_NextRankID = gdc.GetNextRank(m_CareerType, (int)careerPoints).GetRankID();
            }
            else
            {
                m_NextRankID = GL.MAXRANKID;
            }
        }
    }
}
