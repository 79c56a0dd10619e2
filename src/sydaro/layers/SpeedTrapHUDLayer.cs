/*
 * Extends the race HUD for a speed-trap event. It draws a line map, fills the info panel with
 * checkpoint progress and the player's speed score against the next medal threshold, and draws a
 * health bar over the cop opponent when there is one. The constructor loads the straight
 * health-bar images and shows the health-bar entity. OnInsert then binds the layer to the race
 * layer's race component, rebuilds the line map and creates opponent health-bar state only when
 * the cop has a health component. OnUpdate advances that state and OnDraw draws it.
 */
using System.Collections.Generic;
using System.Text;
using cynovik;
using cynovik.app;
using cynovik.componentsold;
using cynovik.componentsold.cameras;
using cynovik.componentsold.transforms;
using cynovik.layout;
using cynovik.math;
using sydaro.car;
using sydaro.carmarkers;
using sydaro.debug;
using sydaro.event_;
using sydaro.event_.state;
using Vectormath.Aos;

namespace sydaro.layers
{
	public class SpeedTrapHUDLayer : HUDLayer
	{
        private HealthBarState m_OpponentHealthBarState;
        private cynovik.TextureImage m_StraightBarBgImg;
        private cynovik.TextureImage m_StraightBarImg;
        private LineMap m_LineMap;
        private SpeedTrapComponent m_SpeedTrapComponent;
		private IFont m_DefaultFont;
	    
		public SpeedTrapHUDLayer(NFSScene nfsScene, RaceComponent raceComponent)
			: base(nfsScene, raceComponent)
		{
			// Stays null until OnInsert runs, yet OnUpdateCountdown, DrawInfo and
			// DrawOpponentHealthBar call through it, so they depend on OnInsert having run first.
			m_SpeedTrapComponent = null;
            m_OpponentHealthBarState = null;
			// A line map with no component; OnInsert and Reset replace it with one bound to the
			// speed-trap component.
			m_LineMap = new LineMap();
			m_DefaultFont = IFont.CreateDefaultFont(12.0f);

			cynovik.TexturePack texturePack 
				= ui.LayoutLayerFactory.GetInstance().GetTexturePack("/published/texturepacks_ui/in_game.m3g");
			m_StraightBarBgImg = texturePack.GetImage("hud/hud_damage_straight_empty.tif");
			m_StraightBarImg   = texturePack.GetImage("hud/hud_damage_straight_full.tif");
			
			cynovik.layout.Layout hudLayout = LayoutData.GetInstance().GetLayout("HUD_MINIMAP");
			// Turns on the health-bar entity in the shared HUD_MINIMAP layout for this mode.
			hudLayout.SetEntityVisible("HUD_HEALTH_BAR", true);
		}

		public override void OnPrepare(SpriteGraphics sg)
		{
			// Simply call up to parent.
			base.OnPrepare(sg);
		}

		public override void OnDraw(SpriteGraphics sg)
		{
			// First render the standard HUD.
			base.OnDraw(sg);

			// Don't render the rest if the race HUD is hidden.
			if (DebugOptions.HideRaceHUD())
			{
				return;
			}

			if (!GetVisible())
			{
				return;
			}
			// The opponent health bar is drawn after the line map.
			m_LineMap.OnDraw(sg);
            DrawOpponentHealthBar(sg);
		}

		public override bool OnUpdate(Timestep timestep)
		{
            // Null when the event has no cop with a health component, so only cop races advance a
            // health-bar state.
            if (m_OpponentHealthBarState != null)
            {
                m_OpponentHealthBarState.Update(timestep);
            }
			return base.OnUpdate(timestep);
		}

        public override void OnInsert()
        {
            NFSScene nfsScene = Application.GetApplication().GetRaceLayer().GetNFSScene();
            Actor actor = nfsScene.GetPlayer().GetVehicleActor();

            // The as cast yields null unless the race component is a SpeedTrapComponent, and the
            // next lines need it to be one.
            m_SpeedTrapComponent = Application.GetApplication().GetRaceLayer().GetRaceComponent() as SpeedTrapComponent;

            m_LineMap = new LineMap(m_SpeedTrapComponent, m_HudTexturePack);
            SetPlayerHealthBar(m_SpeedTrapComponent.GetLocalDriver().GetHealthComponent());

            // I we don't have a cop race then set this to null
            if (m_SpeedTrapComponent.GetCop() != null && m_SpeedTrapComponent.GetCop().GetHealthComponent() != null)
            {
                m_OpponentHealthBarState = new HealthBarState(m_SpeedTrapComponent.GetCop().GetHealthComponent());
            }
            else
            {
                m_OpponentHealthBarState = null;
            }
        }

		public override void Reset()
		{
			base.Reset();
			// Rebuilding the line map restarts its state from the current speed-trap component.
			m_LineMap = new LineMap(m_SpeedTrapComponent, m_HudTexturePack);
		}

		/// <summary>
		/// Update the newCountdownLayout.
		/// </summary>
		protected override void OnUpdateCountdown(Timestep timestep)
		{
			base.OnUpdateCountdown(timestep);

			// During the intro, the countdown layout is created once and fed the cinematic state's
			// remaining time, for example 2.5 s becomes 2500 ms; after the intro, EndCountdown is
			// called on every update.
			if (m_SpeedTrapComponent.IsInIntro())
			{
				if (!HasCountdownLayout())
				{
					cynovik.layout.Layout countdownLayout = LayoutData.GetInstance().GetLayout("HUD_COUNTER_RACER");
					SetCountdownLayout(countdownLayout);
				}
				CinematicStateComponent cinematicState = m_SpeedTrapComponent.GetCurrentState() as CinematicStateComponent;
				if (cinematicState != null)
				{
					SetCountdownTimeLeftMillis((int) (1000.0f * cinematicState.GetTimeLeftSecs()), CountdownLayoutType.COUNTDOWN_FULL);
				}
			}
			else
			{
				EndCountdown();
			}
		}

		protected override void DrawInfo(cynovik.layout.Layout layout)
		{
			int checkpointCount = m_SpeedTrapComponent.GetNumCheckpoints();
			int checkpointsCrossed = m_SpeedTrapComponent.GetNumCheckLinesCrossed();
			// For example, 3 of 5 lines crossed gives "3/5".
			string numLinesText = Format_.Format("{0}/{1}", checkpointsCrossed, checkpointCount);
			layout.SetEntityVisible("TEXT_INFO_2", true);
			layout.SetEntityVisible("TEXT_INFO_TITLE_2", true);
			layout.SetMutableText("TEXT_INFO_2", numLinesText);
			layout.SetMutableText("TEXT_INFO_TITLE_2", TextManager.GetInstance().GetString("RACE_CHECKPOINT_COUNT"));

			float speedTrapValue = MphToCurrentUnit(m_SpeedTrapComponent.GetSpeedTrapValue(m_SpeedTrapComponent.GetLocalDriver()));
			sydaro.event_.description.SpeedTrapDescriptionComponent speedDescription = m_SpeedTrapComponent.GetDescription();
			// The goal climbs to the first medal score not yet strictly beaten, in display units.
			// For example, with bronze 100, silver 120 and gold 140, a speed of 110 beats bronze,
			// so the goal becomes 120 and stays there. A speed equal to bronze keeps bronze, and a
			// speed above gold keeps gold.
			int goalValue = MphToCurrentUnit(speedDescription.GetBronzeSpeedScore());
			if (speedTrapValue > goalValue)
			{
				goalValue = MphToCurrentUnit(speedDescription.GetSilverSpeedScore());
			}
			if (speedTrapValue > goalValue)
			{
				goalValue = MphToCurrentUnit(speedDescription.GetGoldSpeedScore());
			}
			// The speed is truncated to a whole number before formatting.
			string speedText = Format_.Format("{0:n}/{1:n}", (int)speedTrapValue, goalValue);
			layout.SetMutableText("TEXT_INFO", speedText);
			layout.SetMutableText("TEXT_INFO_TITLE", TextManager.GetInstance().GetString("RACE_SPEED_SCORE"));
		}

        protected override void DrawTimer(cynovik.layout.Layout layout)
        {
            // Under 10 s left the timer blinks, switching colour every 200 ms. For example, 9.25 s
            // gives 9250 % 400 = 50, which is white, and 9.45 s gives 250, which is red. The
            // colour is set before base.DrawTimer draws the timer.
            float alertTimeSecs = 10;
            float timeLeft = GetRaceComponent().GetRaceTimer().GetSeconds();
            Color color = Color.WHITE;
            if (timeLeft < alertTimeSecs)
            {
                int timeLeftMillis = (int) (1000.0f * timeLeft);
                color = ((timeLeftMillis % 400) < 200) ? Color.WHITE : Color.RED;
            }
            
            m_TimerGetawayEntity.SetColor(color);
            base.DrawTimer(layout);
            UpdateRaceTimerSound(timeLeft);
        }

		/// Handles the situation when we want to reset the entities.
		/// This will only be called on Insert
		 protected override void ResetEntities(cynovik.layout.Layout hudLayout)
		{
			base.ResetEntities(hudLayout);
		}

		private void DrawOpponentHealthBar( cynovik.SpriteGraphics sg)
		{
			// The bar needs health-bar state, a running race and a spawned cop.
			if (m_OpponentHealthBarState == null || !m_SpeedTrapComponent.IsInRace() || !m_SpeedTrapComponent.IsCopSpawned())
			{
				return;
			}
			NFSScene nfsScene = Application.GetApplication().GetRaceLayer().GetNFSScene();
			cynovik.componentsold.cameras.CameraComponent cameraComponent = nfsScene.GetScene().GetDefaultCamera();
			TransformComponent cameraTransformComponent = cameraComponent.GetActor().GetTransformComponent();

			Vectormath.Aos.Vector3 cameraPos = cameraTransformComponent.GetWorldPosition();
			RaycastDriver opponent = m_SpeedTrapComponent.GetCop();
			Vectormath.Aos.Vector3 carPos = opponent.GetVehicleActor().GetTransformComponent().GetWorldPosition();

			Vectormath.Aos.Vector3 delta = carPos - cameraPos;
			// The camera-to-cop offset is turned into camera-local axes, so its Z sign tells which
			// side of the camera the cop is on.
			Vector3 localDelta = cameraTransformComponent.InverseTransformDirection(delta);

			float distanceSq = Vectormath.Aos.Vector3.lengthSqr(delta);
			float maxVisibleDistance = Tweaks.GetCarMarkerVisibleDistanceFront() * Tweaks.GetCarMarkerVisibleDistanceFront();
			// The bar is drawn only for a cop on the camera's negative local Z side and within the
			// front marker distance. Both sides of the comparison are squared, which avoids a
			// square root.
			if (localDelta.mZ < 0.0f && distanceSq < maxVisibleDistance)
			{
				// This is a ratio of squared distances, so a cop at half the maximum range gives
				// 0.25.
				float distanceFactor = math.clamp(distanceSq / maxVisibleDistance, 0.0f, 1.0f);
				List<CarMarker> carMarkers = GetCarMarkers();
				CarMarker carMarker = null;
				// Keeps the last marker whose driver actor is the cop's vehicle.
				foreach (CarMarker marker in carMarkers)
				{
					if (marker.GetDriverTransformComponent().GetActor() == opponent.GetVehicleActor())
					{
						carMarker = marker;
					}
				}

				// If the vehicle is behind us we don't want to display it.
				if (!carMarker.IsInFront())
				{
					return;
				}

				float maxHealthBarScale = Tweaks.GetOpponentCarHealthBarMaxScale();
				float minHealthBarScale = Tweaks.GetOpponentCarHealthBarMinScale();
				// The marker's scale is limited to the tweak range.
				float healthBarScale = math.clamp(carMarker.GetCarMarkerScale(), minHealthBarScale, maxHealthBarScale);
				
				// If the cop is near the edge of the visible range we need to figure out the alpha values here
				// This is done by lerping over the last part of the distance factor
				// Healthbar visibility is calculated as: distanceFactor = distanceSq / maxVisibleDistance
				// Visibible factors are set in debug tweaks, we want to make sure that we have
				// a valid alpha value (and that we're still hitting the bottom)
				float healthBarAlpha = 1.0f;
				// Alpha falls linearly from 1 at the fade-out factor F to 0 at F + 0.05. For
				// example, with F = 0.8 a factor of 0.825 gives (0.85 - 0.825) / 0.05 = 0.5, and
				// anything past 0.85 clamps to 0.
				if (distanceFactor > Tweaks.GetOpponentCarHealthBarDistanceFactorFadeOut())
				{
					float healthBarBottomLerpLower = 0.05f;
					healthBarAlpha = math.clamp((Tweaks.GetOpponentCarHealthBarDistanceFactorFadeOut() + healthBarBottomLerpLower - distanceFactor) / healthBarBottomLerpLower, 0.0f, 1.0f);
				}
				DrawOpponentHealthBar(sg, m_StraightBarBgImg, m_StraightBarImg, healthBarAlpha, healthBarScale, carMarker, m_OpponentHealthBarState);
			}
		}

		public override bool OnEvent(Event event_)
		{
			return base.OnEvent(event_);
		}
	}
}
