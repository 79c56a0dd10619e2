/*
 * Runs a help and legal menu screen plus a set of screens that show long text split into pages.
 * The menu buttons either move to another screen or open a locale-specific address in the system
 * web browser. On the paged screens, a TextPager splits the text, and two stacked text entities,
 * ABOUT and ABOUT_PAGE_2, show the current page and the one after it inside a shared clip
 * rectangle. Dragging and the up and down page buttons both move these two entities and step the
 * pager, so the drag state fields and the pager index must stay consistent between the pointer
 * handlers and the page-button callbacks. OnConstruction measures the clip rectangle and the
 * second page's starting offset, and later transitions and drags read those values.
 */
using System;
using System.Collections.Generic;
using general.ui;
using cynovik;
using cynovik.app;
using cynovik.ipsp;
using cynovik.layout;
using cynovik.ui;
using sydaro.sound;
using tallavo;

namespace sydaro.ui
{
    /// <summary>
    /// Serves the screens HELPLEGAL, HL_ABOUT, HL_HELP, HL_HELP_IPAD, HL_USAGE_ENABLE and
    /// LEADERBOARD, each only if this layer contains it. All paged screens share one pager and one
    /// set of scroll fields.
    /// </summary>
    public class HelpLegalLayoutLayer : LayoutLayer
    {
        /// <summary>
        /// Menu buttons on the HELPLEGAL layout. They are bound to sub-layouts in OnConstruction
        /// only when the matching sub-layout exists, and they receive events only while that screen
        /// is current and in the normal state.
        /// </summary>
        Button m_AboutButton;
        Button m_HelpButton;
        Button m_PrivacyButton;
        Button m_LicensingButton;
        Button m_UsageButton;
        Button m_UsageEnableButton;
        Button m_TermsButton;

        /// <summary>
        /// Splits the current screen's text into pages sized to the ABOUT entity. Its current page
        /// index is the page shown in ABOUT, and index + 1 is the page shown in ABOUT_PAGE_2.
        /// </summary>
        TextPager m_TextPager = new TextPager();

        /// <summary>
        /// True between a press inside the clip region and the release of that same pointer.
        /// </summary>
        bool m_DraggingText = false;
        /// <summary>
        /// Id of the pointer that started the drag. Moves and releases from any other pointer are
        /// ignored.
        /// </summary>
        float m_DraggingTextPointerNum = 0;
        /// <summary>
        /// Last Y position of the dragging pointer in screen pixels. Each move adds only the change
        /// since the previous event.
        /// </summary>
        float m_CurrentYPointerPosition = 0;
        /// <summary>
        /// Set when a page button lands on the last page. In that case the pager index points at
        /// the last page while ABOUT still shows the page before it, so the next drag first steps
        /// the pager back one page to match what is drawn.
        /// </summary>
        bool m_LastPageFromButtonPress = false;
        /// <summary>
        /// True when the last drag left ABOUT scrolled up past the top of the clip. The
        /// previous-page button then realigns the current page instead of stepping back.
        /// </summary>
        bool m_IsFirstPageAboveClip = false;
        /// <summary>
        /// Set when a drag was clamped at the end of the text. The next-page button then advances
        /// the pager twice.
        /// </summary>
        bool m_EndOfTextDrag = false;

        /// <summary>
        /// Screen-pixel rectangle of the ABOUT entity, widened 4 pixels to the left. It limits
        /// where a drag may start, clips both text entities, and its height is one page step during
        /// scrolling.
        /// </summary>
        FloatRectangle m_TextClipRegion;
        /// <summary>
        /// Anchor offset, as a fraction of screen height, that moves ABOUT_PAGE_2 so its top sits
        /// on the bottom edge of the clip region.
        /// </summary>
        float m_InitialYAnchorOffsetPage2 = 0;
        /// <summary>
        /// Blank space below the last page's text, as a fraction of screen height. It limits how
        /// far the text can scroll past the end.
        /// </summary>
        float m_FinalPageWhiteSpaceAnchorOffset = 0;

        /// <summary>
        /// When set, the HELPLEGAL update checks it each frame for a load failure.
        /// </summary>
        IViewWebView m_WebView;
        /// <summary>
        /// Creates the menu buttons and clip rectangle empty. They are bound to layouts and
        /// measured in OnConstruction.
        /// </summary>
        public HelpLegalLayoutLayer(int initialScreen) : base(initialScreen)
        {
            m_AboutButton = new Button();
            m_HelpButton = new Button();
            m_PrivacyButton = new Button();
            m_LicensingButton = new Button();
            m_UsageButton = new Button();
            m_TermsButton = new Button();
            m_UsageEnableButton = new Button();
            m_TextPager = new TextPager();
            m_TextClipRegion = new FloatRectangle();
        }

        /// <summary>
        /// Lets the base layer handle the event first. The current screen's buttons then get it
        /// only in the normal screen state, so no button reacts while a transition is running.
        /// </summary>
        public override bool OnLayoutEvent(Event event_)
        {            
            base.OnLayoutEvent(event_);
			
			// On LEADERBOARD the method returns true straight after the base call, and no local
			// button sees the event.
			if (GetCurrentScreen() == ScreenID.LEADERBOARD)
            {
				return true;
            }

            if (GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_NORMAL)
            {
                if (GetCurrentScreen() == ScreenID.HELPLEGAL)
                {
                    m_AboutButton.OnEvent(event_);
                    m_HelpButton.OnEvent(event_);
                    m_LicensingButton.OnEvent(event_);
                    m_PrivacyButton.OnEvent(event_);
                    m_UsageButton.OnEvent(event_);
                    m_TermsButton.OnEvent(event_);
                }
                else if (GetCurrentScreen() == ScreenID.HL_USAGE_ENABLE)
                {
                    m_UsageEnableButton.OnEvent(event_);
                }                   
            }
                
            // On every other screen the result is false, whether or not a button handled the
            // event.
            return false;
        }

        /// <summary>
        /// Returns true on LEADERBOARD and does nothing else. Otherwise it only watches the web
        /// view on HELPLEGAL and returns false.
        /// </summary>
        public override bool OnLayoutUpdate(Timestep timestep)
        {
            if (GetCurrentScreen() == ScreenID.LEADERBOARD)
            {
				return true;
            }
            
            if (GetCurrentScreen() == ScreenID.HELPLEGAL && m_WebView != null)
            {
                // On a load failure it pops the platform view and clears the field. Clearing the
                // field stops the check, and the dialog, from running again on the next update.
                if (m_WebView.DidFailToLoad())
                {
                    Platform.GetPlatform().PopView();
                    m_WebView = null;
                    ShowNoInternetDialog();
                }
            }

            return false;
        }

        public override void OnDraw(SpriteGraphics sg)
        {
            base.OnDraw(sg);
        }

        /// <summary>
        /// Before the base transition runs, loads the text for the paged screen being entered and
        /// places both text entities at the pager's current page. Afterwards it shows the page
        /// arrows only when the text fills more than one page.
        /// </summary>
        protected override void OnTransitionIn()
        {
            float width = Application.GetApplication().GetM3GView().GetWidth();
            float height = Application.GetApplication().GetM3GView().GetHeight();
            bool arrowsVisible = true;
            

            // Screens without a case here, such as HL_USAGE_ENABLE, keep both arrows visible.
            switch (GetCurrentScreen())
            {
                case ScreenID.HELPLEGAL:
                    UpdateTitle("UI_HELPABOUT");
                    break;

                case ScreenID.HL_ABOUT:
                // The About text is centred, while the help texts below are left-aligned.
                if (GetCurrentLayout().GetTextEntity("ABOUT")       != null &&
                    GetCurrentLayout().GetTextEntity("ABOUT_PAGE_2") != null)
                {
                    GetCurrentLayout().GetTextEntity("ABOUT").SetAlignment(TextAlignment.HorizontalAlignment.HCENTER, TextAlignment.VerticalAlignment.TOP);
                    GetCurrentLayout().GetTextEntity("ABOUT_PAGE_2").SetAlignment(TextAlignment.HorizontalAlignment.HCENTER, TextAlignment.VerticalAlignment.TOP);

                    // This runs before InitialiseAboutText, so GetRemainder still reflects
                    // whatever text the pager held before. The offset is set again after the new
                    // text is loaded.
                    GetCurrentLayout().GetEntity("ABOUT_PAGE_2").SetAnchorOffset(0, -m_TextPager.GetRemainder() / height + m_InitialYAnchorOffsetPage2);
                }
                InitialiseAboutText();
                if (GetCurrentLayout().GetTextEntity("ABOUT") != null && GetCurrentLayout().GetTextEntity("ABOUT_PAGE_2") != null)
                {
                    // Page 2 starts at the bottom of the clip and is raised by the pager's
                    // remainder, converted to a fraction of screen height. For example, with a
                    // height of 800, a remainder of 40 and an initial offset of 0.475, the offset
                    // is -0.05 + 0.475 = 0.425.
                    GetCurrentLayout().GetEntity("ABOUT_PAGE_2").SetAnchorOffset(0, -m_TextPager.GetRemainder() / height + m_InitialYAnchorOffsetPage2);
                }
				
                    // ABOUT_PAGE_2 shows the page after the current one. ABOUT itself is not given
                    // text here, so it keeps whatever it was last set to.
                    GetCurrentLayout().SetMutableText("ABOUT_PAGE_2", m_TextPager.GetPage(m_TextPager.GetCurrentPageIndex() + 1));
                    m_FinalPageWhiteSpaceAnchorOffset = m_TextPager.GetFinalPageWhiteSpace() / height;
                    // With a single page there is nothing to page to, so both arrows are hidden.
                    if (m_TextPager.GetPageCount() == 1)
                    {
                        arrowsVisible = false;
                    }
                    break;
                
                case ScreenID.HL_HELP:
                case ScreenID.LEADERBOARD:
                    // LEADERBOARD shares this path with the help screen. The only difference is
                    // that it is recoloured for the selected career before the help text is
                    // loaded.
                    sydaro.gamedata.CareerType.CareerType selectedCareer;
                    if (GetCurrentScreen() == ScreenID.LEADERBOARD)
                    {         
                        selectedCareer = Application.GetApplication().GetProgressionManager().GetSelectedCareer();
                        UpdateColourForCareer((int)selectedCareer);
                    }

                    UpdateTitle("UI_HELP");
                    m_TextPager.SetTextEntity(GetCurrentLayout(), "ABOUT", 0, 0, width, height);
                    string helpText;
                    // Trial mode shows a separate help string. Every other build uses the same
                    // help key.
                    if (SYDARO.TrialMode)
                    {
                        helpText = "UI_HELPTEXT_LITE";
                    }
                    else
                    {
                        helpText = "UI_HELPTEXT_NO_AUTOLOG";
                    }
                    m_TextPager.SetText(cynovik.TextManager.GetInstance().GetString(helpText));
                    if (GetCurrentLayout().GetTextEntity("ABOUT")       != null &&
                        GetCurrentLayout().GetTextEntity("ABOUT_PAGE_2") != null)
                    {
                        GetCurrentLayout().GetTextEntity("ABOUT").SetAlignment(TextAlignment.HorizontalAlignment.LEFT, TextAlignment.VerticalAlignment.TOP);
                        GetCurrentLayout().GetTextEntity("ABOUT_PAGE_2").SetAlignment(TextAlignment.HorizontalAlignment.LEFT, TextAlignment.VerticalAlignment.TOP);

                        GetCurrentLayout().GetEntity("ABOUT_PAGE_2").SetAnchorOffset(0, -m_TextPager.GetRemainder() / height + m_InitialYAnchorOffsetPage2);
                    }
                    // The last page's white space is recorded before page 2 is filled. The drag
                    // clamp and the page buttons read it later.
                    m_FinalPageWhiteSpaceAnchorOffset = m_TextPager.GetFinalPageWhiteSpace() / height;
                    GetCurrentLayout().SetMutableText("ABOUT_PAGE_2", m_TextPager.GetPage(m_TextPager.GetCurrentPageIndex() + 1));
                    if (m_TextPager.GetPageCount() == 1)
                    {
                        arrowsVisible = false;
                    }
                    break;

                // Same steps as the help screen, but with its own help string and no career
                // colouring or trial check.
                case ScreenID.HL_HELP_IPAD:
                    UpdateTitle("UI_HELP");
                    m_TextPager.SetTextEntity(GetCurrentLayout(), "ABOUT", 0, 0, width, height);
                    m_TextPager.SetText(cynovik.TextManager.GetInstance().GetString("STORE_HELPTEXT_IPAD"));
                    if (GetCurrentLayout().GetTextEntity("ABOUT")       != null &&
                        GetCurrentLayout().GetTextEntity("ABOUT_PAGE_2") != null)
                    {
                        GetCurrentLayout().GetTextEntity("ABOUT").SetAlignment(TextAlignment.HorizontalAlignment.LEFT, TextAlignment.VerticalAlignment.TOP);
                        GetCurrentLayout().GetTextEntity("ABOUT_PAGE_2").SetAlignment(TextAlignment.HorizontalAlignment.LEFT, TextAlignment.VerticalAlignment.TOP);

                        GetCurrentLayout().GetEntity("ABOUT_PAGE_2").SetAnchorOffset(0, -m_TextPager.GetRemainder() / height + m_InitialYAnchorOffsetPage2);
                    }
                    m_FinalPageWhiteSpaceAnchorOffset = m_TextPager.GetFinalPageWhiteSpace() / height;
                    GetCurrentLayout().SetMutableText("ABOUT_PAGE_2", m_TextPager.GetPage(m_TextPager.GetCurrentPageIndex() + 1));
                    if (m_TextPager.GetPageCount() == 1)
                    {
                        arrowsVisible = false;
                    }
                    break;
            }   
            
            // The base transition runs after the text and offsets are in place, and the arrow
            // visibility is applied after it.
            base.OnTransitionIn();
            
            GetCurrentLayout().SetEntityVisible("ARROW_UP", arrowsVisible);
            GetCurrentLayout().SetEntityVisible("ARROW_DOWN", arrowsVisible);
        }

        protected override void OnTransitionOut()
        {
            base.OnTransitionOut();
        }

        /// <summary>
        /// Hooks up the back button on each screen present, plus page up and page down on the paged
        /// screens. On HELPLEGAL the back button lives in a sub-layout whose referenced layout is
        /// cloned before it is wrapped, the same way OnConstruction handles the menu buttons.
        /// </summary>
        protected override void InitializeInputCallbacksOnLayouts()
        {
            String uiSoundBack = SoundLoader.GetUISoundBack();
            String uiSoundNavi = SoundLoader.GetUISoundNavigate();

            if (ContainsScreen(ScreenID.HELPLEGAL))
            {
                SubLayout backButtonLayout = GetLayout(ScreenID.HELPLEGAL).GetSubLayout("UI_BUTTON_BACK");
                if (backButtonLayout != null)
                {
                    backButtonLayout.CloneReferencedLayout();
                    AddButton(new LayoutButton(backButtonLayout.GetLayout(), "BTN_BACK", new LayoutButtonTapCallback(OnBackPressed), uiSoundBack));
                }
            }
            InitialiseCallbacksPt1(uiSoundBack, uiSoundNavi);
            InitialiseCallbacksPt2(uiSoundBack, uiSoundNavi);
        }

        /// <summary>
        /// Set by CreateAnimations from the position of TXT_HELP's first vertex. While it is true,
        /// each HELPLEGAL entity passed to CheckCoordShift is moved down.
        /// </summary>
        bool b_NeedCoordShift = false;
        /// <summary>
        /// Moves every vertex of the entity by +20 in Y when the flag is set. Otherwise it leaves
        /// the entity unchanged.
        /// </summary>
        void CheckCoordShift(Entity t)
        {
            // Coord Shift
            if (!b_NeedCoordShift)
                return;
            List<Vertex> vertList = t.GetVertices();
            foreach (Vertex vert in vertList)
            {
                vert.SetXY(vert.GetX(), vert.GetY() + 20);
            }
        }

        /// <summary>
        /// Registers the entities each contained screen will animate, using the full screen
        /// rectangle as the animation bounds.
        /// </summary>
        protected override void CreateAnimations()
        {
            base.CreateAnimations();
            float width = Application.GetApplication().GetM3GView().GetWidth();
            float height = Application.GetApplication().GetM3GView().GetHeight();

            FloatRectangle screen = new FloatRectangle(0, 0, width, height);

            foreach (KeyValuePair<int,LayoutContainer> pair in m_Layouts)
            {
                Layout layout = pair.Value.GetLayout();
                // create animations for the layouts that we will animate
                switch (pair.Key)
                {
                    case ScreenID.HELPLEGAL:

                        // The flag is computed from TXT_HELP before any entity is shifted, so the
                        // test always reads the unshifted vertex.
                        Entity entity_ = layout.GetEntity("TXT_HELP");
                        List<Vertex> vertList = entity_.GetVertices();
                        b_NeedCoordShift = (vertList[0].GetY() == -76);

                        entity_ = layout.GetEntity("TXT_HELP");
                        CheckCoordShift(entity_);
                        CreateAnimatedEntity(entity_, screen, pair.Key);
                        entity_ = layout.GetEntity("TXT_ABOUT");
                        CheckCoordShift(entity_);
                        CreateAnimatedEntity(entity_, screen, pair.Key);
                        entity_ = layout.GetEntity("BTN_ABOUT");
                        CheckCoordShift(entity_);
                        CreateAnimatedEntity(entity_, screen, pair.Key);
                        entity_ = layout.GetEntity("BTN_HELP");
                        CheckCoordShift(entity_);
                        CreateAnimatedEntity(entity_, screen, pair.Key);
                        entity_ = layout.GetEntity("BTN_LICENSE");
                        CheckCoordShift(entity_);
                        CreateAnimatedEntity(entity_, screen, pair.Key);
                        entity_ = layout.GetEntity("BTN_PRIVACY");
                        CheckCoordShift(entity_);
                        CreateAnimatedEntity(entity_, screen, pair.Key);
                        entity_ = layout.GetEntity("BTN_TERMS");
                        CheckCoordShift(entity_);
                        CreateAnimatedEntity(entity_, screen, pair.Key);                        
                        
                        entity_ = layout.GetEntity("BG_BTN_1");
                        CheckCoordShift(entity_);
                        CreateAnimatedEntity(entity_, screen, pair.Key);
                        entity_ = layout.GetEntity("BG_BTN_2");
                        CheckCoordShift(entity_);
                        CreateAnimatedEntity(entity_, screen, pair.Key);
                        entity_ = layout.GetEntity("BG_BTN_3");
                        CheckCoordShift(entity_);
                        CreateAnimatedEntity(entity_, screen, pair.Key);
                        entity_ = layout.GetEntity("BG_BTN_4");
                        CheckCoordShift(entity_);
                        CreateAnimatedEntity(entity_, screen, pair.Key);

                        // BG_BTN_5 is not animated here and is kept hidden.
                        GetLayout(ScreenID.HELPLEGAL).SetEntityVisible("BG_BTN_5", false);

                        break;

                    case ScreenID.HL_ABOUT:
                    case ScreenID.HL_HELP:
                    case ScreenID.LEADERBOARD:
                    case ScreenID.HL_HELP_IPAD:
                    case ScreenID.HL_USAGE_ENABLE:
                        CreateAnimatedEntity(layout.GetEntity("ABOUT"), screen, pair.Key);
                        CreateAnimatedEntity(layout.GetEntity("BG_TEXT"), screen, pair.Key);
                        CreateAnimatedEntity(layout.GetEntity("BTN_BACK"), screen, pair.Key);
                        // The usage-enable screen has no second text page, so ABOUT_PAGE_2 is only
                        // animated on the paged screens.
                        if (pair.Key != ScreenID.HL_USAGE_ENABLE)
                        {
                            CreateAnimatedEntity(layout.GetEntity("ABOUT_PAGE_2"), screen, pair.Key);
                        }                        
                        break;
                }   
            }
        }

        /// <summary>
        /// Starts the entrance or exit animation for the current screen. On transition out it
        /// switches from fading in from the left to fading out to the right.
        /// </summary>
        protected override void InitializeAnimations()
        {
            base.InitializeAnimations();

            ScreenState state       = (ScreenState)GetCurrentScreenState();
            TransitionType transType= TransitionType.FROM_LEFT;
            TransitionFlags transFlags= TransitionFlags.ALPHA_FADEIN;
            bool doCustomCareerLogo = true;
            Layout layout = GetCurrentLayout();

            
            InitializeCommonAnimations(doCustomCareerLogo, state, 0f);

            // Delays are staggered in steps of 0.1 from the base minimum. For example, a base of
            // 0.2 gives 0.2, 0.3, 0.4 and 0.5 for the successive button rows.
            float delay     = GetMinInitialDelay();
            float delay1    = delay + 0.1f;
            float delay2    = delay1 + 0.1f;
            float delay3    = delay2 + 0.1f;

            if (state == ScreenState.SCREENSTATE_TRANSITIONOUT)
            {
                transFlags = TransitionFlags.ALPHA_FADEOUT;
                transType = TransitionType.TO_RIGHT;
            }
            switch (GetCurrentScreen())
            {
                case ScreenID.HELPLEGAL:
                    AnimateEntity(layout.GetEntity("TXT_HELP"), transType, transFlags, delay);
                    AnimateEntity(layout.GetEntity("TXT_ABOUT"), transType, transFlags, delay);
                    AnimateEntity(layout.GetEntity("BTN_ABOUT"), transType, transFlags, delay);
                    AnimateEntity(layout.GetEntity("BTN_HELP"), transType, transFlags, delay);
                    AnimateEntity(layout.GetEntity("BTN_LICENSE"), transType, transFlags, delay1);
                    AnimateEntity(layout.GetEntity("BTN_PRIVACY"), transType, transFlags, delay2);
                    AnimateEntity(layout.GetEntity("BTN_TERMS"), transType, transFlags, delay3);                    
                    
                    AnimateEntity(layout.GetEntity("BG_BTN_1"), transType, transFlags, delay);
                    AnimateEntity(layout.GetEntity("BG_BTN_2"), transType, transFlags, delay1);
                    AnimateEntity(layout.GetEntity("BG_BTN_3"), transType, transFlags, delay2);
                    AnimateEntity(layout.GetEntity("BG_BTN_4"), transType, transFlags, delay3);

                    GetLayout(ScreenID.HELPLEGAL).SetEntityVisible("BG_BTN_5", false);
                    break;

                case ScreenID.HL_ABOUT:
                case ScreenID.HL_HELP:
                case ScreenID.LEADERBOARD:
                case ScreenID.HL_HELP_IPAD:
                case ScreenID.HL_USAGE_ENABLE:
                    AnimateEntity(layout.GetEntity("BG_TEXT"), TransitionType.TRANSITIONTYPE_NONE, transFlags, delay);
                    AnimateEntity(layout.GetEntity("BTN_BACK"), TransitionType.TRANSITIONTYPE_NONE, transFlags, delay);

                    // scroll the rules on screen
                    if (GetCurrentScreen() != ScreenID.HL_USAGE_ENABLE)
                    {
                        Entity entity_ = layout.GetEntity("ABOUT");
                        // Both the start and the target use the entity's current Y anchor offset
                        // with X at 0, so the text fades without moving from its current scroll
                        // position.
                        m_Layouts[GetCurrentScreen()].GetAnimatedEntity(entity_).SetTargetPosition(0.0f, entity_.GetAnchorOffsetY(), 0.0f, entity_.GetAnchorOffsetY(), InterpolationType.INTERP_Smooth);
                        AnimateEntity(entity_, TransitionType.TO_POSITION, transFlags, delay);

                        entity_ = layout.GetEntity("ABOUT_PAGE_2");
                        m_Layouts[GetCurrentScreen()].GetAnimatedEntity(entity_).SetTargetPosition(0.0f, entity_.GetAnchorOffsetY(), 0.0f, entity_.GetAnchorOffsetY(), InterpolationType.INTERP_Smooth);
                        AnimateEntity(entity_, TransitionType.TO_POSITION, transFlags, delay);
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts a text drag only on a paged screen, only when there are at least two pages, and
        /// only when the press falls inside the widened clip region.
        /// </summary>
        protected override void OnPointerPress(PointerPressEvent e)
        {
            if (IsPagedTextScreen())
            {
                if (m_TextPager.GetPageCount() > 1 && m_TextClipRegion.ContainsPoint(e.GetX(), e.GetY()))
                {
                    m_CurrentYPointerPosition = e.GetY();
                    m_DraggingText = true;
                    m_DraggingTextPointerNum = e.GetPointer();
                }
            }
        }

        /// <summary>
        /// Scrolls both text entities with the dragging pointer and moves the pager whenever a full
        /// page height has been crossed. Distances are fractions of screen height, added to ABOUT's
        /// current anchor offset.
        /// </summary>
        protected override void OnPointerMove(PointerMoveEvent e)
        {
            if (m_DraggingText && m_TextPager.GetPageCount() > 1 && e.GetPointer() == m_DraggingTextPointerNum)
            {
                float height = Application.GetApplication().GetM3GView().GetHeight();
                float distance = e.GetY() - m_CurrentYPointerPosition;
                m_CurrentYPointerPosition = e.GetY();

                // Example: with a screen height of 800, a move from y=300 to y=340 gives 40 / 800
                // = 0.05. If ABOUT's offset was -0.10, the new distance is -0.05.
                distance /= height;
                m_IsFirstPageAboveClip = false;
                
                if (IsPagedTextScreen())
                {
                    distance += GetCurrentLayout().GetEntity("ABOUT").GetAnchorOffsetY();

                    // Undoes the page-button end case first, so the pager index again names the
                    // page shown in ABOUT before any drag arithmetic uses it.
                    if (m_LastPageFromButtonPress)
                    {
                        m_TextPager.PreviousPage();
                        GetCurrentLayout().SetMutableText("ABOUT_PAGE_2", m_TextPager.GetPage(m_TextPager.GetCurrentPageIndex() + 1));
                        m_LastPageFromButtonPress = false;
                    }

                    // Scrolling down past the top of ABOUT shows the previous page. One page
                    // height is subtracted so the text stays in the same place on screen. For
                    // example, with a clip height of 400 and a screen height of 800, a distance of
                    // 0.02 becomes -0.48. On the first page, the distance is clamped to 0 instead.
                    if (distance >= 0 && m_TextPager.GetCurrentPageIndex() > 0)
                    {
                        distance -= (m_TextClipRegion.Height / height);

                        if (m_TextPager.GetCurrentPageIndex() > 0)
                        {
                            m_TextPager.PreviousPage();
                            GetCurrentLayout().SetMutableText("ABOUT_PAGE_2", m_TextPager.GetPage(m_TextPager.GetCurrentPageIndex() + 1));
                        }
                    }
                    else if (distance >= 0)
                    {
                        distance = 0;
                    }

                    // A full page scrolled upward advances the pager, but only while another page
                    // exists after the one in ABOUT_PAGE_2. Example: with 4 pages, this happens
                    // only at index 0 or 1.
                    if (distance <= -(m_TextClipRegion.Height / height) && m_TextPager.GetCurrentPageIndex() < m_TextPager.GetPageCount()-2)
                    {
                        distance += (m_TextClipRegion.Height / height);
                        if (m_TextPager.GetCurrentPageIndex() < m_TextPager.GetPageCount() - 1)
                        {
                            m_TextPager.NextPage();
                            GetCurrentLayout().SetMutableText("ABOUT_PAGE_2", m_TextPager.GetPage(m_TextPager.GetCurrentPageIndex() + 1));
                        }
                    }
                    else if (distance <= -(m_TextClipRegion.Height / height) + m_FinalPageWhiteSpaceAnchorOffset && m_TextPager.GetCurrentPageIndex() >= m_TextPager.GetPageCount() - 2)
                    {
                        distance = -(m_TextClipRegion.Height / height) + m_FinalPageWhiteSpaceAnchorOffset;
                        m_EndOfTextDrag = true;
                    }
                    // Any negative offset means ABOUT's current page has scrolled up past the clip
                    // top. The previous-page button relies on this flag.
                    if (distance < 0)
                    {
                        m_IsFirstPageAboveClip = true;
                    }
                    GetCurrentLayout().GetEntity("ABOUT").SetAnchorOffset(0, distance);
                    // ABOUT_PAGE_2 always follows ABOUT at the same distance, plus the offset that
                    // puts it below the clip and the remainder correction used in OnTransitionIn.
                    GetCurrentLayout().GetEntity("ABOUT_PAGE_2").SetAnchorOffset(0, distance - m_TextPager.GetRemainder() / height + m_InitialYAnchorOffsetPage2);
                }
            }
        }

        /// <summary>
        /// Ends the drag only for the pointer that started it. The pointer id is kept for the next
        /// press to overwrite.
        /// </summary>
        protected override void OnPointerRelease(PointerReleaseEvent e)
        {
            if (e.GetPointer() == m_DraggingTextPointerNum)
            {
                m_DraggingText = false;
            }
        }

        /// <summary>
        /// Binds the HELPLEGAL menu buttons to their sub-layouts and measures the text clip region,
        /// then runs the base construction last.
        /// </summary>
        public override void OnConstruction()
        {
            if (ContainsScreen(ScreenID.HELPLEGAL))
            {
                // initialise the HELP screen buttons
                if (GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_ABOUT") != null)
                {
                    // The referenced layout is cloned before the button binds to it and its label
                    // is set. The same steps repeat for each menu button below.
                    GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_ABOUT").CloneReferencedLayout();
                    m_AboutButton.SetSubLayout(GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_ABOUT"));
                    m_AboutButton.SetupDefaultEntities();
                    m_AboutButton.SetDownEntity("BTN_TEXT");
                    m_AboutButton.SetSelected(false);
                    m_AboutButton.SetClickedCallback(new Button.ButtonCallback(OnMyAboutPressed));
                    m_AboutButton.SetSoundEventID(SoundLoader.GetUISoundSelect());
                    GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_ABOUT").GetLayout().SetMutableText("BTN_TEXT", cynovik.TextManager.GetInstance().GetString("UI_ABOUT"));
                }

                if (GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_HELP") != null)
                {
                    GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_HELP").CloneReferencedLayout();
                    m_HelpButton.SetSubLayout(GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_HELP"));
                    m_HelpButton.SetupDefaultEntities();
                    m_HelpButton.SetDownEntity("BTN_TEXT");
                    m_HelpButton.SetSelected(false);
                    m_HelpButton.SetClickedCallback(new Button.ButtonCallback(OnMyHelpPressed));
                    m_HelpButton.SetSoundEventID(SoundLoader.GetUISoundSelect());
                    GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_HELP").GetLayout().SetMutableText("BTN_TEXT", cynovik.TextManager.GetInstance().GetString("UI_HELP"));
                }

                if (GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_LICENSE") != null)
                {
                    GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_LICENSE").CloneReferencedLayout();
                    m_LicensingButton.SetSubLayout(GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_LICENSE"));
                    m_LicensingButton.SetupDefaultEntities();
                    m_LicensingButton.SetDownEntity("BTN_TEXT");
                    m_LicensingButton.SetSelected(false);
                    m_LicensingButton.SetClickedCallback(new Button.ButtonCallback(OnMyLicensingPressed));
                    m_LicensingButton.SetSoundEventID(SoundLoader.GetUISoundSelect());
                    GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_LICENSE").GetLayout().SetMutableText("BTN_TEXT", cynovik.TextManager.GetInstance().GetString("UI_EULA"));
                }
                if (GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_PRIVACY") != null)
                {
                    GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_PRIVACY").CloneReferencedLayout();
                    m_PrivacyButton.SetSubLayout(GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_PRIVACY"));
                    m_PrivacyButton.SetupDefaultEntities();
                    m_PrivacyButton.SetDownEntity("BTN_TEXT");
                    m_PrivacyButton.SetSelected(false);
                    m_PrivacyButton.SetClickedCallback(new Button.ButtonCallback(OnMyPrivacyPressed));
                    m_PrivacyButton.SetSoundEventID(SoundLoader.GetUISoundSelect());
                    GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_PRIVACY").GetLayout().SetMutableText("BTN_TEXT", cynovik.TextManager.GetInstance().GetString("UI_PRIVACY"));
                }

                if (GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_TERMS") != null)
                {
                    GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_TERMS").CloneReferencedLayout();
                    m_TermsButton.SetSubLayout(GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_TERMS"));
                    m_TermsButton.SetupDefaultEntities();
                    m_TermsButton.SetDownEntity("BTN_TEXT");
                    m_TermsButton.SetSelected(false);
                    m_TermsButton.SetClickedCallback(new Button.ButtonCallback(OnMyTermsPressed));
                    m_TermsButton.SetSoundEventID(SoundLoader.GetUISoundSelect());
                    GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_TERMS").GetLayout().SetMutableText("BTN_TEXT", cynovik.TextManager.GetInstance().GetString("UI_TERMSOFSERVICE"));
                }

                if (GetLayout(ScreenID.HELPLEGAL).GetSubLayout("BTN_USAGE") != null)
                {
                    // The usage button is hidden whenever its sub-layout exists, and it is never
                    // bound to a callback here.
                    GetLayout(ScreenID.HELPLEGAL).SetEntityVisible("BTN_USAGE", false);
                }
            }

            float width = Application.GetApplication().GetM3GView().GetWidth();
            float height = Application.GetApplication().GetM3GView().GetHeight();

            if (ContainsScreen(ScreenID.HL_ABOUT))
            {
                // The clip is measured from HL_ABOUT if that screen is present, otherwise from
                // LEADERBOARD. The help screens rely on whichever of these was measured.
                m_TextClipRegion = GetLayout(ScreenID.HL_ABOUT).GetEntityRect("ABOUT", 0, 0, width, height);
                // Moving the left edge 4 pixels left and adding 4 to the width extends the
                // rectangle leftwards while keeping its right edge in place.
                m_TextClipRegion.Left -= 4;
                m_TextClipRegion.Width += 4;
                
                GetLayout(ScreenID.HL_ABOUT).GetEntity("ABOUT").SetClipRegion(new ClipRectangle(m_TextClipRegion));
                GetLayout(ScreenID.HL_ABOUT).GetEntity("ABOUT_PAGE_2").SetClipRegion(new ClipRectangle(m_TextClipRegion));

                FloatRectangle page2Rect = GetLayout(ScreenID.HL_ABOUT).GetEntityRect("ABOUT_PAGE_2", 0, 0, width, height);
                // The bottom of the clip minus page 2's top, as a fraction of screen height.
                // Example: a clip top of 100, a clip height of 400 and a page 2 top of 120 at
                // height 800 give (500 - 120) / 800 = 0.475.
                m_InitialYAnchorOffsetPage2 = ((m_TextClipRegion.Top + m_TextClipRegion.Height) - page2Rect.Top) / height;
            }
            else if (ContainsScreen(ScreenID.LEADERBOARD))
            {
                m_TextClipRegion = GetLayout(ScreenID.LEADERBOARD).GetEntityRect("ABOUT", 0, 0, width, height);
                m_TextClipRegion.Left -= 4;
                m_TextClipRegion.Width += 4;

                GetLayout(ScreenID.LEADERBOARD).GetEntity("ABOUT").SetClipRegion(new ClipRectangle(m_TextClipRegion));
                GetLayout(ScreenID.LEADERBOARD).GetEntity("ABOUT_PAGE_2").SetClipRegion(new ClipRectangle(m_TextClipRegion));
                FloatRectangle page2Rect = GetLayout(ScreenID.LEADERBOARD).GetEntityRect("ABOUT_PAGE_2", 0, 0, width, height);
                m_InitialYAnchorOffsetPage2 = ((m_TextClipRegion.Top + m_TextClipRegion.Height) - page2Rect.Top) / height;
            }
            
            base.OnConstruction();
        }

        /// <summary>
        /// The base unlock check is skipped on the LEADERBOARD screen and runs normally on all
        /// others.
        /// </summary>
        protected override void UpdateCheckUnlocks()
        {
            // Don't do this on the Leaderboard screen.
            if (GetCurrentScreen() != ScreenID.LEADERBOARD)
            {
                base.UpdateCheckUnlocks();
            }
        }

        /// <summary>
        /// Adds the back, page-up and page-down buttons for the About and LEADERBOARD screens. Page
        /// up and page down route to the same handlers on every paged screen.
        /// </summary>
        void InitialiseCallbacksPt1(String uiSoundBack, String uiSoundNavi)
        {
            if (ContainsScreen(ScreenID.HL_ABOUT))
            {
                AddButton(new LayoutButton(GetLayout(ScreenID.HL_ABOUT), "BTN_BACK", new LayoutButtonTapCallback(OnBackPressed), uiSoundBack));
                AddButton(new LayoutButton(GetLayout(ScreenID.HL_ABOUT), "HLP_UP", new LayoutButtonTapCallback(OnPrevPagePressed), uiSoundNavi));
                AddButton(new LayoutButton(GetLayout(ScreenID.HL_ABOUT), "HLP_DOWN", new LayoutButtonTapCallback(OnNextPagePressed), uiSoundNavi));
            }

            if (ContainsScreen(ScreenID.LEADERBOARD))
            {
                AddButton(new LayoutButton(GetLayout(ScreenID.LEADERBOARD), "BTN_BACK", new LayoutButtonTapCallback(OnBackPressed), uiSoundBack));
                AddButton(new LayoutButton(GetLayout(ScreenID.LEADERBOARD), "HLP_UP", new LayoutButtonTapCallback(OnPrevPagePressed), uiSoundNavi));
                AddButton(new LayoutButton(GetLayout(ScreenID.LEADERBOARD), "HLP_DOWN", new LayoutButtonTapCallback(OnNextPagePressed), uiSoundNavi));
            }
        }

        /// <summary>
        /// Does the same for the two help screens. The usage-enable screen gets only a back button
        /// because it has no paged text.
        /// </summary>
        void InitialiseCallbacksPt2(String uiSoundBack, String uiSoundNavi)
        {
            if (ContainsScreen(ScreenID.HL_HELP))
            {
                AddButton(new LayoutButton(GetLayout(ScreenID.HL_HELP), "BTN_BACK", new LayoutButtonTapCallback(OnBackPressed), uiSoundBack));
                AddButton(new LayoutButton(GetLayout(ScreenID.HL_HELP), "HLP_UP", new LayoutButtonTapCallback(OnPrevPagePressed), uiSoundNavi));
                AddButton(new LayoutButton(GetLayout(ScreenID.HL_HELP), "HLP_DOWN", new LayoutButtonTapCallback(OnNextPagePressed), uiSoundNavi));
            }
            
            if (ContainsScreen(ScreenID.HL_HELP_IPAD))
            {
                AddButton(new LayoutButton(GetLayout(ScreenID.HL_HELP_IPAD), "BTN_BACK", new LayoutButtonTapCallback(OnBackPressed), uiSoundBack));
                AddButton(new LayoutButton(GetLayout(ScreenID.HL_HELP_IPAD), "HLP_UP", new LayoutButtonTapCallback(OnPrevPagePressed), uiSoundNavi));
                AddButton(new LayoutButton(GetLayout(ScreenID.HL_HELP_IPAD), "HLP_DOWN", new LayoutButtonTapCallback(OnNextPagePressed), uiSoundNavi));
            }

            if (ContainsScreen(ScreenID.HL_USAGE_ENABLE))
            {
                AddButton(new LayoutButton(GetLayout(ScreenID.HL_USAGE_ENABLE), "BTN_BACK", new LayoutButtonTapCallback(OnBackPressed), uiSoundBack));
            }
        }

        // callbacks      

        bool OnBackPressed()
        {
            TransitionToScreen(GetBackButtonScreen());

            return true;
        }

        bool OnHomePressed()
        {
            TransitionToScreen(ScreenID.MENU_MAIN);

            return true;
        }

        /// <summary>
        /// Each OnMy wrapper matches the button's void callback type and discards the bool returned
        /// by the handler it calls.
        /// </summary>
        void OnMyAboutPressed()
        {
            OnAboutPressed();
        }

        private bool OnAboutPressed()
        {
            TransitionToScreen(ScreenID.HL_ABOUT);
            return true;
        }

        void OnMyHelpPressed()
        {
            OnHelpPressed();
        }

        private bool OnHelpPressed()
        {
            // transit to help screen
            TransitionToScreen(ScreenID.HL_HELP);
            return true;   
        }

        void OnMyLicensingPressed()
        {
            OnLicensingPressed();
        }

        /// <summary>
        /// Reads the locale option, builds the EULA address for that locale, and opens it with the
        /// system browser task. The Uri constructor throws if the returned string is not a valid
        /// URI.
        /// </summary>
        private bool OnLicensingPressed()
        {
            LocaleUtilities.Locale loc = (LocaleUtilities.Locale)Application.GetApplication().GetOptions().locale.GetValue();

            Microsoft.Phone.Tasks.WebBrowserTask wbt = new Microsoft.Phone.Tasks.WebBrowserTask();
            wbt.Uri = new Uri(LocaleUtilities.GetEULAURL(loc));
            wbt.Show();            

            return true;
        }

        void OnMyPrivacyPressed()
        {
            OnPrivacyPressed();
        }

        private bool OnPrivacyPressed()
        {
            LocaleUtilities.Locale loc = (LocaleUtilities.Locale)Application.GetApplication().GetOptions().locale.GetValue();

            Microsoft.Phone.Tasks.WebBrowserTask wbt = new Microsoft.Phone.Tasks.WebBrowserTask();
            wbt.Uri = new Uri(LocaleUtilities.GetPrivacyPolicyURL(loc));
            wbt.Show();

            return true;
        }

        void OnMyTermsPressed()
        {
            OnTermsPressed();
        }

        private bool OnTermsPressed()
        {
            LocaleUtilities.Locale loc = (LocaleUtilities.Locale)Application.GetApplication().GetOptions().locale.GetValue();

            Microsoft.Phone.Tasks.WebBrowserTask wbt = new Microsoft.Phone.Tasks.WebBrowserTask();
            wbt.Uri = new Uri(LocaleUtilities.GetTermsOfServiceURL(loc));
            wbt.Show();

            return true;
        }

        void OnMyUsagePressed()
        {
            OnUsagePressed();
        }

        /// <summary>
        /// Sends the usage-policy event only while logging is enabled, then opens the usage-enable
        /// screen either way.
        /// </summary>
        private bool OnUsagePressed()
        {
            if (!IPSP.GetIPSP().GetLoggingDisabled())
            {
                IPSP.GetIPSP().LogEAServer(GameplayEvents.EA_HELP_USAGEPOLICY);
            }
            TransitionToScreen(ScreenID.HL_USAGE_ENABLE);
            return true;
        }

        /// <summary>
        /// Moves back one page and realigns both entities with ABOUT's top at offset 0. If the last
        /// drag left ABOUT scrolled up, it stays on the current page and redraws it at the top
        /// instead.
        /// </summary>
        private bool OnPrevPagePressed()
        {
            if (IsPagedTextScreen())
            {
                float height = Application.GetApplication().GetM3GView().GetHeight();

                if (!m_IsFirstPageAboveClip)
                {
                    m_TextPager.PreviousPage();
                }
                else
                {
                    GetCurrentLayout().SetMutableText("ABOUT", m_TextPager.GetPage(m_TextPager.GetCurrentPageIndex()));    
                }

                m_EndOfTextDrag = false;
                m_IsFirstPageAboveClip = false;

                // Only repositions when there are two or more pages. With a single page the method
                // returns false and nothing moves.
                if (m_TextPager.GetPageCount() >= 2)
                {
                    float distance = 0;

                    // If this is the last page, correct it so that
                    // the bottom point is aligned correctly.
                    if (m_TextPager.GetCurrentPageIndex() == m_TextPager.GetPageCount() - 1)
                    {
                        // On the last page, ABOUT shows the page before it and ABOUT_PAGE_2 shows
                        // the last page. Both are scrolled up by one clip height less the final
                        // blank space, which matches the position where the drag clamp stops.
                        distance = ((-(m_TextClipRegion.Height / height)) + 0.001f + m_FinalPageWhiteSpaceAnchorOffset);
                        GetCurrentLayout().SetMutableText("ABOUT", m_TextPager.GetPage(m_TextPager.GetCurrentPageIndex() - 1));
                        GetCurrentLayout().SetMutableText("ABOUT_PAGE_2", m_TextPager.GetPage(m_TextPager.GetCurrentPageIndex()));
                        // Recording this lets the next drag step the pager back to the page that
                        // ABOUT actually shows.
                        m_LastPageFromButtonPress = true;
                    }
                    else
                    {
                        GetCurrentLayout().SetMutableText("ABOUT_PAGE_2", m_TextPager.GetPage(m_TextPager.GetCurrentPageIndex() + 1));
                        m_LastPageFromButtonPress = false;
                    }
                    
                    GetCurrentLayout().GetEntity("ABOUT").SetAnchorOffset(0, distance);
                    GetCurrentLayout().GetEntity("ABOUT_PAGE_2").SetAnchorOffset(0, distance - m_TextPager.GetRemainder() / height + m_InitialYAnchorOffsetPage2);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Advances one page, or two when the last drag stopped at the text's end, then resets the
        /// drag flags and places the text at the top of the new page.
        /// </summary>
        private bool OnNextPagePressed()
        {
            if (IsPagedTextScreen())
            {
                float height = Application.GetApplication().GetM3GView().GetHeight();
                
                m_TextPager.NextPage();

                if (m_EndOfTextDrag)
                {
                    m_TextPager.NextPage();
                }

                m_EndOfTextDrag = false;
                m_IsFirstPageAboveClip = false;

                if (m_TextPager.GetPageCount() >= 2)
                {
                    float distance = 0;

                    // If this is the last page, correct it so that
                    // the bottom point is aligned correctly.
                    if (m_TextPager.GetCurrentPageIndex() == m_TextPager.GetPageCount() - 1)
                    {
                        // The last-page scroll uses GetHeightOfText, which is the clip height less
                        // the pager remainder. The previous-page button uses the full clip height
                        // instead.
                        distance = (-(GetHeightOfText()) + 0.001f + m_FinalPageWhiteSpaceAnchorOffset);
                        GetCurrentLayout().SetMutableText("ABOUT", m_TextPager.GetPage(m_TextPager.GetCurrentPageIndex() - 1));
                        GetCurrentLayout().SetMutableText("ABOUT_PAGE_2", m_TextPager.GetPage(m_TextPager.GetCurrentPageIndex()));
                        m_LastPageFromButtonPress = true;
                    }
                    else
                    {
                        GetCurrentLayout().SetMutableText("ABOUT_PAGE_2", m_TextPager.GetPage(m_TextPager.GetCurrentPageIndex() + 1));
                        m_LastPageFromButtonPress = false;
                    }
                    
                    GetCurrentLayout().GetEntity("ABOUT").SetAnchorOffset(0, distance);
                    GetCurrentLayout().GetEntity("ABOUT_PAGE_2").SetAnchorOffset(0, distance - m_TextPager.GetRemainder() / height + m_InitialYAnchorOffsetPage2);
                    return true;
                }
            }
            return false;
        }

        void OnMyUsageSharingPressed()
        {
            OnUsageSharingPressed();
        }

        /// <summary>
        /// Flips the shared logging-disabled flag and returns to the back-button screen.
        /// </summary>
        private bool OnUsageSharingPressed()
        {
            // toggle logging events
            IPSP ipspGameplay = IPSP.GetIPSP();
            ipspGameplay.SetLoggingDisabled(!ipspGameplay.GetLoggingDisabled());
            TransitionToScreen(GetBackButtonScreen());

            return true;
        }

        static string GetVersionNumber()
        {
            // Using reflection to avoid updating version number in 2 places
            System.Reflection.Assembly Asm = System.Reflection.Assembly.GetExecutingAssembly();
            string[] SplitVersion = Asm.FullName.Split(',');
            string NiceVersion = SplitVersion[1].Split('=')[1];
            // Drop the last section of the version number
            int lastDot = NiceVersion.LastIndexOf(".");
            if (lastDot > 0) NiceVersion = NiceVersion.Substring(0, lastDot);
            return NiceVersion;
        }
        /// <summary>
        /// Builds the About text from three fixed strings and a version line on separate lines,
        /// then binds the pager to ABOUT at full screen size. The pager must be bound before the
        /// text is set so that pages are sized to that entity.
        /// </summary>
        void InitialiseAboutText()
        {
            float width = Application.GetApplication().GetM3GView().GetWidth();
            float height = Application.GetApplication().GetM3GView().GetHeight();

            UpdateTitle("UI_ABOUT");

            String versionText = Format_.Format(cynovik.TextManager.GetInstance().GetString("UI_ABOUTTEXT_4"), GetVersionNumber());

            String fullText = Format_.Format("{0}\n{1}\n{2}\n{3}", cynovik.TextManager.GetInstance().GetString("UI_ABOUTTEXT_1"), cynovik.TextManager.GetInstance().GetString("UI_ABOUTTEXT_2"),
                                                                     cynovik.TextManager.GetInstance().GetString("UI_ABOUTTEXT_3"), versionText);
            m_TextPager.SetTextEntity(GetCurrentLayout(), "ABOUT", 0, 0, width, height);
            m_TextPager.SetText(fullText);
        }

        /// <summary>
        /// LEADERBOARD counts as a paged text screen alongside the About and help screens.
        /// HL_USAGE_ENABLE does not.
        /// </summary>
        bool IsPagedTextScreen()
        {
            int currentScreen = GetCurrentScreen();
            return (currentScreen == ScreenID.HL_ABOUT       ||
                    currentScreen == ScreenID.HL_HELP        ||
                    currentScreen == ScreenID.HL_HELP_IPAD   ||
                    currentScreen == ScreenID.LEADERBOARD);
        }

        void OnWifi3gConnectionNotFound()
        {
        }

        /// <summary>
        /// Example: a clip height of 400, a remainder of 40 and a screen height of 800 give (400 -
        /// 40) / 800 = 0.45.
        /// </summary>
        float GetHeightOfText()
        {
            float height = Application.GetApplication().GetM3GView().GetHeight();

            return (m_TextClipRegion.Height - m_TextPager.GetRemainder()) / height;
        }
        
        /// <summary>
        /// Shows a dialog with the no-internet string. Its confirm callback does nothing of its
        /// own.
        /// </summary>
        void ShowNoInternetDialog()
        {
            DialogOptions options = new DialogOptions(cynovik.TextManager.GetInstance().GetString("UI_NO_INTERNET"));
            options.SetConfirmCallback(new DialogCallback(OnWifi3gConnectionNotFound));

            TransitionToDialog(options);
        }
    }
}
