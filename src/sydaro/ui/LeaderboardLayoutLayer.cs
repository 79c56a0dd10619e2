/*
 * Drives the leaderboard screens: two menu screens (cop and racer) whose money and stars buttons
 * lead to four result screens that show ten ranked rows per page. Entering a result screen asks
 * LiveProcessor to fetch a leaderboard and shows a popup; each update then watches LiveProcessor's
 * static game state and, once the fetch ends, dismisses the popup and fills the rows or shows an
 * error or empty message. The three message states and m_prevGameState make each step run once,
 * and the popup animations must finish before the next message is shown. The arrow buttons request
 * the previous or next page and restart the same cycle.
 */
using System;
using System.Collections.Generic;
using cynovik;
using cynovik.app;
using cynovik.layout;
using sydaro.sound;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace sydaro.ui
{
    public class LeaderboardLayoutLayer : LayoutLayer
    {
        /// <summary>
        /// Row slots per page: entity names BG_TEXT_1_* to BG_TEXT_10_* and BG_LINE_1 to BG_LINE_10
        /// are built from it, and a page move shifts m_StartIndex by this much.
        /// </summary>
        public const int NUM_OF_LEADERBOARD_LINES = 10;

        #region Enums and variables

        /// <summary>
        /// Popup lifecycle: Out, then BeginShow when the popup starts moving in, Shown when the
        /// layout stops animating, FinishShow when it starts moving out, and Out again when
        /// animation stops.
        /// </summary>
        enum MS_STATE
        {
            BeginShow = 0,
            Shown,
            FinishShow,
            Out,
        };

        /// <summary>
        /// One Button object per tab, shared by the cop and racer menu screens; OnConstruction
        /// binds it to a sublayout.
        /// </summary>
        Button m_MoneyButton;
        Button m_StarsButton;
        /// <summary>
        /// The LiveProcessor state seen when this layer last acted; OnLayoutUpdate only handles a
        /// result while this is WaitingForLeaderboard, then moves it on so the handling is not
        /// repeated.
        /// </summary>
        cynovik.app.LiveProcessor.GameState m_prevGameState;

        /// <summary>
        /// Zero-based rank of the page's first row; the rank shown in a row is m_StartIndex + row +
        /// 1.
        /// </summary>
        int m_StartIndex = 0;
        /// <summary>
        /// Set by the arrow callbacks before a page request and applied to m_StartIndex only when a
        /// non-empty page arrives, then cleared.
        /// </summary>
        bool m_bPerformPageUp = false;
        bool m_bPerformPageDown = false;

        /// <summary>
        /// Created in InitializeInputCallbacksOnLayouts from the cop money screen's arrow
        /// sublayout; these same two objects are enabled and disabled on every result screen.
        /// </summary>
        LayoutButton m_ButtonLeft;
        LayoutButton m_ButtonRight;

        /// <summary>
        /// One state per message (waiting, error, empty); all three show their text in the same
        /// POPUP_MSG entity, so a new message waits until the others are Out.
        /// </summary>
        MS_STATE m_WaitingMessageState;
        MS_STATE m_ErrorMessageState;
        MS_STATE m_EmptyMessageState;

        System.Random m_Random = new System.Random();
        int MyOwnNumber;

        #endregion Enums and variables

        #region C-tor/D-tor

        /*! C-tor. */
        public LeaderboardLayoutLayer(int initialScreen) : base(initialScreen)
        {
            // Instantiate our button.
            m_MoneyButton = new Button();
            m_StarsButton = new Button();
        }

        #endregion C-tor/D-tor

        #region Layout overrides

        /// <summary>
        /// Gives the event to the base first, then to the tab buttons, but only on the two menu
        /// screens while input is active; it returns false in every case.
        /// </summary>
        public override bool OnLayoutEvent(cynovik.Event event_)
        {
            base.OnLayoutEvent(event_);
            if (GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_INPUTACTIVE)
            {
                if (GetCurrentScreen() == (int)Screens.SCREEN_NFS_COP_LEADERBOARD ||
                        GetCurrentScreen() == (int)Screens.SCREEN_NFS_RACER_LEADERBOARD)
                {
                    m_MoneyButton.OnEvent(event_);
                    m_StarsButton.OnEvent(event_);
                }
            }
            return false;
        }

        /// <summary>
        /// Moves a message past its animating stages: BeginShow becomes Shown and FinishShow
        /// becomes Out once the current screen's whole layout is no longer animating, not just the
        /// popup.
        /// </summary>
        private void CheckForMessageState(ref MS_STATE m_MessageState)
        {
            if (m_MessageState == MS_STATE.BeginShow &&
                        !m_Layouts[GetCurrentScreen()].IsAnimating())
            {
                m_MessageState = MS_STATE.Shown;
            }
            if (m_MessageState == MS_STATE.FinishShow &&
                !m_Layouts[GetCurrentScreen()].IsAnimating())
            {
                m_MessageState = MS_STATE.Out;
            }
        }

        /// <summary>
        /// Per-frame driver that reacts to LiveProcessor's state; it returns false on every path.
        /// </summary>
        public override bool OnLayoutUpdate(cynovik.Timestep timestep)
        {
            base.OnLayoutUpdate(timestep);

            // These run before the early returns, so popup animations keep moving through their
            // states even while the fetch is pending or input is inactive.
            CheckForMessageState(ref m_WaitingMessageState);
            CheckForMessageState(ref m_ErrorMessageState);
            CheckForMessageState(ref m_EmptyMessageState);

            // While the fetch is pending nothing else changes and the waiting popup stays up.
            if (cynovik.app.LiveProcessor.gamestate == cynovik.app.LiveProcessor.GameState.WaitingForLeaderboard)
            {
                return false;
            }

            if (GetCurrentScreenState() != (int)ScreenState.SCREENSTATE_INPUTACTIVE)
            {
                return false;
            }

            if (cynovik.app.LiveProcessor.gamestate == cynovik.app.LiveProcessor.GameState.Error ||
                cynovik.app.LiveProcessor.gamestate == cynovik.app.LiveProcessor.GameState.ErrorLeaderboard)
            {
                // Errors are only handled on the four result screens; the menu screens ignore
                // them.
                if (GetCurrentScreen() != (int)Screens.SCREEN_NFS_COP_MONEY_LEADERBOARD &&
                        GetCurrentScreen() != (int)Screens.SCREEN_NFS_RACER_MONEY_LEADERBOARD &&
                            GetCurrentScreen() != (int)Screens.SCREEN_NFS_COP_STARS_LEADERBOARD &&
                                GetCurrentScreen() != (int)Screens.SCREEN_NFS_RACER_STARS_LEADERBOARD)
                    return false;

                // Reacts only to a fetch this layer started; ProcessStaringLBAction records the
                // starting state, and showing the error below moves it on.
                if (m_prevGameState == cynovik.app.LiveProcessor.GameState.WaitingForLeaderboard)
                {
                    // Step one: dismiss the waiting popup. If it is still in BeginShow the frame
                    // does nothing and the check repeats next update.
                    if (m_WaitingMessageState == MS_STATE.Shown)
                    {
                        m_Layouts[GetCurrentScreen()].GetAnimatedEntity(GetCurrentLayout().GetEntity("POPUP_MSG")).
                        SetTargetPosition(0, 0, 1, 0, InterpolationType.INTERP_Smooth);
                        AnimateEntity(GetCurrentLayout().GetEntity("POPUP_MSG"),
                                TransitionType.TO_POSITION, TransitionFlags.TRANSITIONFLAG_NONE,
                                    0.0f);
                        m_WaitingMessageState = MS_STATE.FinishShow;
                    }
                    else if (m_WaitingMessageState == MS_STATE.Out && m_ErrorMessageState == MS_STATE.Out)
                    {
                        // Step two, on a later update once the dismissal animation has put the
                        // waiting state at Out: the same popup entity is given the red error text
                        // and moved back in.
                        GetCurrentLayout().SetMutableText("POPUP_MSG", TextManager.GetInstance().GetString("STR_LIVE_ERROR"));
                        GetCurrentLayout().SetColoredEntityColor("POPUP_MSG", cynovik.Color.RED);

                        m_Layouts[GetCurrentScreen()].GetAnimatedEntity(GetCurrentLayout().GetEntity("POPUP_MSG")).
                        SetTargetPosition(-1, 0, 0, 0, InterpolationType.INTERP_Smooth);
                        AnimateEntity(GetCurrentLayout().GetEntity("POPUP_MSG"),
                                TransitionType.TO_POSITION, TransitionFlags.TRANSITIONFLAG_NONE,
                                    0.0f);

                        m_ErrorMessageState = MS_STATE.BeginShow;
                        m_prevGameState = cynovik.app.LiveProcessor.gamestate;
                    }
                }
            }
            else if (cynovik.app.LiveProcessor.gamestate == cynovik.app.LiveProcessor.GameState.ReadyLeaderboard)
            {
                if (GetCurrentScreen() != (int)Screens.SCREEN_NFS_COP_MONEY_LEADERBOARD &&
                        GetCurrentScreen() != (int)Screens.SCREEN_NFS_RACER_MONEY_LEADERBOARD &&
                            GetCurrentScreen() != (int)Screens.SCREEN_NFS_COP_STARS_LEADERBOARD &&
                                GetCurrentScreen() != (int)Screens.SCREEN_NFS_RACER_STARS_LEADERBOARD)
                    return false;

                // As with errors, only a fetch that started in the waiting state is handled.
                if (m_prevGameState == cynovik.app.LiveProcessor.GameState.WaitingForLeaderboard)
                {
                    if (m_WaitingMessageState == MS_STATE.Shown)
                    {
                        // With zero entries only the text popup is dismissed and m_prevGameState
                        // stays waiting, so the empty-message branch below fires once that
                        // dismissal finishes; the popup background stays in place.
                        if (cynovik.app.LiveProcessor.GetNumberOfEntries() == 0)
                        {
                            m_Layouts[GetCurrentScreen()].GetAnimatedEntity(GetCurrentLayout().GetEntity("POPUP_MSG")).
                            SetTargetPosition(0, 0, 1, 0, InterpolationType.INTERP_Smooth);
                            AnimateEntity(GetCurrentLayout().GetEntity("POPUP_MSG"),
                                    TransitionType.TO_POSITION, TransitionFlags.TRANSITIONFLAG_NONE,
                                        0.0f);
                            m_WaitingMessageState = MS_STATE.FinishShow;
                            // Both arrows stay off for an empty board.
                            m_ButtonRight.SetDisabled(true);
                            m_ButtonLeft.SetDisabled(true);
                        }
                        else
                        {
                            // The pending page move is applied now that the page has arrived:
                            // starting at 0, a page-down request makes m_StartIndex 10, so the
                            // first row shows rank 11.
                            if (m_bPerformPageUp)
                            {
                                m_StartIndex -= NUM_OF_LEADERBOARD_LINES;
                            }
                            else if (m_bPerformPageDown)
                            {
                                m_StartIndex += NUM_OF_LEADERBOARD_LINES;
                            }
                            m_bPerformPageDown = false;
                            m_bPerformPageUp = false;
                            // Marks the result as handled so the rows are filled only once per
                            // fetch.
                            m_prevGameState = cynovik.app.LiveProcessor.GameState.ReadyLeaderboard;
                            // For a non-empty result both the background and the text popup are
                            // moved out with the same target.
                            m_Layouts[GetCurrentScreen()].GetAnimatedEntity(GetCurrentLayout().GetEntity("POPUP_MSG_BG")).
                            SetTargetPosition(0, 0, 1, 0, InterpolationType.INTERP_Smooth);
                            AnimateEntity(GetCurrentLayout().GetEntity("POPUP_MSG_BG"),
                                    TransitionType.TO_POSITION, TransitionFlags.TRANSITIONFLAG_NONE,
                                        0.0f);

                            m_Layouts[GetCurrentScreen()].GetAnimatedEntity(GetCurrentLayout().GetEntity("POPUP_MSG")).
                            SetTargetPosition(0, 0, 1, 0, InterpolationType.INTERP_Smooth);
                            AnimateEntity(GetCurrentLayout().GetEntity("POPUP_MSG"),
                                    TransitionType.TO_POSITION, TransitionFlags.TRANSITIONFLAG_NONE,
                                        0.0f);
                            m_WaitingMessageState = MS_STATE.FinishShow;
                            // Each arrow is enabled only when the reader reports a page in that
                            // direction.
                            m_ButtonRight.SetDisabled(!LiveProcessor.leaderboardReader.CanPageDown);
                            m_ButtonLeft.SetDisabled(!LiveProcessor.leaderboardReader.CanPageUp);


                            // Fill in the values.
                            LeaderboardReader lb = LiveProcessor.leaderboardReader;

                            // i is declared outside the loop so the blanking loop below continues
                            // from the first unused row.
                            int i = 0;
                            for (i = 0; i < cynovik.app.LiveProcessor.leaderboardReader.Entries.Count; i++)
                            {
                                LeaderboardEntry entry = lb.Entries[i];
                                // The row whose gamertag matches the gamer signed in as player one
                                // is yellow; every other row is light gray.
                                cynovik.Color tmpColor = entry.Gamer.Gamertag == Gamer.SignedInGamers[PlayerIndex.One].Gamertag ?
                                        cynovik.Color.YELLOW : cynovik.Color.LIGHT_GRAY;

                                // Row i uses entities BG_TEXT_(i+1)_1 for rank, _2 for gamertag
                                // and _3 for score; for example the first entry (i = 0) fills
                                // BG_TEXT_1_1, BG_TEXT_1_2 and BG_TEXT_1_3.
                                cynovik.layout.MutableText field0 = GetLayout(GetCurrentScreen()).GetEntity("BG_TEXT_" + ((i + 1)) + "_1") as MutableText;
                                cynovik.layout.MutableText field1 = GetLayout(GetCurrentScreen()).GetEntity("BG_TEXT_" + ((i + 1)) + "_2") as MutableText;
                                cynovik.layout.MutableText field2 = GetLayout(GetCurrentScreen()).GetEntity("BG_TEXT_" + ((i + 1)) + "_3") as MutableText;
                                if (field0 != null)
                                {
                                    field0.SetText("" + (m_StartIndex + i + 1));
                                }
                                if (field1 != null)
                                {
                                    field1.SetText(entry.Gamer.Gamertag);
                                }
                                if (field2 != null)
                                {
                                    // Money screens format BestScore through
                                    // LocaleUtilities.GetBountyString; stars screens show the
                                    // plain number.
                                    switch (GetCurrentScreen())
                                    {
                                        case ((int)Screens.SCREEN_NFS_COP_MONEY_LEADERBOARD):
                                        case ((int)Screens.SCREEN_NFS_RACER_MONEY_LEADERBOARD):
                                            field2.SetText(LocaleUtilities.GetBountyString(entry.Columns.GetValueInt32("BestScore")));
                                            break;
                                        case ((int)Screens.SCREEN_NFS_COP_STARS_LEADERBOARD):
                                        case ((int)Screens.SCREEN_NFS_RACER_STARS_LEADERBOARD):
                                            field2.SetText("" + entry.Columns.GetValueInt32("BestScore"));
                                            break;
                                        default:
                                            break;
                                    }
                                }

                                field0.SetColor(tmpColor);
                                field1.SetColor(tmpColor);
                                field2.SetColor(tmpColor);
                            }

                            // The literal 10 equals NUM_OF_LEADERBOARD_LINES; rows from the entry
                            // count up to it are blanked and set to light gray, so a short last
                            // page shows no leftover rows.
                            for (; i < 10; i++)
                            {
                                cynovik.layout.MutableText field0 = GetLayout(GetCurrentScreen()).GetEntity("BG_TEXT_" + ((i + 1)) + "_1") as MutableText;
                                cynovik.layout.MutableText field1 = GetLayout(GetCurrentScreen()).GetEntity("BG_TEXT_" + ((i + 1)) + "_2") as MutableText;
                                cynovik.layout.MutableText field2 = GetLayout(GetCurrentScreen()).GetEntity("BG_TEXT_" + ((i + 1)) + "_3") as MutableText;

                                if (field0 != null)
                                {
                                    field0.SetText("");
                                }
                                if (field1 != null)
                                {
                                    field1.SetText("");
                                }
                                if (field2 != null)
                                {
                                    field2.SetText("");
                                }
                                field0.SetColor(cynovik.Color.LIGHT_GRAY);
                                field1.SetColor(cynovik.Color.LIGHT_GRAY);
                                field2.SetColor(cynovik.Color.LIGHT_GRAY);
                            }
                        }
                    }
                    else if (m_WaitingMessageState == MS_STATE.Out && m_EmptyMessageState == MS_STATE.Out &&
                                cynovik.app.LiveProcessor.GetNumberOfEntries() == 0)
                    {
                        // Reached after the waiting popup has fully left on an empty board; moving
                        // the state to ready means the empty message is shown only once.
                        m_prevGameState = cynovik.app.LiveProcessor.GameState.ReadyLeaderboard;
                        // The empty message reuses POPUP_MSG in yellow and moves in with the same
                        // target used to show the waiting and error popups.
                        GetCurrentLayout().SetMutableText("POPUP_MSG", TextManager.GetInstance().GetString("STR_LEADERBOARD_EMPTY"));
                        GetCurrentLayout().SetColoredEntityColor("POPUP_MSG", cynovik.Color.YELLOW);

                        m_Layouts[GetCurrentScreen()].GetAnimatedEntity(GetCurrentLayout().GetEntity("POPUP_MSG")).
                        SetTargetPosition(-1, 0, 0, 0, InterpolationType.INTERP_Smooth);
                        AnimateEntity(GetCurrentLayout().GetEntity("POPUP_MSG"),
                                TransitionType.TO_POSITION, TransitionFlags.TRANSITIONFLAG_NONE,
                                    0.0f);

                        m_EmptyMessageState = MS_STATE.BeginShow;
                    }
                }
            }

            return false;
        }

        public override void OnDraw(cynovik.SpriteGraphics sg)
        {
            base.OnDraw(sg);
        }

        /// <summary>
        /// Sets the title for each screen; each of the four result screens also resets and starts a
        /// fetch through ClearLBForm before the base transition runs.
        /// </summary>
        protected override void OnTransitionIn()
        {
            switch (GetCurrentScreen())
            {
                case ((int)Screens.SCREEN_NFS_COP_LEADERBOARD):
                    UpdateTitle("UI_COP_LEADERBOARDS");
                    break;
                case ((int)Screens.SCREEN_NFS_RACER_LEADERBOARD):
                    UpdateTitle("UI_RACER_LEADERBOARDS");
                    break;
                case ((int)Screens.SCREEN_NFS_COP_MONEY_LEADERBOARD):
                    UpdateTitle("UI_COP_MONEY_LEADERBOARD");
                    ClearLBForm();
                    break;
                case ((int)Screens.SCREEN_NFS_COP_STARS_LEADERBOARD):
                    UpdateTitle("UI_COP_STARS_LEADERBOARD");
                    ClearLBForm();
                    break;
                case ((int)Screens.SCREEN_NFS_RACER_MONEY_LEADERBOARD):
                    UpdateTitle("UI_RACER_MONEY_LEADERBOARD");
                    ClearLBForm();
                    break;
                case ((int)Screens.SCREEN_NFS_RACER_STARS_LEADERBOARD):
                    UpdateTitle("UI_RACER_STARS_LEADERBOARD");
                    ClearLBForm();
                    break;

                default:
                    break;
            }
            base.OnTransitionIn();

        }

        protected override void OnTransitionOut()
        {
            base.OnTransitionOut();
        }

        /// <summary>
        /// Resets paging and all three popups to Out, blanks the rows, starts a fetch for the
        /// current screen and then shows the matching popup.
        /// </summary>
        private void ClearLBForm()
        {
            // NextDouble returns a value in [0, 1), so the result ranges from 0 to 23.
            MyOwnNumber = (int)(m_Random.NextDouble() * 24);
            m_bPerformPageUp = false;
            m_bPerformPageDown = false;
            m_StartIndex = 0;
            m_WaitingMessageState = MS_STATE.Out;
            m_ErrorMessageState = MS_STATE.Out;
            m_EmptyMessageState = MS_STATE.Out;
            ClearAllTextFields();
            // StartLeaderboard must come first, because ProcessStaringLBAction picks its popup
            // from the state LiveProcessor reports right after this call.
            cynovik.app.LiveProcessor.StartLeaderboard(GetCurrentScreen());
            ProcessStaringLBAction();
        }

        /// <summary>
        /// Blanks the rank, gamertag and score text of rows 1 to 10, skipping any entity the layout
        /// lacks, without changing colors.
        /// </summary>
        private void ClearAllTextFields()
        {
            for (int i = 1; i <= NUM_OF_LEADERBOARD_LINES; i++)
            {
                cynovik.layout.MutableText field0 = GetLayout(GetCurrentScreen()).GetEntity("BG_TEXT_" + ((i)) + "_1") as MutableText;
                cynovik.layout.MutableText field1 = GetLayout(GetCurrentScreen()).GetEntity("BG_TEXT_" + ((i)) + "_2") as MutableText;
                cynovik.layout.MutableText field2 = GetLayout(GetCurrentScreen()).GetEntity("BG_TEXT_" + ((i)) + "_3") as MutableText;


                if (field0 != null)
                {
                    field0.SetText("");
                }
                if (field1 != null)
                {
                    field1.SetText("");
                }
                if (field2 != null)
                {
                    field2.SetText("");
                }
            }
        }

        /// <summary>
        /// Shows the popup for a fetch that has just been requested and records the starting state
        /// for OnLayoutUpdate.
        /// </summary>
        private void ProcessStaringLBAction()
        {
            // Saving the state here lets OnLayoutUpdate tell that a result belongs to this
            // request: it only acts while this saved value is the waiting state.
            m_prevGameState = cynovik.app.LiveProcessor.gamestate;
            if (cynovik.app.LiveProcessor.gamestate == cynovik.app.LiveProcessor.GameState.WaitingForLeaderboard)
            {
                // A pending fetch gets the white waiting text and puts the waiting message in
                // BeginShow.
                GetCurrentLayout().SetMutableText("POPUP_MSG", TextManager.GetInstance().GetString("STR_WAITING_LEADERBOARD"));
                GetCurrentLayout().SetColoredEntityColor("POPUP_MSG", cynovik.Color.WHITE);

                m_WaitingMessageState = MS_STATE.BeginShow;
            }
            else
            {
                // Any other state right after the request gets the red error text; the saved state
                // is then not the waiting state, so OnLayoutUpdate never replaces it.
                GetCurrentLayout().SetMutableText("POPUP_MSG", TextManager.GetInstance().GetString("STR_LIVE_ERROR"));
                GetCurrentLayout().SetColoredEntityColor("POPUP_MSG", cynovik.Color.RED);
                m_ErrorMessageState = MS_STATE.BeginShow;
            }
            // Both popup entities are made visible, then moved in with the target that
            // OnLayoutUpdate's show branches also use.
            GetCurrentLayout().SetEntityVisible("POPUP_MSG", true);
            GetCurrentLayout().SetEntityVisible("POPUP_MSG_BG", true);

            m_Layouts[GetCurrentScreen()].GetAnimatedEntity(GetCurrentLayout().GetEntity("POPUP_MSG_BG")).
            SetTargetPosition(-1, 0, 0, 0, InterpolationType.INTERP_Smooth);
            AnimateEntity(GetCurrentLayout().GetEntity("POPUP_MSG_BG"),
                    TransitionType.TO_POSITION, TransitionFlags.TRANSITIONFLAG_NONE,
                        0.0f);

            m_Layouts[GetCurrentScreen()].GetAnimatedEntity(GetCurrentLayout().GetEntity("POPUP_MSG")).
            SetTargetPosition(-1, 0, 0, 0, InterpolationType.INTERP_Smooth);
            AnimateEntity(GetCurrentLayout().GetEntity("POPUP_MSG"),
                    TransitionType.TO_POSITION, TransitionFlags.TRANSITIONFLAG_NONE,
                        0.0f);
            m_ButtonLeft.SetDisabled(true);
            m_ButtonRight.SetDisabled(true);
        }

        /// <summary>
        /// Creates tap buttons from the screens' sublayouts, using the back sound for Back and the
        /// navigate sound for the arrows.
        /// </summary>
        protected override void InitializeInputCallbacksOnLayouts()
        {
            string BackSoundType = SoundLoader.GetUISoundBack();
            string NaviSoundType = SoundLoader.GetUISoundNavigate();
            foreach (KeyValuePair<int, LayoutContainer> tpair in m_Layouts)
            {
                cynovik.layout.Layout tmpLayout = tpair.Value.GetLayout();

                switch (tpair.Key)
                {
                    // The cop menu screen gets only a Back button.
                    case ((int)Screens.SCREEN_NFS_COP_LEADERBOARD):
                        SubLayout refButtonBack = tmpLayout.GetSubLayout("UI_BUTTON_BACK");
                        if (refButtonBack != null)
                        {
                            refButtonBack.CloneReferencedLayout();
                            AddButton(new LayoutButton(refButtonBack.GetLayout(), "BTN_BACK", new LayoutButtonTapCallback(OnBackPressed), BackSoundType));

                        }
                        break;

                    // The cop money screen gets Back and both arrows; every sublayout is cloned
                    // before a button is built on it.
                    case ((int)Screens.SCREEN_NFS_COP_MONEY_LEADERBOARD):
                        SubLayout refButtonBack2 = tmpLayout.GetSubLayout("UI_BUTTON_BACK");
                        if (refButtonBack2 != null)
                        {
                            refButtonBack2.CloneReferencedLayout();
                            AddButton(new LayoutButton(refButtonBack2.GetLayout(), "BTN_BACK", new LayoutButtonTapCallback(OnBackPressed), BackSoundType));

                        }
                        SubLayout refNextAndPrev = tmpLayout.GetSubLayout("UI_LEFT_AND_RIGHT_BUTTONS");
                        if (refNextAndPrev != null)
                        {
                            refNextAndPrev.CloneReferencedLayout();
                            cynovik.layout.Layout refButtonArrowLayout = refNextAndPrev.GetLayout();
                            m_ButtonLeft = new LayoutButton(refButtonArrowLayout, "BTN_ARROW_LEFT", new LayoutButtonTapCallback(OnLeftPressed), NaviSoundType);
                            m_ButtonRight = new LayoutButton(refButtonArrowLayout, "BTN_ARROW_RIGHT", new LayoutButtonTapCallback(OnRightPressed), NaviSoundType);
                            AddButton(m_ButtonLeft);
                            AddButton(m_ButtonRight);
                        }
                        break;
                    
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Registers the entities each screen animates, all against one rectangle the size of the
        /// view.
        /// </summary>
        protected override void CreateAnimations()
        {
            base.CreateAnimations();
            float vsw = (float)cynovik.app.Application.GetApplication().GetM3GView().GetWidth();
            float vsh = (float)cynovik.app.Application.GetApplication().GetM3GView().GetHeight();
            cynovik.FloatRectangle myRect = new cynovik.FloatRectangle(0, 0, vsw, vsh);

            foreach (KeyValuePair<int, LayoutContainer> tpair in m_Layouts)
            {
                cynovik.layout.Layout m_CurrentLayout = tpair.Value.GetLayout();

                switch (tpair.Key)
                {
                    case ((int)Screens.SCREEN_NFS_COP_LEADERBOARD):
                    case ((int)Screens.SCREEN_NFS_RACER_LEADERBOARD):
                        CreateAnimatedEntity(m_CurrentLayout.GetEntity("BTN_MONEY"), myRect, tpair.Key);
                        CreateAnimatedEntity(m_CurrentLayout.GetEntity("BTN_STARS"), myRect, tpair.Key);
                        CreateAnimatedEntity(m_CurrentLayout.GetEntity("BG_BTN_1"), myRect, tpair.Key);
                        CreateAnimatedEntity(m_CurrentLayout.GetEntity("BG_BTN_2"), myRect, tpair.Key);

                        break;

                    case ((int)Screens.SCREEN_NFS_COP_MONEY_LEADERBOARD):
                    case ((int)Screens.SCREEN_NFS_COP_STARS_LEADERBOARD):
                    case ((int)Screens.SCREEN_NFS_RACER_MONEY_LEADERBOARD):
                    case ((int)Screens.SCREEN_NFS_RACER_STARS_LEADERBOARD):
                        // The arrow and LINE entities are added through AddBottomRightPageButton
                        // only when the screen has the arrow sublayout.
                        if (m_CurrentLayout.GetSubLayout("UI_LEFT_AND_RIGHT_BUTTONS") != null)
                        {
                            AddBottomRightPageButton("UI_LEFT_AND_RIGHT_BUTTONS", "BTN_ARROW_LEFT", myRect, tpair.Key);
                            AddBottomRightPageButton("UI_LEFT_AND_RIGHT_BUTTONS", "BTN_ARROW_RIGHT", myRect, tpair.Key);
                            AddBottomRightPageButton("UI_LEFT_AND_RIGHT_BUTTONS", "LINE", myRect, tpair.Key);
                        }
                        CreateAnimatedEntity(m_CurrentLayout.GetEntity("BTN_BACK"), myRect, tpair.Key);
                        CreateAnimatedEntity(m_CurrentLayout.GetEntity("POPUP_MSG_BG"), myRect, tpair.Key);
                        CreateAnimatedEntity(m_CurrentLayout.GetEntity("POPUP_MSG"), myRect, tpair.Key);

                        // Registers BG_LINE_1 to BG_LINE_10, the same names InitializeAnimations
                        // animates.
                        for (int i = 1; i <= NUM_OF_LEADERBOARD_LINES; i++)
                        {
                            CreateAnimatedEntity(m_CurrentLayout.GetEntity("BG_LINE_" + i), myRect, tpair.Key);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Runs the screen's entrance or exit animation, sliding from the left with fade-in on
        /// entry and to the right with fade-out on exit.
        /// </summary>
        protected override void InitializeAnimations()
        {
            base.InitializeAnimations();
            ScreenState state = (ScreenState)GetCurrentScreenState();
            TransitionType transType = TransitionType.FROM_LEFT;
            TransitionFlags inFlags = TransitionFlags.ALPHA_FADEIN;
            bool bEntering = true;
            cynovik.layout.Layout m_CurrentLayout = GetCurrentLayout();


            InitializeCommonAnimations(bEntering, state, 0.0f);
            // Delays are staggered from the base delay: if GetMinInitialDelay returns 0.2,
            // title2HeaderT is 0.3, so BG_BTN_2 and the row backgrounds start 0.1 later than the
            // other entities.
            float startTime = GetMinInitialDelay();
            float title2HeaderT = startTime + 0.10f;
            float item1T = title2HeaderT + 0.10f;
            float item2T = item1T + 0.10f;
            if (state == ScreenState.SCREENSTATE_TRANSITIONOUT)
            {
                inFlags = TransitionFlags.ALPHA_FADEOUT;
                transType = TransitionType.TO_RIGHT;
            }
            switch (GetCurrentScreen())
            {
                case (int)Screens.SCREEN_NFS_COP_LEADERBOARD:
                case (int)Screens.SCREEN_NFS_RACER_LEADERBOARD:
                    AnimateEntity(m_CurrentLayout.GetEntity("BTN_MONEY"), transType, inFlags, startTime);
                    AnimateEntity(m_CurrentLayout.GetEntity("BTN_STARS"), transType, inFlags, startTime);
                    AnimateEntity(m_CurrentLayout.GetEntity("BG_BTN_1"), transType, inFlags, startTime);
                    AnimateEntity(m_CurrentLayout.GetEntity("BG_BTN_2"), transType, inFlags, title2HeaderT);
                    break;

                case (int)Screens.SCREEN_NFS_COP_MONEY_LEADERBOARD:
                case (int)Screens.SCREEN_NFS_COP_STARS_LEADERBOARD:
                case (int)Screens.SCREEN_NFS_RACER_MONEY_LEADERBOARD:
                case (int)Screens.SCREEN_NFS_RACER_STARS_LEADERBOARD:
                    // On exit the popup is animated out only if one of the messages is fully
                    // Shown; a popup that is still moving keeps its own animation.
                    if (state == ScreenState.SCREENSTATE_TRANSITIONOUT)
                    {
                        if (m_WaitingMessageState == MS_STATE.Shown || m_ErrorMessageState == MS_STATE.Shown ||
                            m_EmptyMessageState == MS_STATE.Shown)
                        {
                            AnimateEntity(m_CurrentLayout.GetEntity("POPUP_MSG_BG"), transType, inFlags, startTime);
                            AnimateEntity(m_CurrentLayout.GetEntity("POPUP_MSG"), transType, inFlags, startTime);
                        }
                    }
                    for (int i = 1; i <= NUM_OF_LEADERBOARD_LINES; i++)
                    {
                        AnimateEntity(m_CurrentLayout.GetEntity("BG_LINE_" + i), transType, inFlags, title2HeaderT);
                    }
                    break;
                default:
                    break;
            }
        }

        /*! Callback for when this layer is constructed. */
        public override void OnConstruction()
        {
            // Binds the money and stars tabs on each menu screen present, cloning the sublayout
            // first and labeling it from the text manager.
            if (ContainsScreen((int)Screens.SCREEN_NFS_COP_LEADERBOARD))
            {
                //bind the tab buttons to the callback
                if (GetLayout((int)Screens.SCREEN_NFS_COP_LEADERBOARD).GetSubLayout("BTN_MONEY") != null)
                {
                    GetLayout((int)Screens.SCREEN_NFS_COP_LEADERBOARD).GetSubLayout("BTN_MONEY").CloneReferencedLayout();
                    m_MoneyButton.SetSubLayout(GetLayout((int)Screens.SCREEN_NFS_COP_LEADERBOARD).GetSubLayout("BTN_MONEY"));
                    m_MoneyButton.SetupDefaultEntities();
                    m_MoneyButton.SetDownEntity("BTN_TEXT");
                    m_MoneyButton.SetSelected(false);
                    m_MoneyButton.SetClickedCallback(new Button.ButtonCallback(OnMyMoneyPressed));
                    m_MoneyButton.SetSoundEventID(SoundLoader.GetUISoundSelect());

                    GetLayout((int)Screens.SCREEN_NFS_COP_LEADERBOARD).GetSubLayout("BTN_MONEY").GetLayout().SetMutableText("BTN_TEXT", TextManager.GetInstance().GetString("UI_MONEY"));
                }
                if (GetLayout((int)Screens.SCREEN_NFS_COP_LEADERBOARD).GetSubLayout("BTN_STARS") != null)
                {
                    GetLayout((int)Screens.SCREEN_NFS_COP_LEADERBOARD).GetSubLayout("BTN_STARS").CloneReferencedLayout();
                    m_StarsButton.SetSubLayout(GetLayout((int)Screens.SCREEN_NFS_COP_LEADERBOARD).GetSubLayout("BTN_STARS"));
                    m_StarsButton.SetupDefaultEntities();
                    m_StarsButton.SetDownEntity("BTN_TEXT");
                    m_StarsButton.SetSelected(false);
                    m_StarsButton.SetClickedCallback(new Button.ButtonCallback(OnMyStarsPressed));
                    m_StarsButton.SetSoundEventID(SoundLoader.GetUISoundSelect());

                    GetLayout((int)Screens.SCREEN_NFS_COP_LEADERBOARD).GetSubLayout("BTN_STARS").GetLayout().SetMutableText("BTN_TEXT", TextManager.GetInstance().GetString("UI_STARS"));
                }
            }
            // These are the same two Button objects, so when both menu screens exist the racer
            // setup runs last and the buttons end up bound to the racer sublayouts.
            if (ContainsScreen((int)Screens.SCREEN_NFS_RACER_LEADERBOARD))
            {
                //bind the tab buttons to the callback
                if (GetLayout((int)Screens.SCREEN_NFS_RACER_LEADERBOARD).GetSubLayout("BTN_MONEY") != null)
                {
                    GetLayout((int)Screens.SCREEN_NFS_RACER_LEADERBOARD).GetSubLayout("BTN_MONEY").CloneReferencedLayout();
                    m_MoneyButton.SetSubLayout(GetLayout((int)Screens.SCREEN_NFS_RACER_LEADERBOARD).GetSubLayout("BTN_MONEY"));
                    m_MoneyButton.SetupDefaultEntities();
                    m_MoneyButton.SetDownEntity("BTN_TEXT");
                    m_MoneyButton.SetSelected(false);
                    m_MoneyButton.SetClickedCallback(new Button.ButtonCallback(OnMyMoneyPressed));
                    m_MoneyButton.SetSoundEventID(SoundLoader.GetUISoundSelect());

                    GetLayout((int)Screens.SCREEN_NFS_RACER_LEADERBOARD).GetSubLayout("BTN_MONEY").GetLayout().SetMutableText("BTN_TEXT", TextManager.GetInstance().GetString("UI_MONEY"));
                }
                if (GetLayout((int)Screens.SCREEN_NFS_RACER_LEADERBOARD).GetSubLayout("BTN_STARS") != null)
                {
                    GetLayout((int)Screens.SCREEN_NFS_RACER_LEADERBOARD).GetSubLayout("BTN_STARS").CloneReferencedLayout();
                    m_StarsButton.SetSubLayout(GetLayout((int)Screens.SCREEN_NFS_RACER_LEADERBOARD).GetSubLayout("BTN_STARS"));
                    m_StarsButton.SetupDefaultEntities();
                    m_StarsButton.SetDownEntity("BTN_TEXT");
                    m_StarsButton.SetSelected(false);
                    m_StarsButton.SetClickedCallback(new Button.ButtonCallback(OnMyStarsPressed));
                    m_StarsButton.SetSoundEventID(SoundLoader.GetUISoundSelect());

                    GetLayout((int)Screens.SCREEN_NFS_RACER_LEADERBOARD).GetSubLayout("BTN_STARS").GetLayout().SetMutableText("BTN_TEXT", TextManager.GetInstance().GetString("UI_STARS"));
                }
            }
            // The base construction runs after the buttons are bound.
            base.OnConstruction();
        }

        protected override void UpdateCheckUnlocks()
        {
            base.UpdateCheckUnlocks();
        }

        #endregion Layout overrides

        #region Button Callbacks

        /// <summary>
        /// Blanks the rows before leaving so the next visit does not briefly show old data.
        /// </summary>
        private bool OnBackPressed()
        {
            ClearAllTextFields();
            TransitionToScreen(GetBackButtonScreen());
            return true;
        }

        /// <summary>
        /// Adapts the bool-returning handler to the void ButtonCallback signature and discards its
        /// result.
        /// </summary>
        private void OnMyMoneyPressed()
        {
            OnMoneyPressed();
        }

        /// <summary>
        /// Goes from a menu screen to its money result screen; on any other screen nothing happens,
        /// and the result is always true.
        /// </summary>
        private bool OnMoneyPressed()
        {
            switch (GetCurrentScreen())
            {
                case ((int)Screens.SCREEN_NFS_COP_LEADERBOARD):
                    TransitionToScreen((int)Screens.SCREEN_NFS_COP_MONEY_LEADERBOARD);
                    break;
                case ((int)Screens.SCREEN_NFS_RACER_LEADERBOARD):
                    TransitionToScreen((int)Screens.SCREEN_NFS_RACER_MONEY_LEADERBOARD);
                    break;

                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Same adapter as OnMyMoneyPressed, for the stars tab.
        /// </summary>
        private void OnMyStarsPressed()
        {
            OnStarsPressed();
        }

        private bool OnStarsPressed()
        {
            switch (GetCurrentScreen())
            {
                case ((int)Screens.SCREEN_NFS_COP_LEADERBOARD):
                    TransitionToScreen((int)Screens.SCREEN_NFS_COP_STARS_LEADERBOARD);
                    break;
                case ((int)Screens.SCREEN_NFS_RACER_LEADERBOARD):
                    TransitionToScreen((int)Screens.SCREEN_NFS_RACER_STARS_LEADERBOARD);
                    break;

                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Ignored unless a page is currently loaded, so a press during a fetch or after an error
        /// does nothing.
        /// </summary>
        private bool OnLeftPressed()
        {
            if (cynovik.app.LiveProcessor.gamestate != cynovik.app.LiveProcessor.GameState.ReadyLeaderboard)
                return true;

            if (LiveProcessor.leaderboardReader.CanPageUp)
            {
                // The flag is set before the request so that OnLayoutUpdate lowers m_StartIndex by
                // a page only once the new page arrives.
                m_bPerformPageUp = true;
                LiveProcessor.LeaderboardPrevPage();
                // Restarts the popup cycle for the new request and disables both arrows until it
                // completes.
                ProcessStaringLBAction();
            }

            return true;
        }

        private bool OnRightPressed()
        {
            if (cynovik.app.LiveProcessor.gamestate != cynovik.app.LiveProcessor.GameState.ReadyLeaderboard)
                return true;

            // Mirror of OnLeftPressed: it uses CanPageDown and the next page, and the flag raises
            // m_StartIndex by a page when results arrive.
            if (LiveProcessor.leaderboardReader.CanPageDown)
            {
                m_bPerformPageDown = true;
                LiveProcessor.LeaderboardNextPage();
                ProcessStaringLBAction();
            }

            return true;
        }

        #endregion Button Callbacks

        #region Helpers

        /*! \return Whether or not this is a text-heavy page. */
        private bool IsPagedTextScreen()
        {
            // Returns true for the four result screens and false for the menu screens and any
            // other screen.
            switch (GetCurrentScreen())
            {
                case ((int)Screens.SCREEN_NFS_COP_MONEY_LEADERBOARD):
                case ((int)Screens.SCREEN_NFS_COP_STARS_LEADERBOARD):
                case ((int)Screens.SCREEN_NFS_RACER_MONEY_LEADERBOARD):
                case ((int)Screens.SCREEN_NFS_RACER_STARS_LEADERBOARD):
                    return true;
                default:
                    return false;
            }
        }

        #endregion Helpers
    }
}
