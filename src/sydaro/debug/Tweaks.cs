/*
 * Holds the game's tuning values as private fields of one statically created Tweaks object and
 * registers debug-menu entries that read and change them while the game runs. Each
 * Add...ToDebugMenu method takes a root menu name and joins it with a slash-separated path through
 * CombineDebugMenuItemNames. It then hands DebugMenu.Add a getter lambda, a setter lambda and, for
 * numeric entries, a lower and an upper limit. Most lambdas call GetInstance() every time they
 * run, so they act on whatever instance that call gives back at that moment and keep no reference
 * to the object that registered them. The damage-collection method differs: its lambdas capture a
 * collection passed in by the caller.
 */
using System;
using System.Linq;
using cynovik.debug;

namespace sydaro.debug {
    // game variables that can be tweaked in realtime, via code or the debug menu.
    public partial class Tweaks {
        /// <summary>
        /// A static field initialiser creates this object, so one Tweaks instance exists as soon as
        /// the type is first used. The field is internal and not readonly, so code elsewhere in the
        /// same assembly can assign it.
        /// </summary>
        internal static Tweaks s_TweaksInstance = new Tweaks();

        // camera near background properties
        float m_CameraNearClipDistance = 0.05f; // metres

        // camera far background properties
        float m_CameraFarClipDistance = 500.0f; // metres

        // reverse camera (when player query/queries doing a reverse)
        float m_StartReverseCamSpeed = 1.0f; // metres per second (when do you start moving towards the default chase cam position)
        /// <summary>
        /// The reverse camera uses three values: a 1 m/s start speed, a 0.5 s delay and a 2 m/s end
        /// speed. The menu gives both speeds limits of 0.01 to 50 m/s and gives the delay limits of
        /// 0.01 to 10 s.
        /// </summary>
        float m_StartReverseCamDelay = 0.5f; // seconds (delay time after doing a reverse, before we start moving the camera position)
        float m_EndReverseCamSpeed = 2.0f; // metres per second (when do you finish moving towards the default chase cam position)

        // chase camera
        float m_CameraHeightAboveTrack = 0.55f; // metres
        /// <summary>
        /// This yaw speed has no unit in the code. It is edited under Camera/Chase with limits of
        /// 0.01 to 10, while the 0.55 m height above the track above it gets limits of 0.01 to 5 m.
        /// </summary>
        float m_ChaseCameraYawSpeed = 1.25f;

        // camera fov on acceleration
        float m_CameraFovDefault = 70.0f; // degrees
        /// <summary>
        /// All FOV fields are in degrees. The 70-degree default gets menu limits of 45 to 80, which
        /// is narrower than the 1 to 100 limits given to the max and min entries.
        /// </summary>
        float m_CameraFovMax = 60.0f; // degrees
        float m_CameraFovMin = 90.0f; // degrees

        // camera zoom on acceleration
        float m_AccelerationCameraZoomDefault = 0f; // metres
        /// <summary>
        /// Both zoom distances start at 0 metres, and the menu gives each of them limits of 0 to 5
        /// m.
        /// </summary>
        float m_AccelerationCameraZoomMax = 0f; // metres
        /// <summary>
        /// Rise times are in milliseconds, so the 1000 ms default is one second. The menu limits of
        /// 500 to 3000 ms cover half a second to three seconds.
        /// </summary>
        float m_AccelerationCameraZoomRiseTime = 1000f; // millisecs
        /// <summary>
        /// The nitro FOV rise time sits with the zoom values here, but in the menu it appears as
        /// Camera/Fov/Rise Time with the same 500 to 3000 ms limits.
        /// </summary>
        float m_NitroCameraFOVRiseTime = 1000f; // millisecs

        // camera fov while in nitro
        float m_CameraFovMaxNitro = 60.0f; // degrees
        /// <summary>
        /// The nitro FOV entries get narrower limits than the normal FOV ones: 45 to 60 degrees for
        /// the max entry and 60 to 80 for the min entry. The max field's 60-degree default sits at
        /// the top of its range.
        /// </summary>
        float m_CameraFovMinNitro = 90.0f; // degrees

        // camera fov while clutch kicking
        float m_CameraFovClutchPush = 60.0f; // degrees
        /// <summary>
        /// Both clutch FOV values start at 60 degrees, and the menu gives each of them limits of 50
        /// to 80 degrees.
        /// </summary>
        float m_CameraFovClutchRelease = 60.0f; // degrees

        // camera shake on speed
        float m_CameraShakeMinSpeedKPH = 30.0f;

        // camera shake on car collision
        float m_CameraShakeMinCarCollisionSpeedKPH = 5.0f; // speed impact velocity when camera shake starts
        /// <summary>
        /// The car-collision pair and the wall-collision pair each mark an impact speed band in
        /// KPH, 5 to 40 by default. In the menu, each min entry has limits of 0 to 30 KPH and each
        /// max entry has limits of 0 to 60 KPH.
        /// </summary>
        float m_CameraShakeMaxCarCollisionSpeedKPH = 40.0f; // speed impact velocity when camera shake ends
        float m_CameraShakeMinWallCollisionSpeedKPH = 5.0f; // speed impact velocity when camera shake starts
        float m_CameraShakeMaxWallCollisionSpeedKPH = 40.0f; // speed impact velocity when camera shake ends
        /// <summary>
        /// This collision shake scale starts at 20, and its menu entry, Camera/Shake/max Collision
        /// Strength, takes values from 0 to 40.
        /// </summary>
        float m_CameraShakeCollisionStrength = 20.0f; // strength scale when hitting maximum speed
        /// <summary>
        /// Shake lengths are in seconds. The collision shake length gets menu limits of 0 to 10 s,
        /// while the nitro and overdrive lengths are limited to 0 to 3 s.
        /// </summary>
        float m_CameraShakeLength = 0.6f; // seconds

        // camera shake on nitro
        float m_CameraShakeNitroStrength = 0.2f; // strength scale when hitting maximum speed
        /// <summary>
        /// The nitro shake uses a strength of 0.2, with menu limits of 0 to 1, and a length of 0.6
        /// s, the same as the collision shake length.
        /// </summary>
        float m_CameraShakeNitroLength = 0.6f; // seconds

        // camera shake when overdriving
        float m_CameraShakeOverdriveStrength = 0.15f; // strength scale when hitting maximum speed
        /// <summary>
        /// The overdrive shake is weaker but longer than the nitro shake: strength 0.15 against
        /// 0.2, and length 1.5 s against 0.6 s. Its strength also has menu limits of 0 to 1.
        /// </summary>
        float m_CameraShakeOverdriveLength = 1.5f; // seconds

        // powerup tweaks - multiplayer is slightly different from single player
        // cooldown time = time between use
        // charge up = time until the powerup is activated
        float m_JammerMultiplayerCoolDownTime = 30f;
        /// <summary>
        /// The jammer and roadblock both charge up in 2.5, the EMP and spike strip in 1, and all
        /// four cool down in 30. Every powerup timing entry in the menu uses limits of 0.1 to 100.
        /// </summary>
        float m_JammerMultiplayerChargeUpTime = 2.5f;
        float m_EMPMultiplayerCoolDownTime = 30f;
        float m_EMPMultiplayerChargeUpTime = 1f;
        float m_RoadblockMultiplayerCoolDownTime = 30f;
        float m_RoadblockMultiplayerChargeUpTime = 2.5f;
        float m_SpikeStripMultiplayerCoolDownTime = 30f;
        float m_SpikeStripMultiplayerChargeUpTime = 1f;
        /// <summary>
        /// This braking speed in KPH sits among the powerup values, but the menu shows it as
        /// Nitro/min Speed While Braking, with limits of 0 to 400. The nitro method registers it
        /// next to the matching overdrive value.
        /// </summary>
        float m_NitroBrakingMinSpeedKPH = 80f;

        // powerup tweaks - overdrive
        float m_OverdriveMultiplayerCoolDownTime = 30f;
        /// <summary>
        /// Overdrive charges up in 2 and cools down in 30. Both appear under PowerUps/Multiplayer
        /// with the shared 0.1 to 100 limits.
        /// </summary>
        float m_OverdriveMultiplayerChargeUpTime = 2f;
        /// <summary>
        /// This value matches the nitro braking speed of 80 KPH. It is added in the nitro method
        /// but under its own Overdrive path, with limits of 0 to 400.
        /// </summary>
        float m_OverdriveBrakingMinSpeedKPH = 80f;

        // powerup tweaks - oil slick
        float m_OilSlickMultiplayerCoolDownTime = 0.25f;
        /// <summary>
        /// The oil slick timings are the shortest in the powerup group, with a 0.25 cool-down and a
        /// 0 charge-up. They are registered second, right after the overdrive pair.
        /// </summary>
        float m_OilSlickMultiplayerChargeUpTime = 0f;

        // end event stuff
        float m_InterceptorDistance = 100f;
        /// <summary>
        /// Interceptor end-event values: a win distance of 100 with menu limits of 0 to 500, and a
        /// win timer of 4 with limits of 0.1 to 120.
        /// </summary>
        float m_InterceptorWinTimer = 4f;
        /// <summary>
        /// Health starts differently for each role, 250 for the cop and 80 for the racer, and both
        /// entries get menu limits of 10 to 1000.
        /// </summary>
        float m_InterceptorCopHealth = 250f;
        float m_InterceptorRacerHealth = 80f;
        /// <summary>
        /// The three catch thresholds start at 0 and are edited under Interceptor/Racer Catch.
        /// Their limits are 0 to 500 for distance, 0 to 200 for racer speed and 0 to 300 for the
        /// timer in seconds.
        /// </summary>
        float m_InterceptorCatchRacerDistanceThreshold = 0f;
        float m_InterceptorCatchRacerSpeedThreshold = 0f;
        float m_InterceptorCatchRacerCatchTimeSeconds = 0f;
        /// <summary>
        /// This value is edited as Interceptor/Crash Timer Speedup, starts at 1 and has menu limits
        /// of 0 to 10.
        /// </summary>
        float m_InterceptorCrashSpeedupTimer = 1f;

        // view collision wireframe
        bool m_RenderCollisionDebugInfo = false;

        // angular wall collision
        bool m_UseAngularWallCollisionResponse = true;
        /// <summary>
        /// The damping factor belongs with the angular wall response toggle above. It starts at
        /// 0.85 and is treated as a 0 to 1 factor in the menu.
        /// </summary>
        float m_AngularWallCollisionResponseDamping = 0.85f;
        /// <summary>
        /// The AI grip loss uses a scale of 0.5, with menu limits of 0 to 1, and a time of 0.25,
        /// with limits of 0 to 10.
        /// </summary>
        float m_AiCollisionGripLossScale = 0.5f;
        float m_AiCollisionGripLossTime = 0.25f;

        // track collidable tweaks
        float m_TrackCollidableMinLaunchSpeed = 3.0f; // metres / second
        /// <summary>
        /// Track collidable launch speeds, in m/s, run from a min of 3 to a max of 5, and both
        /// entries get menu limits of 0 to 10.
        /// </summary>
        float m_TrackCollidableMaxLaunchSpeed = 5.0f; // metres / second
        /// <summary>
        /// The max collision strength starts at 8 and has menu limits of 0.1 to 10.
        /// </summary>
        float m_TrackCollidableMaxCollisionStrength = 8.0f; // metres / second
        /// <summary>
        /// Restitution starts at 0.5 and has menu limits of 0 to 1.
        /// </summary>
        float m_TrackCollidableRestitution = 0.5f; // restitution
        /// <summary>
        /// The yaw cap is in radians per second, and 8.8 rad/s is about 1.4 turns per second (8.8 /
        /// 2π ≈ 1.40). Both the yaw cap and the roll/pitch cap get menu limits of 0 to 15.
        /// </summary>
        float m_TrackCollidableMaxYawSpeed = 8.8f; // radians / second
        /// <summary>
        /// The 5.6 rad/s roll/pitch cap works out to about 0.89 turns per second (5.6 / 2π ≈ 0.89),
        /// which is lower than the yaw cap.
        /// </summary>
        float m_TrackCollidableMaxRollPitchSpeed = 5.6f; // radians / second

        // traffic energy loss
        float m_TrafficCollisionMinEnergyLoss = 25f; // metres / second
        /// <summary>
        /// Traffic energy loss is set as two points: a loss of 25 at speed 25 and a loss of 35 at
        /// speed 100, all marked as m/s. The menu limits are 0 to 40 for both min values, 0 to 60
        /// for the max loss and 0 to 125 for the max loss speed.
        /// </summary>
        float m_TrafficCollisionMinEnergyLossSpeed = 25f; // metres / second
        float m_TrafficCollisionMaxEnergyLoss = 35f; // metres / second
        float m_TrafficCollisionMaxEnergyLossSpeed = 100f; // metres / second

        // nitro settings
        float m_NitroChargeTimeCop = 10.0f;
        /// <summary>
        /// Nitro charge and discharge times are set separately for cop and racer. All four start at
        /// 10 and share menu limits of 0.1 to 60.
        /// </summary>
        float m_NitroChargeTimeRacer = 10.0f;
        float m_NitroDischargeTimeCop = 10.0f;
        float m_NitroDischargeTimeRacer = 10.0f;

        float m_NitroInitialSpeedScaleCop = 1.0f;
        /// <summary>
        /// The initial nitro scales give the racer more than the cop: speed 1.25 against 1.0 and
        /// acceleration 1.75 against 1.25. Every nitro scale uses menu limits of 0.1 to 10.
        /// </summary>
        float m_NitroInitialSpeedScaleRacer = 1.25f;
        float m_NitroInitialAccelerationScaleCop = 1.25f;
        float m_NitroInitialAccelerationScaleRacer = 1.75f;

        /// <summary>
        /// The final scales turn the speed order around against acceleration. Speed rises to 1.25
        /// for the cop and 1.5 for the racer, while acceleration falls to 1.0 and 1.25.
        /// </summary>
        float m_NitroFinalSpeedScaleCop = 1.25f;
        float m_NitroFinalSpeedScaleRacer = 1.5f;
        float m_NitroFinalAccelerationScaleCop = 1.0f;
        float m_NitroFinalAccelerationScaleRacer = 1.25f;

        /// <summary>
        /// Nitro pitch damping starts at 0.85 and is edited under Nitro with limits of 0 to 1.
        /// </summary>
        float m_NitroPitchDamping = 0.85f;

        /// <summary>
        /// Main menu values: a road speed of 35 with limits of 0 to 100, and an animation speed
        /// scale of 235 with limits of 1 to 1000.
        /// </summary>
        float m_MainMenuRoadSpeed = 35f;
        float m_MainMenuAnimationSpeedScale = 235f;

        // popup tips
        float m_PopupTipScreenDimAlpha = 150f;
        /// <summary>
        /// The dim alpha of 150 on the 0 to 255 scale the menu offers is about 59 percent (150 /
        /// 255 ≈ 0.59). The display time starts at 2 with limits of 0.5 to 5.
        /// </summary>
        float m_PopupTipDisplayTime = 2f;

        /// <summary>
        /// The local player car's drift speed factors start at 0 and 1, which are also the menu
        /// limits for both entries.
        /// </summary>
        float m_LocalPlayerCarMinDriftSpeedFactor = 0.0f;
        float m_LocalPlayerCarMaxDriftSpeedFactor = 1f;

        // shadows
        bool m_ShadowShowLines = false;
        /// <summary>
        /// The shadow search depth starts at 5 with menu limits of 1 to 20. The show-lines bool
        /// above is the only shadow toggle.
        /// </summary>
        float m_ShadowLinearSearchDepth = 5f;

        // UV offset steps
        float m_ShadowLinearSearchIterations = 5f;
        /// <summary>
        /// These iteration counts are floats, so they go through the float getter and setter. Both
        /// start at 5; the linear count gets limits of 1 to 20 and the binary count gets -1 to 20.
        /// </summary>
        float m_ShadowBinarySearchIterations = 5f;

        /// <summary>
        /// The flipped damage rate starts at 1.0 and is edited with the Interceptor entries, with
        /// limits of 0 to 1.
        /// </summary>
        float m_FlippedDamagePercentPerSecond = 1.0f;

        // MP 'play now' settings
        int m_MultiplayerWinBounty = 10000;
        /// <summary>
        /// The cop and racer health both start at 40 and have menu limits of 0 to 1000. The win
        /// bounty above is an int, so its entry uses the int getter and setter, with limits of 0 to
        /// 100000.
        /// </summary>
        float m_MultiplayerCopHealth = 40f;
        float m_MultiplayerRacerHealth = 40f;
        /// <summary>
        /// In the menu this distance is labelled Multiplayer/Escape Distance, with limits of 0 to
        /// 500.
        /// </summary>
        float m_MultiplayerDistance = 100f; // metres
        /// <summary>
        /// The 6 s win timer has menu limits of 0 to 120 s.
        /// </summary>
        float m_MultiplayerWinTimer = 6f; // seconds
        /// <summary>
        /// The multiplayer catch thresholds start at 0. Their menu limits match the Interceptor
        /// ones: 0 to 500 for distance, 0 to 200 for speed and 0 to 300 for the timer.
        /// </summary>
        float m_MultiplayerCatchRacerDistanceThreshold = 0f;
        float m_MultiplayerCatchRacerSpeedThreshold = 0f;
        float m_MultiplayerCatchRacerCatchTimeSeconds = 0f;

        /// <summary>
        /// The cop acceleration and speed scales both start at 1, and each has menu limits of 0.2
        /// to 2.
        /// </summary>
        float m_MultiplayerCopAccelerationScale = 1f;
        float m_MultiplayerCopSpeedScale = 1f;

        // race results page tweaks
        int m_QuickRaceWinBounty1st = 1500;
        /// <summary>
        /// The quick-race bounties go down by place (1500, 500 and 250) and are ints. Each is
        /// edited through the int getter and setter with limits of 0 to 100000.
        /// </summary>
        int m_QuickRaceWinBounty2nd = 500;
        int m_QuickRaceWinBounty3rd = 250;

        /// <summary>
        /// The count speeds are floats even though the bounties they relate to are ints. All three
        /// start at 2000 and have menu limits of 0 to 4000.
        /// </summary>
        float m_RatingBountyCountSpeed = 2000;
        float m_ActionBountyCountSpeed = 2000;
        float m_AchievementBountyCountSpeed = 2000;

        // adds tweaks to the debug menu
        private void AddInterceptorItemsToDebugMenu(string name) {
            // Registers the Interceptor entries under the given root. Each getter and setter
            // lambda calls GetInstance() when the menu runs it, so no entry is tied to the object
            // that called this method.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Interceptor/Win Distance"), new FloatGetterFunction(() => GetInstance().m_InterceptorDistance), new FloatSetterFunction(v => GetInstance().m_InterceptorDistance = v), 0.0f, 500.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Interceptor/Win Timer"), new FloatGetterFunction(() => GetInstance().m_InterceptorWinTimer), new FloatSetterFunction(v => GetInstance().m_InterceptorWinTimer = v), 0.1f, 120.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Interceptor/Cop Health"), new FloatGetterFunction(() => GetInstance().m_InterceptorCopHealth), new FloatSetterFunction(v => GetInstance().m_InterceptorCopHealth = v), 10.0f, 1000.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Interceptor/Racer Health"), new FloatGetterFunction(() => GetInstance().m_InterceptorRacerHealth), new FloatSetterFunction(v => GetInstance().m_InterceptorRacerHealth = v), 10.0f, 1000.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Interceptor/Racer Catch/max Distance"), new FloatGetterFunction(() => GetInstance().m_InterceptorCatchRacerDistanceThreshold), new FloatSetterFunction(v => GetInstance().m_InterceptorCatchRacerDistanceThreshold = v), 0.0f, 500.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Interceptor/Racer Catch/max Racer Speed"), new FloatGetterFunction(() => GetInstance().m_InterceptorCatchRacerSpeedThreshold), new FloatSetterFunction(v => GetInstance().m_InterceptorCatchRacerSpeedThreshold = v), 0.0f, 200.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Interceptor/Racer Catch/Timer Seconds"), new FloatGetterFunction(() => GetInstance().m_InterceptorCatchRacerCatchTimeSeconds), new FloatSetterFunction(v => GetInstance().m_InterceptorCatchRacerCatchTimeSeconds = v), 0.0f, 300.0f);

            // The flipped damage rate is registered here with the Interceptor entries rather than
            // with the collision ones, using limits of 0 to 1.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Interceptor/Flipped Damage Per Second"), new FloatGetterFunction(() => GetInstance().m_FlippedDamagePercentPerSecond), new FloatSetterFunction(v => GetInstance().m_FlippedDamagePercentPerSecond = v), 0.0f, 1.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Interceptor/Crash Timer Speedup"), new FloatGetterFunction(() => GetInstance().m_InterceptorCrashSpeedupTimer), new FloatSetterFunction(v => GetInstance().m_InterceptorCrashSpeedupTimer = v), 0.0f, 10.0f);
        }

        /// <summary>
        /// Registers the collision entries under the given root. The first two are bool toggles,
        /// which get only a getter and a setter with no limits. They are followed by float entries
        /// for wall damping, AI grip loss, track collidables and traffic energy loss, each with its
        /// own lower and upper limit.
        /// </summary>
        private void AddCollisionItemsToDebugMenu(string name) {
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, 
                "Collisions/Render Collision Info"), new BoolGetterFunction(() => GetInstance().m_RenderCollisionDebugInfo), new BoolSetterFunction(v => GetInstance().m_RenderCollisionDebugInfo = v));

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, 
                "Collisions/Use Angular Wall Collision Response"), new BoolGetterFunction(() => GetInstance().m_UseAngularWallCollisionResponse), new BoolSetterFunction(v => GetInstance().m_UseAngularWallCollisionResponse = v));

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Angular Wall Collision Response Damping"), new FloatGetterFunction(() => GetInstance().m_AngularWallCollisionResponseDamping), new FloatSetterFunction(v => GetInstance().m_AngularWallCollisionResponseDamping = v), 0.0f, 1.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, 
                "Collisions/AI Collision Grip Loss Scale"), new FloatGetterFunction(() => GetInstance().m_AiCollisionGripLossScale), new FloatSetterFunction(v => GetInstance().m_AiCollisionGripLossScale = v), 0.0f, 1.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, 
                "Collisions/AI Collision Grip Loss Time"), new FloatGetterFunction(() => GetInstance().m_AiCollisionGripLossTime), new FloatSetterFunction(v => GetInstance().m_AiCollisionGripLossTime = v), 0.0f, 10.0f);
            
            // The track collidable entries sit one level deeper, under Collisions/Track
            // Collidables, so they form their own submenu once CombineDebugMenuItemNames joins
            // them to the root.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Track Collidables/min Launch Speed"), new FloatGetterFunction(() => GetInstance().m_TrackCollidableMinLaunchSpeed), new FloatSetterFunction(v => GetInstance().m_TrackCollidableMinLaunchSpeed = v), 0.0f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Track Collidables/max Launch Speed"), new FloatGetterFunction(() => GetInstance().m_TrackCollidableMaxLaunchSpeed), new FloatSetterFunction(v => GetInstance().m_TrackCollidableMaxLaunchSpeed = v), 0.0f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Track Collidables/max Collision Strength"), new FloatGetterFunction(() => GetInstance().m_TrackCollidableMaxCollisionStrength), new FloatSetterFunction(v => GetInstance().m_TrackCollidableMaxCollisionStrength = v), 0.1f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Track Collidables/Restitution"), new FloatGetterFunction(() => GetInstance().m_TrackCollidableRestitution), new FloatSetterFunction(v => GetInstance().m_TrackCollidableRestitution = v), 0.0f, 1.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Track Collidables/Restitution"), new FloatGetterFunction(() => GetInstance().m_TrackCollidableRestitution), new FloatSetterFunction(v => GetInstance().m_TrackCollidableRestitution = v), 0.0f, 1.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Track Collidables/max Yaw Speed"), new FloatGetterFunction(() => GetInstance().m_TrackCollidableMaxYawSpeed), new FloatSetterFunction(v => GetInstance().m_TrackCollidableMaxYawSpeed = v), 0.0f, 15.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Track Collidables/max Pitch/Roll Speed"), new FloatGetterFunction(() => GetInstance().m_TrackCollidableMaxRollPitchSpeed), new FloatSetterFunction(v => GetInstance().m_TrackCollidableMaxRollPitchSpeed = v), 0.0f, 15.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Angular Wall Collision Response Damping"), new FloatGetterFunction(() => GetInstance().m_AngularWallCollisionResponseDamping), new FloatSetterFunction(v => GetInstance().m_AngularWallCollisionResponseDamping = v), 0.0f, 1.0f);


            // The traffic loss entries close the list. Their upper limits of 40, 40, 60 and 125
            // sit above the defaults of 25, 25, 35 and 100.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Traffic min Energy Loss"), new FloatGetterFunction(() => GetInstance().m_TrafficCollisionMinEnergyLoss), new FloatSetterFunction(v => GetInstance().m_TrafficCollisionMinEnergyLoss = v), 0.0f, 40.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Traffic min Energy Loss Speed"), new FloatGetterFunction(() => GetInstance().m_TrafficCollisionMinEnergyLossSpeed), new FloatSetterFunction(v => GetInstance().m_TrafficCollisionMinEnergyLossSpeed = v), 0.0f, 40.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Traffic max Energy Loss"), new FloatGetterFunction(() => GetInstance().m_TrafficCollisionMaxEnergyLoss), new FloatSetterFunction(v => GetInstance().m_TrafficCollisionMaxEnergyLoss = v), 0.0f, 60.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Collisions/Traffic max Energy Loss Speed"), new FloatGetterFunction(() => GetInstance().m_TrafficCollisionMaxEnergyLossSpeed), new FloatSetterFunction(v => GetInstance().m_TrafficCollisionMaxEnergyLossSpeed = v), 0.0f, 125.0f);
        }

        /// <summary>
        /// Registers the nitro charge, discharge, speed-scale and acceleration-scale entries for
        /// cop and racer, plus the nitro pitch damping. It also adds both braking minimum speeds,
        /// including the overdrive one, which is filed under an Overdrive path rather than Nitro.
        /// </summary>
        private void AddNitroItemsToDebugMenu(string name) {
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Charge Time Cop"), new FloatGetterFunction(() => GetInstance().m_NitroChargeTimeCop), new FloatSetterFunction(v => GetInstance().m_NitroChargeTimeCop = v), 0.1f, 60.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Charge Time Racer"), new FloatGetterFunction(() => GetInstance().m_NitroChargeTimeRacer), new FloatSetterFunction(v => GetInstance().m_NitroChargeTimeRacer = v), 0.1f, 60.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Discharge Time Cop"), new FloatGetterFunction(() => GetInstance().m_NitroDischargeTimeCop), new FloatSetterFunction(v => GetInstance().m_NitroDischargeTimeCop = v), 0.1f, 60.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Discharge Time Racer"), new FloatGetterFunction(() => GetInstance().m_NitroDischargeTimeRacer), new FloatSetterFunction(v => GetInstance().m_NitroDischargeTimeRacer = v), 0.1f, 60.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Initial Speed Scale Cop"), new FloatGetterFunction(() => GetInstance().m_NitroInitialSpeedScaleCop), new FloatSetterFunction(v => GetInstance().m_NitroInitialSpeedScaleCop = v), 0.1f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Initial Speed Scale Racer"), new FloatGetterFunction(() => GetInstance().m_NitroInitialSpeedScaleRacer), new FloatSetterFunction(v => GetInstance().m_NitroInitialSpeedScaleRacer = v), 0.1f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Initial Acceleration Scale Cop"), new FloatGetterFunction(() => GetInstance().m_NitroInitialAccelerationScaleCop), new FloatSetterFunction(v => GetInstance().m_NitroInitialAccelerationScaleCop = v), 0.1f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Initial Acceleration Scale Racer"), new FloatGetterFunction(() => GetInstance().m_NitroInitialAccelerationScaleRacer), new FloatSetterFunction(v => GetInstance().m_NitroInitialAccelerationScaleRacer = v), 0.1f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Final Speed Scale Cop"), new FloatGetterFunction(() => GetInstance().m_NitroFinalSpeedScaleCop), new FloatSetterFunction(v => GetInstance().m_NitroFinalSpeedScaleCop = v), 0.1f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Final Speed Scale Racer"), new FloatGetterFunction(() => GetInstance().m_NitroFinalSpeedScaleRacer), new FloatSetterFunction(v => GetInstance().m_NitroFinalSpeedScaleRacer = v), 0.1f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Final Acceleration Scale Cop"), new FloatGetterFunction(() => GetInstance().m_NitroFinalAccelerationScaleCop), new FloatSetterFunction(v => GetInstance().m_NitroFinalAccelerationScaleCop = v), 0.1f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Final Acceleration Scale Racer"), new FloatGetterFunction(() => GetInstance().m_NitroFinalAccelerationScaleRacer), new FloatSetterFunction(v => GetInstance().m_NitroFinalAccelerationScaleRacer = v), 0.1f, 10.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/min Speed While Braking"), new FloatGetterFunction(() => GetInstance().m_NitroBrakingMinSpeedKPH), new FloatSetterFunction(v => GetInstance().m_NitroBrakingMinSpeedKPH = v), 0.0f, 400f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Overdrive/min Speed While Braking"), new FloatGetterFunction(() => GetInstance().m_OverdriveBrakingMinSpeedKPH), new FloatSetterFunction(v => GetInstance().m_OverdriveBrakingMinSpeedKPH = v), 0.0f, 400f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Nitro/Pitch Damping"), new FloatGetterFunction(() => GetInstance().m_NitroPitchDamping), new FloatSetterFunction(v => GetInstance().m_NitroPitchDamping = v), 0.0f, 1.0f);
        }

        /// <summary>
        /// Registers the two local player car drift speed factors, each limited to 0 to 1.
        /// </summary>
        private void AddLocalPlayerCarItemsToDebugMenu(string name) {
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Local Player Car/min Drift Speed"), new FloatGetterFunction(() => GetInstance().m_LocalPlayerCarMinDriftSpeedFactor), new FloatSetterFunction(v => GetInstance().m_LocalPlayerCarMinDriftSpeedFactor = v), 0.0f, 1.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Local Player Car/max Drift Speed"), new FloatGetterFunction(() => GetInstance().m_LocalPlayerCarMaxDriftSpeedFactor), new FloatSetterFunction(v => GetInstance().m_LocalPlayerCarMaxDriftSpeedFactor = v), 0.0f, 1.0f);
        }

        /// <summary>
        /// This method has no access modifier, so in C# it is private like the others. It registers
        /// one bool entry and three float entries under Shadow.
        /// </summary>
        void AddShadowItemsToDebugMenu(string name) {
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Shadow/Show Lines"), new BoolGetterFunction(() => GetInstance().m_ShadowShowLines), new BoolSetterFunction(v => GetInstance().m_ShadowShowLines = v));
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Shadow/Linear Search Depth"), new FloatGetterFunction(() => GetInstance().m_ShadowLinearSearchDepth), new FloatSetterFunction(v => GetInstance().m_ShadowLinearSearchDepth = v), 1f, 20f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Shadow/Linear Search Iterations"), new FloatGetterFunction(() => GetInstance().m_ShadowLinearSearchIterations), new FloatSetterFunction(v => GetInstance().m_ShadowLinearSearchIterations = v), 1f, 20f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Shadow/Binary Search Iterations"), new FloatGetterFunction(() => GetInstance().m_ShadowBinarySearchIterations), new FloatSetterFunction(v => GetInstance().m_ShadowBinarySearchIterations = v), -1f, 20f);
        }

        /// <summary>
        /// Registers the camera entries in this order: clip distances, reverse-camera timing, chase
        /// height and yaw, FOV, zoom, and shake. Every entry is a float with its own limits, and
        /// every lambda reaches its field through GetInstance().
        /// </summary>
        private void AddCameraItemsToDebugMenu(string name) {
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Near Clip Distance"), new FloatGetterFunction(() => GetInstance().m_CameraNearClipDistance), new FloatSetterFunction(v => GetInstance().m_CameraNearClipDistance = v), 0.01f, 1f);

            // The far clip limits of 1 to 10000 m are wide compared with the near clip's 0.01 to 1
            // m, and the defaults are 500 m and 0.05 m.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Far Clip Distance"), new FloatGetterFunction(() => GetInstance().m_CameraFarClipDistance), new FloatSetterFunction(v => GetInstance().m_CameraFarClipDistance = v), 1f, 10000f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Start Reverse Cam Speed (metres per second)"), new FloatGetterFunction(() => GetInstance().m_StartReverseCamSpeed), new FloatSetterFunction(v => GetInstance().m_StartReverseCamSpeed = v), 0.01f, 50f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Start Reverse Cam Delay (seconds)"), new FloatGetterFunction(() => GetInstance().m_StartReverseCamDelay), new FloatSetterFunction(v => GetInstance().m_StartReverseCamDelay = v), 0.01f, 10f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/End Reverse Cam Speed (metres per second)"), new FloatGetterFunction(() => GetInstance().m_EndReverseCamSpeed), new FloatSetterFunction(v => GetInstance().m_EndReverseCamSpeed = v), 0.01f, 50f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Height Above Track"), new FloatGetterFunction(() => GetInstance().m_CameraHeightAboveTrack), new FloatSetterFunction(v => GetInstance().m_CameraHeightAboveTrack = v), 0.01f, 5f);
                
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Chase/Yaw Speed"), new FloatGetterFunction(() => GetInstance().m_ChaseCameraYawSpeed), new FloatSetterFunction(v => GetInstance().m_ChaseCameraYawSpeed = v), 0.01f, 10f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Fov/Default"), new FloatGetterFunction(() => GetInstance().m_CameraFovDefault), new FloatSetterFunction(v => GetInstance().m_CameraFovDefault = v), 45f, 80f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Fov/max"), new FloatGetterFunction(() => GetInstance().m_CameraFovMax), new FloatSetterFunction(v => GetInstance().m_CameraFovMax = v), 1f, 100f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Fov/min"), new FloatGetterFunction(() => GetInstance().m_CameraFovMin), new FloatSetterFunction(v => GetInstance().m_CameraFovMin = v), 1f, 100f);

            // The nitro FOV rise time field is edited here as Camera/Fov/Rise Time, sitting among
            // the normal FOV entries.
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Fov/Rise Time"), new FloatGetterFunction(() => GetInstance().m_NitroCameraFOVRiseTime), new FloatSetterFunction(v => GetInstance().m_NitroCameraFOVRiseTime = v), 500f, 3000f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Fov/max Nitro"), new FloatGetterFunction(() => GetInstance().m_CameraFovMaxNitro), new FloatSetterFunction(v => GetInstance().m_CameraFovMaxNitro = v), 45f, 60f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Fov/min Nitro"), new FloatGetterFunction(() => GetInstance().m_CameraFovMinNitro), new FloatSetterFunction(v => GetInstance().m_CameraFovMinNitro = v), 60f, 80f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Fov/Clutch Push"), new FloatGetterFunction(() => GetInstance().m_CameraFovClutchPush), new FloatSetterFunction(v => GetInstance().m_CameraFovClutchPush = v), 50f, 80f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Fov/Clutch Release"), new FloatGetterFunction(() => GetInstance().m_CameraFovClutchRelease), new FloatSetterFunction(v => GetInstance().m_CameraFovClutchRelease = v), 50f, 80f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Zoom/Acceleration Default"), new FloatGetterFunction(() => GetInstance().m_AccelerationCameraZoomDefault), new FloatSetterFunction(v => GetInstance().m_AccelerationCameraZoomDefault = v), 0f, 5f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Zoom/Acceleration max"), new FloatGetterFunction(() => GetInstance().m_AccelerationCameraZoomMax), new FloatSetterFunction(v => GetInstance().m_AccelerationCameraZoomMax = v), 0f, 5f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Zoom/Acceleration Rise Time"), new FloatGetterFunction(() => GetInstance().m_AccelerationCameraZoomRiseTime), new FloatSetterFunction(v => GetInstance().m_AccelerationCameraZoomRiseTime = v), 500f, 3000f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/min Speed KPH"), new FloatGetterFunction(() => GetInstance().m_CameraShakeMinSpeedKPH), new FloatSetterFunction(v => GetInstance().m_CameraShakeMinSpeedKPH = v), 0f, 100f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/min Car Collision Speed KPH"), new FloatGetterFunction(() => GetInstance().m_CameraShakeMinCarCollisionSpeedKPH), new FloatSetterFunction(v => GetInstance().m_CameraShakeMinCarCollisionSpeedKPH = v), 0f, 30f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/max Car Collision Speed KPH"), new FloatGetterFunction(() => GetInstance().m_CameraShakeMaxCarCollisionSpeedKPH), new FloatSetterFunction(v => GetInstance().m_CameraShakeMaxCarCollisionSpeedKPH = v), 0f, 60f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/min Wall Collision Speed KPH"), new FloatGetterFunction(() => GetInstance().m_CameraShakeMinWallCollisionSpeedKPH), new FloatSetterFunction(v => GetInstance().m_CameraShakeMinWallCollisionSpeedKPH = v), 0f, 30f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/max Wall Collision Speed KPH"), new FloatGetterFunction(() => GetInstance().m_CameraShakeMaxWallCollisionSpeedKPH), new FloatSetterFunction(v => GetInstance().m_CameraShakeMaxWallCollisionSpeedKPH = v), 0f, 60f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/max Collision Strength"), new FloatGetterFunction(() => GetInstance().m_CameraShakeCollisionStrength), new FloatSetterFunction(v => GetInstance().m_CameraShakeCollisionStrength = v), 0f, 40f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/Length"), new FloatGetterFunction(() => GetInstance().m_CameraShakeLength), new FloatSetterFunction(v => GetInstance().m_CameraShakeLength = v), 0f, 10f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/Nitro Strength"), new FloatGetterFunction(() => GetInstance().m_CameraShakeNitroStrength), new FloatSetterFunction(v => GetInstance().m_CameraShakeNitroStrength = v), 0.0f, 1.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/Nitro Length"), new FloatGetterFunction(() => GetInstance().m_CameraShakeNitroLength), new FloatSetterFunction(v => GetInstance().m_CameraShakeNitroLength = v), 0f, 3f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/Overdrive Strength"), new FloatGetterFunction(() => GetInstance().m_CameraShakeOverdriveStrength), new FloatSetterFunction(v => GetInstance().m_CameraShakeOverdriveStrength = v), 0.0f, 1.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Camera/Shake/Overdrive Length"), new FloatGetterFunction(() => GetInstance().m_CameraShakeOverdriveLength), new FloatSetterFunction(v => GetInstance().m_CameraShakeOverdriveLength = v), 0f, 3f);
        }

        /// <summary>
        /// Registers the two main menu entries, road speed and animation speed scale, under Main
        /// Menu. There is no access modifier, so the method is private.
        /// </summary>
        void AddMainMenuItemsToDebugMenu(string name) {
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Main Menu/Road Speed"), new FloatGetterFunction(() => GetInstance().m_MainMenuRoadSpeed), new FloatSetterFunction(v => GetInstance().m_MainMenuRoadSpeed = v), 0f, 100f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Main Menu/Animation Speed Scale"), new FloatGetterFunction(() => GetInstance().m_MainMenuAnimationSpeedScale), new FloatSetterFunction(v => GetInstance().m_MainMenuAnimationSpeedScale = v), 1f, 1000f);
        }

        /// <summary>
        /// Registers the popup tip dim alpha, limited to 0 to 255, and the display time, limited to
        /// 0.5 to 5, under Popup Tips.
        /// </summary>
        void AddPopupTipItemsToDebugMenu(string name) {
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Popup Tips/Screen Dim Alpha"), new FloatGetterFunction(() => GetInstance().m_PopupTipScreenDimAlpha), new FloatSetterFunction(v => GetInstance().m_PopupTipScreenDimAlpha = v), 0f, 255f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Popup Tips/Display Time"), new FloatGetterFunction(() => GetInstance().m_PopupTipDisplayTime), new FloatSetterFunction(v => GetInstance().m_PopupTipDisplayTime = v), 0.5f, 5f);
        }

        /// <summary>
        /// The target here is not reached through GetInstance(). Instead, the six entries read and
        /// write the strength and damage fields of the collection the caller passes, under rootName
        /// joined with name. C# lambdas may not capture a ref parameter, so they capture the local
        /// variable assigned below. The min, mid and max strength-and-damage pairs all share limits
        /// of 0 to 50.
        /// </summary>
        void AddDamageAmountCollectionToDebugMenu(string rootName, string name, ref sydaro.car.DamageAmountCollection damageAmountCollection) {
            // fullName is built once and used as the prefix for all six entries, so they appear
            // together under rootName and then name.
            string fullName = general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(rootName, name);
            // the menu's entries edit the collection itself (a ref parameter cannot be kept by them)
            sydaro.car.DamageAmountCollection collection = damageAmountCollection;

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(fullName,
                "min Strength"), new FloatGetterFunction(() => collection.m_MinCollisionStrength), new FloatSetterFunction(v => collection.m_MinCollisionStrength = v), 0f, 50f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(fullName,
                "min Damage"), new FloatGetterFunction(() => collection.m_MinDamage), new FloatSetterFunction(v => collection.m_MinDamage = v), 0f, 50f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(fullName,
                "Mid Strength"), new FloatGetterFunction(() => collection.m_MidCollisionStrength), new FloatSetterFunction(v => collection.m_MidCollisionStrength = v), 0f, 50f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(fullName,
                "Mid Damage"), new FloatGetterFunction(() => collection.m_MidDamage), new FloatSetterFunction(v => collection.m_MidDamage = v), 0f, 50f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(fullName,
                "max Strength"), new FloatGetterFunction(() => collection.m_MaxCollisionStrength), new FloatSetterFunction(v => collection.m_MaxCollisionStrength = v), 0f, 50f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(fullName,
                "max Damage"), new FloatGetterFunction(() => collection.m_MaxDamage), new FloatSetterFunction(v => collection.m_MaxDamage = v), 0f, 50f);
        }

        /// <summary>
        /// Registers the multiplayer play-now entries. The win bounty goes through the int getter
        /// and setter because its field is an int; the health, distance, timer, catch and cop scale
        /// entries are floats.
        /// </summary>
        private void AddMultiplayerItemsToDebugMenu(string name) {
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Win Bounty"), new IntGetterFunction(() => GetInstance().m_MultiplayerWinBounty), new IntSetterFunction(v => GetInstance().m_MultiplayerWinBounty = v), 0, 100000);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Cop Health"), new FloatGetterFunction(() => GetInstance().m_MultiplayerCopHealth), new FloatSetterFunction(v => GetInstance().m_MultiplayerCopHealth = v), 0f, 1000f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Racer Health"), new FloatGetterFunction(() => GetInstance().m_MultiplayerRacerHealth), new FloatSetterFunction(v => GetInstance().m_MultiplayerRacerHealth = v), 0f, 1000f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Escape Distance"), new FloatGetterFunction(() => GetInstance().m_MultiplayerDistance), new FloatSetterFunction(v => GetInstance().m_MultiplayerDistance = v), 0f, 500f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Win Timer"), new FloatGetterFunction(() => GetInstance().m_MultiplayerWinTimer), new FloatSetterFunction(v => GetInstance().m_MultiplayerWinTimer = v), 0f, 120f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Catch Racer Distance"), new FloatGetterFunction(() => GetInstance().m_MultiplayerCatchRacerDistanceThreshold), new FloatSetterFunction(v => GetInstance().m_MultiplayerCatchRacerDistanceThreshold = v), 0f, 500f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Catch Racer Speed"), new FloatGetterFunction(() => GetInstance().m_MultiplayerCatchRacerSpeedThreshold), new FloatSetterFunction(v => GetInstance().m_MultiplayerCatchRacerSpeedThreshold = v), 0f, 200f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Catch Racer Timer"), new FloatGetterFunction(() => GetInstance().m_MultiplayerCatchRacerCatchTimeSeconds), new FloatSetterFunction(v => GetInstance().m_MultiplayerCatchRacerCatchTimeSeconds = v), 0f, 300f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Cop Acceleration Scale"), new FloatGetterFunction(() => GetInstance().m_MultiplayerCopAccelerationScale), new FloatSetterFunction(v => GetInstance().m_MultiplayerCopAccelerationScale = v), 0.2f, 2f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Multiplayer/Cop Speed Scale"), new FloatGetterFunction(() => GetInstance().m_MultiplayerCopSpeedScale), new FloatSetterFunction(v => GetInstance().m_MultiplayerCopSpeedScale = v), 0.2f, 2f);
        }

        /// <summary>
        /// Registers the three quick-race bounties as int entries, each limited to 0 to 100000.
        /// </summary>
        private void AddQuickRaceItemsToDebugMenu(string name) {
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "QuickRace/Win Bounty 1st"), new IntGetterFunction(() => GetInstance().m_QuickRaceWinBounty1st), new IntSetterFunction(v => GetInstance().m_QuickRaceWinBounty1st = v), 0, 100000);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "QuickRace/Win Bounty 2nd"), new IntGetterFunction(() => GetInstance().m_QuickRaceWinBounty2nd), new IntSetterFunction(v => GetInstance().m_QuickRaceWinBounty2nd = v), 0, 100000);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "QuickRace/Win Bounty 3rd"), new IntGetterFunction(() => GetInstance().m_QuickRaceWinBounty3rd), new IntSetterFunction(v => GetInstance().m_QuickRaceWinBounty3rd = v), 0, 100000);
        }

        /// <summary>
        /// Registers the three post-race bounty count speeds as float entries, each limited to 0 to
        /// 4000.
        /// </summary>
        private void AddPostRaceItemsToDebugMenu(string name) {
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Post-race/Rating bounty count speed"), new FloatGetterFunction(() => GetInstance().m_RatingBountyCountSpeed), new FloatSetterFunction(v => GetInstance().m_RatingBountyCountSpeed = v), 0f, 4000f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Post-race/Action bounty count speed"), new FloatGetterFunction(() => GetInstance().m_ActionBountyCountSpeed), new FloatSetterFunction(v => GetInstance().m_ActionBountyCountSpeed = v), 0f, 4000f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "Post-race/Achievement bounty count speed"), new FloatGetterFunction(() => GetInstance().m_AchievementBountyCountSpeed), new FloatSetterFunction(v => GetInstance().m_AchievementBountyCountSpeed = v), 0f, 4000f);
        }

        /// <summary>
        /// Registers a charge-up and a cool-down entry for each multiplayer powerup, in this order:
        /// overdrive, oil slick, jammer, roadblock, spike strip, EMP. Every entry uses the same 0.1
        /// to 100 limits.
        /// </summary>
        private void AddMultiplayerPowerupItemsToDebugMenu(string name) {
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/Overdrive ChargeUp"), new FloatGetterFunction(() => GetInstance().m_OverdriveMultiplayerChargeUpTime), new FloatSetterFunction(v => GetInstance().m_OverdriveMultiplayerChargeUpTime = v), 0.1f, 100.0f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/Overdrive CoolDown"), new FloatGetterFunction(() => GetInstance().m_OverdriveMultiplayerCoolDownTime), new FloatSetterFunction(v => GetInstance().m_OverdriveMultiplayerCoolDownTime = v), 0.1f, 100.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/OilSlick ChargeUp"), new FloatGetterFunction(() => GetInstance().m_OilSlickMultiplayerChargeUpTime), new FloatSetterFunction(v => GetInstance().m_OilSlickMultiplayerChargeUpTime = v), 0.1f, 100.0f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/OilSlick CoolDown"), new FloatGetterFunction(() => GetInstance().m_OilSlickMultiplayerCoolDownTime), new FloatSetterFunction(v => GetInstance().m_OilSlickMultiplayerCoolDownTime = v), 0.1f, 100.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/Jammer ChargeUp"), new FloatGetterFunction(() => GetInstance().m_JammerMultiplayerChargeUpTime), new FloatSetterFunction(v => GetInstance().m_JammerMultiplayerChargeUpTime = v), 0.1f, 100.0f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/Jammer CoolDown"), new FloatGetterFunction(() => GetInstance().m_JammerMultiplayerCoolDownTime), new FloatSetterFunction(v => GetInstance().m_JammerMultiplayerCoolDownTime = v), 0.1f, 100.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/Roadblock ChargeUp"), new FloatGetterFunction(() => GetInstance().m_RoadblockMultiplayerChargeUpTime), new FloatSetterFunction(v => GetInstance().m_RoadblockMultiplayerChargeUpTime = v), 0.1f, 100.0f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/Roadblock CoolDown"), new FloatGetterFunction(() => GetInstance().m_RoadblockMultiplayerCoolDownTime), new FloatSetterFunction(v => GetInstance().m_RoadblockMultiplayerCoolDownTime = v), 0.1f, 100.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/SpikeStrip ChargeUp"), new FloatGetterFunction(() => GetInstance().m_SpikeStripMultiplayerChargeUpTime), new FloatSetterFunction(v => GetInstance().m_SpikeStripMultiplayerChargeUpTime = v), 0.1f, 100.0f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/SpikeStrip CoolDown"), new FloatGetterFunction(() => GetInstance().m_SpikeStripMultiplayerCoolDownTime), new FloatSetterFunction(v => GetInstance().m_SpikeStripMultiplayerCoolDownTime = v), 0.1f, 100.0f);

            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/EMP ChargeUp"), new FloatGetterFunction(() => GetInstance().m_EMPMultiplayerChargeUpTime), new FloatSetterFunction(v => GetInstance().m_EMPMultiplayerChargeUpTime = v), 0.1f, 100.0f);
            cynovik.debug.DebugMenu.Add(general.GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
                "PowerUps/Multiplayer/EMP CoolDown"), new FloatGetterFunction(() => GetInstance().m_EMPMultiplayerCoolDownTime), new FloatSetterFunction(v => GetInstance().m_EMPMultiplayerCoolDownTime = v), 0.1f, 100.0f);
        }
    }

}
