/*
 * Draws the crackdown race HUD on top of the base race HUD: a health bar above the opponent's car,
 * a cop-style intro countdown, a timer that flashes near the end, and car icons in place of the
 * info text. OnInsert fetches the race component as a CrackdownComponent and must run before
 * updates and draws, which use it without a null check. OnUpdate follows the opponent's vehicle
 * actor and keeps a HealthBarState for it. OnDraw passes that state to DrawOpponentHealthBar when
 * the active opponent is enabled and the HUD is drawn.
 */
namespace sydaro.layers
{
	public class CrackdownHUDLayer : sydaro.layers.HUDLayer
	{
		protected sydaro.layers.HealthBarState m_OpponentHealthBarState;

		protected cynovik.TextureImage m_StraightBarBgImg;

		protected cynovik.TextureImage m_StraightBarImg;

		protected cynovik.componentsold.Actor m_OpponentActor;

		private sydaro.event_.CrackdownComponent m_CrackdownComponent;

		private sydaro.layers.CarIconsHUD m_CarIconsHUD = new sydaro.layers.CarIconsHUD();

		public CrackdownHUDLayer(NFSScene nfsScene, sydaro.event_.RaceComponent raceComponent) : base(nfsScene, raceComponent)
		{
			cynovik.TexturePack texturePack;
			// Loads the empty and full straight bar images used for the opponent health bar, and
			// shows the health bar entity in the minimap layout.
			texturePack = sydaro.ui.LayoutLayerFactory.GetInstance().GetTexturePack("/published/texturepacks_ui/in_game.m3g");
			m_StraightBarBgImg = texturePack.GetImage("hud/hud_damage_straight_empty.tif");
			m_StraightBarImg = texturePack.GetImage("hud/hud_damage_straight_full.tif");
			cynovik.layout.Layout minimapLayout;
			minimapLayout = cynovik.layout.LayoutData.GetInstance().GetLayout("HUD_MINIMAP");
			minimapLayout.SetEntityVisible("HUD_HEALTH_BAR", true);
		}

		public override void OnPrepare(cynovik.SpriteGraphics sg)
		{
			base.OnPrepare(sg);
		}

		public override void OnDraw(cynovik.SpriteGraphics sg)
		{
			// With the debug hide option set or the layer invisible, nothing is drawn, not even
			// the base HUD.
			if (sydaro.debug.DebugOptions.HideRaceHUD() || !GetVisible())
			{
				return;
			}
			bool bDrawRaceHud;
			bDrawRaceHud = GetRaceComponent().ShouldDrawHUD();
			base.OnDraw(sg, bDrawRaceHud);
			if (!bDrawRaceHud)
			{
				return;
			}
			if (m_OpponentHealthBarState != null && m_CrackdownComponent.GetActiveOpponent() != null && m_CrackdownComponent.GetActiveOpponent().IsEnabled())
			{
				this.DrawOpponentHealthBar(sg);
			}
		}

		public override bool OnEvent(cynovik.Event event_)
		{
			return base.OnEvent(event_);
		}

		public override bool OnUpdate(cynovik.Timestep timestep)
		{
			cynovik.componentsold.Actor actor = null;
			if (m_CrackdownComponent.GetOpponent() != null)
			{
				actor = m_CrackdownComponent.GetOpponent().GetVehicleActor();
			}
			// A new state is made only when the actor changes to a non-null one, so the same
			// opponent keeps its state and its updates across frames.
			if (!(actor == m_OpponentActor) && actor != null)
			{
				m_OpponentActor = actor;
				m_OpponentHealthBarState = new sydaro.layers.HealthBarState(m_CrackdownComponent.GetOpponentHealthComponent());
			}
			// Clearing the actor too means that the same opponent appearing again gets a fresh
			// state.
			if (actor == null && m_OpponentHealthBarState != null)
			{
				m_OpponentHealthBarState = null;
				m_OpponentActor = null;
			}
			if (m_OpponentHealthBarState != null)
			{
				m_OpponentHealthBarState.Update(timestep);
			}
			return base.OnUpdate(timestep);
		}

		public override void OnInsert()
		{
			NFSScene nfsScene;
			nfsScene = cynovik.app.Application.GetApplication().GetRaceLayer().GetNFSScene();
			nfsScene.GetPlayer().GetVehicleActor();
			sydaro.event_.RaceComponent raceComponent;
			raceComponent = cynovik.app.Application.GetApplication().GetRaceLayer().GetRaceComponent();
			m_CrackdownComponent = raceComponent as sydaro.event_.CrackdownComponent;
			SetPlayerHealthBar(m_CrackdownComponent.GetLocalDriverHealthComponent());
			m_CarIconsHUD = new sydaro.layers.CarIconsHUD((sydaro.event_.RaceComponent)m_CrackdownComponent);
		}

		protected override void OnUpdateCountdown(cynovik.Timestep timestep)
		{
			base.OnUpdateCountdown(timestep);
			if (m_CrackdownComponent.IsInIntro())
			{
				// The cop counter layout is set once and kept while the intro runs; outside the
				// intro the countdown is ended.
				if (!HasCountdownLayout())
				{
					cynovik.layout.Layout layout;
					layout = cynovik.layout.LayoutData.GetInstance().GetLayout("HUD_COUNTER_COP");
					SetCountdownLayout(layout);
				}
				sydaro.event_.state.CinematicStateComponent cinematicStateComponent;
				cinematicStateComponent = m_CrackdownComponent.GetCurrentState() as sydaro.event_.state.CinematicStateComponent;
				if (cinematicStateComponent != null)
				{
					// Seconds left in the cinematic become milliseconds, e.g. 2.5 s gives 2500.
					SetCountdownTimeLeftMillis((int)(1000f * cinematicStateComponent.GetTimeLeftSecs()), HUDLayer.CountdownLayoutType.COUNTDOWN_FULL);
				}
			}
			else
			{
				EndCountdown();
			}
		}

		protected override void DrawInfo(cynovik.layout.Layout layout)
		{
			// Info text and title are hidden, and car icons are drawn in their place.
			layout.SetEntityVisible("TEXT_INFO", false);
			layout.SetEntityVisible("TEXT_INFO_TITLE", false);
			m_CarIconsHUD.DrawCarIcons();
		}

		protected override void DrawTimer(cynovik.layout.Layout layout)
		{
			float warningTimeSeconds;
			warningTimeSeconds = 10f;
			float raceSeconds;
			raceSeconds = GetRaceComponent().GetRaceTimer().GetSeconds();
			cynovik.Color textColor = cynovik.Color.WHITE;
			if (raceSeconds < warningTimeSeconds)
			{
				int millis;
				millis = (int)(1000f * raceSeconds);
				// Under 10 s the colour alternates every 200 ms: 9.25 s gives 9250 % 400 = 50,
				// which is white; 9.45 s gives 250, which is red.
				textColor = ((millis % 400) < 200) ? cynovik.Color.WHITE : cynovik.Color.RED;
			}
			m_TimerGetawayEntity.SetColor(textColor);
			base.DrawTimer(layout);
			this.UpdateRaceTimerSound(raceSeconds);
		}

		protected void DrawOpponentHealthBar(cynovik.SpriteGraphics sg)
		{
			if (m_OpponentHealthBarState == null)
			{
				return;
			}
			NFSScene scene;
			scene = cynovik.app.Application.GetApplication().GetRaceLayer().GetNFSScene();
			cynovik.componentsold.cameras.CameraComponent camera;
			camera = scene.GetScene().GetDefaultCamera();
			cynovik.componentsold.transforms.TransformComponent cameraTransform;
			cameraTransform = camera.GetActor().GetTransformComponent();
			Vectormath.Aos.Vector3 cameraWorldPosition;
			cameraWorldPosition = cameraTransform.GetWorldPosition();
			m_CrackdownComponent.GetOpponent();
			Vectormath.Aos.Vector3 opponentWorldPosition;
			opponentWorldPosition = m_OpponentActor.GetTransformComponent().GetWorldPosition();
			Vectormath.Aos.Vector3 cameraToOpponent;
			cameraToOpponent = opponentWorldPosition - cameraWorldPosition;
			Vectormath.Aos.Vector3 cameraToOpponentInCameraSpace;
			// Negative z in camera space is taken as in front of the camera, and only then is the
			// front distance tweak applied.
			cameraToOpponentInCameraSpace = cameraTransform.InverseTransformDirection(cameraToOpponent);
			float distanceSqr;
			// Squared lengths are compared, so no square root is needed: a front tweak of 100
			// gives a limit of 10000.
			distanceSqr = Vectormath.Aos.Vector3.lengthSqr(cameraToOpponent);
			float markerVisibleDistanceSqrFront;
			markerVisibleDistanceSqrFront = ((sydaro.debug.Tweaks.GetCarMarkerVisibleDistanceFront() * sydaro.debug.Tweaks.GetCarMarkerVisibleDistanceFront()));
			if ((cameraToOpponentInCameraSpace.mZ < 0) && distanceSqr < markerVisibleDistanceSqrFront)
			{
				float distNormalized;
				// The ratio is of squared distances, so an opponent 50 units away with a 100 limit
				// gives 2500 / 10000 = 0.25.
				distNormalized = cynovik.math.math.clamp(distanceSqr / markerVisibleDistanceSqrFront, 0f, 1f);
				System.Collections.Generic.List<sydaro.carmarkers.CarMarker> carMarkers;
				carMarkers = GetCarMarkers();
				sydaro.carmarkers.CarMarker carMarker = null;
				// Looks for the marker whose driver actor is the tracked opponent; if several
				// match, the last one wins.
				for (int i = 0; i < carMarkers.Count; ++i)
				{
					if (carMarkers[i].GetDriverTransformComponent().GetActor() == m_OpponentActor)
					{
						carMarker = carMarkers[i];
					}
				}
				if (!carMarker.IsInFront())
				{
					return;
				}
				{
					float indicatorScaleMax;
					indicatorScaleMax = sydaro.debug.Tweaks.GetOpponentCarHealthBarMaxScale();
					{
						float indicatorScaleMin;
						indicatorScaleMin = sydaro.debug.Tweaks.GetOpponentCarHealthBarMinScale();
						{
							float indicatorScale;
							// The marker's own scale is held between the min and max health bar
							// tweaks.
							indicatorScale = cynovik.math.math.clamp(carMarker.GetCarMarkerScale(), indicatorScaleMin, indicatorScaleMax);
							{
								float alpha;
								alpha = 1f;
								{
									// Start fading out the indicator once the car starts
									// getting too close.
									if (distNormalized > sydaro.debug.Tweaks.GetOpponentCarHealthBarDistanceFactorFadeOut())
									{
										float fadeingRegionSize;
										fadeingRegionSize = 0.05f;
										// Alpha falls linearly over a 0.05 band past the fade
										// threshold: with a threshold of 0.8, a value of 0.8 gives
										// 1, 0.825 gives 0.5, and 0.85 or more gives 0.
										alpha = cynovik.math.math.clamp((sydaro.debug.Tweaks.GetOpponentCarHealthBarDistanceFactorFadeOut() + fadeingRegionSize - distNormalized) / fadeingRegionSize, 0f, 1f);
									}
									// Hands the images, alpha, scale, marker and health state to
									// the other overload, which does the drawing.
									DrawOpponentHealthBar(sg, m_StraightBarBgImg, m_StraightBarImg, alpha, indicatorScale, carMarker, m_OpponentHealthBarState);
								}
							}
						}
					}
				}
			}
		}

		protected override void ResetEntities(cynovik.layout.Layout hudLayout)
		{
			base.ResetEntities(hudLayout);
			// Icons are rebuilt, bound to the crackdown component, each time the base layout
			// entities are reset.
			m_CarIconsHUD = new sydaro.layers.CarIconsHUD((sydaro.event_.RaceComponent)m_CrackdownComponent);
		}
	}
}
