/*
 * Runs the career selection screens: the cop-or-racer choice, the cop-only select screen, and the
 * leaderboard cop-or-racer choice. CreateAnimations wraps each screen's entities once, and
 * InitializeInputCallbacksOnLayouts attaches the disc, back and OK buttons. On transition in,
 * OnTransitionIn recolours entities and, through InitialiseCareerSelect or
 * InitialiseCopCareerSelect, fills rank and bounty text and sets target fractions for the two
 * rank-bar interpolators. Every frame, OnLayoutUpdate spins the disc layers from one shared angle,
 * and UpdateCurrentScreen pulses the OK glow, eases the bars and moves the screen state from
 * TRANSITIONIN to TRANSITIONED, or hands off after TRANSITIONOUT. The disc and button handlers
 * store the chosen career, clear the first-play flag and pick the next screen.
 */
using System.Collections.Generic;
using cynovik;
using cynovik.app;
using cynovik.ipsp;
using cynovik.layout;
using cynovik.math;
using sydaro.event_.description;
using sydaro.gamedata;
using sydaro.gamedata.CareerType;
using sydaro.mainmenu;
using sydaro.sound;
using sydaro.tips;
using tallavo;

namespace sydaro.ui
{
    /// <summary>
    /// One instance serves several Screen values; m_Layouts holds a container per screen, and most
    /// methods branch on GetCurrentScreen or the dictionary key.
    /// </summary>
    public class CareerLayoutLayer : LayoutLayer
    {
        /// <summary>
        /// Shared base rotation in radians, swept linearly from 0 to -360 degrees over a duration
        /// of 30000 and restarted whenever it finishes. Every disc layer reads it, scaled by one of
        /// the multipliers below.
        /// </summary>
        private InterpolatorFloat m_DiscAngle;
        /// <summary>
        /// The stars layer turns five times as fast as the disc background, so it makes five full
        /// turns for each background turn (-360 x 5 = -1800 degrees per sweep).
        /// </summary>
        private float m_DiscStarsMultiplier;
        /// <summary>
        /// The numbers layer on the racer disc makes three full turns for each background turn.
        /// </summary>
        private float m_DiscNumbersMultiplier;
        /// <summary>
        /// Only the constructor clears this, and only UpdateCurrentScreen sets it: once, during the
        /// first-play flow on the cop select screen. InitializeAnimations reads it to choose where
        /// the cop description slides.
        /// </summary>
        private bool m_FirstPlayTipVisible;
        /// <summary>
        /// Eased fill fraction of the cop rank bar, from 0 to 1. InitialiseCareerSelect and
        /// InitialiseCopCareerSelect set its target; UpdateCurrentScreen advances it and pushes it
        /// into BAR_COP.
        /// </summary>
        private InterpolatorFloat m_CopRankBarValue;
        /// <summary>
        /// Racer counterpart of m_CopRankBarValue. Only InitialiseCareerSelect gives it a target.
        /// </summary>
        private InterpolatorFloat m_RacerRankBarValue;
        private RadialMenu m_RadialMenu = new RadialMenu();

        /// <summary>
        /// Drives the alpha of the OK button's white glow. The constructor gives it keyframes, and
        /// UpdateCurrentScreen replays it whenever it finishes.
        /// </summary>
        private KeyframeTrack m_AlphaFlashTrack = new KeyframeTrack(0.0f);

        /// <summary>
        /// The disc angle and both rank bars start at 0. The disc multipliers are fixed here and no
        /// other code in the class changes them.
        /// </summary>
        public CareerLayoutLayer(int initialScreen)
            : base(initialScreen)
        {
            m_RadialMenu = new RadialMenu();

            // Starts at 0, so OnLayoutUpdate gives it a full sweep through Reset once the
            // interpolator reports itself finished.
            m_DiscAngle = new InterpolatorFloat(0.0f);
            m_DiscStarsMultiplier = 5.0f;
            m_DiscNumbersMultiplier = 3.0f;

            m_CopRankBarValue = new InterpolatorFloat(0.0f);
            m_RacerRankBarValue = new InterpolatorFloat(0.0f);

            m_FirstPlayTipVisible = false;

            // A triangle wave: alpha 0 at time 0, 1 at 500 and back to 0 at 1000, linear between.
            // At time 250 the value is 0.5, which UpdateCurrentScreen turns into a glow alpha of
            // 127.
            m_AlphaFlashTrack = new KeyframeTrack(0.0f);
            m_AlphaFlashTrack.AddKeyframe(0, 0.0f, InterpolationType.INTERP_Linear);
            m_AlphaFlashTrack.AddKeyframe(500, 1.0f, InterpolationType.INTERP_Linear);
            m_AlphaFlashTrack.AddKeyframe(1000, 0.0f, InterpolationType.INTERP_Linear);
            // Started here so the first frame already has a running track. After this,
            // UpdateCurrentScreen keeps it looping.
            m_AlphaFlashTrack.Play();
        }

        // this fn defines what to do with events
        public override bool OnLayoutEvent(Event event_)
        {
            // call base class event handler first!
            base.OnLayoutEvent(event_);

            // Returns false whatever the base handler returned.
            return false;
        }

        // this fn defines what to do overall in terms of updating
        public override bool OnLayoutUpdate(Timestep timestep)
        {
            // The base update runs first, then the disc layers are re-angled on top of it.
            base.OnLayoutUpdate(timestep);

            // Restarting at 0 after reaching -360 degrees is seamless, because both angles give
            // the same orientation. The result is an endless constant-speed spin.
            if (m_DiscAngle.IsFinished())
            {
                m_DiscAngle.Reset(0.0f, math.radians(-360.0f), 30000, InterpolationType.INTERP_Linear);
            }
            // Advance after any restart, so the value read below is this frame's angle.
            m_DiscAngle.OnUpdate(timestep);

            // Not every screen this layer serves has DISC_COP or DISC_RACER, so each sub-layout
            // lookup below is null-checked before use.
            Screen screen = (Screen)GetCurrentScreen();
            Layout canvas = GetLayout((int)screen);

            AnimatedEntity animatedEntity = null;
            // Cop disc: the stars layer gets the scaled angle, and the background gets the base
            // angle.
            SubLayout subLayout = canvas.GetSubLayout("DISC_COP");
            if (subLayout != null)
            {
                Layout layout = subLayout.GetLayout();

                // The animated wrapper for an entity is looked up in the current screen's
                // container. A null result only means no wrapper exists for that entity, and the
                // layer is then left unrotated.
                animatedEntity = m_Layouts[GetCurrentScreen()].GetAnimatedEntity(layout.GetEntity("DISC_STARS"));
                if (animatedEntity != null)
                {
                    animatedEntity.SetAngle(m_DiscAngle.GetValue() * m_DiscStarsMultiplier);
                }

                animatedEntity = m_Layouts[GetCurrentScreen()].GetAnimatedEntity(layout.GetEntity("DISC_BG"));
                if (animatedEntity != null)
                {
                    animatedEntity.SetAngle(m_DiscAngle.GetValue());
                }
            }

            // Racer disc: the numbers layer gets three times the angle, and the background turns
            // at the base rate like the cop disc background.
            subLayout = canvas.GetSubLayout("DISC_RACER");
            if (subLayout != null)
            {
                Layout layout = subLayout.GetLayout();

                animatedEntity = m_Layouts[GetCurrentScreen()].GetAnimatedEntity(layout.GetEntity("DISC_NUMBERS"));
                if (animatedEntity != null)
                {
                    animatedEntity.SetAngle(m_DiscAngle.GetValue() * m_DiscNumbersMultiplier);
                }

                animatedEntity = m_Layouts[GetCurrentScreen()].GetAnimatedEntity(layout.GetEntity("DISC_BG"));
                if (animatedEntity != null)
                {
                    animatedEntity.SetAngle(m_DiscAngle.GetValue());
                }
            }

            // Returns false whatever the base update returned.
            return false;
        }

        // this fn defines what to draw
        public override void OnDraw(SpriteGraphics sg)
        {
            // Draws nothing beyond what the base layer draws.
            base.OnDraw(sg);
        }

        // this fn defines what to do whenever transitioning in to the layout
        protected override void OnTransitionIn()
        {
            // Base transition handling runs first. The screen-specific setup after it assumes
            // GetCurrentLayout already refers to the incoming screen.
            base.OnTransitionIn();

            switch ((Screen)GetCurrentScreen())
            {
            // Career choice screen. In trial mode the title key is UI_PLAY_LITE instead of
            // UI_TITLE_CAREER.
            case Screen.SCREEN_CAREER_SELECT:
                if (SYDARO.TrialMode)
                {
                    UpdateTitle("UI_PLAY_LITE");
                }
                else
                {
                    UpdateTitle("UI_TITLE_CAREER");
                }
                // The racer bar and its background are cloned from their referenced layout and
                // then recoloured with the factory's racer UI colour. The cop bars keep the
                // colours defined in the layout.
                SubLayout subLayoutBar_rac = GetCurrentLayout().GetSubLayout("BAR_RACER");
                if (subLayoutBar_rac != null)
                {
                    subLayoutBar_rac.CloneReferencedLayout();
                    subLayoutBar_rac.GetLayout().SetColoredEntityColors(LayoutLayerFactory.GetInstance().GetRacerUIEntityColour(), 1);
                }
                SubLayout subLayoutBar_racBG = GetCurrentLayout().GetSubLayout("BAR_RACER_BG");
                if (subLayoutBar_racBG != null)
                {
                    subLayoutBar_racBG.CloneReferencedLayout();
                    subLayoutBar_racBG.GetLayout().SetColoredEntityColors(LayoutLayerFactory.GetInstance().GetRacerUIEntityColour(), 1);
                }
                // Racer rank and bounty strings get the same racer colour, so the racer side of
                // the screen shares one tint.
                GetCurrentLayout().SetColoredEntityColor("STRING_RANK_RACER", LayoutLayerFactory.GetInstance().GetRacerUIEntityColour());
                GetCurrentLayout().SetColoredEntityColor("STRING_BOUNTY_TO_NEXT_RACER", LayoutLayerFactory.GetInstance().GetRacerUIEntityColour());

                // Fills the rank text and bar targets. This must come after the recolouring above,
                // because it also sets entity visibility and back-button state.
                InitialiseCareerSelect();
                break;
            // The cop-only screen just sets the title and loads the cop rank data.
            case Screen.SCREEN_CAREER_COP_SELECT:
                UpdateTitle("UI_TITLE_CAREER");
                InitialiseCopCareerSelect();
                break;
            // The leaderboard choice screen reuses the career-select entity names. It tints the
            // racer bars the same way but hides the rank and bounty strings and bar backgrounds,
            // and always shows the back button.
            case Screen.SCREEN_LB_SELECT_COP_OR_RACER:
                UpdateTitle("UI_LEADERBOARDS");
                SubLayout subLayoutBar_racLB = GetCurrentLayout().GetSubLayout("BAR_RACER");
                if (subLayoutBar_racLB != null)
                {
                    subLayoutBar_racLB.CloneReferencedLayout();
                    subLayoutBar_racLB.GetLayout().SetColoredEntityColors(LayoutLayerFactory.GetInstance().GetRacerUIEntityColour(), 1);
                }
                SubLayout subLayoutBar_racBGLB = GetCurrentLayout().GetSubLayout("BAR_RACER_BG");
                if (subLayoutBar_racBGLB != null)
                {
                    subLayoutBar_racBGLB.CloneReferencedLayout();
                    subLayoutBar_racBGLB.GetLayout().SetColoredEntityColors(LayoutLayerFactory.GetInstance().GetRacerUIEntityColour(), 1);
                }
                GetCurrentLayout().SetEntityVisible("STRING_RANK_RACER", false);
                GetCurrentLayout().SetEntityVisible("STRING_BOUNTY_TO_NEXT_RACER", false);
                GetCurrentLayout().SetEntityVisible("STRING_RANK_COP", false);
                GetCurrentLayout().SetEntityVisible("STRING_BOUNTY_TO_NEXT_COP", false);
                GetCurrentLayout().SetEntityVisible("BAR_COP_BG", false);
                GetCurrentLayout().SetEntityVisible("BAR_RACER_BG", false);
                GetCurrentLayout().SetEntityVisible("UI_BUTTON_BACK", true);
                break;
            }
        }

        // this fn defines what to do whenever transitioning out of the layout
        protected override void OnTransitionOut()
        {
            base.OnTransitionOut();
        }

        // this fn defines what to do whenever buttons are needed on the layout
        protected override void InitializeInputCallbacksOnLayouts()
        {
            // Buttons are attached for two screens: the career choice and the cop select screen.
            // The three radial-menu icons are also registered. The leaderboard screen gets no
            // buttons here.
            Layout canvas = GetLayout((int)Screen.SCREEN_CAREER_SELECT);

            // The back button lives inside a UI_BUTTON_BACK sub-layout. That sub-layout is cloned
            // before its inner layout is fetched, so the button is bound to the layout GetLayout
            // returns after the clone.
            SubLayout subLayout = canvas.GetSubLayout("UI_BUTTON_BACK");
            if (subLayout != null)
            {
                subLayout.CloneReferencedLayout();

                Layout layout = subLayout.GetLayout();

                if (layout != null && canvas != null)
                {
                    // During the first-play flow no back button is registered, except when the
                    // current screen is SCREEN_CAREER_PLAY. This matches InitialiseCareerSelect
                    // hiding UI_BUTTON_BACK in the same case.
                    if (!Application.GetApplication().GetOptions().firstPlayFlow || GetCurrentScreen() == (int)Screen.SCREEN_CAREER_PLAY)
                    {
                        AddButton(new LayoutButton(layout, "BTN_BACK", OnBackPressed, SoundLoader.GetUISoundBack()));
                    }

                    // The two discs are themselves buttons on the canvas. Each has its own sound
                    // path and leads to the matching career handler.
                    AddButton(new LayoutButton(canvas, "DISC_COP", OnCopCareerPressed, "ui/unique/select_career/cop"));
                    AddButton(new LayoutButton(canvas, "DISC_RACER", OnRacerCareerPressed, "ui/unique/select_career/racer"));
                }
            }

            // Cop select screen: the canvas variable is reused for that screen's layout.
            canvas = GetLayout((int)Screen.SCREEN_CAREER_COP_SELECT);

            subLayout = canvas.GetSubLayout("UI_BUTTON_BACK");
            if (subLayout != null)
            {
                // Here the first-play check comes before the clone, so during the first-play flow
                // the back sub-layout is neither cloned nor bound.
                if (!Application.GetApplication().GetOptions().firstPlayFlow || GetCurrentScreen() == (int)Screen.SCREEN_CAREER_PLAY)
                {
                    subLayout.CloneReferencedLayout();

                    Layout layout = subLayout.GetLayout();

                    if (layout != null && canvas != null)
                    {
                        AddButton(new LayoutButton(layout, "BTN_BACK", OnBackPressed, SoundLoader.GetUISoundBack()));
                    }
                }
            }

            // The OK button calls the same handler as the cop disc. Confirming on the cop select
            // screen therefore behaves exactly like picking the cop career.
            subLayout = canvas.GetSubLayout("UI_BUTTON_OK");
            if (subLayout != null)
            {
                subLayout.CloneReferencedLayout();

                Layout layout = subLayout.GetLayout();

                if (layout != null && canvas != null)
                {
                    AddButton(new LayoutButton(layout, "BTN_OK", OnCopCareerPressed, "ui/unique/select_career/cop"));
                }
            }

            // Radial icons come from the shared UI_RADIAL_BUTTON layout rather than a screen
            // layout. They are registered only if that layout exists, with an empty sound string.
            Layout radialMenuLayout = LayoutData.GetInstance().GetLayout("UI_RADIAL_BUTTON");
            if (radialMenuLayout != null)
            {
                AddButton(new LayoutButton(radialMenuLayout.GetImageRegion("ICON_STATS"), OnStatsPressed, ""));
                AddButton(new LayoutButton(radialMenuLayout.GetImageRegion("ICON_CAR_SELECT"), OnCarSelectPressed, ""));
                AddButton(new LayoutButton(radialMenuLayout.GetImageRegion("ICON_EVENT_SELECT"), OnEventSelectPressed, ""));
            }
        }

        // this fn defines what to do whenever animations are needed on the layout
        protected override void CreateAnimations()
        {
            // Builds animated wrappers for the entities of every screen in m_Layouts. The
            // Screen-typed key decides which entities are wrapped, and keys not listed in the
            // switch get nothing. AnimateEntity and GetAnimatedEntity elsewhere only work on
            // entities wrapped here.
            base.CreateAnimations();

            // Each wrapper gets the full view rectangle as its bounds, so transitions such as
            // FROM_RIGHT are measured against the whole screen.
            float screenWidth = Application.GetApplication().GetM3GView().GetWidth();
            float screenHeight = Application.GetApplication().GetM3GView().GetHeight();

            FloatRectangle screenRect = new FloatRectangle(0.0f, 0.0f, screenWidth, screenHeight);

            foreach (KeyValuePair<int, LayoutContainer> pair in m_Layouts)
            {
                Layout layout = pair.Value.GetLayout();

                switch ((Screen)pair.Key)
                {
                case Screen.SCREEN_CAREER_SELECT:
                    // The cop disc and its inner UI_DISC_BG are cloned before their inner entities
                    // are wrapped. The wrappers therefore belong to the layout that GetLayout
                    // returns later, which is the one OnLayoutUpdate queries when it rotates
                    // DISC_STARS and DISC_BG.
                    SubLayout subLayoutDisc_cop = layout.GetSubLayout("DISC_COP");
                    subLayoutDisc_cop.CloneReferencedLayout();
                    subLayoutDisc_cop.GetLayout().GetSubLayout("UI_DISC_BG").CloneReferencedLayout();

                    // Titles, rank strings, bounty strings and bars for both careers are wrapped
                    // so InitializeAnimations can slide them in and out.
                    CreateAnimatedEntity(layout.GetEntity("STRING_COP"), screenRect, pair.Key);
                    CreateAnimatedEntity(layout.GetEntity("STRING_RACER"), screenRect, pair.Key);

                    CreateAnimatedEntity(layout.GetEntity("STRING_RANK_COP"), screenRect, pair.Key);
                    CreateAnimatedEntity(layout.GetEntity("STRING_RANK_RACER"), screenRect, pair.Key);

                    CreateAnimatedEntity(layout.GetEntity("STRING_BOUNTY_TO_NEXT_COP"), screenRect, pair.Key);
                    CreateAnimatedEntity(layout.GetEntity("STRING_BOUNTY_TO_NEXT_RACER"), screenRect, pair.Key);

                    CreateAnimatedEntity(layout.GetEntity("BAR_COP_BG"), screenRect, pair.Key);
                    CreateAnimatedEntity(layout.GetEntity("BAR_RACER_BG"), screenRect, pair.Key);
                    CreateAnimatedEntity(layout.GetEntity("BAR_COP"), screenRect, pair.Key);
                    CreateAnimatedEntity(layout.GetEntity("BAR_RACER"), screenRect, pair.Key);

                    // Each disc is wrapped as a whole, and its inner layers are wrapped
                    // separately, so the disc can move while its layers also rotate.
                    CreateAnimatedEntity(layout.GetEntity("DISC_COP"), screenRect, pair.Key);
                    CreateAnimatedEntity(subLayoutDisc_cop.GetLayout().GetEntity("DISC_STARS"), screenRect, pair.Key);
                    CreateAnimatedEntity(subLayoutDisc_cop.GetLayout().GetEntity("DISC_LOGO"), screenRect, pair.Key);
                    CreateAnimatedEntity(subLayoutDisc_cop.GetLayout().GetEntity("DISC_BG"), screenRect, pair.Key);
                    CreateAnimatedEntity(subLayoutDisc_cop.GetLayout().GetEntity("UI_DISC_BG"), screenRect, pair.Key);

                    // The racer disc's inner layers are read from its sub-layout without the
                    // cloning step used for the cop disc.
                    CreateAnimatedEntity(layout.GetEntity("DISC_RACER"), screenRect, pair.Key);
                    SubLayout subLayoutDisc_rac = layout.GetSubLayout("DISC_RACER");
                    {
                        Layout subLayoutDiscLayout = subLayoutDisc_rac.GetLayout();

                        CreateAnimatedEntity(subLayoutDiscLayout.GetEntity("DISC_NUMBERS"), screenRect, pair.Key);
                        CreateAnimatedEntity(subLayoutDiscLayout.GetEntity("DISC_LOGO"), screenRect, pair.Key);
                        CreateAnimatedEntity(subLayoutDiscLayout.GetEntity("DISC_BG"), screenRect, pair.Key);
                        CreateAnimatedEntity(subLayoutDiscLayout.GetEntity("UI_DISC_BG"), screenRect, pair.Key);
                    }
                    break;
                // The cop select screen has only the cop disc. It adds the bounty total and the
                // description panel, and places the OK button at the bottom right through
                // AddBottomRightPageButton.
                case Screen.SCREEN_CAREER_COP_SELECT:
                    CreateAnimatedEntity(layout.GetEntity("DISC_COP"), screenRect, pair.Key);
                    SubLayout subLayoutDisc_cop2 = layout.GetSubLayout("DISC_COP");
                    {
                        Layout subLayoutDiscLayout = subLayoutDisc_cop2.GetLayout();

                        CreateAnimatedEntity(subLayoutDiscLayout.GetEntity("DISC_STARS"), screenRect, pair.Key);
                        CreateAnimatedEntity(subLayoutDiscLayout.GetEntity("DISC_LOGO"), screenRect, pair.Key);
                        CreateAnimatedEntity(subLayoutDiscLayout.GetEntity("DISC_BG"), screenRect, pair.Key);
                        CreateAnimatedEntity(subLayoutDiscLayout.GetEntity("UI_DISC_BG"), screenRect, pair.Key);
                    }
                    CreateAnimatedEntity(layout.GetEntity("STRING_RANK_COP"), screenRect, pair.Key);
                    CreateAnimatedEntity(layout.GetEntity("STRING_BOUNTY_TO_NEXT_COP"), screenRect, pair.Key);
                    CreateAnimatedEntity(layout.GetEntity("BAR_COP_BG"), screenRect, pair.Key);
                    CreateAnimatedEntity(layout.GetEntity("BOUNTY_TOTAL"), screenRect, pair.Key);
                    CreateAnimatedEntity(layout.GetEntity("TXT_BOUNTY_TOTAL"), screenRect, pair.Key);
                    CreateAnimatedEntity(layout.GetEntity("BAR_COP"), screenRect, pair.Key);
                    CreateAnimatedEntity(layout.GetEntity("COP_DESCRIPTION_BG"), screenRect, pair.Key);
                    CreateAnimatedEntity(layout.GetEntity("COP_DESCRIPTION"), screenRect, pair.Key);

                    AddBottomRightPageButton("UI_BUTTON_OK", "BTN_OK", screenRect, pair.Key);
                    break;
                // The leaderboard choice screen wraps the same discs, titles and bars as the
                // career choice, minus the rank and bounty strings. Those strings are hidden there
                // anyway.
                case Screen.SCREEN_LB_SELECT_COP_OR_RACER:
                    SubLayout subLayoutDisc_copLB = layout.GetSubLayout("DISC_COP");
                    subLayoutDisc_copLB.CloneReferencedLayout();
                    subLayoutDisc_copLB.GetLayout().GetSubLayout("UI_DISC_BG").CloneReferencedLayout();

                    CreateAnimatedEntity(layout.GetEntity("STRING_COP"), screenRect, pair.Key);
                    CreateAnimatedEntity(layout.GetEntity("STRING_RACER"), screenRect, pair.Key);

                    CreateAnimatedEntity(layout.GetEntity("BAR_COP_BG"), screenRect, pair.Key);
                    CreateAnimatedEntity(layout.GetEntity("BAR_RACER_BG"), screenRect, pair.Key);
                    CreateAnimatedEntity(layout.GetEntity("BAR_COP"), screenRect, pair.Key);
                    CreateAnimatedEntity(layout.GetEntity("BAR_RACER"), screenRect, pair.Key);

                    CreateAnimatedEntity(layout.GetEntity("DISC_COP"), screenRect, pair.Key);
                    CreateAnimatedEntity(subLayoutDisc_copLB.GetLayout().GetEntity("DISC_STARS"), screenRect, pair.Key);
                    CreateAnimatedEntity(subLayoutDisc_copLB.GetLayout().GetEntity("DISC_LOGO"), screenRect, pair.Key);
                    CreateAnimatedEntity(subLayoutDisc_copLB.GetLayout().GetEntity("DISC_BG"), screenRect, pair.Key);
                    CreateAnimatedEntity(subLayoutDisc_copLB.GetLayout().GetEntity("UI_DISC_BG"), screenRect, pair.Key);

                    CreateAnimatedEntity(layout.GetEntity("DISC_RACER"), screenRect, pair.Key);
                    SubLayout subLayoutDisc_racLB = layout.GetSubLayout("DISC_RACER");
                    {
                        Layout subLayoutDiscLayout = subLayoutDisc_racLB.GetLayout();

                        CreateAnimatedEntity(subLayoutDiscLayout.GetEntity("DISC_NUMBERS"), screenRect, pair.Key);
                        CreateAnimatedEntity(subLayoutDiscLayout.GetEntity("DISC_LOGO"), screenRect, pair.Key);
                        CreateAnimatedEntity(subLayoutDiscLayout.GetEntity("DISC_BG"), screenRect, pair.Key);
                        CreateAnimatedEntity(subLayoutDiscLayout.GetEntity("UI_DISC_BG"), screenRect, pair.Key);
                    }
                    break;
                }
            }
        }

        // this fn defines an animation sequence for the current screen/state
        protected override void InitializeAnimations()
        {
            // Called for both transition in and out. The current screen state picks direction,
            // fade and stagger order for each entity wrapped in CreateAnimations.
            base.InitializeAnimations();

            Screen screen = (Screen)GetCurrentScreen();
            ScreenState screenState = (ScreenState)GetCurrentScreenState();
            Layout layout = GetLayout((int)screen);

            // Animations common to all layers run first, before the screen-specific ones.
            InitializeCommonAnimations(true, screenState);

            switch (screen)
            {
            case Screen.SCREEN_CAREER_SELECT:
                {
                    // Fading in while transitioning in, and out otherwise.
                    TransitionFlags flags = screenState == ScreenState.SCREENSTATE_TRANSITIONIN ? TransitionFlags.TRANSITIONFLAG_FADEIN : TransitionFlags.TRANSITIONFLAG_FADEOUT;

                    // Two waves 0.25 apart. If the minimum delay is 0.1, the discs and titles
                    // enter at 0.1 and the rank text and bars at 0.35. On the way out the two
                    // delays swap, so rank text and bars leave at 0.1 and the discs at 0.35,
                    // reversing the entry order.
                    float initialDelay = GetMinInitialDelay() + 0.0f;
                    float delay = initialDelay + 0.25f;

                    // Cop-side entities travel on the right-hand path and racer-side ones on the
                    // left. The two sides move apart on exit and together on entry.
                    TransitionType inTransition = TransitionType.FROM_RIGHT;
                    TransitionType outTransition = TransitionType.FROM_LEFT;

                    if (screenState == ScreenState.SCREENSTATE_TRANSITIONOUT)
                    {
                        inTransition = TransitionType.TO_RIGHT;
                        outTransition = TransitionType.TO_LEFT;

                        float tmp = delay;
                        delay = initialDelay;
                        initialDelay = tmp;
                    }

                    // The first wave uses initialDelay: both discs and both career titles.
                    AnimateEntity(layout.GetEntity("DISC_COP"), inTransition, flags, initialDelay);
                    AnimateEntity(layout.GetEntity("DISC_RACER"), outTransition, flags, initialDelay);
                    AnimateEntity(layout.GetEntity("STRING_COP"), inTransition, flags, initialDelay);
                    AnimateEntity(layout.GetEntity("STRING_RACER"), outTransition, flags, initialDelay);

                    // The second wave uses delay: rank and bounty strings, then bars and their
                    // backgrounds.
                    AnimateEntity(layout.GetEntity("STRING_RANK_COP"), inTransition, flags, delay);
                    AnimateEntity(layout.GetEntity("STRING_RANK_RACER"), outTransition, flags, delay);
                    AnimateEntity(layout.GetEntity("STRING_BOUNTY_TO_NEXT_COP"), inTransition, flags, delay);
                    AnimateEntity(layout.GetEntity("STRING_BOUNTY_TO_NEXT_RACER"), outTransition, flags, delay);

                    AnimateEntity(layout.GetEntity("BAR_COP_BG"), inTransition, flags, delay);
                    AnimateEntity(layout.GetEntity("BAR_RACER_BG"), outTransition, flags, delay);
                    AnimateEntity(layout.GetEntity("BAR_COP"), inTransition, flags, delay);
                    AnimateEntity(layout.GetEntity("BAR_RACER"), outTransition, flags, delay);
                }
                break;
            case Screen.SCREEN_CAREER_COP_SELECT:
                {
                    // The cop select screen uses one delay for every entity, so all its pieces
                    // move together.
                    float delay = GetMinInitialDelay() + 0.0f;

                    TransitionFlags flags = screenState == ScreenState.SCREENSTATE_TRANSITIONIN ? TransitionFlags.TRANSITIONFLAG_FADEIN : TransitionFlags.TRANSITIONFLAG_FADEOUT;
                    // Everything on this screen arrives from the left and leaves to the left.
                    TransitionType type = screenState == ScreenState.SCREENSTATE_TRANSITIONIN ? TransitionType.FROM_LEFT : TransitionType.TO_LEFT;

                    AnimateEntity(layout.GetEntity("STRING_RANK_COP"), type, flags, delay);
                    AnimateEntity(layout.GetEntity("STRING_BOUNTY_TO_NEXT_COP"), type, flags, delay);
                    AnimateEntity(layout.GetEntity("TXT_BOUNTY_TOTAL"), type, flags, delay);
                    AnimateEntity(layout.GetEntity("BOUNTY_TOTAL"), type, flags, delay);
                    AnimateEntity(layout.GetEntity("BAR_COP_BG"), type, flags, delay);
                    AnimateEntity(layout.GetEntity("BAR_COP"), type, flags, delay);

                    // The disc moves to a set position rather than along a screen edge. The four
                    // position values are mirrored between in and out, so the exit move reverses
                    // the entry move.
                    if (screenState == ScreenState.SCREENSTATE_TRANSITIONIN)
                    {
                        m_Layouts[GetCurrentScreen()].GetAnimatedEntity(layout.GetEntity("DISC_COP")).SetTargetPosition(-1.0f, -1.0f, 0.0f, 0.0f, InterpolationType.INTERP_Smooth);
                    }
                    else if (screenState == ScreenState.SCREENSTATE_TRANSITIONOUT)
                    {
                        m_Layouts[GetCurrentScreen()].GetAnimatedEntity(layout.GetEntity("DISC_COP")).SetTargetPosition(0.0f, 0.0f, -1.0f, -1.0f, InterpolationType.INTERP_Smooth);
                    }
                    AnimateEntity(layout.GetEntity("DISC_COP"), TransitionType.TO_POSITION, flags, delay);

                    // The description panel's first target value depends on whether the first-play
                    // slide in UpdateCurrentScreen has already run: 1 before it and 0 after it.
                    float triggerX = 1.0f;
                    if (m_FirstPlayTipVisible)
                    {
                        triggerX = 0.0f;
                    }

                    m_Layouts[GetCurrentScreen()].GetAnimatedEntity(layout.GetEntity("COP_DESCRIPTION_BG")).SetTargetPosition(triggerX, 0.0f, 1.0f, 0.0f, InterpolationType.INTERP_Smooth);
                    AnimateEntity(layout.GetEntity("COP_DESCRIPTION_BG"), TransitionType.TO_POSITION, flags, delay);
                    m_Layouts[GetCurrentScreen()].GetAnimatedEntity(layout.GetEntity("COP_DESCRIPTION")).SetTargetPosition(triggerX, 0.0f, 1.0f, 0.0f, InterpolationType.INTERP_Smooth);
                    AnimateEntity(layout.GetEntity("COP_DESCRIPTION"), TransitionType.TO_POSITION, flags, delay);
                }
                break;
            case Screen.SCREEN_LB_SELECT_COP_OR_RACER:
                {
                    // Same two-wave stagger and left/right split as the career choice screen,
                    // applied to discs, titles and bars only.
                    TransitionFlags flags = screenState == ScreenState.SCREENSTATE_TRANSITIONIN ? TransitionFlags.TRANSITIONFLAG_FADEIN : TransitionFlags.TRANSITIONFLAG_FADEOUT;

                    float initialDelay = GetMinInitialDelay() + 0.0f;
                    float delay = initialDelay + 0.25f;

                    TransitionType inTransition = TransitionType.FROM_RIGHT;
                    TransitionType outTransition = TransitionType.FROM_LEFT;

                    if (screenState == ScreenState.SCREENSTATE_TRANSITIONOUT)
                    {
                        inTransition = TransitionType.TO_RIGHT;
                        outTransition = TransitionType.TO_LEFT;

                        float tmp = delay;
                        delay = initialDelay;
                        initialDelay = tmp;
                    }

                    AnimateEntity(layout.GetEntity("DISC_COP"), inTransition, flags, initialDelay);
                    AnimateEntity(layout.GetEntity("DISC_RACER"), outTransition, flags, initialDelay);
                    AnimateEntity(layout.GetEntity("STRING_COP"), inTransition, flags, initialDelay);
                    AnimateEntity(layout.GetEntity("STRING_RACER"), outTransition, flags, initialDelay);

                    AnimateEntity(layout.GetEntity("BAR_COP_BG"), inTransition, flags, delay);
                    AnimateEntity(layout.GetEntity("BAR_RACER_BG"), outTransition, flags, delay);
                    AnimateEntity(layout.GetEntity("BAR_COP"), inTransition, flags, delay);
                    AnimateEntity(layout.GetEntity("BAR_RACER"), outTransition, flags, delay);
                }
                break;
            }
        }

        //this fn updates the screen that is currently active.
        protected override void UpdateCurrentScreen(Timestep timestep)
        {
            // Per-frame update of the active screen: glow pulse, screen-state machine, then
            // rank-bar easing.
            int screenState = GetCurrentScreenState();

            m_AlphaFlashTrack.OnUpdate(timestep);

            // Replaying when finished turns the 0-1-0 glow track into a continuous pulse.
            if (m_AlphaFlashTrack.IsFinished())
            {
                m_AlphaFlashTrack.Play();
            }

            // Only screens with a UI_BUTTON_OK sub-layout pulse. The glow is forced visible and
            // its alpha set to 255 times the track value; a value of 0.5 gives 127, since the byte
            // cast truncates 127.5. The chain expects BTN_OK and BTN_WHITE_GLOW to exist inside
            // that sub-layout.
            SubLayout subLayout_BTN_OK = GetCurrentLayout().GetSubLayout("UI_BUTTON_OK");
            if (subLayout_BTN_OK != null)
            {
                subLayout_BTN_OK.GetLayout().GetSubLayout("BTN_OK").GetLayout().GetColoredEntity("BTN_WHITE_GLOW").SetVisible(true);

                subLayout_BTN_OK.GetLayout().GetSubLayout("BTN_OK").GetLayout().GetColoredEntity("BTN_WHITE_GLOW").SetAlpha((byte)(255.0f * m_AlphaFlashTrack.GetValue()));
            }

            // Transition in ends as soon as no entity is still transitioning, and the state then
            // moves to TRANSITIONED.
            if (screenState == (int)ScreenState.SCREENSTATE_TRANSITIONIN)
            {
                if (!IsTransitioning())
                {
                    TransitionToScreenState((int)ScreenState.SCREENSTATE_TRANSITIONED);
                }
            }
            else if (screenState == (int)ScreenState.SCREENSTATE_TRANSITIONED)
            {
                // First-play flow on the cop select screen: the description panel is slid into
                // view once. The flag is set first so the slide cannot repeat on later frames, and
                // InitializeAnimations then uses its alternate target.
                if (Application.GetApplication().GetOptions().firstPlayFlow && !m_FirstPlayTipVisible && GetCurrentScreen() == (int)Screen.SCREEN_CAREER_COP_SELECT)
                {
                    m_FirstPlayTipVisible = true;

                    m_Layouts[GetCurrentScreen()].GetAnimatedEntity(GetCurrentLayout().GetEntity("COP_DESCRIPTION_BG")).SetTargetPosition(1.0f, 0.0f, 0.0f, 0.0f, InterpolationType.INTERP_Smooth);
                    // TRANSITIONFLAG_NONE with delay 0 moves the panel immediately without fading.
                    AnimateEntity(GetCurrentLayout().GetEntity("COP_DESCRIPTION_BG"), TransitionType.TO_POSITION, TransitionFlags.TRANSITIONFLAG_NONE, 0.0f);
                    m_Layouts[GetCurrentScreen()].GetAnimatedEntity(GetCurrentLayout().GetEntity("COP_DESCRIPTION")).SetTargetPosition(1.0f, 0.0f, 0.0f, 0.0f, InterpolationType.INTERP_Smooth);
                    AnimateEntity(GetCurrentLayout().GetEntity("COP_DESCRIPTION"), TransitionType.TO_POSITION, TransitionFlags.TRANSITIONFLAG_NONE, 0.0f);
                }
            }
            else if (screenState == (int)ScreenState.SCREENSTATE_TRANSITIONOUT)
            {
                // The hand-off to the next screen waits for both this layer's transitions and the
                // factory's UI camera animation to finish.
                if (!LayoutLayerFactory.GetInstance().IsUICameraAnimating() && !IsTransitioning())
                {
                    ScreenTransition();
                }
            }

            // Both bars keep easing in every state, so a bar that starts filling during transition
            // in finishes smoothly after it.
            m_CopRankBarValue.OnUpdate(timestep);
            m_RacerRankBarValue.OnUpdate(timestep);

            Screen screen = (Screen)GetCurrentScreen();

            // Bars are pushed only on these three screens. On the leaderboard choice screen the
            // bar entities are left as the layout defines them.
            if (screen == Screen.SCREEN_CAREER_COP_SELECT || screen == Screen.SCREEN_CAREER_SELECT ||
                screen == Screen.SCREEN_CAREER_PLAY)
            {
                // The eased fraction (0 to 1) is handed to UpdateSubLayoutBar. A screen without
                // the bar sub-layout skips it.
                if (GetCurrentLayout().GetSubLayout("BAR_COP") != null)
                {
                    UpdateSubLayoutBar(GetCurrentLayout().GetSubLayout("BAR_COP"), m_CopRankBarValue.GetValue());
                }
                if (GetCurrentLayout().GetSubLayout("BAR_RACER") != null)
                {
                    UpdateSubLayoutBar(GetCurrentLayout().GetSubLayout("BAR_RACER"), m_RacerRankBarValue.GetValue());
                }
            }
        }

        /// <summary>
        /// Raw pointer events get no handling in this class; the only input handlers it defines are
        /// the button callbacks.
        /// </summary>
        protected override void OnPointerPress(PointerPressEvent e)
        {
        }

        protected override void OnPointerMove(PointerMoveEvent e)
        {
        }

        protected override void OnPointerRelease(PointerReleaseEvent e)
        {
        }

        /// <summary>
        /// Runs once the transition in has completed.
        /// </summary>
        protected override void OnFinishedTransitionIn()
        {
            // On the career choice screen, outside trial mode, the career-select first-play tip is
            // queued if the tip manager says it should be checked.
            if (GetCurrentScreen() == (int)Screen.SCREEN_CAREER_SELECT)
            {
                if (!SYDARO.TrialMode)
                {
                    if (PopUpTipManager.GetInstance().careerSelectScreenFirstPlay.ShouldCheck())
                    {
                        PopUpTipManager.GetInstance().careerSelectScreenFirstPlay.Enqueue();
                    }
                }
            }

            // In trial mode, every completed transition in on any screen of this layer marks the
            // tutorial complete and saves the game.
            if (SYDARO.TrialMode)
            {
                Application application = Application.GetApplication();
                application.GetProgressionManager().SetTutorialComplete(true);
                application.GetSaveGame().Save();
            }
        }

        /// <summary>
        /// Goes to the main menu and returns true.
        /// </summary>
        private bool OnHomePressed()
        {
            TransitionToScreen((int)Screen.SCREEN_MAIN_MENU);

            return true;
        }

        /// <summary>
        /// The destination comes from GetBackButtonScreen rather than being fixed.
        /// </summary>
        private bool OnBackPressed()
        {
            int screen = GetCurrentScreen();

            int t = GetBackButtonScreen();
            TransitionToScreen(t);

            return true;
        }

        /// <summary>
        /// Starting from SCREEN_CAREER_PLAY, the cop disc leads to the cop play screen and changes
        /// no progression. On any other screen it picks the cop career.
        /// </summary>
        private bool OnCopCareerPressed()
        {
            if (GetCurrentScreen() == (int)Screen.SCREEN_CAREER_PLAY)
            {
                TransitionToScreen((int)Screen.SCREEN_CAREER_COP_PLAY);
            }
            else
            {
                // The cop career is recorded and the first-play flag cleared before leaving. This
                // ends the first-play branches in InitializeInputCallbacksOnLayouts,
                // InitialiseCareerSelect, InitialiseCopCareerSelect and UpdateCurrentScreen.
                Application.GetApplication().GetProgressionManager().SetSelectedCareer(CareerType.CareerType_Cop);
                Application.GetApplication().GetOptions().firstPlayFlow = false;
                if (!SYDARO.TrialMode)
                {
                    // Full game: the stored cop tier ID is turned into its index in the career,
                    // and MainMenuLayer maps that index to the event select screen for the cop
                    // career.
                    string tierID = Application.GetApplication().GetProgressionManager()
                        .GetSelectedTierID(CareerType.CareerType_Cop);
                    TransitionToScreen(
                        MainMenuLayer.GetEventSelectScreen(
                            Application.GetApplication()
                                .GetProgressionManager()
                                .GetTierIndexInCareer(tierID),
                            CareerType.CareerType_Cop));
                }
                else
                {
                    // Trial mode always goes to the fixed SCREEN_TIER_BLACKLIST_COP screen.
                    TransitionToScreen((int) Screen.SCREEN_TIER_BLACKLIST_COP);
                }
            }

            return true;
        }

        /// <summary>
        /// Mirror of OnCopCareerPressed for the racer career. Its trial-mode destination is
        /// SCREEN_TIER_CIRCUIT_RACER.
        /// </summary>
        private bool OnRacerCareerPressed()
        {
            if (GetCurrentScreen() == (int)Screen.SCREEN_CAREER_PLAY)
            {
                TransitionToScreen((int)Screen.SCREEN_CAREER_RACER_PLAY);
            }
            else
            {
                Application.GetApplication().GetProgressionManager().SetSelectedCareer(CareerType.CareerType_Racer);
                Application.GetApplication().GetOptions().firstPlayFlow = false;
                if (!SYDARO.TrialMode)
                {
                    string tierID = Application.GetApplication().GetProgressionManager()
                        .GetSelectedTierID(CareerType.CareerType_Racer);
                    TransitionToScreen(
                        MainMenuLayer.GetEventSelectScreen(
                            Application.GetApplication()
                                .GetProgressionManager()
                                .GetTierIndexInCareer(tierID),
                            CareerType.CareerType_Racer));
                }
                else
                {
                    TransitionToScreen((int) Screen.SCREEN_TIER_CIRCUIT_RACER);
                }
            }

            return true;
        }

        /// <summary>
        /// The stats icon always opens the cop stats screen, whichever career is selected.
        /// </summary>
        private bool OnStatsPressed()
        {
            TransitionToScreen((int)Screen.SCREEN_CAREER_STATS_COP);

            return true;
        }

        /// <summary>
        /// Returns true without changing screen.
        /// </summary>
        private bool OnCarSelectPressed()
        {
            return true;
        }

        /// <summary>
        /// Opens SCREEN_TIER_SELECT and returns true.
        /// </summary>
        private bool OnEventSelectPressed()
        {
            TransitionToScreen((int)Screen.SCREEN_TIER_SELECT);

            return true;
        }

        /// <summary>
        /// Builds the radial menu with the given colour from the UI_RADIAL_BUTTON layout. Nothing
        /// is built if that layout is missing.
        /// </summary>
        private void CreateRadialMenu(Color color)
        {
            Layout layout = LayoutData.GetInstance().GetLayout("UI_RADIAL_BUTTON");

            if (layout != null)
            {
                List<RadialMenuItem> menuItems = new List<RadialMenuItem>();

                // Item order sets the indices: 0 is events, 1 is cars and 2 is stats.
                menuItems.Add(new RadialMenuItem(layout.GetImageRegion("ICON_EVENT_SELECT"), "UI_EVENTS", "ui/unique/stats"));
                menuItems.Add(new RadialMenuItem(layout.GetImageRegion("ICON_CAR_SELECT"), "UI_CARS", SoundLoader.GetUISoundSelect()));
                menuItems.Add(new RadialMenuItem(layout.GetImageRegion("ICON_STATS"), "UI_STATS", SoundLoader.GetUISoundSelect()));

                TexturePack texturePack = GetCurrentTexturePack();
                // The menu is replaced with a new RadialMenu built from the flipped layout, the
                // current texture pack and these items.
                m_RadialMenu = new RadialMenu("UI_RADIAL_MENU_FLIPPED", texturePack, menuItems, color, false);

                // The previous screen decides the starting item. The car select, tier select and
                // cop stats or achievements screens set index 0; the racer stats or achievements
                // screens leave the index as the new menu has it.
                Screen previousScreen = (Screen)LayoutLayerFactory.GetInstance().GetPreviousScreen();
                switch (previousScreen)
                {
                case Screen.SCREEN_CAREER_STATS_RACER:
                case Screen.SCREEN_CAREER_ACHIEVEMENTS_RACER:
                    break;

                case Screen.SCREEN_CAR_SELECT_COP:
                case Screen.SCREEN_CAR_SELECT_RACER:
                    m_RadialMenu.SetCurrentItemIndex(0);
                    break;

                case Screen.SCREEN_TIER_SELECT:
                    m_RadialMenu.SetCurrentItemIndex(0);
                    break;

                case Screen.SCREEN_CAREER_STATS_COP:
                case Screen.SCREEN_CAREER_ACHIEVEMENTS_COP:
                    m_RadialMenu.SetCurrentItemIndex(0);
                    break;
                }
            }
        }

        /// <summary>
        /// Prepares the career choice screen. For each career it finds the current and next rank
        /// from its career points, writes the rank title and bounty-to-next text, and sets a bar
        /// target. It then handles the first-play flow, shrinks rank text that does not fit, and
        /// may post a career event.
        /// </summary>
        private void InitialiseCareerSelect()
        {
            // The leaderboard variant hides these entities on the same layout, so they are made
            // visible again here.
            GetCurrentLayout().SetEntityVisible("STRING_RANK_RACER", true);
            GetCurrentLayout().SetEntityVisible("STRING_BOUNTY_TO_NEXT_RACER", true);
            GetCurrentLayout().SetEntityVisible("STRING_RANK_COP", true);
            GetCurrentLayout().SetEntityVisible("STRING_BOUNTY_TO_NEXT_COP", true);
            GetCurrentLayout().SetEntityVisible("BAR_COP_BG", true);
            GetCurrentLayout().SetEntityVisible("BAR_RACER_BG", true);

            GameDescriptionComponent gameDescription = Application.GetApplication().GetGameDescription();

            // Points are read as floats but truncated to int for the rank lookup and bounty text.
            // For example, 1499.7 counts as 1499 there, while the bar fraction uses the unrounded
            // value.
            float copCareerPoints = Application.GetApplication().GetProgressionManager().GetCareerPoints(CareerType.CareerType_Cop);
            float racerCareerPoints = Application.GetApplication().GetProgressionManager().GetCareerPoints(CareerType.CareerType_Racer);

            // The current-rank title is read without a null check, so GetCurrentRank is expected
            // to return a rank for any points total.
            RankDescriptionComponent copCurrentRank = gameDescription.GetCurrentRank(CareerType.CareerType_Cop, (int)copCareerPoints);
            string copCurrentRankTitle = copCurrentRank.GetRankTitle();
            RankDescriptionComponent copNextRank = gameDescription.GetNextRank(CareerType.CareerType_Cop, (int)copCareerPoints);

            RankDescriptionComponent racerCurrentRank = gameDescription.GetCurrentRank(CareerType.CareerType_Racer, (int)racerCareerPoints);
            string racerCurrentRankTitle = racerCurrentRank.GetRankTitle();
            RankDescriptionComponent racerNextRank = gameDescription.GetNextRank(CareerType.CareerType_Racer, (int)racerCareerPoints);

            GetCurrentLayout().SetMutableText("STRING_RANK_COP", TextManager.GetInstance().GetString(copCurrentRankTitle));

            // If a next rank exists: with 1500 points, a current rank at 1000 and a next rank at
            // 2000, the bounty to next is 500 and the fraction is (1500-1000)/(2000-1000) = 0.5.
            // The bar then eases to 0.5 over a duration of 500.
            if (copNextRank != null)
            {
                int bountyToNext = copNextRank.GetCareerPointsRequired() - (int)copCareerPoints;
                float interpValue = (copCareerPoints - copCurrentRank.GetCareerPointsRequired()) /
                                    (float)(copNextRank.GetCareerPointsRequired() -
                                            copCurrentRank.GetCareerPointsRequired());
                // The localised UI_BOUNTY_TO_NEXT pattern is filled with the locale bounty string
                // and the next rank's localised title.
                string bountyToNextText = Format_.Format(TextManager.GetInstance().GetString("UI_BOUNTY_TO_NEXT"),
                                                         LocaleUtilities.GetBountyString(bountyToNext),
                                                         TextManager.GetInstance().GetString(copNextRank.GetRankTitle()));
                GetCurrentLayout().SetMutableText("STRING_BOUNTY_TO_NEXT_COP", bountyToNextText);
                if (GetCurrentLayout().GetSubLayout("BAR_COP") != null)
                {
                    m_CopRankBarValue.SetTargetValue(interpValue, 500, InterpolationType.INTERP_Smooth);
                }
            }
            else
            {
                // No next rank means the top rank: the bounty text is blanked and the bar fills
                // completely.
                GetCurrentLayout().SetMutableText("STRING_BOUNTY_TO_NEXT_COP", "");
                if (GetCurrentLayout().GetSubLayout("BAR_COP") != null)
                {
                    m_CopRankBarValue.SetTargetValue(1.0f, 500, InterpolationType.INTERP_Smooth);
                }
            }

            GetCurrentLayout().SetMutableText("STRING_RANK_RACER", TextManager.GetInstance().GetString(racerCurrentRankTitle));

            // Same calculation for the racer career, writing to the racer strings and the racer
            // bar.
            if (racerNextRank != null)
            {
                int bountyToNext = racerNextRank.GetCareerPointsRequired() - (int)racerCareerPoints;
                float interpValue = (racerCareerPoints - racerCurrentRank.GetCareerPointsRequired()) /
                                    (float)(racerNextRank.GetCareerPointsRequired() -
                                            racerCurrentRank.GetCareerPointsRequired());
                string bountyToNextText = Format_.Format(TextManager.GetInstance().GetString("UI_BOUNTY_TO_NEXT"),
                                                         LocaleUtilities.GetBountyString(bountyToNext),
                                                         TextManager.GetInstance().GetString(racerNextRank.GetRankTitle()));
                GetCurrentLayout().SetMutableText("STRING_BOUNTY_TO_NEXT_RACER", bountyToNextText);
                if (GetCurrentLayout().GetSubLayout("BAR_RACER") != null)
                {
                    m_RacerRankBarValue.SetTargetValue(interpValue, 500, InterpolationType.INTERP_Smooth);
                }
            }
            else
            {
                GetCurrentLayout().SetMutableText("STRING_BOUNTY_TO_NEXT_RACER", "");
                if (GetCurrentLayout().GetSubLayout("BAR_RACER") != null)
                {
                    m_RacerRankBarValue.SetTargetValue(1.0f, 500, InterpolationType.INTERP_Smooth);
                }
            }

            // First-play flow outside SCREEN_CAREER_PLAY: the screen history is rebuilt as main
            // menu then career select, the back button is hidden, a TransitionToCareerEvent is
            // posted, and an IPSP message is requested for the current locale's code.
            if (Application.GetApplication().GetOptions().firstPlayFlow && GetCurrentScreen() != (int)Screen.SCREEN_CAREER_PLAY)
            {
                LayoutLayerFactory.GetInstance().ClearScreenStack();
                LayoutLayerFactory.GetInstance().ChangedToScreen((int)Screen.SCREEN_MAIN_MENU);
                LayoutLayerFactory.GetInstance().ChangedToScreen((int)Screen.SCREEN_CAREER_SELECT);

                GetCurrentLayout().SetEntityVisible("UI_BUTTON_BACK", false);
                LayoutLayerFactory.GetInstance().PostEvent(new TransitionToCareerEvent());

                Options options = Application.GetApplication().GetOptions();
                string localeCode = LocaleUtilities.GetLocaleCode((LocaleUtilities.Locale) options.locale.GetValue());

                IPSP ipsp = IPSP.GetIPSP();
                ipsp.GetMessage(localeCode);
            }
            else
            {
                // Outside the first-play flow, the back button is shown again.
                GetCurrentLayout().SetEntityVisible("UI_BUTTON_BACK", true);
            }

            float screenWidth = Application.GetApplication().GetM3GView().GetWidth();
            float screenHeight = Application.GetApplication().GetM3GView().GetHeight();

            // Font fitting: the default font is applied before measuring, because the bounding box
            // depends on the font. If the text is wider than the entity's rectangle, the
            // extra-small font is used. With a 200-wide rectangle, 210-wide text switches font;
            // under LOCALE_SN the limit drops to 190, so 195-wide text also switches.
            AbstractText abstractText = GetCurrentLayout().GetTextEntity("STRING_RANK_COP");
            if (abstractText != null)
            {
                FloatRectangle rect = GetCurrentLayout().GetEntityRect("STRING_RANK_COP", 0.0f,
                                                                       0.0f, screenWidth,
                                                                       screenHeight);

                string fontID = "FONT_SMALL_ITALIC_WHITE";
                abstractText.SetFontDescriptionId(fontID);
                float checkWidth = rect.Width;
                if (Application.GetApplication().GetOptions().locale.GetValue() == (int) LocaleUtilities.Locale.LOCALE_SN)
                {
                    checkWidth -= 10.0f;
                }
                if (abstractText.GetTextBoundingBox().Width > checkWidth)
                {
                    fontID = "FONT_XSMALL_WHITE";
                }
                abstractText.SetFontDescriptionId(fontID);
            }

            // Same fitting rule for the racer rank title.
            AbstractText rankTextRacer = GetCurrentLayout().GetTextEntity("STRING_RANK_RACER");
            if (rankTextRacer != null)
            {
                FloatRectangle rect = GetCurrentLayout().GetEntityRect("STRING_RANK_RACER", 0.0f,
                                                                       0.0f, screenWidth,
                                                                       screenHeight);

                string fontID = "FONT_SMALL_ITALIC_WHITE";
                rankTextRacer.SetFontDescriptionId(fontID);
                float checkWidth = rect.Width;
                if (Application.GetApplication().GetOptions().locale.GetValue() == (int) LocaleUtilities.Locale.LOCALE_SN)
                {
                    checkWidth -= 10.0f;
                }
                if (rankTextRacer.GetTextBoundingBox().Width > checkWidth)
                {
                    fontID = "FONT_XSMALL_WHITE";
                }
                rankTextRacer.SetFontDescriptionId(fontID);
            }

            // A TransitionToCareerEvent is posted whenever the previous screen is not the main
            // menu. This is separate from the post inside the first-play branch above.
            if (LayoutLayerFactory.GetInstance().GetPreviousScreen() != (int)Screen.SCREEN_MAIN_MENU)
            {
                LayoutLayerFactory.GetInstance().PostEvent(new TransitionToCareerEvent());
            }
        }

        /// <summary>
        /// Cop select counterpart of InitialiseCareerSelect. It handles only the cop career, also
        /// writes the total points into BOUNTY_TOTAL, and does no font fitting.
        /// </summary>
        private void InitialiseCopCareerSelect()
        {
            // Racer entities are made visible here too, matching InitialiseCareerSelect, although
            // the cop select screen wraps no racer entities.
            GetCurrentLayout().SetEntityVisible("STRING_RANK_RACER", true);
            GetCurrentLayout().SetEntityVisible("STRING_BOUNTY_TO_NEXT_RACER", true);
            GetCurrentLayout().SetEntityVisible("STRING_RANK_COP", true);
            GetCurrentLayout().SetEntityVisible("STRING_BOUNTY_TO_NEXT_COP", true);
            GetCurrentLayout().SetEntityVisible("BAR_COP_BG", true);
            GetCurrentLayout().SetEntityVisible("BAR_RACER_BG", true);

            GameDescriptionComponent gameDescription = Application.GetApplication().GetGameDescription();

            float copCareerPoints = Application.GetApplication().GetProgressionManager().GetCareerPoints(CareerType.CareerType_Cop);

            // The comment below describes the bar formula used further down. GetCurrentRank is
            // again expected to return a rank.
            RankDescriptionComponent copCurrentRank = gameDescription.GetCurrentRank(CareerType.CareerType_Cop, (int)copCareerPoints);
            //get cop rank, get cop next rank, get total points, current rank's and next rank's total points
            //then for rank bar use (total points - current rank's total points)/(next rank's total points - current rank's total points)
            string copCurrentRankTitle = copCurrentRank.GetRankTitle();
            RankDescriptionComponent nextRank = gameDescription.GetNextRank(CareerType.CareerType_Cop, (int)copCareerPoints);

            GetCurrentLayout().SetMutableText("STRING_RANK_COP", TextManager.GetInstance().GetString(copCurrentRankTitle));
            // BOUNTY_TOTAL shows the career points truncated to int and formatted by the locale
            // bounty string.
            GetCurrentLayout().SetMutableText("BOUNTY_TOTAL", LocaleUtilities.GetBountyString((int)copCareerPoints));

            // Same bounty-to-next text and bar fraction as the career choice screen. Top rank
            // blanks the text and fills the bar.
            if (nextRank != null)
            {
                int bountyToNext = nextRank.GetCareerPointsRequired() - (int)copCareerPoints;
                float interpValue = (copCareerPoints - copCurrentRank.GetCareerPointsRequired()) /
                                    (float)(nextRank.GetCareerPointsRequired() -
                                            copCurrentRank.GetCareerPointsRequired());
                string bountyToNextText = Format_.Format(TextManager.GetInstance().GetString("UI_BOUNTY_TO_NEXT"),
                                                         LocaleUtilities.GetBountyString(bountyToNext),
                                                         TextManager.GetInstance().GetString(nextRank.GetRankTitle()));
                GetCurrentLayout().SetMutableText("STRING_BOUNTY_TO_NEXT_COP", bountyToNextText);
                if (GetCurrentLayout().GetSubLayout("BAR_COP") != null)
                {
                    m_CopRankBarValue.SetTargetValue(interpValue, 500, InterpolationType.INTERP_Smooth);
                }
            }
            else
            {
                GetCurrentLayout().SetMutableText("STRING_BOUNTY_TO_NEXT_COP", "");
                if (GetCurrentLayout().GetSubLayout("BAR_COP") != null)
                {
                    m_CopRankBarValue.SetTargetValue(1.0f, 500, InterpolationType.INTERP_Smooth);
                }
            }

            // In the first-play flow, the history becomes main menu then cop select and the back
            // button is hidden. Unlike InitialiseCareerSelect, no event is posted and no IPSP
            // message is requested.
            if (Application.GetApplication().GetOptions().firstPlayFlow && GetCurrentScreen() != (int)Screen.SCREEN_CAREER_PLAY)
            {
                LayoutLayerFactory.GetInstance().ClearScreenStack();
                LayoutLayerFactory.GetInstance().ChangedToScreen((int)Screen.SCREEN_MAIN_MENU);
                LayoutLayerFactory.GetInstance().ChangedToScreen((int)Screen.SCREEN_CAREER_COP_SELECT);

                GetCurrentLayout().SetEntityVisible("UI_BUTTON_BACK", false);
            }
            else
            {
                GetCurrentLayout().SetEntityVisible("UI_BUTTON_BACK", true);
            }
        }

        /// <summary>
        /// Starts the first race of a career directly. An empty race list does nothing. Otherwise,
        /// main menu, career select and event briefing are recorded as visited screens in that
        /// order. The first race's tier and ID are then selected, the tutorial and first-play flags
        /// are cleared, and the race is loaded.
        /// </summary>
        public static void PlayFirstEvent(CareerType careerType)
        {
            List<RaceDescriptionComponent> descriptions = Application.GetApplication().GetGameDescription().GetRaceDescriptions(careerType);
            if (descriptions.Count >= 1)
            {
                LayoutLayerFactory.GetInstance().ChangedToScreen((int) Screen.SCREEN_MAIN_MENU);
                LayoutLayerFactory.GetInstance().ChangedToScreen((int) Screen.SCREEN_CAREER_SELECT);
                LayoutLayerFactory.GetInstance().ChangedToScreen((int) Screen.SCREEN_EVENT_BRIEFING);
                // The tier is taken from the first race's parent tier, so the selected tier and
                // event always agree.
                Application.GetApplication().GetProgressionManager().SetSelectedTierID(descriptions[0].GetParentTier().GetTierID(), careerType);
                Application.GetApplication().GetProgressionManager().SetSelectedEventID(descriptions[0].GetRaceID());
                Application.GetApplication().GetOptions().playTutorial = false;
                Application.GetApplication().GetOptions().firstPlayFlow = false;
                Application.GetApplication().LoadEvent(descriptions[0]);
            }
        }
    }
}
