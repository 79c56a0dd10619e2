/*
 * Race HUD for a hot-pursuit event, built on HUDLayer. It draws a line map, the base HUD and a
 * health bar over the opponent car, and drives the intro countdown and the getaway timer text.
 * OnInsert has to run before drawing or counting down: it fetches the race's HotPursuitComponent,
 * sets the player health bar, creates the opponent health-bar state when an opponent health
 * component exists, and builds the real line map. OnUpdate advances that health-bar state each
 * tick, and the draw path sizes and fades the bar by the car's distance from the camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using sydaro.ui;
using cynovik;
using cynovik.app;
using cynovik.layout;
using sydaro.track;
using sydaro.gamedata;
using sydaro.carmarkers;
using sydaro.layers;
using sydaro.sound;
using sydaro.car;
using sydaro.debug;
using sydaro.event_;
using sydaro.event_.state;
using cynovik.math;
using general.math;
using Microsoft.Xna.Framework.Graphics;
using Vectormath.Aos;

namespace sydaro.layers
{
    public class HotPursuitHUDLayer : HUDLayer
    {
        private HotPursuitComponent m_HotPursuitComponent;
        private HealthBarState m_OpponentHealthBarState;
        //
        private TextureImage m_StraightBarBgImg;
        private TextureImage m_StraightBarImg;
        //
        private LineMap m_LineMap;

        public HotPursuitHUDLayer(NFSScene nfsScene, RaceComponent raceComponent)
            : base(nfsScene, raceComponent)
        {
            m_HotPursuitComponent = null;
            m_OpponentHealthBarState = null;
            // Placeholder only; OnInsert and Reset replace it with a line map bound to the pursuit
            // component.
            m_LineMap = new LineMap();

            // Load the texture pack
            TexturePack tp = LayoutLayerFactory.GetInstance().GetTexturePack("/published/texturepacks_ui/in_game.m3g");
            m_StraightBarBgImg = tp.GetImage("hud/hud_damage_straight_empty.tif");
            m_StraightBarImg = tp.GetImage("hud/hud_damage_straight_full.tif");

            //
            cynovik.layout.Layout layout = LayoutData.GetInstance().GetLayout("HUD_MINIMAP");
            // Changes the shared HUD_MINIMAP layout when the layer is constructed, not per draw.
            layout.SetEntityVisible("HUD_HEALTH_BAR", true);
        }

        public override void OnPrepare(SpriteGraphics sg)
        {
            base.OnPrepare(sg);
        }

        public override void OnDraw(SpriteGraphics sg)
        {
            // Don't draw the HUD if we're turned off for some reason.
            if (DebugOptions.HideRaceHUD() || !GetVisible())
            {
                return;
            }

            // The line map is drawn even when the in-game HUD is hidden. The opponent health bar
            // and the debug text are drawn only when the HUD is shown.
            bool showInGameHud = GetRaceComponent().ShouldDrawHUD();

            m_LineMap.OnDraw(sg);

            base.OnDraw(sg, showInGameHud);

            if (!showInGameHud)
            {
                return;
            }

            DrawOpponentHealthBar(sg);


            // Debug only
            if (DebugOptions.DisplayInterceptorOpponentInfo())
            {
                sg.SetColor(Color.WHITE);

                RaycastDriver opponent = m_HotPursuitComponent.GetOpponent();
                RaycastDriver player = m_HotPursuitComponent.GetLocalDriver();

                float opponentSpeedMS = opponent.GetSpeed();
                string opponentSpeed = "";
                float opponentSpeedKMH = MathUtilities.MStoKMH(opponentSpeedMS);
                // Pads with a leading "0" below 10, e.g. 7.5 km/h gives "Opponent Speed: 07.5".
                opponentSpeed = "Opponent Speed: " + ((opponentSpeedKMH < 10) ? "0" : "") + opponentSpeedKMH;
                sg.DrawString(opponentSpeed, 0, 0, new TextAlignment(TextAlignment.HorizontalAlignment.LEFT, TextAlignment.VerticalAlignment.TOP));

                AICarController ai = opponent.GetController() as AICarController;
                if (ai != null)
                {
                    float distanceToDriver = ai.GetSignedDistanceToDriver(player);
                    string opponentDistanceStr = "";
                    opponentDistanceStr = "Opponent Distance: " + ((distanceToDriver < 10) ? "0" : "") + distanceToDriver;
                    sg.DrawString(opponentDistanceStr, 0, 20, new TextAlignment(TextAlignment.HorizontalAlignment.LEFT, TextAlignment.VerticalAlignment.TOP));
                }
            }
        }

        public override bool OnUpdate(Timestep timestep)
        {
            if (m_OpponentHealthBarState != null)
            { 
                m_OpponentHealthBarState.Update(timestep);
            }
            return base.OnUpdate(timestep);
        }
        
        public override void OnInsert()
        {
            NFSScene scene = (Application.GetApplication().GetRaceLayer()).GetNFSScene();
            // The race component must be a HotPursuitComponent; the as cast gives null otherwise,
            // and the calls below rely on it.
            m_HotPursuitComponent = Application.GetApplication().GetRaceLayer().GetRaceComponent() as HotPursuitComponent;


            // Taken from the RollingStart
            SetPlayerHealthBar(m_HotPursuitComponent.GetLocalDriverHealthComponent());
            // With no opponent health component the state stays null, and both OnUpdate and
            // DrawOpponentHealthBar then skip the bar.
            if (m_HotPursuitComponent.GetOpponentHealthComponent() != null)
            {
                m_OpponentHealthBarState = new HealthBarState(m_HotPursuitComponent.GetOpponentHealthComponent());
            }
            else
            {
                m_OpponentHealthBarState = null;
            }

            m_LineMap = new LineMap(m_HotPursuitComponent, m_HudTexturePack);
        }

        public override void Reset()
        {
            base.Reset();
			// A new LineMap instance replaces the old one, using the base layer's HUD texture
			// pack.
			m_LineMap = new LineMap(m_HotPursuitComponent, m_HudTexturePack);
        }

        protected override void OnUpdateCountdown(Timestep timestep)
        {
            // Taken from the Race HUD
            base.OnUpdateCountdown(timestep);

            // During the intro, the countdown layout is chosen once: the cop layout if the local
            // driver is the cop, otherwise the racer layout. Leaving the intro ends the countdown.
            if (m_HotPursuitComponent.IsInIntro())
            {
                if (!HasCountdownLayout())
                {
                    if (m_HotPursuitComponent.GetLocalDriver() == m_HotPursuitComponent.GetCop())
                    {
                        cynovik.layout.Layout layout = LayoutData.GetInstance().GetLayout("HUD_COUNTER_COP");
                        SetCountdownLayout(layout);
                    }
                    else
                    {
                        cynovik.layout.Layout layout = LayoutData.GetInstance().GetLayout("HUD_COUNTER_RACER");
                        SetCountdownLayout(layout);
                    }
                }

                CinematicStateComponent cinematicState = m_HotPursuitComponent.GetCurrentState() as CinematicStateComponent;
                if (cinematicState != null)
                {
                    float totalTime = cinematicState.GetTimeLeftSecs();
                    // Seconds become whole milliseconds by truncation, e.g. 2.3499 s becomes 2349.
                    SetCountdownTimeLeftMillis((int)(totalTime * 1000), CountdownLayoutType.COUNTDOWN_FULL);
                }
            }
            else
            {
                EndCountdown();
            }
        }

        protected override void DrawTimer(cynovik.layout.Layout layout)
        {
            Color timerColor = Color.WHITE;

            // While the getaway countdown runs, its seconds are shown floored at 0 and always in
            // red. Otherwise the race timer is shown and turns red at 30 s or less, e.g. white at
            // 31 and red at 30.
            if (m_HotPursuitComponent.GetCountDownTimer().Enabled())
            {
                string time = LocaleUtilities.GetTimeString(Math.Max(0, m_HotPursuitComponent.GetCountDownTimer().GetSeconds()));
                layout.SetMutableText("TIMER_GETAWAY", time);
                timerColor = Color.RED;
            }
            else
            {
                string time = LocaleUtilities.GetTimeString(GetRaceComponent().GetRaceTimer().GetSeconds());
                layout.SetMutableText("TIMER_GETAWAY", time);

                if (GetRaceComponent().GetRaceTimer().GetSeconds() <= 30)
                {
                    timerColor = Color.RED;
                }
            }

            layout.SetColoredEntityColor("TIMER_GETAWAY", timerColor);
        }

        protected override void ResetEntities(cynovik.layout.Layout hudLayout)
        {
            base.ResetEntities(hudLayout);

            // Hides the info text entities after the base reset has run.
            hudLayout.SetEntityVisible("TEXT_INFO", false);
            hudLayout.SetEntityVisible("TEXT_INFO_TITLE", false);
        }

        //----------------------------------------------------------------------------------
        private void DrawOpponentHealthBar(SpriteGraphics sg)
        {
            // Skips the bar unless an opponent health state exists, the race is running and the
            // cop has spawned.
            if (m_OpponentHealthBarState == null
                || !m_HotPursuitComponent.IsInRace()
                || !m_HotPursuitComponent.IsCopSpawned())
            {
                return;
            }

            NFSScene nfsScene = Application.GetApplication().GetRaceLayer().GetNFSScene();
            cynovik.componentsold.cameras.CameraComponent camera = nfsScene.GetScene().GetDefaultCamera();
            cynovik.componentsold.transforms.TransformComponent cameraTransform = camera.GetActor().GetTransformComponent();
            Vector3 cameraPos = cameraTransform.GetWorldPosition();

            RaycastDriver driver = m_HotPursuitComponent.GetOpponent();
            Vector3 carPos = driver.GetVehicleActor().GetTransformComponent().GetWorldPosition();

            Vector3 difference = carPos - cameraPos;
            // The offset is turned into camera space, and drawing continues only when its Z is
            // negative.
            Vector3 carCamera = cameraTransform.InverseTransformDirection(difference);

            // Quit Early
            float distance = Vector3.lengthSqr(difference);
            float HealthBarDistanceFrontSquared = Tweaks.GetCarMarkerVisibleDistanceFront() * Tweaks.GetCarMarkerVisibleDistanceFront();
            if (carCamera.mZ >= 0 || distance >= HealthBarDistanceFrontSquared)
            {
                return;
            }

            float distanceFactor = math.clamp(distance / HealthBarDistanceFrontSquared, 0, 1);

            // Find the car marker such that we can find the scale
            List<CarMarker> carMarkers = GetCarMarkers();
            CarMarker carMarker = null;

            // The last matching marker wins, and the opponent's marker has to be in the list for
            // the check below.
            foreach (CarMarker cm in carMarkers)
            {
                if (cm.GetDriverTransformComponent().GetActor() == driver.GetVehicleActor())
                {
                    carMarker = cm;
                }
            }

            // We are not infront so quit
            if (!carMarker.IsInFront())
            {
                return;
            }

            float CarHealthBarMaxScale = Tweaks.GetOpponentCarHealthBarMaxScale();
            float CarHealthBarMinScale = Tweaks.GetOpponentCarHealthBarMinScale();
            // The marker's own scale is kept within the tweak min and max.
            float finalScale = math.clamp(carMarker.GetCarMarkerScale(), CarHealthBarMinScale, CarHealthBarMaxScale);

            float distanceAlpha = 1.0f;
            // Fade out prematurely
            if (distanceFactor > Tweaks.GetOpponentCarHealthBarDistanceFactorFadeOut())
            {
                const float fadeOutAlphaRange = 0.05f;
                distanceAlpha = math.clamp((Tweaks.GetOpponentCarHealthBarDistanceFactorFadeOut() + fadeOutAlphaRange - distanceFactor) / fadeOutAlphaRange,0,1); 
            }

            // Hands the bar images, alpha, scale, marker and health state to the base class's
            // drawing overload.
            DrawOpponentHealthBar(sg, m_StraightBarBgImg, m_StraightBarImg, distanceAlpha, finalScale, carMarker, m_OpponentHealthBarState);
        }
    }
}
