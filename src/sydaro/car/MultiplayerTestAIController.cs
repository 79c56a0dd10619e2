/*
 * An AI car controller that rubber-bands against another raycast driver in the race. The target is
 * looked up on the first request and cached. OnUpdateEventLogic sets the brake-assist target speed
 * from the target's speed according to the signed distance. When this car is slow, it uses its
 * engine's scaled max speed instead.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace sydaro.car
{
    public class MultiplayerTestAIController : AICarController
    {
        RaycastDriver m_TargetDriver;
        RaycastCarComponent m_TargetRaycastCarComponent;

        public MultiplayerTestAIController( sydaro.traffic.TrafficManager trafficManager )
        : base( trafficManager, SteeringAssistController.TrackDirection.TRACKDIRECTION_Forwards, true )
        {
            m_TargetDriver = null;
        }

        protected override RaycastDriver GetRubberBandingTarget()
        {
            // The search runs only while no target is cached. If nothing matches, it runs again on
            // the next call.
            if ( m_TargetDriver == null )
            {
                List<Driver> drivers = cynovik.app.Application.GetApplication().GetRaceLayer().GetRaceComponent().GetDrivers();

                // The loop does not break, so the last matching driver in the list becomes the
                // target.
                foreach ( Driver driver in drivers )
                {
                    RaycastDriver raycastDriver = driver as RaycastDriver;
                    
                    if (( raycastDriver != null ) && 
                        ( raycastDriver.GetVehicleActor() != m_Vehicle ))
                    {
                        m_TargetDriver = raycastDriver;
                        m_TargetRaycastCarComponent = raycastDriver.GetVehicleActor().GetComponent<RaycastCarComponent>( RaycastCarComponent.Type() );
                    }
                }
            }

            return m_TargetDriver;
        }

        protected virtual void OnUpdateEventLogic( cynovik.Timestep timestep )
        {
            // Below this speed, the distance logic is bypassed in favour of the engine's top
            // speed.
            if ( GetRaycastCarComponent().GetSpeed() > 8.95f )
            {
                // This uses the target cached by GetRubberBandingTarget rather than looking it up
                // again.
                float distanceToTarget = GetSignedDistanceToDriver( m_TargetDriver );

                // Example: with the target at 30, a distance of -15 sets 15, a distance of 15 sets
                // 60, and anything within ±10 sets 30.
                if ( distanceToTarget < -10.0f )
                {
                    GetBrakeAssistController().SetTargetSpeed( m_TargetRaycastCarComponent.GetSpeed() * 0.5f );
                }
                else if ( distanceToTarget > 10.0f )
                {
                    GetBrakeAssistController().SetTargetSpeed( m_TargetRaycastCarComponent.GetSpeed() * 2f );
                }
                else
                {
                    GetBrakeAssistController().SetTargetSpeed( m_TargetRaycastCarComponent.GetSpeed() );
                }
            }
            else
            {
                // Just uses default speed

                EngineComponent engineComponent = GetRaycastCarComponent().GetEngineComponent();
                GetBrakeAssistController().SetTargetSpeed( engineComponent.GetScaledMaxSpeed() );
            }
        }
    }
}
