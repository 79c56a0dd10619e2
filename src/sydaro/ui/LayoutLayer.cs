/*
 * Drives a layered UI screen: the layer holds one layout container per screen number and moves it
 * through a state machine of none, transition in, display, transition out and back to none. Each
 * enabled update passes the timestep to the current layout and its buttons, then
 * UpdateCurrentScreen advances the state once the layout says its transition has ended. When
 * transition out completes, ScreenTransition acts on the pending transition: switch screens inside
 * this layer, replace this layer on the layer stack, push a dialog layer, or remove the layer.
 * Input reaches the layout, the buttons and the factory singleton only while the layer is enabled
 * and displayed. Layouts must be added with AddLayout before OnConstruction, which colours the
 * current layout and builds the shared animated entities for every stored layout.
 */
using System;
using System.Collections.Generic;
using Vectormath.Aos;

using tallavo;

using cynovik;
using cynovik.layout;
using cynovik.app;
using cynovik.ipsp;

namespace sydaro.ui
{
    /// <summary>
    /// Subclasses extend the layer through its virtual hooks (OnLayoutEvent, OnLayoutUpdate,
    /// OnTransitionIn, CreateAnimations and others). Where the in-code comments ask for it, an
    /// override must call the base version so the shared state handling and animation setup still
    /// run.
    /// </summary>
    public class LayoutLayer : SpriteGraphicsLayer
    {
        public enum ArrowPress
        {
            ArrowPress_None,
            ArrowPress_Next,
            ArrowPress_Previous,
        };


        /// <summary>
        /// Target of a fade started by BeginFade. FADETO_NONE fades the fade layer in and returns
        /// from a dialog; the other values fade it out and request transition out, and UpdateFade
        /// acts on the value once the fade finishes.
        /// </summary>
        protected enum FadeTo
        {
            FADETO_NONE,
            FADETO_MOREGAMES,
            FADETO_STORE,
        };
        
        /// <summary>
        /// The initial screen becomes both the current and the next screen, so a TOSCREEN
        /// transition run before any SetNextScreen call stays on the same screen.
        /// </summary>
        public LayoutLayer( int initialScreen ) 
        {
            m_CurrentScreen = initialScreen;
            m_NextScreen = initialScreen;
            m_BackButtonScreen = 0;
            // Starting in NONE matters: TransitionToScreenState only accepts TRANSITIONIN from
            // NONE, and OnDraw draws nothing while the state is NONE.
            m_CurrentScreenState = (int)ScreenState.SCREENSTATE_NONE;
            m_Layouts = new Dictionary<int, LayoutContainer>();
            m_Enabled = true;
            m_BottomLeftPageButtons = new Dictionary<int, List<Entity>>();
            m_BottomRightPageButtons = new Dictionary<int, List<Entity>>();
            m_MinInitialDelay = 0.0f;
            m_NextTransition = sydaro.ui.ScreenTransition.SCREENTRANSITION_NONE;
            m_PreviousTransition = sydaro.ui.ScreenTransition.SCREENTRANSITION_NONE;
            m_FadeLayer = null;
            m_FadeTo = FadeTo.FADETO_NONE;
            m_Fading = false;
            // Cleared so that whichever of OnConstruction or PreConstruct runs first builds the
            // animations, and only that one.
            m_Constructed = false;
        }
        
        /// <summary>
        /// Undoes the listener registration made in OnConstruction before the base teardown runs.
        /// </summary>
        public override void Destructor()
        {
            LayoutLayerFactory.GetInstance().RemoveEventListener(this);

            base.Destructor();
        }
        
        /// <summary>
        /// The first layout stored for a screen is kept. A second AddLayout call with the same
        /// screen number is ignored and does not replace it.
        /// </summary>
        public void AddLayout(int screen, LayoutContainer layoutContainer) 
        {
            if (!m_Layouts.ContainsKey(screen))
            {
                m_Layouts[screen] = layoutContainer;
            }
        }        
        
        /// <summary>
        /// Tells the factory which screen is now showing and registers this layer as a listener.
        /// The back button target is then read from the factory's stack of previous screens. A
        /// layout for the current screen must already be stored, because the colour update
        /// dereferences the current layout without a null check.
        /// </summary>
        public virtual void OnConstruction() 
        {
            LayoutLayerFactory.GetInstance().ChangedToScreen( GetCurrentScreen() );
            LayoutLayerFactory.GetInstance().AddEventListener(this);

            SetBackButtonScreen( LayoutLayerFactory.GetInstance().GetPreviousScreenOnStack() );
            
            // UpdateCurrentLayoutEntityColour runs exactly once either way. In trial mode it runs
            // before the input callbacks are set up, otherwise after.
            if( SYDARO.TrialMode ) 
            {
                UpdateCurrentLayoutEntityColour();
            }

            InitializeInputCallbacksOnLayouts();
      
			if ( !SYDARO.TrialMode ) 
	        {
                UpdateCurrentLayoutEntityColour();
            }

	        // Guarded by the same flag PreConstruct sets, so a layer that was preconstructed does
	        // not clear and rebuild its animated entities here.
	        if( !m_Constructed )
                CreateAnimations();

            // Accepted only from NONE. It runs OnTransitionIn, which resets the buttons, and marks
            // the current layout as in transition.
            TransitionToScreenState( (int)ScreenState.SCREENSTATE_TRANSITIONIN );

            m_Constructed = true;
        }
        
        /// <summary>
        /// While enabled and displayed, the hardware back key is turned into a tap. Every layout
        /// button that reports a back-key centre gets a synthetic press and release at that point,
        /// sent through OnEvent. The method returns true if any of those synthetic events was
        /// handled; in every other state it returns false.
        /// </summary>
        public override bool OnHardBackKeyEvent()
        {
            if ( m_Enabled  && GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_DISPLAY)
            {
                int x = -1;
                int y = -1;
                bool backButtonHandled = false;

                foreach (LayoutButton button in m_LayoutButtons)
                {
                    if (button.GetBackKeyCenterIfAny(out x, out y))
                    {
                        PointerPressEvent pressEvent = new PointerPressEvent(x, y, 0);
                        PointerReleaseEvent releaseEvent = new PointerReleaseEvent(x, y, 0);
                        // Uses |= rather than || so the release is always dispatched, even after
                        // the press has already been handled.
                        backButtonHandled |= OnEvent(pressEvent);
                        backButtonHandled |= OnEvent(releaseEvent);
                    }
                }

                return backButtonHandled;
            }

            return false;
        }

        /// <summary>
        /// Handles events in three parts. A dialog-opened event pushes a displayed non-dialog
        /// screen into transition out. A layer-remove event clears animated entities. Full input
        /// dispatch then happens only in the displayed state, and OnLayoutEvent supplies the return
        /// value on every path.
        /// </summary>
        public override bool OnEvent( Event event_ )
        {
            // Dialog screens are exempt, so a dialog layer does not transition itself out when the
            // dialog-opened event arrives.
            if ( event_.GetType() == (int)sydaro.GameEvent.GameEvent.UI_DIALOG_OPENED && !IsDialogScreen( GetCurrentScreen() ) )
            {
                if ( GetCurrentScreenState() == (int) ScreenState.SCREENSTATE_DISPLAY )
                {
                    TransitionToScreenState( (int) ScreenState.SCREENSTATE_TRANSITIONOUT );
                }
            }
            
             // Runs in any state, before the display check. The layout's animated entities are
             // dropped even while the layer is disabled or mid-transition.
             if ( event_.GetType() == (int)Event.CoreEventType.LAYER_REMOVE )
             {
                 ClearAnimatedEntities();
             }

            // During transitions, when disabled, or in NONE, the layout, buttons and factory never
            // see the event. Only the dialog-closed check and OnLayoutEvent below run.
            if ( m_Enabled && GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_DISPLAY )
            {
                LayoutContainer layout = null;
            
                if( m_Layouts.TryGetValue( m_CurrentScreen, out layout ) ) 
                {
                    layout.OnEvent( event_ );
                }

                // Each button sees the event even after another has claimed it. OnButtonPressed
                // runs once per event, however many buttons reacted.
                bool bbuttonPress = false;
                foreach( LayoutButton button in m_LayoutButtons )
                {
                    bbuttonPress |= button.OnEvent( event_ );
                }

                if ( bbuttonPress )
                {
                    OnButtonPressed();
                }

                // The factory receives the event after the layout and the buttons, and only in the
                // displayed state.
                LayoutLayerFactory.GetInstance().OnEvent( event_ );
            
                // The event type id picks the hook, and the as-cast guards against a mismatched
                // class. A null cast result simply skips the hook.
                if ( event_.GetType() == (int)Event.CoreEventType.POINTER_PRESS ) 
                {
                    PointerPressEvent pressEvent = event_ as PointerPressEvent;
                    if ( pressEvent != null )
                    {
                        OnPointerPress( pressEvent );
                    }
                }
                else if ( event_.GetType() == (int)Event.CoreEventType.POINTER_MOVE ) 
                {
                    PointerMoveEvent moveEvent = event_ as PointerMoveEvent;
                    if ( moveEvent != null )
                    {
                        OnPointerMove( moveEvent );
                    }
                }
                else if ( event_.GetType() == (int)Event.CoreEventType.POINTER_RELEASE ) 
                {
                    PointerReleaseEvent releaseEvent = event_ as PointerReleaseEvent;
                    if ( releaseEvent != null )
                    {
                        OnPointerRelease( releaseEvent );
                    }
                }
                
                // In the displayed state the result comes only from OnLayoutEvent. Whatever the
                // layout, buttons or factory returned does not affect it.
                return OnLayoutEvent(event_);
            }


            // Reached only outside the displayed state, which is where the layer sits after
            // transitioning out for a dialog. A layer with no layer stack ignores the close.
            if( event_.GetType() == (int)sydaro.GameEvent.GameEvent.UI_DIALOG_CLOSED && GetLayerStack() != null ) 
            {
                ReturnFromDialog();            
		    }              
        
			return OnLayoutEvent(event_);
		}

		/// <summary>
		/// Order per frame: the layout updates with the current state, then the subclass hook, then
		/// the buttons, then the state machine, then the unlock check. Only OnLayoutUpdate's result
		/// is returned. A disabled layer runs none of this and returns false, so it also stays
		/// frozen at whatever transition step it had reached.
		/// </summary>
		public override bool OnUpdate( Timestep timestep )
		{
            bool returnVal = false;
            if ( m_Enabled )
		    {
			    LayoutContainer layout = null;

                if( m_Layouts.TryGetValue( m_CurrentScreen, out layout ) ) 
                {
                    layout.OnUpdate( timestep, (ScreenState)GetCurrentScreenState() );
                }

                returnVal = OnLayoutUpdate(timestep);

                foreach (LayoutButton button in m_LayoutButtons)
                {
                    button.OnUpdate( timestep );
                }

			    // Runs after the layout update, so IsTransitioning sees the layout's progress from
			    // this same frame.
			    UpdateCurrentScreen( timestep );
                // Checked after the state machine step, so the frame that reaches DISPLAY already
                // runs the unlock check.
                if( GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_DISPLAY ) 
                {
                    UpdateCheckUnlocks();
                }
		    }
		    
		    return returnVal;
		}
		
		/// <summary>
		/// Default returns false, which is the value OnEvent passes back when no subclass overrides
		/// it.
		/// </summary>
		public virtual bool OnLayoutEvent( Event event_ ) 
        {
            return false;
        }
        
        /// <summary>
        /// Default returns false, and OnUpdate returns this value unchanged.
        /// </summary>
        public virtual bool OnLayoutUpdate( Timestep timestep ) 
        {
            return false;
        }
        
        /// <summary>
        /// Ignored once the layer is in TRANSITIONWITHREMOVE. Otherwise the event is posted and the
        /// pending transition and target screen are recorded. The state change itself only takes
        /// effect from DISPLAY; in other states the recorded target waits for the next transition
        /// out that completes.
        /// </summary>
        public virtual void TransitionToScreen( int nextScreen ) 
        {
            if ( GetCurrentScreenState() == (int) ScreenState.SCREENSTATE_TRANSITIONWITHREMOVE )
            {
                return;
            }

            LayoutLayerFactory.GetInstance().PostEvent( new ScreenTransitionEvent( GetCurrentScreen(), nextScreen ) );
            
            SetNextTransition( sydaro.ui.ScreenTransition.SCREENTRANSITION_TOSCREEN );
            
            SetNextScreen( nextScreen );
            
            TransitionToScreenState( (int)ScreenState.SCREENSTATE_TRANSITIONOUT );
        }

        /// <summary>
        /// Uses the whole view, from (0,0) to the view's width and height, as the parent rectangle.
        /// </summary>
        public static void UpdateSubLayoutBar( SubLayout sublayout, float normalisedPosition ) 
        {
            FloatRectangle parentRect = new FloatRectangle(0, 0, 
                                                           Application.GetApplication().GetM3GView().GetWidth(),
                                                           Application.GetApplication().GetM3GView().GetHeight());
            UpdateSubLayoutBar( sublayout, normalisedPosition, parentRect );
        }

        /// <summary>
        /// Clips the sublayout to a slanted bar whose width follows normalisedPosition, which is
        /// not clamped. Here indent is 0.3 of the height, and offset is 4 above a height of 30, 1
        /// above a height of 7, otherwise 0. Example: a 200×40 rect at (0,0) with position 0.5
        /// gives indent 12, offset 4, width (200−8)×0.5+8=104, and vertices (0,40), (12,4),
        /// (100,4), (88,40).
        /// </summary>
        public static void UpdateSubLayoutBar( SubLayout sublayout, float normalisedPosition, FloatRectangle parentRect ) 
        {
            FloatRectangle subLayoutRect = sublayout.GetRect( parentRect.Left, parentRect.Top, parentRect.Width, parentRect.Height );
            float indent = (subLayoutRect.Height / 7.0f) * 2.1f;
            float offset = 0.0f;
            if ( subLayoutRect.Height > 30.0f )
            {
                offset = 4.0f;
            }
            else if ( subLayoutRect.Height > 7.0f )
            {
                offset = 1.0f;
            }

            // At 0 the bar keeps width indent−offset, so the slanted end is still drawn. At 1 it
            // spans the full sublayout width.
            subLayoutRect.Width = ( (subLayoutRect.Width - (indent-offset) ) * normalisedPosition ) + ( indent-offset );
    
            // An existing polygon clip is reused and overwritten. Any other kind of clip region,
            // or none at all, is replaced with a new polygon.
            ClipPolygon clipPolygon = sublayout.GetClipRegion() as ClipPolygon;
            if (clipPolygon == null)
            {
                clipPolygon = new ClipPolygon();
            }

            clipPolygon.SetVertices(new Vector2( subLayoutRect.MinX(), subLayoutRect.MaxY()),
                                    new Vector2( subLayoutRect.MinX() + indent, subLayoutRect.MinY() + offset),
                                    new Vector2( subLayoutRect.MaxX() - offset, subLayoutRect.MinY() + offset),
                                    new Vector2( subLayoutRect.MaxX() - indent - offset, subLayoutRect.MaxY()) );

           sublayout.SetClipRegion( clipPolygon );
        }
        
        /// <summary>
        /// The next screen is set to the current one, so the screen does not change. Once
        /// transition out completes, ScreenTransition creates the dialog from the stored options
        /// and pushes it above this layer, which stays on the stack in NONE.
        /// </summary>
        public virtual void TransitionToDialog( DialogOptions dialogOptions )
        {
            if ( GetCurrentScreenState() == (int) ScreenState.SCREENSTATE_TRANSITIONWITHREMOVE )
            {
                return;
            }

            SetNextTransition( sydaro.ui.ScreenTransition.SCREENTRANSITION_TODIALOG );
            
            m_DialogOptions = dialogOptions;
            
            SetNextScreen( GetCurrentScreen() );
            
            TransitionToScreenState( (int)ScreenState.SCREENSTATE_TRANSITIONOUT );
        }
        
        /// <summary>
        /// Called when a dialog closes and from BeginFade(FADETO_NONE). It runs ScreenTransition
        /// directly instead of waiting for a transition out. After a normal dialog the next screen
        /// still equals the current one, so the TOSCREEN branch resets the animations and runs
        /// transition in again on the same screen.
        /// </summary>
        public virtual void ReturnFromDialog()
        {
            if ( GetCurrentScreenState() == (int) ScreenState.SCREENSTATE_TRANSITIONWITHREMOVE )
            {
                return;
            }

            // Set before the call, so IsDialogTransition reports true while the re-entry runs.
            // Overrides such as OnTransitionIn can use it to tell a return from a dialog apart
            // from a fresh entry.
            SetPreviousTransition( sydaro.ui.ScreenTransition.SCREENTRANSITION_TODIALOG );
            
            // Options that are still pending mean a dialog was requested but never created.
            // Keeping TODIALOG makes ScreenTransition create and push it now.
            if ( m_DialogOptions != null )
            {
                SetNextTransition( sydaro.ui.ScreenTransition.SCREENTRANSITION_TODIALOG );
            }
            else if ( !m_Fading  || m_FadeTo == FadeTo.FADETO_NONE )
            {
                // A transition already recorded is kept. An unset one becomes TOSCREEN. While
                // fading out to another target, an unset transition stays NONE, and
                // ScreenTransition then only attempts the move to state NONE.
                if ( GetNextTransition() == sydaro.ui.ScreenTransition.SCREENTRANSITION_NONE )
                {
                    SetNextTransition( sydaro.ui.ScreenTransition.SCREENTRANSITION_TOSCREEN ); 
                }
            }

            ScreenTransition( GetNextTransition() );
            
            // Afterwards the used transition moves to previous and next is cleared, the same
            // hand-over ScreenTransition() performs.
            SetPreviousTransition( GetNextTransition() );
            
            SetNextTransition( sydaro.ui.ScreenTransition.SCREENTRANSITION_NONE );
        }

        /// <summary>
        /// Once transition out completes, ScreenTransition takes the layer off the stack and calls
        /// OnRemovedTransition. The state is not set to TRANSITIONWITHREMOVE here.
        /// </summary>
        public virtual void TransitionAndRemove()
        {
            SetNextTransition( sydaro.ui.ScreenTransition.SCREENTRANSITION_REMOVE );

            TransitionToScreenState( (int) ScreenState.SCREENSTATE_TRANSITIONOUT );
        }
        
        public bool GetEnabled()
        {
            return m_Enabled;
        }
        
        public void SetEnabled( bool enabled )
        {
            m_Enabled = enabled;
        }
        
        /// <summary>
        /// Lets the animations be built before OnConstruction. The shared flag makes OnConstruction
        /// skip rebuilding them.
        /// </summary>
        public void PreConstruct() 
        {
            if( !m_Constructed )
                CreateAnimations();

            m_Constructed = true;
        }
        
        /// <summary>
        /// Only the fields change. The factory is not told and the screen state is left as it is.
        /// </summary>
        public void SetInitialScreen( int screen )
        {
            m_CurrentScreen = screen;
            m_NextScreen = screen;
        }
        
        public virtual void OnButtonPressed()
        {
        }
        
        /// <summary>
        /// Nothing is drawn when disabled, in NONE (before construction or while a dialog sits
        /// above after transition out), or in TRANSITIONWITHREMOVE. Only the current screen's
        /// layout is drawn.
        /// </summary>
        public override void OnDraw( SpriteGraphics sg) 
        { 
            if ( m_Enabled == false || GetCurrentScreenState() == (int) ScreenState.SCREENSTATE_NONE || 
                 GetCurrentScreenState() == (int) ScreenState.SCREENSTATE_TRANSITIONWITHREMOVE )
            {
                return;
            }
            LayoutContainer layout = null;
            {
                
                if( m_Layouts.TryGetValue( m_CurrentScreen, out layout ) ) 
                {
                    layout.OnDraw( sg );
                }
            }
        }

        /// <summary>
        /// Previous is cleared first, so IsDialogTransition during the call reflects only the
        /// pending transition. Moving next into previous and clearing next means each pending
        /// transition is acted on once.
        /// </summary>
        protected virtual void ScreenTransition()
        {
            SetPreviousTransition(sydaro.ui.ScreenTransition.SCREENTRANSITION_NONE);
            
            ScreenTransition( GetNextTransition() );
            
            SetPreviousTransition(GetNextTransition());
            
            SetNextTransition( sydaro.ui.ScreenTransition.SCREENTRANSITION_NONE );
        }
        
        //classes that inherit from this should call base.ScreenTransition when transitioning with a flag that this class understands
        protected virtual void ScreenTransition( ScreenTransition transition ) 
        {
            // Takes effect only from TRANSITIONOUT. When called from ReturnFromDialog the layer is
            // already in NONE and this request is ignored.
            TransitionToScreenState( (int)ScreenState.SCREENSTATE_NONE );
            
            if( transition == sydaro.ui.ScreenTransition.SCREENTRANSITION_TOSCREEN ) 
            {
                // Needs a layout for the current screen, since the dictionary indexer throws
                // KeyNotFoundException otherwise.
                m_Layouts[ GetCurrentScreen() ].ResetAnimations();
                
                // A target screen stored in this layer is switched in place. Any other target
                // replaces this layer with a new one built by the factory.
                if( ContainsScreen( GetNextScreen() ) )
                {
                    LayoutLayerFactory.GetInstance().ChangedToScreen( GetNextScreen() );
                    
                    SetBackButtonScreen( LayoutLayerFactory.GetInstance().GetPreviousScreenOnStack() );

                    // Must come before the TRANSITIONIN request, so SetCurrentScreenState flags
                    // the new screen's layout as in transition rather than the old one's.
                    SetCurrentScreen( GetNextScreen() );

                    UpdateCurrentLayoutEntityColour();
                    
                    TransitionToScreenState((int) ScreenState.SCREENSTATE_TRANSITIONIN );
                }
                else
                {
                    // The stack is held in a local before this layer is removed, and the push uses
                    // that local rather than asking again afterwards.
                    LayerStack layerStack = GetLayerStack();

                    // remove ourself and add our successor
                    GetLayerStack().Remove( this );
                    
                    LayoutLayer layer = LayoutLayerFactory.GetInstance().CreateLayoutLayer(GetNextScreen());

                    // If the factory returns null for the target screen, this layer is removed and
                    // nothing takes its place.
                    if ( layer != null )
                        layerStack.Push( layer );
                }
            }
            else if( transition == sydaro.ui.ScreenTransition.SCREENTRANSITION_TODIALOG ) 
            {
                if( m_DialogOptions != null ) 
                {
                    LayoutLayer layer = LayoutLayerFactory.GetInstance().CreateDialog( m_DialogOptions );
                    // Cleared so that ReturnFromDialog later finds no pending options and defaults
                    // to TOSCREEN instead of creating the dialog again.
                    m_DialogOptions = null;

                    if ( layer != null )
                        GetLayerStack().Push( layer );
                }
            }
            else if( transition == sydaro.ui.ScreenTransition.SCREENTRANSITION_REMOVE )
            {
                // Any transition value not handled above only gets the attempted state change at
                // the top of this method.
                GetLayerStack().Remove( this );
                
                OnRemovedTransition();
            }
        }
        
        //Classes definning more states beyond the basic ones above
        //should call base class's functionality
        protected virtual void OnTransitionIn()
        {
            // Resets every layout button at the start of transition in.
            this.InitializeAnimations();
        }
        
        protected virtual void OnFinishedTransitionIn()
        {
        }
        
        /// <summary>
        /// Also called when leaving DISPLAY, after pointer input has been cancelled.
        /// </summary>
        protected virtual void OnTransitionOut()
        {
            this.InitializeAnimations();
        }
        
        /// <summary>
        /// Accepts exactly five moves: NONE→TRANSITIONIN, TRANSITIONIN→DISPLAY,
        /// DISPLAY→TRANSITIONOUT, TRANSITIONOUT→NONE and NONE→TRANSITIONWITHREMOVE. Any other
        /// request leaves the state unchanged. The state event is still posted on every call,
        /// carrying the state as it stands afterwards.
        /// </summary>
        protected virtual void TransitionToScreenState( int nextScreenState )
        {
            //classes that inherit from this should call base.TransitionToScreenState when transitioning with a flag that this class understands
            ScreenState currentScreenState = (ScreenState)GetCurrentScreenState();

            if ( currentScreenState == ScreenState.SCREENSTATE_NONE && nextScreenState == (int)ScreenState.SCREENSTATE_TRANSITIONIN )
            {
                SetCurrentScreenState( nextScreenState );
                OnTransitionIn();
            }
            else if ( currentScreenState == ScreenState.SCREENSTATE_TRANSITIONIN && nextScreenState == (int)ScreenState.SCREENSTATE_DISPLAY )
            {
                SetCurrentScreenState( nextScreenState );
                OnFinishedTransitionIn();
            }
            else if (currentScreenState == ScreenState.SCREENSTATE_DISPLAY && nextScreenState == (int)ScreenState.SCREENSTATE_TRANSITIONOUT )
            {
                // Cancelled before the state changes, so a button that is half pressed cannot
                // complete a press once the layer has left DISPLAY.
                CancelPointerInput();
                SetCurrentScreenState( nextScreenState );
                OnTransitionOut();
            }
            else if (currentScreenState == ScreenState.SCREENSTATE_TRANSITIONOUT && nextScreenState == (int)ScreenState.SCREENSTATE_NONE )
            {
                SetCurrentScreenState( nextScreenState );
            }
            else if (currentScreenState == ScreenState.SCREENSTATE_NONE && nextScreenState == (int)ScreenState.SCREENSTATE_TRANSITIONWITHREMOVE)
            {
                SetCurrentScreenState( nextScreenState );
            }

            LayoutLayerFactory.GetInstance().PostEvent( new ScreenStateTransitionEvent( GetCurrentScreen(), GetCurrentScreenState() ) );
        }
        
        /// <summary>
        /// Resets every layout button, then posts three cancel events at (0,0) whose third argument
        /// is 0, 1 and 2.
        /// </summary>
        protected void CancelPointerInput()
        {
            foreach( LayoutButton button in m_LayoutButtons )
            {
                button.Reset();
            }
				
		    LayoutLayerFactory.GetInstance().PostEvent(new PointerCancelEvent( 0, 0, 0 ) );
		    LayoutLayerFactory.GetInstance().PostEvent(new PointerCancelEvent( 0, 0, 1 ) );
            LayoutLayerFactory.GetInstance().PostEvent(new PointerCancelEvent( 0, 0, 2 ) );
        }
            
        protected virtual void InitializeInputCallbacksOnLayouts()
        {
            
        }
        
        /// <summary>
        /// Clears every stored layout's animated entities, then re-adds the shared ones. Overrides
        /// should call this first and then register their own entities, or the clear would remove
        /// them.
        /// </summary>
        protected virtual void CreateAnimations()
        {
            //classes that inherit from this should call base.CreateAnimations
               
            Dictionary< int, LayoutContainer >.ValueCollection layouts = m_Layouts.Values;
            
            //remove all animated entities out of the layouts. 
            //they will be re-added as part of the class...
            foreach( LayoutContainer layout in layouts ) 
            {
                layout.ClearAnimations();
            }
            
            CreateCommonAnimations();
        }
        
        /// <summary>
        /// Resetting the buttons keeps a button animation that has already played from playing
        /// again on the next transition.
        /// </summary>
        protected virtual void InitializeAnimations()
        {
            //Reset the buttons so their animation won't play again.
            foreach( LayoutButton button in m_LayoutButtons )
            {
                button.Reset();
            }
        }

        /// <summary>
        /// TRANSITIONIN moves to DISPLAY once the layout is no longer in transition. TRANSITIONOUT
        /// runs ScreenTransition only when the layout has finished and the factory's UI camera is
        /// not animating as well. DISPLAY, NONE and any other value do nothing here.
        /// </summary>
        protected virtual void UpdateCurrentScreen( Timestep timestep )
        {
            //classes that inherit from this should call base.UpdateCurrentScreen

            ScreenState currentScreenState = (ScreenState)GetCurrentScreenState();
            switch ( currentScreenState )
            {
                case ScreenState.SCREENSTATE_TRANSITIONIN :
                {
                    if ( !IsTransitioning() )
                    {                    
                        TransitionToScreenState( (int)ScreenState.SCREENSTATE_DISPLAY );
                    }
                    break;
                }
                case ScreenState.SCREENSTATE_DISPLAY :
                {
                    break;
                }
                case ScreenState.SCREENSTATE_TRANSITIONOUT :
                {
                    if ( !LayoutLayerFactory.GetInstance().IsUICameraAnimating() && !IsTransitioning() )
                    {
                        ScreenTransition();
                    }
                    break;
                }
                case ScreenState.SCREENSTATE_NONE :
                default :
                {
                }
                break;
            }
        }

        protected virtual bool IsTransitioning()
        {
            // Needs a layout for the current screen; the indexer throws otherwise. The flag it
            // reads is set by SetCurrentScreenState on entering either transition state.
            LayoutContainer layout = m_Layouts[GetCurrentScreen()];
            return layout.IsInTransition();
        }

        protected bool IsAnimating()
        {
            // Uses the same indexer, so it carries the same requirement of a layout for the
            // current screen.
            LayoutContainer layout = m_Layouts[GetCurrentScreen()];
            return layout.IsAnimating();
        }


        protected virtual void OnPointerPress( PointerPressEvent e ) 
        { 
            //Classes that inherit from this class should call these functions
        }
        
        protected virtual void OnPointerMove( PointerMoveEvent e ) 
        { 
            //Classes that inherit from this class should call these functions
        }
        
        protected virtual void OnPointerRelease( PointerReleaseEvent e ) 
        { 
            //Classes that inherit from this class should call these functions
        } 
        
        /// <summary>
        /// Returns null when no layout is stored for the current screen.
        /// </summary>
        protected Layout GetCurrentLayout() 
        {
            LayoutContainer layout = null;
            
            if( m_Layouts.TryGetValue( GetCurrentScreen(), out layout ) ) 
            {
                return layout.GetLayout();
            }
            
            return null;
        }
        
        protected int GetCurrentScreen() { return m_CurrentScreen; }
        protected int GetNextScreen() { return m_NextScreen; }
        protected int GetBackButtonScreen() { return m_BackButtonScreen; }
        protected int GetCurrentScreenState() { return m_CurrentScreenState; }

        protected void SetCurrentScreen( int currentScreen ) { m_CurrentScreen = currentScreen; }
        protected void SetNextScreen( int nextScreen ) { m_NextScreen = nextScreen; }
        protected void SetBackButtonScreen( int backButtonScreen ) { m_BackButtonScreen = backButtonScreen; }
        
        /// <summary>
        /// Entering TRANSITIONIN or TRANSITIONOUT flags the current layout as in transition, so
        /// IsTransitioning reports true until the layout itself reports otherwise. The other states
        /// leave the flag untouched.
        /// </summary>
        protected void SetCurrentScreenState( int currentScreenState ) 
        { 
            m_CurrentScreenState = currentScreenState;
            if ( m_CurrentScreenState == (int)ScreenState.SCREENSTATE_TRANSITIONIN ||
                 m_CurrentScreenState == (int)ScreenState.SCREENSTATE_TRANSITIONOUT ) 
            {
                LayoutContainer layout = null;
                if( m_Layouts.TryGetValue( m_CurrentScreen, out layout ) )
                {
                    layout.SetIsInTransition( true );
                }
            }
        }
        
        protected void SetNextTransition( ScreenTransition nextTransition ) { m_NextTransition = nextTransition; }
        protected ScreenTransition GetNextTransition() { return m_NextTransition; }
        
        protected void SetPreviousTransition( ScreenTransition previousTransition ) { m_PreviousTransition = previousTransition; }
        protected ScreenTransition GetPreviousTransition() { return m_PreviousTransition; }
        
        protected virtual void OnRemovedTransition()
        {
        }
        
        /// <summary>
        /// True when either the pending or the last-run transition is TODIALOG. For example, during
        /// ReturnFromDialog previous is TODIALOG before ScreenTransition runs.
        /// </summary>
        protected bool IsDialogTransition()
        {
            return ( GetNextTransition() == sydaro.ui.ScreenTransition.SCREENTRANSITION_TODIALOG || GetPreviousTransition() == sydaro.ui.ScreenTransition.SCREENTRANSITION_TODIALOG );
        }

        protected virtual void UpdateCheckUnlocks()
        {
        }

        protected Layout GetLayout(int screen)
        {
            LayoutContainer layout = null;

            if (m_Layouts.TryGetValue(screen, out layout))
            {
                return layout.GetLayout();
            }

            return null;
        }

        protected TexturePack GetCurrentTexturePack()
        {
            LayoutContainer layout = null;
            
            if( m_Layouts.TryGetValue( m_CurrentScreen, out layout ) ) 
            {
                return layout.GetTexturePack();
            }
            
            return null;
        }
        
        /// <summary>
        /// Falls back to white when no layout is stored for the current screen.
        /// </summary>
        protected Color GetCurrentLayoutEntityColour()
        {
            LayoutContainer layout = null;
            
            if( m_Layouts.TryGetValue( m_CurrentScreen, out layout ) ) 
            {
                return layout.GetLayoutEntityColour();
            }
            
            return Color.WHITE;
        }

        protected bool ContainsScreen( int screen )
        {
            return m_Layouts.ContainsKey( screen );
        }

        /// <summary>
        /// Dereferences the current layout without a check, so a layout must be stored for the
        /// current screen. The colour goes to the layout's coloured entities (second argument 1)
        /// and to every layout button icon.
        /// </summary>
        protected void UpdateCurrentLayoutEntityColour()
        {
            GetCurrentLayout().SetColoredEntityColors(GetCurrentLayoutEntityColour(), 1);
            foreach (LayoutButton button in m_LayoutButtons)
            {
                button.SetIconColour(GetCurrentLayoutEntityColour());
            }
        }
        
        protected void SetCurrentLayoutEntityColour( Color newColor )
        {
            LayoutContainer layout = null;
            
            if( m_Layouts.TryGetValue( m_CurrentScreen, out layout ) ) 
            {
                layout.SetLayoutEntityColour( newColor );
            }
        }
        
        /// <summary>
        /// Career 1 counts as cop; every other value counts as racer.
        /// </summary>
        protected void UpdateColourForCareer( int career )
        {
            UpdateColourForCareer( career == 1 );
        }
        

        /// <summary>
        /// Stores the factory's career colour on the current layout, then pushes it out to the
        /// entities and button icons.
        /// </summary>
        protected void UpdateColourForCareer( bool isCop )
        {
            if ( isCop )
            {
                SetCurrentLayoutEntityColour( LayoutLayerFactory.GetInstance().GetCopUIEntityColour() );
            }
            else
            {
                SetCurrentLayoutEntityColour( LayoutLayerFactory.GetInstance().GetRacerUIEntityColour() );
            }

            UpdateCurrentLayoutEntityColour();
        }

        protected DialogOptions GetDialogOptions()
        {
            return m_DialogOptions;
        }
        
        protected void AddButton( Button newButton )
        {
            //Fill in classes that inherit from this button when it becomes deprecated
            m_Buttons.Add( newButton );
        }
        
        /// <summary>
        /// Buttons added here take part in event dispatch, per-frame updates, back-key handling,
        /// resets and icon colouring.
        /// </summary>
        protected void AddButton( LayoutButton newButton )
        {
            m_LayoutButtons.Add( newButton );
        }        
        
        //Returns null if the entity is not being managed by a LayoutButton
        protected LayoutButton GetLayoutButton( Entity entity )
        {
            // Linear scan in insertion order; the first button whose entity matches is returned.
            foreach( LayoutButton btn in m_LayoutButtons )
            {
                if ( btn.GetEntity() == entity )
                {
                    return btn;
                }
            }
            
            return null;
        }
        
        /// <summary>
        /// Reuses the screen's existing animated entity for this entity, or makes a new one from
        /// rect, then adds it to that screen's layout. A layout must exist for the screen, since
        /// the indexer throws otherwise. The returned entity lets callers set further targets.
        /// </summary>
        protected AnimatedEntity CreateAnimatedEntity( Entity entity, FloatRectangle rect, int screen )
        {
            AnimatedEntity animatedEntity = m_Layouts[ screen ].GetAnimatedEntity( entity );
            if ( animatedEntity == null )
                animatedEntity = new AnimatedEntity( entity, rect );
            m_Layouts[ screen ].AddAnimatedEntity( animatedEntity );
            return animatedEntity;
        }
        
        protected void CreateCommonAnimations()
        {
            // Every rectangle in this method is taken relative to the full view size.
            float width = Application.GetApplication().GetM3GView().GetWidth();
            float height = Application.GetApplication().GetM3GView().GetHeight();
        
            FloatRectangle rect;
            //must contain a background entity in each screen, assuming it has been setup as part of the layout xml
            foreach( KeyValuePair<int, LayoutContainer> layout in m_Layouts )
            {
                Layout ourLayout = layout.Value.GetLayout();
                
                //create the background entity    
                String bgEntityID = "BG";
                // The BG sublayout's presence is the test, but the animated entity is built from
                // the layout entity with the same id.
                SubLayout bgSubLayout = ourLayout.GetSubLayout( bgEntityID );
                if ( bgSubLayout != null )
                {
                    Layout bgSubLayoutLayout = bgSubLayout.GetLayout();
                    rect = ourLayout.GetEntityRect( bgEntityID, 0 , 0, width, height );
                    CreateAnimatedEntity( ourLayout.GetEntity( bgEntityID ), rect, layout.Key );
                }
                
                //create the bottom left buttons
                String bottomLeftSubLayoutID = "UI_BUTTON_BACK_HOME";
                SubLayout bottomLeftSubLayout = ourLayout.GetSubLayout( bottomLeftSubLayoutID );
                if ( bottomLeftSubLayout != null )
                {
                    Layout bottomLeftLayout = bottomLeftSubLayout.GetLayout();
                    rect = ourLayout.GetEntityRect( bottomLeftSubLayoutID, 0, 0, width, height );
                    AddBottomLeftPageButton( bottomLeftSubLayoutID, "BTN_HOME", rect, layout.Key );
                    AddBottomLeftPageButton( bottomLeftSubLayoutID, "BTN_BACK", rect, layout.Key );
                }
                else
                {
                    bottomLeftSubLayoutID = "UI_BUTTON_BACK";
                    bottomLeftSubLayout = ourLayout.GetSubLayout( bottomLeftSubLayoutID );
                    if( bottomLeftSubLayout != null ) 
                    {
                        Layout bottomLeftLayout = bottomLeftSubLayout.GetLayout();
                        rect = ourLayout.GetEntityRect( bottomLeftSubLayoutID, 0, 0, width, height );
                        AddBottomLeftPageButton( bottomLeftSubLayoutID, "BTN_BACK", rect, layout.Key );
                    }
                    else
                    {
                        bottomLeftSubLayoutID = "UI_BUTTON_BACK_CAR";
                        bottomLeftSubLayout = ourLayout.GetSubLayout( bottomLeftSubLayoutID );
                        if( bottomLeftSubLayout != null ) 
                        {
                            Layout bottomLeftLayout = bottomLeftSubLayout.GetLayout();
                            rect = ourLayout.GetEntityRect( bottomLeftSubLayoutID, 0, 0, width, height );
                            AddBottomLeftPageButton( bottomLeftSubLayoutID, "BTN_CAR", rect, layout.Key );
                            AddBottomLeftPageButton( bottomLeftSubLayoutID, "BTN_BACK", rect, layout.Key );
                        }
                    }
                }
                
                //create the title
                
                SubLayout titleLayout = ourLayout.GetSubLayout( "UI_TITLE" );
                // UI_TITLE wins over UI_TITLE_FLIPPED. InitializeCommonAnimations applies the same
                // priority when it animates the title.
                if ( titleLayout != null )
                {
                    CreateAnimatedEntity( ourLayout.GetEntity( "UI_TITLE" ), new FloatRectangle( 0, 0, width, height), layout.Key );
                }
                else
                {
                    titleLayout = ourLayout.GetSubLayout( "UI_TITLE_FLIPPED" );
                    if ( titleLayout != null )
                    {
                        CreateAnimatedEntity( ourLayout.GetEntity( "UI_TITLE_FLIPPED" ), new FloatRectangle( 0, 0, width, height), layout.Key );
                    }
                }
                
                //create the tap to continue
                Entity tapToContinueEntity = ourLayout.GetEntity( "TAP_TO_CONTINUE" );
                // The drop shadow is registered only when TAP_TO_CONTINUE exists, even if
                // BG_TAP_TO_CONTINUE is present on its own.
                if ( tapToContinueEntity != null )
                {
                    CreateAnimatedEntity( tapToContinueEntity, new FloatRectangle( 0, 0, width, height ), layout.Key );
                    
                    // only exists on sunset, but only added to animtaed entities if 
                    // "TAP_TO_CONTINUE" is there, since it's a by product of tap to continue.
                    Entity dropShadowEntity = ourLayout.GetEntity( "BG_TAP_TO_CONTINUE" );
                    if ( dropShadowEntity != null )
                    {
                        CreateAnimatedEntity( dropShadowEntity, new FloatRectangle( 0, 0, width, height ), layout.Key );
                    }
                }
                
                
                //Don't count as page buttons but shouldn't be updated/moved during transitions
                Layout pageLayout = ourLayout;
                // Arrows are looked up inside the PAGES sublayout if there is one, otherwise in
                // the screen's top-level layout.
                SubLayout pagesLayout = ourLayout.GetSubLayout( "PAGES" );
                if ( pagesLayout != null )
                {
                    pageLayout = pagesLayout.GetLayout();
                }

                rect = new FloatRectangle( 0, 0, width, height );
                
                if ( pageLayout != null )
                {
                    Entity arrowEntity = pageLayout.GetEntity( "ARROW_LEFT" );
                    if ( arrowEntity != null )
                    {
                        AnimatedEntity leftArrow = CreateAnimatedEntity( arrowEntity, rect, layout.Key );
                        // Left gets −0.04 and right +0.04 in the third argument; up gets −0.04 and
                        // down +0.04 in the fourth. On transition in, the arrows are animated
                        // towards these targets with TO_POSITION.
                        leftArrow.SetTargetPosition( 0, 0, -0.04f, 0);
                    }
                    arrowEntity = pageLayout.GetEntity( "ARROW_RIGHT" );
                    if ( arrowEntity != null )
                    {
                        AnimatedEntity rightArrow = CreateAnimatedEntity( arrowEntity, rect, layout.Key );
                        rightArrow.SetTargetPosition( 0, 0, 0.04f, 0);
                    }
                    arrowEntity = pageLayout.GetEntity( "ARROW_UP" );
                    if ( arrowEntity != null )
                    {
                        AnimatedEntity upArrow = CreateAnimatedEntity( arrowEntity, rect, layout.Key );
                        upArrow.SetTargetPosition( 0, 0, 0, -0.04f);
                    }
                    arrowEntity = pageLayout.GetEntity( "ARROW_DOWN" );
                    if ( arrowEntity != null )
                    {
                        AnimatedEntity downArrow = CreateAnimatedEntity( arrowEntity, rect, layout.Key );
                        downArrow.SetTargetPosition( 0, 0, 0, 0.04f);
                    }    
                }                
            }
        }

        /// <summary>
        /// Same as the full overload with a highest initial delay of 0, which leaves the
        /// background's delay on transition out at 0.1.
        /// </summary>
        protected void InitializeCommonAnimations( bool enableAnimation, ScreenState screenState )
        {
            InitializeCommonAnimations( enableAnimation, screenState, 0.0f );
        }
        
        /// <summary>
        /// Sets up the current screen's shared animated entities for transition in, transition out,
        /// or a static state. Start flags are used going in, end flags going out, and none when
        /// animation is off. Only entities registered by CreateCommonAnimations are touched, since
        /// AnimateEntity skips unregistered ones.
        /// </summary>
        protected void InitializeCommonAnimations( bool enableAnimation, ScreenState screenState, float highestInitialDelay )
        {
            int transitionType = (int)TransitionType.TRANSITIONTYPE_NONE;
            int transitionFlags = (int)TransitionFlags.TRANSITIONFLAG_NONE;
            
            if( enableAnimation ) 
            {
                transitionFlags = screenState == ScreenState.SCREENSTATE_TRANSITIONIN ? (int)TransitionFlags.START_TRANSITIONFLAGS : (int)TransitionFlags.END_TRANSITIONFLAGS;
            }
            
            // Needs a layout for the current screen, since the indexer throws otherwise.
            Layout ourLayout = m_Layouts[ GetCurrentScreen() ].GetLayout();
            
            String bgEntityID = "BG";
            SubLayout bgSubLayout = ourLayout.GetSubLayout( bgEntityID );
            if ( bgSubLayout != null )
            {
                Entity entity = ourLayout.GetEntity( bgEntityID );
                AnimatedEntity bgEntity = m_Layouts[ GetCurrentScreen() ].GetAnimatedEntity( entity );

                if ( bgEntity != null )
                {
                    float initialDelay = 0.0f;
                    int transitionFlag = (int)TransitionFlags.TRANSITIONFLAG_NONE;
                
                    float fromAlpha = 1.0f;
                    float toAlpha = 1.0f;
                    float fromScale = 1.0f;
                    float toScale = 1.0f;
                
                    InterpolationType interpType = InterpolationType.INTERP_Linear;
                    
                    if( enableAnimation ) 
                    {
                        if( screenState == ScreenState.SCREENSTATE_TRANSITIONIN ) 
                        {
                            // Sets the shared minimum delay to 0.3, which later delays
                            // tap-to-continue by 0.3 and the arrows by 0.6. If the screen has no
                            // animated BG entity, the minimum delay keeps its value from the
                            // previous call.
                            SetMinInitialDelay( 0.3f );
                            transitionFlag = transitionFlag | (int)TransitionFlags.ALPHA_FADEIN;
                            fromAlpha = 1.0f;
							toAlpha = 1.0f;
                            fromScale = 1.0f;
                            toScale = 0.0f;
                            interpType = InterpolationType.INTERP_SmoothOut;
                        }
                        else if( screenState == ScreenState.SCREENSTATE_TRANSITIONOUT )
                        {
                            // Out of sync with the caller's latest entity on purpose: the
                            // background waits highestInitialDelay plus 0.1. Passing 0.6 gives
                            // 0.7, so it fades from alpha 1 to 0 after everything else has started
                            // leaving.
                            initialDelay = highestInitialDelay + 0.1f;
                            SetMinInitialDelay( 0.0f );
                            transitionFlag = transitionFlag | (int)TransitionFlags.ALPHA_ONE;
							fromAlpha = 1.0f;
                            toAlpha = 0.0f;
                            fromScale = 1.0f;
                            toScale = 1.0f;
                            interpType = InterpolationType.INTERP_SmoothInCubic;
                        }
                    }
                    else 
                    {
                        // Without animation the background is shown fully opaque with no delay,
                        // and the shared minimum delay is reset to 0.
                        transitionType = (int)TransitionType.TRANSITIONTYPE_NONE;
                        SetMinInitialDelay( 0.0f );
                        transitionFlag = transitionFlag | (int)TransitionFlags.ALPHA_ONE;
                    }

                    bgEntity.Reset();
                    bgEntity.SetTransitionType( (TransitionType)( transitionType ) );
                    // SCALE is always added to the background's flags. The flags take SmoothOut
                    // interpolation, while interpType goes only to the scale and alpha targets.
                    bgEntity.SetTransitionFlags( (TransitionFlags)( transitionFlag | (int)TransitionFlags.SCALE ), InterpolationType.INTERP_SmoothOut );
                    bgEntity.SetInitialDelay( initialDelay );
                    bgEntity.SetTargetScale( fromScale, toScale, fromAlpha, toAlpha, interpType );
                }
            }
            
            List<Entity> bottomLeftButtons;
            if ( m_BottomLeftPageButtons.TryGetValue( GetCurrentScreen(), out bottomLeftButtons ) ) 
            {
                // Going in, the bottom-left buttons come from the left; going out, they leave to
                // the left. With animation off, ALPHA_ONE is added and they appear without
                // movement.
                int leftTransitionFlags = transitionFlags;
                if( enableAnimation ) 
                {
                    if( screenState == ScreenState.SCREENSTATE_TRANSITIONIN ) 
                    {
                        transitionType = (int)TransitionType.FROM_LEFT;
                    }
                    else if( screenState == ScreenState.SCREENSTATE_TRANSITIONOUT ) 
                    {
                        transitionType = (int)TransitionType.TO_LEFT;
                    }
                }
                else
                {
                    transitionType = (int)TransitionType.TRANSITIONTYPE_NONE;
                    leftTransitionFlags = leftTransitionFlags | (int)TransitionFlags.ALPHA_ONE;
                }
                
                // The private overload staggers the buttons' delays in list order.
                InitializeCommonAnimations( bottomLeftButtons, enableAnimation, screenState, (TransitionType)transitionType, (TransitionFlags)leftTransitionFlags );
            }
            
            List<Entity> bottomRightButtons;
            if ( m_BottomRightPageButtons.TryGetValue( GetCurrentScreen(), out bottomRightButtons ) ) 
            {
                // Mirrors the bottom-left case, using FROM_RIGHT and TO_RIGHT.
                int rightTransitionFlags = transitionFlags;
                if( enableAnimation ) 
                {
                    if( screenState == ScreenState.SCREENSTATE_TRANSITIONIN ) 
                    {
                        transitionType = (int)TransitionType.FROM_RIGHT;
                    }
                    else if( screenState == ScreenState.SCREENSTATE_TRANSITIONOUT ) 
                    {
                        transitionType = (int)TransitionType.TO_RIGHT;
                    }
                }
                else 
                {
                    transitionType = (int)TransitionType.TRANSITIONTYPE_NONE;
                    rightTransitionFlags = rightTransitionFlags | (int)TransitionFlags.ALPHA_ONE;
                }
                InitializeCommonAnimations( bottomRightButtons, enableAnimation, screenState, (TransitionType)transitionType, (TransitionFlags)rightTransitionFlags );
            }
            
            // The plain title comes from and leaves to the right, the flipped title the left. With
            // animation off, ALPHA_ONE shows it in place. It always starts without delay.
            bool hasTitleLayout = true;
            bool flipTitle = false;
            String titleID = "UI_TITLE";
            SubLayout titleLayout = ourLayout.GetSubLayout( titleID );
            if ( titleLayout == null )
            {
                titleID = "UI_TITLE_FLIPPED";
                titleLayout = ourLayout.GetSubLayout( "UI_TITLE_FLIPPED" );
                if ( titleLayout == null )
                {
                    hasTitleLayout = false;
                }
                else
                {
                    flipTitle = true;
                }
            }
            
            if ( hasTitleLayout )
            {
                // The sublayout decides which id is used, but the animated entity is looked up as
                // the layout entity with that id.
                Entity titleEntity = ourLayout.GetEntity( titleID );
                int titleTransitionFlags = transitionFlags;
                if( enableAnimation ) 
                {
                    if( screenState == ScreenState.SCREENSTATE_TRANSITIONIN ) 
                    {
                        if ( !flipTitle )
                            transitionType = (int)TransitionType.FROM_RIGHT;
                        else
                            transitionType = (int)TransitionType.FROM_LEFT;
                    }
                    else if( screenState == ScreenState.SCREENSTATE_TRANSITIONOUT ) 
                    {
                        if ( !flipTitle )
                            transitionType = (int)TransitionType.TO_RIGHT;
                        else
                            transitionType = (int)TransitionType.TO_LEFT;
                    }
                }
                else
                {
                    transitionType = (int)TransitionType.TRANSITIONTYPE_NONE;
                    titleTransitionFlags = titleTransitionFlags | (int)TransitionFlags.ALPHA_ONE;
                }

                AnimateEntity( titleEntity, (TransitionType)transitionType, (TransitionFlags)titleTransitionFlags, 0.0f );
            }
                   
            Entity tapToContinueEntity = ourLayout.GetEntity( "TAP_TO_CONTINUE" );
            if ( tapToContinueEntity != null )
            {
                // Uses no movement, the section-wide flags and the shared minimum delay. After a
                // transition-in background that delay is 0.3.
                AnimateEntity( tapToContinueEntity, TransitionType.TRANSITIONTYPE_NONE, (TransitionFlags)transitionFlags, GetMinInitialDelay() );
                
                Entity dropShadowEntity = ourLayout.GetEntity( "BG_TAP_TO_CONTINUE" );
                if ( dropShadowEntity != null )
                {
                    AnimateEntity( dropShadowEntity, TransitionType.TRANSITIONTYPE_NONE, (TransitionFlags)transitionFlags, GetMinInitialDelay() );
                }
            }
            
            Layout pageLayout = ourLayout;
            
            SubLayout pagesLayout = ourLayout.GetSubLayout( "PAGES" );
            if ( pagesLayout != null )
            {
                pageLayout = pagesLayout.GetLayout();
            }

            // Arrows are animated only on transition in, moving to the targets set in
            // CreateCommonAnimations 0.3 after the minimum delay. On transition out this method
            // leaves them unchanged.
            if ( pageLayout != null && screenState == ScreenState.SCREENSTATE_TRANSITIONIN )
            {
                Entity arrowEntity = pageLayout.GetEntity( "ARROW_LEFT" );
                
                //The ArrowLeft,Right, Up, Down entities animate to their target position rather than away from them.
                //this is -all- of the animations that are executed in this manner.  If we need more, we'll need to update
                //the TransitionController and possibly the TransitionType flagsets
                if ( arrowEntity != null )
                {
                    AnimateEntity( arrowEntity, TransitionType.TO_POSITION, TransitionFlags.MOVE, GetMinInitialDelay() + 0.3f );
                }
                arrowEntity = pageLayout.GetEntity( "ARROW_RIGHT" );
                if ( arrowEntity != null )
                {
                    AnimateEntity( arrowEntity, TransitionType.TO_POSITION, TransitionFlags.MOVE, GetMinInitialDelay() + 0.3f );
                }
                arrowEntity = pageLayout.GetEntity( "ARROW_UP" );
                if ( arrowEntity != null )
                {
                    AnimateEntity( arrowEntity, TransitionType.TO_POSITION, TransitionFlags.MOVE, GetMinInitialDelay() + 0.3f );
                }
                arrowEntity = pageLayout.GetEntity( "ARROW_DOWN" );
                if ( arrowEntity != null )
                {
                    AnimateEntity( arrowEntity, TransitionType.TO_POSITION, TransitionFlags.MOVE, GetMinInitialDelay() + 0.3f );
                }        
            }                    
        }
        
        
        protected void AnimateEntity( Entity entity )
        {
            // Defaults to no movement, the SCALE flag and no delay.
            AnimateEntity( entity, TransitionType.TRANSITIONTYPE_NONE, TransitionFlags.SCALE, 0.0f );
        }
        
        protected void AnimateEntity( Entity entity, TransitionType transitionType, TransitionFlags transitionFlags, float initialDelay )
        {
            AnimateEntity( entity, transitionType, transitionFlags, initialDelay, 0 );
        }
        
        /// <summary>
        /// Only entities already registered as animated on the current screen are changed; others
        /// are skipped. Each one is reset before the new settings are applied, so nothing left from
        /// an earlier transition carries over.
        /// </summary>
        protected void AnimateEntity( Entity entity, TransitionType transitionType, TransitionFlags transitionFlags, float initialDelay, float angle )
        {
            LayoutContainer layout = m_Layouts[ GetCurrentScreen() ];
            AnimatedEntity animatedEntity = layout.GetAnimatedEntity( entity );
            if ( animatedEntity != null )
            {
                animatedEntity.Reset();
                animatedEntity.SetTransitionType( transitionType );
                animatedEntity.SetTransitionFlags( transitionFlags );
                animatedEntity.SetInitialDelay( initialDelay );
                animatedEntity.SetAngle( angle );
            }
        }
        
        /// <summary>
        /// Creates the screen's list on first use; CreatePageButton then appends to it.
        /// </summary>
        protected void AddBottomLeftPageButton( String subLayoutID, String entityID, FloatRectangle rect, int screen ) 
        {
            List<Entity> bottomLeftButtons;
            if ( !m_BottomLeftPageButtons.TryGetValue( screen, out bottomLeftButtons ) )
            {
                bottomLeftButtons = new List<Entity>();
                m_BottomLeftPageButtons.Add( screen, bottomLeftButtons );
            }
            
            CreatePageButton( bottomLeftButtons, subLayoutID, entityID , rect, screen );
        }
        
        /// <summary>
        /// Works the same way as the bottom-left version but keeps a separate list per screen.
        /// </summary>
        protected void AddBottomRightPageButton( String subLayoutID, String entityID, FloatRectangle rect, int screen )
        {
            List<Entity> bottomRightButtons;
            if ( !m_BottomRightPageButtons.TryGetValue( screen, out bottomRightButtons ) )
            {
                bottomRightButtons = new List<Entity>();
                m_BottomRightPageButtons.Add( screen, bottomRightButtons );
            }
            
            CreatePageButton( bottomRightButtons, subLayoutID, entityID , rect, screen );
        }
        
        protected float GetMinInitialDelay() { return m_MinInitialDelay; }
        protected void SetMinInitialDelay( float minInitialDelay ) { m_MinInitialDelay = minInitialDelay; }

        protected bool IsDialogScreen( int screen )
        {
            // Only these five screen ids count as dialogs. OnEvent uses this to keep dialog
            // screens from transitioning out when a dialog opens.
            if ( screen == (int)Screen.SCREEN_DIALOG_NOTIFICATION || screen == (int)Screen.SCREEN_DIALOG_NOTIFICATION_WAIT || 
                                                           screen == (int)Screen.SCREEN_DIALOG_CONFIRMATION || screen == (int)Screen.SCREEN_DIALOG_NOTIFICATION_OK || 
                                                           screen == (int)Screen.SCREEN_DIALOG_NOTIFICATION_CANCEL )
            {
                return true;
            }
            return false;
        }

        protected void OnUnlockedRankConfirm()
        {
            // Passed as the confirm callback of the rank-unlock dialog built in OnCheckUnlocks.
            Application.GetApplication().GetProgressionManager().CheckRankUnlockedPopups();
        }

        protected void OnCheckUnlocks()
        {
            OnCheckUnlocks(false);
        }

        /// <summary>
        /// Runs only when a bounty purchase is flagged or the check is forced, and clears the
        /// purchase flag whenever it is set. New rank unlocks are reduced to the highest-index cop
        /// rank and the highest-index racer rank. Those are put into a localised message shown in a
        /// dialog with OnUnlockedRankConfirm as its confirm action. Unforced checks then clear all
        /// new unlocks.
        /// </summary>
        protected void OnCheckUnlocks(bool forceCheck)
        {
            if (DLCManager.GetDLCManager().HasPurchasedBounty() || forceCheck)
            {
                if (DLCManager.GetDLCManager().HasPurchasedBounty())
                {
                    DLCManager.GetDLCManager().SetHasPurchasedBounty(false);
                }

                sydaro.gamedata.ProgressionManager prog = Application.GetApplication().GetProgressionManager();

                if (prog.HasNewUnlocks(sydaro.gamedata.ProgressionType.ProgressionType.ProgressionType_Rank))
                {
                    List<sydaro.gamedata.UnlockInfo> unlocks = new List<sydaro.gamedata.UnlockInfo>();
                    // The rank unlocks are read, then their new-unlock marks are reset straight
                    // away, so a second check finds no rank unlocks even if the dialog is never
                    // shown.
                    prog.GetNewUnlocks(ref unlocks, sydaro.gamedata.ProgressionType.ProgressionType.ProgressionType_Rank);
                    prog.ResetNewUnlocks(sydaro.gamedata.ProgressionType.ProgressionType.ProgressionType_Rank);

                    sydaro.gamedata.RankDescriptionComponent rankUnlockedCop = null;
                    sydaro.gamedata.RankDescriptionComponent rankUnlockedRacer = null;
                    uint rankCop = 0;
                    uint rankRacer = 0;
                    foreach (sydaro.gamedata.UnlockInfo i in unlocks)
                    {
                        sydaro.gamedata.RankDescriptionComponent rankdesc = Application.GetApplication().GetGameDescription().GetRankDescription(i.GetID());
                        uint index = prog.GetRankIndex(rankdesc.GetRankID());
                        if (rankdesc.IsCopRank())
                        {
                            // Uses <=, so a rank at index 0 can still be chosen from the starting
                            // value 0, and among equal indices the later unlock wins. Example: a
                            // single cop unlock at index 0 passes 0 <= 0 and is selected.
                            if (rankCop <= index)
                            {
                                rankUnlockedCop = rankdesc;
                                rankCop = index;
                            }
                        }
                        else
                        {
                            if (rankRacer <= index)
                            {
                                rankUnlockedRacer = rankdesc;
                                rankRacer = index;
                            }
                        }
                    }

                    if ((rankUnlockedCop == null) && (rankUnlockedRacer == null))
                    {
                        // This early return also skips the final ResetNewUnlocks call below.
                        return;
                    }

                    string body;

                    string text = TextManager.GetInstance().GetString("UI_PURCHASE_UNLOCKED_RANK");
                    // append
                    if ((rankUnlockedCop != null) && (rankUnlockedRacer != null))
                    {
                        text = TextManager.GetInstance().GetString("UI_PURCHASE_UNLOCKED_RANKS");
                        // The plural string takes five arguments: cop label, cop rank title, racer
                        // label, racer rank title and the closing message.
                        body = Format_.Format(text, TextManager.GetInstance().GetString("UI_COP"),
                                            TextManager.GetInstance().GetString(rankUnlockedCop.GetRankTitle()),
                                            TextManager.GetInstance().GetString("UI_RACER"),
                                            TextManager.GetInstance().GetString(rankUnlockedRacer.GetRankTitle()),
                                            TextManager.GetInstance().GetString("UI_PURCHASE_UNLOCKED_RANK_MESSAGE"));
                    }
                    else
                    {
                        string career = "UI_COP";
                        // Starts with the cop rank and switches to racer when a racer rank exists.
                        // Since the case with neither returned earlier, rank is never null here.
                        sydaro.gamedata.RankDescriptionComponent rank = rankUnlockedCop;
                        if (rankUnlockedRacer != null)
                        {
                            career = "UI_RACER";
                            rank = rankUnlockedRacer;
                        }

                        body = Format_.Format(text, TextManager.GetInstance().GetString(career),
                                            TextManager.GetInstance().GetString(rank.GetRankTitle()),
                                            TextManager.GetInstance().GetString("UI_PURCHASE_UNLOCKED_RANK_MESSAGE"));
                    }

                    // The first-rank tip is marked as shown only on unforced checks outside trial
                    // mode.
                    if (!forceCheck && !SYDARO.TrialMode)
                    {
                        tips.PopUpTipManager.GetInstance().firstRankUnlocked.MarkAsDisplayed();
                    }
                    
                    DialogOptions dlg = new DialogOptions(body);
                    dlg.SetConfirmCallback(OnUnlockedRankConfirm);
                    TransitionToDialog(dlg);
                }

                // Unforced checks clear every kind of new unlock, not only rank unlocks.
                if (!forceCheck)
                    Application.GetApplication().GetProgressionManager().ResetNewUnlocks();
            }
        }

        protected virtual bool OnStorePressed()
        {
            return false;
        }

        protected virtual void OnStoreExited()
        {
            // Any unlock dialog requested here leaves its options pending. BeginFade(FADETO_NONE)
            // then calls ReturnFromDialog, which sees those options, keeps TODIALOG and pushes the
            // dialog straight away.
            OnCheckUnlocks();

            BeginFade( FadeTo.FADETO_NONE );
        }

        protected virtual bool OnMoreGamesPressed()
        {
            // Returns true even when a fade is already running and BeginFade ignores the request.
            BeginFade( FadeTo.FADETO_MOREGAMES );

            return true;
        }

        protected virtual void OnMoreGamesExited()
        {
            BeginFade( FadeTo.FADETO_NONE );
        }

        /// <summary>
        /// Shrinks the title to fit. The text first goes into the full-size entity and the two
        /// smaller ones are hidden. Above 0.466 of the screen width it moves to the small entity,
        /// and if that is still too wide, to the super-small one; the larger entity is blanked each
        /// time. Example: on a 1280-wide screen the limit is about 596 pixels, so a 620-pixel title
        /// moves to the small size.
        /// </summary>
        protected virtual void UpdateTitle( string stringID )
        {
            String titleID_full = "UI_TITLE";
            String titleID_full2 = "UI_TITLE_SMALL";
            String titleID_full3 = "UI_TITLE_SUPER_SMALL";

            String titleValue = TextManager.GetInstance().GetString( stringID );

            String title = "UI_TITLE";
            // The flipped title sublayout is preferred when present, but the text entity ids
            // inside it are the same three ids used for the normal title.
            if ( GetCurrentLayout().GetSubLayout( "UI_TITLE_FLIPPED" ) != null ) 
            {
                title = "UI_TITLE_FLIPPED";
            }
            
            float screenWidth = Application.GetApplication().GetM3GView().GetWidth();

            SubLayout titleLayout = GetCurrentLayout().GetSubLayout( title );
            if ( titleLayout != null )
            {                
                titleLayout.GetLayout().SetMutableText( titleID_full, titleValue );
                titleLayout.GetLayout().SetEntityVisible( titleID_full2, false );
                titleLayout.GetLayout().SetEntityVisible( titleID_full3, false );

				AbstractText textEntity = titleLayout.GetLayout().GetTextEntity( titleID_full );
				if ( textEntity != null && textEntity.GetTextBoundingBox().Width / screenWidth > 0.466f )
				{
					titleLayout.GetLayout().SetMutableText( titleID_full2, titleValue );
					titleLayout.GetLayout().SetEntityVisible( titleID_full2, true );
					titleLayout.GetLayout().SetMutableText( titleID_full, "" );

                    textEntity = titleLayout.GetLayout().GetTextEntity( titleID_full2);
					if ( textEntity != null && textEntity.GetTextBoundingBox().Width / screenWidth > 0.466f )
					{
                        titleLayout.GetLayout().SetMutableText( titleID_full3, titleValue );
                        titleLayout.GetLayout().SetEntityVisible( titleID_full3, true );
                        titleLayout.GetLayout().SetMutableText( titleID_full2, "" );
					}
				}
            }
        }
        
        /// <summary>
        /// Clears every layout's animated entities. OnEvent calls it for a layer-remove event in
        /// any state.
        /// </summary>
        protected virtual void ClearAnimatedEntities()
        {
            //classes that inherit from this should call base.ClearAnimatedEntities 
            Dictionary< int, LayoutContainer >.ValueCollection layouts = m_Layouts.Values;
            
            //remove all animated entities out of the layouts. 
            //they will be re-added as part of the class...
            foreach( LayoutContainer layout in layouts ) 
            {
                layout.ClearAnimations();
            }   
        }

        /// <summary>
        /// Ignored while a fade is in progress. The fade layer is created once, inserted just above
        /// this layer, and reused until UpdateFade removes it. A fade to NONE fades the layer in
        /// and returns from the dialog; any other target fades it out and requests transition out.
        /// </summary>
        protected void BeginFade( FadeTo fadeTo )
        {
            if ( !m_Fading )
            {
                if ( m_FadeLayer == null )
                {
                    m_FadeLayer = new layers.FadeLayer();
                    GetLayerStack().InsertAbove( this, m_FadeLayer );
                }

                m_FadeTo    = fadeTo;
                m_Fading    = true;
                
                if ( m_FadeTo == FadeTo.FADETO_NONE )
                {
                    m_FadeLayer.FadeIn();
                    ReturnFromDialog();
                }
                else
                {
                    m_FadeLayer.FadeOut();
                    TransitionToScreenState( (int)ScreenState.SCREENSTATE_TRANSITIONOUT );
                }
            }
        }

        /// <summary>
        /// OnUpdate does not call this, so fade completion is handled only where a subclass calls
        /// it. When the fade has finished, a fade to NONE removes the fade layer, so the next
        /// BeginFade builds a new one. A fade to more games opens the more-games screen with
        /// OnMoreGamesExited as the exit callback, and the fade layer stays in place.
        /// </summary>
        protected void UpdateFade()
        {
            if ( m_Fading && m_FadeLayer != null && m_FadeLayer.FadeFinished() )
            {
                m_Fading = false;

                if ( m_FadeTo == FadeTo.FADETO_NONE )
                {
                    GetLayerStack().Remove( m_FadeLayer );
                    m_FadeLayer = null;
                }
                else 
                if ( m_FadeTo == FadeTo.FADETO_STORE )
                {
                }else 
                if ( m_FadeTo == FadeTo.FADETO_MOREGAMES )
                {
                    IPSP.GetIPSP().ShowMoreGames( GetCurrentLocaleCode(), OnMoreGamesExited );
                }
            }
        }

        protected static string GetCurrentLocaleCode()
        {
            gamedata.Options options = Application.GetApplication().GetOptions();
            // The stored option value is cast to the locale enum before being turned into a code.
            return LocaleUtilities.GetLocaleCode( (LocaleUtilities.Locale)(options.locale.GetValue()) );
        }


        protected List<LayoutButton> GetLayoutButtons()
        {
            return m_LayoutButtons;
        }

        protected bool IsConstructed()
        {
            return m_Constructed;
        }

        /// <summary>
        /// Does nothing when the screen has no layout or lacks the sublayout. The sublayout's LINE
        /// entity is registered and listed only when it has no animated entity yet. With HOME then
        /// BACK the list becomes LINE, BTN_HOME, BTN_BACK.
        /// </summary>
        private void CreatePageButton( List<Entity> entityCollection, String subLayoutID, String entityID, FloatRectangle rect, int screen )
        {
            LayoutContainer layout = null;
            if( m_Layouts.TryGetValue( screen, out layout ) ) 
            {
                SubLayout bottomLeftSubLayout = layout.GetLayout().GetSubLayout( subLayoutID );
                if ( bottomLeftSubLayout != null )
                {
                    Layout bottomLeftLayout = bottomLeftSubLayout.GetLayout();
                    Entity lineEntity = bottomLeftLayout.GetEntity( "LINE" );
                    AnimatedEntity line = layout.GetAnimatedEntity( lineEntity );
                    if( line == null )
                    {
                        CreateAnimatedEntity( bottomLeftLayout.GetEntity( "LINE" ), rect, screen );
                        entityCollection.Add( lineEntity );
                    }

                    Entity pageEntity = bottomLeftLayout.GetEntity( entityID );
                    CreateAnimatedEntity( pageEntity, rect, screen );
                    entityCollection.Add( pageEntity );
                }
            }
        }

        /// <summary>
        /// Staggers one side's page buttons. Going in, delays rise by 0.3 per button; going out,
        /// they start at 0.3×(count−2), floored at 0, and fall by 0.3. LINE always keeps the
        /// starting delay. Example for LINE, BTN_HOME, BTN_BACK: in gives 0, 0, 0.3; out gives 0.3,
        /// 0.3, 0, so the buttons leave in the reverse of their arrival order.
        /// </summary>
        private void InitializeCommonAnimations( List<Entity> entityCollection, bool enableAnimation, ScreenState screenState, TransitionType transitionType, TransitionFlags transitionFlags )
        {
            // An empty list leaves everything unchanged.
            if ( entityCollection.Count == 0 )
            {
                return;
            }
            
            float initialDelay = 0.0f;
            if( enableAnimation && screenState == ScreenState.SCREENSTATE_TRANSITIONOUT )
            {
                int clampedCount = cynovik.math.math.clamp(entityCollection.Count - 2, 0, entityCollection.Count);
                initialDelay = 0.3f * clampedCount;
            }

            float startingInitialDelay = initialDelay;
                
            foreach( Entity entity in entityCollection )
            {
                //uses the "line" entity as the shadow
                if ( entity.GetId() != "LINE" )
                {
                    AnimateEntity( entity, transitionType, transitionFlags, initialDelay );
                    
                    if( screenState == ScreenState.SCREENSTATE_TRANSITIONIN ) 
                    {
                        initialDelay = initialDelay + 0.3f;
                    }
                    else if( screenState == ScreenState.SCREENSTATE_TRANSITIONOUT ) 
                    {
                        initialDelay = initialDelay - 0.3f;
                    }   
                }
                else
                {
                    AnimateEntity( entity, transitionType, transitionFlags, startingInitialDelay);
                }
            }
        }
        
        private List<Button> m_Buttons = new List<Button>();
        /// <summary>
        /// The buttons that receive events, updates, resets, back-key handling and icon colours.
        /// </summary>
        private List<LayoutButton> m_LayoutButtons = new List<LayoutButton>();
        /// <summary>
        /// The key into m_Layouts that most per-screen lookups use.
        /// </summary>
        private int m_CurrentScreen;
        /// <summary>
        /// The target of a TOSCREEN transition. Dialog transitions set it to the current screen.
        /// </summary>
        private int m_NextScreen;
        /// <summary>
        /// Taken from the factory's previous screen on the stack whenever a screen is entered.
        /// </summary>
        private int m_BackButtonScreen;
        /// <summary>
        /// Stored as an int and cast to ScreenState where it is used. Values outside the five
        /// handled states fall to the default branch of UpdateCurrentScreen.
        /// </summary>
        private int m_CurrentScreenState;
        /// <summary>
        /// The transition acted on once transition out completes. ScreenTransition() resets it to
        /// NONE after use.
        /// </summary>
        private ScreenTransition m_NextTransition;
        /// <summary>
        /// The last transition acted on, read by IsDialogTransition.
        /// </summary>
        private ScreenTransition m_PreviousTransition;
        /// <summary>
        /// Non-null from TransitionToDialog until ScreenTransition creates the dialog.
        /// </summary>
        private DialogOptions m_DialogOptions;
        private bool m_Enabled;
        /// <summary>
        /// Ordered entities per screen, including LINE once per sublayout. The order sets the
        /// staggered delays.
        /// </summary>
        Dictionary< int, List<Entity> > m_BottomLeftPageButtons;
        Dictionary< int, List<Entity> > m_BottomRightPageButtons;
        protected Dictionary< int, LayoutContainer > m_Layouts;
        /// <summary>
        /// Set by the background section of InitializeCommonAnimations and added to the
        /// tap-to-continue and arrow delays.
        /// </summary>
        private float m_MinInitialDelay;
        /// <summary>
        /// Created lazily by BeginFade and dropped by UpdateFade after a fade back in.
        /// </summary>
        private layers.FadeLayer m_FadeLayer;
        private FadeTo m_FadeTo;
        /// <summary>
        /// True from BeginFade until UpdateFade sees the fade finish. While it is set, further
        /// BeginFade calls are ignored.
        /// </summary>
        private bool m_Fading;
        private bool m_Constructed;
    }
}
