using sydaro.car;

namespace sydaro.debug
{
	public partial class Tweaks
	{
		/// <summary>
		/// Each getter reads through GetInstance() on every call and keeps no copy. A tweak changed
		/// on that instance shows up at the next call. A caller that stores a returned number keeps
		/// the old value until it calls again.
		/// </summary>
		public static int GetNitroPointsPerIteration()
		{
			// The stored value goes through an explicit int cast. If the field is a float, the
			// fraction is dropped toward zero, so 12.7 returns 12 and -0.5 returns 0. Every points
			// getter in this file uses the same cast, so a fractional tweak never adds a partial
			// point.
			return (int)GetInstance().m_NitroPointsPerIteration;
		}
		
		public static float GetNitroPointsIterationTime()
		{
			return GetInstance().m_NitroPointsIterationTime;
		}
		
		/// <summary>
		/// Only some speed getters carry KPH in their name, and this one does not. Its unit is
		/// therefore not implied by the name and has to be matched where it is compared.
		/// </summary>
		public static float GetGrindMinSpeed()
		{
			return GetInstance().m_GrindMinSpeed;
		}
		
		public static int GetGrindPointsPerIteration()
		{
			return (int)GetInstance().m_GrindPointsPerIteration;
		}
		
		public static float GetGrindPointsIterationTime()
		{
			return GetInstance().m_GrindPointsIterationTime;
		}
		
		public static float GetDriftMinSlipAngle()
		{
			return GetInstance().m_DriftMinSlipAngle;
		}
		
		public static float GetDriftMinSpeedKPH()
		{
			return GetInstance().m_DriftMinSpeedKPH;
		}
		
		public static float GetDriftMinTime()
		{
			return GetInstance().m_DriftMinTime;
		}
		
		public static int GetDriftPointsPerIteration()
		{
			return (int)GetInstance().m_DriftPointsPerIteration;
		}
		
		public static float GetDriftPointsIterationTime()
		{
			return GetInstance().m_DriftPointsIterationTime;
		}
		
		public static float GetCleanRunMinSpeedKPH()
		{
			return GetInstance().m_CleanRunMinSpeedKPH;
		}
		
		public static float GetCleanRunTime()
		{
			return GetInstance().m_CleanRunTime;
		}
		
		public static int GetCleanRunPoints()
		{
			return (int)GetInstance().m_CleanRunPoints;
		}
			
		public static float GetHandbrakeActionMinAngularVelocity()
		{
			return GetInstance().m_HandbrakeActionMinAngularVelocity;
		}
		
		public static float GetHandbrakeActionAngleTolerance()
		{
			return GetInstance().m_HandbrakeActionAngleTolerance;
		}
			
		public static int GetHandbrakeActionPoints()
		{
			return (int)GetInstance().m_HandbrakeActionPoints;
		}
		
		public static int GetCheckpointPoints()
		{
			// The getter reads m_CheckpointActionPoints, not a field named after the getter.
			return (int)GetInstance().m_CheckpointActionPoints;
		}
		
		public static int GetWinEventPoints()
		{
			return (int)GetInstance().m_WinEventPoints;
		}
		
		public static float GetMovingUpTimeOut()
		{
			return GetInstance().m_MovingUpTimeOut;
		}
		
		public static int GetMovingUpPoints()
		{
			return (int)GetInstance().m_MovingUpPoints;
		}
		
		/// <summary>
		/// The min and max spawn distances are returned independently, and nothing here checks that
		/// min is at most max. The same holds for every Min and Max pair in this file, such as the
		/// FOV limits, the look-ahead distances and the rubber band ranges.
		/// </summary>
		public static float GetTrafficMinSpawnDistance()
		{
			return GetInstance().m_TrafficMinSpawnDistance;
		}
		
		public static float GetTrafficMaxSpawnDistance()
		{
			return GetInstance().m_TrafficMaxSpawnDistance;
		}
		
		public static float GetTrafficDestroyDistance()
		{
			return GetInstance().m_TrafficDestroyDistance;
		}
		
		public static float GetTrafficSameDirectionSpeed()
		{
			return GetInstance().m_TrafficSameDirectionSpeed;
		}
		
		public static float GetTrafficOppositeDirectionSpeed()
		{
			return GetInstance().m_TrafficOppositeDirectionSpeed;
		}
		
		public static float GetTrafficTyrePhysicsMinSpeed()
		{
			return GetInstance().m_TrafficTyrePhysicsMinSpeed;
		}
		
		public static float GetTrafficMaxTyreImpulseSlipAngle()
		{
			return GetInstance().m_TrafficMaxTyreImpulseSlipAngle;
		}
		
		public static float GetTrafficMaxTyreImpulse()
		{
			return GetInstance().m_TrafficMaxTyreImpulse;
		}
		
		public static float GetTrackCullingDistance()
		{
			return GetInstance().m_TrackCullingDistance;
		}
		
		public static float GetCameraNearClipDistance()
		{
			return GetInstance().m_CameraNearClipDistance;
		}
		
		public static float GetCameraFarClipDistance()
		{
			return GetInstance().m_CameraFarClipDistance;
		}
		
		public static float GetStartReverseCamSpeed()
		{
			return GetInstance().m_StartReverseCamSpeed;
		}
		
		public static float GetStartReverseCamDelay()
		{
			return GetInstance().m_StartReverseCamDelay;
		}
		
		public static float GetEndReverseCamSpeed()
		{
			return GetInstance().m_EndReverseCamSpeed;
		}
		
		public static float GetCameraHeightAboveTrack()
		{
			return GetInstance().m_CameraHeightAboveTrack;
		}
		
		public static float GetChaseCameraYawSpeed()
		{
			return GetInstance().m_ChaseCameraYawSpeed;
		}
		
		public static float GetCameraFovDefault()
		{
			return GetInstance().m_CameraFovDefault;
		}
		
		public static float GetCameraFovMax()
		{
			return GetInstance().m_CameraFovMax;
		}
		
		public static float GetCameraFovMin()
		{
			return GetInstance().m_CameraFovMin;
		}
		
		public static float GetAccelerationCameraZoomDefault()
		{
			return GetInstance().m_AccelerationCameraZoomDefault;
		}
		
		public static float GetAccelerationCameraZoomMax()
		{
			return GetInstance().m_AccelerationCameraZoomMax;
		}
		
		public static float GetAccelerationCameraZoomRiseTime()
		{
			return GetInstance().m_AccelerationCameraZoomRiseTime;
		}
		
		public static float GetNitroCameraFOVRiseTime()
		{
			return GetInstance().m_NitroCameraFOVRiseTime;
		}
		
		public static float GetCameraFovMaxNitro()
		{
			return GetInstance().m_CameraFovMaxNitro;
		}
		
		public static float GetCameraFovMinNitro()
		{
			return GetInstance().m_CameraFovMinNitro;
		}
		
		public static float GetCameraFovClutchPush()
		{
			return GetInstance().m_CameraFovClutchPush;
		}
		
		public static float GetCameraFovClutchRelease()
		{
			return GetInstance().m_CameraFovClutchRelease;
		}
		
		public static float GetCameraShakeMinSpeedKPH()
		{
			return GetInstance().m_CameraShakeMinSpeedKPH;
		}
		
		public static float GetCameraShakeMinCarCollisionSpeedKPH()
		{
			return GetInstance().m_CameraShakeMinCarCollisionSpeedKPH;
		}
		
		public static float GetCameraShakeMaxCarCollisionSpeedKPH()
		{
			return GetInstance().m_CameraShakeMaxCarCollisionSpeedKPH;
		}
		
		public static float GetCameraShakeMinWallCollisionSpeedKPH()
		{
			return GetInstance().m_CameraShakeMinWallCollisionSpeedKPH;
		}
		
		public static float GetCameraShakeMaxWallCollisionSpeedKPH()
		{
			return GetInstance().m_CameraShakeMaxWallCollisionSpeedKPH;
		}
		
		public static float GetMaxCameraShakeStrength()
		{
			// The getter reads m_CameraShakeCollisionStrength, so its name does not match the
			// field. When renaming or searching, look for both names.
			return GetInstance().m_CameraShakeCollisionStrength;
		}

		public static float GetCameraShakeLength()
		{
			return GetInstance().m_CameraShakeLength;
		}

		/// <summary>
		/// Callers reach this value through the Skake spelling, while the field is
		/// m_CameraShakeNitroStrength. A search for one spelling will not find the other.
		/// </summary>
		public static float GetCameraSkakeNitroStrength()
		{
			return GetInstance().m_CameraShakeNitroStrength;
		}

		public static float GetCameraShakeNitroLength()
		{
			return GetInstance().m_CameraShakeNitroLength;
		}

		/// <summary>
		/// The same split applies here: the getter is spelled Skake and the field
		/// m_CameraShakeOverdriveStrength.
		/// </summary>
		public static float GetCameraSkakeOverdriveStrength()
		{
			return GetInstance().m_CameraShakeOverdriveStrength;
		}

		public static float GetCameraShakeOverdriveLength()
		{
			return GetInstance().m_CameraShakeOverdriveLength;
		}

		public static float GetMinimapCameraDistance()
		{
			return GetInstance().m_MinimapCameraDistance;
		}

		public static float GetMinimapCameraPitch()
		{
			return GetInstance().m_MinimapCameraPitch;
		}

		public static float GetMinimapTrackMeshScale()
		{
			return GetInstance().m_MinimapTrackMeshScale;
		}

		public static float GetMinimapIconScale()
		{
			return GetInstance().m_MinimapIconScale;
		}

		public static float GetMinimapIndicatorIconScale()
		{
			return GetInstance().m_MinimapIndicatorIconScale;
		}

		public static float GetMinimapIndicatorIconDistance()
		{
			// The getter reads m_MinimapIndicatorDistance; the word "Icon" appears only in the
			// getter name.
			return GetInstance().m_MinimapIndicatorDistance;
		}

		public static float GetMinimapFovyMin()
		{
			return GetInstance().m_MinimapFovyMin;
		}

		public static float GetMinimapFovyMax()
		{
			return GetInstance().m_MinimapFovyMax;
		}

		public static float GetMinimapDistanceCheckScale()
		{
			return GetInstance().m_MinimapDistanceCheckScale;
		}

		public static float GetAiSteeringScale()
		{
			return GetInstance().m_AiSteeringScale;
		}

		public static float GetAISteeringNoiseSpeed()
		{
			return GetInstance().m_AiSteeringNoiseSpeed;
		}

		public static float GetAISteeringNoiseAligningStrength()
		{
			return GetInstance().m_AiSteeringNoiseAligningStrength;
		}

		public static float GetAISteeringNoiseScale()
		{
			return GetInstance().m_AiSteeringNoiseScale;
		}

		public static float GetAiCollisionLookAheadTime()
		{
			return GetInstance().m_AiCollisionLookAheadTime;
		}

		public static float GetAiMinLookAheadDistance()
		{
			return GetInstance().m_AiMinLookAheadDistance;
		}

		public static float GetAiMaxLookAheadDistance()
		{
			return GetInstance().m_AiMaxLookAheadDistance;
		}

		public static float GetAiBrakeLookAheadTime()
		{
			return GetInstance().m_AiBrakeLookAheadTime;
		}

		/// <summary>
		/// These Easy and Hard values are separate fields with no link between them here. Changing
		/// one difficulty leaves the other as stored.
		/// </summary>
		public static float GetAiMaxNitroWaitTimeEasy()
		{
			return GetInstance().m_AiMaxNitroWaitTimeEasy;
		}

		public static float GetAiMaxNitroWaitTimeHard()
		{
			return GetInstance().m_AiMaxNitroWaitTimeHard;
		}

		public static float GetAiMinNitroSpeedKPH()
		{
			return GetInstance().m_AiMinNitroSpeedKPH;
		}

		public static float GetAiMaxPowerupWaitTimeEasy()
		{
			return GetInstance().m_AiMaxPowerupWaitTimeEasy;
		}

		public static float GetAiMaxPowerupWaitTimeHard()
		{
			return GetInstance().m_AiMaxPowerupWaitTimeHard;
		}

		public static float GetAiMinStuckSpeed()
		{
			return GetInstance().m_AiMinStuckSpeed;
		}

		public static float GetAiStuckTimer()
		{
			return GetInstance().m_AiStuckTimer;
		}

		public static float GetAiStuckReverseTimer()
		{
			return GetInstance().m_AiStuckReverseTimer;
		}

		public static float GetAiInControlSpeed()
		{
			return GetInstance().m_AiInControlSpeed;
		}

		public static float GetAiCollisionDamageTime()
		{
			return GetInstance().m_AiCollisionDamageTime;
		}

		public static float GetAiAfterCollisionDamageTime()
		{
			return GetInstance().m_AiAfterCollisionDamageTime;
		}

		public static float GetAiMaxPowerupDistanceDamage()
		{
			// The getter reads m_MaxPowerUpDistanceDamage, which has no Ai prefix, unlike the
			// fields around it.
			return GetInstance().m_MaxPowerUpDistanceDamage;
		}

		public static float GetAiMinGripBrakeAssistControllerScale()
		{
			return GetInstance().m_AiMinGripBrakeAssistControllerScale;
		}

		public static float GetAiMaxGripBrakeAssistControllerScale()
		{
			return GetInstance().m_AiMaxGripBrakeAssistControllerScale;
		}

		public static float GetAiRacerRubberBandingBoostingScale()
		{
			return GetInstance().m_AiRacerRubberBandingBoostingScale;
		}

		public static float GetAiCopRubberBandingBoostingScale()
		{
			return GetInstance().m_AiCopRubberBandingBoostingScale;
		}

		public static float GetAiCopLateralPassingOffset()
		{
			return GetInstance().m_AiCopLateralPassingOffset;
		}

		public static float GetAiCopMinLateralPassingDistance()
		{
			return GetInstance().m_AiCopMinLateralPassingDistance;
		}

		public static float GetAiCopMinPassedTargetDistance()
		{
			return GetInstance().m_AiCopMinPassedTargetDistance;
		}

		public static float GetAiCopPursueEasyWeight()
		{
			return GetInstance().m_AiCopPursueEasyWeight;
		}

		public static float GetAiCopPursueHardWeight()
		{
			return GetInstance().m_AiCopPursueHardWeight;
		}

		public static float GetAiCopSpikeStripEasyWeight()
		{
			return GetInstance().m_AiCopSpikeStripEasyWeight;
		}

		public static float GetAiCopSpikeStripHardWeight()
		{
			return GetInstance().m_AiCopSpikeStripHardWeight;
		}

		public static float GetAiCopBashEasyWeight()
		{
			return GetInstance().m_AiCopBashEasyWeight;
		}

		public static float GetAiCopBashHardWeight()
		{
			return GetInstance().m_AiCopBashHardWeight;
		}

		public static float GetAiCopRoadblockEasyWeight()
		{
			return GetInstance().m_AiCopRoadblockEasyWeight;
		}

		public static float GetAiCopRoadblockHardWeight()
		{
			return GetInstance().m_AiCopRoadblockHardWeight;
		}

		public static float GetAiCopEMPEasyWeight()
		{
			return GetInstance().m_AiCopEMPEasyWeight;
		}

		public static float GetAiCopEMPHardWeight()
		{
			return GetInstance().m_AiCopEMPHardWeight;
		}

		public static float GetAiCopBlockEasyWeight()
		{
			return GetInstance().m_AiCopBlockEasyWeight;
		}

		public static float GetAiCopBlockHardWeight()
		{
			return GetInstance().m_AiCopBlockHardWeight;
		}

		public static float GetAiCopBashRubberBandingOffset()
		{
			return GetInstance().m_AiCopBashRubberBandingOffset;
		}

		public static float GetAiCopBashMinSwerveDistance()
		{
			return GetInstance().m_AiCopBashMinSwerveDistance;
		}

		public static float GetAiCopBashMaxSwerveDistance()
		{
			return GetInstance().m_AiCopBashMaxSwerveDistance;
		}

		public static float GetAiCopSpikeStripEasyRubberBandingOffset()
		{
			return GetInstance().m_AiCopSpikeStripEasyRubberBandingOffset;
		}

		public static float GetAiCopSpikeStripHardRubberBandingOffset()
		{
			return GetInstance().m_AiCopSpikeStripHardRubberBandingOffset;
		}

		public static float GetAiCopSpikeStripLateralAligningLength()
		{
			return GetInstance().m_AiCopSpikeStripLateralAligningLength;
		}

		public static float GetAiCopRoadblockEasyRubberBandingOffset()
		{
			return GetInstance().m_AiCopRoadblockEasyRubberBandingOffset;
		}

		public static float GetAiCopRoadblockHardRubberBandingOffset()
		{
			return GetInstance().m_AiCopRoadblockHardRubberBandingOffset;
		}

		public static float GetAiCopEMPEasyRubberBandingOffset()
		{
			return GetInstance().m_AiCopEMPEasyRubberBandingOffset;
		}

		public static float GetAiCopEMPHardRubberBandingOffset()
		{
			return GetInstance().m_AiCopEMPHardRubberBandingOffset;
		}

		public static float GetAiCopBlockEasyRubberBandingOffset()
		{
			return GetInstance().m_AiCopBlockEasyRubberBandingOffset;
		}

		public static float GetAiCopBlockHardRubberBandingOffset()
		{
			return GetInstance().m_AiCopBlockHardRubberBandingOffset;
		}

		public static float GetAiCopBlockEasyLength()
		{
			return GetInstance().m_AiCopBlockEasyLength;
		}

		public static float GetAiCopBlockHardLength()
		{
			return GetInstance().m_AiCopBlockHardLength;
		}

		public static float GetAiCopPanicDistanceEasy()
		{
			return GetInstance().m_AiCopPanicDistanceEasy;
		}

		public static float GetAiCopMatchDistanceEasy()
		{
			return GetInstance().m_AiCopMatchDistanceEasy;
		}

		public static float GetAiCopRelaxDistanceEasy()
		{
			return GetInstance().m_AiCopRelaxDistanceEasy;
		}

		public static float GetAiCopRelaxSpeedScaleEasy()
		{
			return GetInstance().m_AiCopRelaxSpeedScaleEasy;
		}

		public static float GetAiCopMinSpeedKPHEasy()
		{
			return GetInstance().m_AiCopMinSpeedKPHEasy;
		}

		public static float GetAiCopSpeedLimitNoiseStrengthEasy()
		{
			return GetInstance().m_AiCopSpeedLimitNoiseStrengthEasy;
		}

		public static float GetAiCopBehindAccelerationEasy()
		{
			return GetInstance().m_AiCopBehindAccelerationEasy;
		}

		public static float GetAiCopPanicAccelerationEasy()
		{
			return GetInstance().m_AiCopPanicAccelerationEasy;
		}

		public static float GetAiCopPanicDistanceHard()
		{
			return GetInstance().m_AiCopPanicDistanceHard;
		}

		public static float GetAiCopMatchDistanceHard()
		{
			return GetInstance().m_AiCopMatchDistanceHard;
		}

		public static float GetAiCopRelaxDistanceHard()
		{
			return GetInstance().m_AiCopRelaxDistanceHard;
		}

		public static float GetAiCopRelaxSpeedScaleHard()
		{
			return GetInstance().m_AiCopRelaxSpeedScaleHard;
		}

		public static float GetAiCopMinSpeedKPHHard()
		{
			return GetInstance().m_AiCopMinSpeedKPHHard;
		}

		public static float GetAiCopSpeedLimitNoiseStrengthHard()
		{
			return GetInstance().m_AiCopSpeedLimitNoiseStrengthHard;
		}

		public static float GetAiCopBehindAccelerationHard()
		{
			return GetInstance().m_AiCopBehindAccelerationHard;
		}

		public static float GetAiCopPanicAccelerationHard()
		{
			return GetInstance().m_AiCopPanicAccelerationHard;
		}

		public static float GetAiCopMaxDistanceAhead()
		{
			return GetInstance().m_AiCopMaxDistanceAhead;
		}

		public static float GetAiCopMinTakedownSpeed()
		{
			return GetInstance().m_AiCopMinTakedownSpeed;
		}

		public static float GetAiCopMinTakedownDistance()
		{
			return GetInstance().m_AiCopMinTakedownDistance;
		}

		public static float GetAiCopMaxTakedownDistance()
		{
			return GetInstance().m_AiCopMaxTakedownDistance;
		}

		public static float GetAiCopTurnAroundDistanceAhead()
		{
			return GetInstance().m_AiCopTurnAroundDistanceAhead;
		}

		public static float GetAiCopTurnAroundDistanceBehind()
		{
			return GetInstance().m_AiCopTurnAroundDistanceBehind;
		}

		public static float GetAiCopNitroMinDistanceBehind()
		{
			return GetInstance().m_AiCopNitroMinDistanceBehind;
		}

		public static float GetAiCopMinPowerupSpeed()
		{
			return GetInstance().m_AiCopMinPowerupSpeed;
		}

		public static float GetAiCopMinSpikeDistance()
		{
			return GetInstance().m_AiCopMinSpikeDistance;
		}

		public static float GetAiCopMaxSpikeDistance()
		{
			return GetInstance().m_AiCopMaxSpikeDistance;
		}

		public static float GetAiCopMinSpikeLateralDistance()
		{
			return GetInstance().m_AiCopMinSpikeLateralDistance;
		}

		public static float GetAiCopMinEMPDistance()
		{
			return GetInstance().m_AiCopMinEMPDistance;
		}

		public static float GetAiCopMaxEMPDistance()
		{
			return GetInstance().m_AiCopMaxEMPDistance;
		}

		public static float GetAiRacerNitroMinDistanceAhead()
		{
			return GetInstance().m_AiRacerNitroMinDistanceAhead;
		}

		/// <summary>
		/// GetAiMaxNitroWaitTimeEasy and GetAiMaxNitroWaitTimeHard read different fields from these
		/// racer variants, so the two sets can diverge.
		/// </summary>
		public static float GetAiRacerMaxNitroWaitTimeEasy()
		{
			return GetInstance().m_AiRacerMaxNitroWaitTimeEasy;
		}

		public static float GetAiRacerMaxNitroWaitTimeHard()
		{
			return GetInstance().m_AiRacerMaxNitroWaitTimeHard;
		}

		public static float GetAiRacerDefensiveMinDistanceAhead()
		{
			return GetInstance().m_AiRacerDefensiveMinDistanceAhead;
		}

		public static float GetAiRacerDefensiveMaxDistanceAhead()
		{
			return GetInstance().m_AiRacerDefensiveMaxDistanceAhead;
		}

		public static float GetAiRacerDefensiveAlignScale()
		{
			return GetInstance().m_AiRacerDefensiveAlignScale;
		}

		public static float GetAiRacerPanicDistanceEasy()
		{
			return GetInstance().m_AiRacerPanicDistanceEasy;
		}

		public static float GetAiRacerMatchDistanceEasy()
		{
			return GetInstance().m_AiRacerMatchDistanceEasy;
		}

		public static float GetAiRacerRelaxDistanceEasy()
		{
			return GetInstance().m_AiRacerRelaxDistanceEasy;
		}

		public static float GetAiRacerRelaxSpeedScaleEasy()
		{
			return GetInstance().m_AiRacerRelaxSpeedScaleEasy;
		}

		public static float GetAiRacerMinSpeedKPHEasy()
		{
			return GetInstance().m_AiRacerMinSpeedKPHEasy;
		}

		public static float GetAiRacerSpeedLimitNoiseStrengthEasy()
		{
			return GetInstance().m_AiRacerSpeedLimitNoiseStrengthEasy;
		}

		public static float GetAiRacerBehindAccelerationEasy()
		{
			return GetInstance().m_AiRacerBehindAccelerationEasy;
		}

		public static float GetAiRacerPanicAccelerationEasy()
		{
			return GetInstance().m_AiRacerPanicAccelerationEasy;
		}

		public static float GetAiRacerPanicDistanceHard()
		{
			return GetInstance().m_AiRacerPanicDistanceHard;
		}

		public static float GetAiRacerMatchDistanceHard()
		{
			return GetInstance().m_AiRacerMatchDistanceHard;
		}

		public static float GetAiRacerRelaxDistanceHard()
		{
			return GetInstance().m_AiRacerRelaxDistanceHard;
		}

		public static float GetAiRacerRelaxSpeedScaleHard()
		{
			return GetInstance().m_AiRacerRelaxSpeedScaleHard;
		}

		public static float GetAiRacerMinSpeedKPHHard()
		{
			return GetInstance().m_AiRacerMinSpeedKPHHard;
		}

		public static float GetAiRacerSpeedLimitNoiseStrengthHard()
		{
			return GetInstance().m_AiRacerSpeedLimitNoiseStrengthHard;
		}

		public static float GetAiRacerBehindAccelerationHard()
		{
			return GetInstance().m_AiRacerBehindAccelerationHard;
		}

		public static float GetAiRacerPanicAccelerationHard()
		{
			return GetInstance().m_AiRacerPanicAccelerationHard;
		}

		public static float GetAiRacerMinOilDistance()
		{
			return GetInstance().m_AiRacerMinOilDistance;
		}

		public static float GetAiRacerMaxOilDistance()
		{
			return GetInstance().m_AiRacerMaxOilDistance;
		}

		public static float GetAiRacerMinOilLateralDistance()
		{
			return GetInstance().m_AiRacerMinOilLateralDistance;
		}

		public static float GetAiRacerMinOilSlickSpeed()
		{
			return GetInstance().m_AiRacerMinOilSlickSpeed;
		}

		public static float GetAiRacerRoadblockEvasionDistance()
		{
			return GetInstance().m_AiRacerRoadblockEvasionDistance;
		}

		public static float GetAiRacerRoadblockAvoidChanceEasy()
		{
			return GetInstance().m_AiRacerRoadblockAvoidChanceEasy;
		}

		public static float GetAiRacerRoadblockAvoidChanceHard()
		{
			return GetInstance().m_AiRacerRoadblockAvoidChanceHard;
		}

		public static float GetAiRubberBandRelaxDistMinEasy()
		{
			return GetInstance().m_AiRubberBandRelaxDistMinEasy;
		}

		public static float GetAiRubberBandRelaxDistMaxEasy()
		{
			return GetInstance().m_AiRubberBandRelaxDistMaxEasy;
		}

		public static float GetAiRubberBandRelaxSpeedMinEasy()
		{
			return GetInstance().m_AiRubberBandRelaxSpeedMinEasy;
		}

		public static float GetAiRubberBandRelaxSpeedMaxEasy()
		{
			return GetInstance().m_AiRubberBandRelaxSpeedMaxEasy;
		}

		public static float GetAiRubberBandPanicDistMinEasy()
		{
			return GetInstance().m_AiRubberBandPanicDistMinEasy;
		}

		public static float GetAiRubberBandPanicDistMaxEasy()
		{
			return GetInstance().m_AiRubberBandPanicDistMaxEasy;
		}

		public static float GetAiRubberBandPanicSpeedMinEasy()
		{
			return GetInstance().m_AiRubberBandPanicSpeedMinEasy;
		}

		public static float GetAiRubberBandPanicSpeedMaxEasy()
		{
			return GetInstance().m_AiRubberBandPanicSpeedMaxEasy;
		}

		public static float GetAiRubberBandRelaxDistMinHard()
		{
			return GetInstance().m_AiRubberBandRelaxDistMinHard;
		}

		public static float GetAiRubberBandRelaxDistMaxHard()
		{
			return GetInstance().m_AiRubberBandRelaxDistMaxHard;
		}

		public static float GetAiRubberBandRelaxSpeedMinHard()
		{
			return GetInstance().m_AiRubberBandRelaxSpeedMinHard;
		}

		public static float GetAiRubberBandRelaxSpeedMaxHard()
		{
			return GetInstance().m_AiRubberBandRelaxSpeedMaxHard;
		}

		public static float GetAiRubberBandPanicDistMinHard()
		{
			return GetInstance().m_AiRubberBandPanicDistMinHard;
		}

		public static float GetAiRubberBandPanicDistMaxHard()
		{
			return GetInstance().m_AiRubberBandPanicDistMaxHard;
		}

		public static float GetAiRubberBandPanicSpeedMinHard()
		{
			return GetInstance().m_AiRubberBandPanicSpeedMinHard;
		}

		public static float GetAiRubberBandPanicSpeedMaxHard()
		{
			return GetInstance().m_AiRubberBandPanicSpeedMaxHard;
		}

		public static float GetFrontCollisionDamageScale()
		{
			return GetInstance().m_FrontCollisionDamageScale;
		}

		public static float GetSideCollisionDamageScale()
		{
			return GetInstance().m_SideCollisionDamageScale;
		}

		public static float GetBackCollisionDamageScale()
		{
			return GetInstance().m_BackCollisionDamageScale;
		}

		/// <summary>
		/// There are six collections, split by the Player or AI prefix and by Car, Traffic or Wall.
		/// Each getter returns its own field, so tuning one collection leaves the other five
		/// unchanged.
		/// </summary>
		public static DamageAmountCollection GetPlayerCarDamageAmountCollection()
		{
			// The collection is returned as the instance holds it. If DamageAmountCollection is a
			// class, changes made through the result are visible to every later caller. If it is a
			// struct, the caller gets a copy.
			return GetInstance().m_PlayerCarDamageAmountCollection;
		}

		public static DamageAmountCollection GetPlayerTrafficDamageAmountCollection()
		{
			return GetInstance().m_PlayerTrafficDamageAmountCollection;
		}

		public static DamageAmountCollection GetPlayerWallDamageAmountCollection()
		{
			return GetInstance().m_PlayerWallDamageAmountCollection;
		}

		public static DamageAmountCollection GetAICarDamageAmountCollection()
		{
			return GetInstance().m_AiCarDamageAmountCollection;
		}

		public static DamageAmountCollection GetAITrafficDamageAmountCollection()
		{
			return GetInstance().m_AiTrafficDamageAmountCollection;
		}

		public static DamageAmountCollection GetAIWallDamageAmountCollection()
		{
			return GetInstance().m_AiWallDamageAmountCollection;
		}

		public static float GetJammerDisableDelayTime()
		{
			// The getter reads m_JammerDisableDelay; the "Time" suffix exists only on the getter.
			return GetInstance().m_JammerDisableDelay;
		}

		public static float GetJammerDisableTime()
		{
			return GetInstance().m_JammerDisableTime;
		}

		public static float GetJammerMiniMapDisableTime()
		{
			return GetInstance().m_JammerMiniMapDisableTime;
		}

		public static float GetJammerCooldownTime()
		{
			return GetInstance().m_JammerCooldownTime;
		}

		public static float GetJammerChargeupTime()
		{
			return GetInstance().m_JammerChargeupTime;
		}

		/// <summary>
		/// The multiplayer fields are spelled CoolDown and ChargeUp, but the getters use Cooldown
		/// and Chargeup. Field and getter names differ only in case here and in the EMP and spike
		/// strip multiplayer getters. The single player and multiplayer timings are separate
		/// fields, and the caller picks which getter to use.
		/// </summary>
		public static float GetJammerMultiplayerCooldownTime()
		{
			return GetInstance().m_JammerMultiplayerCoolDownTime;
		}

		public static float GetJammerMultiplayerChargeupTime()
		{
			return GetInstance().m_JammerMultiplayerChargeUpTime;
		}

		public static float GetJammerRadiusSq()
		{
			// The value is held as a squared radius, so it is compared with a squared distance and
			// no square root is needed. A 20 unit radius is stored as 400. Testing a plain
			// distance of 25 against 400 would pass even though 25 lies outside the radius.
			return GetInstance().m_JammerRadiusSq;
		}

		public static float GetJammerMiniMapRadiusSq()
		{
			// This is squared as well. A minimap radius of 30 is stored as 900 and must be tested
			// against squared distances only.
			return GetInstance().m_JammerMiniMapRadiusSq;
		}

		public static float GetEMPDisableTime()
		{
			return GetInstance().m_EMPDisableTime;
		}

		public static float GetEMPCooldownTime()
		{
			return GetInstance().m_EMPCooldownTime;
		}

		public static float GetEMPChargeupTime()
		{
			return GetInstance().m_EMPChargeupTime;
		}
		
		public static float GetEMPMultiplayerCooldownTime()
		{
			return GetInstance().m_EMPMultiplayerCoolDownTime;
		}

		public static float GetEMPMultiplayerChargeupTime()
		{
			return GetInstance().m_EMPMultiplayerChargeUpTime;
		}

		/// <summary>
		/// The AI lock-on range is a separate field from the range returned by GetEMPLockOnRange,
		/// so tuning the player's range does not move the AI's.
		/// </summary>
		public static float GetEMPAILockOnRange()
		{
			return GetInstance().m_EMPAILockOnRange;
		}

		public static float GetEMPLockOnRange()
		{
			return GetInstance().m_EMPLockOnRange;
		}

		public static float GetEMPLockOnFOV()
		{
			return GetInstance().m_EMPLockOnFOV;
		}

		public static uint GetEMPLockOnDuration()
		{
			// This getter returns a uint with no conversion, so the value can never be negative. A
			// difference taken from it wraps instead of going below zero: in an unchecked context
			// 0u - 1 is 4294967295.
			return GetInstance().m_EMPLockOnDuration;
		}

		public static float GetEMPEffectDuration()
		{
			return GetInstance().m_EMPEffectDuration;
		}

		public static float GetEMPEffectSeverity()
		{
			return GetInstance().m_EMPEffectSeverity;
		}

		public static float GetEMPEffectFrequency()
		{
			return GetInstance().m_EMPEffectFrequency;
		}

		public static float GetEMPEffectSpeedScale()
		{
			return GetInstance().m_EMPEffectSpeedScale;
		}

		public static float GetEMPEffectAccelerationScale()
		{
			return GetInstance().m_EMPEffectAccelerationScale;
		}

		public static float GetEMPLockOnWorldSpaceWidth()
		{
			return GetInstance().m_EMPLockOnWorldSpaceWidth;
		}

		public static float GetEMPLockOnWorldSpaceStartYOffset()
		{
			return GetInstance().m_EMPLockOnWorldSpaceStartYOffset;
		}

		public static float GetEMPLockOnFillRectScale()
		{
			return GetInstance().m_EMPLockOnFillRectScale;
		}

		public static uint GetEMPLockOnStepCount()
		{
			// This is also a uint, and zero is a valid value. Integer division by a step count of
			// zero throws DivideByZeroException, so any per-step split of a duration needs a guard
			// where it is computed.
			return GetInstance().m_EMPLockOnStepCount;
		}

		public static float GetEMPLockOnFrameRectTotalMovement()
		{
			return GetInstance().m_EMPLockOnFrameRectTotalMovement;
		}

		public static float GetEMPLockOnFrameRectStartInterpTime()
		{
			return GetInstance().m_EMPLockOnFrameRectStartInterpTime;
		}

		public static float GetEMPLockOnDistanceScaleFrame()
		{
			return GetInstance().m_EMPLockOnDistanceScaleFrame;
		}

		public static float GetEMPLockOnDistanceScaleOpponent()
		{
			return GetInstance().m_EMPLockOnDistanceScaleOpponent;
		}

		public static float GetEMPLockOnDistanceScaleFill()
		{
			return GetInstance().m_EMPLockOnDistanceScaleFill;
		}

		public static float GetEMPTargetMeshDistanceScale()
		{
			return GetInstance().m_EMPTargetMeshDistanceScale;
		}

		public static float GetEMPTargetMeshLoopDuration()
		{
			return GetInstance().m_EMPTargetMeshLoopDuration;
		}
		
		public static float GetSpikeStripCooldownTime()
		{
			return GetInstance().m_SpikeStripCooldownTime;
		}

		public static float GetSpikeStripChargeupTime()
		{
			// The getter reads m_SpikeStripChargeUpTime, with a capital U, unlike the Chargeup in
			// the getter name.
			return GetInstance().m_SpikeStripChargeUpTime;
		}

		public static float GetSpikeStripMultiplayerCooldownTime()
		{
			return GetInstance().m_SpikeStripMultiplayerCoolDownTime;
		}

		public static float GetSpikeStripMultiplayerChargeupTime()
		{
			return GetInstance().m_SpikeStripMultiplayerChargeUpTime;
		}

		public static float GetSpikeStripMinSpawnDistance()
		{
			return GetInstance().m_SpikeStripMinSpawnDistance;
		}

		public static float GetSpikeStripMinDespawnDistance()
		{
			return GetInstance().m_SpikeStripMinDespawnDistance;
		}

		public static float GetSpikeStripMinEvasionDistance()
		{
			return GetInstance().m_SpikeStripMinEvasionDistance;
		}

		public static float GetSpikeStripHitDistance()
		{
			return GetInstance().m_SpikeStripHitDistance;
		}

		public static float GetSpikeStripHitLateralOffset()
		{
			return GetInstance().m_SpikeStripHitLateralOffset;
		}

		public static float GetSpikeStripEffectDuration()
		{
			return GetInstance().m_SpikeStripEffectDuration;
		}

		public static float GetSpikeStripEffectSeverity()
		{
			return GetInstance().m_SpikeStripEffectSeverity;
		}

		public static float GetSpikeStripEffectFrequency()
		{
			return GetInstance().m_SpikeStripEffectFrequency;
		}

		/// <summary>
		/// The player spike strip effect has its own duration and severity fields. It shares no
		/// values with GetSpikeStripEffectDuration or GetSpikeStripEffectSeverity.
		/// </summary>
		public static float GetSpikeStripPlayerEffectDuration()
		{
			return GetInstance().m_SpikeStripPlayerEffectDuration;
		}

		public static float GetSpikeStripPlayerEffectSeverity()
		{
			return GetInstance().m_SpikeStripPlayerEffectSeverity;
		}
	};
}
