using System;
using cynovik.debug;
using general;
using Microsoft.Xna.Framework;

namespace sydaro.debug
{
    public partial class Tweaks
    {
        /// <summary>
        /// Registers the driver action tuning values under name plus "Driver Actions/", with one
        /// more path level for each action such as Near Miss, Evade or Drift. The two trailing
        /// numbers on each call are the lowest and highest value the menu offers for that entry.
        /// </summary>
        private void AddDriverActionItemsToDebugMenu(string name)
        {
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Combo Timeout"), m_DriverActionComboTimeout, 0.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Powerup Recharge Per 100 points"), m_PowerupRechargePer100Points, 0.0f, 10.0f);
            // The entry and exit thresholds share the same 1 to 10 range. The reset distance two
            // entries below can go much further, up to 50.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Near Miss/Entry Distance Threshold"), m_NearMissEntryDistanceThreshold, 1.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Near Miss/Exit Distance Threshold"), m_NearMissExitDistanceThreshold, 1.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Near Miss/reset Distance"), m_NearMissResetDistance, 1.0f, 50.0f);
            // This minimum speed has no unit in its label, unlike the Drift and CleanRun speeds
            // further down, which are stated in KPH.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Near Miss/min Speed"), m_NearMissMinSpeed, 1.0f, 30.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Near Miss/min Relative Speed"), m_NearMissMinRelativeSpeed, 0.0f, 20.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Near Miss/Points"), m_NearMissPoints, 1.0f, 200.0f);
            // Evade and Pursuit are registered as matching triples of radius, minimum activation
            // time and points. Their ranges are 1 to 1000, 0 to 10 and 1 to 1000 in both groups.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Evade/Cop Car Outer Radius"), m_EvadeCopCarRadius, 1.0f, 1000.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Evade/Minimum Activation Time"), m_EvadeMinimumTime, 0.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Evade/Activation Points"), m_EvadePoints, 1.0f, 1000.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Pursuit/Cop Car Inner Radius"), m_PursuitCopCarRadius, 1.0f, 1000.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Pursuit/Minimum Activation Time"), m_PursuitMinimumTime, 0.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Pursuit/Activation Points"), m_PursuitPoints, 1.0f, 1000.0f);
            // The high speed value starts at 30, not at zero or one as most entries here do.
            // Points per second are tuned separately on the next line.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/High Speed"), m_HighSpeed, 30.0f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/High Speed Points Per Second"), m_HighSpeedPointsPerSecond, 1.0f, 200.0f);
            // The lower bound of 1 keeps this multiplier from being set below one through the
            // menu.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Universal Action Points Multiplier"), m_UniversalActionPointsMultiplier, 1.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Air Time/Time Threshold"), m_AirTimeThreshold, 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Air Time/Cooldown"), m_AirTimeCooldown, 0.0f, 2.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Air Time/Points Per Iteration"), m_AirTimePointsPerIteration, 1.0f, 200.0f);
            // This range of 0 to 10 ends where the Soft and Hard ranges begin. Any menu setting
            // therefore leaves the minimum at or below both of them.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Nudge/Collision Strength min"), m_NudgeCollisionMin, 0.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Nudge/Collision Strength Soft"), m_NudgeCollisionStrengthSoft, 10.0f, 50.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Nudge/Collision Strength Hard"), m_NudgeCollisionStrengthHard, 10.0f, 50.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Nudge/Maximum Time"), m_NudgeMaximumTime, 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Nudge/Cooldown Time"), m_NudgeCooldownTime, 1.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Nudge/Points"), m_NudgePoints, 1.0f, 1000.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Nitro/Points Per Iteration"), m_NitroPointsPerIteration, 1.0f, 50.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Grind/min Speed"), m_GrindMinSpeed, 1.0f, 20.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Grind/Points Per Iteration"), m_GrindPointsPerIteration, 1.0f, 50.0f);
            // The range starts at 0.01, so the menu cannot set a zero grind iteration time.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Grind/Points Iteration Time"), m_GrindPointsIterationTime, 0.01f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Drift/min Slip Angle"), m_DriftMinSlipAngle, 0.0f, 180.0f);
            // Stored in kilometres per hour. The 200 ceiling is about 55.6 metres per second.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Drift/min Speed (KPH)"), m_DriftMinSpeedKPH, 1.0f, 200.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Drift/min Time"), m_DriftMinTime, 0.0f, 10.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Drift/Points Per Iteration"), m_DriftPointsPerIteration, 0.0f, 100.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Drift/Iteration Time"), m_DriftPointsIterationTime, 0.0f, 2.0f);
            // Also in kilometres per hour. Here the range starts at 0 rather than 1.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/CleanRun/min Speed (KPH)"), m_CleanRunMinSpeedKPH, 0.0f, 200.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/CleanRun/Time"), m_CleanRunTime, 0.0f, 20.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/CleanRun/Points"), m_CleanRunPoints, 0.0f, 1000.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Handbrake180/min Angular Velocity"), m_HandbrakeActionMinAngularVelocity, 0.0f, 60.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Handbrake180/Angle Tolerance"), m_HandbrakeActionAngleTolerance, 0.0f, 90.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Handbrake180/Points"), m_HandbrakeActionPoints, 0.0f, 1000.0f);
            // Checkpoint, WinEvent, MovingUp and Cop Takedown points all share the 0 to 1000
            // range.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Checkpoint/Points"), m_CheckpointActionPoints, 0.0f, 1000.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/WinEvent/Points"), m_WinEventPoints, 0.0f, 1000.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/MovingUp/Timeout"), m_MovingUpTimeOut, 0.0f, 20.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/MovingUp/Points"), m_MovingUpPoints, 0.0f, 1000.0f);
            // The menu label says points, but the value it edits is m_CopTakedownBountyValue.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Cop Takedown/points"), m_CopTakedownBountyValue, 0.0f, 1000.0f);
        }
    }
}
