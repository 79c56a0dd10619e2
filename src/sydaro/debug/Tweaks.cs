using System;
using System.Linq;

namespace sydaro.debug {
    // game variables that can be tweaked in realtime, via code or the debug menu.
    public partial class Tweaks {
        /// <summary>
        /// The single shared instance, created when the type is initialised. It is internal, so
        /// code in the same assembly reads the tweak values through it.
        /// </summary>
        internal static Tweaks s_TweaksInstance = new Tweaks();

        // camera near background properties
        float m_CameraNearClipDistance = 0.05f; // metres

        // camera far background properties
        float m_CameraFarClipDistance = 500.0f; // metres

        // reverse camera (when player query/queries doing a reverse)
        float m_StartReverseCamSpeed = 1.0f; // metres per second (when do you start moving towards the default chase cam position)
        float m_StartReverseCamDelay = 0.5f; // seconds (delay time after doing a reverse, before we start moving the camera position)
        float m_EndReverseCamSpeed = 2.0f; // metres per second (when do you finish moving towards the default chase cam position)

        // chase camera
        float m_CameraHeightAboveTrack = 0.55f; // metres
        /// <summary>
        /// This value has no unit comment. The menu allows 0.01 to 10.
        /// </summary>
        float m_ChaseCameraYawSpeed = 1.25f;

        // camera fov on acceleration
        float m_CameraFovDefault = 70.0f; // degrees
        float m_CameraFovMax = 60.0f; // degrees
        float m_CameraFovMin = 90.0f; // degrees

        // camera zoom on acceleration
        float m_AccelerationCameraZoomDefault = 0f; // metres
        /// <summary>
        /// With both zoom values at zero, the acceleration zoom offset is zero metres by default.
        /// The menu allows up to 5 metres for each.
        /// </summary>
        float m_AccelerationCameraZoomMax = 0f; // metres
        /// <summary>
        /// Both rise times are in milliseconds, so 1000 is one second. The Camera/Fov/Rise Time
        /// menu entry edits the nitro value below it, not a general fov value.
        /// </summary>
        float m_AccelerationCameraZoomRiseTime = 1000f; // millisecs
        float m_NitroCameraFOVRiseTime = 1000f; // millisecs

        // camera fov while in nitro
        float m_CameraFovMaxNitro = 60.0f; // degrees
        float m_CameraFovMinNitro = 90.0f; // degrees

        // camera fov while clutch kicking
        float m_CameraFovClutchPush = 60.0f; // degrees
        float m_CameraFovClutchRelease = 60.0f; // degrees

        // camera shake on speed
        float m_CameraShakeMinSpeedKPH = 30.0f;

        // camera shake on car collision
        float m_CameraShakeMinCarCollisionSpeedKPH = 5.0f; // speed impact velocity when camera shake starts
        /// <summary>
        /// Car and wall collisions use the same 5 to 40 KPH window by default. They can be tuned
        /// apart through separate menu entries.
        /// </summary>
        float m_CameraShakeMaxCarCollisionSpeedKPH = 40.0f; // speed impact velocity when camera shake ends
        float m_CameraShakeMinWallCollisionSpeedKPH = 5.0f; // speed impact velocity when camera shake starts
        float m_CameraShakeMaxWallCollisionSpeedKPH = 40.0f; // speed impact velocity when camera shake ends
        float m_CameraShakeCollisionStrength = 20.0f; // strength scale when hitting maximum speed
        float m_CameraShakeLength = 0.6f; // seconds

        // camera shake on nitro
        float m_CameraShakeNitroStrength = 0.2f; // strength scale when hitting maximum speed
        float m_CameraShakeNitroLength = 0.6f; // seconds

        // camera shake when overdriving
        float m_CameraShakeOverdriveStrength = 0.15f; // strength scale when hitting maximum speed
        float m_CameraShakeOverdriveLength = 1.5f; // seconds

        // powerup tweaks - multiplayer is slightly different from single player
        // cooldown time = time between use
        // charge up = time until the powerup is activated
        float m_JammerMultiplayerCoolDownTime = 30f;
        /// <summary>
        /// In this block each multiplayer powerup cools down for 30 seconds. Charge-up takes 1 or
        /// 2.5 seconds depending on the powerup.
        /// </summary>
        float m_JammerMultiplayerChargeUpTime = 2.5f;
        float m_EMPMultiplayerCoolDownTime = 30f;
        float m_EMPMultiplayerChargeUpTime = 1f;
        float m_RoadblockMultiplayerCoolDownTime = 30f;
        float m_RoadblockMultiplayerChargeUpTime = 2.5f;
        float m_SpikeStripMultiplayerCoolDownTime = 30f;
        float m_SpikeStripMultiplayerChargeUpTime = 1f;
        /// <summary>
        /// In kilometres per hour, so 80 is about 22.2 metres per second. The overdrive braking
        /// speed below uses the same default.
        /// </summary>
        float m_NitroBrakingMinSpeedKPH = 80f;

        // powerup tweaks - overdrive
        float m_OverdriveMultiplayerCoolDownTime = 30f;
        float m_OverdriveMultiplayerChargeUpTime = 2f;
        /// <summary>
        /// This value is registered by AddNitroItemsToDebugMenu under the "Overdrive/" path. No
        /// separate overdrive menu method exists.
        /// </summary>
        float m_OverdriveBrakingMinSpeedKPH = 80f;

        // powerup tweaks - oil slick
        float m_OilSlickMultiplayerCoolDownTime = 0.25f;
        float m_OilSlickMultiplayerChargeUpTime = 0f;

        // end event stuff
        float m_InterceptorDistance = 100f;
        float m_InterceptorWinTimer = 4f;
        /// <summary>
        /// Interceptor health is 250 for the cop and 80 for the racer. The multiplayer defaults
        /// below use 40 for each side.
        /// </summary>
        float m_InterceptorCopHealth = 250f;
        float m_InterceptorRacerHealth = 80f;
        float m_InterceptorCatchRacerDistanceThreshold = 0f;
        float m_InterceptorCatchRacerSpeedThreshold = 0f;
        float m_InterceptorCatchRacerCatchTimeSeconds = 0f;
        float m_InterceptorCrashSpeedupTimer = 1f;

        // view collision wireframe
        bool m_RenderCollisionDebugInfo = false;

        // angular wall collision
        bool m_UseAngularWallCollisionResponse = true;
        /// <summary>
        /// The menu limits this damping, and the AI grip loss scale, to the 0 to 1 range.
        /// </summary>
        float m_AngularWallCollisionResponseDamping = 0.85f;
        float m_AiCollisionGripLossScale = 0.5f;
        float m_AiCollisionGripLossTime = 0.25f;

        // track collidable tweaks
        float m_TrackCollidableMinLaunchSpeed = 3.0f; // metres / second
        float m_TrackCollidableMaxLaunchSpeed = 5.0f; // metres / second
        /// <summary>
        /// The menu range starts at 0.1, so this strength cannot be set to zero there.
        /// </summary>
        float m_TrackCollidableMaxCollisionStrength = 8.0f; // metres / second
        float m_TrackCollidableRestitution = 0.5f; // restitution
        float m_TrackCollidableMaxYawSpeed = 8.8f; // radians / second
        float m_TrackCollidableMaxRollPitchSpeed = 5.6f; // radians / second

        // traffic energy loss
        float m_TrafficCollisionMinEnergyLoss = 25f; // metres / second
        float m_TrafficCollisionMinEnergyLossSpeed = 25f; // metres / second
        float m_TrafficCollisionMaxEnergyLoss = 35f; // metres / second
        float m_TrafficCollisionMaxEnergyLossSpeed = 100f; // metres / second

        // nitro settings
        float m_NitroChargeTimeCop = 10.0f;
        /// <summary>
        /// Charge and discharge both take 10 by default, for cop and racer alike. The menu range is
        /// 0.1 to 60.
        /// </summary>
        float m_NitroChargeTimeRacer = 10.0f;
        float m_NitroDischargeTimeCop = 10.0f;
        float m_NitroDischargeTimeRacer = 10.0f;

        /// <summary>
        /// Initial and final values are set per side. Racer speed goes from 1.25 to 1.5 while racer
        /// acceleration goes from 1.75 down to 1.25. Cop speed goes from 1.0 to 1.25 while cop
        /// acceleration goes from 1.25 down to 1.0.
        /// </summary>
        float m_NitroInitialSpeedScaleCop = 1.0f;
        float m_NitroInitialSpeedScaleRacer = 1.25f;
        float m_NitroInitialAccelerationScaleCop = 1.25f;
        float m_NitroInitialAccelerationScaleRacer = 1.75f;

        /// <summary>
        /// The menu bounds of 0.1 to 10 keep every nitro scale above zero.
        /// </summary>
        float m_NitroFinalSpeedScaleCop = 1.25f;
        float m_NitroFinalSpeedScaleRacer = 1.5f;
        float m_NitroFinalAccelerationScaleCop = 1.0f;
        float m_NitroFinalAccelerationScaleRacer = 1.25f;

        /// <summary>
        /// The menu limits this damping to the 0 to 1 range.
        /// </summary>
        float m_NitroPitchDamping = 0.85f;

        float m_MainMenuRoadSpeed = 35f;
        /// <summary>
        /// The menu allows 1 to 1000, so this scale cannot be set to zero.
        /// </summary>
        float m_MainMenuAnimationSpeedScale = 235f;

        // popup tips
        float m_PopupTipScreenDimAlpha = 150f;
        /// <summary>
        /// The dim alpha above uses the 0 to 255 range of an 8-bit channel, so 150 is about 59
        /// percent. The menu offers display times from 0.5 to 5.
        /// </summary>
        float m_PopupTipDisplayTime = 2f;

        /// <summary>
        /// The menu keeps both drift speed factors between 0 and 1.
        /// </summary>
        float m_LocalPlayerCarMinDriftSpeedFactor = 0.0f;
        float m_LocalPlayerCarMaxDriftSpeedFactor = 1f;

        // shadows
        bool m_ShadowShowLines = false;
        /// <summary>
        /// The menu allows 1 to 20 for the search depth.
        /// </summary>
        float m_ShadowLinearSearchDepth = 5f;

        // UV offset steps
        float m_ShadowLinearSearchIterations = 5f;
        float m_ShadowBinarySearchIterations = 5f;

        /// <summary>
        /// This value is declared here but registered under the "Interceptor/" menu path, with a
        /// range of 0 to 1.
        /// </summary>
        float m_FlippedDamagePercentPerSecond = 1.0f;

        // MP 'play now' settings
        int m_MultiplayerWinBounty = 10000;
        /// <summary>
        /// The multiplayer health values are tuned separately from the interceptor ones above. The
        /// menu allows 0 to 1000 for each.
        /// </summary>
        float m_MultiplayerCopHealth = 40f;
        float m_MultiplayerRacerHealth = 40f;
        float m_MultiplayerDistance = 100f; // metres
        float m_MultiplayerWinTimer = 6f; // seconds
        float m_MultiplayerCatchRacerDistanceThreshold = 0f;
        float m_MultiplayerCatchRacerSpeedThreshold = 0f;
        float m_MultiplayerCatchRacerCatchTimeSeconds = 0f;

        /// <summary>
        /// The menu keeps both cop scales between 0.2 and 2, around the default of 1.
        /// </summary>
        float m_MultiplayerCopAccelerationScale = 1f;
        float m_MultiplayerCopSpeedScale = 1f;

        // race results page tweaks
        int m_QuickRaceWinBounty1st = 1500;
        /// <summary>
        /// With 1500 for first place, the three place bounties total 2250. They are ints, so the
        /// menu registers them with integer bounds of 0 to 100000.
        /// </summary>
        int m_QuickRaceWinBounty2nd = 500;
        int m_QuickRaceWinBounty3rd = 250;

        /// <summary>
        /// Each of these count speeds can be set from 0 to 4000 in the menu.
        /// </summary>
        float m_RatingBountyCountSpeed = 2000;
        float m_ActionBountyCountSpeed = 2000;
        float m_AchievementBountyCountSpeed = 2000;

        // adds tweaks to the debug menu
        private void AddInterceptorItemsToDebugMenu(string name) {
            // Each entry goes under name plus "Interceptor/". The catch settings sit one level
            // deeper, under "Racer Catch/".
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Interceptor/Win Distance"), m_InterceptorDistance, 0.0f, 500.0f);

            // The lower bound of 0.1 keeps the win timer above zero in the menu. The catch timer
            // below can go to zero.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Interceptor/Win Timer"), m_InterceptorWinTimer, 0.1f, 120.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Interceptor/Cop Health"), m_InterceptorCopHealth, 10.0f, 1000.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Interceptor/Racer Health"), m_InterceptorRacerHealth, 10.0f, 1000.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Interceptor/Racer Catch/max Distance"), m_InterceptorCatchRacerDistanceThreshold, 0.0f, 500.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Interceptor/Racer Catch/max Racer Speed"), m_InterceptorCatchRacerSpeedThreshold, 0.0f, 200.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Interceptor/Racer Catch/Timer Seconds"), m_InterceptorCatchRacerCatchTimeSeconds, 0.0f, 300.0f);

            // The flipped damage rate is tuned here, even though its field is declared among the
            // shadow values.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Interceptor/Flipped Damage Per Second"), m_FlippedDamagePercentPerSecond, 0.0f, 1.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Interceptor/Crash Timer Speedup"), m_InterceptorCrashSpeedupTimer, 0.0f, 10.0f);
        }

        private void AddCollisionItemsToDebugMenu(string name) {
            // Boolean values are registered without range arguments.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, 
                "Collisions/Render Collision Info"), m_RenderCollisionDebugInfo);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, 
                "Collisions/Use Angular Wall Collision Response"), m_UseAngularWallCollisionResponse);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Angular Wall Collision Response Damping"), m_AngularWallCollisionResponseDamping, 0.0f, 1.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, 
                "Collisions/AI Collision Grip Loss Scale"), m_AiCollisionGripLossScale, 0.0f, 1.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, 
                "Collisions/AI Collision Grip Loss Time"), m_AiCollisionGripLossTime, 0.0f, 10.0f);
            
            // The min and max launch speeds share the 0 to 10 range.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Track Collidables/min Launch Speed"), m_TrackCollidableMinLaunchSpeed, 0.0f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Track Collidables/max Launch Speed"), m_TrackCollidableMaxLaunchSpeed, 0.0f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Track Collidables/max Collision Strength"), m_TrackCollidableMaxCollisionStrength, 0.1f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Track Collidables/Restitution"), m_TrackCollidableRestitution, 0.0f, 1.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Track Collidables/Restitution"), m_TrackCollidableRestitution, 0.0f, 1.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Track Collidables/max Yaw Speed"), m_TrackCollidableMaxYawSpeed, 0.0f, 15.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Track Collidables/max Pitch/Roll Speed"), m_TrackCollidableMaxRollPitchSpeed, 0.0f, 15.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Angular Wall Collision Response Damping"), m_AngularWallCollisionResponseDamping, 0.0f, 1.0f);


            // Each traffic loss and its speed get their own entry, so a loss and the speed it
            // pairs with are tuned independently.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Traffic min Energy Loss"), m_TrafficCollisionMinEnergyLoss, 0.0f, 40.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Traffic min Energy Loss Speed"), m_TrafficCollisionMinEnergyLossSpeed, 0.0f, 40.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Traffic max Energy Loss"), m_TrafficCollisionMaxEnergyLoss, 0.0f, 60.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Traffic max Energy Loss Speed"), m_TrafficCollisionMaxEnergyLossSpeed, 0.0f, 125.0f);
        }

        /// <summary>
        /// Besides the nitro values, this also registers the overdrive braking speed under
        /// "Overdrive/".
        /// </summary>
        private void AddNitroItemsToDebugMenu(string name) {
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Charge Time Cop"), m_NitroChargeTimeCop, 0.1f, 60.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Charge Time Racer"), m_NitroChargeTimeRacer, 0.1f, 60.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Discharge Time Cop"), m_NitroDischargeTimeCop, 0.1f, 60.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Discharge Time Racer"), m_NitroDischargeTimeRacer, 0.1f, 60.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Initial Speed Scale Cop"), m_NitroInitialSpeedScaleCop, 0.1f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Initial Speed Scale Racer"), m_NitroInitialSpeedScaleRacer, 0.1f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Initial Acceleration Scale Cop"), m_NitroInitialAccelerationScaleCop, 0.1f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Initial Acceleration Scale Racer"), m_NitroInitialAccelerationScaleRacer, 0.1f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Final Speed Scale Cop"), m_NitroFinalSpeedScaleCop, 0.1f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Final Speed Scale Racer"), m_NitroFinalSpeedScaleRacer, 0.1f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Final Acceleration Scale Cop"), m_NitroFinalAccelerationScaleCop, 0.1f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Final Acceleration Scale Racer"), m_NitroFinalAccelerationScaleRacer, 0.1f, 10.0f);

            // Both braking speed entries are in kilometres per hour, with a ceiling of 400, or
            // about 111 metres per second.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/min Speed While Braking"), m_NitroBrakingMinSpeedKPH, 0.0f, 400f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Overdrive/min Speed While Braking"), m_OverdriveBrakingMinSpeedKPH, 0.0f, 400f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Pitch Damping"), m_NitroPitchDamping, 0.0f, 1.0f);
        }

        /// <summary>
        /// Both drift speed factors are limited to 0 to 1 in the menu.
        /// </summary>
        private void AddLocalPlayerCarItemsToDebugMenu(string name) {
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Local Player Car/min Drift Speed"), m_LocalPlayerCarMinDriftSpeedFactor, 0.0f, 1.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Local Player Car/max Drift Speed"), m_LocalPlayerCarMaxDriftSpeedFactor, 0.0f, 1.0f);
        }

        void AddShadowItemsToDebugMenu(string name) {
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Shadow/Show Lines"), m_ShadowShowLines);
            // Search depth and search iterations share the 1 to 20 upper range.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Shadow/Linear Search Depth"), m_ShadowLinearSearchDepth, 1f, 20f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Shadow/Linear Search Iterations"), m_ShadowLinearSearchIterations, 1f, 20f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Shadow/Binary Search Iterations"), m_ShadowBinarySearchIterations, -1f, 20f);
        }

        private void AddCameraItemsToDebugMenu(string name) {
            // The lower bound of 0.01 keeps the near plane above zero, which a perspective
            // projection requires.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Near Clip Distance"), m_CameraNearClipDistance, 0.01f, 1f);

            // The far distance can be raised to 10000 metres. Its default is 500.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Far Clip Distance"), m_CameraFarClipDistance, 1f, 10000f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Start Reverse Cam Speed (metres per second)"), m_StartReverseCamSpeed, 0.01f, 50f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Start Reverse Cam Delay (seconds)"), m_StartReverseCamDelay, 0.01f, 10f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/End Reverse Cam Speed (metres per second)"), m_EndReverseCamSpeed, 0.01f, 50f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Height Above Track"), m_CameraHeightAboveTrack, 0.01f, 5f);
                
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Chase/Yaw Speed"), m_ChaseCameraYawSpeed, 0.01f, 10f);

            // The default fov range of 45 to 80 degrees contains the starting value of 70.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Fov/Default"), m_CameraFovDefault, 45f, 80f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Fov/max"), m_CameraFovMax, 1f, 100f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Fov/min"), m_CameraFovMin, 1f, 100f);

            // This entry edits m_NitroCameraFOVRiseTime in milliseconds. The range of 500 to 3000
            // is half a second to three seconds.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Fov/Rise Time"), m_NitroCameraFOVRiseTime, 500f, 3000f);

            // The nitro max and min ranges meet at 60 degrees.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Fov/max Nitro"), m_CameraFovMaxNitro, 45f, 60f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Fov/min Nitro"), m_CameraFovMinNitro, 60f, 80f);

            // Clutch push and clutch release both default to 60 and share the 50 to 80 range.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Fov/Clutch Push"), m_CameraFovClutchPush, 50f, 80f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Fov/Clutch Release"), m_CameraFovClutchRelease, 50f, 80f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Zoom/Acceleration Default"), m_AccelerationCameraZoomDefault, 0f, 5f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Zoom/Acceleration max"), m_AccelerationCameraZoomMax, 0f, 5f);

            // In milliseconds, like the fov rise time: half a second to three seconds.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Zoom/Acceleration Rise Time"), m_AccelerationCameraZoomRiseTime, 500f, 3000f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/min Speed KPH"), m_CameraShakeMinSpeedKPH, 0f, 100f);

            // Collision speeds are in kilometres per hour. Min speeds go up to 30 and max speeds
            // up to 60.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/min Car Collision Speed KPH"), m_CameraShakeMinCarCollisionSpeedKPH, 0f, 30f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/max Car Collision Speed KPH"), m_CameraShakeMaxCarCollisionSpeedKPH, 0f, 60f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/min Wall Collision Speed KPH"), m_CameraShakeMinWallCollisionSpeedKPH, 0f, 30f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/max Wall Collision Speed KPH"), m_CameraShakeMaxWallCollisionSpeedKPH, 0f, 60f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/max Collision Strength"), m_CameraShakeCollisionStrength, 0f, 40f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/Length"), m_CameraShakeLength, 0f, 10f);

            // Both shake strengths run from 0 to 1, while both lengths run from 0 to 3 seconds.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/Nitro Strength"), m_CameraShakeNitroStrength, 0.0f, 1.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/Nitro Length"), m_CameraShakeNitroLength, 0f, 3f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/Overdrive Strength"), m_CameraShakeOverdriveStrength, 0.0f, 1.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/Overdrive Length"), m_CameraShakeOverdriveLength, 0f, 3f);
        }

        void AddMainMenuItemsToDebugMenu(string name) {
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Main Menu/Road Speed"), m_MainMenuRoadSpeed, 0f, 100f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Main Menu/Animation Speed Scale"), m_MainMenuAnimationSpeedScale, 1f, 1000f);
        }

        void AddPopupTipItemsToDebugMenu(string name) {
            // The 0 to 255 range is the span of an 8-bit alpha value.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Popup Tips/Screen Dim Alpha"), m_PopupTipScreenDimAlpha, 0f, 255f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Popup Tips/Display Time"), m_PopupTipDisplayTime, 0.5f, 5f);
        }

        /// <summary>
        /// The collection is taken by ref, so its fields are read from the caller's storage rather
        /// than from a copy.
        /// </summary>
        void AddDamageAmountCollectionToDebugMenu(string rootName, string name, ref sydaro.car.DamageAmountCollection damageAmountCollection) {
            // This name is combined once and used as the parent path for all six entries below.
            string fullName = general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(rootName, name);

            // Registers three strength and damage pairs, for min, mid and max, all within 0 to 50.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(fullName,
                "min Strength"), damageAmountCollection.m_MinCollisionStrength, 0f, 50f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(fullName,
                "min Damage"), damageAmountCollection.m_MinDamage, 0f, 50f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(fullName,
                "Mid Strength"), damageAmountCollection.m_MidCollisionStrength, 0f, 50f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(fullName,
                "Mid Damage"), damageAmountCollection.m_MidDamage, 0f, 50f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(fullName,
                "max Strength"), damageAmountCollection.m_MaxCollisionStrength, 0f, 50f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(fullName,
                "max Damage"), damageAmountCollection.m_MaxDamage, 0f, 50f);
        }

        private void AddMultiplayerItemsToDebugMenu(string name) {
            // The bounty is an int, so integer bounds are passed instead of floats.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Win Bounty"), m_MultiplayerWinBounty, 0, 100000);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Cop Health"), m_MultiplayerCopHealth, 0f, 1000f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Racer Health"), m_MultiplayerRacerHealth, 0f, 1000f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Escape Distance"), m_MultiplayerDistance, 0f, 500f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Win Timer"), m_MultiplayerWinTimer, 0f, 120f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Catch Racer Distance"), m_MultiplayerCatchRacerDistanceThreshold, 0f, 500f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Catch Racer Speed"), m_MultiplayerCatchRacerSpeedThreshold, 0f, 200f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Catch Racer Timer"), m_MultiplayerCatchRacerCatchTimeSeconds, 0f, 300f);

            // Both cop scales stay between 0.2 and 2 in the menu.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Cop Acceleration Scale"), m_MultiplayerCopAccelerationScale, 0.2f, 2f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Cop Speed Scale"), m_MultiplayerCopSpeedScale, 0.2f, 2f);
        }

        private void AddQuickRaceItemsToDebugMenu(string name) {
            // The three placings take integer bounds from 0 to 100000.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "QuickRace/Win Bounty 1st"), m_QuickRaceWinBounty1st, 0, 100000);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "QuickRace/Win Bounty 2nd"), m_QuickRaceWinBounty2nd, 0, 100000);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "QuickRace/Win Bounty 3rd"), m_QuickRaceWinBounty3rd, 0, 100000);
        }

        private void AddPostRaceItemsToDebugMenu(string name) {
            // Each count speed can be set from 0 to 4000.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Post-race/Rating bounty count speed"), m_RatingBountyCountSpeed, 0f, 4000f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Post-race/Action bounty count speed"), m_ActionBountyCountSpeed, 0f, 4000f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Post-race/Achievement bounty count speed"), m_AchievementBountyCountSpeed, 0f, 4000f);
        }

        private void AddMultiplayerPowerupItemsToDebugMenu(string name) {
            // Each multiplayer powerup registers its charge-up first and then its cooldown. Both
            // take a range of 0.1 to 100.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/Overdrive ChargeUp"), m_OverdriveMultiplayerChargeUpTime, 0.1f, 100.0f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/Overdrive CoolDown"), m_OverdriveMultiplayerCoolDownTime, 0.1f, 100.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/OilSlick ChargeUp"), m_OilSlickMultiplayerChargeUpTime, 0.1f, 100.0f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/OilSlick CoolDown"), m_OilSlickMultiplayerCoolDownTime, 0.1f, 100.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/Jammer ChargeUp"), m_JammerMultiplayerChargeUpTime, 0.1f, 100.0f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/Jammer CoolDown"), m_JammerMultiplayerCoolDownTime, 0.1f, 100.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/Roadblock ChargeUp"), m_RoadblockMultiplayerChargeUpTime, 0.1f, 100.0f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/Roadblock CoolDown"), m_RoadblockMultiplayerCoolDownTime, 0.1f, 100.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/SpikeStrip ChargeUp"), m_SpikeStripMultiplayerChargeUpTime, 0.1f, 100.0f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/SpikeStrip CoolDown"), m_SpikeStripMultiplayerCoolDownTime, 0.1f, 100.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/EMP ChargeUp"), m_EMPMultiplayerChargeUpTime, 0.1f, 100.0f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/EMP CoolDown"), m_EMPMultiplayerCoolDownTime, 0.1f, 100.0f);
        }
    }

}
