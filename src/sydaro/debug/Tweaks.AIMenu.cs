using System.Linq;
using cynovik.debug;
using general;
using Microsoft.Xna.Framework.Graphics;

namespace sydaro.debug
{
    public partial class Tweaks
    {
        /// <summary>
        /// Registers the AI tuning fields as debug menu entries under the given menu name; each
        /// call passes a field with the lower and upper bound of its slider. The bounds limit only
        /// what the menu offers: nothing in this method keeps a min field below its max partner or
        /// makes Easy values differ from Hard ones. A new AI tweak field needs a matching call here
        /// to show up among these entries.
        /// </summary>
        private void AddAIItemsToDebugMenu(string name)
        {
            // AI
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Steering Scale"), m_AiSteeringScale, 0, 1);
            // The noise speed slider is capped at 0.4, while the aligning strength and noise scale
            // beside it run to 1 and 3.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Steering Noise Speed"), m_AiSteeringNoiseSpeed, 0, 0.4f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Steering Noise Aligning Strength"), m_AiSteeringNoiseAligningStrength, 0, 1);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Steering Noise Scale"), m_AiSteeringNoiseScale, 0, 3);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Collision Look Ahead Time"), m_AiCollisionLookAheadTime, 0, 10);
            // The min and max Look Ahead Distance share the 0 to 500 span, and the menu lets min
            // be raised above max. Code reading both cannot rely on their order from this menu
            // alone.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/min Look Ahead Distance"), m_AiMinLookAheadDistance, 0, 500);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/max Look Ahead Distance"), m_AiMaxLookAheadDistance, 0, 500);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Brake Look Ahead Time"), m_AiBrakeLookAheadTime, 0, 5);
            // Easy and Hard entries come in pairs with identical ranges, so both difficulties can
            // be tuned across the same span.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/max Nitro Wait Time (Easy)"), m_AiMaxNitroWaitTimeEasy, 0, 500);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/max Nitro Wait Time (Hard)"), m_AiMaxNitroWaitTimeHard, 0, 500);
            // Units differ between entries: as their labels state, this one is in KPH while the
            // in-control speed below is in m/s, so convert before comparing them.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/min Nitro Speed (KPH)"), m_AiMinNitroSpeedKPH, 0, 100);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/max Powerup Wait Time (Easy)"), m_AiMaxPowerupWaitTimeEasy, 0, 120);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/max Powerup Wait Time (Hard)"), m_AiMaxPowerupWaitTimeHard, 0, 120);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Minimum In Control Speed m/s"), m_AiInControlSpeed, 0, 50);
            // The full damage timer runs to 25 while the after-collision timer below is limited to
            // 5.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Full damage timer"), m_AiCollisionDamageTime, 0, 25);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/After Collision Damage Timer"), m_AiAfterCollisionDamageTime, 0, 5);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/max dist from powerup to take damage"), m_MaxPowerUpDistanceDamage, 0, 25);
            // The brake assist min and max scale share the 0 to 25 range and are not kept in order
            // by the menu.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Brake Assist min Scale"), m_AiMinGripBrakeAssistControllerScale, 0, 25);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Brake Assist max Scale"), m_AiMaxGripBrakeAssistControllerScale, 0, 25);

            // This racer entry is registered apart from the other racer items further down, and
            // its label drops the "Rubber Banding" wording that the field name carries.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Boosting Scale"), m_AiRacerRubberBandingBoostingScale, 0, 1);

            // From here to the Respawn Distance entry, every item belongs to the cop labels.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Rubber Banding/Boosting Scale"), m_AiCopRubberBandingBoostingScale, 0, 1);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Passing/Lateral Offset"), m_AiCopLateralPassingOffset, 0, 10);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Passing/min Distance"), m_AiCopMinLateralPassingDistance, 0, 70);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Passing/Passed Target Distance"), m_AiCopMinPassedTargetDistance, 0, 30);
            // All twelve cop action weights, an Easy and a Hard entry per action, share the 0 to
            // 20 range. From the menu no single action can be given a higher ceiling than the
            // others.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Weights/Pursue Easy"), m_AiCopPursueEasyWeight, 0, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Weights/Pursue Hard"), m_AiCopPursueHardWeight, 0, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Weights/Spike Strip Easy"), m_AiCopSpikeStripEasyWeight, 0, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Weights/Spike Strip Hard"), m_AiCopSpikeStripHardWeight, 0, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Weights/Bash Easy"), m_AiCopBashEasyWeight, 0, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Weights/Bash Hard"), m_AiCopBashHardWeight, 0, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Weights/Roadblock Easy"), m_AiCopRoadblockEasyWeight, 0, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Weights/Roadblock Hard"), m_AiCopRoadblockHardWeight, 0, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Weights/EMP Easy"), m_AiCopEMPEasyWeight, 0, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Weights/EMP Hard"), m_AiCopEMPHardWeight, 0, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Weights/Block Easy"), m_AiCopBlockEasyWeight, 0, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Weights/Block Hard"), m_AiCopBlockHardWeight, 0, 20);
            // The Bash offset and the two swerve distances are the only cop action entries whose
            // range includes negative values, from -10 to 10. Code using them has to accept values
            // below zero.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Bash/Rubber Banding Offset"), m_AiCopBashRubberBandingOffset, -10, 10);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Bash/min Swerve Distance"), m_AiCopBashMinSwerveDistance, -10, 10);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Bash/max Swerve Distance"), m_AiCopBashMaxSwerveDistance, -10, 10);
            // The spike strip offsets run to 100, while the roadblock offsets also run to 100 and
            // the EMP and Block offsets and lengths run to 80. Check the bound of the exact entry
            // before tuning.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Spike Strip/Easy Rubber Banding Offset"), m_AiCopSpikeStripEasyRubberBandingOffset, 0, 100);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Spike Strip/Hard Rubber Banding Offset"), m_AiCopSpikeStripHardRubberBandingOffset, 0, 100);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Spike Strip/Lateral Aligning Length"), m_AiCopSpikeStripLateralAligningLength, 0, 20);

            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Roadblock/Easy Rubber Banding Offset"), m_AiCopRoadblockEasyRubberBandingOffset, 0, 100);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Roadblock/Hard Rubber Banding Offset"), m_AiCopRoadblockHardRubberBandingOffset, 0, 100);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/EMP/Easy Rubber Banding Offset"), m_AiCopEMPEasyRubberBandingOffset, 0, 80);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/EMP/Hard Rubber Banding Offset"), m_AiCopEMPHardRubberBandingOffset, 0, 80);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Block/Easy Rubber Banding Offset"), m_AiCopBlockEasyRubberBandingOffset, 0, 80);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Block/Hard Rubber Banding Offset"), m_AiCopBlockHardRubberBandingOffset, 0, 80);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Block/Easy Length"), m_AiCopBlockEasyLength, 0, 80);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Actions/Block/Hard LEngth"), m_AiCopBlockHardLength, 0, 80);
            // The cop Easy rubberbanding block mirrors the Hard block below it item for item with
            // the same ranges. The Panic, Match and Relax distances are independent sliders, and
            // no ordering between them is enforced here.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Rubberbanding/Easy/Panic Distance"), m_AiCopPanicDistanceEasy, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Rubberbanding/Easy/Match Distance"), m_AiCopMatchDistanceEasy, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Rubberbanding/Easy/Relax Distance"), m_AiCopRelaxDistanceEasy, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Rubberbanding/Easy/Relax Speed Scale"), m_AiCopRelaxSpeedScaleEasy, 0, 1);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Rubberbanding/Easy/min Speed (KPH)"), m_AiCopMinSpeedKPHEasy, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Rubberbanding/Easy/Speed Limit Noise Strength (KPH)"), m_AiCopSpeedLimitNoiseStrengthEasy, 0, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Rubberbanding/Easy/Behind Acceleration"), m_AiCopBehindAccelerationEasy, 0, 4);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Rubberbanding/Easy/Panic Acceleration"), m_AiCopPanicAccelerationEasy, 0, 4);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Rubberbanding/Hard/Panic Distance"), m_AiCopPanicDistanceHard, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Rubberbanding/Hard/Match Distance"), m_AiCopMatchDistanceHard, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Rubberbanding/Hard/Relax Distance"), m_AiCopRelaxDistanceHard, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Rubberbanding/Hard/Relax Speed Scale"), m_AiCopRelaxSpeedScaleHard, 0, 1);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Rubberbanding/Hard/min Speed (KPH)"), m_AiCopMinSpeedKPHHard, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Rubberbanding/Hard/Speed Limit Noise Strength (KPH)"), m_AiCopSpeedLimitNoiseStrengthHard, 0, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Rubberbanding/Hard/Behind Acceleration"), m_AiCopBehindAccelerationHard, 0, 4);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Rubberbanding/Hard/Panic Acceleration"), m_AiCopPanicAccelerationHard, 0, 4);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/max Distance Ahead"), m_AiCopMaxDistanceAhead, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/min Takedown Speed"), m_AiCopMinTakedownSpeed, 0, 200);
            // Both takedown distances may be set from -20 to 20, so either may end up negative or
            // the min above the max.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/min Takedown Distance"), m_AiCopMinTakedownDistance, -20, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/max Takedown Distance"), m_AiCopMaxTakedownDistance, -20, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Turn Around Distance Ahead"), m_AiCopTurnAroundDistanceAhead, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Turn Around Distance Behind"), m_AiCopTurnAroundDistanceBehind, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Nitro min Distance Behind"), m_AiCopNitroMinDistanceBehind, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/min Powerup Speed"), m_AiCopMinPowerupSpeed, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Spike min Distance Ahead"), m_AiCopMinSpikeDistance, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Spike max Distance Ahead"), m_AiCopMaxSpikeDistance, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Spike max Lateral Distance"), m_AiCopMinSpikeLateralDistance, 0, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/EMP min Distance Behind"), m_AiCopMinEMPDistance, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/EMP max Distance Behind"), m_AiCopMaxEMPDistance, 0, 200);
            // The respawn distance runs to 500, beyond the 200 limit used by the other cop
            // distances.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Cop/Respawn Distance"), m_RespawnCopDistance, 0, 500);

            // The racer distances ahead may go down to -100, while every cop distance in this
            // method starts at 0.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Defensive min Distance Ahead"), m_AiRacerDefensiveMinDistanceAhead, -100, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Defensive max Distance Ahead"), m_AiRacerDefensiveMaxDistanceAhead, -100, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Defensive Align Scale"), m_AiRacerDefensiveAlignScale, 0, 1);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Nitro min Distance Ahead"), m_AiRacerNitroMinDistanceAhead, -100, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/max Nitro Wait Time (Easy)"), m_AiRacerMaxNitroWaitTimeEasy, 0, 500);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/max Nitro Wait Time (Hard)"), m_AiRacerMaxNitroWaitTimeHard, 0, 500);
            // The racer rubberbanding entries repeat the cop layout with separate fields. Tuning
            // one kind of AI leaves the other kind's values unchanged.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Rubberbanding/Easy/Panic Distance"), m_AiRacerPanicDistanceEasy, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Rubberbanding/Easy/Match Distance"), m_AiRacerMatchDistanceEasy, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Rubberbanding/Easy/Relax Distance"), m_AiRacerRelaxDistanceEasy, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Rubberbanding/Easy/Relax Speed Scale"), m_AiRacerRelaxSpeedScaleEasy, 0, 1);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Rubberbanding/Easy/min Speed (KPH)"), m_AiRacerMinSpeedKPHEasy, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Rubberbanding/Easy/Speed Limit Noise Strength (KPH)"), m_AiRacerSpeedLimitNoiseStrengthEasy, 0, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Rubberbanding/Easy/Behind Acceleration"), m_AiRacerBehindAccelerationEasy, 0, 4);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Rubberbanding/Easy/Panic Acceleration"), m_AiRacerPanicAccelerationEasy, 0, 4);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Rubberbanding/Hard/Panic Distance"), m_AiRacerPanicDistanceHard, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Rubberbanding/Hard/Match Distance"), m_AiRacerMatchDistanceHard, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Rubberbanding/Hard/Relax Distance"), m_AiRacerRelaxDistanceHard, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Rubberbanding/Hard/Relax Speed Scale"), m_AiRacerRelaxSpeedScaleHard, 0, 1);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Rubberbanding/Hard/min Speed (KPH)"), m_AiRacerMinSpeedKPHHard, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Rubberbanding/Hard/Speed Limit Noise Strength (KPH)"), m_AiRacerSpeedLimitNoiseStrengthHard, 0, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Rubberbanding/Hard/Behind Acceleration"), m_AiRacerBehindAccelerationHard, 0, 4);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Rubberbanding/Hard/Panic Acceleration"), m_AiRacerPanicAccelerationHard, 0, 4);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Oil min Distance Ahead"), m_AiRacerMinOilDistance, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Oil max Distance Ahead"), m_AiRacerMaxOilDistance, 0, 200);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Oil max Lateral Distance"), m_AiRacerMinOilLateralDistance, 0, 20);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Oil Slick min Speed"), m_AiRacerMinOilSlickSpeed, 0, 100);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Roadblock Evasion Distance"), m_AiRacerRoadblockEvasionDistance, 0, 200);
            // Both avoid chances are bounded 0 to 1.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Roadblock Avoid Chance (Easy)"), m_AiRacerRoadblockAvoidChanceEasy, 0, 1);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Racer/Roadblock Avoid Chance (Hard)"), m_AiRacerRoadblockAvoidChanceHard, 0, 1);

            // Easy Rubberbanding
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Rubberbanding/Easy/Relax/Dist min"), m_AiRubberBandRelaxDistMinEasy, 0, 700);
            // This global Rubberbanding group is separate from the Cop and Racer Rubberbanding
            // groups above and edits different fields. Its distances run to 700 rather than 200,
            // and its Speed entries are bounded 0 to 1, unlike the KPH entries elsewhere.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Rubberbanding/Easy/Relax/Dist max"), m_AiRubberBandRelaxDistMaxEasy, 0, 700);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Rubberbanding/Easy/Relax/Speed min"), m_AiRubberBandRelaxSpeedMinEasy, 0, 1);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Rubberbanding/Easy/Relax/Speed max"), m_AiRubberBandRelaxSpeedMaxEasy, 0, 1);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Rubberbanding/Easy/Panic/Dist min"), m_AiRubberBandPanicDistMinEasy, 0, 700);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Rubberbanding/Easy/Panic/Dist max"), m_AiRubberBandPanicDistMaxEasy, 0, 700);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Rubberbanding/Easy/Panic/Speed min"), m_AiRubberBandPanicSpeedMinEasy, 0, 1);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Rubberbanding/Easy/Panic/Speed max"), m_AiRubberBandPanicSpeedMaxEasy, 0, 1);

            // Hard Rubberbanding
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Rubberbanding/Hard/Relax/Dist min"), m_AiRubberBandRelaxDistMinHard, 0, 700);
            // The Hard group mirrors the Easy group item for item with identical ranges. Changing
            // a range in one group leaves the other untouched, so keep them in step by hand if
            // both difficulties should be tunable across the same span.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Rubberbanding/Hard/Relax/Dist max"), m_AiRubberBandRelaxDistMaxHard, 0, 700);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Rubberbanding/Hard/Relax/Speed min"), m_AiRubberBandRelaxSpeedMinHard, 0, 1);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Rubberbanding/Hard/Relax/Speed max"), m_AiRubberBandRelaxSpeedMaxHard, 0, 1);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Rubberbanding/Hard/Panic/Dist min"), m_AiRubberBandPanicDistMinHard, 0, 700);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Rubberbanding/Hard/Panic/Dist max"), m_AiRubberBandPanicDistMaxHard, 0, 700);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Rubberbanding/Hard/Panic/Speed min"), m_AiRubberBandPanicSpeedMinHard, 0, 1);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Rubberbanding/Hard/Panic/Speed max"), m_AiRubberBandPanicSpeedMaxHard, 0, 1);
        }
    }
}
