/*
 * Keeps one shared set of named pop-up tips and shows them one sequence at a time. The constructor
 * builds every tip. Some tips receive another tip that was already built, and three tips are
 * skipped in trial mode. Enqueue queues a tip, and DisplayFirstTip makes the first queued tip not
 * yet reported as displayed the current one, pushing the pop-up layer if none is up. Each
 * OnCurrentTipDismissed call follows GetNextTip; when the chain ends it marks the whole chain
 * displayed and tries the next queued tip.
 */
namespace sydaro.tips
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework.Content;
    using cynovik.app;
    using sydaro.ui;
    using tallavo;

    //=============================================================================================
    // PopUpTipManager::DisplayTip
    //=============================================================================================
    
    // Description: Displays the given tip as a dialog.
    //
    // Parameters:  tip                     The tip to be displayed.
    //
    // Returns:     Void.
    //
    //==============================================================================================
    
    public class PopUpTipManager
    {
        #region "Public Attributes"

        /// <summary>
        /// Public tips that callers pass to Enqueue. Each field set in the constructor holds its
        /// own PopUpTip object, so two fields built from the same strings are still distinct
        /// objects.
        /// </summary>
        public PopUpTip copEMPCharged = null;
        public PopUpTip copEMPCharged2 = null;
        public PopUpTip copMissedWithEMP = null;
        public PopUpTip copOpponentActivatedJammer = null;
        public PopUpTip copJammed = null;
        public PopUpTip copAboutToBeJammed = null;
        public PopUpTip copJammedFinished = null;
        public PopUpTip copOpponentActivatedOilSlick = null;
        public PopUpTip copOpponentActivatedOilSlick2 = null;
        public PopUpTip copOpponentUsedOverdriveThroughRoadblock = null;
        public PopUpTip copRoadblockCharged = null;
        public PopUpTip copSpikeStripCharged = null;
        public PopUpTip copSpikeStripCharged2 = null;
        public PopUpTip copSpikeStripChargedInFront = null;
        public PopUpTip copSpikeStripHit = null;
        public PopUpTip copInterceptor = null;
        public PopUpTip copInterceptor2 = null;
        public PopUpTip copInterceptor3 = null;
        public PopUpTip copInterceptor4 = null;
        public PopUpTip copInterceptor5 = null;
        public PopUpTip copInterceptor6 = null;
        public PopUpTip copInterceptorOpponentEscaping = null;

        public PopUpTip racerTargetedByEMPWithoutJammerAvailable = null;
        public PopUpTip racerHitByEMP = null;
        public PopUpTip racerEMPFinished = null;
        public PopUpTip racerEMPEvadedByRange = null;
        public PopUpTip racerEMPBlockedByJammer = null;
        public PopUpTip racerJammerCharged = null;
        public PopUpTip racerJammerCharged2 = null;
        public PopUpTip racerTargetedByEMPWithJammerAvailable = null;
        public PopUpTip racerOilSlickCharged = null;
        public PopUpTip racerOilSlickChargedInFront = null;
        public PopUpTip racerOilSlickHit = null;
        public PopUpTip racerApproachingRoadblockWithoutOverdriveAvailable = null;
        public PopUpTip racerApproachingRoadblockWithOverdriveAvailable = null;
        public PopUpTip racerOverdriveCharged = null;
        public PopUpTip racerApproachingSpikeStrip = null;
        public PopUpTip racerInterceptor = null;
        public PopUpTip racerInterceptor2 = null;
        public PopUpTip racerInterceptor3 = null;
        public PopUpTip racerInterceptorEscaping = null;
        public PopUpTip racerInterceptorEscaping2 = null;

        public PopUpTip careerSelectScreenFirstPlay = null;
        public PopUpTip achievementsScreen = null;
        public PopUpTip carSelectScreen = null;
        public PopUpTip carSelectScreen2 = null;
        public PopUpTip carSelectScreenRacer = null;
        public PopUpTip quickRaceScreen = null;
        public PopUpTip statsScreen = null;
        public PopUpTip tierSelectScreen = null;
        public PopUpTip tierSelectScreen2 = null;
        public PopUpTip tierSelectScreenTappedLockedTier = null;
        public PopUpTip tierSelectScreenTappedLockedEvent = null;
        public PopUpTip eventSelectScreen = null;
        public PopUpTip multiplayerScreen = null;
        public PopUpTip multiplayerScreen2 = null;
        public PopUpTip eventResultsScreenSucceeded = null;

        /// <summary>
        /// These two, like careerSelectScreenFirstPlay, stay null when SYDARO.TrialMode is true at
        /// construction, so callers must check for null before passing them to Enqueue.
        /// </summary>
        public PopUpTip firstCarUnlocked = null;
        public PopUpTip firstRankUnlocked = null;

        // New to M7.
        public PopUpTip copTier2Unlocked = null;
        public PopUpTip copTier3Unlocked = null;
        public PopUpTip copTier4Unlocked = null;
        public PopUpTip racerTier2Unlocked = null;
        public PopUpTip racerTier3Unlocked = null;
        public PopUpTip racerTier4Unlocked = null;
        public PopUpTip racerRank15Unlocked = null;
        public PopUpTip racerRank15Unlocked2 = null;
        public PopUpTip copRank15Unlocked = null;
        public PopUpTip copRank15Unlocked2 = null;

        public PopUpTip powerUps = null;
        public PopUpTip powerUps2 = null;
        public PopUpTip powerUps3 = null;
        public PopUpTip powerUps4 = null;
        public PopUpTip powerUps5 = null;
        public PopUpTip rankProgressScreen = null;
        public PopUpTip rankProgressScreen2 = null;
        public PopUpTip crackdown = null;
        public PopUpTip crackdown2 = null;
        public PopUpTip crackdown3 = null;
        public PopUpTip apb = null;
        public PopUpTip apb2 = null;
        public PopUpTip timeAttack = null;
        public PopUpTip timeAttack2 = null;
        public PopUpTip roadRace = null;
        public PopUpTip roadRace2 = null;
        public PopUpTip speedTrap = null;
        public PopUpTip speedTrap2 = null;
        public PopUpTip speedTrap3 = null;
        public PopUpTip eliminator = null;
        public PopUpTip eliminator2 = null;
        public PopUpTip achievementAllCop1 = null;
        public PopUpTip achievementAllCop2 = null;
        public PopUpTip achievementAllRacer1 = null;
        public PopUpTip achievementAllRacer2 = null;
        public PopUpTip achievementAllCareer = null;

        public PopUpTip grind = null;
        public PopUpTip epicFail = null;

        // New to M2.
        public PopUpTip copFirstPlay = null;
        public PopUpTip racerFirstPlay = null;
        public PopUpTip racerCareerComplete = null;
        public PopUpTip copCareerComplete = null;
        public PopUpTip racerRank15UnlockedSingle = null;
        public PopUpTip copRank15UnlockedSingle = null;
        
        // New to 1.1.
        public PopUpTip autologEnter = null;
        public PopUpTip autologEnter2 = null;
        public PopUpTip autologReward = null;
        #endregion "Public Attributes"

        #region "Constructors"

        /// <summary>
        /// Builds every tip in one pass and hands each PopUpTip this manager. Where a tip takes
        /// another tip as its fourth argument, that tip is constructed first; reversing the order
        /// would pass the field's initial null instead. For example copEMPCharged2 is built before
        /// copEMPCharged.
        /// </summary>
        public PopUpTipManager()
        {
            // Construct a pop-up tip for each tip.
            copEMPCharged2 = new PopUpTip(this, "COP_TUTORIAL_EMP_02", "COP_TUTORIAL_EMP_02", null);
            copEMPCharged = new PopUpTip(this, "COP_TUTORIAL_EMP_01", "COP_TUTORIAL_EMP_01", copEMPCharged2);
            copMissedWithEMP = new PopUpTip(this, "COP_TUTORIAL_EMP_03", "COP_TUTORIAL_EMP_03", null);
            copOpponentActivatedJammer = new PopUpTip(this, "COP_TUTORIAL_JAMMER_01", "COP_TUTORIAL_JAMMER_01", null);
            copJammed = new PopUpTip(this, "COP_TUTORIAL_JAMMER_02", "COP_TUTORIAL_JAMMER_02", null);
            copAboutToBeJammed = new PopUpTip(this, "COP_TUTORIAL_JAMMER_03", "COP_TUTORIAL_JAMMER_03", null);
            copJammedFinished = new PopUpTip(this, "COP_TUTORIAL_JAMMER_04", "COP_TUTORIAL_JAMMER_04", null);
            copOpponentActivatedOilSlick2 = new PopUpTip(this, "COP_TUTORIAL_OILSLICK_02", "COP_TUTORIAL_OILSLICK_02", null);
            copOpponentActivatedOilSlick = new PopUpTip(this, "COP_TUTORIAL_OILSLICK_01", "COP_TUTORIAL_OILSLICK_01", copOpponentActivatedOilSlick2);
            copOpponentUsedOverdriveThroughRoadblock = new PopUpTip(this, "COP_TUTORIAL_OVERDRIVE_01", "COP_TUTORIAL_OVERDRIVE_01", null);
            copRoadblockCharged = new PopUpTip(this, "COP_TUTORIAL_ROADBLOCK_01", "COP_TUTORIAL_ROADBLOCK_01", null);
            copSpikeStripCharged2 = new PopUpTip(this, "COP_TUTORIAL_SPIKESTRIP_02", "COP_TUTORIAL_SPIKESTRIP_02", null);
            copSpikeStripCharged = new PopUpTip(this, "COP_TUTORIAL_SPIKESTRIP_01", "COP_TUTORIAL_SPIKESTRIP_01", copSpikeStripCharged2);
            copSpikeStripChargedInFront = new PopUpTip(this, "COP_TUTORIAL_SPIKESTRIP_03", "COP_TUTORIAL_SPIKESTRIP_03", null);
            copSpikeStripHit = new PopUpTip(this, "COP_TUTORIAL_SPIKESTRIP_04", "COP_TUTORIAL_SPIKESTRIP_04", null);
            // Built from step 06 back to step 01 so each constructor call receives a step that
            // already exists, making copInterceptor the head of a six-tip run.
            copInterceptor6 = new PopUpTip(this, "COP_TUTORIAL_STEP_06", "COP_TUTORIAL_STEP_06", null);
            copInterceptor5 = new PopUpTip(this, "COP_TUTORIAL_STEP_05", "COP_TUTORIAL_STEP_05", copInterceptor6);
            copInterceptor4 = new PopUpTip(this, "COP_TUTORIAL_STEP_04", "COP_TUTORIAL_STEP_04", copInterceptor5);
            copInterceptor3 = new PopUpTip(this, "COP_TUTORIAL_STEP_03", "COP_TUTORIAL_STEP_03", copInterceptor4);
            copInterceptor2 = new PopUpTip(this, "COP_TUTORIAL_STEP_02", "COP_TUTORIAL_STEP_02", copInterceptor3);
            copInterceptor = new PopUpTip(this, "COP_TUTORIAL_STEP_01", "COP_TUTORIAL_STEP_01", copInterceptor2);
            copInterceptorOpponentEscaping = new PopUpTip(this, "COP_TUTORIAL_STEP_ESCAPE", "COP_TUTORIAL_STEP_ESCAPE", null);

            racerTargetedByEMPWithoutJammerAvailable = new PopUpTip(this, "RACER_TUTORIAL_EMP_01", "RACER_TUTORIAL_EMP_01", null);
            racerHitByEMP = new PopUpTip(this, "RACER_TUTORIAL_EMP_02", "RACER_TUTORIAL_EMP_02", null);
            racerEMPFinished = new PopUpTip(this, "RACER_TUTORIAL_EMP_03", "RACER_TUTORIAL_EMP_03", null);
            racerEMPEvadedByRange = new PopUpTip(this, "RACER_TUTORIAL_EMP_04", "RACER_TUTORIAL_EMP_04", null);
            racerEMPBlockedByJammer = new PopUpTip(this, "RACER_TUTORIAL_EMP_05", "RACER_TUTORIAL_EMP_05", null);
            racerJammerCharged2 = new PopUpTip(this, "RACER_TUTORIAL_JAMMER_02", "RACER_TUTORIAL_JAMMER_02", null);
            racerJammerCharged = new PopUpTip(this, "RACER_TUTORIAL_JAMMER_01", "RACER_TUTORIAL_JAMMER_01", racerJammerCharged2);
            racerTargetedByEMPWithJammerAvailable = new PopUpTip(this, "RACER_TUTORIAL_JAMMER_03", "RACER_TUTORIAL_JAMMER_03", null);
            racerOilSlickCharged = new PopUpTip(this, "RACER_TUTORIAL_OILSLICK_01", "RACER_TUTORIAL_OILSLICK_01", null);
            racerOilSlickChargedInFront = new PopUpTip(this, "RACER_TUTORIAL_OILSLICK_02", "RACER_TUTORIAL_OILSLICK_02", null);
            racerOilSlickHit = new PopUpTip(this, "RACER_TUTORIAL_OILSLICK_03", "RACER_TUTORIAL_OILSLICK_03", null);
            racerApproachingRoadblockWithoutOverdriveAvailable = new PopUpTip(this, "RACER_TUTORIAL_ROADBLOCK_01 ", "RACER_TUTORIAL_ROADBLOCK_01 ", null);
            racerApproachingRoadblockWithOverdriveAvailable = new PopUpTip(this, "RACER_TUTORIAL_ROADBLOCK_02", "RACER_TUTORIAL_ROADBLOCK_02", null);
            racerOverdriveCharged = new PopUpTip(this, "RACER_TUTORIAL_OVERDRIVE_01", "RACER_TUTORIAL_OVERDRIVE_01", null);
            racerApproachingSpikeStrip = new PopUpTip(this, "RACER_TUTORIAL_SPIKESTRIP_01", "RACER_TUTORIAL_SPIKESTRIP_01", null);
            racerInterceptor3 = new PopUpTip(this, "RACER_TUTORIAL_STEP_03", "RACER_TUTORIAL_STEP_03", null);
            racerInterceptor2 = new PopUpTip(this, "RACER_TUTORIAL_STEP_02", "RACER_TUTORIAL_STEP_02", racerInterceptor3);
            racerInterceptor = new PopUpTip(this, "RACER_TUTORIAL_STEP_01", "RACER_TUTORIAL_STEP_01", racerInterceptor2);
            racerInterceptorEscaping2 = new PopUpTip(this, "RACER_TUTORIAL_STEP_05", "RACER_TUTORIAL_STEP_05", null);
            racerInterceptorEscaping = new PopUpTip(this, "RACER_TUTORIAL_STEP_04", "RACER_TUTORIAL_STEP_04", racerInterceptorEscaping2);
            
            // SYDARO.TrialMode is read only during construction; for the shared instance that
            // happens when its static field is initialized, so a later change of mode neither
            // creates nor removes these tips.
            if (!SYDARO.TrialMode) // Not in trial mode.
            {
                careerSelectScreenFirstPlay = new PopUpTip(this, "TUTORIAL_CHOOSECAREER_03", "TUTORIAL_CHOOSECAREER_03", null);    
            }
            
            achievementsScreen = new PopUpTip(this, "TUTORIAL_ACHIEVEMENTS", "TUTORIAL_ACHIEVEMENTS", null);
            carSelectScreen2 = new PopUpTip(this, "TUTORIAL_CAR_SELECT_FREEVIEW_ALT", "TUTORIAL_CAR_SELECT_FREEVIEW_ALT", null);
            carSelectScreen = new PopUpTip(this, "TUTORIAL_CAR_SELECT_COP", "TUTORIAL_CAR_SELECT_COP", carSelectScreen2);
            carSelectScreenRacer = new PopUpTip(this, "TUTORIAL_CAR_CUSTOMIZE_RACER", "TUTORIAL_CAR_CUSTOMIZE_RACER", null);
            quickRaceScreen = new PopUpTip(this, "TUTORIAL_QUICKRACE", "TUTORIAL_QUICKRACE", null);
            statsScreen = new PopUpTip(this, "TUTORIAL_STATS", "TUTORIAL_STATS", null);
            tierSelectScreen2 = new PopUpTip(this, "TUTORIAL_TIER_SELECT_02", "TUTORIAL_TIER_SELECT_02", null);
            tierSelectScreen = new PopUpTip(this, "TUTORIAL_TIER_SELECT_01", "TUTORIAL_TIER_SELECT_01", tierSelectScreen2);
            tierSelectScreenTappedLockedTier = new PopUpTip(this, "TUTORIAL_TIER_LOCKED", "TUTORIAL_TIER_LOCKED", null);
            tierSelectScreenTappedLockedEvent = new PopUpTip(this, "TUTORIAL_EVENT_LOCKED", "TUTORIAL_EVENT_LOCKED", null);
            // One of only three tips given a fifth argument; the others are copFirstPlay and
            // racerFirstPlay.
            eventSelectScreen = new PopUpTip(this, "TUTORIAL_EVENT_SELECT_01_02_COMBINED", "TUTORIAL_EVENT_SELECT_01_02_COMBINED", null, 5.5f);
            multiplayerScreen2 = new PopUpTip(this, "TUTORIAL_MULTIPLAYER_02", "TUTORIAL_MULTIPLAYER_02", null);
            multiplayerScreen = new PopUpTip(this, "TUTORIAL_MULTIPLAYER_01", "TUTORIAL_MULTIPLAYER_01", multiplayerScreen2);
            eventResultsScreenSucceeded = new PopUpTip(this, "TUTORIAL_EVENTRESULTS", "TUTORIAL_EVENTRESULTS", null);

            if (!SYDARO.TrialMode) // Not in trial mode.
            {
                firstCarUnlocked = new PopUpTip(this, "TUTORIAL_FIRSTCAR_UNLOCKED", "TUTORIAL_FIRSTCAR_UNLOCKED", null);
                firstRankUnlocked = new PopUpTip(this, "TUTORIAL_FIRSTRANK_UNLOCKED", "TUTORIAL_FIRSTRANK_UNLOCKED", null);
            }

            copTier2Unlocked = new PopUpTip(this, "TUTORIAL_TIER2_UNLOCKED_COP", "TUTORIAL_TIER2_UNLOCKED", null);
            copTier3Unlocked = new PopUpTip(this, "TUTORIAL_TIER3_UNLOCKED_COP", "TUTORIAL_TIER3_UNLOCKED", null);
            copTier4Unlocked = new PopUpTip(this, "TUTORIAL_TIER4_UNLOCKED_COP", "TUTORIAL_TIER4_UNLOCKED", null);
            racerTier2Unlocked = new PopUpTip(this, "TUTORIAL_TIER2_UNLOCKED_RACER", "TUTORIAL_TIER2_UNLOCKED_RACER", null);
            racerTier3Unlocked = new PopUpTip(this, "TUTORIAL_TIER3_UNLOCKED_RACER", "TUTORIAL_TIER3_UNLOCKED_RACER", null);
            racerTier4Unlocked = new PopUpTip(this, "TUTORIAL_TIER4_UNLOCKED_RACER", "TUTORIAL_TIER4_UNLOCKED_RACER", null);
            racerRank15Unlocked2 = new PopUpTip(this, "TUTORIAL_RACER_RANK15_ACHIEVED_02", "TUTORIAL_RACER_RANK15_ACHIEVED_02", null);
            racerRank15Unlocked = new PopUpTip(this, "TUTORIAL_RACER_RANK15_ACHIEVED_01", "TUTORIAL_RACER_RANK15_ACHIEVED_01", racerRank15Unlocked2);
            copRank15Unlocked2 = new PopUpTip(this, "TUTORIAL_COP_RANK15_ACHIEVED_02", "TUTORIAL_COP_RANK15_ACHIEVED_02", null);
            copRank15Unlocked = new PopUpTip(this, "TUTORIAL_COP_RANK15_ACHIEVED_01", "TUTORIAL_COP_RANK15_ACHIEVED_01", copRank15Unlocked2);
            
            // Built from the last recharge tip back to powerUps, so powerUps heads a five-tip run.
            powerUps5 = new PopUpTip(this, "TUTORIAL_POWERUPS_RECHARGE_04", "TUTORIAL_POWERUPS_RECHARGE_04", null);
            powerUps4 = new PopUpTip(this, "TUTORIAL_POWERUPS_RECHARGE_03", "TUTORIAL_POWERUPS_RECHARGE_03", powerUps5);
            powerUps3 = new PopUpTip(this, "TUTORIAL_POWERUPS_RECHARGE_02", "TUTORIAL_POWERUPS_RECHARGE_02", powerUps4);
            powerUps2 = new PopUpTip(this, "TUTORIAL_POWERUPS_RECHARGE_01", "TUTORIAL_POWERUPS_RECHARGE_01", powerUps3);
            powerUps = new PopUpTip(this, "TUTORIAL_POWERUP_EMPTY", "TUTORIAL_POWERUP_EMPTY", powerUps2);

            rankProgressScreen2 = new PopUpTip(this, "TUTORIAL_RANKPROGRESS_ALT_02", "TUTORIAL_RANKPROGRESS_ALT_02", null);
            rankProgressScreen = new PopUpTip(this, "TUTORIAL_RANKPROGRESS_ALT_01", "TUTORIAL_RANKPROGRESS_ALT_01", rankProgressScreen2);
            crackdown3 = new PopUpTip(this, "TUTORIAL_CRAQUEDOWN_03", "TUTORIAL_CRAQUEDOWN_03", null);
            crackdown2 = new PopUpTip(this, "TUTORIAL_CRAQUEDOWN_02", "TUTORIAL_CRAQUEDOWN_02", crackdown3);
            crackdown = new PopUpTip(this, "TUTORIAL_CRAQUEDOWN_01", "TUTORIAL_CRAQUEDOWN_01", crackdown2);
            apb2 = new PopUpTip(this, "TUTORIAL_APB_02", "TUTORIAL_APB_02", null);
            apb = new PopUpTip(this, "TUTORIAL_APB_01", "TUTORIAL_APB_01", apb2);
            timeAttack2 = new PopUpTip(this, "TUTORIAL_RAPIDRESPONSE_02", "TUTORIAL_RAPIDRESPONSE_02", null);
            timeAttack = new PopUpTip(this, "TUTORIAL_RAPIDRESPONSE_01", "TUTORIAL_RAPIDRESPONSE_01", timeAttack2);
            roadRace2 = new PopUpTip(this, "TUTORIAL_ROADRACE_02", "TUTORIAL_ROADRACE_02", null);
            roadRace = new PopUpTip(this, "TUTORIAL_ROADRACE_01", "TUTORIAL_ROADRACE_01", roadRace2);
            speedTrap3 = new PopUpTip(this, "TUTORIAL_SPEEDTRAP_03", "TUTORIAL_SPEEDTRAP_03", null);
            speedTrap2 = new PopUpTip(this, "TUTORIAL_SPEEDTRAP_02", "TUTORIAL_SPEEDTRAP_02", speedTrap3);
            speedTrap = new PopUpTip(this, "TUTORIAL_SPEEDTRAP_01", "TUTORIAL_SPEEDTRAP_01", speedTrap2);
            eliminator2 = new PopUpTip(this, "TUTORIAL_ELIMINATOR_02", "TUTORIAL_ELIMINATOR_02", null);
            eliminator = new PopUpTip(this, "TUTORIAL_ELIMINATOR_01", "TUTORIAL_ELIMINATOR_01", eliminator2);

            achievementAllCop2 = new PopUpTip(this, "UI_ACHIEVEMENTS_UNLOCKED_COP_02", "UI_ACHIEVEMENTS_UNLOCKED_COP_02", null);
            achievementAllCop1 = new PopUpTip(this, "UI_ACHIEVEMENTS_UNLOCKED_COP_01", "UI_ACHIEVEMENTS_UNLOCKED_COP_01", achievementAllCop2);
            achievementAllRacer2 = new PopUpTip(this, "UI_ACHIEVEMENTS_UNLOCKED_RACER_02", "UI_ACHIEVEMENTS_UNLOCKED_RACER_02", null);
            achievementAllRacer1 = new PopUpTip(this, "UI_ACHIEVEMENTS_UNLOCKED_RACER_01", "UI_ACHIEVEMENTS_UNLOCKED_RACER_01", achievementAllRacer2);
            achievementAllCareer = new PopUpTip(this, "UI_ACHIEVEMENTS_UNLOCKED_ALL", "UI_ACHIEVEMENTS_UNLOCKED_ALL", null);

            grind = new PopUpTip(this, "GEN_LOADING_TIP_12", "GEN_LOADING_TIP_12", null);
            epicFail = new PopUpTip(this, "GEN_LOADING_TIP_47", "GEN_LOADING_TIP_47", null);

            copFirstPlay = new PopUpTip(this, "UI_COP_INTRO", "UI_COP_INTRO", null, 6.0f);
            racerFirstPlay = new PopUpTip(this, "UI_RACER_INTRO", "UI_RACER_INTRO", null, 10.0f);
            racerCareerComplete = new PopUpTip(this, "UI_RACER_COMPLETE", "UI_RACER_COMPLETE", null);
            copCareerComplete = new PopUpTip(this, "UI_COP_COMPLETE", "UI_COP_COMPLETE", null);
            // A separate object built with the same strings as racerRank15Unlocked but given no
            // following tip, so it is distinct from the chained version.
            racerRank15UnlockedSingle = new PopUpTip(this, "TUTORIAL_RACER_RANK15_ACHIEVED_01", "TUTORIAL_RACER_RANK15_ACHIEVED_01", null);
            copRank15UnlockedSingle = new PopUpTip(this, "TUTORIAL_COP_RANK15_ACHIEVED_01", "TUTORIAL_COP_RANK15_ACHIEVED_01", null);
        }

        //=============================================================================================
        // Function for Singleton instance.
        //=============================================================================================

        // Description:
        //      Singleton function to provide instance to this class.
        // Parameters:
        //      None
        // Return Value: 
        //      The single instance of this class.

        private static PopUpTipManager GetInstance_ptr = new PopUpTipManager();

        /// <summary>
        /// Returns the instance held in the private static field, which its initializer creates
        /// once, so every call returns the same object. The constructor is public, so a separately
        /// constructed manager would have its own queue and tips.
        /// </summary>
        public static PopUpTipManager GetInstance()
        {
            return GetInstance_ptr;
        }

        #endregion "Constructors"

        #region "Public Methods"

        //=============================================================================================
        // PopUpTipManager::Enqueue()
        //=============================================================================================

        // Description:
        //     Takes in a tool tip to display at a given point in the game, adds it
        // to the queue and tries to display the first tip in the queue.
        // 
        // Parameters:
        //      tip             The tip to be queued.
        // Return Value:  
        //      void
        public void Enqueue(PopUpTip tip)
        {
            // The tip must not be null, because DisplayFirstTip calls HasBeenDisplayed on whatever
            // sits at the queue head. While another tip is current this only queues the tip; it is
            // shown after the current sequence is dismissed. Enqueueing the same tip twice stores
            // it twice.
            this.m_Queue.Enqueue(tip);

        // If we are not currently processing a tooltip, display the
        // first tip in the queue.
            DisplayFirstTip();
        }

        /// <summary>
        /// Null when no tip is in progress. During a chain this is the chained tip, which need not
        /// be in the queue.
        /// </summary>
        public PopUpTip GetCurrentTip()
        {
            return this.m_CurrentTip;
        }

        /// <summary>
        /// Moves the current sequence on by one tip. Suppose tip A's GetNextTip returns B and B's
        /// returns null. The first call dequeues A and makes B current. The second call finds that
        /// B is not at the queue head, sets the current tip to null, marks A and B displayed, and
        /// then tries the next queued tip.
        /// </summary>
        public void OnCurrentTipDismissed()
        {
            // A dismissal when nothing is current changes nothing.
            if (this.m_CurrentTip == null) 
            {
                return;
            }

            // DisplayFirstTip leaves the first tip of a sequence at the queue head, so it is
            // removed here when it is dismissed. Later tips of the chain need not be in the queue.
            // A chained tip that was also enqueued on its own and has reached the head is removed
            // here as well. The Count check keeps Peek from throwing on an empty queue.
            if (this.m_Queue.Count > 0 && this.m_Queue.Peek() == this.m_CurrentTip)
            {
                this.m_Queue.Dequeue();
            }

            this.m_CurrentTip = this.m_CurrentTip.GetNextTip();

            if (this.m_CurrentTip == null) 
            {
                // Marking waits until the last tip is dismissed, then starts from the recorded
                // head so the whole chain is marked together.
                PopUpTip tip = this.m_FirstTipInCurrentSequence;

                while (tip != null)
                {
                    // Every tip reached from the head through GetNextTip is marked, including tips
                    // that were never enqueued themselves.
                    tip.MarkAsDisplayed();
                    tip = tip.GetNextTip();
                }

                // Runs while m_DisplayingTips is still true, so if another queued tip is found,
                // DisplayTip does not push a second pop-up layer.
                DisplayFirstTip();
            }

            // Becomes false only when no tip is current, so the next DisplayTip call pushes a
            // fresh layer.
            this.m_DisplayingTips = (this.m_CurrentTip == null) ? false : true;
        }

        public void Reset()
        {
        }

        public void RegisterTip(PopUpTip tip)
        {
            // Duplicates are kept, since List.Add does not check for an existing entry.
            this.m_Tips.Add(tip);
        }

        #endregion "Public Methods"

        #region "Nfsshp-Specific Methods"

        //=============================================================================================
        // PopUpTipManager::DisplayFirstTip()
        //=============================================================================================

        // Description:
        //      Skips the queued tips that have already been displayed and displays the first one
        // that has not, together with all the tool tips in its link list (if it has one).
        // 
        // Parameters:
        //      void
        //
        // Return Value: 
        //      void   
        public void DisplayFirstTip()
        {
            // Returns at once while a tip is current, which is how Enqueue holds new tips back
            // until the current sequence is dismissed.
            if (m_CurrentTip == null) // Only process if the pop-up manager is not already processing a pop-up tip.
            {
                while (this.m_Queue.Count > 0)
                {
                    // Peek rather than Dequeue: the tip being shown stays at the head until
                    // OnCurrentTipDismissed removes it.
                    this.m_CurrentTip = this.m_Queue.Peek();

                    if (this.m_CurrentTip.HasBeenDisplayed())
                    {
                        // A tip for which HasBeenDisplayed is true at this point is dropped from
                        // the queue, and that queue entry is never shown.
                        this.m_Queue.Dequeue();
                        // Go to the next tip in the queue.
                    }
                    else
                    {
                        // Recorded so OnCurrentTipDismissed can walk the chain from its start when
                        // marking it displayed.
                        this.m_FirstTipInCurrentSequence = this.m_CurrentTip;

                        DisplayTip(m_CurrentTip);
                        return;
                    }
                }

                // The loop set m_CurrentTip to each skipped tip. Without this reset the last
                // skipped tip would stay current and block every later Enqueue.
                this.m_CurrentTip = null;
            }
        }

        /// <summary>
        /// Pushes a layer only at the start of a run of tips; the tip argument is not read. The
        /// layer comes from LayoutLayerFactory for Screen.SCREEN_POPUP_TIP, cast to int.
        /// </summary>
        private void DisplayTip(PopUpTip tip)
        {
            if (!m_DisplayingTips) // This is the first dialog in a sequence. 
            {
                this.m_DisplayingTips = true;

                // Push the dialog layer onto the layer stack.
                Application.GetApplication().GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateLayoutLayer((int)Screen.SCREEN_POPUP_TIP));
            }
        }
        #endregion "Nfsshp-Specific Methods"

        #region "Private Members"

        /// <summary>
        /// DisplayTip sets this when it pushes the layer. OnCurrentTipDismissed clears it only once
        /// no tip is current, so back-to-back sequences share one layer push.
        /// </summary>
        private bool m_DisplayingTips = false;
            
        /// <summary>
        /// Head of the chain now showing. It is not cleared after marking, and DisplayFirstTip
        /// overwrites it when the next sequence starts.
        /// </summary>
        private PopUpTip m_FirstTipInCurrentSequence = null;

        /// <summary>
        /// Pending tips in arrival order. The head is the start of the sequence being shown until
        /// OnCurrentTipDismissed removes it.
        /// </summary>
        private Queue<PopUpTip> m_Queue = new Queue<PopUpTip>();

        /// <summary>
        /// Null means idle; DisplayFirstTip starts a sequence only when this is null.
        /// </summary>
        private PopUpTip m_CurrentTip = null;

        /// <summary>
        /// Filled only by RegisterTip; nothing in this class reads it.
        /// </summary>
        private List<PopUpTip> m_Tips = new List<PopUpTip>();

        #endregion
    }
}
