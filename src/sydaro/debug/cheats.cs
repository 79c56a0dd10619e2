/*
 * Holds debug cheat flags in one shared instance and registers debug menu entries that toggle
 * those flags or run one-off progression and achievement actions. Game code reads the flags
 * through the static accessors, which look up the instance through GetInstance.
 * InitializeDebugMenu must be called for any entry to exist. The flag entries' getter and setter
 * lambdas also look up the instance on every call, so after "reset" they act on the fresh
 * instance, where every flag is false. The event-rating and career-point actions change
 * progression state, recompute progression and then save.
 */
using System.Collections.Generic;
using cynovik.app;
using cynovik.debug;
using general;


using sydaro.gamedata;
using sydaro.gamedata.CareerType;
using sydaro.event_.Rating;
using sydaro.event_.description;

namespace sydaro.debug
{

    /// <summary>
    /// GetInstance returns only the instance stored in ptr, so objects made with the public
    /// constructor have no effect on what the accessors report.
    /// </summary>
    internal class Cheats
    {
        public bool m_InvulnerablePlayer;
        public bool m_InvulnerableOpponents;
        public bool m_IgnoreEvasionTimer;
        public bool m_InstantlyRechargePowerups;
        public bool m_EverythingUnlocked;
        /// <summary>
        /// Reset replaces this instance rather than clearing its flags, so a reference obtained
        /// from GetInstance before a reset keeps the old values.
        /// </summary>
        private static Cheats ptr = new Cheats();

        public static Cheats GetInstance()
        {
            return ptr;
        }
        public static void Reset()
        {
            ptr = new Cheats();
        }

        public static void InitializeDebugMenu(string name)
        {
            GetInstance().OnInitialiseDebugMenu(name);
        }


        public Cheats()
        {
            m_InstantlyRechargePowerups = false;
            m_InvulnerablePlayer = false;
            m_InvulnerableOpponents = false;
            m_IgnoreEvasionTimer = false;
            m_EverythingUnlocked = false;
        }

        /// <summary>
        /// Each entry path joins name with a sub-path, so the cheats can sit under any menu root;
        /// the achievements entry alone uses a fixed path and ignores name. Rating and amount
        /// entries bind one shared handler to a fixed argument, e.g. "10 K" calls GiveCareerPoints
        /// with 10000.
        /// </summary>
        public void OnInitialiseDebugMenu(string name)
        {
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "reset"), new VoidCallerFunction(Reset));
            // Reads and writes through GetInstance instead of this, so the toggle keeps working
            // after Reset swaps the instance.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Invulnerability/Player"), new BoolGetterFunction(() => GetInstance().m_InvulnerablePlayer), new BoolSetterFunction(v => GetInstance().m_InvulnerablePlayer = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Invulnerability/Opponents"), new BoolGetterFunction(() => GetInstance().m_InvulnerableOpponents), new BoolSetterFunction(v => GetInstance().m_InvulnerableOpponents = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Event logic/Ignore Evasion Timer"), new BoolGetterFunction(() => GetInstance().m_IgnoreEvasionTimer), new BoolSetterFunction(v => GetInstance().m_IgnoreEvasionTimer = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Power Ups/Instant Recharge"), new BoolGetterFunction(() => GetInstance().m_InstantlyRechargePowerups), new BoolSetterFunction(v => GetInstance().m_InstantlyRechargePowerups = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Progression/Complete Tutorial"), new VoidCallerFunction(CompleteTutorial));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Progression/Ignore Locked"), new BoolGetterFunction(() => GetInstance().m_EverythingUnlocked), new BoolSetterFunction(v => GetInstance().m_EverythingUnlocked = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Progression/Complete Events/1-Star Selected"), new CompleteEventFunction(CompleteSelectedEvent), Rating.BRONZE);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Progression/Complete Events/2-Star Selected"), new CompleteEventFunction(CompleteSelectedEvent), Rating.SILVER);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Progression/Complete Events/3-Star Selected"), new CompleteEventFunction(CompleteSelectedEvent), Rating.GOLD);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Progression/Complete Events/1-Star All"), new CompleteEventFunction(CompleteAllEvents), Rating.BRONZE);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Progression/Complete Events/2-Star All"), new CompleteEventFunction(CompleteAllEvents), Rating.SILVER);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Progression/Complete Events/3-Star All"), new CompleteEventFunction(CompleteAllEvents), Rating.GOLD);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Progression/Add CareerPoints/1"), new AddFunction(GiveCareerPoints), 1u);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Progression/Add CareerPoints/10"), new AddFunction(GiveCareerPoints), 10u);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Progression/Add CareerPoints/100"), new AddFunction(GiveCareerPoints), 100u);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Progression/Add CareerPoints/1 K"), new AddFunction(GiveCareerPoints), 1000u);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Progression/Add CareerPoints/10 K"), new AddFunction(GiveCareerPoints), 10000u);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Progression/Add CareerPoints/100 K"), new AddFunction(GiveCareerPoints), 100000u);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Progression/Add CareerPoints/1 M"), new AddFunction(GiveCareerPoints), 1000000u);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Progression/Add CareerPoints/10 M"), new AddFunction(GiveCareerPoints), 10000000u);
            DebugMenu.Add("Cheats/Achievements/Increment level for all", new VoidCallerFunction(IncrementAllAchievements));

        }

        /// <summary>
        /// Each accessor reads the current shared instance, so its value reflects the latest menu
        /// toggle or reset.
        /// </summary>
        public static bool InvulnerablePlayer()
        {
            return GetInstance().m_InvulnerablePlayer;
        }
        public static bool InvulnerableOpponents()
        {
            return GetInstance().m_InvulnerableOpponents;
        }
        public static bool IgnoreEvasionTimer()
        {
            return GetInstance().m_IgnoreEvasionTimer;
        }
        public static bool InstantlyRechargePowerups()
        {
            return GetInstance().m_InstantlyRechargePowerups;
        }
        public static bool EverythingUnlocked()
        {
            return GetInstance().m_EverythingUnlocked;
        }


        /// <summary>
        /// Works on the selected event and returns without saving when there is no progression
        /// manager or when the selected tier or event ID is empty; the tier ID is fetched only for
        /// this check.
        /// </summary>
        public static void CompleteSelectedEvent(Rating rating)
        {
            ProgressionManager pm = Application.GetApplication().GetProgressionManager();
            if (pm == null) return;
            CareerType selectedCareerType = pm.GetSelectedCareer();
            string tierName = pm.GetSelectedTierID(selectedCareerType);
            if (tierName == "") return;
            string eventName = pm.GetSelectedEventID();
            if (eventName == "") return;

            // Overwrites only when the stored rating's integer value is larger. For example, a
            // stored value of 3 with a requested value of 1 becomes the requested rating, while a
            // stored value of 0 or 1 is left as is.
            if ((int)pm.GetEventRating(eventName) > (int)rating)
            {
                pm.SetEventRating(eventName, rating);
            }

            // Progression is recomputed before saving, so the saved data reflects the new rating.
            pm.UpdateProgression();
            SaveTheGame();
        }

        /// <summary>
        /// Applies the same only-if-larger rule to every race description component the application
        /// holds, then recomputes and saves once after the loop.
        /// </summary>
        public static void CompleteAllEvents(Rating rating)
        {
            ProgressionManager pm = Application.GetApplication().GetProgressionManager();
            List<RaceDescriptionComponent> races = Application.GetApplication().GetRaceDescriptionComponents();
            foreach (RaceDescriptionComponent race in races)
            {
                if ((int)pm.GetEventRating(race.GetRaceID()) > (int)rating)
                {
                    pm.SetEventRating(race.GetRaceID(), rating);
                }
            }

            pm.UpdateProgression();
            SaveTheGame();
        }

        /// <summary>
        /// Adds only to the points of the selected career; the menu entries pass amounts from 1 to
        /// 10,000,000.
        /// </summary>
        public static void GiveCareerPoints(uint careerPoints)
        {
            ProgressionManager pm = Application.GetApplication().GetProgressionManager();
            CareerType carType = pm.GetSelectedCareer();
            pm.SetCareerPoints(pm.GetCareerPoints(carType) + careerPoints, carType);
            pm.UpdateProgression();
            SaveTheGame();
        }

        /// <summary>
        /// Passes both flags straight to the save game's Reset, which decides what each one clears.
        /// </summary>
        public static void ResetSaveData(bool resetProgression, bool resetOptions)
        {
            Application.GetApplication().GetSaveGame().Reset(resetProgression, resetOptions);
        }

        public static void SaveTheGame()
        {
            Application.GetApplication().GetSaveGame().Save();
        }

        /// <summary>
        /// Turns off the tutorial and first-play option flags and marks the tutorial complete in
        /// the progression manager. Unlike the rating and point cheats, it neither recomputes
        /// progression nor saves.
        /// </summary>
        public static void CompleteTutorial()
        {
            ProgressionManager pm = Application.GetApplication().GetProgressionManager();
            Application.GetApplication().GetOptions().playTutorial = false;
            Application.GetApplication().GetOptions().firstPlayFlow = false;
            pm.SetTutorialComplete(true);
        }

        public static void IncrementAllAchievements()
        {
            Application.GetApplication().GetAchievements().IncrementAllAchievementLevels();
        }
    }
}
