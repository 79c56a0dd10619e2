/*
 * Draws the HUD marker for one opponent car and keeps its screen placement for other code to read.
 * OnDraw works in camera space. A car ahead and within the front distance gets a marker projected
 * above it, scaled by its on-screen height and turned against the horizon tilt. A car behind and
 * within the behind distance gets a marker on the bottom edge whose color, rotation and alpha come
 * from the HUD layer. While the HUD layer reports a rotation, the marker stays in that mode with a
 * fixed rectangle and its ranking cannot change.
 */
using System;
using cynovik;
using Vectormath.Aos;
using cynovik.componentsold.transforms;
using cynovik.componentsold.cameras;
using cynovik.layout;
using sydaro.car;
using cynovik.app;
using cynovik.componentsold;
using sydaro.layers;

namespace sydaro.carmarkers {
    public class CarMarker {
        private RaceLayer m_RaceLayer;

        private TextureImage m_CarMarkerFront;
        private TextureImage m_CarMarkerBehind;
        private TextureImage m_CarMarkerRank1;
        private TextureImage m_CarMarkerRank2;
        private TextureImage m_CarMarkerRank3;
        private TextureImage m_CarMarkerRank4;

        private TransformComponent m_DriverTransformComponent;
        private HealthComponent m_HealthComponent;

        /// <summary>
        /// Screen points from front projection; only the front branch updates them, so while the
        /// car is behind they keep older values.
        /// </summary>
        private Vector2 m_CarMarkerScreenPosCenter;
        private Vector2 m_CarMarkerScreenPosTop;
        private Vector2 m_CarMarkerScreenPosBottom;

        /// <summary>
        /// Marker rectangle latched when a rotation starts and reused until it ends.
        /// </summary>
        private Vector2 m_CarMarkerScreenTopLeft;
        private Vector2 m_CarMarkerScreenBottomRight;

        /// <summary>
        /// Alpha from the HUD layer while behind; reset to 1 at each draw.
        /// </summary>
        private float m_AlphaFactor;
        private bool m_Rotating;

        /// <summary>
        /// Last scale set by the front branch; the rank image offset uses it in behind mode too.
        /// </summary>
        private float m_Scale;
        private bool m_IsInFront;

        /// <summary>
        /// -1 means no ranking; 0 to 3 pick the four rank images.
        /// </summary>
        private int m_Ranking;

        public CarMarker(RaceLayer raceLayer, string frontFilepath, string behindFilepath, TransformComponent driverTransformComponent, TexturePack hudPack) {
            m_RaceLayer = raceLayer;

            m_DriverTransformComponent = driverTransformComponent;

            m_CarMarkerScreenPosCenter = new Vector2(0f);
            m_CarMarkerScreenPosTop = new Vector2(0f);
            m_CarMarkerScreenPosBottom = new Vector2(0f);
            m_CarMarkerScreenTopLeft = new Vector2(0f);
            m_CarMarkerScreenBottomRight = new Vector2(0f);
            m_AlphaFactor = 1f;
            m_Rotating = false;
            m_Scale = 1f;
            m_IsInFront = false;

            m_Ranking = -1;

            m_CarMarkerFront = hudPack.GetImage(frontFilepath);
            m_CarMarkerBehind = hudPack.GetImage(behindFilepath);

            m_CarMarkerRank1 = hudPack.GetImage("hud/hud_car_marker_number1.tif");
            m_CarMarkerRank2 = hudPack.GetImage("hud/hud_car_marker_number2.tif");
            m_CarMarkerRank3 = hudPack.GetImage("hud/hud_car_marker_number3.tif");
            m_CarMarkerRank4 = hudPack.GetImage("hud/hud_car_marker_number4.tif");

            // May be null; OnDraw then skips the health check.
            m_HealthComponent = m_DriverTransformComponent.GetActorUnsafe().GetComponent<HealthComponent>(HealthComponent.Type());
        }


        public void OnUpdate(Timestep timestep) {
        }

        public void OnDraw(SpriteGraphics sg) {
            // The marker is hidden when turned off in debug options, when the actor is disabled,
            // when a car with health has none left, or outside a race.
            if (!sydaro.debug.DebugOptions.ShowCarMarkers()) {
                return;
            }

            if (!m_DriverTransformComponent.GetActorUnsafe().IsEnabled()) {
                return;
            }

            if (m_HealthComponent != null && m_HealthComponent.GetHealth() <= 0f) {
                return;
            }

            RaceLayer raceLayer = m_RaceLayer;
            if (!raceLayer.GetRaceComponent().IsInRace()) {
                return;
            }

            // Reset on every draw, so IsInFront is only true after a frame that drew the front
            // marker.
            m_IsInFront = false;

            NFSScene nfsscene = raceLayer.GetNFSScene();
            Actor playerentity = nfsscene.GetPlayer().GetVehicleActor();
            CameraComponent cameraComponent = nfsscene.GetScene().GetDefaultCamera();
            TransformComponent cameraTransformComponent = cameraComponent.GetActorUnsafe().GetTransformComponent();
            Vector3 cameraPosition = cameraTransformComponent.GetWorldPosition();

            float horizonTiltRadians = GetHorizonTiltRadians();

            Color color = LayoutData.GetInstance().GetColorByID("UI_RED");
            float imageRotation = 0f;

            sg.Push();
            sg.SetBlending(64);

            Vector3 worldPosition = m_DriverTransformComponent.GetWorldPosition();
            Vector3 diffWorldPosition = worldPosition - cameraPosition;
            // The offset to the car in camera space; a negative Z means the car is ahead of the
            // camera.
            Vector3 relativeToPlayer = cameraTransformComponent.InverseTransformDirection(diffWorldPosition);
            Vector3 playerUpRight = cameraTransformComponent.InverseTransformDirection(new Vector3(0f, 1f, 0f));

            // Distances are compared squared, so the tweak distances are squared too; e.g. a front
            // distance of 100 allows distSqr up to 10000.
            float distSqr = Vector3.lengthSqr(diffWorldPosition);
            float visibleDistanceFront = sydaro.debug.Tweaks.GetCarMarkerVisibleDistanceFront() * sydaro.debug.Tweaks.GetCarMarkerVisibleDistanceFront();
            float visibleDistanceBehind = sydaro.debug.Tweaks.GetCarMarkerVisibleDistanceBehind() * sydaro.debug.Tweaks.GetCarMarkerVisibleDistanceBehind();

            float carMarkerStartX = 0f;
            float carMarkerStartY = 0f;
            float carMarkerEndX = 0f;
            float carMarkerEndY = 0f;
            bool drawCarMarker = false;

            Vector3 positionScreenOrigin = new Vector3(0f);

            Vector3 positionScreenTop = new Vector3(0f);

            m_AlphaFactor = 1f;

            // Car is in front of player
            if (!m_Rotating && relativeToPlayer.mZ < 0f && distSqr <= visibleDistanceFront) {
                int width = m_CarMarkerFront.GetWidth();
                float halfWidth = width / 2f;
                int height = m_CarMarkerFront.GetHeight();

                // 0 at the camera, 1 at the front distance limit.
                float distanceFactor = cynovik.math.math.clamp(distSqr / visibleDistanceFront, 0f, 1f);

                Vector3 heightOffset = new Vector3(0f, sydaro.debug.Tweaks.GetCarMarkerHeightOffset(), 0f);
                Vector3 height3D = new Vector3(0f, sydaro.debug.Tweaks.GetCarMarkerHeight(), 0f);
                Vector3 drawStartWorldPosition = heightOffset + worldPosition;
                Vector3 drawEndWorldPosition = drawStartWorldPosition + height3D;

                // Two points are projected: the base, raised by the height offset, and the top, a
                // marker height above it; their screen gap sets the scale.
                positionScreenOrigin = cynovik.math.math.worldToScreen(drawStartWorldPosition, raceLayer.GetWidth(), raceLayer.GetHeight(), raceLayer.GetViewProjectionTransform());
                positionScreenTop = cynovik.math.math.worldToScreen(drawEndWorldPosition, raceLayer.GetWidth(), raceLayer.GetHeight(), raceLayer.GetViewProjectionTransform());

                // Stored even when the base falls off screen and nothing is drawn.
                m_CarMarkerScreenPosBottom = new Vector2(positionScreenOrigin.mX, positionScreenOrigin.mY);
                m_CarMarkerScreenPosTop = new Vector2(positionScreenTop.mX, positionScreenTop.mY);
                m_CarMarkerScreenPosCenter = (m_CarMarkerScreenPosBottom + m_CarMarkerScreenPosTop) / 2.0f;

                // Drawing requires the projected base inside the layer's bounds.
                if (positionScreenOrigin.mX >= 0f && positionScreenOrigin.mX < raceLayer.GetWidth() && positionScreenOrigin.mY >= 0f && positionScreenOrigin.mY < raceLayer.GetHeight()) {
                    if (distanceFactor > sydaro.debug.Tweaks.GetCarMarkerDistanceFactorFadeOut()) {
                        float carMarkerFadeOutDistanceRange = 0.2f;
                        // Past the fade-out factor, alpha falls linearly to zero over 0.2 more;
                        // e.g. a threshold of 0.7 and a distanceFactor of 0.8 give (0.9 - 0.8) /
                        // 0.2 = 0.5, an alpha of about 127.
                        float alphaFactor = cynovik.math.math.clamp((sydaro.debug.Tweaks.GetCarMarkerDistanceFactorFadeOut() + carMarkerFadeOutDistanceRange - distanceFactor) / carMarkerFadeOutDistanceRange, 0f, 1f);

                        color = new Color((byte)(alphaFactor * 255f), color.GetRed(), color.GetGreen(), color.GetBlue());
                    }

                    // Nothing is rotated, meaning all is good, use plain old drawing code for real.
                    m_Scale = cynovik.math.math.clamp((positionScreenOrigin.mY - positionScreenTop.mY) / height, sydaro.debug.Tweaks.GetCarMarkerMinScale(), sydaro.debug.Tweaks.GetCarMarkerMaxScale());

                    // The scale is the projected height over the image height, clamped to the
                    // tweak limits. The rectangle is centred on the base point and grows upward by
                    // height times scale, then is turned by the negative horizon tilt around the
                    // base point.
                    carMarkerStartX = positionScreenOrigin.mX - halfWidth * m_Scale;
                    carMarkerStartY = positionScreenOrigin.mY - height * m_Scale;
                    carMarkerEndX = positionScreenOrigin.mX + halfWidth * m_Scale;
                    carMarkerEndY = positionScreenOrigin.mY;
                    m_IsInFront = true;
                    sg.SetColor(color);
                    sg.RotateAlongPoint(-horizonTiltRadians, positionScreenOrigin.mX, positionScreenOrigin.mY);
                    sg.DrawImage(m_CarMarkerFront, carMarkerStartX, carMarkerStartY, carMarkerEndX, carMarkerEndY);
                    drawCarMarker = true;
                    // The top is moved to the drawn rectangle's top, so the centre follows the
                    // image rather than the projected height.
                    m_CarMarkerScreenPosTop = new Vector2(positionScreenTop.mX, carMarkerStartY);
                    m_CarMarkerScreenPosCenter = (m_CarMarkerScreenPosBottom + m_CarMarkerScreenPosTop) / 2.0f;
                }

            } // Car is behind player
            else if (m_Rotating || relativeToPlayer.mZ >= 0f && distSqr <= visibleDistanceBehind) {
                bool rotatingBehind;
                // The HUD layer supplies the color, rotation angle, alpha and whether a rotation
                // is active.
                m_RaceLayer.GetHUDLayer().OnBehindCarMarkerDrawn(relativeToPlayer, out color, out imageRotation, out m_AlphaFactor, out rotatingBehind);

                // The camera-space X offset, times 10 pixels, moves the marker left or right of
                // the screen centre.
                float viewPosX = relativeToPlayer.mX * 10f;

                int width = m_CarMarkerBehind.GetWidth();
                float halfWidth = width / 2f;
                int height = m_CarMarkerBehind.GetHeight();

                float halfRenderWidth = raceLayer.GetWidth() / 2f;

                // Clamping keeps the whole image on screen horizontally, and the marker sits on
                // the bottom row.
                carMarkerStartX = cynovik.math.math.clamp(halfRenderWidth + viewPosX - halfWidth, 0, raceLayer.GetWidth() - width - 1);
                carMarkerStartY = raceLayer.GetHeight() - height - 1;
                carMarkerEndX = cynovik.math.math.clamp(halfRenderWidth + viewPosX + halfWidth, width, raceLayer.GetWidth() - 1);
                carMarkerEndY = raceLayer.GetHeight() - 1;

                // Only update when not already rotating
                if (!m_Rotating) {
                    // A newly reported rotation latches the current rectangle, which is used until
                    // the rotation ends.
                    if (rotatingBehind) {
                        m_CarMarkerScreenTopLeft = new Vector2(carMarkerStartX, carMarkerStartY);
                        m_CarMarkerScreenBottomRight = new Vector2(carMarkerEndX, carMarkerEndY);
                        m_Rotating = true;
                    }

                    // Fade out the marker when the car is far away
                    float ct = distSqr / visibleDistanceBehind;
                    // ct is at most 1 here, because this branch needs distSqr within the behind
                    // distance. Past the fade-out factor alpha drops linearly to 0 at ct 1; e.g. a
                    // threshold of 0.7 and a ct of 0.85 give 0.15 / 0.3 = 0.5.
                    if (!m_Rotating && ct > sydaro.debug.Tweaks.GetCarMarkerDistanceFactorFadeOut()) {
                        color = new Color((byte)((int)((1f - ct) / (1f - sydaro.debug.Tweaks.GetCarMarkerDistanceFactorFadeOut()) * 255f)), color.GetRed(), color.GetGreen(), color.GetBlue());
                    }
                } else {
                    // During a rotation the latched rectangle and the HUD alpha are used.
                    carMarkerStartX = m_CarMarkerScreenTopLeft.mX;
                    carMarkerStartY = m_CarMarkerScreenTopLeft.mY;
                    carMarkerEndX = m_CarMarkerScreenBottomRight.mX;
                    carMarkerEndY = m_CarMarkerScreenBottomRight.mY;
                    color = new Color((byte)(int)(m_AlphaFactor * 255f), color.GetRed(), color.GetGreen(), color.GetBlue());

                    // if the rotation is finished, stop this block
                    if (!rotatingBehind) {
                        // The rotation only ends when the HUD layer stops reporting it.
                        m_Rotating = false;
                    }

                }

                sg.SetColor(color);

				// Twist the car marker around its center
				sg.RotateAlongPoint(imageRotation, (carMarkerStartX + carMarkerEndX) / 2f, (carMarkerStartY + carMarkerEndY) / 2f);
                
				sg.DrawImage(m_CarMarkerBehind, carMarkerStartX, carMarkerStartY, carMarkerEndX, carMarkerEndY);

                drawCarMarker = true;
            }

            // Restores the state saved by Push, so the marker's rotation does not carry over to
            // the rank image.
            sg.Pop();

            // A rank is only drawn in a frame that drew a marker.
            if (drawCarMarker && m_Ranking != -1) {
                // Draw the ranking on top of the car marker
                TextureImage texture = null;
                // Values outside 0 to 3 leave texture null, and nothing is drawn.
                switch (m_Ranking) {
                    case 0:
                        texture = m_CarMarkerRank1;
                        break;
                    case 1:
                        texture = m_CarMarkerRank2;
                        break;
                    case 2:
                        texture = m_CarMarkerRank3;
                        break;
                    case 3:
                        texture = m_CarMarkerRank4;
                        break;
                }

                if (texture != null) {
                    // The rank image ends above the marker by the ranking offset times scale, and
                    // has the marker rectangle's height.
                    float rankEndY = carMarkerStartY - sydaro.debug.Tweaks.GetCarMarkerRankingOffset() * m_Scale;
                    float rankStartY = rankEndY - (carMarkerEndY - carMarkerStartY);

                    sg.Push();

                    sg.SetColor(color);
                    // Only the front marker's tilt is applied; the behind marker's own rotation is
                    // not.
                    if (m_IsInFront) {
                        sg.RotateAlongPoint(-horizonTiltRadians, positionScreenOrigin.mX, positionScreenOrigin.mY);
                    }

                    sg.DrawImage(texture, carMarkerStartX, rankStartY, carMarkerEndX, rankEndY);

                    sg.Pop();
                }
            }
        }

        public TransformComponent GetDriverTransformComponent() {
            return m_DriverTransformComponent;
        }

        public Vector2 GetCarMarkerScreenPosCenter() {
            return m_CarMarkerScreenPosCenter;
        }

        public Vector2 GetCarMarkerScreenPosTop() {
            return m_CarMarkerScreenPosTop;
        }

        public Vector2 GetCarMarkerScreenPosBottom() {
            return m_CarMarkerScreenPosBottom;
        }

        public float GetCarMarkerScale() {
            return m_Scale;
        }

        public bool IsInFront() {
            return m_IsInFront;
        }

        /// <summary>
        /// Ignored during a rotation, so the rank shown beside the rotating marker stays fixed.
        /// </summary>
        public void SetRanking(int ranking) {
            if (!m_Rotating) {
                m_Ranking = ranking;
            }
        }

        /// <summary>
        /// Returns the camera controller's tilt when the horizon tilt option is on, and 0
        /// otherwise.
        /// </summary>
        public float GetHorizonTiltRadians() {
            if (Application.GetApplication().GetOptions().horizonTilt.GetValue()) {
                return Application.GetApplication().GetRaceLayer().GetNFSScene().GetCameraControllerManager().GetTiltRadians();
            }

            return 0f;
        }

        public bool IsRotating() {
            return m_Rotating;
        }
    }
}
