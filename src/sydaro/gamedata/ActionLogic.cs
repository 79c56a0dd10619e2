namespace sydaro.gamedata
{
    // the driver action events an ActionAchievement counts (its action id is the event type)
    public class ActionLogic
    {
        /// <summary>
        /// Members carry GameEvent values, so casting between this enum and GameEvent keeps the
        /// number unchanged.
        /// </summary>
        public enum EVENTTYPE
        {
            NEARMISS = sydaro.GameEvent.GameEvent.DRIVERACTION_Success,
            NUDGE = sydaro.GameEvent.GameEvent.GAMEPLAYEVENT_NEARMISS,
            HANDBRAKE = sydaro.GameEvent.GameEvent.DRIVERACTION_Handbrake,
            TUTORIALCOP = sydaro.GameEvent.GameEvent.HOT_PURSUIT_TUTORIAL_COMPLETE,
            TUTORIALRACER = sydaro.GameEvent.GameEvent.RACER_TUTORIAL_COMPLETE,
            CLEANDRIVINGCOP = sydaro.GameEvent.GameEvent.DRIVERACTION_CleanRun
        }
    }
}
