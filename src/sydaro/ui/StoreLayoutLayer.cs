/*
 * Runs the store screen: three item slots with price buttons, back and help buttons, an animated
 * glow on the selected slot, and dialogs for connecting and for errors. Each OnUpdate advances the
 * glow loop and a network timeout. While the store screen is transitioning in, it also raises a
 * pending connection or error dialog. Once the connection dialog is up and the application is not
 * already waiting for store items, it sends a single item request whose callbacks reset the timer
 * and request flag. Selection, price labels and description read m_StoreItems and return early
 * while it is empty.
 */
using System;
using System.Collections.Generic;
using cynovik;
using sydaro.sound;

namespace sydaro.ui {
    public class StoreLayoutLayer : LayoutLayer {

        /// <summary>
        /// Number of item slots. Entity names are built from index + 1, so slot 0 uses BTN_BG_1,
        /// BTN_1 and BTN_TEXT_1.
        /// </summary>
        private const int STORE_NUM_ITEMS = 3;
        /// <summary>
        /// Seconds a request may run after the connection dialog opens before OnUpdate shows error
        /// -1111.
        /// </summary>
        private const float NETWORK_TIMEOUT_TIME = 60f;

        #region defines

        /// <summary>
        /// Which text the selected price button shows; UpdateSelectedButton toggles only between
        /// BUY and PRICE.
        /// </summary>
        private enum SelectedText
        {
            SELECTEDTEXT_NONE,
            SELECTEDTEXT_PRICE,
            SELECTEDTEXT_BUY,
            SELECTEDTEXT_COUNT

        }

        #endregion

        #region public functions

        /// <summary>
        /// A timeout timer of -1 means no request is being timed. The glow track keyframes at 0,
        /// 500 and 1000 run 1 to 0 and back to 1, and OnUpdate replays the track when it ends.
        /// </summary>
        public StoreLayoutLayer( int initialScreen ) : base( initialScreen ) {
            m_InitialBackButton = 0;
            m_CurSelection = 0;
            m_ShowConnectionDialog = false;
            m_ErrorToDisplay = -1;
            m_SelectedTextTimer = 0;
            m_SelectedText = SelectedText.SELECTEDTEXT_BUY;
            m_GlowTrack = new KeyframeTrack( 0.0f );
            m_ShowErrorImmediately = false;
            m_Context = null;
            m_TimeOutTimer = -1f;
            m_RequestedStoreItems = false;
            m_IpspRequestSent = false;

            m_GlowTrack.AddKeyframe( 0, 1.0f, InterpolationType.INTERP_Linear );
            m_GlowTrack.AddKeyframe( 500, 0.0f, InterpolationType.INTERP_Linear );
            m_GlowTrack.AddKeyframe( 1000, 1.0f, InterpolationType.INTERP_Linear );

            m_GlowTrack.Play();

            // The screen on top of the stack picks the context text sent with the visit log.
            // Screens 25 and 26 set it; any other leaves it null, and OnTransitionIn then logs the
            // main-menu visit event instead.
            switch ( LayoutLayerFactory.GetInstance().GetCurrentScreenOnStack() ) {
            case 25:
            case 26:
                // from any screen after choosing a car (view store before playing with new car)
                m_Context = "Car Select";
                break;
            default:
                // undefined context source
                break;
            }
        }

        /// <summary>
        /// The base result is dropped and false returned, so the event is always reported as not
        /// handled here.
        /// </summary>
        public override bool OnLayoutEvent( cynovik.Event event_ ) {
            base.OnLayoutEvent( event_ );

            return false;
        }

        /// <summary>
        /// As in OnLayoutEvent, the base result is discarded and false returned.
        /// </summary>
        public override bool OnLayoutUpdate( cynovik.Timestep timestep ) {
            base.OnLayoutUpdate( timestep );

            return false;
        }

        public override void OnDraw( cynovik.SpriteGraphics sg ) {
            base.OnDraw( sg );
        }

        public override bool OnUpdate( cynovik.Timestep timestep ) {
            bool result = base.OnUpdate( timestep );

            // Replaying as soon as the track finishes makes it loop; its value drives the glow
            // alpha in UpdateSelectedButton.
            m_GlowTrack.OnUpdate( timestep );
            if ( m_GlowTrack.IsFinished() ) {
                m_GlowTrack.Play();
            }

            // A negative timer means nothing is pending. With the 60 s limit and 0.016 s steps,
            // about 3750 updates pass before the error shows. The timer then returns to -1, so the
            // timeout fires once.
            if ( m_TimeOutTimer >= 0 ) {
                m_TimeOutTimer += timestep.GetSeconds();
                if ( m_TimeOutTimer >= NETWORK_TIMEOUT_TIME ) {
                    m_ShowConnectionDialog = false;
                    // ShowErrorDialog reads m_ErrorToDisplay, so the code is set just before the
                    // call and reset to -1 right after. This keeps the transition-in error branch
                    // below from showing it again.
                    m_ErrorToDisplay = -1111;
                    ShowErrorDialog();
                    m_ErrorToDisplay = -1;
                    m_TimeOutTimer = -1f;
                }
            }

            // Connection and error dialogs are raised, and the selection is animated, only while
            // the store screen is in its transition-in state.
            if ( GetCurrentScreen() == (int)Screens.SCREEN_STORE &&
                 GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_TRANSITIONIN ) {
                if ( m_ShowConnectionDialog ) {
                    // Opens the connecting dialog and arms the timeout at 0; this branch takes
                    // priority over a pending error.
                    ShowConnectionDialog();

                    if ( m_RequestedStoreItems ) {
                        m_RequestedStoreItems = false;
                        if ( GetNextTransition() == sydaro.ui.ScreenTransition.SCREENTRANSITION_TODIALOG ) {
                            ScreenTransition();
                        }
                    }
                } else if ( m_ErrorToDisplay != -1 ) {
                    // OnTransitionIn queues code -1111 with m_ShowErrorImmediately set. Entering
                    // the store therefore shows that error once here and, if the next transition
                    // is to a dialog, starts it at once.
                    ShowErrorDialog();
                    m_ErrorToDisplay = -1;

                    if ( m_ShowErrorImmediately ) {
                        if ( GetNextTransition() == sydaro.ui.ScreenTransition.SCREENTRANSITION_TODIALOG ) {
                            ScreenTransition();
                        }

                        m_ShowErrorImmediately = false;
                    }
                }

                UpdateSelectedButton( timestep );
            }

            // m_IpspRequestSent keeps one item request in flight until a callback clears it. The
            // request is held back while the application reports it is still waiting for store
            // items.
            if ( m_ShowConnectionDialog && !m_IpspRequestSent ) {
                if ( !cynovik.app.Application.GetApplication().GetWaitingForStoreItems() ) {
                    m_IpspRequestSent = true;
                    cynovik.ipsp.IPSP.GetIPSP().GetAllItems( GetCurrentLocaleCode(),
                            new cynovik.ipsp.ItemsCallback( GetItemsCallback ),
                            new cynovik.ipsp.ErrorCallback( GetItemsErrorCallback ) );
                    // note: this is only called once all other threads are done calling GetAllItems
                }
            }

            return result;
        }

        #endregion

        #region protected functions

        /// <summary>
        /// Queues error -1111 for immediate display by the next transition-in update. It logs a
        /// visit start only when arriving from another screen, adding the context text when the
        /// constructor set one.
        /// </summary>
        protected override void OnTransitionIn() {
            base.OnTransitionIn();

            TransitionToScreenState( (int)ScreenState.SCREENSTATE_TRANSITIONIN );

            m_ErrorToDisplay = -1111;
            m_ShowErrorImmediately = true;

            UpdateTitle( "UI_STORE" );

            if ( LayoutLayerFactory.GetInstance().GetPreviousScreen() != (int)Screens.SCREEN_STORE ) {
                if ( String.IsNullOrEmpty( m_Context ) ) {
                    cynovik.ipsp.IPSP.GetIPSP().LogEAServer( cynovik.ipsp.EAServerEvent.EAEVENT_START_VISIT_FROM_MAIN_MENU );
                } else {
                    cynovik.ipsp.IPSP.GetIPSP().LogEAServer( cynovik.ipsp.EAServerEvent.EAEVENT_START_VISIT, 15, m_Context );
                }
            }
        }

        protected override void OnTransitionOut() {
            base.OnTransitionOut();
        }

        protected override void OnFinishedTransitionIn() {
        }

        /// <summary>
        /// Rebuilds the buy buttons on each call. m_BuyButtons is cleared first, and each slot gets
        /// a button on BTN_BG_n that calls OnPricePressed with its index, using the BTN_n sublayout
        /// as its button entity.
        /// </summary>
        protected override void InitializeInputCallbacksOnLayouts() {
            cynovik.layout.Layout layout = null;
            if ( GetCurrentScreen() == (int)Screens.SCREEN_STORE ) {
                layout = GetLayout( (int)Screens.SCREEN_STORE );

                m_BuyButtons.Clear();

                for ( int i = 0; i < STORE_NUM_ITEMS; ++i ) {
                    String entityName = "BTN_BG_" + ( i + 1 );
                    String buySubLayoutName = "BTN_" + ( i + 1 );

                    LayoutButton itemButton = new LayoutButton( layout, entityName,
                            OnPricePressed,
                            i,
                            sound.SoundLoader.GetUISoundNavigate() );
                    itemButton.SetButtonEntity( layout.GetEntity( buySubLayoutName ) );
                    AddButton( itemButton );
                    // The last entry of GetLayoutButtons right after AddButton is the button just
                    // added, so m_BuyButtons keeps slot order.
                    m_BuyButtons.Add( GetLayoutButtons()[GetLayoutButtons().Count - 1] );
                }
            }

            // Back and help are added on every call, using the layout found above.
            AddButton( new LayoutButton( layout, "BTN_BACK", OnBackPressed, SoundLoader.GetUISoundBack() ) );
            AddButton( new LayoutButton( layout, "BTN_HELP", OnHelpPressed, SoundLoader.GetUISoundBack() ) );
        }

        protected override void CreateAnimations() {
            base.CreateAnimations();

            // Every store entity is registered against a rectangle the size of the 3D view;
            // InitializeAnimations later animates these same names.
            float width = cynovik.app.Application.GetApplication().GetM3GView().GetWidth();
            float height = cynovik.app.Application.GetApplication().GetM3GView().GetHeight();

            cynovik.FloatRectangle boundingBox = new cynovik.FloatRectangle( 0, 0, width, height );

            int currentScreen = GetCurrentScreen();
            cynovik.layout.Layout layout = GetLayout( currentScreen );

            CreateAnimatedEntity( layout.GetEntity( "BTN_BG_1" ), boundingBox, currentScreen );
            CreateAnimatedEntity( layout.GetEntity( "BTN_BG_2" ), boundingBox, currentScreen );
            CreateAnimatedEntity( layout.GetEntity( "BTN_BG_3" ), boundingBox, currentScreen );

            CreateAnimatedEntity( layout.GetEntity( "CASH_1" ), boundingBox, currentScreen );
            CreateAnimatedEntity( layout.GetEntity( "CASH_2" ), boundingBox, currentScreen );
            CreateAnimatedEntity( layout.GetEntity( "CASH_3" ), boundingBox, currentScreen );

            CreateAnimatedEntity( layout.GetEntity( "BTN_TEXT_1" ), boundingBox, currentScreen );
            CreateAnimatedEntity( layout.GetEntity( "BTN_TEXT_2" ), boundingBox, currentScreen );
            CreateAnimatedEntity( layout.GetEntity( "BTN_TEXT_3" ), boundingBox, currentScreen );

            CreateAnimatedEntity( layout.GetEntity( "BTN_1" ), boundingBox, currentScreen );
            CreateAnimatedEntity( layout.GetEntity( "BTN_2" ), boundingBox, currentScreen );
            CreateAnimatedEntity( layout.GetEntity( "BTN_3" ), boundingBox, currentScreen );

            CreateAnimatedEntity( layout.GetEntity( "BTN_BACK" ), boundingBox, currentScreen );
            CreateAnimatedEntity( layout.GetEntity( "BTN_HELP" ), boundingBox, currentScreen );

            CreateAnimatedEntity( layout.GetEntity( "INFO_TEXT" ), boundingBox, currentScreen );
        }

        protected override void InitializeAnimations() {
            base.InitializeAnimations();

            // Half a second for the common animations. The screen state then picks between fading
            // in from the left and fading out to the left.
            float duration = 0.5f;

            ScreenState screenState = (ScreenState)GetCurrentScreenState();
            InitializeCommonAnimations( true, screenState, duration );

            float MinInitialDelay = GetMinInitialDelay();
            TransitionType transitionType = TransitionType.FROM_LEFT;
            TransitionFlags transitionFlags = TransitionFlags.ALPHA_FADEIN;
            if ( screenState == ScreenState.SCREENSTATE_TRANSITIONOUT ) {
                transitionFlags = TransitionFlags.ALPHA_FADEOUT;
                transitionType = TransitionType.TO_LEFT;
            }

            cynovik.layout.Layout layout = GetLayout( GetCurrentScreen() );
            if ( layout != null ) {
                AnimateEntity( layout.GetEntity( "BTN_BG_1" ), transitionType, transitionFlags, MinInitialDelay );
                AnimateEntity( layout.GetEntity( "BTN_BG_2" ), transitionType, transitionFlags, MinInitialDelay );
                AnimateEntity( layout.GetEntity( "BTN_BG_3" ), transitionType, transitionFlags, MinInitialDelay );

                AnimateEntity( layout.GetEntity( "CASH_1" ), transitionType, transitionFlags, MinInitialDelay );
                AnimateEntity( layout.GetEntity( "CASH_2" ), transitionType, transitionFlags, MinInitialDelay );
                AnimateEntity( layout.GetEntity( "CASH_3" ), transitionType, transitionFlags, MinInitialDelay );

                AnimateEntity( layout.GetEntity( "BTN_TEXT_1" ), transitionType, transitionFlags, MinInitialDelay );
                AnimateEntity( layout.GetEntity( "BTN_TEXT_2" ), transitionType, transitionFlags, MinInitialDelay );
                AnimateEntity( layout.GetEntity( "BTN_TEXT_3" ), transitionType, transitionFlags, MinInitialDelay );

                AnimateEntity( layout.GetEntity( "BTN_1" ), transitionType, transitionFlags, MinInitialDelay );
                AnimateEntity( layout.GetEntity( "BTN_2" ), transitionType, transitionFlags, MinInitialDelay );
                AnimateEntity( layout.GetEntity( "BTN_3" ), transitionType, transitionFlags, MinInitialDelay );

                AnimateEntity( layout.GetEntity( "BTN_BACK" ), transitionType, transitionFlags, MinInitialDelay );

                AnimateEntity( layout.GetEntity( "INFO_TEXT" ), transitionType, transitionFlags, MinInitialDelay );

                // The help button moves on the opposite side, entering from or leaving to the
                // right.
                transitionType = TransitionType.FROM_RIGHT;
                if ( screenState == ScreenState.SCREENSTATE_TRANSITIONOUT ) {
                    transitionType = TransitionType.TO_RIGHT;
                }

                AnimateEntity( layout.GetEntity( "BTN_HELP" ), transitionType, transitionFlags, MinInitialDelay );
            }
        }

        protected override void UpdateCurrentScreen( cynovik.Timestep timestep ) {
            base.UpdateCurrentScreen( timestep );
        }

        protected override void OnPointerPress( cynovik.PointerPressEvent e ) {
        }

        protected override void OnPointerMove( cynovik.PointerMoveEvent e ) {
        }

        protected override void OnPointerRelease( cynovik.PointerReleaseEvent e ) {
        }

        #endregion

        #region Overridden Functions

        /// <summary>
        /// The entity colour is chosen before base construction: cop colour for the cop career,
        /// racer colour otherwise. The back target is read after the base is built and kept for
        /// OnBackPressed and OnErrorDialogConfirm.
        /// </summary>
        public override void OnConstruction()
        {
            if ( GetCurrentScreen() == (int)Screens.SCREEN_STORE )
            {
                sydaro.gamedata.CareerType.CareerType careerType = cynovik.app.Application.GetApplication().GetProgressionManager().GetSelectedCareer();
                if ( careerType == sydaro.gamedata.CareerType.CareerType.CareerType_Cop )
                {
                    SetCurrentLayoutEntityColour( LayoutLayerFactory.GetInstance().GetCopUIEntityColour() );
                }
                else
                {
                    SetCurrentLayoutEntityColour( LayoutLayerFactory.GetInstance().GetRacerUIEntityColour() );
                }
            }

            base.OnConstruction();
            m_InitialBackButton = GetBackButtonScreen();
        }

        protected override void UpdateCheckUnlocks() {
        }

        #endregion

        #region callbacks

        private bool OnBackPressed() {
            if ( GetCurrentScreen() == (int)Screens.SCREEN_STORE ) {
                // go back to wherever we came from
                TransitionToScreen( m_InitialBackButton );
            }

            return true;
        }

        private bool OnItemPressed( int index ) {
            SetSelection( index );

            return true;
        }

        /// <summary>
        /// The purchase check runs before the selection changes. A first press on a slot only logs
        /// a switch and selects it; a press on the already-selected slot logs the buy events and
        /// opens the confirm dialog.
        /// </summary>
        private bool OnPricePressed( int index ) {
            CheckPurchaseItem( index );

            SetSelection( index );

            return true;
        }

        private bool OnHelpPressed() {
            if ( GetCurrentScreen() == (int)Screens.SCREEN_STORE ) {
                TransitionToScreen( (int)Screens.SCREEN_HELP_SCREEN_MAIN );
            }

            return true;
        }
        #endregion

        #region helper functions

        /// <summary>
        /// These helpers address layout 59 directly. The title is BTN_TEXT_n on that layout, while
        /// the price text is the BTN_TEXT entity inside sublayout BTN_n.
        /// </summary>
        private cynovik.layout.AbstractText GetItemTitleRef( int index ) {
            cynovik.layout.Layout layout = GetLayout( 59 );

            String itemEntityName = "BTN_TEXT_" + ( index + 1 );

            return layout.GetTextEntity( itemEntityName );
        }

        private void SetItemHighlight( int index, bool visible ) {
            cynovik.layout.Layout layout = GetLayout( 59 );

            String itemEntityName = "BTN_BG_" + ( index + 1 );
            layout.SetEntityVisible( itemEntityName, visible );
        }

        private cynovik.layout.AbstractText GetItemPriceRef( int index ) {
            cynovik.layout.Layout layout = GetLayout( 59 );

            String itemEntityName = "BTN_" + ( index + 1 );
            cynovik.layout.SubLayout itemBtn = layout.GetSubLayout( itemEntityName );

            return itemBtn.GetLayout().GetTextEntity( "BTN_TEXT" );
        }

        private cynovik.layout.Layout GetItemPriceButton( int index ) {
            cynovik.layout.Layout layout = GetLayout( 59 );

            String itemEntityName = "BTN_" + ( index + 1 );
            cynovik.layout.SubLayout itemBtn = layout.GetSubLayout( itemEntityName );

            return itemBtn.GetLayout();
        }

        private void OnPurchaseConfirm() {
            // not used
        }

        private void OnPurchaseCancel() {
            // do nothing
        }

        /// <summary>
        /// Does nothing while no items are loaded. Sell IDs are logged as strings, and the slot
        /// number is logged 1-based, so slot 0 logs "1".
        /// </summary>
        private void CheckPurchaseItem( int index ) {
            if ( m_StoreItems.Count == 0 ) {
                return;
            }

            if ( index == m_CurSelection ) {
                cynovik.ipsp.IPSP.GetIPSP().LogEAServer( cynovik.ipsp.EAServerEvent.EAEVENT_START_BUY, 2,
                        cynovik.Format_.Format( "{0}", m_StoreItems[index].GetSellID() ) );
                cynovik.ipsp.IPSP.GetIPSP().LogEAServer( cynovik.ipsp.EAServerEvent.EAEVENT_CONFIRM_BUY, 2,
                        cynovik.Format_.Format( "{0}", m_StoreItems[index].GetSellID() ),
                        15, cynovik.Format_.Format( "{0}", index+1 ) );
                DialogOptions options = new DialogOptions( cynovik.TextManager.GetInstance().GetString( "UI_CONFIRM_STORE_PURCHASE" ) );
                options.SetConfirmCallback( new DialogCallback( OnPurchaseConfirm ) );
                options.SetDeclineCallback( new DialogCallback( OnPurchaseCancel ) );
                TransitionToDialog( options );
            } else {
                cynovik.ipsp.IPSP.GetIPSP().LogEAServer( cynovik.ipsp.EAServerEvent.EAEVENT_SWITCH_BUY, 2,
                        cynovik.Format_.Format( "{0}", m_StoreItems[index].GetSellID() ) );
            }
        }

        /// <summary>
        /// Each slot accepts either of two sell IDs, and a later match overwrites an earlier one. A
        /// list is built in small-pack, mega-pack, hot-ticket order only when all three slots were
        /// found. Afterwards the timeout stops and another request is allowed.
        /// </summary>
        void GetItemsCallback( List<cynovik.ipsp.Item> items ) {

            // order items correctly (they aren't saved in any particular order)
            List<cynovik.ipsp.Item> storeItems = new List<cynovik.ipsp.Item>();
            cynovik.ipsp.Item hotTicketItem = null, megaPackItem = null, smallCashPackItem = null;
            for ( int i = 0; i < items.Count; ++i ) {
                switch ( items[i].GetSellID() ) {
                case 825962:
                case 825963:
                    hotTicketItem = items[i];
                    break;

                case 826458:
                case 825966:
                    smallCashPackItem = items[i];
                    break;

                case 825964:
                case 825965:
                    megaPackItem = items[i];
                    break;

                default:
                    break;
                }
            }

            // if we have every item expected, add to item list
            if ( hotTicketItem != null && megaPackItem != null && smallCashPackItem != null ) {
                storeItems.Add( smallCashPackItem );
                storeItems.Add( megaPackItem );
                storeItems.Add( hotTicketItem );
            }

            m_TimeOutTimer = -1f;
            m_IpspRequestSent = false;
        }

        /// <summary>
        /// Clearing m_ShowConnectionDialog lets the connecting dialog close through its update
        /// callback. The error is then shown with the returned code, and the timer and request flag
        /// are reset so a new request can be sent.
        /// </summary>
        void GetItemsErrorCallback( int code ) {
            m_ShowConnectionDialog = false;

            m_ErrorToDisplay = code;
            ShowErrorDialog();
            m_ErrorToDisplay = -1;

            m_TimeOutTimer = -1f;
            m_IpspRequestSent = false;
        }

        /// <summary>
        /// A granted purchase installs the content for that sell ID and logs success with the
        /// context text. Granted or not, the connecting dialog is released and the request state
        /// reset.
        /// </summary>
        void PurchaseItemCallback( int sellId, bool granted ) {
            if ( granted ) {
                DLCManager.GetDLCManager().InstallDLC( "", sellId );
                cynovik.ipsp.IPSP.GetIPSP().LogEAServer(cynovik.ipsp.EAServerEvent.EAEVENT_FINISH_BUY_SUCCESS_FROM_MAIN_MENU,
                        2, cynovik.Format_.Format( "{0}", sellId ), 15, m_Context );
            }

            m_ShowConnectionDialog = false;

            m_TimeOutTimer = -1f;
            m_IpspRequestSent = false;
        }

        void PurchaseItemErrorCallback( int code ) {
            m_ShowConnectionDialog = false;

            m_ErrorToDisplay = code;
            ShowErrorDialog();
            m_ErrorToDisplay = -1;

            m_TimeOutTimer = -1f;
            m_IpspRequestSent = false;
        }

        /// <summary>
        /// Only a MutableText description is updated; any other text entity type is left as it is.
        /// </summary>
        void SetItemDescriptionText( string text ) {
            cynovik.layout.Layout layout = GetLayout( 59 );
            cynovik.layout.AbstractText absDescText = layout.GetTextEntity( "INFO_TEXT" );
            // tested earlier: we only support a mutable text description
            cynovik.layout.MutableText ItemDescriptionText = absDescText as cynovik.layout.MutableText;
            if ( ItemDescriptionText != null ) {
                ItemDescriptionText.SetText( text );
            }
        }

        void UpdateItems() {
            UpdateItemTitles();
            UpdateItemPriceLabels();
            UpdateItemDescriptionText();

            for ( int i = 0; i < STORE_NUM_ITEMS; ++i ) {
                SetItemHighlight( i, m_CurSelection == i );
            }
        }

        /// <summary>
        /// Each title is first set in the large font and measured. If its text box is wider than
        /// twice the BTN_TEXT_n rectangle, it drops to the medium font. For example, a 300-wide
        /// text in a 140-wide rectangle exceeds 280 and gets the medium font.
        /// </summary>
        void UpdateItemTitles() {
            if ( m_StoreItems.Count == 0 ) {
                return;
            }

            for ( int i = 0; i < STORE_NUM_ITEMS; ++i ) {
                cynovik.layout.AbstractText absTitleText = GetItemTitleRef( i );
                // tested earlier: we only support a mutable text description
                if ( absTitleText != null ) {
                    cynovik.layout.MutableText ItemTitleText = absTitleText as cynovik.layout.MutableText;
                    if ( ItemTitleText != null ) {
                        ItemTitleText.SetText( m_StoreItems[i].GetTitle() );

                        // compare the length of the text with a bounding box
                        string selectedFont = "FONT_LARGE_ITALIC_WHITE";
                        ItemTitleText.SetFontDescriptionId( selectedFont );

                        float width = cynovik.app.Application.GetApplication().GetM3GView().GetWidth();
                        float height = cynovik.app.Application.GetApplication().GetM3GView().GetHeight();
                        string entityName = "BTN_TEXT_" + ( (int)i + 1 );

                        cynovik.FloatRectangle boundingBox = GetCurrentLayout().GetEntityRect( entityName, 0, 0, width, height );
                        if ( ItemTitleText.GetTextBoundingBox().Width > boundingBox.Width * 2 ) {
                            selectedFont = "FONT_MEDIUM_ITALIC_WHITE";
                        }
                        ItemTitleText.SetFontDescriptionId( selectedFont );
                    }
                }
            }
        }

        void UpdateItemDescriptionText() {
            if ( m_StoreItems.Count == 0 ) {
                return;
            }

            SetItemDescriptionText( m_StoreItems[(int)m_CurSelection].GetDesc() );
        }

        /// <summary>
        /// The selected slot shows the localized buy text during the BUY phase. The other slots,
        /// and the selected one during the PRICE phase, show the currency symbol followed by the
        /// price in the "n" numeric format.
        /// </summary>
        void UpdateItemPriceLabels() {
            if ( m_StoreItems.Count == 0 ) {
                return;
            }

            for ( int i = 0; i < STORE_NUM_ITEMS; ++i ) {
                cynovik.layout.AbstractText absItemText = GetItemPriceRef( i );
                // tested earlier: we only support a mutable text description
                if ( absItemText != null ) {
                    cynovik.layout.MutableText ItemPriceText = absItemText as cynovik.layout.MutableText;
                    if ( ItemPriceText != null ) {
                        string selectedTextString;
                        if ( i == m_CurSelection && m_SelectedText == SelectedText.SELECTEDTEXT_BUY ) {
                            selectedTextString = cynovik.TextManager.GetInstance().GetString( "UI_BUY" );
                            ItemPriceText.SetText( selectedTextString );
                        } else {
                            selectedTextString = cynovik.Format_.Format( "{0}{1:n}",
                                    m_StoreItems[i].GetCurrencySymbol(),
                                    (float)m_StoreItems[i].GetItemPrice() );
                            ItemPriceText.SetText( selectedTextString );
                        }

                        // compare the length of the text with a bounding box
                        string selectedFont = "FONT_SMALL_ITALIC_WHITE";
                        ItemPriceText.SetFontDescriptionId( selectedFont );

                        const float greyoutBoundingBoxX = 75;
                        // A label wider than 75 in the small font drops to the extra-small font;
                        // the font is set twice so the width is measured with the small font
                        // first.
                        if ( ItemPriceText.GetTextBoundingBox().Width > greyoutBoundingBoxX ) {
                            selectedFont = "FONT_LOCALIZATION_XSMALL_WHITE";
                        }
                        ItemPriceText.SetFontDescriptionId( selectedFont );
                    }
                }
            }
        }

        /// <summary>
        /// Ignored when no items are loaded or the index is already selected. Otherwise the text
        /// phase restarts at BUY with its timer at zero, so a new selection shows the buy text for
        /// a full swap period.
        /// </summary>
        void SetSelection( int index ) {
            if ( m_StoreItems.Count == 0 ) {
                return;
            }

            if ( m_CurSelection != index ) {
                m_SelectedTextTimer = 0;
                m_SelectedText = SelectedText.SELECTEDTEXT_BUY;

                m_CurSelection = index;
                UpdateItemDescriptionText();
                UpdateItemPriceLabels();

                for ( int i = 0; i < STORE_NUM_ITEMS; ++i ) {
                    SetItemHighlight( i, m_CurSelection == i );
                }
            }
        }

        /// <summary>
        /// Toggles every animated store entity except BTN_HELP.
        /// </summary>
        void SetEntitiesVisible(bool visible) {
            cynovik.layout.Layout layout = GetLayout( (int)Screens.SCREEN_STORE );

            layout.SetEntityVisible( "BTN_BG_1", visible );
            layout.SetEntityVisible( "BTN_BG_2", visible );
            layout.SetEntityVisible( "BTN_BG_3", visible );

            layout.SetEntityVisible( "CASH_1", visible );
            layout.SetEntityVisible( "CASH_2", visible );
            layout.SetEntityVisible( "CASH_3", visible );

            layout.SetEntityVisible( "BTN_TEXT_1", visible );
            layout.SetEntityVisible( "BTN_TEXT_2", visible );
            layout.SetEntityVisible( "BTN_TEXT_3", visible );

            layout.SetEntityVisible( "BTN_1", visible );
            layout.SetEntityVisible( "BTN_2", visible );
            layout.SetEntityVisible( "BTN_3", visible );

            layout.SetEntityVisible( "BTN_BACK", visible );

            layout.SetEntityVisible( "INFO_TEXT", visible );
        }
        #endregion

        #region dialog functions

        /// <summary>
        /// The dialog stays up while m_ShowConnectionDialog is true, because its update callback
        /// returns the negation. Starting the timer at 0 arms the 60-second timeout in OnUpdate.
        /// </summary>
        void ShowConnectionDialog() {
            m_ShowConnectionDialog = true;

            DialogOptions options = new DialogOptions( cynovik.TextManager.GetInstance().GetString( "UI_CONNECTING_TO_STORE" ) );
            options.SetUpdateCallback( new DialogUpdateCallback( OnConnectionDialogUpdate ) );
            TransitionToDialog( options );

            m_TimeOutTimer = 0;
        }

        private bool OnConnectionDialogUpdate( cynovik.Timestep t ) {
            // stay in dialog until information about internet state is received
            return !m_ShowConnectionDialog;
        }

        /// <summary>
        /// The text comes from GetErrorString on the current m_ErrorToDisplay, so callers set the
        /// code before calling.
        /// </summary>
        void ShowErrorDialog() {
            DialogOptions options = new DialogOptions( GetErrorString( m_ErrorToDisplay ) );
            options.SetConfirmCallback( new DialogCallback( OnErrorDialogConfirm ) );
            TransitionToDialog( options );
        }

        /// <summary>
        /// With no items loaded, confirming an error leaves the store for the screen recorded in
        /// OnConstruction.
        /// </summary>
        void OnErrorDialogConfirm() {
            if ( m_StoreItems.Count == 0 ) {
                // go away to initial screen
                TransitionToScreen( m_InitialBackButton );
            }
            else {
                // Just return to this screen and provide user options to exit, or attempt reconnection
            }
        }
        #endregion

        #region animation functions

        /// <summary>
        /// Button fill follows the selection only for buttons that are not animating, so a running
        /// animation is not overridden. The glow is shown only on the selected slot, at scale 1.
        /// </summary>
        void UpdateSelectedButton( cynovik.Timestep timestep ) {
            for ( int i = 0; i < m_BuyButtons.Count; ++i ) {
                if ( !m_BuyButtons[i].IsAnimating() ) {
                    m_BuyButtons[i].ButtonFillVisible( m_CurSelection == i );
                }

                cynovik.layout.Entity glow = m_BuyButtons[i].GetButtonLayout().GetEntity( "BTN_GLOW" );
                if ( glow != null ) {
                    glow.SetVisible( m_CurSelection == i );
                    glow.SetScaleX( 1.0f );
                    glow.SetScaleY( 1.0f );
                    if ( glow as cynovik.layout.AbstractColoredEntity != null ) {
                        // The alpha is 255 times the track value, truncated on the cast to a byte;
                        // a value of 0.5 gives 127.
                        System.Byte alpha = (System.Byte)( (float)255 * m_GlowTrack.GetValue() );
                        ( glow as cynovik.layout.AbstractColoredEntity ).SetAlpha( alpha );
                    }
                }
            }

            m_SelectedTextTimer += timestep.GetSeconds();

            // Every TEXT_SWAP_TIME seconds the label flips between BUY and PRICE and the labels
            // are refreshed. Time beyond the threshold is dropped because the timer resets to 0.
            if ( m_SelectedTextTimer >= TEXT_SWAP_TIME ) {
                m_SelectedTextTimer = 0;

                if ( m_SelectedText == SelectedText.SELECTEDTEXT_BUY ) {
                    m_SelectedText = SelectedText.SELECTEDTEXT_PRICE;
                }
                else if ( m_SelectedText == SelectedText.SELECTEDTEXT_PRICE ) {
                    m_SelectedText = SelectedText.SELECTEDTEXT_BUY;
                }

                UpdateItemPriceLabels();
            }
        }

        /// <summary>
        /// The code is negated to build the text key: -1111 gives UI_STORE_ERROR_1111. The no-error
        /// value -1 maps to -2222, giving UI_STORE_ERROR_2222, and a positive code 5 would give
        /// UI_STORE_ERROR_-5.
        /// </summary>
        string GetErrorString(int id) {
            if ( id == -1 ) {
                id = -2222;
            }

            string msg = "UI_STORE_ERROR_" + (-id).ToString();
            string localizedErrorMsg = cynovik.TextManager.GetInstance().GetString( msg );

            return localizedErrorMsg;
        }

        #endregion

        #region member variables
        
		/// <summary>
		/// Holds one entry per slot, in slot order, so index i matches m_CurSelection for slot i.
		/// </summary>
		List< LayoutButton > m_BuyButtons = new
				List< LayoutButton >();

        private float TEXT_SWAP_TIME = 1.0f;
        float m_SelectedTextTimer;
        private SelectedText m_SelectedText;
        KeyframeTrack m_GlowTrack;
        
        String m_Context;

        /// <summary>
        /// -1 when idle, otherwise the seconds since the connecting dialog opened.
        /// </summary>
        float m_TimeOutTimer;
        bool m_RequestedStoreItems;
        bool m_IpspRequestSent;

        /// <summary>
        /// The screen to return to on back, or on confirming an error while no items are loaded.
        /// </summary>
        int m_InitialBackButton;
        List<cynovik.ipsp.Item> m_StoreItems = new List<cynovik.ipsp.Item>();
        int m_CurSelection;

        bool m_ShowConnectionDialog;
        /// <summary>
        /// -1 means no error is pending; any other value is a code turned into a text key by
        /// GetErrorString.
        /// </summary>
        int m_ErrorToDisplay;
        bool m_ShowErrorImmediately;
        #endregion
    };
}
