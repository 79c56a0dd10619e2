using System;
using cynovik.debug;
using general;

namespace sydaro.debug
{
    public partial class Tweaks
    {
        /// <summary>
        /// Registers every tweak under the root path `name`. Each entry's path comes from
        /// CombineDebugMenuItemNames joining `name` with a slash-separated sub-path, so the text
        /// before a slash groups entries into a submenu. Entries are registered in call order.
        /// </summary>
        private void OnIntialiseDebugMenu(string name)
        {
            // Passes the Reset method group rather than a field, so this entry carries a delegate
            // to Reset instead of a value to edit.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
            "reset"), Reset);

            // These entries pass no pair of numbers after the field, unlike most others, so no
            // range is supplied for them.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Placeholder"), m_PlaceholderEnabled);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Controls/Reverse Delay"), m_ReverseDelay);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Controls/Brake Assist"), m_BrakeAssistEnabled);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Controls/Swipe triggers handbrake"), m_SwipeTriggersHandBrake);
            // The two numbers after a field are the range supplied for that entry. The steering
            // dead zone gets 0 to 10, half the 0 to 20 given to the drifting dead zone below.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Controls/Dead Zone"), m_SteeringDeadZone, 0.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Controls/Drifting Dead Zone"), m_DriftingDeadZone, 0.0f, 20.0f);
            // All three tilt sensitivities are registered without a range, so nothing here keeps
            // the default between the min and the max.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Controls/min Tilt Sensitivity"), m_MinTiltSens);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Controls/max Tilt Sensitivity"), m_MaxTiltSens);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Controls/Default Tilt Sensitivity"), m_DefaultTiltSens);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Horizon Tilt Scale/Chase Camera"), m_ChaseHorizonTiltScale, 0.0f, 5.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Horizon Tilt Scale/Bonnet Camera"), m_BonnetHorizonTiltScale, 0.0f, 5.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Horizon Tilt Scale/Bumper Camera"), m_BumperHorizonTiltScale, 0.0f, 5.0f);

            // Helper calls are mixed in with the inline entries. Moving one changes where in the
            // registration sequence its whole group of items is added.
            AddCarActionItemsToDebugMenu(name);

            AddDriverActionItemsToDebugMenu(name);

            // The spawn minimum's range starts at 60 and the maximum's at 80, and both top out at
            // 500. The two ranges overlap from 80 to 500.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Traffic/Spawn Distance Minimum"), m_TrafficMinSpawnDistance, 60.0f, 500.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Traffic/Spawn Distance Maximum"), m_TrafficMaxSpawnDistance, 80.0f, 500.0f);
            // Respawn Distance runs from 100 to 550, so its range reaches 50 past either spawn
            // cap.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Traffic/Respawn Distance"), m_TrafficDestroyDistance, 100.0f, 550.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Traffic/Player Direction Speed"), m_TrafficSameDirectionSpeed, 0.0f, 300.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Traffic/Opposite Direction Speed"), m_TrafficOppositeDirectionSpeed, 0.0f, 300.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Track/Track Culling Distance"), m_TrackCullingDistance, 0.0f, 500.0f);

            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Track/reset Distance Behind Start Line"), m_ResetDistanceBehindStartLine, 0.0f, 100.0f);

            AddAIItemsToDebugMenu(name);

            // The "HUD/" group is filled both here and in AddHUDItemsToDebugMenu, so a new HUD
            // entry can go in either place.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Message transition time"), m_HudMessageTransitionTime, 0.05f, 3.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Message display time"), m_HudMessageDisplayTime, 0.05f, 3.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Wrong way message delay"), m_WrongWayMessageDelay, 0.5f, 5.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Event message time"), m_EventHudMessageDisplayTime, 0.05f, 3.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip stay inside region"), stayInsideSpikeStripIndicator);
            // This entry and several others below pass int literals for the range, while their
            // neighbours pass float literals. The DebugMenu.Add overload chosen depends on these
            // literal types together with the field's type.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip green time MS"), spikeStripHUDGreenTimeMS, 0, 1000);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip accurate extent M"), spikeStripHUDAccurateExtent, 0.5f, 15.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip deploy delay MS"), m_SpikeStripDeployDelay, 0, 20000);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip grip loss scale"), m_SpikeStripGripLossScale, 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip deployment zoom M"), spikeStripDeploymentZoom, 0.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip deployment zoom speed"), spikeStripDeploymentZoomRiseTime, 0, 10000);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip drops when green"), dropSpikeStripAfterGreenTimeEnabled);
            // The drop time after green is capped at 2000, while the minimum no-drop time can go
            // to 10000.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip drops when green MS"), dropSpikeStripAfterGreenTimeMS, 0, 2000);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip doesn't drop for MS"), dropSpikeStripAfterGreenMinTimeMS, 0, 10000);

            // The front, side and back damage scales are each limited to 0 to 1.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Damage/Front Scale"), m_FrontCollisionDamageScale, 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Damage/Side Scale"), m_SideCollisionDamageScale, 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Damage/Back Scale"), m_BackCollisionDamageScale, 0.0f, 1.0f);

            // Each collection is passed by ref, so the helper works on the Tweaks field itself
            // rather than a copy of it. The six calls differ only in path and field.
            AddDamageAmountCollectionToDebugMenu(name, "Damage/Player Car Collisions", ref m_PlayerCarDamageAmountCollection);
            AddDamageAmountCollectionToDebugMenu(name, "Damage/Player Traffic Collisions", ref m_PlayerTrafficDamageAmountCollection);
            AddDamageAmountCollectionToDebugMenu(name, "Damage/Player Wall Collisions", ref m_PlayerWallDamageAmountCollection);

            AddDamageAmountCollectionToDebugMenu(name, "Damage/AI Car Collisions", ref m_AiCarDamageAmountCollection);
            AddDamageAmountCollectionToDebugMenu(name, "Damage/AI Traffic Collisions", ref m_AiTrafficDamageAmountCollection);
            AddDamageAmountCollectionToDebugMenu(name, "Damage/AI Wall Collisions", ref m_AiWallDamageAmountCollection);

            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Crackdown/Spawn Distance Minimum"), m_CrackdownMinSpawnDistance, 60.0f, 500.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Crackdown/Spawn Distance Maximum"), m_CrackdownMaxSpawnDistance, 80.0f, 500.0f);
            // Both health ranges start at 10, so these entries never offer zero or negative
            // health.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Crackdown/Cop Health"), m_CrackdownCopHealth, 10.0f, 1000.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Crackdown/Racer Health"), m_CrackdownRacerHealth, 10.0f, 1000.0f);

            AddInterceptorItemsToDebugMenu(name);

            // Disable times top out at 10, while cooldown and charge-up times go to 100. Every
            // time here starts at 0.1 rather than 0.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Jammer Disable Time"), m_JammerDisableTime, 0.1f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Jammer Cooldown Time"), m_JammerCooldownTime, 0.1f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Jammer Chargeup Time"), m_JammerChargeupTime, 0.1f, 100.0f);

            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/EMP Disable Time"), m_EMPDisableTime, 0.1f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/EMP Cooldown Time"), m_EMPCooldownTime, 0.1f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/EMP Chargeup Time"), m_EMPChargeupTime, 0.1f, 100.0f);
            // The AI EMP range starts at 0, unlike the EMP times above, which start at 0.1.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/AI EMP Range"), m_EMPAILockOnRange, 0.0f, 100.0f);

            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Roadblock Cooldown Time"), m_RoadblockCooldownTime, 0.1f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Roadblock ChargeUp Time"), m_RoadblockChargeUpTime, 0.1f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Roadblock Radius"), m_RoadblockRadius, 0.0f, 150.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Roadblock FadeIn Time"), m_RoadblockFadeInTime, 0.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Roadblock FadeOut Time"), m_RoadblockFadeOutTime, 0.0f, 10.0f);

            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Spike Strip Severity"), m_SpikeStripEffectSeverity, 0.0f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Spike Strip Player Severity"), m_SpikeStripPlayerEffectSeverity, 0.0f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Spike Strip Speed Scale (mps)"), m_SpikeStripAngularVelocitySpeedScale, 0.0f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Spike Strip AI Damage"), m_SpikeStripAIDamageAmount, 0.0f, 50.0f);
            // The AI deploy delay uses the same int range, 0 to 20000, as the HUD spike strip
            // deploy delay.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Spike Strip AI Deploy Delay"), m_SpikeStripAIDeploymentDelay, 0, 20000);

            AddMultiplayerPowerupItemsToDebugMenu(name);

            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Minimap/Camera Distance"), m_MinimapCameraDistance, 0.0f, 1000.0f);
            // Pitch is limited to 0 to 90.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Minimap/Camera Pitch"), m_MinimapCameraPitch, 0.0f, 90.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Minimap/Track Mesh Scale"), m_MinimapTrackMeshScale, 0.0f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Minimap/Icon Scale"), m_MinimapIconScale, 0.0f, 100.0f);
            // The indicator icon scale is limited to 0 to 1, a much narrower range than the 0 to
            // 100 used for Icon Scale.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Minimap/Indicator Icon Scale"), m_MinimapIndicatorIconScale, 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Minimap/Indicator Icon Distance"), m_MinimapIndicatorDistance, 0.0f, 100.0f);
            // Min Fovy runs 100 to 1000 and Max Fovy 100 to 3000, so the two ranges overlap from
            // 100 to 1000.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Minimap/min Fovy"), m_MinimapFovyMin, 100.0f, 1000.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Minimap/max Fovy"), m_MinimapFovyMax, 100.0f, 3000.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Minimap/Distance Check Scale"), m_MinimapDistanceCheckScale, 0.0f, 4.0f);

            // The offset ranges are signed, from -10 to 10, so the camera can move either way from
            // zero on each axis. Roll, pitch and speed below start at 0.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Camera/Bonnet Offset X"), m_CameraBonnetOffsetX, -10.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Camera/Bonnet Offset Y"), m_CameraBonnetOffsetY, -10.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Camera/Bonnet Offset Z"), m_CameraBonnetOffsetZ, -10.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Camera/Bonnet Roll"), m_CameraBonnetMaxRoll, 0.0f, 5.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Camera/Bonnet Pitch"), m_CameraBonnetPitchRoll, 0.0f, 5.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Camera/Bonnet Speed"), m_CameraBonnetSpeedScale, 0.0f, 5.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Camera/Bumper Offset X"), m_CameraBumperOffsetX, -10.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Camera/Bumper Offset Y"), m_CameraBumperOffsetY, -10.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Camera/Bumper Offset Z"), m_CameraBumperOffsetZ, -10.0f, 10.0f);

            AddCollisionItemsToDebugMenu(name);

            AddNitroItemsToDebugMenu(name);
            AddLocalPlayerCarItemsToDebugMenu(name);
            AddShadowItemsToDebugMenu(name);
            AddCameraItemsToDebugMenu(name);
            AddMainMenuItemsToDebugMenu(name);
            AddPopupTipItemsToDebugMenu(name);

            AddHUDItemsToDebugMenu(name);

            AddOutroItemsToDebugMenu(name);

            // Time in air is limited to 0 to 10.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Flipped/Time In Air To Flipped"), m_TimeInAirToFlipped, 0.0f, 10.0f);

            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Swipe/Swipe threshold x"), m_XSwipeThreshold, 0.0f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Swipe/Swipe threshold y"), m_YSwipeThreshold, 0.0f, 100.0f);
            // The swipe distances and tolerances use int ranges of 0 to 200, while the thresholds
            // above use floats of 0 to 100.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Swipe/Nitro min Dist"), m_SwipeNitroMinDistance, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Swipe/Nitro Tolerance"), m_SwipeNitroTolerance, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Swipe/Handbrake min Dist"), m_SwipeHandbrakeMinDistance, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Swipe/Handbrake Tolerance"), m_SwipeHandbrakeTolerance, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Swipe/Game Timeout"), m_SwipeGameTimeoutSecs, 0.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Events/Time Attack/Checkpoint Bonus"), m_TimeAttackCheckpointBonus, 0.0f, 100.0f);
            // The low-time warning threshold runs 0 to 30, while the checkpoint bonus runs 0 to
            // 100.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Events/Time Attack/Low Time Warning Threshold"), m_TimeAttackLowTimeWarningThreshold, 0.0f, 30.0f);

            AddMultiplayerItemsToDebugMenu(name);
            AddQuickRaceItemsToDebugMenu(name);
            AddPostRaceItemsToDebugMenu(name);
            // This tutorial speed has its own range of 5 to 60 and its own field, separate from
            // the "Cars/Handbrake/min Speed" entry, which runs 0 to 30.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Tutorial/min Handbrake speed m/s"), m_MinimumHandbrakeSpeedTutorial, 5.0f, 60.0f);

            // The query timeout is limited to 10 to 30.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Autolog/Query Timeout"), m_AutologQueryTimeout, 10.0f, 30.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Autolog/Recommends Cache Refresh Time"), m_AutologRecommendsCacheRefreshTime, 30.0f, 20.0f );
        }

        /// <summary>
        /// Adds the opponent health bar and car marker entries under "HUD/". This is the same
        /// prefix used by the HUD block in OnIntialiseDebugMenu, so both sets end up in one
        /// submenu.
        /// </summary>
        private void AddHUDItemsToDebugMenu(string name)
        {
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Opponent Car Health Bar/Height Offset"), this.m_OpponentCarHealthBarHeightOffset, 0.0f, 20.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Opponent Car Health Bar/Height Scale"), this.m_OpponentCarHealthBarHeightScale, 0.0f, 5.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Opponent Car Health Bar/Width Scale"), this.m_OpponentCarHealthBarWidthScale, 0.0f, 5.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Opponent Car Health Bar/Distance Factor FadeOut"), this.m_OpponentCarHealthBarDistanceFactorFadeOut, 0.0f, 1.0f);
            // The max scale starts at 0.1, while the min scale below starts at 0. Neither call
            // ties one to the other.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Opponent Car Health Bar/max Scale"), this.m_OpponentCarHealthBarMaxScale, 0.1f, 2.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Opponent Car Health Bar/min Scale"), this.m_OpponentCarHealthBarMinScale, 0.0f, 2.0f);

            // Car Marker
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Marker/Height Dimension"), this.m_CarMarkerHeight, 0.0f, 5.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Marker/Height Offset"), this.m_CarMarkerHeightOffset, 0.0f, 20.0f);
            // Both visible distances start at 1 rather than 0.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Marker/Visible Distance Front"), this.m_CarMarkerVisibleDistanceFront, 1.0f, 200.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Marker/Visible Distance Behind"), this.m_CarMarkerVisibleDistanceBehind, 1.0f, 200.0f);
            // The fade-in and fade-out factors are each limited to 0 to 1.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Marker/Distance Factor FadeIn"), this.m_CarMarkerDistanceFactorFadeIn, 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Marker/Distance Factor FadeOut"), this.m_CarMarkerDistanceFactorFadeOut, 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Marker/max Scale"), this.m_CarMarkerMaxScale, 0.0f, 2.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Marker/min Scale"), this.m_CarMarkerMinScale, 0.0f, 2.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Marker/Ranking Offset"), this.m_CarMarkerRankingOffset, 0.0f, 20.0f);

            // The power-up string time starts at 1, unlike the other HUD times, which start at
            // 0.05.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Activate PowerUp String Time"), this.m_PowerUpNotificationStringTime, 1.0f, 10.0f);

        }

        /// <summary>
        /// Adds the outro banner timings. Each banner has a wait time and a display time, and all
        /// six run from 0 to 20.
        /// </summary>
        private void AddOutroItemsToDebugMenu(string name)
        {
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Outro/Outro Explode Banner Wait Time"), this.m_OutroExplodeBannerWaitTime, 0.0f, 20.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Outro/Outro Escape Banner Wait Time"), this.m_OutroEscapeBannerWaitTime, 0.0f, 20.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Outro/Outro Stop Banner Wait Time"), this.m_OutroStopBannerWaitTime, 0.0f, 20.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Outro/Outro Explode Banner Display Time"), this.m_OutroExplodeBannerDisplayTime, 0.0f, 20.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Outro/Outro Escape Banner Display Time"), this.m_OutroEscapeBannerDisplayTime, 0.0f, 20.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Outro/Outro Stop Banner Display Time"), this.m_OutroStopBannerDisplayTime, 0.0f, 20.0f);

        }

        /// <summary>
        /// Adds the car handling, handbrake, smoke and offroad noise entries under "Cars/".
        /// </summary>
        private void AddCarActionItemsToDebugMenu(string name)
        {
            // Registered without a range, unlike every other entry in this helper.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Reverse Acceleration Scale"), m_ReverseAccelerationScale);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Speed Scale"), m_CarSpeedScale, 0.1f, 2f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Acceleration Scale"), m_RaycastCarAccelerationScale, 0.1f, 2f);
            // The maximum input angle is limited to 0 to 45.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Turning max Input Angle"), m_RaycastCarTurningMaxInputAngle, 0.0f, 45.0f);
            // Turning torque is the one entry here with a lower bound well above zero: its range
            // is 500 to 5000.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Turning Torque"), m_RaycastCarTurningTorque, 500.0f, 5000.0f);
            // The four linear impulse entries each run 0 to 1, for both the speeds and the scales.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Linear Impulse min Speed"), m_RaycastCarLinearImpulseMinSpeed, 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Linear Impulse min Scale"), m_RaycastCarLinearImpulseMinScale, 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Linear Impulse max Speed"), m_RaycastCarLinearImpulseMaxSpeed, 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Linear Impulse max Scale"), m_RaycastCarLinearImpulseMaxScale, 0.0f, 1.0f);
            // The minimum slip angle for smoke tops out at 20, and the maximum at 30.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/min Slip Angle For Smoke"), m_MinSlipAngleForSmoke, 0.0f, 20.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/max Smoke Slip Angle"), m_MaxSmokeSlipAngle, 0.0f, 30.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Handbrake/min Speed"), m_MinHandBrakeSpeed, 0.0f, 30.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Handbrake/Speed Scale"), m_HandbrakeSpeedScale, 0.0f, 50.0f);
            // This yaw scale is limited to 0 to 1, while the handbrake speed scale above goes to
            // 50.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Handbrake/Handbrake Yaw Speed Scale"), m_OverdriveHandbrakeYawSpeedScale, 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/max Smoke Particle System Rate"), m_MaxSmokeParticleSystemRate, 0.0f, 50.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Offroad Noise Frequency"), m_OffroadNoiseFrequency, 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Offroad Noise Height"), m_OffroadNoiseHeight, 0.0f, 1.0f);
        }
    }
}
