/*
 * Exposes the tuning values held by the Tweaks instance as static methods, so callers can read a
 * setting in one call instead of fetching the instance first. Most getters call GetInstance() and
 * read one field at call time. Nothing is cached here, so a value changed on the instance is seen
 * by the next call. Most return the field as is. A few convert units or types (multiplying by
 * 1000, casting to uint or int) or derive a value, such as the intensity timers, which are twice
 * the win timers. SetLocalPlayerCarColor is the one writer, and it stores a color on the same
 * instance its getter reads.
 */
using Microsoft.Xna.Framework.GamerServices;

namespace sydaro.debug
{
    public partial class Tweaks
    {
        // Use this guy if you need access to the tweaks
        // without refactoring all of your member access
        // to support dereference!
        public static float GetSpikeStripPlayerEffectFrequency()
        {
            // Resolves the instance through GetInstance on every call rather than keeping a
            // reference, as most getters below do. The only differences are the conversions and
            // derived values noted on individual getters.
            return GetInstance().m_SpikeStripPlayerEffectFrequency;
        }
        public static uint GetSpikeStripFadeOutTime()
        {
            // No cast is needed here, so m_SpikeStripFadeOutTime already converts implicitly to
            // uint. The value is passed through unscaled, unlike the roadblock fade times further
            // down, which are multiplied by 1000.
            return GetInstance().m_SpikeStripFadeOutTime;
        }
        public static float GetSpikeStripDamageInterval()
        {
            // The interval and the per-hit amounts below are independent fields, so changing one
            // leaves the others as they were.
            return GetInstance().m_SpikeStripDamageInterval;
        }
        public static float GetSpikeStripDamageAmount()
        {
            return GetInstance().m_SpikeStripDamageAmount;
        }
        public static float GetSpikeStripAIDamageAmount()
        {
            // The AI amount comes from its own field, so player and AI spike-strip damage can be
            // tuned apart. A caller must pick the getter that matches the car being damaged.
            return GetInstance().m_SpikeStripAIDamageAmount;
        }
        public static float GetSpikeStripBaseWidth()
        {
            return GetInstance().m_SpikeStripBaseWidth;
        }
        public static bool DebugSpikeStripBaseWidth()
        {
            // Returns a bool flag rather than a width, even though it shares the
            // SpikeStripBaseWidth stem with the getter above. The two read different fields.
            return GetInstance().m_DebugSpikeStripBaseWidth;
        }
        public static uint GetSpikeStripDeploymentDelay()
        {
            // The field needs an explicit cast to reach uint, unlike m_SpikeStripFadeOutTime
            // above. If the field is floating-point, the cast truncates toward zero, so 250.9
            // becomes 250. No unit scaling is applied.
            return (uint)GetInstance().m_SpikeStripDeployDelay;
        }
        public static uint GetSpikeStripAIDeploymentDelay()
        {
            // Converted the same way as the player deployment delay but from a separate field, so
            // AI and player delays differ only by their stored values.
            return (uint)GetInstance().m_SpikeStripAIDeploymentDelay;
        }
        public static float GetSpikeStripGripLossScale()
        {
            return GetInstance().m_SpikeStripGripLossScale;
        }
        public static float GetSpikeStripAngularVelocitySpeedScale()
        {
            return GetInstance().m_SpikeStripAngularVelocitySpeedScale;
        }

        public static float GetRoadblockCooldownTime()
        {
            // Cooldown and charge-up are distinct fields, and the multiplayer variants two getters
            // below are separate again. Choosing between single-player and multiplayer values is
            // left to the caller.
            return GetInstance().m_RoadblockCooldownTime;
        }
        public static float GetRoadblockChargeupTime()
        {
            return GetInstance().m_RoadblockChargeUpTime;
        }
        public static float GetRoadblockMultiplayerCooldownTime()
        {
            return GetInstance().m_RoadblockMultiplayerCoolDownTime;
        }
        public static float GetRoadblockMultiplayerChargeupTime()
        {
            return GetInstance().m_RoadblockMultiplayerChargeUpTime;
        }
        public static float GetRoadblockRadius()
        {
            // Returned as a plain float with no unit conversion. The minimum spawn, despawn and
            // evasion distances that follow are also independent fields, and no ordering is
            // enforced between them.
            return GetInstance().m_RoadblockRadius;
        }
        public static float GetRoadblockMinSpawnDistance()
        {
            return GetInstance().m_RoadblockMinSpawnDistance;
        }
        public static float GetRoadblockMinDespawnDistance()
        {
            return GetInstance().m_RoadblockMinDespawnDistance;
        }
        public static float GetRoadblockMinEvasionDistance()
        {
            return GetInstance().m_RoadblockMinEvasionDistance;
        }
        public static float GetRoadblockMinCollisionStrength()
        {
            return GetInstance().m_RoadblockMinCollisionStrength;
        }
        public static uint GetRoadblockFadeInTimeMilli()
        {
            // Multiplies the stored time by 1000 and truncates toward zero when casting to uint,
            // so 0.25 becomes 250 and 0.0019 becomes 1 (1.9 truncated). C# leaves the result of
            // casting a negative floating value to uint unspecified outside a checked context, so
            // only non-negative stored times give a meaningful count.
            return (uint)(GetInstance().m_RoadblockFadeInTime * 1000.0f);
        }
        public static uint GetRoadblockFadeOutTimeMilli()
        {
            // Uses the same conversion as the fade-in. For example, 0.5 gives 500.0 and then 500,
            // and any sub-millisecond fraction is dropped rather than rounded.
            return (uint)(GetInstance().m_RoadblockFadeOutTime * 1000.0f);
        }

        public static float GetNitroBrakingMinSpeedKPH()
        {
            // Returned unconverted, so the field must already hold the value in the unit the
            // getter's name gives.
            return GetInstance().m_NitroBrakingMinSpeedKPH;
        }

        public static float GetOverdriveCooldownTime()
        {
            // Overdrive follows the roadblock layout: single-player and multiplayer cooldown and
            // charge-up pairs stored separately, plus its own delay and duration below.
            return GetInstance().m_OverdriveCoolDownTime;
        }
        public static float GetOverdriveChargeupTime()
        {
            return GetInstance().m_OverdriveChargeUpTime;
        }
        public static float GetOverdriveMultiplayerCooldownTime()
        {
            return GetInstance().m_OverdriveMultiplayerCoolDownTime;
        }
        public static float GetOverdriveMultiplayerChargeupTime()
        {
            return GetInstance().m_OverdriveMultiplayerChargeUpTime;
        }
        public static float GetOverdriveDelay()
        {
            return GetInstance().m_OverdriveDelay;
        }
        public static float GetOverdriveDuration()
        {
            return GetInstance().m_OverdriveDuration;
        }
        public static float GetOverdriveMinSpeedKPH()
        {
            return GetInstance().m_OverdriveMinSpeedKPH;
        }
        public static float GetOverdriveBrakingMinSpeedKPH()
        {
            return GetInstance().m_OverdriveBrakingMinSpeedKPH;
        }
        public static float GetOverdriveSpeedScale() 
        {
            // Speed and acceleration scales are separate fields, so one can be changed without
            // touching the other.
            return GetInstance().m_OverdriveSpeedScale;
        }
        public static float GetOverdriveAccelerationScale() 
        {
            return GetInstance().m_OverdriveAccelerationScale;
        }
        public static float GetOverdriveUserVelocityScale() 
        {
            // User and victim values come in matched pairs for velocity, mass and angular
            // velocity. Each side is its own field, so tuning the user's response leaves the
            // victim's unchanged.
            return GetInstance().m_OverdriveUserVelocityScale;
        }
        public static float GetOverdriveVictimVelocityScale() 
        {
            return GetInstance().m_OverdriveVictimVelocityScale;
        }
        public static float GetOverdriveUserMassScale() 
        {
            return GetInstance().m_OverdriveUserMassScale;
        }
        public static float GetOverdriveVictimMassScale() 
        {
            return GetInstance().m_OverdriveVictimMassScale;
        }

        public static float GetOverdriveUserAngularVelocityScale()
        {
            return GetInstance().m_OverdriveUserAngularVelocityScale;
        }

        public static float GetOverdriveVictimAngularVelocityScale()
        {
            return GetInstance().m_OverdriveVictimAngularVelocityScale;
        }

        public static float GetOverdriveImpactFOV()
        {
            return GetInstance().m_OverdriveImpactFOV;
        }

        public static bool GetOverdriveDebugDrawing() 
        {
            // A debug flag read fresh on each call, so changing the field at run time takes effect
            // on the next query.
            return GetInstance().m_OverdriveDebugDrawing;
        }

        public static float GetOverdriveVictimSteeringAngle()
        {
            // Victim steering is set by an angle and a duration, and victim grip loss below by a
            // scale, a duration and a delay. Each of these five is a separate field, and no
            // relation between them is enforced here.
            return GetInstance().m_OverdriveVictimSteeringAngle;
        }

        public static float GetOverdriveVictimSteeringDuration()
        {
            return GetInstance().m_OverdriveVictimSteeringDuration;
        }

        public static float GetOverdriveVictimGripLossScale() 
        {
            return GetInstance().m_OverdriveVictimGripLossScale;
        }

        public static float GetOverdriveVictimGripLossDuration() 
        {
            return GetInstance().m_OverdriveVictimGripLossDuration;
        }

        public static float GetOverdriveVictimGripLossDelay() 
        {
            return GetInstance().m_OverdriveVictimGripLossDelay;
        }

        public static bool GetOverdriveAIVictimApplyPhysicsHacks()
        {
            // The flag names AI victims only, so deciding whether a given victim qualifies rests
            // with the caller.
            return GetInstance().m_OverdriveAIVictimApplyPhysicsHacks;
        }

        public static float GetOilSlickCooldownTime()
        {
            // Oil slick repeats the cooldown and charge-up layout of roadblock and overdrive, with
            // separate multiplayer fields.
            return GetInstance().m_OilSlickCoolDownTime;
        }
        public static float GetOilSlickChargeupTime()
        {
            return GetInstance().m_OilSlickChargeUpTime;
        }
        public static float GetOilSlickMultiplayerCooldownTime()
        {
            return GetInstance().m_OilSlickMultiplayerCoolDownTime;
        }
        public static float GetOilSlickMultiplayerChargeupTime()
        {
            return GetInstance().m_OilSlickMultiplayerChargeUpTime;
        }
        public static float GetOilSlickMinDespawnDistance()
        {
            return GetInstance().m_OilSlickMinDespawnDistance;
        }
        public static float GetOilSlickMinEvasionDistance()
        {
            return GetInstance().m_OilSlickMinEvasionDistance;
        }
        public static float GetOilSlickHitDistance()
        {
            // Hit distance and lateral offset are two separate floats. They are returned
            // individually and are not combined into a position here.
            return GetInstance().m_OilSlickHitDistance;
        }
        public static float GetOilSlickHitLateralOffset()
        {
            return GetInstance().m_OilSlickHitLateralOffset;
        }
        public static float GetOilSlickEffectDuration()
        {
            return GetInstance().m_OilSlickEffectDuration;
        }
        public static float GetOilSlickGripLossScale()
        {
            return GetInstance().m_OilSlickGripLossScale;
        }
        public static uint GetOilSlickFadeOutTime()
        {
            // Returned as uint without a cast and without the multiply-by-1000 step the roadblock
            // fade getters apply, so the value keeps whatever unit the field was stored in.
            return GetInstance().m_OilSlickFadeOutTime;
        }
        public static float GetOilSlickHitRangeSq()
        {
            return GetInstance().m_OilSlickHitRange;
        }
        public static float GetOilSlickDespawnRangeSq()
        {
            return GetInstance().m_OilSlickDespawnRangeSq;
        }

        public static float GetWallCollisionCorrectionDamping()
        {
            // A single damping value for wall collisions. The angular wall-collision response
            // further down has its own damping field and an on/off flag.
            return GetInstance().m_WallCollisionCorrectionDamping;
        }


        public static float GetResetDistanceBehindStartLine()
        {
            return GetInstance().m_ResetDistanceBehindStartLine;
        }

        public static float GetCrackdownMinSpawnDistance()
        {
            // Minimum and maximum spawn distances come from two fields, and nothing here checks
            // that the minimum does not exceed the maximum.
            return GetInstance().m_CrackdownMinSpawnDistance;
        }

        public static float GetCrackdownMaxSpawnDistance()
        {
            return GetInstance().m_CrackdownMaxSpawnDistance;
        }
        public static float GetCrackdownCopHealth()
        {
            // Cop and racer health are stored per mode. Crackdown, interceptor and multiplayer
            // each have their own pair, so a caller must read the pair for the mode in play.
            return GetInstance().m_CrackdownCopHealth;
        }
        public static float GetCrackdownRacerHealth()
        {
            return GetInstance().m_CrackdownRacerHealth;
        }

        public static float GetInterceptorDistance()
        {
            return GetInstance().m_InterceptorDistance;
        }
        public static float GetInterceptorWinTimer()
        {
            return GetInstance().m_InterceptorWinTimer;
        }
        public static float GetInterceptorIntensityTimer()
        {
            // Derived rather than stored: always twice the interceptor win timer, read through its
            // getter, so a win timer of 30 gives 60. Changing m_InterceptorWinTimer moves this
            // value with it, and there is no separate field to tune.
            return 2.0f*GetInterceptorWinTimer();
        }
        public static float GetInterceptorCopHealth()
        {
            return GetInstance().m_InterceptorCopHealth;
        }
        public static float GetInterceptorRacerHealth()
        {
            return GetInstance().m_InterceptorRacerHealth;
        }
        public static float GetInterceptorCatchRacerDistanceThreshold()
        {
            // Catching a racer is described by three settings: a distance threshold, a speed
            // threshold and a catch time in seconds. These getters only report them, and
            // multiplayer has its own copies further down.
            return GetInstance().m_InterceptorCatchRacerDistanceThreshold;
        }
        public static float GetInterceptorCatchRacerSpeedThreshold()
        {
            return GetInstance().m_InterceptorCatchRacerSpeedThreshold;
        }
        public static float GetInterceptorCatchRacerCatchTimeSeconds()
        {
            return GetInstance().m_InterceptorCatchRacerCatchTimeSeconds;
        }
        public static float GetFlippedDamagePercentPerSecond()
        {
            // Unlike its neighbours, this value has no mode prefix, so the same rate is returned
            // whatever the mode.
            return GetInstance().m_FlippedDamagePercentPerSecond;
        }
        public static float GetInterceptorCrashSpeedupTimer()
        {
            return GetInstance().m_InterceptorCrashSpeedupTimer;
        }

        public static float GetCameraBonnetOffsetX()
        {
            // The bonnet and bumper camera offsets are stored as separate X, Y and Z floats, and
            // callers read each axis in turn to build an offset.
            return GetInstance().m_CameraBonnetOffsetX;
        }

        public static float GetCameraBonnetOffsetY()
        {
            return GetInstance().m_CameraBonnetOffsetY;
        }

        public static float GetCameraBonnetOffsetZ()
        {
            return GetInstance().m_CameraBonnetOffsetZ;
        }

        public static float GetCameraBonnetRollScale()
        {
            return GetInstance().m_CameraBonnetMaxRoll;
        }

        public static float GetCameraBonnetPitchScale()
        {
            return GetInstance().m_CameraBonnetPitchRoll;
        }

        public static float GetCameraBonnetSpeedScale()
        {
            return GetInstance().m_CameraBonnetSpeedScale;
        }

        public static float GetCameraBumperOffsetX()
        {
            return GetInstance().m_CameraBumperOffsetX;
        }

        public static float GetCameraBumperOffsetY()
        {
            return GetInstance().m_CameraBumperOffsetY;
        }

        public static float GetCameraBumperOffsetZ()
        {
            return GetInstance().m_CameraBumperOffsetZ;
        }

        public static bool GetRenderCollisionDebugInfo() 
        {
            return GetInstance().m_RenderCollisionDebugInfo;
        }

        public static bool GetUseAngularWallCollisionResponse() 
        {
            // A bool switch paired with the damping value below. The damping is returned whether
            // or not the switch is set.
            return GetInstance().m_UseAngularWallCollisionResponse;
        }

        public static float GetAngularWallCollisionResponseDamping()
        {
            return GetInstance().m_AngularWallCollisionResponseDamping;
        }

        public static float GetAICollisionGripLossScale()
        {
            // The scale and the time are read separately, so a caller that needs both makes two
            // calls.
            return GetInstance().m_AiCollisionGripLossScale;
        }
        public static float GetAICollisionGripLossTime()
        {
            return GetInstance().m_AiCollisionGripLossTime;
        }

        public static float GetTrackCollidableMinLaunchSpeed()
        {
            // Launch speed has a minimum and a maximum field, with no ordering check between them
            // here. Collision strength, restitution and the rotation speed caps follow as further
            // independent values.
            return GetInstance().m_TrackCollidableMinLaunchSpeed;
        }

        public static float GetTrackCollidableMaxLaunchSpeed()
        {
            return GetInstance().m_TrackCollidableMaxLaunchSpeed;
        }

        public static float GetTrackCollidableMaxCollisionStrength()
        {
            return GetInstance().m_TrackCollidableMaxCollisionStrength;
        }

        public static float GetTrackCollidableRestitution()
        {
            return GetInstance().m_TrackCollidableRestitution;
        }

        public static float GetTrackCollidalbeMaxYawSpeed()
        {
            return GetInstance().m_TrackCollidableMaxYawSpeed;
        }

        public static float GetTrackCollidableMaxRollPitchSpeed()
        {
            return GetInstance().m_TrackCollidableMaxRollPitchSpeed;
        }

        public static float GetTrafficCollisionMinEnergyLoss()
        {
            // The traffic energy-loss settings form two loss-and-speed pairs, a minimum and a
            // maximum. These getters only report the four values, and any blending between the
            // pairs is done by the caller.
            return GetInstance().m_TrafficCollisionMinEnergyLoss;
        }

        public static float GetTrafficCollisionMinEnergyLossSpeed()
        {
            return GetInstance().m_TrafficCollisionMinEnergyLossSpeed;
        }

        public static float GetTrafficCollisionMaxEnergyLoss()
        {
            return GetInstance().m_TrafficCollisionMaxEnergyLoss;
        }

        public static float GetTrafficCollisionMaxEnergyLossSpeed()
        {
            return GetInstance().m_TrafficCollisionMaxEnergyLossSpeed;
        }

        public static float GetNitroChargeTimeCop()
        {
            // Nitro settings are split by cop and racer. Charge and discharge times, initial and
            // final speed and acceleration scales, and activation thresholds each exist twice, so
            // the caller picks by role.
            return GetInstance().m_NitroChargeTimeCop;
        }

        public static float GetNitroChargeTimeRacer()
        {
            return GetInstance().m_NitroChargeTimeRacer;
        }

        public static float GetNitroDischargeTimeCop()
        {
            return GetInstance().m_NitroDischargeTimeCop;
        }

        public static float GetNitroDischargeTimeRacer()
        {
            return GetInstance().m_NitroDischargeTimeRacer;
        }

        public static float GetNitroInitialSpeedScaleCop()
        {
            // Initial and final scales are separate fields for both speed and acceleration. The
            // getters return the end values only, and nothing here computes the values between
            // them.
            return GetInstance().m_NitroInitialSpeedScaleCop;
        }

        public static float GetNitroInitialSpeedScaleRacer()
        {
            return GetInstance().m_NitroInitialSpeedScaleRacer;
        }

        public static float GetNitroInitialAccelerationScaleCop()
        {
            return GetInstance().m_NitroInitialAccelerationScaleCop;
        }

        public static float GetNitroInitialAccelerationScaleRacer()
        {
            return GetInstance().m_NitroInitialAccelerationScaleRacer;
        }

        public static float GetNitroFinalSpeedScaleCop()
        {
            return GetInstance().m_NitroFinalSpeedScaleCop;
        }

        public static float GetNitroFinalSpeedScaleRacer()
        {
            return GetInstance().m_NitroFinalSpeedScaleRacer;
        }

        public static float GetNitroFinalAccelerationScaleCop()
        {
            return GetInstance().m_NitroFinalAccelerationScaleCop;
        }

        public static float GetNitroFinalAccelerationScaleRacer()
        {
            return GetInstance().m_NitroFinalAccelerationScaleRacer;
        }

        public static float GetNitroActivationThresholdCop()
        {
            return GetInstance().m_NitroActivationThresholdCop;
        }

        public static float GetNitroActivationThresholdRacer()
        {
            return GetInstance().m_NitroActivationThresholdRacer;
        }

        public static float GetNitroPitchDamping()
        {
            // One pitch damping value shared by cop and racer, unlike the role-split nitro
            // settings above.
            return GetInstance().m_NitroPitchDamping;
        }
        
        public static float GetMainMenuRoadSpeed() 
        {
            return GetInstance().m_MainMenuRoadSpeed;
        }
        
        public static float GetCarNoiseSizeXInMainMenu() 
        {
            // Car noise size and speed are stored separately for the main menu and for car select,
            // three values each, so the two screens can be tuned apart.
            return GetInstance().m_CarNoiseSizeXInMainMenu;
        }
        
        public static float GetCarNoiseSizeZInMainMenu() 
        {
            return GetInstance().m_CarNoiseSizeZInMainMenu;
        }
        
        public static float GetCarNoiseSpeedInMainMenu() 
        {
            return GetInstance().m_CarNoiseSpeedInMainMenu;
        }
        
        public static float GetCarNoiseSizeXInCarSelect() 
        {
            return GetInstance().m_CarNoiseSizeXInCarSelect;
        }
        
        public static float GetCarNoiseSizeZInCarSelect() 
        {
            return GetInstance().m_CarNoiseSizeZInCarSelect;
        }
        
        public static float GetCarNoiseSpeedInCarSelect() 
        {
            return GetInstance().m_CarNoiseSpeedInCarSelect;
        }

        public static int GetMainMenuAnimationSpeedScale()
        {
            // The explicit cast to int truncates toward zero if the field is floating-point, so a
            // stored 1.9 is returned as 1 and any fraction in the setting is lost.
            return (int)GetInstance().m_MainMenuAnimationSpeedScale;
        }

        public static float GetPopupTipScreenDimAlpha()
        {
            return GetInstance().m_PopupTipScreenDimAlpha;
        }

        public static float GetPopupTipDisplayTime()
        {
            return GetInstance().m_PopupTipDisplayTime;
        }

        public static cynovik.Color GetLocalPlayerCarColor()
        {
            // Returns whatever was last assigned to m_LocalPlayerCarColor, including a value
            // stored by SetLocalPlayerCarColor below.
            return GetInstance().m_LocalPlayerCarColor;
        }

        public static void SetLocalPlayerCarColor(cynovik.Color carColor)
        {
            // The one setter in this set. It writes to the instance GetInstance returns, so every
            // later GetLocalPlayerCarColor call reports the new color. No validation is applied to
            // the incoming value.
            GetInstance().m_LocalPlayerCarColor = carColor;
        }
        
        public static float GetLocalPlayerCarMinDriftSpeedFactor()
        {
            // Minimum and maximum drift speed factors are separate fields, and nothing here checks
            // that the minimum stays below the maximum.
            return GetInstance().m_LocalPlayerCarMinDriftSpeedFactor;
        }
        
        public static float GetLocalPlayerCarMaxDriftSpeedFactor()
        {
            return GetInstance().m_LocalPlayerCarMaxDriftSpeedFactor;
        }
        
        public static bool GetShadowShowLines()
        {
            return GetInstance().m_ShadowShowLines;
        }
        
        public static int GetShadowLinearSearchDepth()
        {
            // The shadow search depth and iteration counts are cast to int, truncating toward zero
            // if their fields are floating-point, so a stored 7.8 is returned as 7.
            return (int)GetInstance().m_ShadowLinearSearchDepth;
        }
        
        public static int GetShadowLinearSearchIterations()
        {
            return (int)GetInstance().m_ShadowLinearSearchIterations;
        }
        
        public static int GetShadowBinarySearchIterations()
        {
            return (int)GetInstance().m_ShadowBinarySearchIterations;
        }

        // CAR MARKER
        public static float GetCarMarkerHeight()
        {
            // Height and height offset are distinct fields, and these getters do not add them
            // together.
            return GetInstance().m_CarMarkerHeight;
        }

        // CAR MARKER
        public static float GetCarMarkerHeightOffset()
        {
            return GetInstance().m_CarMarkerHeightOffset;
        }

        // CAR MARKER
        public static float GetCarMarkerVisibleDistanceFront()
        {
            // Visible distances are kept apart for cars in front and cars behind, so a caller must
            // choose by the marker's relative position.
            return GetInstance().m_CarMarkerVisibleDistanceFront;
        }

        // CAR MARKER
        public static float GetCarMarkerVisibleDistanceBehind()
        {
            return GetInstance().m_CarMarkerVisibleDistanceBehind;
        }

        // CAR MARKER
        public static float GetCarMarkerDistanceFactorFadeIn()
        {
            return GetInstance().m_CarMarkerDistanceFactorFadeIn;
        }

        // CAR MARKER
        public static float GetCarMarkerDistanceFactorFadeOut()
        {
            return GetInstance().m_CarMarkerDistanceFactorFadeOut;
        }

        // CAR MARKER
        public static float GetCarMarkerMaxScale()
        {
            // Maximum and minimum scale are independent fields, and the getters report them
            // without clamping or ordering them.
            return GetInstance().m_CarMarkerMaxScale;
        }

        // CAR MARKER
        public static float GetCarMarkerMinScale()
        {
            return GetInstance().m_CarMarkerMinScale;
        }

        // CAR MARKER
        public static float GetCarMarkerRankingOffset()
        {
            return GetInstance().m_CarMarkerRankingOffset;
        }

        // POWER UP HUD
        public static float GetActivatePowerUpStringTime()
        {
            // The method name and the field differ: it reads m_PowerUpNotificationStringTime,
            // which is the name to search for when changing this setting.
            return GetInstance().m_PowerUpNotificationStringTime;
        }

        // OPPONENT CAR HEALTH BAR
        public static float GetOpponentCarHealthBarHeightOffset()
        {
            // The opponent health bar has its own height offset, size scales, fade-out factor and
            // scale range, separate from the car marker values above even where the roles look
            // alike.
            return GetInstance().m_OpponentCarHealthBarHeightOffset;
        }

        // OPPONENT CAR HEALTH BAR
        public static float GetOpponentCarHealthBarHeightScale()
        {
            return GetInstance().m_OpponentCarHealthBarHeightScale;
        }

        // OPPONENT CAR HEALTH BAR
        public static float GetOpponentCarHealthBarWidthScale()
        {
            return GetInstance().m_OpponentCarHealthBarWidthScale;
        }

        // OPPONENT CAR HEALTH BAR
        public static float GetOpponentCarHealthBarDistanceFactorFadeOut()
        {
            return GetInstance().m_OpponentCarHealthBarDistanceFactorFadeOut;
        }

        // OPPONENT CAR HEALTH BAR
        public static float GetOpponentCarHealthBarMaxScale()
        {
            return GetInstance().m_OpponentCarHealthBarMaxScale;
        }

        // OPPONENT CAR HEALTH BAR
        public static float GetOpponentCarHealthBarMinScale()
        {
            return GetInstance().m_OpponentCarHealthBarMinScale;
        }

        // OUTRO BANNERS
        public static float GetOutroExplodeBannerWaitTime()
        {
            // Each outro banner (explode, escape and stop) has its own wait time and display time,
            // giving six fields in all.
            return GetInstance().m_OutroExplodeBannerWaitTime;
        }

        // OUTRO BANNERS
        public static float GetOutroEscapeBannerWaitTime()
        {
            return GetInstance().m_OutroEscapeBannerWaitTime;
        }

        // OUTRO BANNERS
        public static float GetOutroStopBannerWaitTime()
        {
            return GetInstance().m_OutroStopBannerWaitTime;
        }

        // OUTRO BANNERS
        public static float GetOutroExplodeBannerDisplayTime()
        {
            return GetInstance().m_OutroExplodeBannerDisplayTime;
        }

        // OUTRO BANNERS
        public static float GetOutroEscapeBannerDisplayTime()
        {
            return GetInstance().m_OutroEscapeBannerDisplayTime;
        }

        // OUTRO BANNERS
        public static float GetOutroStopBannerDisplayTime()
        {
            return GetInstance().m_OutroStopBannerDisplayTime;
        }

        public static float GetTimeInAirToFlipped()
        {
            return GetInstance().m_TimeInAirToFlipped;
        }
        public static float GetXSwipeThreshold() 
        {
            // The X and Y swipe thresholds are floats, while the nitro and handbrake swipe
            // distances and tolerances below return int directly, so those fields need no cast.
            return GetInstance().m_XSwipeThreshold;
        }
        public static float GetYSwipeThreshold()
        {
            return GetInstance().m_YSwipeThreshold;
        }
        public static int GetSwipeNitroMinDistance()
        {
            return GetInstance().m_SwipeNitroMinDistance;
        }
        public static int GetSwipeNitroTolerance()
        {
            return GetInstance().m_SwipeNitroTolerance;
        }
        public static int GetSwipeHandbrakeMinDistance()
        {
            return GetInstance().m_SwipeHandbrakeMinDistance;
        }
        public static int GetSwipeHandbrakeTolerance()
        {
            return GetInstance().m_SwipeHandbrakeTolerance;
        }


        //Time Attack
        public static float GetSwipeGameTimeoutSecs()
        {
            return GetInstance().m_SwipeGameTimeoutSecs;
        }

        public static float GetTimeAttackCheckpointBonus()
        {
            return GetInstance().m_TimeAttackCheckpointBonus;
        }

        public static float GetTimeAttackLowTimeWarningThreshold()
        {
            return GetInstance().m_TimeAttackLowTimeWarningThreshold;
        }       

        public static bool GetPlayerPowerUpsOnly()
        {
            return GetInstance().m_PlayerPowerUpsOnly;
        }

        public static float GetMinTiltSensitivity()
        {
            // Minimum, maximum and default tilt sensitivity are returned independently. Nothing
            // here clamps the default to the minimum–maximum range, so that relationship depends
            // on the stored values.
            return GetInstance().m_MinTiltSens;
        }
        public static float GetMaxTiltSensitivity()
        {
            return GetInstance().m_MaxTiltSens;
        }
        public static float GetDefaultTiltSensitivity()
        {
            return GetInstance().m_DefaultTiltSens;
        }

        public static float GetChaseHorizonTiltScale()
        {
            // Horizon tilt has one scale per camera view (chase, bonnet and bumper), so each view
            // can be tuned apart.
            return GetInstance().m_ChaseHorizonTiltScale;
        }
        public static float GetBonnetHorizonTiltScale()
        {
            return GetInstance().m_BonnetHorizonTiltScale;
        }
        public static float GetBumperHorizonTiltScale()
        {
            return GetInstance().m_BumperHorizonTiltScale;
        }

        public static int GetMultiplayerWinBounty()
        {
            // The bounty is an int, while the health, distance and timer settings in this block
            // are floats.
            return GetInstance().m_MultiplayerWinBounty;
        }
        public static float GetMultiplayerCopHealth()
        {
            return GetInstance().m_MultiplayerCopHealth;
        }
        public static float GetMultiplayerRacerHealth()
        {
            return GetInstance().m_MultiplayerRacerHealth;
        }
        public static float GetMultiplayerDistance()
        {
            return GetInstance().m_MultiplayerDistance;
        }
        public static float GetMultiplayerWinTimer()
        {
            return GetInstance().m_MultiplayerWinTimer;
        }
        public static float GetMultiplayerIntensityTimer()
        {
            // Derived like the interceptor intensity timer: twice the multiplayer win timer, so a
            // win timer of 45 gives 90. It has no field of its own.
            return 2.0f * GetMultiplayerWinTimer();
        }
        public static float GetMultiplayerCatchRacerDistanceThreshold()
        {
            return GetInstance().m_MultiplayerCatchRacerDistanceThreshold;
        }
        public static float GetMultiplayerCatchRacerSpeedThreshold()
        {
            return GetInstance().m_MultiplayerCatchRacerSpeedThreshold;
        }
        public static float GetMultiplayerCatchRacerCatchTimeSeconds()
        {
            return GetInstance().m_MultiplayerCatchRacerCatchTimeSeconds;
        }
        public static float GetMultiplayerCopAccelerationScale()
        {
            // The cop acceleration and speed scales exist only as multiplayer cop fields in this
            // set, and no racer counterpart is read.
            return GetInstance().m_MultiplayerCopAccelerationScale;
        }
        public static float GetMultiplayerCopSpeedScale()
        {
            return GetInstance().m_MultiplayerCopSpeedScale;
        }

        public static int GetQuickRaceWinBounty1st()
        {
            // Each of the three placings reads its own int field, and there is no getter for
            // places below third.
            return GetInstance().m_QuickRaceWinBounty1st;
        }
        public static int GetQuickRaceWinBounty2nd()
        {
            return GetInstance().m_QuickRaceWinBounty2nd;
        }
        public static int GetQuickRaceWinBounty3rd()
        {
            return GetInstance().m_QuickRaceWinBounty3rd;
        }

        public static float GetTutorialMinSteeringAngleDegrees()
        {
            return GetInstance().m_TutorialMinSteeringAngleDegrees;
        }
        public static string GetRacerTutorialPlayerCarID()
        {
            // Car IDs are returned as the stored strings, with no null or empty check here, so a
            // caller looking up a car by ID depends on the field being set.
            return GetInstance().m_RacerTutorialPlayerCarID;
        }
        public static string GetRacerTutorialOpponentCarID()
        {
            return GetInstance().m_RacerTutorialOpponentCarID;
        }
        public static string GetCopTutorialPlayerCarID()
        {
            return GetInstance().m_CopTutorialPlayerCarID;
        }
        public static string GetCopTutorialOpponentCarID()
        {
            return GetInstance().m_CopTutorialOpponentCarID;
        }
        public static float GetRatingBountyCountSpeed()
        {
            // Count speeds for rating, action and achievement bounties are three separate floats,
            // so each kind can count at its own rate.
            return GetInstance().m_RatingBountyCountSpeed;
        }
        public static float GetActionBountyCountSpeed()
        {
            return GetInstance().m_ActionBountyCountSpeed;
        }
        public static float GetAchievementBountyCountSpeed()
        {
            return GetInstance().m_AchievementBountyCountSpeed;
        }

        public static float GetMinimumHandbrakeSpeedTutorial()
        {
            return GetInstance().m_MinimumHandbrakeSpeedTutorial;
        }

        public static float GetCopTakedownBountyValue()
        {
            // A float, unlike the int bounties earlier, so fractional values pass through
            // unchanged.
            return GetInstance().m_CopTakedownBountyValue;
        }

        public static float GetRespawnCopDistance()
        {
            return GetInstance().m_RespawnCopDistance;
        }

        public static float GetAutologQueryTimeout()
        {
            // The Autolog query timeout and the recommendations cache refresh time are separate
            // floats returned as stored, and nothing here converts their units.
            return GetInstance().m_AutologQueryTimeout;
        }

        public static float GetAutologRecommendsCacheRefreshTime()
        {
            return GetInstance().m_AutologRecommendsCacheRefreshTime;
        }
    }
}
