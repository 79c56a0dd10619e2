/*
 * Holds a large set of float, bool, int, uint and string settings as instance fields of one shared
 * Tweaks object, and exposes some of them through static getters. Each static getter calls
 * GetInstance and reads one field from whatever object s_TweaksInstance refers to at that moment,
 * so callers never need a Tweaks reference of their own. Reset swaps in a new Tweaks, and every
 * getter call after that reads the new object's fields. Points values are stored as float like
 * everything else but handed out as int, truncated by the cast.
 */
namespace sydaro.debug
{
    public partial class Tweaks
    {
        private bool m_PlaceholderEnabled;
        private float m_ReverseDelay;
        private float m_DriverActionComboTimeout;
        private float m_PowerupRechargePer100Points;
        /// <summary>
        /// Entry and exit thresholds are separate fields. Their getters return each one as stored,
        /// and nothing in this file compares them or keeps one above the other.
        /// </summary>
        private float m_NearMissEntryDistanceThreshold;
        private float m_NearMissExitDistanceThreshold;
        private float m_NearMissResetDistance;
        private float m_NearMissMinSpeed;
        private float m_NearMissMinRelativeSpeed;
        /// <summary>
        /// Stored as float, but GetNearMissPoints casts it to int, so a stored 49.9 reaches callers
        /// as 49.
        /// </summary>
        private float m_NearMissPoints;
        private float m_EvadeCopCarRadius;
        /// <summary>
        /// GetEvadePoints hands this out truncated to int, the same way the other points fields
        /// are.
        /// </summary>
        private float m_EvadePoints;
        private float m_EvadeMinimumTime;
        private float m_PursuitCopCarRadius;
        /// <summary>
        /// GetPursuitPoints returns this truncated to int, so a fractional part set here is lost to
        /// callers.
        /// </summary>
        private float m_PursuitPoints;
        private float m_PursuitMinimumTime;
        private float m_HighSpeed;
        /// <summary>
        /// Read through GetHighSpeedPointsPerSecond as an int, so a rate such as 7.5 per second
        /// reaches callers as 7.
        /// </summary>
        private float m_HighSpeedPointsPerSecond;
        /// <summary>
        /// Unlike the points fields, this multiplier's getter returns float, so fractional values
        /// such as 1.25 reach callers intact.
        /// </summary>
        private float m_UniversalActionPointsMultiplier;
        private float m_AirTimeThreshold;
        private float m_AirTimeCooldown;
        /// <summary>
        /// Cast to int by GetAirTimePointsPerIteration. The iteration time beside it stays float.
        /// </summary>
        private float m_AirTimePointsPerIteration;
        private float m_AirTimeIterationTime;
        /// <summary>
        /// Minimum, soft and hard collision values are three independent fields. Their getters
        /// return them unchanged, and no ordering between them is checked here.
        /// </summary>
        private float m_NudgeCollisionMin;
        private float m_NudgeCollisionStrengthSoft;
        private float m_NudgeCollisionStrengthHard;
        private float m_NudgeMaximumTime;
        private float m_NudgeCooldownTime;
        /// <summary>
        /// GetNudgePoints truncates this to int before returning it.
        /// </summary>
        private float m_NudgePoints;
        private float m_NitroPointsPerIteration;
        private float m_NitroPointsIterationTime;
        private float m_GrindMinSpeed;
        private float m_GrindPointsPerIteration;
        private float m_GrindPointsIterationTime;
        private float m_DriftMinSlipAngle;
        private float m_DriftMinSpeedKPH;
        private float m_DriftMinTime;
        private float m_DriftPointsPerIteration;
        private float m_DriftPointsIterationTime;
        private float m_CleanRunMinSpeedKPH;
        private float m_CleanRunTime;
        private float m_CleanRunPoints;
        private float m_HandbrakeActionMinAngularVelocity;
        private float m_HandbrakeActionAngleTolerance;
        private float m_HandbrakeActionPoints;
        private float m_CheckpointActionPoints;
        private float m_WinEventPoints;
        private float m_MovingUpTimeOut;
        private float m_MovingUpPoints;

        private float m_TrafficMinSpawnDistance;
        private float m_TrafficMaxSpawnDistance;
        private float m_TrafficDestroyDistance;
        private float m_TrafficSameDirectionSpeed;
        private float m_TrafficOppositeDirectionSpeed;
        private float m_TrafficTyrePhysicsMinSpeed;
        private float m_TrafficMaxTyreImpulseSlipAngle;
        private float m_TrafficMaxTyreImpulse;

        /// <summary>
        /// A plain bool switch, returned unchanged by GetBrakeAssistEnabled.
        /// </summary>
        private bool m_BrakeAssistEnabled;
        private float m_ReverseAccelerationScale ;
        private bool m_SwipeTriggersHandBrake;
        private float m_SteeringDeadZone;
        private float m_DriftingDeadZone;
        private float m_CarSpeedScale;
        private float m_RaycastCarAccelerationScale;
        private float m_RaycastCarTurningMaxInputAngle;
        private float m_RaycastCarTurningTorque;
        /// <summary>
        /// Min/max speed and min/max scale form two pairs with four separate getters. The getters
        /// do no interpolation or clamping between the bounds; they return each value as stored.
        /// </summary>
        private float m_RaycastCarLinearImpulseMinSpeed;
        private float m_RaycastCarLinearImpulseMinScale;
        private float m_RaycastCarLinearImpulseMaxSpeed;
        private float m_RaycastCarLinearImpulseMaxScale;

        // Smoking/drifting tweakables
        private float m_MinSlipAngleForSmoke;
        private float m_MaxSmokeSlipAngle;
        private float m_MaxSmokeParticleSystemRate;

        // Handbrake tweakables
        private float m_MinHandBrakeSpeed;
        private float m_HandbrakeSpeedScale;
        private float m_OverdriveHandbrakeYawSpeedScale;

        // Offroad tweakables
        private float m_OffroadNoiseFrequency;
        private float m_OffroadNoiseHeight;

        // Camera tweakables
        private float m_TrackCullingDistance;

        // AI tweakables
        private float m_AiSteeringScale;
        private float m_AiSteeringNoiseSpeed;
        private float m_AiSteeringNoiseAligningStrength;
        private float m_AiSteeringNoiseScale;
        private float m_AiCollisionLookAheadTime;
        private float m_AiMinLookAheadDistance;
        private float m_AiMaxLookAheadDistance;
        private float m_AiBrakeLookAheadTime;
        /// <summary>
        /// Easy and Hard variants are kept as separate fields. Nothing in this file picks between
        /// them by difficulty.
        /// </summary>
        private float m_AiMaxNitroWaitTimeEasy;
        private float m_AiMaxNitroWaitTimeHard;
        private float m_AiMinNitroSpeedKPH;
        private float m_AiMaxPowerupWaitTimeEasy;
        private float m_AiMaxPowerupWaitTimeHard;
        private float m_AiStuckTimer;
        private float m_AiStuckReverseTimer;
        private float m_AiMinStuckSpeed;
        private float m_AiRacerRubberBandingBoostingScale;
        private float m_AiCopRubberBandingBoostingScale;

        private float m_AiCopLateralPassingOffset;

        private float m_AiCopMinLateralPassingDistance;

        private float m_AiCopMinPassedTargetDistance;

        /// <summary>
        /// Each cop action has its own Easy and Hard weight. These fields are not normalised
        /// against each other here, so their sum is whatever is stored.
        /// </summary>
        private float m_AiCopPursueEasyWeight;

        private float m_AiCopPursueHardWeight;

        private float m_AiCopSpikeStripEasyWeight;

        private float m_AiCopSpikeStripHardWeight;

        private float m_AiCopBashEasyWeight;

        private float m_AiCopBashHardWeight;

        private float m_AiCopRoadblockEasyWeight;

        private float m_AiCopRoadblockHardWeight;

        private float m_AiCopEMPEasyWeight;

        private float m_AiCopEMPHardWeight;

        private float m_AiCopBlockEasyWeight;

        private float m_AiCopBlockHardWeight;

        private float m_AiCopBashRubberBandingOffset;

        private float m_AiCopBashMinSwerveDistance;

        private float m_AiCopBashMaxSwerveDistance;

        private float m_AiCopSpikeStripEasyRubberBandingOffset;
        private float m_AiCopSpikeStripHardRubberBandingOffset;

        private float m_AiCopSpikeStripLateralAligningLength;

        private float m_AiCopRoadblockEasyRubberBandingOffset;
        private float m_AiCopRoadblockHardRubberBandingOffset;

        private float m_AiCopEMPEasyRubberBandingOffset;
        private float m_AiCopEMPHardRubberBandingOffset;

        private float m_AiCopBlockEasyRubberBandingOffset;
        private float m_AiCopBlockHardRubberBandingOffset;

        private float m_AiCopBlockEasyLength;

        private float m_AiCopBlockHardLength;

        private float m_AiCopPanicDistanceEasy;

        private float m_AiCopMatchDistanceEasy;

        private float m_AiCopRelaxDistanceEasy;

        private float m_AiCopRelaxSpeedScaleEasy;

        private float m_AiCopMinSpeedKPHEasy;

        private float m_AiCopSpeedLimitNoiseStrengthEasy;

        private float m_AiCopBehindAccelerationEasy;

        private float m_AiCopPanicAccelerationEasy;

        private float m_AiCopPanicDistanceHard;

        private float m_AiCopMatchDistanceHard;

        private float m_AiCopRelaxDistanceHard;

        private float m_AiCopRelaxSpeedScaleHard;

        private float m_AiCopMinSpeedKPHHard;

        private float m_AiCopSpeedLimitNoiseStrengthHard;

        private float m_AiCopBehindAccelerationHard;

        private float m_AiCopPanicAccelerationHard;

        /// <summary>
        /// Stored here as a plain float, with no link to the Easy/Hard distance sets above.
        /// </summary>
        private float m_AiCopMaxDistanceAhead;

        private float m_AiCopMinTakedownSpeed;

        private float m_AiCopMinTakedownDistance;

        private float m_AiCopMaxTakedownDistance;

        private float m_AiCopTurnAroundDistanceAhead;

        private float m_AiCopTurnAroundDistanceBehind;

        private float m_AiCopNitroMinDistanceBehind;

        private float m_AiCopMinPowerupSpeed;


        private float m_AiRacerMaxNitroWaitTimeEasy;

        private float m_AiRacerMaxNitroWaitTimeHard;

        

        private float m_AiCopMinSpikeDistance;

        private float m_AiCopMaxSpikeDistance;

        private float m_AiCopMinSpikeLateralDistance;

        private float m_AiCopMinEMPDistance;

        private float m_AiCopMaxEMPDistance;


        private float m_AiRacerNitroMinDistanceAhead;

        private float m_AiRacerDefensiveMinDistanceAhead;

        private float m_AiRacerDefensiveMaxDistanceAhead;

        private float m_AiRacerDefensiveAlignScale;


        // AI racer specific tweakable values (all values below labelled as Easy are calculated based on
        //      AI racers ranking relative to the player during the race)
        private float m_AiRacerPanicDistanceEasy;

        private float m_AiRacerMatchDistanceEasy;

        private float m_AiRacerRelaxDistanceEasy;

        private float m_AiRacerRelaxSpeedScaleEasy;

        private float m_AiRacerMinSpeedKPHEasy;

        private float m_AiRacerSpeedLimitNoiseStrengthEasy;

        private float m_AiRacerBehindAccelerationEasy;

        private float m_AiRacerPanicAccelerationEasy;


        // Racer tweakables based on race ranking when player is on Hard difficulty.
        private float m_AiRacerPanicDistanceHard;

        private float m_AiRacerMatchDistanceHard;

        private float m_AiRacerRelaxDistanceHard;

        private float m_AiRacerRelaxSpeedScaleHard;

        private float m_AiRacerMinSpeedKPHHard;

        private float m_AiRacerSpeedLimitNoiseStrengthHard;

        private float m_AiRacerBehindAccelerationHard;

        private float m_AiRacerPanicAccelerationHard;


        private float m_AiRacerMinOilDistance;

        private float m_AiRacerMaxOilDistance;

        private float m_AiRacerMinOilLateralDistance;

        private float m_AiRacerMinOilSlickSpeed;

        private float m_AiRacerRoadblockEvasionDistance;

        private float m_AiRacerRoadblockAvoidChanceEasy;

        private float m_AiRacerRoadblockAvoidChanceHard;

        // Rubber band tweaking over time
        private float m_AiRubberBandRelaxDistMinEasy;
        private float m_AiRubberBandRelaxDistMaxEasy;
        private float m_AiRubberBandRelaxSpeedMinEasy;
        private float m_AiRubberBandRelaxSpeedMaxEasy;

        private float m_AiRubberBandPanicDistMinEasy;
        private float m_AiRubberBandPanicDistMaxEasy;
        private float m_AiRubberBandPanicSpeedMinEasy;
        private float m_AiRubberBandPanicSpeedMaxEasy;

        private float m_AiRubberBandRelaxDistMinHard;
        private float m_AiRubberBandRelaxDistMaxHard;
        private float m_AiRubberBandRelaxSpeedMinHard;
        private float m_AiRubberBandRelaxSpeedMaxHard;

        private float m_AiRubberBandPanicDistMinHard;
        private float m_AiRubberBandPanicDistMaxHard;
        private float m_AiRubberBandPanicSpeedMinHard;
        private float m_AiRubberBandPanicSpeedMaxHard;

        // Minimap
        private float m_MinimapCameraDistance;
        private float m_MinimapCameraPitch;
        private float m_MinimapTrackMeshScale;
        private float m_MinimapIconScale;
        private float m_MinimapIndicatorIconScale;
        private float m_MinimapIndicatorDistance;
        private float m_MinimapFovyMin;
        private float m_MinimapFovyMax;
        private float m_MinimapDistanceCheckScale;

        // Collision tweaks
        private float m_FrontCollisionDamageScale;
        private float m_SideCollisionDamageScale;
        private float m_BackCollisionDamageScale;
        
        // Jammer tweaks
        private float m_JammerDisableDelay;
        private float m_JammerDisableTime;
        private float m_JammerMiniMapDisableTime;
        private float m_JammerCooldownTime;
        private float m_JammerChargeupTime;
        private float m_JammerRadius;
        /// <summary>
        /// Kept as its own field beside m_JammerRadius. This file never computes one from the
        /// other, so the two agree only if whoever assigns them keeps them in step.
        /// </summary>
        private float m_JammerRadiusSq;
        private float m_JammerMiniMapRadius;
        /// <summary>
        /// Like m_JammerRadiusSq, this squared value is stored independently of the plain radius
        /// before it.
        /// </summary>
        private float m_JammerMiniMapRadiusSq;

        // EMP tweaks
        private float m_EMPDisableTime;
        private float m_EMPCooldownTime;
        private float m_EMPChargeupTime;
        private float m_EMPAILockOnRange;
        private float m_EMPLockOnRange;
        private float m_EMPLockOnFOV;
        /// <summary>
        /// Unsigned, unlike the float timing values around it, so it holds only whole non-negative
        /// values.
        /// </summary>
        private uint m_EMPLockOnDuration;
        private float m_EMPLockOnWorldSpaceWidth;
        private float m_EMPLockOnWorldSpaceStartYOffset;
        private float m_EMPLockOnFillRectScale;
        /// <summary>
        /// An unsigned count, so it can never be negative; zero is still representable.
        /// </summary>
        private uint m_EMPLockOnStepCount;
        private float m_EMPLockOnFrameRectTotalMovement;
        private float m_EMPLockOnFrameRectStartInterpTime;
        private float m_EMPLockOnDistanceScaleFrame;
        private float m_EMPLockOnDistanceScaleOpponent;
        private float m_EMPLockOnDistanceScaleFill;

        // EMP effects
        private float m_EMPEffectDuration;
        private float m_EMPEffectSeverity;
        private float m_EMPEffectFrequency;
        private float m_EMPTargetMeshDistanceScale;
        private float m_EMPTargetMeshLoopDuration;
        // Jammer/EMP speed/accel effects
        private float m_EMPEffectSpeedScale;
        private float m_EMPEffectAccelerationScale;


        // Roadblock tweaks
        private float m_RoadblockCooldownTime;
        private float m_RoadblockChargeUpTime;
        private float m_RoadblockRadius;
        private float m_RoadblockMinSpawnDistance;
        private float m_RoadblockMinDespawnDistance;
        private float m_RoadblockMinEvasionDistance;
        private float m_RoadblockMinCollisionStrength;
        private float m_RoadblockFadeInTime;
        private float m_RoadblockFadeOutTime;

        // Spike strip tweaks
        private float m_SpikeStripCooldownTime;
        private float m_SpikeStripChargeUpTime;
        /// <summary>
        /// The two deploy delays are signed ints, not floats, so they hold whole units only.
        /// </summary>
        private int   m_SpikeStripDeployDelay;
        private int   m_SpikeStripAIDeploymentDelay;
        private float m_SpikeStripGripLossScale;
        private float m_SpikeStripAngularVelocitySpeedScale;
        private float m_SpikeStripMinSpawnDistance;
        private float m_SpikeStripMinDespawnDistance;
        private float m_SpikeStripMinEvasionDistance;
        private float m_SpikeStripHitDistance;
        private float m_SpikeStripHitLateralOffset;
        private float m_SpikeStripBaseWidth;
        /// <summary>
        /// A bool flag stored among the float spike strip values. It has no getter in this file.
        /// </summary>
        private bool  m_DebugSpikeStripBaseWidth;
        private float m_SpikeStripEffectDuration;
        private float m_SpikeStripEffectSeverity;
        private float m_SpikeStripEffectFrequency;
        private float m_SpikeStripPlayerEffectDuration;
        private float m_SpikeStripPlayerEffectSeverity;
        private float m_SpikeStripPlayerEffectFrequency;
        private float m_SpikeStripDamageInterval;
        private float m_SpikeStripDamageAmount;
        private float m_SpikeStripAIDamageAmount;
        /// <summary>
        /// Unsigned, unlike the float duration and interval fields in this group.
        /// </summary>
        private uint  m_SpikeStripFadeOutTime;

        // Overdrive tweaks
        private float m_OverdriveCoolDownTime;
        private float m_OverdriveChargeUpTime;
        private float m_OverdriveDelay;
        private float m_OverdriveDuration;
        private float m_OverdriveMinSpeedKPH;
        private float m_OverdriveSpeedScale;
        private float m_OverdriveAccelerationScale;
        private float m_OverdriveUserVelocityScale;
        private float m_OverdriveVictimVelocityScale;
        private float m_OverdriveUserAngularVelocityScale;
        private float m_OverdriveVictimAngularVelocityScale;
        private float m_OverdriveUserMassScale;
        private float m_OverdriveVictimMassScale;
        private float m_OverdriveImpactFOV;
        private bool  m_OverdriveDebugDrawing;
        private float m_OverdriveVictimSteeringAngle;
        private float m_OverdriveVictimSteeringDuration;
        private float m_OverdriveVictimGripLossScale;
        private float m_OverdriveVictimGripLossDuration;
        private float m_OverdriveVictimGripLossDelay;
        /// <summary>
        /// A bool switch stored alongside the overdrive float scales.
        /// </summary>
        private bool  m_OverdriveAIVictimApplyPhysicsHacks;

        // Oil Slick/Damage Trail Tweaks
        private float m_OilSlickCoolDownTime;
        private float m_OilSlickChargeUpTime;
        private float m_OilSlickMinDespawnDistance;
        private float m_OilSlickMinEvasionDistance;
        private float m_OilSlickHitDistance;
        private float m_OilSlickHitLateralOffset;
        private float m_OilSlickGripLossScale;
        private float m_OilSlickEffectDuration;
        /// <summary>
        /// Unsigned whole value, matching m_SpikeStripFadeOutTime's type.
        /// </summary>
        private uint  m_OilSlickFadeOutTime;
        private float m_OilSlickHitRange;
        /// <summary>
        /// The squared hit range and squared despawn range are stored apart from their plain
        /// ranges. No code here derives one from the other.
        /// </summary>
        private float m_OilSlickHitRangeSq;
        private float m_OilSlickDespawnRange;
        private float m_OilSlickDespawnRangeSq;



        //Game Mode

        // Crackdown tweakables
        private float m_CrackdownMinSpawnDistance;
        private float m_CrackdownMaxSpawnDistance;
        private float m_CrackdownCopHealth;
        private float m_CrackdownRacerHealth;

        // Interceptor tweakables

        // Free roam corrections
        private float m_WallCollisionCorrectionDamping;
        private float m_ResetDistanceBehindStartLine;

        // Camera bonnet offset
        private float m_CameraBonnetOffsetX;
        private float m_CameraBonnetOffsetY;
        private float m_CameraBonnetOffsetZ;
        private float m_CameraBonnetMaxRoll;
        private float m_CameraBonnetPitchRoll;
        private float m_CameraBonnetSpeedScale;

         // Camera bumper offset
        private float m_CameraBumperOffsetX;
        private float m_CameraBumperOffsetY;
        private float m_CameraBumperOffsetZ;

        // Debugging

        // Wall collisions

        // AI collision helpers

        // Racer collisions

        // Nitro Tweaks
        private float m_NitroActivationThresholdCop;
        private float m_NitroActivationThresholdRacer;

        // MainMenu Tweakables

        private float m_CarNoiseSizeXInMainMenu;
        private float m_CarNoiseSizeZInMainMenu;
        private float m_CarNoiseSpeedInMainMenu;

        private float m_CarNoiseSizeXInCarSelect;
        private float m_CarNoiseSizeZInCarSelect;
        private float m_CarNoiseSpeedInCarSelect;


        //Tweaks for car shadow

        //Tweaks for car pointer
        private float m_CarMarkerHeight;
        private float m_CarMarkerHeightOffset;
        private float m_CarMarkerVisibleDistanceFront;
        private float m_CarMarkerVisibleDistanceBehind;
        private float m_CarMarkerDistanceFactorFadeIn;
        private float m_CarMarkerDistanceFactorFadeOut;
        private float m_CarMarkerMaxScale;
        private float m_CarMarkerMinScale;
        private float m_CarMarkerRankingOffset;

        //Power up notification string display time
        private float m_PowerUpNotificationStringTime;

        //Tweaks for opponent car health bar
        private float m_OpponentCarHealthBarHeightOffset;
        private float m_OpponentCarHealthBarHeightScale;
        private float m_OpponentCarHealthBarWidthScale;
        private float m_OpponentCarHealthBarDistanceFactorFadeOut;
        private float m_OpponentCarHealthBarMaxScale;
        private float m_OpponentCarHealthBarMinScale;

        //HUD events
        private float m_OutroExplodeBannerWaitTime;
        private float m_OutroEscapeBannerWaitTime;
        private float m_OutroStopBannerWaitTime;
        private float m_OutroExplodeBannerDisplayTime;
        private float m_OutroEscapeBannerDisplayTime;
        private float m_OutroStopBannerDisplayTime;
        
        private float m_TimeInAirToFlipped;
        private float m_AiInControlSpeed;

        private float m_AiCollisionDamageTime;

        private float m_AiAfterCollisionDamageTime;

        private float m_XSwipeThreshold;
        private float m_YSwipeThreshold;

        private int   m_SwipeNitroMinDistance;
        private int   m_SwipeNitroTolerance;
        private int   m_SwipeHandbrakeMinDistance;
        private int   m_SwipeHandbrakeTolerance;

        private float m_SwipeGameTimeoutSecs;

        private float m_TimeAttackCheckpointBonus;

        private float m_TimeAttackLowTimeWarningThreshold;

        // Powerups
        private float m_MaxPowerUpDistanceDamage;

        private float m_AiMinGripBrakeAssistControllerScale;
        private float m_AiMaxGripBrakeAssistControllerScale;

        // HUD message
        private float m_HudMessageTransitionTime;
        private float m_HudMessageDisplayTime;
        private float m_WrongWayMessageDelay;

        // Event HUD message
        private float m_EventHudMessageDisplayTime;

        //Player only power ups
        private bool m_PlayerPowerUpsOnly;
        private float m_MinTiltSens;
        private float m_MaxTiltSens;
        private float m_DefaultTiltSens;
        private float m_ChaseHorizonTiltScale;
        private float m_BonnetHorizonTiltScale;
        private float m_BumperHorizonTiltScale;



        // Interceptor tweakables

        // Interceptor cops tweakables


        private float m_TutorialMinSteeringAngleDegrees;
        /// <summary>
        /// The four tutorial car IDs are held as strings, the only reference-typed fields in the
        /// class.
        /// </summary>
        private string m_RacerTutorialPlayerCarID;
        private string m_RacerTutorialOpponentCarID;
        private string m_CopTutorialPlayerCarID;
        private string m_CopTutorialOpponentCarID;

        private float m_CopTakedownBountyValue;
        private float m_RespawnCopDistance;
        private float m_MinimumHandbrakeSpeedTutorial;
        private float m_AutologQueryTimeout;
        private float m_AutologRecommendsCacheRefreshTime;

        /// <summary>
        /// Public instance fields, unlike the private m_ fields above. Callers reach them on the
        /// object from GetInstance and read or write them directly, with no static getter in
        /// between.
        /// </summary>
        public bool   stayInsideSpikeStripIndicator;
        public float  spikeStripHUDAccurateExtent;
        /// <summary>
        /// The MS suffix marks a time kept as an int, so only whole units are stored. This differs
        /// from the float times above.
        /// </summary>
        public int    spikeStripHUDGreenTimeMS;
        public float  spikeStripDeploymentZoom;
        public int    spikeStripDeploymentZoomRiseTime;
        public bool   dropSpikeStripAfterGreenTimeEnabled;
        /// <summary>
        /// This value and the min value below are separate ints. Nothing here keeps the minimum at
        /// or below the other.
        /// </summary>
        public int    dropSpikeStripAfterGreenTimeMS;
        public int    dropSpikeStripAfterGreenMinTimeMS;


        // ===========================================
        // Static interface: Get the Tweaks instance
        // ===========================================
        public static Tweaks GetInstance()
        {
            // Creates nothing and returns the static reference exactly as it is now. A caller that
            // keeps the returned object keeps reading that object even after Reset has replaced
            // the shared one.
            return s_TweaksInstance;
        }

        public static void Reset()
        {
            // Replaces the shared object with a fresh Tweaks, so every field takes whatever a new
            // instance holds and values set on the old object are dropped. References obtained
            // earlier from GetInstance still point at the old object.
            s_TweaksInstance = new Tweaks();
        }

        // ===============================
        // Static interface: Get the value
        // ===============================
        public static void InitializeDebugMenu(string name)
        {
            // Forwards the name to OnIntialiseDebugMenu on the current instance only. If Reset
            // runs afterwards, the new object has not had this call made on it unless
            // InitializeDebugMenu is called again.
            GetInstance().OnIntialiseDebugMenu(name);
        }

        public static bool GetPlaceholderEnabled()
        {
            // Like every getter below, this one calls GetInstance on each call instead of caching
            // the object, so values set on the instance are seen at once, and after Reset the new
            // object is read.
            return GetInstance().m_PlaceholderEnabled;
        }

        public static float GetReverseDelay()
        {
            // A float delay returned as stored, with no clamping to a minimum.
            return GetInstance().m_ReverseDelay;
        }

        public static bool GetBrakeAssistEnabled()
        {
            return GetInstance().m_BrakeAssistEnabled;
        }

        public static bool GetSwipeTriggersHandBrake()
        {
            return GetInstance().m_SwipeTriggersHandBrake;
        }

        public static float GetSteeringDeadZone()
        {
            return GetInstance().m_SteeringDeadZone;
        }

        public static float GetDriftingDeadZone()
        {
            return GetInstance().m_DriftingDeadZone;
        }

        public static float GetReverseAccelerationScale()
        {
            // Returned as stored. Any sign or range rule on this scale is left to callers.
            return GetInstance().m_ReverseAccelerationScale;
        }

        public static float GetCarSpeedScale()
        {
            return GetInstance().m_CarSpeedScale;
        }

        public static float GetRaycastCarAccelerationScale()
        {
            // The raycast car getters that follow each read one field and apply no conversion.
            return GetInstance().m_RaycastCarAccelerationScale;
        }

        public static float GetRaycastCarTurningMaxInputAngle()
        {
            return GetInstance().m_RaycastCarTurningMaxInputAngle;
        }

        public static float GetRaycastCarTurningTorque()
        {
            return GetInstance().m_RaycastCarTurningTorque;
        }

        public static float GetRaycastCarLinearImpulseMinSpeed()
        {
            return GetInstance().m_RaycastCarLinearImpulseMinSpeed;
        }
        
        public static float GetRaycastCarLinearImpulseMinScale()
        {
            return GetInstance().m_RaycastCarLinearImpulseMinScale;
        }
        
        public static float GetRaycastCarLinearImpulseMaxSpeed()
        {
            return GetInstance().m_RaycastCarLinearImpulseMaxSpeed;
        }
        
        public static float GetRaycastCarLinearImpulseMaxScale()
        {
            // Paired with GetRaycastCarLinearImpulseMaxSpeed. Both bounds come back as independent
            // values.
            return GetInstance().m_RaycastCarLinearImpulseMaxScale;
        }

        public static float GetMinSlipAngleForSmoke()
        {
            return GetInstance().m_MinSlipAngleForSmoke;
        }

        public static float GetMaxSmokeSlipAngle()
        {
            return GetInstance().m_MaxSmokeSlipAngle;
        }

        public static float GetMaxSmokeParticleSystemRate()
        {
            return GetInstance().m_MaxSmokeParticleSystemRate;
        }

        public static float GetMinHandbrakeSpeed()
        {
            // Reads m_MinHandBrakeSpeed, whose capital B differs from this method's name.
            return GetInstance().m_MinHandBrakeSpeed;
        }

        public static float GetHandbrakeSpeedScale()
        {
            return GetInstance().m_HandbrakeSpeedScale;
        }

        public static float GetOverdriveHandbrakeYawSpeedScale()
        {
            return GetInstance().m_OverdriveHandbrakeYawSpeedScale;
        }

        public static float GetOffroadNoiseFrequency()
        {
            return GetInstance().m_OffroadNoiseFrequency;
        }

        public static float GetOffroadNoiseHeight()
        {
            return GetInstance().m_OffroadNoiseHeight;
        }

        public static float GetHUDMessageTransitionTime()
        {
            // Reads m_HudMessageTransitionTime. The getter spells HUD in capitals while the field
            // uses Hud.
            return GetInstance().m_HudMessageTransitionTime;
        }

        public static float GetHUDMessageDisplayTime()
        {
            return GetInstance().m_HudMessageDisplayTime;
        }

        public static float GetEventHUDMessageDisplayTime()
        {
            // Reads the event message time, a separate field from the plain HUD display time
            // above.
            return GetInstance().m_EventHudMessageDisplayTime;
        }

        public static float GetWrongWayMessageDelay()
        {
            return GetInstance().m_WrongWayMessageDelay;
        }

        public static float GetDriverActionComboTimeout()
        {
            return GetInstance().m_DriverActionComboTimeout;
        }

        public static float GetPowerupRechargePer100Points()
        {
            // Returned as float, even though the name counts points in hundreds.
            return GetInstance().m_PowerupRechargePer100Points;
        }

        public static float GetNearMissEntryDistanceThreshold()
        {
            return GetInstance().m_NearMissEntryDistanceThreshold;
        }

        public static float GetNearMissExitDistanceThreshold()
        {
            return GetInstance().m_NearMissExitDistanceThreshold;
        }

        public static float GetNearMissResetDistance()
        {
            return GetInstance().m_NearMissResetDistance;
        }

        public static float GetNearMissMinSpeed()
        {
            return GetInstance().m_NearMissMinSpeed;
        }

        public static float GetNearMissMinRelativeSpeed()
        {
            return GetInstance().m_NearMissMinRelativeSpeed;
        }

        public static int GetNearMissPoints()
        {
            // The cast truncates toward zero, so a stored 12.9 becomes 12 and a stored -2.5
            // becomes -2.
            return (int)GetInstance().m_NearMissPoints;
        }

        public static float GetEvadeCopCarRadius()
        {
            return GetInstance().m_EvadeCopCarRadius;
        }

        public static int GetEvadePoints()
        {
            // Same truncation as GetNearMissPoints: 99.99 becomes 99.
            return (int)GetInstance().m_EvadePoints;
        }

        public static float GetEvadeMinimumTime()
        {
            // Stays float, so fractional minimum times survive.
            return GetInstance().m_EvadeMinimumTime;
        }

        public static float GetPursuitCopCarRadius()
        {
            return GetInstance().m_PursuitCopCarRadius;
        }

        public static int GetPursuitPoints()
        {
            // Truncated to int. The cop car radius and minimum time beside it stay float.
            return (int)GetInstance().m_PursuitPoints;
        }

        public static float GetPursuitMinimumTime()
        {
            return GetInstance().m_PursuitMinimumTime;
        }

        public static float GetHighSpeed()
        {
            return GetInstance().m_HighSpeed;
        }

        public static int GetHighSpeedPointsPerSecond()
        {
            // A rate stored as 7.5 comes back as 7 per second, so fractional rates are lost to
            // callers.
            return (int)GetInstance().m_HighSpeedPointsPerSecond;
        }

        public static float GetUniversalActionPointsMultiplier()
        {
            // No int cast here, unlike the points getters around it.
            return GetInstance().m_UniversalActionPointsMultiplier;
        }

        public static float GetAirTimeThreshold()
        {
            return GetInstance().m_AirTimeThreshold;
        }

        public static float GetAirTimeCooldown()
        {
            return GetInstance().m_AirTimeCooldown;
        }

        public static int GetAirTimePointsPerIteration()
        {
            // Truncated to int, so a stored 0.9 gives callers 0 points per iteration.
            return (int)GetInstance().m_AirTimePointsPerIteration;
        }

        public static float GetAirTimeIterationTime()
        {
            // Stays float. Paired with the int points per iteration above.
            return GetInstance().m_AirTimeIterationTime;
        }

        public static float GetNudgeCollisionMin()
        {
            return GetInstance().m_NudgeCollisionMin;
        }

        public static float GetNudgeCollisionStrengthSoft()
        {
            return GetInstance().m_NudgeCollisionStrengthSoft;
        }

        public static float GetNudgeCollisionStrengthHard()
        {
            // Soft and hard strengths come from separate fields with no ordering enforced between
            // them.
            return GetInstance().m_NudgeCollisionStrengthHard;
        }

        public static float GetNudgeMaximumTime()
        {
            return GetInstance().m_NudgeMaximumTime;
        }

        public static float GetNudgeCooldownTime()
        {
            // Cooldown and maximum time are separate floats returned unchanged.
            return GetInstance().m_NudgeCooldownTime;
        }

        public static int GetNudgePoints()
        {
            // Truncates the stored float toward zero before returning it, like the other points
            // getters.
            return (int)GetInstance().m_NudgePoints;
        }
    }
}
