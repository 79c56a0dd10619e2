/*
 * AI racer controller for a pursuit race in which the cop driver comes from the race component.
 * Each update it sets throttle by rubber-banding against a target car, pulls its lateral offset
 * toward the cop's lane when leading it by a set margin, and during roadblocks rolls once whether
 * to steer by the roadblock. SetDifficulty blends every tuning value between easy and hard tweaks
 * and must run before updates read them. Nitro fires at once the first time, then only while the
 * lead over the cop is small; powerups are chosen in a fixed priority order.
 */
using System;
using general.math;
using sydaro.debug;
using sydaro.event_;
using sydaro.physics;
using sydaro.powerups;
using sydaro.track;
using sydaro.traffic;
using cynovik;
using cynovik.app;
using cynovik.math;
using Vectormath.Aos;

namespace sydaro.car
{
	public class InterceptorRacerAIController : AICarController
	{
		/// <summary>
		/// One Random is shared by every controller instance and drives the roadblock roll.
		/// </summary>
		private static Random rng = new Random();
		/// <summary>
		/// Starts true so the first nitro decision fires immediately and the wait reads 0;
		/// ShouldUseNitro clears it the first time it is asked.
		/// </summary>
		private bool m_ForceNitro;
		private float m_NoiseTimer;
		private float m_RoadblockAvoidChance;
		private bool m_WasRoadblock;
		private bool m_AvoidRoadblock;
		private float m_PanicDistance;
		private float m_MatchDistance;
		private float m_RelaxDistance;
		private float m_RelaxSpeedScale;
		private float m_MinSpeedKPH;
		private float m_SpeedLimitNoiseStrength;
		private float m_BehindAcceleration;
		private float m_PanicAcceleration;
		
		public InterceptorRacerAIController(TrafficManager trafficManager)
			: base(trafficManager, SteeringAssistController.TrackDirection.TRACKDIRECTION_Forwards, true)
		{
			m_ForceNitro = true;
			m_NoiseTimer = 0f;
			m_RoadblockAvoidChance = 0f;
			m_WasRoadblock = false;
			m_AvoidRoadblock = false;
			SetCanChangeDirection(true);
		}
		
		/// <summary>
		/// Sets throttle from the racer's track lead over the rubber-banding target: beyond the
		/// match distance it eases toward a relaxed speed, at or inside it blends toward max speed,
		/// and noise and a minimum speed are applied afterwards.
		/// </summary>
		protected override void OnUpdateRubberBanding(Timestep timestep)
		{
			this.SetIgnoreRacers(false);
			 
			RaycastDriver rubberBandingTarget = this.GetRubberBandingTarget();
			
			float targetCarDist = rubberBandingTarget.GetTrackPositionComponent().GetSplineCoordinate().GetDistance();
			float myCarDist = this.GetTrackPositionComponent().GetSplineCoordinate().GetDistance();
			float targetSpeed = rubberBandingTarget.GetRaycastCarComponent().GetSpeed();
			float mySpeed = this.GetRaycastCarComponent().GetSpeed();
			float maxSpeed = this.GetRaycastCarComponent().GetEngineComponent().GetScaledMaxSpeed();
			// Both distances are mapped onto the main path first so the signed gap compares
			// positions on the same path.
			targetCarDist = rubberBandingTarget.GetTrackPositionComponent().GetPath().MapCurrentPathToMainPath(targetCarDist);
			myCarDist = this.GetTrackPositionComponent().GetPath().MapCurrentPathToMainPath(myCarDist);
			// The sign is flipped again when driving backwards so a positive distAhead keeps the
			// same meaning in both directions.
			float distAhead = -this.GetTrackPositionComponent().GetPath().GetSignedDistance(myCarDist, targetCarDist);
			if (this.GetSteeringAssistController().GetTrackDirection() == SteeringAssistController.TrackDirection.TRACKDIRECTION_Backwards)
			{
				distAhead = -distAhead;
			}
			
			float targetBasedSpeed = maxSpeed;
			
			// relaxSpeedBlend rises from 0 at the match distance to 1 at the relax distance; e.g.
			// match 20, relax 60 and distAhead 40 give 0.5, a target halfway between the target
			// car's speed and that speed times the relax scale.
			float relaxSpeedBlend = math.clamp((distAhead - this.m_MatchDistance) / (this.m_RelaxDistance - this.m_MatchDistance), 0f, 1f);
			// panicSpeedBlend falls from 1 at the panic distance to 0 at the match distance; e.g.
			// panic 5, match 20 and distAhead 10 give 1 - 5/15, about 0.67.
			float panicSpeedBlend = 1f - math.clamp((distAhead - this.m_PanicDistance) / (this.m_MatchDistance - this.m_PanicDistance), 0f, 1f);
			
			float acceleration = 1f;
			
			// While nitro or overdrive runs, the target stays at max speed and acceleration at 1.
			if (!this.IsUsingNitro() && !this.IsUsingOverdrive())
			{
				if (distAhead > this.m_MatchDistance)
				{
					targetBasedSpeed = MathUtilities.Lerp(relaxSpeedBlend, targetSpeed, targetSpeed * this.m_RelaxSpeedScale);
				} 
				else
				{
					targetBasedSpeed = MathUtilities.Lerp(panicSpeedBlend, targetSpeed, maxSpeed);
					if (distAhead < this.m_PanicDistance)
					{
						acceleration = this.m_PanicAcceleration;
					}
				}
			}
			
			// The timer only grows, so the jitter follows a smooth noise curve over elapsed time;
			// its strength, like the minimum speed, is given in km/h and converted to m/s.
			this.m_NoiseTimer += timestep.GetSeconds();
			targetBasedSpeed += PerlinNoise.Noise1(this.m_NoiseTimer) * MathUtilities.KMHtoMS(this.m_SpeedLimitNoiseStrength);
			targetBasedSpeed = System.Math.Max(targetBasedSpeed, MathUtilities.KMHtoMS(this.m_MinSpeedKPH));
			if (targetBasedSpeed > mySpeed)
			{
				if (distAhead < 0)
				{
					// Being behind the target replaces any panic acceleration set above.
					acceleration = this.m_BehindAcceleration;
				}
				if (this.IsTargetCarBoosting() && acceleration > 1f)
				{
					// Only the part above 1 is scaled while the target boosts: 1.5 with scale 0.5
					// becomes 1.25.
					acceleration = 1f + (acceleration - 1f) * Tweaks.GetAiRacerRubberBandingBoostingScale();
				}
				this.SetAccelerationPosition(acceleration);
			} 
			else
			{
				// At or above the target speed, throttle drops as the lead grows: 1 at or inside
				// the match distance, 0 at or beyond the relax distance.
				this.SetAccelerationPosition(1f - relaxSpeedBlend);
			}
		}

		protected override void OnUpdateEventLogicPreTraffic(Timestep timestep)
		{
			
			InterceptorBaseComponent interceptorComponent = Application.GetApplication().GetRaceLayer().GetRaceComponent() as InterceptorBaseComponent;
			if (interceptorComponent != null)
			{
				RaycastDriver cop = interceptorComponent.GetCop();
				
				TrackSplineCoordinate copCoordinate = cop.GetTrackPositionComponent().GetSplineCoordinate();

				TrackSplineCoordinate myCoordinate = this.GetTrackPositionComponent().GetSplineCoordinate();
				
				float signedDistance = this.GetSignedDistanceToDriver(cop);
				
				// The code treats -signedDistance as the racer's lead over the cop.
				if (-signedDistance > Tweaks.GetAiRacerDefensiveMinDistanceAhead() &&
				    -signedDistance < Tweaks.GetAiRacerDefensiveMaxDistanceAhead() &&
				    this.IsGoingSameDirectionAsDriver(cop))
				{
					// in front of cop!
					
					float a = 1f - (-signedDistance - Tweaks.GetAiRacerDefensiveMinDistanceAhead()) /
						(Tweaks.GetAiRacerDefensiveMaxDistanceAhead() - Tweaks.GetAiRacerDefensiveMinDistanceAhead());

					// a is 1 at the minimum lead and 0 at the maximum; e.g. minimum 10, maximum 30
					// and a lead of 15 give 0.75, so each update moves the offset that fraction,
					// times the align scale, toward the cop's.
					float currentAlignOffset = this.GetSteeringAssistController().GetLateralOffset();
					
					this.GetSteeringAssistController().SetLateralOffset(MathUtilities.Lerp(Tweaks.GetAiRacerDefensiveAlignScale() * a, currentAlignOffset, copCoordinate.GetLateralOffset()));
				}
				
				// Runs every update, and only while a cop is found: both velocities are zeroed and
				// the rotation is fixed at 90 degrees about the y axis.
				if (DebugOptions.IsRacerGrounded())
				{
					RigidBodyComponent raycastCarRigidBody = this.GetRaycastCarComponent().GetRigidBodyComponent();
				
			        raycastCarRigidBody.SetAngularVelocity(new Vector3(0.0f));
			        raycastCarRigidBody.SetLinearVelocity(new Vector3(0.0f));
			        Quat q = Quat.rotation(math.radians(90.0f), new Vector3(0, 1, 0) );
			        raycastCarRigidBody.SetRotation(q);
				}
			}
		}

		protected override void OnUpdateEventLogicPostTraffic(Timestep timestep)
		{
			SpecialObjectManager specialObjectMgr = Application.GetApplication().GetSpecialObjectManager();

			if (specialObjectMgr.AreRoadBlocksActive())
			{
				if (!this.m_WasRoadblock)
				{
					this.m_WasRoadblock = true;
					float bias = ((float)rng.NextDouble());					
					// A draw in [0,1) above the chance sets m_AvoidRoadblock, which skips the
					// steering below, so steering runs with probability about
					// m_RoadblockAvoidChance; the roll repeats only after roadblocks go inactive.
					this.m_AvoidRoadblock = bias > this.m_RoadblockAvoidChance;
				}
				
				if (!this.m_AvoidRoadblock && !this.m_PowerUpManager.IsPowerUpActive(PowerUpID.Overdrive))
				{
					TrackSplineCoordinate myCoordinate = this.GetTrackPositionComponent().GetSplineCoordinate();
					
					TrackSplinePointInfo pointInfo = this.GetTrackPositionComponent().GetPath().GetSplinePointInfo(myCoordinate);

					float myDistance = myCoordinate.GetDistance();
					
					float roadBlockDistance = specialObjectMgr.GetRoadBlock(0).GetRoadblockDistance();
					// The distance is absolute, so the racer reacts both before and after passing
					// roadblock 0.
					float distToRoadBlock = System.Math.Abs(myDistance - roadBlockDistance);
					
					Vector3 roadBlockPosition = specialObjectMgr.GetRoadBlock(0).GetWorldPosition();
					Vector3 position = this.GetTrackPositionComponent().GetActorUnsafe().GetTransformComponent().GetWorldTransform().getTranslation();

					if( distToRoadBlock < Tweaks.GetAiRacerRoadblockEvasionDistance() )
					{
						// 1 at the roadblock and 0 at the evasion distance; half that distance
						// gives 0.5.
						float evasionChance = 1.0f - distToRoadBlock/Tweaks.GetAiRacerRoadblockEvasionDistance();

						float myLateralOffset = myCoordinate.GetLateralOffset();
						float currentMotionOffset = this.GetSteeringAssistController().GetLateralOffset();
						
						// Inside half the road widths the target offset is reset to 0; outside, it
						// moves toward the track edge on the racer's own side by evasionChance.
						if(myLateralOffset <pointInfo.GetRoadWidthMax()*0.5f && myLateralOffset > pointInfo.GetRoadWidthMin()*0.5f)
						{
							this.GetSteeringAssistController().SetLateralOffset(0);
						}
						else
						{
							if(myLateralOffset>0)
							{
								
								float adjustedLateralOffset = MathUtilities.Lerp(evasionChance, currentMotionOffset, pointInfo.GetTrackWidthMax());
								this.GetSteeringAssistController().SetLateralOffset(adjustedLateralOffset);
							}
							else
							{
								float adjustedLateralOffset = MathUtilities.Lerp(evasionChance, currentMotionOffset, pointInfo.GetTrackWidthMin());
								this.GetSteeringAssistController().SetLateralOffset(adjustedLateralOffset);
							}
						}

					}
				}
			}
			else
			{
				// Clearing both flags makes the next roadblock trigger a fresh roll.
				this.m_WasRoadblock = false;
				this.m_AvoidRoadblock = false;
			}
		}

		public override void SetDifficulty(float difficulty)
		{
			base.SetDifficulty(difficulty);
			
			// Difficulty 0 gives each easy tweak and 1 each hard one; until this runs, the
			// distances and scales keep their default 0.
			this.m_PanicDistance = MathUtilities.Lerp(difficulty, Tweaks.GetAiRacerPanicDistanceEasy(), Tweaks.GetAiRacerPanicDistanceHard());
			this.m_MatchDistance = MathUtilities.Lerp(difficulty, Tweaks.GetAiRacerMatchDistanceEasy(), Tweaks.GetAiRacerMatchDistanceHard());
			this.m_RelaxDistance = MathUtilities.Lerp(difficulty, Tweaks.GetAiRacerRelaxDistanceEasy(), Tweaks.GetAiRacerRelaxDistanceHard());
			this.m_RelaxSpeedScale = MathUtilities.Lerp(difficulty, Tweaks.GetAiRacerRelaxSpeedScaleEasy(), Tweaks.GetAiRacerRelaxSpeedScaleHard());
			this.m_MinSpeedKPH = MathUtilities.Lerp(difficulty, Tweaks.GetAiRacerMinSpeedKPHEasy(), Tweaks.GetAiRacerMinSpeedKPHHard());
			this.m_SpeedLimitNoiseStrength = MathUtilities.Lerp(difficulty, Tweaks.GetAiRacerSpeedLimitNoiseStrengthEasy(), Tweaks.GetAiRacerSpeedLimitNoiseStrengthHard());
			this.m_BehindAcceleration = MathUtilities.Lerp(difficulty, Tweaks.GetAiRacerBehindAccelerationEasy(), Tweaks.GetAiRacerBehindAccelerationHard());
			this.m_PanicAcceleration = MathUtilities.Lerp(difficulty, Tweaks.GetAiRacerPanicAccelerationEasy(), Tweaks.GetAiRacerPanicAccelerationHard());
			this.m_RoadblockAvoidChance = MathUtilities.Lerp(difficulty, Tweaks.GetAiRacerRoadblockAvoidChanceEasy(), Tweaks.GetAiRacerRoadblockAvoidChanceHard());
			this.SetMaxNitroWaitTime(MathUtilities.Lerp(difficulty, Tweaks.GetAiRacerMaxNitroWaitTimeEasy(), Tweaks.GetAiRacerMaxNitroWaitTimeHard()));
		}

		protected override bool ShouldUseNitro()
		{
			if (this.m_ForceNitro) {
				this.m_ForceNitro = false;
				return true;
			}
			
			InterceptorBaseComponent interceptorComponent = Application.GetApplication().GetRaceLayer().GetRaceComponent() as InterceptorBaseComponent;
			if (interceptorComponent != null)
			{
				RaycastDriver cop = interceptorComponent.GetCop();
				
				float signedDistance = this.GetSignedDistanceToDriver(cop);

				// True when the lead over the cop is below the nitro minimum; without a cop,
				// never.
				return signedDistance > -Tweaks.GetAiRacerNitroMinDistanceAhead();
			}
			
			return false;
		}

		protected override bool ShouldUpdateNitroTimer()
		{
			if (this.m_ForceNitro)
			{
				return true;
			}
			
			InterceptorBaseComponent interceptorComponent = Application.GetApplication().GetRaceLayer().GetRaceComponent() as InterceptorBaseComponent;
			if (interceptorComponent != null)
			{
				RaycastDriver cop = interceptorComponent.GetCop();
				
				float signedDistance = this.GetSignedDistanceToDriver(cop);

				return signedDistance > -Tweaks.GetAiRacerNitroMinDistanceAhead();
			}
			
			return false;
		}

		/// <summary>
		/// Fires at most one powerup per call, and only with a cop travelling the same direction,
		/// in priority order: jammer against an active cop EMP, overdrive during roadblocks, oil
		/// slick, plain jammer, then overdrive.
		/// </summary>
		protected override bool OnUsePowerup()
		{
			InterceptorBaseComponent interceptorComponent = Application.GetApplication().GetRaceLayer().GetRaceComponent() as InterceptorBaseComponent;
			if (interceptorComponent != null)
			{
				RaycastDriver cop = interceptorComponent.GetCop();
				
				float signedDistance = this.GetSignedDistanceToDriver(cop);

				TrackSplineCoordinate copCoordinate = cop.GetTrackPositionComponent().GetSplineCoordinate();
				float copLateralOffset = copCoordinate.GetLateralOffset();
				float myLateralOffset = this.GetTrackPositionComponent().GetSplineCoordinate().GetLateralOffset();
				
				float lateralOffsetDelta = System.Math.Abs(copLateralOffset-myLateralOffset);
				
				if (this.IsGoingSameDirectionAsDriver(cop))
				{
					// Squaring compares the signed distance's magnitude with the squared jammer
					// radius, so either sign works.
					bool isCopWithinJammingDistance = (signedDistance * signedDistance) < Tweaks.GetJammerRadiusSq();
					EMPPowerUp copsEMP = null;
					if (cop.GetPowerUpManager().IsPowerUpAvailable(PowerUpID.EMP))
					{
						copsEMP = cop.GetPowerUpManager().GetPowerUpState(PowerUpID.EMP).GetPowerUp() as EMPPowerUp;
					}
					
					// defense first
					if (copsEMP != null && copsEMP.IsActive())
					{	
						// If the jammer is not ready, the checks fall through to the lower
						// priorities.
						if (isCopWithinJammingDistance && m_PowerUpManager.IsPowerUpReady(PowerUpID.Jammer))
						{
							return m_PowerUpManager.ActivatePowerUp(PowerUpID.Jammer);
						}
					}
					
					if (Application.GetApplication().GetSpecialObjectManager().AreRoadBlocksActive())
					{
						if (m_PowerUpManager.IsPowerUpReady(PowerUpID.Overdrive))
						{
							return m_PowerUpManager.ActivatePowerUp(PowerUpID.Overdrive);
						}
					}
					
					// Oil needs a minimum speed, a lead between the minimum and maximum oil
					// distances, and the cop within the lateral oil limit.
					if (this.GetRaycastCarComponent().GetSpeed() > Tweaks.GetAiRacerMinOilSlickSpeed() && signedDistance < -Tweaks.GetAiRacerMinOilDistance() && signedDistance > -Tweaks.GetAiRacerMaxOilDistance() && lateralOffsetDelta < Tweaks.GetAiRacerMinOilLateralDistance())
					{
						if (m_PowerUpManager.IsPowerUpReady(PowerUpID.OilSlick))
						{
							return m_PowerUpManager.ActivatePowerUp(PowerUpID.OilSlick);
						}
					}
					
					// The final overdrive request skips the readiness check, so the manager's
					// result decides the return value.
					if (isCopWithinJammingDistance && m_PowerUpManager.IsPowerUpReady(PowerUpID.Jammer))
					{
						return m_PowerUpManager.ActivatePowerUp(PowerUpID.Jammer);
					}
					// try to gain distance
					return this.m_PowerUpManager.ActivatePowerUp(PowerUpID.Overdrive);
				}
			}
			return false;
		}

		protected override float GetTimeUntilNitro()
		{
			if (this.m_ForceNitro)
			{
				return 0;
			}
			return base.GetTimeUntilNitro();
		}

		/// <summary>
		/// Rubber-banding reads this to skip speed matching while overdrive is active.
		/// </summary>
		protected bool IsUsingOverdrive()
		{
			return this.m_PowerUpManager.IsPowerUpActive(PowerUpID.Overdrive);
		}
	}
}
