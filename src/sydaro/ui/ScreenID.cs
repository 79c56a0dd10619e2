namespace sydaro.ui
{
  // the names the help and legal screen uses for its screens
  public static class ScreenID
  {
    /// <summary>
    /// Each is an int copy of a Screen value, so it compares directly with the int screen ids the
    /// layers pass to GetLayout.
    /// </summary>
    public const int HELPLEGAL = (int)Screen.SCREEN_LEGAL;
    public const int HL_ABOUT = (int)Screen.SCREEN_ABOUT;
    public const int HL_HELP = (int)Screen.SCREEN_HELP;
    /// <summary>
    /// Shares its value with Screens.SCREEN_HELP_SCREEN_MAIN, so both names open the same screen.
    /// </summary>
    public const int HL_HELP_IPAD = (int)Screen.SCREEN_STORE_HELP;
    public const int HL_USAGE_ENABLE = (int)Screen.SCREEN_USAGESHARING;
    public const int LEADERBOARD = (int)Screen.SCREEN_INGAME_HELP;
    public const int MENU_MAIN = (int)Screen.SCREEN_MAINMENU;
  }

  // the names the leaderboard and store screens use for their screens
  public enum Screens
  {
    SCREEN_NFS_COP_LEADERBOARD = Screen.SCREEN_LB_COP_SELECT,
    SCREEN_NFS_RACER_LEADERBOARD = Screen.SCREEN_LB_RACER_SELECT,
    SCREEN_NFS_COP_MONEY_LEADERBOARD = Screen.SCREEN_LB_COP_MONEY,
    SCREEN_NFS_COP_STARS_LEADERBOARD = Screen.SCREEN_LB_COP_STARS,
    SCREEN_NFS_RACER_MONEY_LEADERBOARD = Screen.SCREEN_LB_RACER_MONEY,
    SCREEN_NFS_RACER_STARS_LEADERBOARD = Screen.SCREEN_LB_RACER_STARS,
    SCREEN_STORE = Screen.SCREEN_STORE_PAGE,
    SCREEN_HELP_SCREEN_MAIN = Screen.SCREEN_STORE_HELP
  }

  // the names the race states use for the result and pause screens
  public static class LayoutType
  {
    public const int LAYOUT_SINGLE_COP_RESULT = (int)Screen.SCREEN_INGAME_COPWIN;
    public const int LAYOUT_SINGLE_RACER_RESULT = (int)Screen.SCREEN_INGAME_RACERWIN;
    public const int LAYOUT_MULTI_COOP35_RESULT = (int)Screen.SCREEN_MULTI_RESULTS;
  }

  public static class LayoutScreenID
  {
    public const int LAYOUT_MULTIPLAYERPAUSE = (int)Screen.SCREEN_MULTI_PAUSE;
  }

  // the server log ids of the help screens
  public static class GameplayEvents
  {
    /// <summary>
    /// A fixed log id, not a Screen value; keep it out of screen comparisons.
    /// </summary>
    public const int EA_HELP_USAGEPOLICY = 50014;
  }
}
