/*
 * Extends the race HUD for interceptor events with a health bar over the opponent car, a line map
 * for hot pursuit races, interceptor-specific countdown layouts and a blinking getaway timer.
 * OnInsert must run before drawing or countdown updates. It takes the current race component from
 * the application, casts it to InterceptorComponent and HotPursuitComponent, builds the opponent's
 * HealthBarState and replaces the line map. Each frame OnUpdate advances that health state, and
 * OnDraw draws the line map, the base HUD and then, only when the race allows HUD drawing, the
 * opponent bar and optional debug text. The opponent bar reuses the car markers' distance and
 * in-front tests, so the two appear and fade together.
 */
using System;
using System.Collections.Generic;
using cynovik;
using cynovik.componentsold.cameras;
using cynovik.componentsold.transforms;
using cynovik.layout;
using cynovik.math;
using sydaro.carmarkers;
using sydaro.event_;
using sydaro.event_.state;
using sydaro.ui;
using Vectormath.Aos;
using sydaro.car;
using general.math;
using sydaro.debug;
using general;

namespace sydaro.layers
{
    public class InterceptorHUDLayer : HUDLayer
    {
        InterceptorComponent m_InterceptorComponent;
        HotPursuitComponent m_HotPursuitComponent;

        HealthBarState m_OpponentHealthBarState = null;
        TextureImage m_StraightBarBgImg = null;
        TextureImage m_StraightBarImg = null;

        /// <summary>
        /// Placeholder from the constructor, replaced in OnInsert with a map built from the race
        /// component and the HUD texture pack.
        /// </summary>
        LineMap m_LineMap;
        /// <summary>
        /// Last time value written to the timer text. DrawTimer formats a new string only when this
        /// value changes.
        /// </summary>
        float m_StoredTime;

        public InterceptorHUDLayer( NFSScene nfsScene, RaceComponent raceComponent ) : base( nfsScene, raceComponent )
        {
            m_InterceptorComponent = null;
            m_HotPursuitComponent = null;
            m_OpponentHealthBarState = null;
            m_LineMap = new LineMap();

            // Loads the empty and full straight bar images used for the opponent bar, then turns
            // on the health bar entity of the minimap HUD layout.
            TexturePack texturePackUI = LayoutLayerFactory.GetInstance().GetTexturePack( "/published/texturepacks_ui/in_game.m3g" );

            m_StraightBarBgImg = texturePackUI.GetImage( "hud/hud_damage_straight_empty.tif" );
            m_StraightBarImg = texturePackUI.GetImage( "hud/hud_damage_straight_full.tif" );

            Layout hudLayout = LayoutData.GetInstance().GetLayout( "HUD_MINIMAP" );
            hudLayout.SetEntityVisible( "HUD_HEALTH_BAR", true );
        }

        public override void OnPrepare( SpriteGraphics sg )
        {
            base.OnPrepare( sg );
        }

        public override void OnDraw( SpriteGraphics sg )
        {
            if ( DebugOptions.HideRaceHUD() || !GetVisible() )
            {
                return;
            }

            // Determine if we should drawing anything at all
            bool drawHUD = GetRaceComponent().ShouldDrawHUD();

            // Drawn before the base HUD, so HUD elements land on top, and drawn regardless of
            // drawHUD. Only hot pursuit races set this component.
            if ( m_HotPursuitComponent != null )
                m_LineMap.OnDraw( sg );

            // Called even when drawHUD is false, with the flag passed on.
            base.OnDraw( sg, drawHUD );

            // If we are not supposed to draw any HUD, return now before any other drawing...
            if ( ! drawHUD )
            {
                return; 
            }

            DrawOpponentHealthBar(sg);

            // Display hot pursuit debug information...
            if ( DebugOptions.DisplayInterceptorOpponentInfo() )
            {
                sg.SetColor( Color.WHITE );

                RaycastDriver opponent = m_InterceptorComponent.GetOpponent();
                RaycastDriver driver = m_InterceptorComponent.GetLocalDriver();

                float l_opponentSpeedMS = opponent.GetSpeed();

                String strOpponentSpeed = "";
                // Speed arrives in m/s and is shown in km/h. Values under 10 get a leading 0, so
                // 7.5 km/h prints as 07.5.
                float l_opponentSpeedKMH = MathUtilities.MStoKMH( l_opponentSpeedMS );
                strOpponentSpeed = "Opponent Speed: " + ( l_opponentSpeedKMH < 10.0f ? "0" : "" ) + l_opponentSpeedKMH;
                sg.DrawString( strOpponentSpeed, 0, 0, new TextAlignment( TextAlignment.HorizontalAlignment.LEFT, TextAlignment.VerticalAlignment.TOP ) );

                // Get Opponent and car distance...
   
                if( opponent.GetController() is AICarController ) 
                {
                    // Signed distance comes from the AI controller, so the second debug line
                    // appears only for AI-driven opponents.
                    AICarController aiController = (AICarController)opponent.GetController();
                    float opponentDistanceToLocal = aiController.GetSignedDistanceToDriver( driver );

                    String strOpponentDistance = "";
                    strOpponentDistance = "Opponent Distance: " + ( opponentDistanceToLocal < 10.0f ? "0" : "" ) + opponentDistanceToLocal;
                    sg.DrawString( strOpponentDistance, 0, 20, new TextAlignment( TextAlignment.HorizontalAlignment.LEFT, TextAlignment.VerticalAlignment.TOP ) );
                }
            }
        }

        public override bool OnUpdate( Timestep timestep )
        {
            // Null outside interceptor races or when the opponent has no health component, in
            // which case there is nothing to advance.
            if ( m_OpponentHealthBarState != null )
            {
                m_OpponentHealthBarState.Update( timestep );
            }

            return base.OnUpdate( timestep );
        }

        public override void OnInsert()
        {
            NFSScene scene = cynovik.app.Application.GetApplication().GetRaceLayer().GetNFSScene();
            RaceComponent raceComponent = cynovik.app.Application.GetApplication().GetRaceLayer().GetRaceComponent();

            // Each as cast leaves its field null when the race is not of that kind. A null
            // interceptor also leaves the opponent bar off.
            m_InterceptorComponent = raceComponent as InterceptorComponent;
            if( m_InterceptorComponent != null )
            {
                SetPlayerHealthBar(m_InterceptorComponent.GetLocalDriverHealthComponent());

                if ( m_InterceptorComponent.GetOpponentHealthComponent() != null )
                {
                    m_OpponentHealthBarState = new HealthBarState( m_InterceptorComponent.GetOpponentHealthComponent() );
                }
                else
                {
                    m_OpponentHealthBarState = null;
                }
            }
            else
            {
                m_OpponentHealthBarState = null;
            }

            m_HotPursuitComponent = raceComponent as HotPursuitComponent;

            // Create the LineMap for Hot Pursuit Events...
            m_LineMap = new LineMap( raceComponent, m_HudTexturePack );
        }

        protected override void OnUpdateCountdown( Timestep timestep )
        {
            base.OnUpdateCountdown( timestep );

            // Dereferences the interceptor component directly, so countdown updates need OnInsert
            // to have found an InterceptorComponent.
            bool isInIntro = m_InterceptorComponent.IsInIntro();
            bool isInTutorial = m_InterceptorComponent.IsInTutorialIntro();

            if ( isInIntro || isInTutorial )
            {
                // The cop or racer layout is chosen once, on the first countdown update, by
                // whether the local driver is the cop.
                if ( !HasCountdownLayout() )
                {
                    if ( m_InterceptorComponent.GetLocalDriver() == m_InterceptorComponent.GetCop() )
                    {
                        Layout copHUDLayout = LayoutData.GetInstance().GetLayout( "HUD_COUNTER_COP" );
                        SetCountdownLayout( copHUDLayout );
                    }
                    else
                    {
                        Layout racerHUDLayout = LayoutData.GetInstance().GetLayout( "HUD_COUNTER_RACER" );
                        SetCountdownLayout( racerHUDLayout );
                    }
                }

                CinematicStateComponent cinematicState = m_InterceptorComponent.GetCurrentState() as CinematicStateComponent;
                if ( cinematicState != null )
                {
                    if ( isInIntro )
                    {
                        // Seconds left become whole milliseconds, so 2.75 s gives 2750. The intro
                        // shows the full countdown, while the tutorial shows only the vignette.
                        SetCountdownTimeLeftMillis( (int)( 1000 * cinematicState.GetTimeLeftSecs() ), HUDLayer.CountdownLayoutType.COUNTDOWN_FULL );
                    }
                    else if ( isInTutorial )
                    {
                        SetCountdownTimeLeftMillis( (int)( 1000 * cinematicState.GetTimeLeftSecs() ), HUDLayer.CountdownLayoutType.COUNTDOWN_ONLY_VIGNETTE );
                    }
                }
            }
            else
            {
                // Once neither intro is running, the countdown is ended on every call.
                EndCountdown();
            }
        }

        protected override void DrawTimer( Layout layout )
        {
            Color timerColor = Color.WHITE;
            float timeDrawn = 0;

            // Draw the timer
            if ( m_InterceptorComponent.IsItTheFinalCountdown() )
            {
                // After the final countdown the race timer is shown instead, and it blinks.
                timeDrawn = GetRaceComponent().GetRaceTimer().GetSeconds();

                // Countdown has ended, timer is counting up and needs to blink
                int timeMillis = (int)( 1000 * timeDrawn );
                // Alternates every 200 ms within a 400 ms cycle: 1.25 s gives 1250 % 400 = 50,
                // which is white, and 1.45 s gives 250, which is red.
                timerColor = ( timeMillis % 400 < 200 ) ? Color.WHITE : Color.RED;
            }
            else if ( m_InterceptorComponent.GetCountDownTimer().Enabled() )
            {
                // Negative countdown values are shown as zero, in red.
                timeDrawn = System.Math.Max( 0, m_InterceptorComponent.GetCountDownTimer().GetSeconds() );
                timerColor = Color.RED;
            }
            else
            {
                timeDrawn = GetRaceComponent().GetRaceTimer().GetSeconds();
            }
                        
            // Skipping unchanged values avoids formatting the time string every frame. The color
            // and the timer sound still update on every call.
            if ( timeDrawn != m_StoredTime )
            {
                String raceTimeString = LocaleUtilities.GetTimeString( timeDrawn );
                layout.SetMutableText( "TIMER_GETAWAY", raceTimeString );
                m_StoredTime = timeDrawn;
            }

            layout.SetColoredEntityColor( "TIMER_GETAWAY", timerColor );
            UpdateRaceTimerSound( timeDrawn );
        }

        protected override void ResetEntities( Layout hudLayout )
        {
            base.ResetEntities( hudLayout );

            // Hides the info text entities after the base reset, which runs first.
            hudLayout.SetEntityVisible( "TEXT_INFO", false );
            hudLayout.SetEntityVisible( "TEXT_INFO_TITLE", false );
        }

        private void DrawOpponentHealthBar( SpriteGraphics sg )
        {
            // Without an opponent health state no bar is drawn.
            if ( m_OpponentHealthBarState == null ) return;

            // Getting the camera settings
            NFSScene scene = cynovik.app.Application.GetApplication().GetRaceLayer().GetNFSScene();
            CameraComponent camera = scene.GetScene().GetDefaultCamera();

            TransformComponent camTransform = camera.GetActor().GetTransformComponent();
            Vector3 camPos = camTransform.GetWorldPosition();

            // Setting the opponent position  
            RaycastDriver opponent = m_InterceptorComponent.GetOpponent();
            Vector3 opponentPos = opponent.GetVehicleActor().GetTransformComponent().GetWorldPosition();

            // Global distance Vector
            Vector3 distanceVector = opponentPos - camPos;

            // Distance Vector relative to camera orientation
            Vector3 relativeDistanceVector = camTransform.InverseTransformDirection( distanceVector );

            // Squared distances avoid a square root, so the visibility factor below is a ratio of
            // squares: with a visible distance of 100, a car 50 away gives 2500 / 10000 = 0.25,
            // not 0.5.
            float carDistanceSquared = Vector3.lengthSqr( distanceVector );

            float visibleDistance = Tweaks.GetCarMarkerVisibleDistanceFront();
            float visibleDistanceSquared = visibleDistance * visibleDistance;

            // Checking the same visibility conditions used for the markers.
            if ( relativeDistanceVector.mZ < 0 && carDistanceSquared < visibleDistanceSquared )
            {
                // We need to use the same visibility factor used by the car markers for syncronisation
                float visibilityFactor = cynovik.math.math.clamp( carDistanceSquared / visibleDistanceSquared, 0.0f, 1.0f );

                // Scans every marker for the one attached to the opponent's vehicle actor. If
                // several match, the last one is kept.
                List<CarMarker> carMarkers = GetCarMarkers();

                CarMarker carMarker = null;

                foreach ( CarMarker marker in carMarkers )
                {
                    if ( marker.GetDriverTransformComponent().GetActor() == opponent.GetVehicleActor() )
                    {
                        carMarker = marker;
                    }
                }

                // Making sure the marker is actually visible...
                if ( !carMarker.IsInFront() ) return;

                // Set maximum length reachable via modulation
                float maxScale = Tweaks.GetOpponentCarHealthBarMaxScale();
                // Set minimum length reachable via modulation
                float minScale = Tweaks.GetOpponentCarHealthBarMinScale();
                // Clamping the length of the bar as the marker's scale
                float visibilityScale = cynovik.math.math.clamp( carMarker.GetCarMarkerScale(), minScale, maxScale );

                // Full opacity unless the factor passes the fade-out threshold.
                float visibilityAlpha = 1.0f;

                // Fading it out as the car distance increases.
                // We use the 0.05f as the distanceFactorInterval since the default
                // value is 0.95f, as this method has to be called only when
                // the marker is fully visible. We fade it out completely when the
                // visibilityFactor reaches 1.0f ( fully invisible ).
                if ( visibilityFactor > Tweaks.GetOpponentCarHealthBarDistanceFactorFadeOut() )
                {
                    // Alpha falls linearly from 1 to 0 across the 0.05 band above the threshold.
                    // With a threshold of 0.95, a factor of 0.97 gives (0.95 + 0.05 - 0.97) / 0.05
                    // = 0.6.
                    float distanceFactorInterval = 0.05f;
                    visibilityAlpha = cynovik.math.math.clamp( ( Tweaks.GetOpponentCarHealthBarDistanceFactorFadeOut() + distanceFactorInterval - visibilityFactor ) / distanceFactorInterval, 0.0f, 1.0f );
                }

                // Drawing is handed to the seven-argument overload with both bar images, the
                // computed alpha and scale, the marker for placement and the health state.
                DrawOpponentHealthBar(sg, m_StraightBarBgImg, m_StraightBarImg, visibilityAlpha, visibilityScale, carMarker, m_OpponentHealthBarState);
            }
        }
    }
}
