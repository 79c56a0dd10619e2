/*
 * Builds the live-tuning debug menu for Tweaks by registering one entry after another with
 * DebugMenu, each entry exposing a single field for reading and writing. OnIntialiseDebugMenu is
 * the entry point. It adds a reset action, then interleaves direct DebugMenu.Add calls with calls
 * to grouping helpers, all given the same root name. Three of those helpers are defined here:
 * AddHUDItemsToDebugMenu, AddOutroItemsToDebugMenu and AddCarActionItemsToDebugMenu. Every getter
 * and setter lambda calls GetInstance() when it runs, so each read or write reaches the field at
 * the moment the menu uses it. Float and int entries also carry a lower and an upper bound, while
 * bool entries and ValueAction<float> entries are added without bounds.
 */
using System;
using cynovik.debug;
using general;

namespace sydaro.debug
{
    public partial class Tweaks
    {
        /// <summary>
        /// Registers every tuning entry this partial class exposes. The single argument is the root
        /// for every label: each direct entry is named by
        /// GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, suffix), and the same name
        /// is handed to every Add...ToDebugMenu helper, so all entries share one root.
        /// Slash-separated prefixes such as Controls/, Traffic/ or HUD/ in the suffixes group
        /// related entries by name. The method only registers items and assigns no field itself.
        /// Entries are added in the order written, with helper calls slotted between the sections.
        /// </summary>
        private void OnIntialiseDebugMenu(string name)
        {
            // Registers the reset action as a method group. Unlike the lambdas below, which look
            // up GetInstance() each time they run, this delegate is bound to the object on which
            // OnIntialiseDebugMenu was called, so triggering it runs Reset on that object.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name,
            "reset"), Reset);

            // Boolean entries pass a BoolGetterFunction and a BoolSetterFunction and no bounds.
            // Each lambda calls GetInstance() when it runs, so the menu toggles the field on
            // whatever instance GetInstance() returns at that moment, and a later change of that
            // instance is picked up without registering again.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Placeholder"), new BoolGetterFunction(() => GetInstance().m_PlaceholderEnabled), new BoolSetterFunction(v => GetInstance().m_PlaceholderEnabled = v));
            // ValueAction<float> wraps getter and setter in one object and, unlike the
            // FloatGetterFunction/FloatSetterFunction entries, is added with no lower or upper
            // bound. The same form is used for the three tilt-sensitivity entries below and for
            // the reverse acceleration scale.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Controls/Reverse Delay"), new ValueAction<float>(() => GetInstance().m_ReverseDelay, v => GetInstance().m_ReverseDelay = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Controls/Brake Assist"), new BoolGetterFunction(() => GetInstance().m_BrakeAssistEnabled), new BoolSetterFunction(v => GetInstance().m_BrakeAssistEnabled = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Controls/Swipe triggers handbrake"), new BoolGetterFunction(() => GetInstance().m_SwipeTriggersHandBrake), new BoolSetterFunction(v => GetInstance().m_SwipeTriggersHandBrake = v));
            // Float entries take the getter, the setter, then a lower and an upper bound, here 0.0
            // and 10.0. The drifting dead zone on the next line gets 0.0 to 20.0, twice this span,
            // and writes its own field, m_DriftingDeadZone.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Controls/Dead Zone"), new FloatGetterFunction(() => GetInstance().m_SteeringDeadZone), new FloatSetterFunction(v => GetInstance().m_SteeringDeadZone = v), 0.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Controls/Drifting Dead Zone"), new FloatGetterFunction(() => GetInstance().m_DriftingDeadZone), new FloatSetterFunction(v => GetInstance().m_DriftingDeadZone = v), 0.0f, 20.0f);
            // The minimum, maximum and default tilt sensitivities are three unbounded entries,
            // each writing its own field; this registration ties none of them to another.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Controls/min Tilt Sensitivity"), new ValueAction<float>(() => GetInstance().m_MinTiltSens, v => GetInstance().m_MinTiltSens = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Controls/max Tilt Sensitivity"), new ValueAction<float>(() => GetInstance().m_MaxTiltSens, v => GetInstance().m_MaxTiltSens = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Controls/Default Tilt Sensitivity"), new ValueAction<float>(() => GetInstance().m_DefaultTiltSens, v => GetInstance().m_DefaultTiltSens = v));
            // Horizon tilt scale is kept per camera: chase, bonnet and bumper each write their own
            // field, and all three are bounded 0.0 to 5.0.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Horizon Tilt Scale/Chase Camera"), new FloatGetterFunction(() => GetInstance().m_ChaseHorizonTiltScale), new FloatSetterFunction(v => GetInstance().m_ChaseHorizonTiltScale = v), 0.0f, 5.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Horizon Tilt Scale/Bonnet Camera"), new FloatGetterFunction(() => GetInstance().m_BonnetHorizonTiltScale), new FloatSetterFunction(v => GetInstance().m_BonnetHorizonTiltScale = v), 0.0f, 5.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Horizon Tilt Scale/Bumper Camera"), new FloatGetterFunction(() => GetInstance().m_BumperHorizonTiltScale), new FloatSetterFunction(v => GetInstance().m_BumperHorizonTiltScale = v), 0.0f, 5.0f);

            // Car handling items are added between the controls and the driver items; that helper
            // is defined at the end of this file and receives the same root name.
            AddCarActionItemsToDebugMenu(name);

            AddDriverActionItemsToDebugMenu(name);

            // Traffic spawn distances: the minimum is bounded 60 to 500 and the maximum 80 to 500.
            // Each bound applies only to its own entry, so the two ranges overlap between 80 and
            // 500 and the menu bounds by themselves do not order the pair.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Traffic/Spawn Distance Minimum"), new FloatGetterFunction(() => GetInstance().m_TrafficMinSpawnDistance), new FloatSetterFunction(v => GetInstance().m_TrafficMinSpawnDistance = v), 60.0f, 500.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Traffic/Spawn Distance Maximum"), new FloatGetterFunction(() => GetInstance().m_TrafficMaxSpawnDistance), new FloatSetterFunction(v => GetInstance().m_TrafficMaxSpawnDistance = v), 80.0f, 500.0f);
            // The entry labelled Respawn Distance writes m_TrafficDestroyDistance, bounded 100 to
            // 550; its upper bound is 50 above those of the two spawn entries.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Traffic/Respawn Distance"), new FloatGetterFunction(() => GetInstance().m_TrafficDestroyDistance), new FloatSetterFunction(v => GetInstance().m_TrafficDestroyDistance = v), 100.0f, 550.0f);
            // Speeds for traffic moving with and against the player share the bounds 0 to 300,
            // each on its own field.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Traffic/Player Direction Speed"), new FloatGetterFunction(() => GetInstance().m_TrafficSameDirectionSpeed), new FloatSetterFunction(v => GetInstance().m_TrafficSameDirectionSpeed = v), 0.0f, 300.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Traffic/Opposite Direction Speed"), new FloatGetterFunction(() => GetInstance().m_TrafficOppositeDirectionSpeed), new FloatSetterFunction(v => GetInstance().m_TrafficOppositeDirectionSpeed = v), 0.0f, 300.0f);
            // The culling distance sits under Track/ together with the reset distance below it;
            // both are floats with a lower bound of 0.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Track/Track Culling Distance"), new FloatGetterFunction(() => GetInstance().m_TrackCullingDistance), new FloatSetterFunction(v => GetInstance().m_TrackCullingDistance = v), 0.0f, 500.0f);

            // Bounded 0 to 100, so the menu range offers no negative distance behind the start
            // line.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Track/reset Distance Behind Start Line"), new FloatGetterFunction(() => GetInstance().m_ResetDistanceBehindStartLine), new FloatSetterFunction(v => GetInstance().m_ResetDistanceBehindStartLine = v), 0.0f, 100.0f);

            // AI items are inserted here, after the Track/ entries and before the HUD/ message
            // timings, again under the same root.
            AddAIItemsToDebugMenu(name);

            // HUD message timings. A lower bound of 0.05 instead of 0 keeps the transition and
            // display times above zero within the menu's range, and both stop at 3.0.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Message transition time"), new FloatGetterFunction(() => GetInstance().m_HudMessageTransitionTime), new FloatSetterFunction(v => GetInstance().m_HudMessageTransitionTime = v), 0.05f, 3.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Message display time"), new FloatGetterFunction(() => GetInstance().m_HudMessageDisplayTime), new FloatSetterFunction(v => GetInstance().m_HudMessageDisplayTime = v), 0.05f, 3.0f);
            // The wrong-way delay has the narrower range 0.5 to 5.0, so it cannot be set below 0.5
            // from the menu.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Wrong way message delay"), new FloatGetterFunction(() => GetInstance().m_WrongWayMessageDelay), new FloatSetterFunction(v => GetInstance().m_WrongWayMessageDelay = v), 0.5f, 5.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Event message time"), new FloatGetterFunction(() => GetInstance().m_EventHudMessageDisplayTime), new FloatSetterFunction(v => GetInstance().m_EventHudMessageDisplayTime = v), 0.05f, 3.0f);
            // The spike strip entries are filed under HUD/, including fields such as the deploy
            // delay and the grip loss scale. This first one is a bool toggle for
            // stayInsideSpikeStripIndicator.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip stay inside region"), new BoolGetterFunction(() => GetInstance().stayInsideSpikeStripIndicator), new BoolSetterFunction(v => GetInstance().stayInsideSpikeStripIndicator = v));
            // Int entries use IntGetterFunction and IntSetterFunction with integer bounds; the MS
            // suffix in the label marks this value as milliseconds, from 0 to 1000.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip green time MS"), new IntGetterFunction(() => GetInstance().spikeStripHUDGreenTimeMS), new IntSetterFunction(v => GetInstance().spikeStripHUDGreenTimeMS = v), 0, 1000);
            // Extent in metres, per the M suffix, bounded 0.5 to 15.0; a float, unlike the
            // neighbouring millisecond entries.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip accurate extent M"), new FloatGetterFunction(() => GetInstance().spikeStripHUDAccurateExtent), new FloatSetterFunction(v => GetInstance().spikeStripHUDAccurateExtent = v), 0.5f, 15.0f);
            // Deploy delay is an int up to 20000, which with the MS label comes to 20 seconds at
            // most.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip deploy delay MS"), new IntGetterFunction(() => GetInstance().m_SpikeStripDeployDelay), new IntSetterFunction(v => GetInstance().m_SpikeStripDeployDelay = v), 0, 20000);
            // Grip loss scale is bounded 0.0 to 1.0, the range of a fraction.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip grip loss scale"), new FloatGetterFunction(() => GetInstance().m_SpikeStripGripLossScale), new FloatSetterFunction(v => GetInstance().m_SpikeStripGripLossScale = v), 0.0f, 1.0f);
            // Zoom distance in metres, per the label, bounded 0.0 to 10.0.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip deployment zoom M"), new FloatGetterFunction(() => GetInstance().spikeStripDeploymentZoom), new FloatSetterFunction(v => GetInstance().spikeStripDeploymentZoom = v), 0.0f, 10.0f);
            // Labelled as zoom speed, this entry writes spikeStripDeploymentZoomRiseTime as an int
            // from 0 to 10000.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip deployment zoom speed"), new IntGetterFunction(() => GetInstance().spikeStripDeploymentZoomRiseTime), new IntSetterFunction(v => GetInstance().spikeStripDeploymentZoomRiseTime = v), 0, 10000);
            // Bool toggle for dropSpikeStripAfterGreenTimeEnabled; the two int entries that follow
            // hold the related millisecond values.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip drops when green"), new BoolGetterFunction(() => GetInstance().dropSpikeStripAfterGreenTimeEnabled), new BoolSetterFunction(v => GetInstance().dropSpikeStripAfterGreenTimeEnabled = v));
            // Bounded 0 to 2000 ms, so at most 2 seconds.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip drops when green MS"), new IntGetterFunction(() => GetInstance().dropSpikeStripAfterGreenTimeMS), new IntSetterFunction(v => GetInstance().dropSpikeStripAfterGreenTimeMS = v), 0, 2000);
            // Writes dropSpikeStripAfterGreenMinTimeMS, bounded 0 to 10000 ms, that is up to 10
            // seconds.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Spike strip doesn't drop for MS"), new IntGetterFunction(() => GetInstance().dropSpikeStripAfterGreenMinTimeMS), new IntSetterFunction(v => GetInstance().dropSpikeStripAfterGreenMinTimeMS = v), 0, 10000);

            // Collision damage scales by side of the car: front, side and back each have their own
            // field, bounded 0.0 to 1.0.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Damage/Front Scale"), new FloatGetterFunction(() => GetInstance().m_FrontCollisionDamageScale), new FloatSetterFunction(v => GetInstance().m_FrontCollisionDamageScale = v), 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Damage/Side Scale"), new FloatGetterFunction(() => GetInstance().m_SideCollisionDamageScale), new FloatSetterFunction(v => GetInstance().m_SideCollisionDamageScale = v), 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Damage/Back Scale"), new FloatGetterFunction(() => GetInstance().m_BackCollisionDamageScale), new FloatSetterFunction(v => GetInstance().m_BackCollisionDamageScale = v), 0.0f, 1.0f);

            // Each damage collection is passed by ref, so the helper receives the field's storage
            // location rather than a copy of its value and may read or assign the field itself.
            // Player collections come first, in the order car, traffic, wall.
            AddDamageAmountCollectionToDebugMenu(name, "Damage/Player Car Collisions", ref m_PlayerCarDamageAmountCollection);
            AddDamageAmountCollectionToDebugMenu(name, "Damage/Player Traffic Collisions", ref m_PlayerTrafficDamageAmountCollection);
            AddDamageAmountCollectionToDebugMenu(name, "Damage/Player Wall Collisions", ref m_PlayerWallDamageAmountCollection);

            // The AI collections follow the same car, traffic, wall order as the player ones, each
            // a separate field.
            AddDamageAmountCollectionToDebugMenu(name, "Damage/AI Car Collisions", ref m_AiCarDamageAmountCollection);
            AddDamageAmountCollectionToDebugMenu(name, "Damage/AI Traffic Collisions", ref m_AiTrafficDamageAmountCollection);
            AddDamageAmountCollectionToDebugMenu(name, "Damage/AI Wall Collisions", ref m_AiWallDamageAmountCollection);

            // Crackdown spawn distances reuse the traffic bounds, 60 to 500 for the minimum and 80
            // to 500 for the maximum, on their own fields.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Crackdown/Spawn Distance Minimum"), new FloatGetterFunction(() => GetInstance().m_CrackdownMinSpawnDistance), new FloatSetterFunction(v => GetInstance().m_CrackdownMinSpawnDistance = v), 60.0f, 500.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Crackdown/Spawn Distance Maximum"), new FloatGetterFunction(() => GetInstance().m_CrackdownMaxSpawnDistance), new FloatSetterFunction(v => GetInstance().m_CrackdownMaxSpawnDistance = v), 80.0f, 500.0f);
            // Cop and racer health share the range 10 to 1000, so neither can be set to 0 from the
            // menu.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Crackdown/Cop Health"), new FloatGetterFunction(() => GetInstance().m_CrackdownCopHealth), new FloatSetterFunction(v => GetInstance().m_CrackdownCopHealth = v), 10.0f, 1000.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Crackdown/Racer Health"), new FloatGetterFunction(() => GetInstance().m_CrackdownRacerHealth), new FloatSetterFunction(v => GetInstance().m_CrackdownRacerHealth = v), 10.0f, 1000.0f);

            // Interceptor items follow the Crackdown/ group under the same root.
            AddInterceptorItemsToDebugMenu(name);

            // Jammer timings: disable time 0.1 to 10.0, cooldown and chargeup 0.1 to 100.0. The
            // 0.1 floor keeps each time above zero.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Jammer Disable Time"), new FloatGetterFunction(() => GetInstance().m_JammerDisableTime), new FloatSetterFunction(v => GetInstance().m_JammerDisableTime = v), 0.1f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Jammer Cooldown Time"), new FloatGetterFunction(() => GetInstance().m_JammerCooldownTime), new FloatSetterFunction(v => GetInstance().m_JammerCooldownTime = v), 0.1f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Jammer Chargeup Time"), new FloatGetterFunction(() => GetInstance().m_JammerChargeupTime), new FloatSetterFunction(v => GetInstance().m_JammerChargeupTime = v), 0.1f, 100.0f);

            // EMP timings use the same three ranges as the jammer: 0.1 to 10.0 for disable and 0.1
            // to 100.0 for cooldown and chargeup.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/EMP Disable Time"), new FloatGetterFunction(() => GetInstance().m_EMPDisableTime), new FloatSetterFunction(v => GetInstance().m_EMPDisableTime = v), 0.1f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/EMP Cooldown Time"), new FloatGetterFunction(() => GetInstance().m_EMPCooldownTime), new FloatSetterFunction(v => GetInstance().m_EMPCooldownTime = v), 0.1f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/EMP Chargeup Time"), new FloatGetterFunction(() => GetInstance().m_EMPChargeupTime), new FloatSetterFunction(v => GetInstance().m_EMPChargeupTime = v), 0.1f, 100.0f);
            // AI lock-on range for the EMP; unlike the EMP times, its lower bound is 0.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/AI EMP Range"), new FloatGetterFunction(() => GetInstance().m_EMPAILockOnRange), new FloatSetterFunction(v => GetInstance().m_EMPAILockOnRange = v), 0.0f, 100.0f);

            // Roadblock cooldown and charge-up keep the 0.1 floor, the radius runs 0 to 150 and
            // the two fade times 0 to 10.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Roadblock Cooldown Time"), new FloatGetterFunction(() => GetInstance().m_RoadblockCooldownTime), new FloatSetterFunction(v => GetInstance().m_RoadblockCooldownTime = v), 0.1f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Roadblock ChargeUp Time"), new FloatGetterFunction(() => GetInstance().m_RoadblockChargeUpTime), new FloatSetterFunction(v => GetInstance().m_RoadblockChargeUpTime = v), 0.1f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Roadblock Radius"), new FloatGetterFunction(() => GetInstance().m_RoadblockRadius), new FloatSetterFunction(v => GetInstance().m_RoadblockRadius = v), 0.0f, 150.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Roadblock FadeIn Time"), new FloatGetterFunction(() => GetInstance().m_RoadblockFadeInTime), new FloatSetterFunction(v => GetInstance().m_RoadblockFadeInTime = v), 0.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Roadblock FadeOut Time"), new FloatGetterFunction(() => GetInstance().m_RoadblockFadeOutTime), new FloatSetterFunction(v => GetInstance().m_RoadblockFadeOutTime = v), 0.0f, 10.0f);

            // Separate severities for the general case and for the player, both 0 to 100. They are
            // followed by m_SpikeStripAngularVelocitySpeedScale, whose label gives mps.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Spike Strip Severity"), new FloatGetterFunction(() => GetInstance().m_SpikeStripEffectSeverity), new FloatSetterFunction(v => GetInstance().m_SpikeStripEffectSeverity = v), 0.0f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Spike Strip Player Severity"), new FloatGetterFunction(() => GetInstance().m_SpikeStripPlayerEffectSeverity), new FloatSetterFunction(v => GetInstance().m_SpikeStripPlayerEffectSeverity = v), 0.0f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Spike Strip Speed Scale (mps)"), new FloatGetterFunction(() => GetInstance().m_SpikeStripAngularVelocitySpeedScale), new FloatSetterFunction(v => GetInstance().m_SpikeStripAngularVelocitySpeedScale = v), 0.0f, 100.0f);
            // AI damage amount from a spike strip, bounded 0 to 50.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Spike Strip AI Damage"), new FloatGetterFunction(() => GetInstance().m_SpikeStripAIDamageAmount), new FloatSetterFunction(v => GetInstance().m_SpikeStripAIDamageAmount = v), 0.0f, 50.0f);
            // The AI deploy delay is an int with the same 0 to 20000 bounds as the HUD spike strip
            // deploy delay above, but it writes its own field, m_SpikeStripAIDeploymentDelay.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "PowerUps/Spike Strip AI Deploy Delay"), new IntGetterFunction(() => GetInstance().m_SpikeStripAIDeploymentDelay), new IntSetterFunction(v => GetInstance().m_SpikeStripAIDeploymentDelay = v), 0, 20000);

            // Multiplayer power-up items come right after the PowerUps/ entries registered above.
            AddMultiplayerPowerupItemsToDebugMenu(name);

            // Minimap camera distance is bounded 0 to 1000, and the pitch below it 0 to 90.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Minimap/Camera Distance"), new FloatGetterFunction(() => GetInstance().m_MinimapCameraDistance), new FloatSetterFunction(v => GetInstance().m_MinimapCameraDistance = v), 0.0f, 1000.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Minimap/Camera Pitch"), new FloatGetterFunction(() => GetInstance().m_MinimapCameraPitch), new FloatSetterFunction(v => GetInstance().m_MinimapCameraPitch = v), 0.0f, 90.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Minimap/Track Mesh Scale"), new FloatGetterFunction(() => GetInstance().m_MinimapTrackMeshScale), new FloatSetterFunction(v => GetInstance().m_MinimapTrackMeshScale = v), 0.0f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Minimap/Icon Scale"), new FloatGetterFunction(() => GetInstance().m_MinimapIconScale), new FloatSetterFunction(v => GetInstance().m_MinimapIconScale = v), 0.0f, 100.0f);
            // Indicator icon scale is bounded 0 to 1, narrower than the 0 to 100 given to the
            // plain icon scale above it.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Minimap/Indicator Icon Scale"), new FloatGetterFunction(() => GetInstance().m_MinimapIndicatorIconScale), new FloatSetterFunction(v => GetInstance().m_MinimapIndicatorIconScale = v), 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Minimap/Indicator Icon Distance"), new FloatGetterFunction(() => GetInstance().m_MinimapIndicatorDistance), new FloatSetterFunction(v => GetInstance().m_MinimapIndicatorDistance = v), 0.0f, 100.0f);
            // Fovy limits: the min is bounded 100 to 1000 and the max 100 to 3000. Each bound
            // applies only to its own entry, as with the spawn distances.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Minimap/min Fovy"), new FloatGetterFunction(() => GetInstance().m_MinimapFovyMin), new FloatSetterFunction(v => GetInstance().m_MinimapFovyMin = v), 100.0f, 1000.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Minimap/max Fovy"), new FloatGetterFunction(() => GetInstance().m_MinimapFovyMax), new FloatSetterFunction(v => GetInstance().m_MinimapFovyMax = v), 100.0f, 3000.0f);
            // Distance check scale, bounded 0 to 4.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Minimap/Distance Check Scale"), new FloatGetterFunction(() => GetInstance().m_MinimapDistanceCheckScale), new FloatSetterFunction(v => GetInstance().m_MinimapDistanceCheckScale = v), 0.0f, 4.0f);

            // Bonnet and bumper camera offsets are the only entries in this file with a negative
            // lower bound, -10 to 10 on each axis, so they can move the camera either way along X,
            // Y and Z.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Camera/Bonnet Offset X"), new FloatGetterFunction(() => GetInstance().m_CameraBonnetOffsetX), new FloatSetterFunction(v => GetInstance().m_CameraBonnetOffsetX = v), -10.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Camera/Bonnet Offset Y"), new FloatGetterFunction(() => GetInstance().m_CameraBonnetOffsetY), new FloatSetterFunction(v => GetInstance().m_CameraBonnetOffsetY = v), -10.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Camera/Bonnet Offset Z"), new FloatGetterFunction(() => GetInstance().m_CameraBonnetOffsetZ), new FloatSetterFunction(v => GetInstance().m_CameraBonnetOffsetZ = v), -10.0f, 10.0f);
            // Bonnet roll, pitch and speed are bounded 0 to 5; the Bonnet Pitch label writes
            // m_CameraBonnetPitchRoll.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Camera/Bonnet Roll"), new FloatGetterFunction(() => GetInstance().m_CameraBonnetMaxRoll), new FloatSetterFunction(v => GetInstance().m_CameraBonnetMaxRoll = v), 0.0f, 5.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Camera/Bonnet Pitch"), new FloatGetterFunction(() => GetInstance().m_CameraBonnetPitchRoll), new FloatSetterFunction(v => GetInstance().m_CameraBonnetPitchRoll = v), 0.0f, 5.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Camera/Bonnet Speed"), new FloatGetterFunction(() => GetInstance().m_CameraBonnetSpeedScale), new FloatSetterFunction(v => GetInstance().m_CameraBonnetSpeedScale = v), 0.0f, 5.0f);
            // Bumper offsets repeat the bonnet offset ranges on their own three fields; the bumper
            // camera gets no roll, pitch or speed entries here.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Camera/Bumper Offset X"), new FloatGetterFunction(() => GetInstance().m_CameraBumperOffsetX), new FloatSetterFunction(v => GetInstance().m_CameraBumperOffsetX = v), -10.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Camera/Bumper Offset Y"), new FloatGetterFunction(() => GetInstance().m_CameraBumperOffsetY), new FloatSetterFunction(v => GetInstance().m_CameraBumperOffsetY = v), -10.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Camera/Bumper Offset Z"), new FloatGetterFunction(() => GetInstance().m_CameraBumperOffsetZ), new FloatSetterFunction(v => GetInstance().m_CameraBumperOffsetZ = v), -10.0f, 10.0f);

            // Collision items open a run of helper calls, each given the same root name; direct
            // entries resume at Flipped/.
            AddCollisionItemsToDebugMenu(name);

            AddNitroItemsToDebugMenu(name);
            AddLocalPlayerCarItemsToDebugMenu(name);
            AddShadowItemsToDebugMenu(name);
            AddCameraItemsToDebugMenu(name);
            AddMainMenuItemsToDebugMenu(name);
            AddPopupTipItemsToDebugMenu(name);

            // Adds the opponent health bar, car marker and power-up notification entries, which
            // share the HUD/ prefix with the message and spike strip entries above.
            AddHUDItemsToDebugMenu(name);

            // Adds the six outro banner timings.
            AddOutroItemsToDebugMenu(name);

            // Time in the air before the car counts as flipped, per the label, bounded 0 to 10.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Flipped/Time In Air To Flipped"), new FloatGetterFunction(() => GetInstance().m_TimeInAirToFlipped), new FloatSetterFunction(v => GetInstance().m_TimeInAirToFlipped = v), 0.0f, 10.0f);

            // Swipe thresholds on x and y are floats from 0 to 100. The nitro and handbrake
            // distances and tolerances below are ints from 0 to 200.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Swipe/Swipe threshold x"), new FloatGetterFunction(() => GetInstance().m_XSwipeThreshold), new FloatSetterFunction(v => GetInstance().m_XSwipeThreshold = v), 0.0f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Swipe/Swipe threshold y"), new FloatGetterFunction(() => GetInstance().m_YSwipeThreshold), new FloatSetterFunction(v => GetInstance().m_YSwipeThreshold = v), 0.0f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Swipe/Nitro min Dist"), new IntGetterFunction(() => GetInstance().m_SwipeNitroMinDistance), new IntSetterFunction(v => GetInstance().m_SwipeNitroMinDistance = v), 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Swipe/Nitro Tolerance"), new IntGetterFunction(() => GetInstance().m_SwipeNitroTolerance), new IntSetterFunction(v => GetInstance().m_SwipeNitroTolerance = v), 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Swipe/Handbrake min Dist"), new IntGetterFunction(() => GetInstance().m_SwipeHandbrakeMinDistance), new IntSetterFunction(v => GetInstance().m_SwipeHandbrakeMinDistance = v), 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Swipe/Handbrake Tolerance"), new IntGetterFunction(() => GetInstance().m_SwipeHandbrakeTolerance), new IntSetterFunction(v => GetInstance().m_SwipeHandbrakeTolerance = v), 0, 200);
            // Swipe game timeout, in seconds per the field name, bounded 0 to 10.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Swipe/Game Timeout"), new FloatGetterFunction(() => GetInstance().m_SwipeGameTimeoutSecs), new FloatSetterFunction(v => GetInstance().m_SwipeGameTimeoutSecs = v), 0.0f, 10.0f);
            // Time attack settings sit one level deeper, under Events/Time Attack/, and still use
            // the same root name.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Events/Time Attack/Checkpoint Bonus"), new FloatGetterFunction(() => GetInstance().m_TimeAttackCheckpointBonus), new FloatSetterFunction(v => GetInstance().m_TimeAttackCheckpointBonus = v), 0.0f, 100.0f);
            // Low time warning threshold, bounded 0 to 30.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Events/Time Attack/Low Time Warning Threshold"), new FloatGetterFunction(() => GetInstance().m_TimeAttackLowTimeWarningThreshold), new FloatSetterFunction(v => GetInstance().m_TimeAttackLowTimeWarningThreshold = v), 0.0f, 30.0f);

            // Multiplayer, quick race and post-race items are added in that order.
            AddMultiplayerItemsToDebugMenu(name);
            AddQuickRaceItemsToDebugMenu(name);
            AddPostRaceItemsToDebugMenu(name);
            // Tutorial handbrake speed, labelled in metres per second and bounded 5 to 60, so it
            // cannot be set to 0 from the menu.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Tutorial/min Handbrake speed m/s"), new FloatGetterFunction(() => GetInstance().m_MinimumHandbrakeSpeedTutorial), new FloatSetterFunction(v => GetInstance().m_MinimumHandbrakeSpeedTutorial = v), 5.0f, 60.0f);

            // Autolog query timeout, bounded 10 to 30.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Autolog/Query Timeout"), new FloatGetterFunction(() => GetInstance().m_AutologQueryTimeout), new FloatSetterFunction(v => GetInstance().m_AutologQueryTimeout = v), 10.0f, 30.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Autolog/Recommends Cache Refresh Time"), new FloatGetterFunction(() => GetInstance().m_AutologRecommendsCacheRefreshTime), new FloatSetterFunction(v => GetInstance().m_AutologRecommendsCacheRefreshTime = v), 30.0f, 20.0f );
        }

        /// <summary>
        /// Registers the HUD overlay entries under the root name passed in: opponent car health bar
        /// sizing and fading, car marker sizing, placement and visibility, and the power-up
        /// notification time. OnIntialiseDebugMenu calls it after the popup tip items.
        /// </summary>
        private void AddHUDItemsToDebugMenu(string name)
        {
            // Health bar geometry: height offset 0 to 20, height and width scales 0 to 5.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Opponent Car Health Bar/Height Offset"), new FloatGetterFunction(() => GetInstance().m_OpponentCarHealthBarHeightOffset), new FloatSetterFunction(v => GetInstance().m_OpponentCarHealthBarHeightOffset = v), 0.0f, 20.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Opponent Car Health Bar/Height Scale"), new FloatGetterFunction(() => GetInstance().m_OpponentCarHealthBarHeightScale), new FloatSetterFunction(v => GetInstance().m_OpponentCarHealthBarHeightScale = v), 0.0f, 5.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Opponent Car Health Bar/Width Scale"), new FloatGetterFunction(() => GetInstance().m_OpponentCarHealthBarWidthScale), new FloatSetterFunction(v => GetInstance().m_OpponentCarHealthBarWidthScale = v), 0.0f, 5.0f);
            // The fade-out distance factor is bounded 0 to 1, the range of a fraction.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Opponent Car Health Bar/Distance Factor FadeOut"), new FloatGetterFunction(() => GetInstance().m_OpponentCarHealthBarDistanceFactorFadeOut), new FloatSetterFunction(v => GetInstance().m_OpponentCarHealthBarDistanceFactorFadeOut = v), 0.0f, 1.0f);
            // The max scale has a floor of 0.1 while the min scale's floor is 0, and both stop at
            // 2. Each range is checked only on its own entry.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Opponent Car Health Bar/max Scale"), new FloatGetterFunction(() => GetInstance().m_OpponentCarHealthBarMaxScale), new FloatSetterFunction(v => GetInstance().m_OpponentCarHealthBarMaxScale = v), 0.1f, 2.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Opponent Car Health Bar/min Scale"), new FloatGetterFunction(() => GetInstance().m_OpponentCarHealthBarMinScale), new FloatSetterFunction(v => GetInstance().m_OpponentCarHealthBarMinScale = v), 0.0f, 2.0f);

            // Car Marker
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Marker/Height Dimension"), new FloatGetterFunction(() => GetInstance().m_CarMarkerHeight), new FloatSetterFunction(v => GetInstance().m_CarMarkerHeight = v), 0.0f, 5.0f);
            // Marker height offset, 0 to 20, the same range as the health bar's height offset.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Marker/Height Offset"), new FloatGetterFunction(() => GetInstance().m_CarMarkerHeightOffset), new FloatSetterFunction(v => GetInstance().m_CarMarkerHeightOffset = v), 0.0f, 20.0f);
            // Visible distances in front and behind start at 1, not 0, and go up to 200, each on
            // its own field.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Marker/Visible Distance Front"), new FloatGetterFunction(() => GetInstance().m_CarMarkerVisibleDistanceFront), new FloatSetterFunction(v => GetInstance().m_CarMarkerVisibleDistanceFront = v), 1.0f, 200.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Marker/Visible Distance Behind"), new FloatGetterFunction(() => GetInstance().m_CarMarkerVisibleDistanceBehind), new FloatSetterFunction(v => GetInstance().m_CarMarkerVisibleDistanceBehind = v), 1.0f, 200.0f);
            // Fade-in and fade-out distance factors are both bounded 0 to 1.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Marker/Distance Factor FadeIn"), new FloatGetterFunction(() => GetInstance().m_CarMarkerDistanceFactorFadeIn), new FloatSetterFunction(v => GetInstance().m_CarMarkerDistanceFactorFadeIn = v), 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Marker/Distance Factor FadeOut"), new FloatGetterFunction(() => GetInstance().m_CarMarkerDistanceFactorFadeOut), new FloatSetterFunction(v => GetInstance().m_CarMarkerDistanceFactorFadeOut = v), 0.0f, 1.0f);
            // Car marker max and min scale are both bounded 0 to 2, unlike the health bar, whose
            // max starts at 0.1.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Marker/max Scale"), new FloatGetterFunction(() => GetInstance().m_CarMarkerMaxScale), new FloatSetterFunction(v => GetInstance().m_CarMarkerMaxScale = v), 0.0f, 2.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Marker/min Scale"), new FloatGetterFunction(() => GetInstance().m_CarMarkerMinScale), new FloatSetterFunction(v => GetInstance().m_CarMarkerMinScale = v), 0.0f, 2.0f);
            // Ranking offset shares the 0 to 20 range of the height offsets.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Marker/Ranking Offset"), new FloatGetterFunction(() => GetInstance().m_CarMarkerRankingOffset), new FloatSetterFunction(v => GetInstance().m_CarMarkerRankingOffset = v), 0.0f, 20.0f);

            // Time for the power-up activation string, bounded 1 to 10.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Activate PowerUp String Time"), new FloatGetterFunction(() => GetInstance().m_PowerUpNotificationStringTime), new FloatSetterFunction(v => GetInstance().m_PowerUpNotificationStringTime = v), 1.0f, 10.0f);

        }

        /// <summary>
        /// Registers the outro banner timings under Outro/. Three banners, explode, escape and
        /// stop, each get a wait time and a display time: six floats in all, every one bounded 0 to
        /// 20.
        /// </summary>
        private void AddOutroItemsToDebugMenu(string name)
        {
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Outro/Outro Explode Banner Wait Time"), new FloatGetterFunction(() => GetInstance().m_OutroExplodeBannerWaitTime), new FloatSetterFunction(v => GetInstance().m_OutroExplodeBannerWaitTime = v), 0.0f, 20.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Outro/Outro Escape Banner Wait Time"), new FloatGetterFunction(() => GetInstance().m_OutroEscapeBannerWaitTime), new FloatSetterFunction(v => GetInstance().m_OutroEscapeBannerWaitTime = v), 0.0f, 20.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Outro/Outro Stop Banner Wait Time"), new FloatGetterFunction(() => GetInstance().m_OutroStopBannerWaitTime), new FloatSetterFunction(v => GetInstance().m_OutroStopBannerWaitTime = v), 0.0f, 20.0f);
            // Display times follow the wait times in the same explode, escape, stop order.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Outro/Outro Explode Banner Display Time"), new FloatGetterFunction(() => GetInstance().m_OutroExplodeBannerDisplayTime), new FloatSetterFunction(v => GetInstance().m_OutroExplodeBannerDisplayTime = v), 0.0f, 20.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Outro/Outro Escape Banner Display Time"), new FloatGetterFunction(() => GetInstance().m_OutroEscapeBannerDisplayTime), new FloatSetterFunction(v => GetInstance().m_OutroEscapeBannerDisplayTime = v), 0.0f, 20.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Outro/Outro Stop Banner Display Time"), new FloatGetterFunction(() => GetInstance().m_OutroStopBannerDisplayTime), new FloatSetterFunction(v => GetInstance().m_OutroStopBannerDisplayTime = v), 0.0f, 20.0f);

        }

        /// <summary>
        /// Registers car handling and effect entries under Cars/, with the handbrake entries one
        /// level deeper under Cars/Handbrake/. OnIntialiseDebugMenu calls it right after the
        /// controls and horizon tilt entries.
        /// </summary>
        private void AddCarActionItemsToDebugMenu(string name)
        {
            // Reverse acceleration scale is the only unbounded ValueAction<float> in this method;
            // every other entry here is a bounded float.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Reverse Acceleration Scale"), new ValueAction<float>(() => GetInstance().m_ReverseAccelerationScale, v => GetInstance().m_ReverseAccelerationScale = v));
            // Speed and acceleration scales share the range 0.1 to 2, so neither can be set to 0
            // from the menu.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Speed Scale"), new FloatGetterFunction(() => GetInstance().m_CarSpeedScale), new FloatSetterFunction(v => GetInstance().m_CarSpeedScale = v), 0.1f, 2f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Acceleration Scale"), new FloatGetterFunction(() => GetInstance().m_RaycastCarAccelerationScale), new FloatSetterFunction(v => GetInstance().m_RaycastCarAccelerationScale = v), 0.1f, 2f);
            // Max input angle is bounded 0 to 45, and turning torque below it 500 to 5000, the
            // highest floor in this method.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Turning max Input Angle"), new FloatGetterFunction(() => GetInstance().m_RaycastCarTurningMaxInputAngle), new FloatSetterFunction(v => GetInstance().m_RaycastCarTurningMaxInputAngle = v), 0.0f, 45.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Turning Torque"), new FloatGetterFunction(() => GetInstance().m_RaycastCarTurningTorque), new FloatSetterFunction(v => GetInstance().m_RaycastCarTurningTorque = v), 500.0f, 5000.0f);
            // The linear impulse entries, min and max speed and min and max scale, are all bounded
            // 0 to 1, each on its own field.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Linear Impulse min Speed"), new FloatGetterFunction(() => GetInstance().m_RaycastCarLinearImpulseMinSpeed), new FloatSetterFunction(v => GetInstance().m_RaycastCarLinearImpulseMinSpeed = v), 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Linear Impulse min Scale"), new FloatGetterFunction(() => GetInstance().m_RaycastCarLinearImpulseMinScale), new FloatSetterFunction(v => GetInstance().m_RaycastCarLinearImpulseMinScale = v), 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Linear Impulse max Speed"), new FloatGetterFunction(() => GetInstance().m_RaycastCarLinearImpulseMaxSpeed), new FloatSetterFunction(v => GetInstance().m_RaycastCarLinearImpulseMaxSpeed = v), 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Linear Impulse max Scale"), new FloatGetterFunction(() => GetInstance().m_RaycastCarLinearImpulseMaxScale), new FloatSetterFunction(v => GetInstance().m_RaycastCarLinearImpulseMaxScale = v), 0.0f, 1.0f);
            // Smoke slip angles: the minimum is bounded 0 to 20 and the maximum 0 to 30.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/min Slip Angle For Smoke"), new FloatGetterFunction(() => GetInstance().m_MinSlipAngleForSmoke), new FloatSetterFunction(v => GetInstance().m_MinSlipAngleForSmoke = v), 0.0f, 20.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/max Smoke Slip Angle"), new FloatGetterFunction(() => GetInstance().m_MaxSmokeSlipAngle), new FloatSetterFunction(v => GetInstance().m_MaxSmokeSlipAngle = v), 0.0f, 30.0f);
            // Handbrake min speed is bounded 0 to 30, and the speed scale below it 0 to 50.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Handbrake/min Speed"), new FloatGetterFunction(() => GetInstance().m_MinHandBrakeSpeed), new FloatSetterFunction(v => GetInstance().m_MinHandBrakeSpeed = v), 0.0f, 30.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Handbrake/Speed Scale"), new FloatGetterFunction(() => GetInstance().m_HandbrakeSpeedScale), new FloatSetterFunction(v => GetInstance().m_HandbrakeSpeedScale = v), 0.0f, 50.0f);
            // The Handbrake Yaw Speed Scale label writes m_OverdriveHandbrakeYawSpeedScale,
            // bounded 0 to 1.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Handbrake/Handbrake Yaw Speed Scale"), new FloatGetterFunction(() => GetInstance().m_OverdriveHandbrakeYawSpeedScale), new FloatSetterFunction(v => GetInstance().m_OverdriveHandbrakeYawSpeedScale = v), 0.0f, 1.0f);
            // Max smoke particle system rate, bounded 0 to 50.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/max Smoke Particle System Rate"), new FloatGetterFunction(() => GetInstance().m_MaxSmokeParticleSystemRate), new FloatSetterFunction(v => GetInstance().m_MaxSmokeParticleSystemRate = v), 0.0f, 50.0f);
            // Off-road noise frequency and height are both bounded 0 to 1.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Offroad Noise Frequency"), new FloatGetterFunction(() => GetInstance().m_OffroadNoiseFrequency), new FloatSetterFunction(v => GetInstance().m_OffroadNoiseFrequency = v), 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Cars/Offroad Noise Height"), new FloatGetterFunction(() => GetInstance().m_OffroadNoiseHeight), new FloatSetterFunction(v => GetInstance().m_OffroadNoiseHeight = v), 0.0f, 1.0f);
        }
    }
}
