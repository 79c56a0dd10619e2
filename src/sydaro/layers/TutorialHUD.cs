/*
 * Drives the tutorial overlay of the HUD: a message panel that slides in and out, and looping hint
 * animations for the steering, nitro, handbrake and brake controls. The Show and Hide methods only
 * set state. Update must run every frame to advance the slide, fade each hint's alpha towards its
 * visible flag, and push rotations, scales, offsets and alphas into the layouts. Draw then renders
 * the message layout unless the panel is inactive. ResetTutorial rebinds that layout, and picks
 * the lite variant in trial mode.
 */
using System;
using cynovik;
using cynovik.math;
using cynovik.layout;
using cynovik.app;

namespace sydaro.layers
{
    public class TutorialHUD
    {
		/// <summary>
		/// Panel states: SLIDE_IN ends in DISPLAY, and SLIDE_OUT ends in INACTIVE when no string id
		/// is pending or in a new SLIDE_IN when one is. Draw renders nothing while INACTIVE.
		/// </summary>
		private enum TutorialMessageState
		{
			SLIDE_IN,
			DISPLAY,
			SLIDE_OUT,
			INACTIVE,
		}

		public const float TEXT_TRANSITION_DURATION_SECS_TRIAL = 0.1f;
		public const float TEXT_TRANSITION_DURATION_SECS_NORMAL = 0.5f;

        private bool	  m_IsInTutorial;
        private cynovik.layout.Layout m_Layout;
        private cynovik.layout.SubLayout m_TutorialMessageSubLayout;
        /// <summary>
        /// Text id for the next message, looked up through TextManager on a transition. An empty
        /// string makes a finished slide-out end in INACTIVE instead of sliding back in.
        /// </summary>
        string m_NextTutorialStringId;
		TutorialMessageState m_TutorialMessageState;
        /// <summary>
        /// Offset of the panel when fully hidden, as a fraction of the view height. It is computed
        /// once, in the constructor.
        /// </summary>
        float m_TutorialMessageInitialOffset;
        /// <summary>
        /// Current vertical anchor offset of the panel: 0 when fully shown, rising towards the
        /// initial offset as it hides.
        /// </summary>
        float m_TutorialMessageOffset;
        /// <summary>
        /// Seconds since the last state transition; every call to TutorialMessageStateTransition
        /// resets it to 0.
        /// </summary>
        float m_TutorialMessageStateTime;

        bool m_SteeringAnimVisible;
        /// <summary>
        /// Each alpha factor stays in 0..1 and fades towards its visible flag in Update rather than
        /// jumping.
        /// </summary>
        float m_SteeringAnimAlphaFactor;

        bool m_NitroAnimVisible;
        float m_NitroAnimAlphaFactor;

        bool m_HandbrakeAnimVisible;
        float m_HandbrakeAnimAlphaFactor;

        bool m_BrakeAnimVisible;
        float m_BrakeAnimAlphaFactor;

        /// <summary>
        /// Animation clock shared by the steering wobble, the brake pulse and the nitro/handbrake
        /// cycle. It only grows, and ResetTutorial does not reset it.
        /// </summary>
        float m_Time;

        public TutorialHUD()
        {
            m_IsInTutorial = false;
            m_SteeringAnimAlphaFactor = 0.0f;
            m_NitroAnimAlphaFactor = 0.0f;
            m_HandbrakeAnimAlphaFactor = 0.0f;
            m_BrakeAnimAlphaFactor = 0.0f;
            m_SteeringAnimVisible = false;
            m_NitroAnimVisible = false;
            m_HandbrakeAnimVisible = false;
            m_BrakeAnimVisible = false;
            m_Time = 0;

            // ResetTutorial must run before the measurement below, because it assigns
            // m_TutorialMessageSubLayout.
            ResetTutorial();
            
            float w = Application.GetApplication().GetM3GView().GetWidth();
            float h = Application.GetApplication().GetM3GView().GetHeight();

			cynovik.FloatRectangle r = m_TutorialMessageSubLayout.GetRect( 0, 0, w, h );
			// Distance from the panel's MinY to the view height, as a fraction of that height. For
			// example, h = 480 and MinY = 360 give (480 - 360) / 480 = 0.25.
			m_TutorialMessageInitialOffset = (h - r.MinY()) / h;
        } // constructor

        public void Update( cynovik.Timestep timestep )
        {
            // Tutorial text animation
            if ( IsTutorialTextAnimating() )
            {
				// Slides always take 0.5 s, so delta reaches 1 after 0.5 s in the current state.
				float duration = TEXT_TRANSITION_DURATION_SECS_NORMAL;
				
				m_TutorialMessageStateTime += timestep.GetSeconds();

                float delta = m_TutorialMessageStateTime / duration;
                
                if ( m_TutorialMessageState == TutorialMessageState.SLIDE_IN )
                {
                    // The offset runs from the initial offset down to 0. With an initial offset of
                    // 0.25 and 0.25 s elapsed, delta = 0.5 and the offset is 0.125; Max stops it
                    // going negative once delta passes 1.
                    m_TutorialMessageOffset = System.Math.Max( 0.0f, (1 - delta) * m_TutorialMessageInitialOffset );

                    // Moving to DISPLAY resets the state time, and the offset keeps its last value
                    // until the next slide.
                    if ( delta > 1 )
                    {
						TutorialMessageStateTransition(TutorialMessageState.DISPLAY);
                    }
                }
                else if ( m_TutorialMessageState == TutorialMessageState.SLIDE_OUT )
                {
                    // The offset runs back up from 0 towards the initial offset, capped at 1.
                    m_TutorialMessageOffset = System.Math.Min( 1, delta * m_TutorialMessageInitialOffset );

                    if ( delta > 1 )
                    {
                        // A pending id restarts SLIDE_IN, and the transition loads its text as it
                        // leaves SLIDE_OUT.
                        TutorialMessageStateTransition( m_NextTutorialStringId.Length == 0 ? TutorialMessageState.INACTIVE : TutorialMessageState.SLIDE_IN );
                    }
                }

            }

            // Tutorial animations
            float alphaFadeSpeed = 2.0f;
            // At 2 alpha units per second, a full fade in or out takes 0.5 s.
            float alphaDelta = alphaFadeSpeed * timestep.GetSeconds();

            m_SteeringAnimAlphaFactor += m_SteeringAnimVisible ? alphaDelta : -alphaDelta;
            m_SteeringAnimAlphaFactor = cynovik.math.math.clamp( m_SteeringAnimAlphaFactor, 0, 1 );

            m_HandbrakeAnimAlphaFactor += m_HandbrakeAnimVisible ? alphaDelta : -alphaDelta;
            m_HandbrakeAnimAlphaFactor = cynovik.math.math.clamp( m_HandbrakeAnimAlphaFactor, 0, 1 );

            m_BrakeAnimAlphaFactor += m_BrakeAnimVisible ? alphaDelta : -alphaDelta;
            m_BrakeAnimAlphaFactor = cynovik.math.math.clamp( m_BrakeAnimAlphaFactor, 0, 1 );
           
            m_NitroAnimAlphaFactor += m_NitroAnimVisible ? alphaDelta : -alphaDelta;
            m_NitroAnimAlphaFactor = cynovik.math.math.clamp( m_NitroAnimAlphaFactor, 0, 1 );  

            Layout layout = LayoutData.GetInstance().GetLayout( "HUD_TUTORIAL_POPUP" );

            // Steering
            float steeringZoomFactor = 0;
            
            // While the handbrake hint is at all visible, the shared clock runs 2.5 instead of 2
            // per second, i.e. 25% faster.
            if ( m_HandbrakeAnimAlphaFactor > 0 )
            {
                steeringZoomFactor = 0.5f;
            }

            float steeringAnimationSpeed = 2.0f + steeringZoomFactor;
            m_Time += steeringAnimationSpeed * timestep.GetSeconds();
               
            // Steering wobble: the rotation swings between -0.25 and 0.25 with the shared clock.
            layout.SetImageRotation( "STEERING", (float) System.Math.Sin( m_Time ) / 4.0f );
            layout.SetColoredEntityAlpha( "STEERING", (byte)( 255 * m_SteeringAnimAlphaFactor ) );


            // Nitro
            float nitroAnimationSpeed = 0.3f;
            // Fractional part of 0.3 * m_Time, so each cycle restarts in 0..1. At clock speed 2,
            // one cycle lasts about 1.67 s.
            float nitroLocalTime = (nitroAnimationSpeed * m_Time) - (int)(nitroAnimationSpeed * m_Time);

            float handbrakeInitalPauseTime = 0.3f;
            float handbrakeTapTime = 0;

            if ( m_HandbrakeAnimAlphaFactor > 0 )
            {
                handbrakeTapTime = 0.2f;
                handbrakeInitalPauseTime = 0.24f;                
            }

            // The ring grows and fades during the initial pause: at local time 0.15 with a 0.3
            // pause, scale is 1.5 and alpha 0.5. The scale keeps growing after the pause, but by
            // then alpha is 0.
            float scale = 1 + ( nitroLocalTime / handbrakeInitalPauseTime);
            float alpha = cynovik.math.math.clamp( 1.0f - ( nitroLocalTime / handbrakeInitalPauseTime ), 0, 1 );
            // blend is 0 during the pause, then ramps to 1 by local time 1 - tap and holds there.
            // Without the handbrake (pause 0.3, tap 0), local 0.65 gives 0.35 / 0.7 = 0.5; with
            // it, blend reaches 1 at local 0.8 and holds for the tap.
            float blend = cynovik.math.math.clamp( ( nitroLocalTime - handbrakeInitalPauseTime ) / ( 1.0f - handbrakeInitalPauseTime - handbrakeTapTime ), 0, 1 );
            float blend2 = 1 - blend;

            // Overrides this frame's steering wobble. The wheel sits at 0 until the pause ends,
            // then turns by sin((t - pause) * 3) / 2, capped at sin(1) / 2, which it first reaches
            // a third of a unit after the pause. The steering alpha follows the handbrake fade
            // instead.
            if ( m_HandbrakeAnimAlphaFactor > 0 )
            {
                layout.SetImageRotation( "STEERING",  cynovik.math.math.clamp( (float)System.Math.Sin( ( nitroLocalTime - handbrakeInitalPauseTime ) * 3 ) / 2, 0, (float)System.Math.Sin( 1 ) / 2 ) );
                layout.SetColoredEntityAlpha( "STEERING", (byte)(255 * m_HandbrakeAnimAlphaFactor ) );
            }

            // Brake button
            layout.SetColoredEntityAlpha( "BTN_BRAKE", (byte) ( 
              255 * m_BrakeAnimAlphaFactor * 
              ( 0.5f +  0.5f * System.Math.Sin( 4 * m_Time )) ) ) ;

            // Nitro hint: the icon and the button are offset by -blend while fading by 1 - blend,
            // and the ring takes the scale and alpha computed above. The whole layout is then
            // faded by the nitro alpha factor.
            layout = LayoutData.GetInstance().GetLayout( "HUD_TUTORIAL_NITRO" );

            // Nitro button
            layout.GetEntity( "ICON_NITRO" ).GetVertex( 0 ).SetAnchorOffsetY( -blend );
            layout.SetColoredEntityAlpha( "ICON_NITRO", (byte)( 255 * blend2 ) );

            layout.SetEntityScale( "RING", scale );
            layout.SetColoredEntityAlpha( "RING", (byte)( 255 * alpha ) );


            // Nitro button
            layout.GetEntity( "BTN_NITRO" ).GetVertex( 0 ).SetAnchorOffsetY( -blend );
            layout.SetColoredEntityAlpha( "BTN_NITRO", (byte)( 255 * blend2 ) );

            layout.SetAlphaFactor( m_NitroAnimAlphaFactor );


            // Handbrake
            layout = LayoutData.GetInstance().GetLayout( "HUD_TUTORIAL_HAND_BRAKE" );
            
            // Handbrake icon
            layout.GetEntity( "ICON_HAND_BRAKE" ).GetVertex( 0 ).SetAnchorOffsetY( blend );
            layout.SetColoredEntityAlpha( "ICON_HAND_BRAKE", (byte)( 255 * blend2 ) );

            // Nitro button
            layout.GetEntity( "BTN_NITRO" ).GetVertex( 0 ).SetAnchorOffsetY( blend );
            layout.SetColoredEntityAlpha( "BTN_NITRO", (byte)( 255 * blend2 ) );

            layout.SetEntityScale( "RING", scale );
            layout.SetColoredEntityAlpha( "RING", (byte)( 255 * alpha ) );
                      
            // The handbrake hint reuses the same cycle but offsets its icon and button by +blend,
            // the opposite of the nitro hint. It fades with the handbrake alpha factor.
            layout.SetAlphaFactor( m_HandbrakeAnimAlphaFactor );

            // Set offset
            for ( int i = 0; i < 2; ++i )
            {
                // Vertices 0 and 1 of the panel carry the slide offset. This runs every frame, not
                // only while a slide is animating.
                m_TutorialMessageSubLayout.GetVertex( i ).SetAnchorOffsetY( m_TutorialMessageOffset );
            }

            // In trial mode, the star lines and icons move with the panel by the same offset.
            if ( tallavo.SYDARO.TrialMode )
            {
                m_Layout.GetEntity( "STAR_UNLOCK_1" ).SetAnchorOffset( 0, m_TutorialMessageOffset );
                m_Layout.GetEntity( "STAR_UNLOCK_2" ).SetAnchorOffset( 0, m_TutorialMessageOffset );
                m_Layout.GetEntity( "STAR_UNLOCK_3" ).SetAnchorOffset( 0, m_TutorialMessageOffset );
                m_Layout.GetEntity( "ICON_STAR_1" ).SetAnchorOffset( 0, m_TutorialMessageOffset );
                m_Layout.GetEntity( "ICON_STAR_2A" ).SetAnchorOffset( 0, m_TutorialMessageOffset );
                m_Layout.GetEntity( "ICON_STAR_2B" ).SetAnchorOffset( 0, m_TutorialMessageOffset );
                m_Layout.GetEntity( "ICON_STAR_3A" ).SetAnchorOffset( 0, m_TutorialMessageOffset );
                m_Layout.GetEntity( "ICON_STAR_3B" ).SetAnchorOffset( 0, m_TutorialMessageOffset );
                m_Layout.GetEntity( "ICON_STAR_3C" ).SetAnchorOffset( 0, m_TutorialMessageOffset );
            }


        } // update

        public void Draw( cynovik.SpriteGraphics sg, cynovik.TexturePack pack )
        {
            // Nothing is drawn while INACTIVE; otherwise the whole layout is drawn across the full
            // view.
            if (m_TutorialMessageState == TutorialMessageState.INACTIVE)
            {
                return;
            }

            float w = Application.GetApplication().GetM3GView().GetWidth();
            float h = Application.GetApplication().GetM3GView().GetHeight();
            
            m_Layout.Draw( sg, pack, 0, 0, w, h );
        } //draw

        public void ShowTutorialText( string text )
        {
            m_TutorialMessageSubLayout.SetVisible( true );

            m_NextTutorialStringId = text;
            
            // From DISPLAY, the old text slides out first and the new id is loaded when SLIDE_IN
            // follows. From any other state, SLIDE_IN restarts at time 0, loading the text at once
            // and sliding from the hidden offset.
            if (m_TutorialMessageState == TutorialMessageState.DISPLAY)
            {
                TutorialMessageStateTransition(TutorialMessageState.SLIDE_OUT);
            }
            else
            {
                TutorialMessageStateTransition(TutorialMessageState.SLIDE_IN);
            }
        } // show tutorial text

        /// <summary>
        /// Fills the three star lines and shrinks their fonts to fit. It then slides the panel like
        /// ShowTutorialText, but keeps the stored m_NextTutorialStringId, which this method leaves
        /// unchanged.
        /// </summary>
        public void ShowFirstPlayableText( string oneStar, string twoStar, string threeStar )
        {
            m_TutorialMessageSubLayout.SetVisible( true );

            m_Layout.SetMutableText( "STAR_UNLOCK_1", oneStar );
            m_Layout.SetMutableText( "STAR_UNLOCK_2", twoStar );
            m_Layout.SetMutableText( "STAR_UNLOCK_3", threeStar );

            for ( int i = 1; i <= 3; ++i )
            {
                string entityName = "";
                entityName = "STAR_UNLOCK_" + i;


                AbstractText text = m_Layout.GetTextEntity( entityName );
                if ( text != null )
                {
                    // Tries the small italic font, then the extra small one, then the localization
                    // extra small one, keeping the first whose text box is at most 315 wide. The
                    // last font is kept without measuring; a missing entity is skipped.
                    string fontId = "FONT_SMALL_ITALIC_WHITE";
                    text.SetFontDescriptionId( fontId );

                    if ( text.GetTextBoundingBox().Width > 315 )
                    {
                        fontId = "FONT_XSMALL_WHITE";
                    }

                    text.SetFontDescriptionId( fontId );

                    if ( text.GetTextBoundingBox().Width > 315 )
                    {
                        fontId = "FONT_LOCALIZATION_XSMALL_WHITE";
                    }

                    text.SetFontDescriptionId( fontId );
                   
                }
            }

            if (m_TutorialMessageState == TutorialMessageState.DISPLAY)
            {
                TutorialMessageStateTransition(TutorialMessageState.SLIDE_OUT);
            }
            else
            {
                TutorialMessageStateTransition(TutorialMessageState.SLIDE_IN);
            }
        } // Show first playable text

        public void HideTutorialText()
        {
            // Clearing the id makes the slide-out end in INACTIVE. The slide-out starts from any
            // state, so a call while INACTIVE runs a 0.5 s slide before settling back.
            m_NextTutorialStringId = "";

            TutorialMessageStateTransition(TutorialMessageState.SLIDE_OUT);

        } // hide tutorial text

        public bool IsTutorialTextAnimating()
        {
            return m_TutorialMessageState == TutorialMessageState.SLIDE_IN ||
                   m_TutorialMessageState == TutorialMessageState.SLIDE_OUT;
        }

        public bool IsTutorialTextInactive()
        {
            return m_TutorialMessageState == TutorialMessageState.INACTIVE;
        } // is tutorial text inactive

        /// <summary>
        /// Hides the HUD_MINIMAP elements the tutorial doesn't use, and resets the popup layout
        /// with its steering hint hidden. Later Show calls and EnableBountyTotalDuringTutorial
        /// bring pieces back.
        /// </summary>
        public void InitialiseForTutorial()
        {
            Layout layout;

            layout = LayoutData.GetInstance().GetLayout( "HUD_MINIMAP" );

            layout.SetEntityVisible( "HUD_POWERUPS", false );
            layout.SetEntityVisible( "TEXT_BOUNTY", false );
            layout.SetEntityVisible( "TEXT_BOUNTY_TITLE", false );
            layout.SetEntityVisible( "TIMER", false );
            layout.SetEntityVisible( "TIMER_GETAWAY", false );
            layout.SetEntityVisible( "BTN_BRAKE", false ); // Explicitly shown during first tutorial

            Layout tutorialLayout = LayoutData.GetInstance().GetLayout( "HUD_TUTORIAL_POPUP" );

            tutorialLayout.Reset();
            tutorialLayout.SetEntityVisible( "STEERING", false );

			// Hide the powerUp icons
			layout.SetEntityVisible("PU_1", false);
			layout.SetEntityVisible("PU_2", false);
			layout.SetEntityVisible("PU_3", false);
			layout.SetEntityVisible("PU_4", false);
			layout.SetEntityVisible("PU_5", false);


            layout = LayoutData.GetInstance().GetLayout( "HUD_TUTORIAL_POPUP" );

            m_IsInTutorial = true;
        } // initialise for tutorial

        public void EnableBountyTotalDuringTutorial()
        {
            // Re-shows the two bounty entities that InitialiseForTutorial hid.
            Layout layout;

            layout = LayoutData.GetInstance().GetLayout( "HUD_MINIMAP" );

            layout.SetEntityVisible( "TEXT_BOUNTY", true );
            layout.SetEntityVisible( "TEXT_BOUNTY_TITLE", true );
        } // enable bounty total during tutorial


        public void ResetAfterTutorial()
        {
            // Restores only HUD_POWERUPS and the two timers; the bounty entities, BTN_BRAKE and
            // the PU_ icons keep their current visibility. The hints fade out through Update
            // instead of vanishing at once.
            Layout layout;
            layout = LayoutData.GetInstance().GetLayout( "HUD_MINIMAP" );

            layout.SetEntityVisible( "HUD_POWERUPS", true );

            layout.SetEntityVisible( "TIMER", true );
            layout.SetEntityVisible( "TIMER_GETAWAY", true );

            HideAllTutorialAnimations();

            m_IsInTutorial = false;
        } // reset after tutorial

        /// <summary>
        /// Each Show...Animation call makes its entity visible and sets its own flag, clearing the
        /// others so that they fade out in Update.
        /// </summary>
        public void ShowTutorialSteeringAnimation()
        {
            Layout layout;
            layout = LayoutData.GetInstance().GetLayout( "HUD_TUTORIAL_POPUP" );

            layout.SetEntityVisible( "STEERING", true );
            
            m_SteeringAnimVisible = true;
            m_NitroAnimVisible = false;
            m_HandbrakeAnimVisible = false;
            m_BrakeAnimVisible = false;
        } // show tutorial steering animation


        public void ShowTutorialNitroAnimation()
        {
            Layout layout;
            layout = LayoutData.GetInstance().GetLayout( "HUD_TUTORIAL_POPUP" );

            layout.SetEntityVisible( "HUD_TUTORIAL_NITRO", true );

            m_SteeringAnimVisible = false;
            m_NitroAnimVisible = true;
            m_HandbrakeAnimVisible = false;
            m_BrakeAnimVisible = false;
        } // show tutorial nitro animation

        /// <summary>
        /// Leaves m_BrakeAnimVisible unchanged, so a brake pulse that is already showing keeps
        /// running alongside.
        /// </summary>
        public void ShowTutorialHandBrakeAnimation()
        {
            Layout layout;
            layout = LayoutData.GetInstance().GetLayout( "HUD_TUTORIAL_POPUP" );

            layout.SetEntityVisible( "HUD_TUTORIAL_HAND_BRAKE", true );

            m_SteeringAnimVisible = false;
            m_NitroAnimVisible = false;
            m_HandbrakeAnimVisible = true;
        } // show tutorial handbrake animation

        public void ShowTutorialBrakeAnimation()
        {
            Layout layout;
            layout = LayoutData.GetInstance().GetLayout( "HUD_TUTORIAL_POPUP" );

            layout.SetEntityVisible( "BTN_BRAKE", true );

            m_SteeringAnimVisible = false;
            m_NitroAnimVisible = false;
            m_HandbrakeAnimVisible = false;
            m_BrakeAnimVisible = true;
        } // show tutorial brake animation

        public void HideAllTutorialAnimations()
        {
            m_SteeringAnimVisible = false;
            m_NitroAnimVisible = false;
            m_HandbrakeAnimVisible = false;
            m_BrakeAnimVisible = false;
        }
		
		/// <summary>
		/// Like the handbrake show call, this leaves the brake flag as it is.
		/// </summary>
		public void HideTutorialHandBrakeAnimation()
		{            
			m_SteeringAnimVisible = false;
            m_NitroAnimVisible = false;
            m_HandbrakeAnimVisible = false;
		}

		/// <summary>
		/// Binds m_Layout and the panel to the layout for the current mode, which stays until the
		/// next call even if TrialMode changes. The state becomes INACTIVE with the hidden offset,
		/// and alphas and flags are zeroed at once rather than faded.
		/// </summary>
		public void ResetTutorial()
		{
			m_NextTutorialStringId = "";
			if (!tallavo.SYDARO.TrialMode)
			{
				m_Layout = LayoutData.GetInstance().GetLayout( "HUD_TUTORIAL_POPUP" );

				// Init message layout
				m_TutorialMessageSubLayout = m_Layout.GetSubLayout( "HUD_TUTORIAL" );
				m_TutorialMessageSubLayout.SetVisible( false );

				// Reset tutorial text in case another controls colour scheme is used
				m_TutorialMessageSubLayout.GetLayout().SetMutableText( "TXT_TUTORIAL", "" );
			}
			else
			{
				m_Layout = LayoutData.GetInstance().GetLayout( "HUD_TUTORIAL_POPUP_LITE" );

				// Init message layout
				m_TutorialMessageSubLayout = m_Layout.GetSubLayout( "HUD_TUTORIAL_LITE" );
                // Mutable text resets avoid stale star bonus text and transparency issues.
                m_TutorialMessageSubLayout.SetVisible( false );
				
				m_Layout.SetMutableText("STAR_UNLOCK_1", "");
				m_Layout.SetMutableText("STAR_UNLOCK_2", "");
				m_Layout.SetMutableText("STAR_UNLOCK_3", "");
			}

			m_TutorialMessageState = TutorialMessageState.INACTIVE;
			m_TutorialMessageStateTime = 0;
			m_TutorialMessageOffset = m_TutorialMessageInitialOffset;

			m_Layout.Reset();

			m_IsInTutorial = false;

			m_SteeringAnimAlphaFactor = 0.0f;
			m_NitroAnimAlphaFactor = 0.0f;
			m_HandbrakeAnimAlphaFactor = 0.0f;
			m_BrakeAnimAlphaFactor = 0.0f;
			m_SteeringAnimVisible = false;
			m_NitroAnimVisible = false;
			m_HandbrakeAnimVisible = false;
			m_BrakeAnimVisible = false;

		}
		
		public bool IsInTutorial()
        {
            return m_IsInTutorial;
        }

		private void TutorialMessageStateTransition(TutorialMessageState newState)
		{
			// Text is reloaded from m_NextTutorialStringId on entering SLIDE_IN or leaving
			// SLIDE_OUT. A move from DISPLAY to SLIDE_OUT keeps the old text, so the message
			// slides out unchanged.
			if (newState == TutorialMessageState.SLIDE_IN ||
				m_TutorialMessageState == TutorialMessageState.SLIDE_OUT)
			{
				m_TutorialMessageSubLayout.GetLayout().SetMutableText("TXT_TUTORIAL", cynovik.TextManager.GetInstance().GetString(m_NextTutorialStringId));
			}
			
			m_TutorialMessageState = newState;
			m_TutorialMessageStateTime = 0;


		}
	} // class tutorialHUD {}
}//namespace sydaro.layers {}
