/*
 * Builds the layout layers that make up the game's UI screens and holds the state they share.
 * CreateLayoutLayer takes a screen ID, picks a layer class and adds one container for each sibling
 * screen that layer can show. Each container comes from LoadScreenLayout, which maps the screen to
 * a layout name, a texture pack file and a tint. CreateLayoutContainer then fetches the layout
 * from LayoutData and takes its texture pack from a cache keyed by filename. Nothing is built
 * until LoadLayoutData succeeds, and the event select screens also need PreloadEventSelect first.
 * The shared instance also tracks a stack of visited screens, passes events to registered
 * listeners, feeds input to a swipe detector and answers queries about the UI cutscene camera.
 */
#define RELEASE
using System;
using cynovik;
using cynovik.app;
using cynovik.layout;
using System.Collections.Generic;
using sydaro.gamedata;

namespace sydaro.ui {
    /// <summary>
    /// Callers normally use the one instance from GetInstance. The constructor is public, though,
    /// and a separately constructed factory would have its own texture cache, screen stack and
    /// listener list.
    /// </summary>
    public class LayoutLayerFactory {
        // the names the screens use for these screens
        public const int PAUSE = (int)Screen.SCREEN_INGAME_PAUSE;
        /// <summary>
        /// Each constant is the int value of a Screen member, so it can be compared directly with
        /// the int screen IDs taken by CreateLayoutLayer and ChangedToScreen.
        /// </summary>
        public const int HELP = (int)Screen.SCREEN_INGAME_HELP;
        public const int OPTIONS = (int)Screen.SCREEN_INGAME_OPTIONS_PAGE1;
        public const int MM_5_MAIN_MENU_SCREEN = (int)Screen.SCREEN_MAINMENU;
        public const int MM_1_CAREER_MENU_SCREEN = (int)Screen.SCREEN_CAREER_SELECT;
        public const int TIER_SELECT_SCREEN = (int)Screen.SCREEN_TIER_SELECT;
        public const int TIER_SELECT_20_COP_CAREER_SCREEN = (int)Screen.SCREEN_CAREER_COP_SELECT;
        public const int EVENT_SELECT_20_INFO_SCREEN = (int)Screen.SCREEN_EVENT_INFO;
        public const int EVENT_SELECT_1_ROADRACE_EASY_SCREEN = (int)Screen.SCREEN_EVENT_SELECT_COP_TIER1;
        public const int EVENT_SELECT_1_ROADRACE_MEDIUM_SCREEN = (int)Screen.SCREEN_EVENT_SELECT_COP_TIER2;
        public const int EVENT_SELECT_1_ROADRACE_HARD_SCREEN = (int)Screen.SCREEN_EVENT_SELECT_COP_TIER3;
        public const int EVENT_SELECT_1_ROADRACE_EXPERT_SCREEN = (int)Screen.SCREEN_EVENT_SELECT_COP_TIER4;
        public const int EVENT_SELECT_2_INTERACEPTOR_GR_EASY_SCREEN = (int)Screen.SCREEN_EVENT_SELECT_RACER_TIER1;
        public const int EVENT_SELECT_2_INTERACEPTOR_GR_MEDIUM_SCREEN = (int)Screen.SCREEN_EVENT_SELECT_RACER_TIER2;
        public const int EVENT_SELECT_2_INTERACEPTOR_GR_HARD_SCREEN = (int)Screen.SCREEN_EVENT_SELECT_RACER_TIER3;
        public const int EVENT_SELECT_2_INTERACEPTOR_GR_EXPERT_SCREEN = (int)Screen.SCREEN_EVENT_SELECT_RACER_TIER4;

        /// <summary>
        /// Its one member takes the value of SCREEN_INGAME_RESULTS_CAREER, so a pop target lines up
        /// with the screen ID of that results screen.
        /// </summary>
        public enum PopLayersTo {
            POP_TO_EVENT_RESULTS = Screen.SCREEN_INGAME_RESULTS_CAREER
        };

        /// <summary>
        /// Creates every collection and fixed colour up front, so the getters and stack methods
        /// never meet a null field. The cutscene player and the preloaded event select layer start
        /// empty and are set later through their own methods. m_ValidLayoutData starts false, so no
        /// layout is built until LoadLayoutData succeeds.
        /// </summary>
        public LayoutLayerFactory() {
            m_TexturePacks = new Dictionary<string, TexturePack>();
            m_ScreenStack = new List<int>();
            
            m_ValidLayoutData = false;
            
            // These three colours are set here rather than read from LayoutData, unlike the cop,
            // racer, neutral and friends colours. That makes them available before any layout data
            // is loaded.
            m_DownUIEntityColour = new Color(255, 0, 54, 68);
            m_MultiplayerColour1 = new Color((uint)0xFFFFA800);
            m_MultiplayerColour2 = new Color((uint)0xFFA46C00);
            
            m_CutscenePlayer = null;
            
            m_PreviousScreen = 0;
            
			// The swipe detector reports gestures through this factory's PostEvent, so swipes
			// reach the same listeners as any other posted event. It only works while OnUpdate and
			// OnEvent keep being forwarded to it.
			m_SwipeGestureDetector = new SwipeGestureDetector(0.6f);
			m_SwipeGestureDetector.SetPostEventCallback(new SwipeGestureDetector.SwipeEventCallback(this.PostEvent));
        }
        
        /// <summary>
        /// Picks the layer class for initialScreen and loads the layouts of all sibling screens
        /// that layer can switch between, keyed by screen ID, so moving between them does not
        /// rebuild the layer. For example, SCREEN_CAREER_COP_SELECT gives a CareerLayoutLayer
        /// holding the career select, cop select and leaderboard cop-or-racer layouts, starting on
        /// cop select. Returns null when layout data is not loaded or the screen has no case here.
        /// </summary>
        public LayoutLayer CreateLayoutLayer(int initialScreen) {
            LayoutLayer layoutLayer = null;
            
            // Without loaded data LoadScreenLayout would return null for every layout, so no layer
            // is built at all.
            if(m_ValidLayoutData) {
                switch(initialScreen) {                
                case (int)Screen.SCREEN_MAINMENU:
                {
                    layoutLayer = new MainMenuLayoutLayer(initialScreen);
                    layoutLayer.AddLayout((int)Screen.SCREEN_MAINMENU, LoadScreenLayout(Screen.SCREEN_MAINMENU));
                    break;
                }
                case (int)Screen.SCREEN_CAREER_SELECT:
                case (int)Screen.SCREEN_CAREER_COP_SELECT:
                case (int)Screen.SCREEN_LB_SELECT_COP_OR_RACER:
                {
                    layoutLayer = new CareerLayoutLayer(initialScreen);
                    layoutLayer.AddLayout((int)Screen.SCREEN_CAREER_SELECT, LoadScreenLayout(Screen.SCREEN_CAREER_SELECT)); 
                    layoutLayer.AddLayout((int)Screen.SCREEN_CAREER_COP_SELECT, LoadScreenLayout(Screen.SCREEN_CAREER_COP_SELECT));
                    layoutLayer.AddLayout((int)Screen.SCREEN_LB_SELECT_COP_OR_RACER, LoadScreenLayout(Screen.SCREEN_LB_SELECT_COP_OR_RACER));
                    break;
                }
                case (int)Screen.SCREEN_LB_COP_SELECT:
                case (int)Screen.SCREEN_LB_RACER_SELECT:
                case (int)Screen.SCREEN_LB_COP_MONEY:
                case (int)Screen.SCREEN_LB_COP_STARS:
                case (int)Screen.SCREEN_LB_RACER_MONEY:
                case (int)Screen.SCREEN_LB_RACER_STARS:
                {
                    layoutLayer = new LeaderboardLayoutLayer(initialScreen);
                    layoutLayer.AddLayout((int)Screen.SCREEN_LB_COP_SELECT, LoadScreenLayout(Screen.SCREEN_LB_COP_SELECT));
                    layoutLayer.AddLayout((int)Screen.SCREEN_LB_RACER_SELECT, LoadScreenLayout(Screen.SCREEN_LB_RACER_SELECT));
                    layoutLayer.AddLayout((int)Screen.SCREEN_LB_COP_MONEY, LoadScreenLayout(Screen.SCREEN_LB_COP_MONEY));
                    layoutLayer.AddLayout((int)Screen.SCREEN_LB_COP_STARS, LoadScreenLayout(Screen.SCREEN_LB_COP_STARS));
                    layoutLayer.AddLayout((int)Screen.SCREEN_LB_RACER_MONEY, LoadScreenLayout(Screen.SCREEN_LB_RACER_MONEY));
                    layoutLayer.AddLayout((int)Screen.SCREEN_LB_RACER_STARS, LoadScreenLayout(Screen.SCREEN_LB_RACER_STARS));
                    break;
                }
                case (int)Screen.SCREEN_CAR_SELECT_COP:
                case (int)Screen.SCREEN_CAR_SELECT_RACER:
                case (int)Screen.SCREEN_FREELOOK:
                case (int)Screen.SCREEN_CAR_COLOUR:
                {
                    layoutLayer = new CarSelectLayoutLayer(initialScreen); 
                    layoutLayer.AddLayout((int)Screen.SCREEN_CAR_SELECT_RACER, LoadScreenLayout(Screen.SCREEN_CAR_SELECT_RACER)); 
                    layoutLayer.AddLayout((int)Screen.SCREEN_CAR_SELECT_COP, LoadScreenLayout(Screen.SCREEN_CAR_SELECT_COP));
                    layoutLayer.AddLayout((int)Screen.SCREEN_CAR_COLOUR, LoadScreenLayout(Screen.SCREEN_CAR_COLOUR));
                    layoutLayer.AddLayout((int)Screen.SCREEN_FREELOOK, LoadScreenLayout(Screen.SCREEN_FREELOOK));
                    break;
                }
                case (int)Screen.SCREEN_CAR_SHOWROOM: {
                    layoutLayer = new ShowroomLayoutLayer(initialScreen); 
                    layoutLayer.AddLayout((int)Screen.SCREEN_CAR_SHOWROOM, LoadScreenLayout(Screen.SCREEN_CAR_SHOWROOM));
                    break;
                }
                case (int)Screen.SCREEN_EVENT_INFO:
                case (int)Screen.SCREEN_EVENT_SELECT_RACER_TIER1:
                case (int)Screen.SCREEN_EVENT_SELECT_RACER_TIER2:
                case (int)Screen.SCREEN_EVENT_SELECT_RACER_TIER3:
                case (int)Screen.SCREEN_EVENT_SELECT_RACER_TIER4:
                case (int)Screen.SCREEN_EVENT_SELECT_COP_TIER1:
                case (int)Screen.SCREEN_EVENT_SELECT_COP_TIER2:
                case (int)Screen.SCREEN_EVENT_SELECT_COP_TIER3:
                case (int)Screen.SCREEN_EVENT_SELECT_COP_TIER4:
                {
                    // Event select screens reuse the single layer built by PreloadEventSelect
                    // instead of creating a new one. PreloadEventSelect must have run since the
                    // last ReleaseEventSelect, or this field is null. Each call moves the same
                    // instance to the requested screen, and OnConstruction below runs on it again.
                    layoutLayer = m_PreloadedEventSelect;
                    layoutLayer.SetInitialScreen(initialScreen);
                    break;
                }
                case (int)Screen.SCREEN_INGAME_PAUSE: {
                    layoutLayer = new PauseLayoutLayer(initialScreen);
                    layoutLayer.AddLayout((int)Screen.SCREEN_INGAME_PAUSE, LoadScreenLayout(Screen.SCREEN_INGAME_PAUSE));
                    break;
                }
                // Stats and achievements screens for both careers, including their leaderboard
                // views, share one layer type. The in-game results pair below uses the same class
                // with a different set of layouts.
                case (int)Screen.SCREEN_CAREER_STATS_COP:
                case (int)Screen.SCREEN_CAREER_ACHIEVEMENTS_COP:
                case (int)Screen.SCREEN_CAREER_STATS_RACER:
                case (int)Screen.SCREEN_CAREER_ACHIEVEMENTS_RACER:
                case (int)Screen.SCREEN_LB_CAREER_ACHIEVEMENTS_COP:
                case (int)Screen.SCREEN_LB_CAREER_ACHIEVEMENTS_RACER:
                {
                    layoutLayer = new CareerStatsLayoutLayer(initialScreen);
                    layoutLayer.AddLayout((int)Screen.SCREEN_CAREER_STATS_COP, LoadScreenLayout(Screen.SCREEN_CAREER_STATS_COP));
                    layoutLayer.AddLayout((int)Screen.SCREEN_CAREER_ACHIEVEMENTS_COP, LoadScreenLayout(Screen.SCREEN_CAREER_ACHIEVEMENTS_COP));
                    layoutLayer.AddLayout((int)Screen.SCREEN_CAREER_STATS_RACER, LoadScreenLayout(Screen.SCREEN_CAREER_STATS_RACER));
                    layoutLayer.AddLayout((int)Screen.SCREEN_CAREER_ACHIEVEMENTS_RACER, LoadScreenLayout(Screen.SCREEN_CAREER_ACHIEVEMENTS_RACER));
                    layoutLayer.AddLayout((int)Screen.SCREEN_LB_CAREER_ACHIEVEMENTS_COP, LoadScreenLayout(Screen.SCREEN_LB_CAREER_ACHIEVEMENTS_COP));
                    layoutLayer.AddLayout((int)Screen.SCREEN_LB_CAREER_ACHIEVEMENTS_RACER, LoadScreenLayout(Screen.SCREEN_LB_CAREER_ACHIEVEMENTS_RACER));
                    break;
                }
                case (int)Screen.SCREEN_INGAME_RESULTS_CAREER:
                case (int)Screen.SCREEN_INGAME_RESULTS_ACHIEVEMENTS:
                {
                    layoutLayer = new CareerStatsLayoutLayer(initialScreen); 
                    layoutLayer.AddLayout((int)Screen.SCREEN_INGAME_RESULTS_CAREER, LoadScreenLayout(Screen.SCREEN_INGAME_RESULTS_CAREER));
                    layoutLayer.AddLayout((int)Screen.SCREEN_INGAME_RESULTS_ACHIEVEMENTS, LoadScreenLayout(Screen.SCREEN_INGAME_RESULTS_ACHIEVEMENTS));
                    break;
                }
                case (int)Screen.SCREEN_INGAME_COPWIN:
                case (int)Screen.SCREEN_INGAME_RACERWIN:
                case (int)Screen.SCREEN_MULTI_RESULTS:
                {
                    layoutLayer = new PostRaceLayoutLayer(initialScreen);
                    layoutLayer.AddLayout((int)Screen.SCREEN_INGAME_COPWIN, LoadScreenLayout(Screen.SCREEN_INGAME_COPWIN));
                    layoutLayer.AddLayout((int)Screen.SCREEN_INGAME_RACERWIN, LoadScreenLayout(Screen.SCREEN_INGAME_RACERWIN));
                    layoutLayer.AddLayout((int)Screen.SCREEN_MULTI_RESULTS, LoadScreenLayout(Screen.SCREEN_MULTI_RESULTS));
                    break;
                }
                // Front-end options and in-game options use the same layer class but separate
                // layout pairs. The in-game pages load the HUD_PAUSE_OPTIONS layouts from the
                // in-game texture pack.
                case (int)Screen.SCREEN_OPTIONS_PAGE1:
                case (int)Screen.SCREEN_OPTIONS_PAGE2:
                {
                    layoutLayer = new OptionsLayoutLayer(initialScreen);
                    layoutLayer.AddLayout((int)Screen.SCREEN_OPTIONS_PAGE1, LoadScreenLayout(Screen.SCREEN_OPTIONS_PAGE1)); 
                    layoutLayer.AddLayout((int)Screen.SCREEN_OPTIONS_PAGE2, LoadScreenLayout(Screen.SCREEN_OPTIONS_PAGE2));
                    break;
                }
                case (int)Screen.SCREEN_INGAME_OPTIONS_PAGE1:
                case (int)Screen.SCREEN_INGAME_OPTIONS_PAGE2:
                {
                    layoutLayer = new OptionsLayoutLayer(initialScreen);
                    layoutLayer.AddLayout((int)Screen.SCREEN_INGAME_OPTIONS_PAGE1, LoadScreenLayout(Screen.SCREEN_INGAME_OPTIONS_PAGE1)); 
                    layoutLayer.AddLayout((int)Screen.SCREEN_INGAME_OPTIONS_PAGE2, LoadScreenLayout(Screen.SCREEN_INGAME_OPTIONS_PAGE2));
                    break;
                }
                case (int)Screen.SCREEN_LEGAL:
                case (int)Screen.SCREEN_ABOUT:
                case (int)Screen.SCREEN_USAGESHARING:
                case (int)Screen.SCREEN_HELP:
                case (int)Screen.SCREEN_STORE_HELP:
                {
                    layoutLayer = new HelpLegalLayoutLayer(initialScreen); 
                    layoutLayer.AddLayout((int)Screen.SCREEN_LEGAL, LoadScreenLayout(Screen.SCREEN_LEGAL)); 
                    layoutLayer.AddLayout((int)Screen.SCREEN_ABOUT, LoadScreenLayout(Screen.SCREEN_ABOUT));
                    // SCREEN_HELP and SCREEN_STORE_HELP are registered under their own IDs but
                    // filled with the SCREEN_ABOUT layout. All three therefore show UI_ABOUT from
                    // the main menu pack.
                    layoutLayer.AddLayout((int)Screen.SCREEN_HELP, LoadScreenLayout(Screen.SCREEN_ABOUT));
                    layoutLayer.AddLayout((int)Screen.SCREEN_STORE_HELP, LoadScreenLayout(Screen.SCREEN_ABOUT));
                    layoutLayer.AddLayout((int)Screen.SCREEN_USAGESHARING, LoadScreenLayout(Screen.SCREEN_USAGESHARING));
                    break;
                }
                // In-game help is a separate layer holding only its own layout, which is UI_ABOUT
                // loaded with the in-game texture pack.
                case (int)Screen.SCREEN_INGAME_HELP: {
                    layoutLayer = new HelpLegalLayoutLayer(initialScreen); 
                    layoutLayer.AddLayout((int)Screen.SCREEN_INGAME_HELP, LoadScreenLayout(Screen.SCREEN_INGAME_HELP));
                    break;
                }
                case (int)Screen.SCREEN_QUICK_RACE: {
                    layoutLayer = new QuickRaceLayoutLayer(initialScreen);
                    layoutLayer.AddLayout((int)Screen.SCREEN_QUICK_RACE, LoadScreenLayout(Screen.SCREEN_QUICK_RACE)); 
                    break;
                }
                case (int)Screen.SCREEN_CREDITS: 
                case (int)Screen.SCREEN_CAREER_COMPLETE: {
                    layoutLayer = new CreditsLayoutLayer(initialScreen);
                    layoutLayer.AddLayout((int)Screen.SCREEN_CREDITS, LoadScreenLayout(Screen.SCREEN_CREDITS)); 
                    layoutLayer.AddLayout((int)Screen.SCREEN_CAREER_COMPLETE, LoadScreenLayout(Screen.SCREEN_CAREER_COMPLETE));
                    break;
                }
                case (int)Screen.SCREEN_POPUP_TIP: {
                    layoutLayer = new PopupTipLayoutLayer(initialScreen);
                    layoutLayer.AddLayout((int)Screen.SCREEN_POPUP_TIP, LoadScreenLayout(Screen.SCREEN_POPUP_TIP));
                    break;
                }
                case (int)Screen.SCREEN_TRAILER:
                case (int)Screen.SCREEN_UPSELL:
                {
                    layoutLayer = new UpsellLayoutLayer(initialScreen);
                    layoutLayer.AddLayout((int)Screen.SCREEN_TRAILER, LoadScreenLayout(Screen.SCREEN_TRAILER));
                    layoutLayer.AddLayout((int)Screen.SCREEN_UPSELL, LoadScreenLayout(Screen.SCREEN_UPSELL));
                    break;
                }
                // Any other screen leaves layoutLayer null, including the dialog screens, which
                // are built by CreateDialog instead.
                default: {
                    break;
                }
                }
            }
            
            // OnConstruction runs after every AddLayout, so the layer sees its full set of layouts
            // when it sets itself up.
            if(layoutLayer != null) {
                layoutLayer.OnConstruction();
            }
            
            return layoutLayer;
        }
        
        /// <summary>
        /// Casts the enum value to its int ID and hands off to the int overload, which handles it
        /// identically.
        /// </summary>
        public LayoutLayer CreateLayoutLayer(Screen initialScreen) {
            return CreateLayoutLayer((int)initialScreen);
        }
        
        /// <summary>
        /// Builds a dialog layer around the caller's options and loads only the one layout screen
        /// those options name. The dialog screen IDs are skipped by ChangedToScreen, so showing a
        /// dialog leaves the screen stack as it was.
        /// </summary>
        public LayoutLayer CreateDialog(DialogOptions options) {
            LayoutLayer dialogLayer = new DialogLayoutLayer(options);
            
            int screen = options.GetLayoutScreen();
            
            dialogLayer.AddLayout(screen, LoadScreenLayout((Screen)screen));
            
            dialogLayer.OnConstruction();
            
            return dialogLayer;
        }

        /// <summary>
        /// Calls Destructor on every cached pack before emptying the cache. After this, the next
        /// LoadTexturePack for any filename loads that pack again through the M3G cache.
        /// </summary>
        public void ClearTexturePacks() {
            foreach(KeyValuePair<string, TexturePack> entry in m_TexturePacks) {
                entry.Value.Destructor();
            }
            
            // Clear TexturePack Dictionary
            m_TexturePacks.Clear();
        }
        
        /// <summary>
        /// Releases one cached pack by filename and ignores a name that is not cached. A later
        /// request for that file loads a fresh pack.
        /// </summary>
        public void ClearTexturePack(string texturePackFilename) {
            // Clear TexturePack Dictionary
            TexturePack texturePack;
            
            if(m_TexturePacks.TryGetValue(texturePackFilename, out texturePack)) {
                texturePack.Destructor();
                m_TexturePacks.Remove(texturePackFilename);
            }
        }

        /// <summary>
        /// Walks a layout's entities and sets up icon buttons. Inside any sublayout whose ID begins
        /// with BTN_, only the ICON_ entity matching its suffix is left visible. For BTN_PLAY the
        /// wanted icon is ICON_PLAY; if the layout holds ICON_PLAY and ICON_STOP, ICON_PLAY is
        /// shown and ICON_STOP hidden. Sublayouts without the BTN_ prefix are searched recursively,
        /// but a BTN_ sublayout is not descended into. debugRecursionLevel only grows by one per
        /// level here.
        /// </summary>
        public void InitButtonSublayouts(Layout layout, int debugRecursionLevel) {
            // Each layout's entity list is read under that layout's own entityLockObject. A nested
            // call takes the child's lock while still holding the parent's, always in
            // outer-to-inner order.
            lock(layout.entityLockObject) {
                foreach(Entity entity in layout.GetEntities()) {
                    SubLayout subLayout = entity as SubLayout;
                    
                    if(subLayout != null) { // The entity found is the expected SubLayoutEntity
                        string subLayoutID = subLayout.GetId();
                        
                        if(subLayoutID.IndexOf("BTN_") == 0) { //StartsWith("BTN_")
                            // The suffix after BTN_ is kept exactly as it is, and the match below
                            // uses ==, so it is case-sensitive: BTN_Play looks for ICON_Play, not
                            // ICON_PLAY.
                            String iconLayoutID = "ICON_" + subLayoutID.Substring("BTN_".Length);

                            bool hasIcons = false;
                            
                            // This first pass only checks whether any ICON_ entity exists and
                            // stops at the first one found. A button with no icons is left
                            // untouched, and its referenced layout is not cloned.
                            Layout sublayoutLayout = subLayout.GetLayout();
                            lock(sublayoutLayout.entityLockObject) {
                                foreach(Entity sublayoutEntity in sublayoutLayout.GetEntities()) {
                                    String sublayoutEntityId = sublayoutEntity.GetId();
                                    if(sublayoutEntityId.IndexOf("ICON_") == 0) { //StartsWith("ICON_")
                                        hasIcons = true;
                                        break;
                                    }
                                }
                            }

                            if(hasIcons) {
                                // The referenced layout is cloned before any visibility change,
                                // and the clone is fetched again through GetLayout. The changes
                                // therefore land on the sublayout's own copy, not on the layout
                                // the first pass read.
                                subLayout.CloneReferencedLayout();
                                Layout clonedSublayoutLayout = subLayout.GetLayout();
                            
                                lock(clonedSublayoutLayout.entityLockObject) {
                                    foreach(Entity sublayoutEntity in clonedSublayoutLayout.GetEntities()) {
                                        String sublayoutEntityId = sublayoutEntity.GetId();
                                    
                                        if(sublayoutEntityId.IndexOf("ICON_") == 0) { //StartsWith("ICON_")
                                            // Every ICON_ entity is set explicitly, visible or
                                            // not, so an icon that is visible in the layout data
                                            // is still hidden unless it matches. If no ICON_ ID
                                            // matches, all icons end up hidden.
                                            bool isVisible = sublayoutEntityId == iconLayoutID;
                                            sublayoutEntity.SetVisible(isVisible);
                                        }
                                    }
                                }
                            }
                        }
                        else {
                            // A non-button sublayout may contain buttons of its own, so its layout
                            // goes through the same setup one level deeper.
                            InitButtonSublayouts(subLayout.GetLayout(), debugRecursionLevel + 1);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Records a screen change on a stack that holds the path of visited screens, with the
        /// current screen at the end. A new screen is pushed; a screen already on the stack cuts
        /// off everything above it, so returning to an earlier screen acts like going back.
        /// Example: with [MAINMENU, CAREER_SELECT, CAR_SELECT_COP], changing to CAREER_SELECT finds
        /// index 1, so removeFrom is 2 and count is 1. That leaves [MAINMENU, CAREER_SELECT] and
        /// sets m_PreviousScreen to CAR_SELECT_COP.
        /// </summary>
        public void ChangedToScreen(int screen) {
            switch(screen) {
            case (int)Screen.SCREEN_DIALOG_NOTIFICATION:
            case (int)Screen.SCREEN_DIALOG_NOTIFICATION_WAIT:
            case (int)Screen.SCREEN_DIALOG_CONFIRMATION:
            case (int)Screen.SCREEN_DIALOG_NOTIFICATION_OK:
            case (int)Screen.SCREEN_DIALOG_NOTIFICATION_CANCEL:
            case (int)Screen.SCREEN_POPUP_TIP: {
                // Do not record these screens, as they are not true 'screens'/'pages'.  Change screen back to first entry on stack when Notification/Confirmation is dismissed.
                break;
            }
            default: {
                int foundLocation = IndexOfScreenInScreenStack(screen);
                
                // m_PreviousScreen becomes the top of the stack as it was before this change,
                // whether the new screen is pushed or the stack is cut back. Changing to the
                // screen already on top sets it to that same screen. On an empty stack it keeps
                // its old value.
                if(m_ScreenStack.Count > 0) {
                    m_PreviousScreen = m_ScreenStack[m_ScreenStack.Count-1];
                }
                
                if(foundLocation == -1) { // Screen not in the ScreenStack
                    m_ScreenStack.Add(screen);
                }
                else { // Screen already exists in ScreenStack, so remove anything the stack above it.
                    int removeFrom = foundLocation + 1;
                    int count = m_ScreenStack.Count - removeFrom;
                
                    // count is 0 when the screen is already on top, and then nothing is removed.
                    if(count > 0) {
                        m_ScreenStack.RemoveRange(removeFrom, count);
                    }
                }
                break;
            }
            }
        }
        
        /// <summary>
        /// Empties the path but leaves m_PreviousScreen unchanged. The next ChangedToScreen then
        /// finds an empty stack and does not update it.
        /// </summary>
        public void ClearScreenStack() {
            m_ScreenStack.Clear();
        }
        
        /// <summary>
        /// Creates the shared instance on the first call and returns that same instance on every
        /// later call.
        /// </summary>
        public static LayoutLayerFactory GetInstance() {
            if(s_Instance == null) {
                s_Instance = new LayoutLayerFactory();
            }
            
            return s_Instance;
        }
        
        /// <summary>
        /// Loads layout data once through the shared LayoutData, taking fonts from
        /// /published/fonts, and returns the result of that first attempt. Once a load has
        /// succeeded, later calls skip loading and return false, so false means either a failed
        /// load or data already loaded. After a failure m_ValidLayoutData stays false, and a later
        /// call tries again.
        /// </summary>
        public bool LoadLayoutData(string layoutDataFilename) {
            if(!m_ValidLayoutData) {
                m_ValidLayoutData = LayoutData.GetInstance().Load(layoutDataFilename, "/published/fonts");
                
                return m_ValidLayoutData;
            }
            
            return false;
        }
        
        /// <summary>
        /// Sends a screen to one of two tables that map it to a layout name, texture pack and tint.
        /// Returns null when layout data is not loaded, when the screen is in neither list, or when
        /// the chosen table has no case for it. Callers such as CreateLayoutLayer can therefore
        /// receive null layouts.
        /// </summary>
        public LayoutContainer LoadScreenLayout(Screen screen) {
            LayoutContainer layoutContainer = null;
            
            if(m_ValidLayoutData) {
                switch(screen) {
                    case Screen.SCREEN_FIRSTPLAYABLE_COP_EVENT_SELECT:
                    case Screen.SCREEN_FIRSTPLAYABLE_RACER_EVENT_SELECT:
                    case Screen.SCREEN_EVENT_SELECT_COP_TIER1:
                    case Screen.SCREEN_EVENT_SELECT_COP_TIER2:
                    case Screen.SCREEN_EVENT_SELECT_COP_TIER3:
                    case Screen.SCREEN_EVENT_SELECT_COP_TIER4:
                    case Screen.SCREEN_EVENT_SELECT_RACER_TIER1:
                    case Screen.SCREEN_EVENT_SELECT_RACER_TIER2:
                    case Screen.SCREEN_EVENT_SELECT_RACER_TIER3:
                    case Screen.SCREEN_EVENT_SELECT_RACER_TIER4:
                    case Screen.SCREEN_MAINMENU:
                    case Screen.SCREEN_CAREER_SELECT:
                    case Screen.SCREEN_LB_SELECT_COP_OR_RACER:
                    case Screen.SCREEN_CAREER_COP_SELECT:
                    case Screen.SCREEN_CAR_SELECT_COP:
                    case Screen.SCREEN_CAR_SELECT_RACER:
                    case Screen.SCREEN_CAR_SHOWROOM:
                    case Screen.SCREEN_FREELOOK:
                    case Screen.SCREEN_CAR_COLOUR:
                    case Screen.SCREEN_MULTI_HOSTJOIN:
                    case Screen.SCREEN_MULTI_JOINLIST:
                    case Screen.SCREEN_MULTI_LOBBY:
                    case Screen.SCREEN_MULTI_RESULTS:
                    case Screen.SCREEN_MULTI_PAUSE:
                    case Screen.SCREEN_CREDITS:
                    case Screen.SCREEN_CAREER_COMPLETE:
                    case Screen.SCREEN_POPUP_TIP: {
                        layoutContainer = LoadScreenLayout1(screen);
                        break;
                    }
                    case Screen.SCREEN_TIER_SELECT:
                    case Screen.SCREEN_EVENT_SELECT:
                    case Screen.SCREEN_EVENT_INFO:
                    case Screen.SCREEN_CAREER_COP_LOBBY:
                    case Screen.SCREEN_CAREER_RACER_LOBBY:
                    case Screen.SCREEN_CAREER_STATS_COP:
                    case Screen.SCREEN_CAREER_ACHIEVEMENTS_COP:
                    case Screen.SCREEN_CAREER_STATS_RACER:
                    case Screen.SCREEN_CAREER_ACHIEVEMENTS_RACER:
                    case Screen.SCREEN_OPTIONS_PAGE1:
                    case Screen.SCREEN_OPTIONS_PAGE2: 
                    case Screen.SCREEN_LEGAL:
                    case Screen.SCREEN_ABOUT:
                    case Screen.SCREEN_HELP:
                    case Screen.SCREEN_STORE_HELP:
                    case Screen.SCREEN_USAGESHARING:
                    case Screen.SCREEN_QUICK_RACE:
                    case Screen.SCREEN_INGAME_PAUSE:
                    case Screen.SCREEN_INGAME_RESULTS_CAREER:
                    case Screen.SCREEN_INGAME_RESULTS_ACHIEVEMENTS:
                    case Screen.SCREEN_INGAME_COPWIN:
                    case Screen.SCREEN_INGAME_RACERWIN:
                    case Screen.SCREEN_INGAME_OPTIONS_PAGE1:
                    case Screen.SCREEN_INGAME_OPTIONS_PAGE2:
                    case Screen.SCREEN_INGAME_HELP:
                    case Screen.SCREEN_DIALOG_NOTIFICATION:
                    case Screen.SCREEN_DIALOG_NOTIFICATION_WAIT:
                    case Screen.SCREEN_DIALOG_CONFIRMATION:
                    case Screen.SCREEN_DIALOG_NOTIFICATION_OK:
                    case Screen.SCREEN_DIALOG_NOTIFICATION_CANCEL:
                    case Screen.SCREEN_STORE_PAGE:
                    case Screen.SCREEN_TRAILER:
                    case Screen.SCREEN_UPSELL:
                    case Screen.SCREEN_AUTOLOG_LOGIN:
                    case Screen.SCREEN_AUTOLOG_LOGINPERSONA:
                    case Screen.SCREEN_AUTOLOG_RECOMMENDS:
                    case Screen.SCREEN_AUTOLOG_SPEEDWALL:
                    case Screen.SCREEN_AUTOLOG_FRIENDS:
                    case Screen.SCREEN_AUTOLOG_FRIENDS_ADD_PERSONA:
                    case Screen.SCREEN_AUTOLOG_POSTRACE_SPEEDWALL:
                    case Screen.SCREEN_LB_COP_SELECT:
                    case Screen.SCREEN_LB_RACER_SELECT:
                    case Screen.SCREEN_LB_COP_MONEY:
                    case Screen.SCREEN_LB_COP_STARS:
                    case Screen.SCREEN_LB_RACER_MONEY:
                    case Screen.SCREEN_LB_RACER_STARS:
                    case Screen.SCREEN_LB_CAREER_ACHIEVEMENTS_COP:
                    case Screen.SCREEN_LB_CAREER_ACHIEVEMENTS_RACER: {
                        layoutContainer = LoadScreenLayout2(screen);
                        break;
                    }
                }
            }
            
            return layoutContainer;
        }
        
        /// <summary>
        /// Each case passes CreateLayoutContainer a LayoutData layout name, a texture pack file and
        /// a tint from GetCopUIEntityColour or GetRacerUIEntityColour. Several screens share a
        /// layout name, for example UI_CAREER_SELECT for both career select and the leaderboard
        /// cop-or-racer choice. Each call still fetches and sets up its layout separately, while
        /// the texture pack comes from the cache.
        /// </summary>
        private LayoutContainer LoadScreenLayout1(Screen screen) {
            LayoutContainer layoutContainer = null;
            
            switch(screen) {
            case Screen.SCREEN_MAINMENU: {
                    layoutContainer = CreateLayoutContainer("UI_MAIN_MENU", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_CAREER_SELECT: {
                layoutContainer = CreateLayoutContainer("UI_CAREER_SELECT", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_LB_SELECT_COP_OR_RACER: {
                    layoutContainer = CreateLayoutContainer("UI_CAREER_SELECT", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_CAREER_COP_SELECT: {
                layoutContainer = CreateLayoutContainer("UI_CAREER_SELECT_COP", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_FIRSTPLAYABLE_COP_EVENT_SELECT: {
                layoutContainer = CreateLayoutContainer("UI_EVENT_SELECT_COP", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_FIRSTPLAYABLE_RACER_EVENT_SELECT: {
                layoutContainer = CreateLayoutContainer("UI_EVENT_SELECT_RACER", "/published/texturepacks_ui/main_menu.m3g", GetRacerUIEntityColour());
                    break;
            }
            case Screen.SCREEN_CAR_SELECT_RACER: {
                layoutContainer = CreateLayoutContainer("UI_CAR_SELECT_RACER", "/published/texturepacks_ui/main_menu.m3g", GetRacerUIEntityColour());
                    break;
            }
            case Screen.SCREEN_CAR_SELECT_COP: {
                layoutContainer = CreateLayoutContainer("UI_CAR_SELECT_COP", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_CAR_COLOUR: {
                layoutContainer = CreateLayoutContainer("UI_CAR_COLOUR", "/published/texturepacks_ui/main_menu.m3g", GetRacerUIEntityColour());
                    break;
            }
            case Screen.SCREEN_FREELOOK: {
                layoutContainer = CreateLayoutContainer("UI_FREELOOK", "/published/texturepacks_ui/main_menu.m3g", GetRacerUIEntityColour());
                    break;
            }
            case Screen.SCREEN_MULTI_HOSTJOIN: {
                layoutContainer = CreateLayoutContainer("UI_MULTIPLAYER", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                break;
            }
            case Screen.SCREEN_MULTI_JOINLIST: {
                layoutContainer = CreateLayoutContainer("UI_MULTIPLAYER_JOIN", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                break;
            }
            case Screen.SCREEN_MULTI_LOBBY: {
                layoutContainer = CreateLayoutContainer("UI_MULTIPLAYER_HOST", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                break;
            }
            case Screen.SCREEN_MULTI_RESULTS: {
                layoutContainer = CreateLayoutContainer("UI_MULTIPLAYER_RESULTS_1", "/published/texturepacks_ui/in_game.m3g", GetCopUIEntityColour());
                break;
            }
            // Multiplayer pause reuses the HUD_PAUSE layout and in-game pack that
            // SCREEN_INGAME_PAUSE loads in LoadScreenLayout2.
            case Screen.SCREEN_MULTI_PAUSE: {
                layoutContainer = CreateLayoutContainer("HUD_PAUSE", "/published/texturepacks_ui/in_game.m3g", GetCopUIEntityColour());
                break;
            }
            case Screen.SCREEN_EVENT_SELECT_COP_TIER1: {
                layoutContainer = CreateLayoutContainer("UI_EVENT_SELECT_COP_1", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_EVENT_SELECT_COP_TIER2: {
                layoutContainer = CreateLayoutContainer("UI_EVENT_SELECT_COP_2", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_EVENT_SELECT_COP_TIER3: {
                layoutContainer = CreateLayoutContainer("UI_EVENT_SELECT_COP_3", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_EVENT_SELECT_COP_TIER4: {
                layoutContainer = CreateLayoutContainer("UI_EVENT_SELECT_COP_4", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_EVENT_SELECT_RACER_TIER1: {
                layoutContainer = CreateLayoutContainer("UI_EVENT_SELECT_RACER_1", "/published/texturepacks_ui/main_menu.m3g", GetRacerUIEntityColour());
                    break;
            }
            case Screen.SCREEN_EVENT_SELECT_RACER_TIER2: {
                layoutContainer = CreateLayoutContainer("UI_EVENT_SELECT_RACER_2", "/published/texturepacks_ui/main_menu.m3g", GetRacerUIEntityColour());
                    break;
            }
            case Screen.SCREEN_EVENT_SELECT_RACER_TIER3: {
                layoutContainer = CreateLayoutContainer("UI_EVENT_SELECT_RACER_3", "/published/texturepacks_ui/main_menu.m3g", GetRacerUIEntityColour());
                    break;
            }
            case Screen.SCREEN_EVENT_SELECT_RACER_TIER4: {
                layoutContainer = CreateLayoutContainer("UI_EVENT_SELECT_RACER_4", "/published/texturepacks_ui/main_menu.m3g", GetRacerUIEntityColour());
                    break;
            }
            case Screen.SCREEN_CREDITS: {
                layoutContainer = CreateLayoutContainer("UI_CREDITS", "/published/texturepacks_ui/in_game.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_CAREER_COMPLETE: {
                layoutContainer = CreateLayoutContainer("UI_RESULTS_CONGRATULATIONS", "/published/texturepacks_ui/in_game.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_POPUP_TIP: {
                layoutContainer = CreateLayoutContainer("UI_NOTIFICATION_FIRSTPLAY", "/published/texturepacks_ui/dialog.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_CAR_SHOWROOM: {
                layoutContainer = CreateLayoutContainer("UI_CONFIRMATION_SHOWROOM", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                    break;
            }
            }
            
            return layoutContainer;
        }
        
        /// <summary>
        /// Follows the same contract as LoadScreenLayout1: one CreateLayoutContainer call per case,
        /// and null for any screen without a case.
        /// </summary>
        private LayoutContainer LoadScreenLayout2(Screen screen) {
            LayoutContainer layoutContainer = null;

            switch(screen) {
            case Screen.SCREEN_INGAME_PAUSE: {
                layoutContainer = CreateLayoutContainer("HUD_PAUSE", "/published/texturepacks_ui/in_game.m3g", GetCopUIEntityColour());
                break;
            }
            case Screen.SCREEN_CAREER_STATS_COP: {
                layoutContainer = CreateLayoutContainer("UI_STATS_CAREER", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                break;
            }
            // Cop and racer stats share the UI_STATS_CAREER layout. Only the tint differs, so the
            // same layout appears in each career's colour.
            case Screen.SCREEN_CAREER_STATS_RACER: {
                layoutContainer = CreateLayoutContainer("UI_STATS_CAREER", "/published/texturepacks_ui/main_menu.m3g", GetRacerUIEntityColour());
                break;
            }
            case Screen.SCREEN_INGAME_RESULTS_CAREER: {
                layoutContainer = CreateLayoutContainer("UI_RESULTS_CAREER", "/published/texturepacks_ui/in_game.m3g", GetCopUIEntityColour());
                break;
            }
            case Screen.SCREEN_INGAME_COPWIN: {
                layoutContainer = CreateLayoutContainer("UI_RESULTS_BUSTED", "/published/texturepacks_ui/in_game.m3g", GetCopUIEntityColour());
                break;
            }
            case Screen.SCREEN_INGAME_RACERWIN: {
                layoutContainer = CreateLayoutContainer("UI_RESULTS_ESCAPED", "/published/texturepacks_ui/in_game.m3g", GetRacerUIEntityColour());
                break;
            }
            case Screen.SCREEN_OPTIONS_PAGE1: {
                layoutContainer = CreateLayoutContainer("UI_OPTIONS_1", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_OPTIONS_PAGE2: {
                layoutContainer = CreateLayoutContainer("UI_OPTIONS_2", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_INGAME_OPTIONS_PAGE1: {
                layoutContainer = CreateLayoutContainer("HUD_PAUSE_OPTIONS_1", "/published/texturepacks_ui/in_game.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_INGAME_OPTIONS_PAGE2: {
                layoutContainer = CreateLayoutContainer("HUD_PAUSE_OPTIONS_2", "/published/texturepacks_ui/in_game.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_DIALOG_NOTIFICATION: {
                layoutContainer = CreateLayoutContainer("UI_NOTIFICATION", "/published/texturepacks_ui/dialog.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_DIALOG_CONFIRMATION: {
                layoutContainer = CreateLayoutContainer("UI_CONFIRMATION", "/published/texturepacks_ui/dialog.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_DIALOG_NOTIFICATION_OK: {
                layoutContainer = CreateLayoutContainer("UI_NOTIFICATION_OK", "/published/texturepacks_ui/dialog.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_DIALOG_NOTIFICATION_CANCEL: {
                layoutContainer = CreateLayoutContainer("UI_NOTIFICATION_CANCEL", "/published/texturepacks_ui/dialog.m3g", GetCopUIEntityColour());
                    break;
            }
            // The wait notification loads the same UI_NOTIFICATION layout as the plain
            // notification; the two differ only in screen ID.
            case Screen.SCREEN_DIALOG_NOTIFICATION_WAIT: {
                layoutContainer = CreateLayoutContainer("UI_NOTIFICATION", "/published/texturepacks_ui/dialog.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_LEGAL: {
                layoutContainer = CreateLayoutContainer("UI_INFO", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_ABOUT: {
                layoutContainer = CreateLayoutContainer("UI_ABOUT", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_LB_COP_SELECT: {
                layoutContainer = CreateLayoutContainer("UI_LEADERBOARD_SELECT", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_LB_RACER_SELECT: {
                layoutContainer = CreateLayoutContainer("UI_LEADERBOARD_SELECT", "/published/texturepacks_ui/main_menu.m3g", GetRacerUIEntityColour());
                    break;
            }
            // The money and stars boards for one side share the UI_LEADERBOARD layout and that
            // side's tint.
            case Screen.SCREEN_LB_COP_MONEY: case Screen.SCREEN_LB_COP_STARS: {
                layoutContainer = CreateLayoutContainer("UI_LEADERBOARD", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                break;
            }
            case Screen.SCREEN_LB_RACER_MONEY: case Screen.SCREEN_LB_RACER_STARS: {
                layoutContainer = CreateLayoutContainer("UI_LEADERBOARD", "/published/texturepacks_ui/main_menu.m3g", GetRacerUIEntityColour());
                break;
            }
            case Screen.SCREEN_USAGESHARING: {
                layoutContainer = CreateLayoutContainer("UI_USAGE", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_QUICK_RACE: {
                layoutContainer = CreateLayoutContainer("UI_QUICKRACE", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_CAREER_ACHIEVEMENTS_COP: case Screen.SCREEN_LB_CAREER_ACHIEVEMENTS_COP: {
                layoutContainer = CreateLayoutContainer("UI_STATS_ACHIEVEMENTS", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                break;
            }
            case Screen.SCREEN_CAREER_ACHIEVEMENTS_RACER: case Screen.SCREEN_LB_CAREER_ACHIEVEMENTS_RACER: {
                layoutContainer = CreateLayoutContainer("UI_STATS_ACHIEVEMENTS", "/published/texturepacks_ui/main_menu.m3g", GetRacerUIEntityColour());
                break;
            }
            case Screen.SCREEN_INGAME_RESULTS_ACHIEVEMENTS: {
                layoutContainer = CreateLayoutContainer("UI_RESULTS_ACHIEVEMENTS_1", "/published/texturepacks_ui/in_game.m3g", GetCopUIEntityColour());
                break;
            }
            case Screen.SCREEN_EVENT_INFO: {
                layoutContainer = CreateLayoutContainer("UI_EVENT_DETAILS", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                break;
            }
            case Screen.SCREEN_INGAME_HELP: {
                layoutContainer = CreateLayoutContainer("UI_ABOUT", "/published/texturepacks_ui/in_game.m3g", GetCopUIEntityColour());
                    break;
            }
            case Screen.SCREEN_STORE_PAGE: {
                layoutContainer = CreateLayoutContainer("HP_STORE", "/published/texturepacks_ui/main_menu.m3g", GetCopUIEntityColour());
                break;
            }
            // Trailer and upsell load a texture pack chosen by the current locale option. The
            // option value is cast to LocaleUtilities.Locale, turned into a code, and placed
            // between upsell_ and .m3g, so a code X gives /published/texturepacks_ui/upsell_X.m3g.
            // Each locale's pack is cached under its own filename.
            case Screen.SCREEN_TRAILER: case Screen.SCREEN_UPSELL: {
                Options options = Application.GetApplication().GetOptions();
                
                String upsellFilename = "/published/texturepacks_ui/upsell_";
                upsellFilename += LocaleUtilities.GetLocaleCode((LocaleUtilities.Locale)options.locale.GetValue());
                upsellFilename += ".m3g";
                
                layoutContainer = CreateLayoutContainer("UI_UPSELL", upsellFilename, GetCopUIEntityColour());
                break;
            }
            }

            return layoutContainer;
        }
        
        /// <summary>
        /// Returns the cached pack for this filename, loading it through the application's M3G
        /// cache on the first request. The key is the exact filename string, so two spellings of
        /// the same path are cached separately. Packs stay cached until ClearTexturePack or
        /// ClearTexturePacks.
        /// </summary>
        public TexturePack LoadTexturePack(string texturePackFilename) {
            TexturePack texturePack;
            
            if(!m_TexturePacks.TryGetValue(texturePackFilename, out texturePack)) {
                texturePack = TexturePack.Load(texturePackFilename, Application.GetApplication().GetM3GCache());
                // Whatever Load returns is stored, so a later request for this filename gets it
                // back without loading again.
                m_TexturePacks[texturePackFilename] = texturePack;
                
                return texturePack;
            }
            
            return texturePack;
        }
        
        /// <summary>
        /// Builds the shared event select layer ahead of use: the event info layout plus four cop
        /// and four racer tier layouts, followed by PreConstruct. CreateLayoutLayer later hands out
        /// this same instance for any of those nine screens. Layout data must already be loaded, or
        /// every layout added here is null. Calling again replaces the held instance without
        /// removing the old one as a listener.
        /// </summary>
        public void PreloadEventSelect() {
            // CreateLayoutLayer replaces this starting screen through SetInitialScreen whenever it
            // hands the layer out.
            m_PreloadedEventSelect = new EventSelectLayoutLayer((int)Screen.SCREEN_CAREER_COP_SELECT);
            
            m_PreloadedEventSelect.AddLayout((int)Screen.SCREEN_EVENT_INFO, LoadScreenLayout(Screen.SCREEN_EVENT_INFO));
            
            m_PreloadedEventSelect.AddLayout((int)Screen.SCREEN_EVENT_SELECT_COP_TIER1, LoadScreenLayout(Screen.SCREEN_EVENT_SELECT_COP_TIER1));
            m_PreloadedEventSelect.AddLayout((int)Screen.SCREEN_EVENT_SELECT_COP_TIER2, LoadScreenLayout(Screen.SCREEN_EVENT_SELECT_COP_TIER2));
            m_PreloadedEventSelect.AddLayout((int)Screen.SCREEN_EVENT_SELECT_COP_TIER3, LoadScreenLayout(Screen.SCREEN_EVENT_SELECT_COP_TIER3));
            m_PreloadedEventSelect.AddLayout((int)Screen.SCREEN_EVENT_SELECT_COP_TIER4, LoadScreenLayout(Screen.SCREEN_EVENT_SELECT_COP_TIER4));
            
            m_PreloadedEventSelect.AddLayout((int)Screen.SCREEN_EVENT_SELECT_RACER_TIER1, LoadScreenLayout(Screen.SCREEN_EVENT_SELECT_RACER_TIER1));
            m_PreloadedEventSelect.AddLayout((int)Screen.SCREEN_EVENT_SELECT_RACER_TIER2, LoadScreenLayout(Screen.SCREEN_EVENT_SELECT_RACER_TIER2));
            m_PreloadedEventSelect.AddLayout((int)Screen.SCREEN_EVENT_SELECT_RACER_TIER3, LoadScreenLayout(Screen.SCREEN_EVENT_SELECT_RACER_TIER3));
            m_PreloadedEventSelect.AddLayout((int)Screen.SCREEN_EVENT_SELECT_RACER_TIER4, LoadScreenLayout(Screen.SCREEN_EVENT_SELECT_RACER_TIER4));
       
            m_PreloadedEventSelect.PreConstruct();
        }
        
        /// <summary>
        /// Unregisters the preloaded layer from this factory's event listeners and drops the
        /// reference. After this, event select screens need another PreloadEventSelect before
        /// CreateLayoutLayer can serve them.
        /// </summary>
        public void ReleaseEventSelect() {
            RemoveEventListener(m_PreloadedEventSelect);
            m_PreloadedEventSelect = null;
        }
        
        /// <summary>
        /// Uses the same linear search that ChangedToScreen relies on.
        /// </summary>
        public bool ScreenStackContainsScreen(int screen) {
            if(IndexOfScreenInScreenStack(screen) != -1) {
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Returns the top of the stack, or 0 when the stack is empty.
        /// </summary>
        public int GetCurrentScreenOnStack() {
            if(m_ScreenStack.Count >= 1) {
                return m_ScreenStack[m_ScreenStack.Count-1];
            }
            
            return 0;
        }
        
        /// <summary>
        /// Unlike GetPreviousScreenOnStack, this is the top recorded before the last
        /// ChangedToScreen, which that change may already have removed from the stack.
        /// </summary>
        public int GetPreviousScreen() {
            return m_PreviousScreen;
        }
        
        /// <summary>
        /// Returns the entry just below the top, which is the screen a back step returns to, and 0
        /// unless at least two screens are stacked. With [MAINMENU, CAREER_SELECT] it returns
        /// MAINMENU.
        /// </summary>
        public int GetPreviousScreenOnStack() {
            if(m_ScreenStack.Count > 1) {
                return m_ScreenStack[m_ScreenStack.Count-2];
            }
            
            return 0;
        }
        
        public void PrintScreenStack() {
        }
        
        #region Event Interface:
        /// <summary>
        /// Ignores duplicate registrations, so a listener receives each posted event at most once.
        /// </summary>
        public void AddEventListener(IEventListener eventListener) {
            if(m_EventListeners.Contains(eventListener)) { return; }
            
            m_EventListeners.Add(eventListener);
        }
        
        /// <summary>
        /// Removing a listener that is not registered does nothing.
        /// </summary>
        public void RemoveEventListener(IEventListener eventListener) {
            m_EventListeners.Remove(eventListener);
        }
        
        public void ClearEventListeners() {
            m_EventListeners.Clear();
        }
        
        /// <summary>
        /// Delivers the event to listeners in registration order and stops at the first one whose
        /// OnEvent returns true, so an earlier listener can consume an event before later ones see
        /// it. Looping over a snapshot lets listeners add or remove listeners during dispatch
        /// without breaking the loop; such changes take effect from the next event.
        /// </summary>
        public void PostEvent(Event event_) {
            List<IEventListener> copy_event_listeners = new List<IEventListener>(m_EventListeners);
            
            foreach(IEventListener listener in copy_event_listeners) {
                if(listener.OnEvent(event_) == true) return;
            }
        }
        #endregion
        
        #region GetColorForUIEntity():
        /// <summary>
        /// Cop and racer tints are looked up by ID in LayoutData on every call, so they follow the
        /// loaded data. Both LoadScreenLayout tables take their container tints from these two.
        /// </summary>
        public Color GetCopUIEntityColour() {
            return LayoutData.GetInstance().GetColorByID("COP_BLUE");
        }
        
        public Color GetRacerUIEntityColour() {
            return LayoutData.GetInstance().GetColorByID("RACER_ORANGE");
        }
        
        public Color GetNeutralUIEntityColour() {
            return LayoutData.GetInstance().GetColorByID("AUTOLOG_STEEL");
        }
        
        public Color GetFriendsUIEntityColour() {
            return LayoutData.GetInstance().GetColorByID("UI_GREEN");
        }

        /// <summary>
        /// These three getters return the fixed colours set in the constructor, independent of
        /// layout data.
        /// </summary>
        public Color GetDownUIEntityColour() {
            return m_DownUIEntityColour;
        }
        
        public Color GetMultiplayerColour1() {
            return m_MultiplayerColour1;
        }
        
        public Color GetMultiplayerColour2() {
            return m_MultiplayerColour2;
        }
        
        /// <summary>
        /// True only while a cutscene player is set, running and not looping, so a looping camera
        /// does not count as animating. With no player set it is false.
        /// </summary>
        public bool IsUICameraAnimating() {
            if (m_CutscenePlayer != null && m_CutscenePlayer.IsRunning() && !m_CutscenePlayer.IsLooping()) {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Reports looping whether or not the player is running. Because the animating check
        /// requires not looping, this and IsUICameraAnimating are never both true.
        /// </summary>
        public bool IsUICameraLooping() {
            if (m_CutscenePlayer != null && m_CutscenePlayer.IsLooping()) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The factory holds this reference only for the two camera queries. ClearCutscenePlayer
        /// makes both of them report false.
        /// </summary>
        public void SetCutscenePlayer(sydaro.rendering.CutscenePlayer cutscenePlayer) {
            m_CutscenePlayer = cutscenePlayer;
        }

        public void ClearCutscenePlayer() {
            m_CutscenePlayer = null;
        }
        #endregion
        
        /// <summary>
        /// Advances the swipe detector once per update; detection depends on both this and OnEvent
        /// being called.
        /// </summary>
        public void OnUpdate(Timestep timestep) {
            m_SwipeGestureDetector.OnUpdate(timestep);
        }
        
        /// <summary>
        /// Passes input to the swipe detector and always returns false, so the factory never
        /// consumes an event itself. A detected swipe is posted to listeners through PostEvent.
        /// </summary>
        public bool OnEvent(Event event_) {
			m_SwipeGestureDetector.OnEvent(event_);
            return false;
        }
        
        /// <summary>
        /// Behaves exactly like LoadTexturePack, returning the cached pack or loading it.
        /// </summary>
        public TexturePack GetTexturePack(string texturePackFilename) {
            return LoadTexturePack(texturePackFilename);
        }
        
        #region Private Methods:
        /// <summary>
        /// The three-argument form passes flags as 1.
        /// </summary>
        private LayoutContainer CreateLayoutContainer(string layoutName, string texturePackFilename, Color colouredEntityColour) {
            return CreateLayoutContainer(layoutName, texturePackFilename, colouredEntityColour, 1);
        }
        
        /// <summary>
        /// Fetches a named layout from LayoutData, sets up its button icons, then wraps it with its
        /// texture pack and tint in a container that starts at 0,0 and spans the full M3G view.
        /// Returns null when data is not loaded or the layout name is unknown.
        /// </summary>
        private LayoutContainer CreateLayoutContainer(string layoutName, string texturePackFilename, Color colouredEntityColour, int flags) {
            if(m_ValidLayoutData) {
                Layout newLayout = LayoutData.GetInstance().GetLayout(layoutName);
                
                if(newLayout != null) {
                    InitButtonSublayouts(newLayout, 0);
                    
                    return new LayoutContainer(GetTexturePack(texturePackFilename), newLayout, 0, 0,
                        Application.GetApplication().GetM3GView().GetWidth(),
                        Application.GetApplication().GetM3GView().GetHeight(), colouredEntityColour);
                }
            }
            
            return null;
        }
        
        /// <summary>
        /// Returns the lowest index holding screen, or -1. ChangedToScreen pushes only screens not
        /// already present, so each screen appears at most once and the first match is the only
        /// match.
        /// </summary>
        private int IndexOfScreenInScreenStack(int screen) {
            for(int i = 0; i < m_ScreenStack.Count; ++i) {
                if(m_ScreenStack[i] == screen) {
                    return i;
                }
            }
            
            return -1;
        }
        #endregion
        
        /// <summary>
        /// Texture packs keyed by filename, filled by LoadTexturePack and emptied by the two Clear
        /// methods, which also call Destructor on them.
        /// </summary>
        private Dictionary<string, TexturePack> m_TexturePacks;
        /// <summary>
        /// Visited screen IDs with the current screen last. Entries are unique, as ChangedToScreen
        /// maintains them.
        /// </summary>
        private List<int> m_ScreenStack;
        /// <summary>
        /// Holds the top of the stack just before the last recorded change; it starts at 0.
        /// </summary>
        private int m_PreviousScreen;
        
        /// <summary>
        /// Set only by LoadLayoutData; CreateLayoutLayer, LoadScreenLayout and
        /// CreateLayoutContainer build nothing while it is false.
        /// </summary>
        private bool m_ValidLayoutData;
        
        private static LayoutLayerFactory s_Instance;
        
        #region Events:
        /// <summary>
        /// Initialised at declaration, so the listener methods work as soon as the factory is
        /// constructed.
        /// </summary>
        private List<IEventListener> m_EventListeners = new List<IEventListener>();
        #endregion
        
        private SwipeGestureDetector m_SwipeGestureDetector;
        
        private Color m_DownUIEntityColour;
        private Color m_MultiplayerColour1;
        private Color m_MultiplayerColour2;
        
        /// <summary>
        /// The shared event select layer, null until PreloadEventSelect runs and again after
        /// ReleaseEventSelect.
        /// </summary>
        private LayoutLayer m_PreloadedEventSelect;

        /// <summary>
        /// Optional; while it is null, both camera queries report false.
        /// </summary>
        private sydaro.rendering.CutscenePlayer m_CutscenePlayer;
    }

}
