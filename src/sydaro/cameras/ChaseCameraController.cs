using System;

using Vectormath.Aos;

using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using general.filters;
using general.math;

using sydaro.car;
using sydaro.debug;
using sydaro.physics;
using sydaro.traffic;
using sydaro.powerups;
using sydaro.track;

namespace sydaro.cameras
{
    /// <summary>
    /// Places the camera behind the car in a frame that turns only by m_Yaw. Yaw turns at a rate
    /// toward the car's heading or movement, and the offset grows with speed and zoom. Pitch
    /// follows the track slope, and noise adds wobble. Except on the low tier, position and look-at
    /// are sprung in fixed 10 ms steps.
    /// </summary>
    public class ChaseCameraController : CameraController
    {
        public ChaseCameraController()
        {
            // This is in the yawed frame: 1.5 up and 4 behind. The zooms below push Z further
            // negative.
            m_DesiredOffset = new Vector3( 0.0f, 1.5f, -4.0f );
            m_LookAtOffset = new Vector3( 0.0f, 0.8f, 0.0f );
            m_CarMaxVelocity = 0.0f;
            m_CarMaxAcceleration = 0.0f;
            m_CameraStartSwitchSpeed = 4.0f;
            m_CameraEndSwitchSpeed = 5.0f;     
            m_Yaw = 0.0f;   
            m_CarPreviousSpeed = 0.0f;
            m_TargetTransformComponent = null;
            m_SmoothedFOV = new SignalFilter( 0, Tweaks.GetNitroCameraFOVRiseTime(), Tweaks.GetCameraFovDefault() );
            m_SmoothedOffsetScale = new SignalFilter( 0, 200.0f, 1.0f ); // 200 ms rise time            
            m_SmoothedNoise = new SignalFilter( 0, 200.0f, 0.0f ); // 200 ms rise time            
            m_SmoothedPitchOffset = new SignalFilter( 0, 400.0f, 1.0f ); // 400 ms rise time            
            m_SmoothedPitchAngle = new SignalFilter( 0, 400.0f, 1.0f ); // 400 ms rise time
            m_AccelerationZoom = new SignalFilter( 0, Tweaks.GetAccelerationCameraZoomRiseTime(), Tweaks.GetAccelerationCameraZoomDefault() );

            m_SpikeStripDeploymentZoom = new SignalFilter( 0, Tweaks.GetInstance().spikeStripDeploymentZoomRiseTime, 0.0f );
            
            m_YawSpring = new SpringFilter( 70.0f, 20.0f );
            m_PitchSpring = new SpringFilter( 60.0f, 20.0f );

            m_OffsetX = new VerletSpringFilter( 180.0f, 0.2f );
            m_OffsetY = new VerletSpringFilter( 180.0f, 0.2f );
            m_OffsetZ = new VerletSpringFilter( 180.0f, 0.2f );

            m_LookAtX = new VerletSpringFilter( 140.0f, 0.2f );
            m_LookAtY = new VerletSpringFilter( 140.0f, 0.2f );
            m_LookAtZ = new VerletSpringFilter( 140.0f, 0.2f );

            m_IsReversing = false;
            m_TimeReversing = 0.0f;
            m_FirstUpdate = false;
            m_FixedRemainder = 0;
            
            // The yaw filter is initialised to 180 degrees - our default orientation
            m_YawSpring.Reset( (float)Math.PI );
            m_YawSpring.SetMinMaxVelocity( -2.0f * (float)Math.PI, 2.0f * (float)Math.PI );
            m_PitchSpring.Reset( 0.0f );
            m_SmoothedOffsetScale.SetTargetValue( 1.0f );
            m_SmoothedPitchOffset.SetSteadyState( 0.0f );
            m_SmoothedPitchAngle.SetSteadyState( 0.0f );
            m_LocalTime = 0.0f;
            m_YOffset = 0.0f;
            m_Angle = 0.0f;
        }

        public void SetCarActor( Actor carActor )
        {
            // Once a car is set, OnUpdate uses all of these components without null checks, so the
            // actor must have a rigid body, a raycast car and an engine.
            m_TargetTransformComponent = carActor.GetTransformComponent();

            m_RigidBodyComponent = carActor.GetComponent<sydaro.physics.RigidBodyComponent>( sydaro.physics.RigidBodyComponent.Type() );
            m_RaycastCarComponent = carActor.GetComponent<RaycastCarComponent>( RaycastCarComponent.Type() );
            m_EngineComponent = carActor.GetComponent<EngineComponent>( EngineComponent.Type() );
            m_CarMaxVelocity = m_EngineComponent.GetScaledMaxSpeed();
            m_CarMaxAcceleration = m_EngineComponent.GetMaxAcceleration();

            // Makes the next sprung update snap to its targets instead of swinging over from the
            // previous car.
            m_FirstUpdate = true;
        }

        public void SetDriver( RaycastDriver driver )
        {
            // Must be set before OnUpdate runs with a car, because its track position component is
            // read unguarded.
            m_Driver = driver;
        }

        public override void OnUpdate( Timestep timestep )
        {
            // Uses the scale filtered on the previous frame; that filter is stepped at the end of
            // this method.
            Vector3 offset = m_DesiredOffset * m_SmoothedOffsetScale.GetFilteredValue();
            Vector3 pivot = ( m_TargetTransformComponent != null ) ? m_TargetTransformComponent.GetWorldTransform().getTranslation() : new Vector3( 0.0f, 0.0f, 0.0f );

            m_LocalTime += timestep.GetSeconds();

            Vector3 actualLookAtOffset = m_LookAtOffset;
            Vector3 noiseOffset = new Vector3( 0.0f, 0.0f, 0.0f );
            if ( m_TargetTransformComponent != null )
            {
                Vector3 carLinearVelocity = m_RigidBodyComponent.GetLinearVelocity();

                float carLinearVelocityLength = Vector3.length( carLinearVelocity );
                float carSpeed = m_RaycastCarComponent.GetSpeed();

                float carVelocityRatio = m_RaycastCarComponent.GetSpeed() / m_RaycastCarComponent.GetEngineComponent().GetScaledMaxSpeed();

                float throttle = m_RaycastCarComponent.GetThrottlePosition();
                float brake = m_RaycastCarComponent.GetBrakePosition();

                // Conditions for the acceleration zoom
                float accelerationZoomValue = Tweaks.GetAccelerationCameraZoomDefault();
                // Between -0.5 and 0.5 the target stays at the default zoom.
                float minSpeed = 0.5f;

                if ( carSpeed > minSpeed )
                {
                    if ( throttle == 0.0f && brake > 0.0f )
                    {
                        accelerationZoomValue = 0.0f; // No zoom if the player is just braking
                    }
                    else if ( !m_EngineComponent.IsChangingGear() && throttle > 0.0f )
                    {
                        // The zoom follows the throttle but is never below the default. For
                        // example, half throttle with a max of 4 gives 2, unless the default is
                        // larger.
                        accelerationZoomValue = Math.Max( Tweaks.GetAccelerationCameraZoomDefault(), m_RaycastCarComponent.GetThrottlePosition() * Tweaks.GetAccelerationCameraZoomMax() ); // Zoom out a little bit more than the default
                    }
                }
                else if ( carSpeed < -minSpeed )
                {
                    accelerationZoomValue = 0.0f;
                }

                m_AccelerationZoom.SetTargetValue( accelerationZoomValue );

                m_AccelerationZoom.Update( timestep.GetMilliseconds() );

                // This reads the local driver's spike strip, not necessarily this car's.
                SpikeStripPowerUp spikeStripPowerUp = cynovik.app.Application.GetApplication ().GetRaceLayer().GetRaceComponent().GetLocalDriver().GetPowerUpManager().GetPowerUpUnsafe( PowerUpID.SpikeStrip ) as SpikeStripPowerUp;

                // The zoom is only held between activation and deployment.
                bool isSpikeStripPowerUpDeploying = ( spikeStripPowerUp != null && spikeStripPowerUp.IsActive() && !spikeStripPowerUp.HasBeenDeployed() );
                float spikeStripDeploymentZoom = 0.0f;

                if ( isSpikeStripPowerUpDeploying )
                {
                    spikeStripDeploymentZoom = Tweaks.GetInstance ().spikeStripDeploymentZoom;
                }
                else
                {
                    spikeStripDeploymentZoom = 0.0f;
                }

                m_SpikeStripDeploymentZoom.SetTargetValue( spikeStripDeploymentZoom );
                m_SpikeStripDeploymentZoom.Update( timestep.GetMilliseconds() );

                // We use 40% of the acceleration zoom value (the offset's z component will be negative in our case)
                offset = offset + new Vector3( 0.0f, 0.0f, -( m_AccelerationZoom.GetFilteredValue() * 0.4f + m_SpikeStripDeploymentZoom.GetFilteredValue() ) );
                
                float clampedSpeedRatio = Math.Min( carVelocityRatio, 1.0f );

                // Add some offset scale based on speed
                m_SmoothedOffsetScale.SetTargetValue( clampedSpeedRatio * 0.1f + 1.0f );
               
                // Add some wobble
                float noiseStrength = m_RaycastCarComponent.GetThrottlePosition();
                // Squaring the throttle makes half throttle give a quarter of the strength.
                noiseStrength *= noiseStrength;

                // Wobble fades out at low speeds, none at mid speeds, and builds up again at high speeds
                if ( clampedSpeedRatio < 0.4f )
                {
                    float tmp = clampedSpeedRatio / 0.4f;
                    noiseStrength *= ( 1.0f - ( tmp * tmp ) ) * 0.03f;
                }
                else if ( clampedSpeedRatio > 0.7f )
                {
                    float tmp = ( clampedSpeedRatio - 0.7f ) / 0.3f;
                    noiseStrength *= tmp * tmp * 0.01f;
                }
                else
                {
                    noiseStrength = 0.0f;
                }

                float noiseFrequency = 20.0f;

                // Add turbo vibrations
                if ( m_RaycastCarComponent.GetEngineComponent().IsNitroActive() )
                {
                    noiseFrequency = 35.0f;
                    noiseStrength *= 6.0f; // Vibrate harder when turbo is used
                    // The constant term keeps nitro shaking even inside the silent band and at
                    // zero throttle.
                    noiseStrength += 0.04f; // Add some offset to get constant vibrations
                }

                // Add some vibrations when going off the road
                if ( m_RaycastCarComponent.IsOffroad() )
                {
                    noiseStrength += 0.02f * clampedSpeedRatio; // bigger vibrations the faster the car goes off road
                }
                
                m_SmoothedNoise.SetTargetValue( noiseStrength );
                // While the target is zero no noise is applied at all, even though the filtered
                // strength is still decaying.
                if ( noiseStrength > 0.0f )
                {
                    float x = PerlinNoise.Noise1( m_LocalTime * noiseFrequency );
                    x = x * m_SmoothedNoise.GetFilteredValue();

                    // Offsetting the sample position keeps the three axes from moving together.
                    float y = PerlinNoise.Noise1( ( m_LocalTime * noiseFrequency ) + 7463.0f );
                    y = y * m_SmoothedNoise.GetFilteredValue();

                    float z = PerlinNoise.Noise1( ( m_LocalTime * noiseFrequency ) + 12204.0f );
                    z = z * m_SmoothedNoise.GetFilteredValue();

                    noiseOffset = new Vector3( x, y, z );
                }

                // Calculate camera yaw offset using the camera normal
                // i.e. work out the horizontal angle between the car and the camera normal

                // Extract the camera forward vector (we're assuming it is the negative Z of the camera transform)
                Vector3 cameraForwardVector = Quat.rotate( GetRotation(), new Vector3( 0.0f, 0.0f, -1.0f ) );
                Vector2 cameraForwardVector2d = new Vector2();
                // When the camera looks nearly straight up or down, its horizontal projection is
                // too short and yaw is left unchanged this frame.
                bool proceedWithYawCalculation = GetVectorDirection( cameraForwardVector, ref cameraForwardVector2d );

                // Extract the car's forward vector - this is going to be slightly different, as the car actor points towards its rear
                // (i.e. you have to negate it to get the car's forward vector)
                Vector3 carForwardVector = -m_TargetTransformComponent.GetWorldTransform().mCol2.getXYZ();
                Vector2 carForwardVector2d = new Vector2();
                bool carForwardVectorValid = GetVectorDirection( carForwardVector, ref carForwardVector2d );

                // Extract the car's movement vector (i.e. the direction it is travelling)
                Vector3 carMovementVector = m_RigidBodyComponent.GetLinearVelocity();
                Vector2 carMovementVector2d = new Vector2();
                bool carMovementVectorValid = GetVectorDirection( carMovementVector, ref carMovementVector2d );

                // The camera's horizontal direction should roughly follow the car's movement vector, but smoothed to prevent too sharp a turn
                Vector2 cameraYawTargetVector2d = new Vector2( 0.0f, 1.0f ); 
                if ( carForwardVectorValid && carMovementVectorValid )
                {
                    // Interpolate between the car movement vector and the car's forward vector to get
                    // smoother camera movement.  m_CameraStartSwitchSpeed is the speed at which the camera starts interpolating towards the forward vector from the
                    // movement vector, and m_CameraEndSwitchSpeed is the speed at which the forward vector is fully used
                    float interpolant = cynovik.math.math.clamp( ( carLinearVelocityLength - m_CameraStartSwitchSpeed ) / m_CameraEndSwitchSpeed, 0.0f, 1.0f );
                    float direction = 1.0f;

                    // This is hysteresis: the state is entered with reverse engaged below -start
                    // speed and left only once speed rises above -end speed.
                    if ( m_IsReversing )
                    {
                        if ( carSpeed > -Tweaks.GetEndReverseCamSpeed() )
                        {
                            m_IsReversing = false;
                        }
                    }
                    else
                    {
                        // we can now consider the car to be reversing
                        if ( m_RaycastCarComponent.GetReversePosition() > 0.0f && carSpeed < -Tweaks.GetStartReverseCamSpeed() )
                        {
                            m_IsReversing = true;
                        }
                    }

                    if ( m_IsReversing )
                    {
                        m_TimeReversing += timestep.GetSeconds();
                    }
                    else
                    {
                        m_TimeReversing = 0.0f;
                    }

                    // Use the cars forward vector if it is reversing very slowly or going forward
                    if ( carSpeed < 0.0f )
                    {
                        // Any backward motion follows the car's axis, never its velocity.
                        interpolant = 0.0f;
                    }

                    // Return to the default settings if reversing for too long
                    if ( m_TimeReversing > Tweaks.GetStartReverseCamDelay() && m_IsReversing )
                    {
                        interpolant = 0.0f;                        
                        // After the delay, the target becomes the car's rear direction.
                        direction = -1.0f;			
                    }

                    // Use the cars forward vector if handbrakes is used
                    if ( m_RaycastCarComponent.GetHandBrakePosition() > 0.0f )
                    {
                        interpolant = 0.0f;
                    }

                    // Do the final interpolation to get the target vector that the camera is going to smoothly interpolate to (whilst looking backwards)
                    cameraYawTargetVector2d = Vector2.lerp( interpolant, direction * carForwardVector2d, carMovementVector2d );
                }
                else if( carForwardVectorValid )
                {
                    cameraYawTargetVector2d = carForwardVector2d;
                }
                else
                {
                    // If neither vector is valid, this value is unused, because the yaw step below
                    // needs at least one of them.
                    cameraYawTargetVector2d = carMovementVector2d;
                }

                // Spike Strip power up is active
                bool isSpikeStripPowerUpActive = m_RaycastCarComponent.GetDriver().IsAffectedByPowerUp ( PowerUpID.SpikeStrip );

                // Yaw is frozen while the car is hit by a spike strip.
                if ( !isSpikeStripPowerUpActive )
                {
                    if ( proceedWithYawCalculation )
                    {
                        if ( carForwardVectorValid || carMovementVectorValid )
                        {
                            // Step 3, find the angle between the camera normal and the vector we want to be following (pointing into the TV screen)
                            float cosAngle = Vector2.dot( cameraForwardVector2d, cameraYawTargetVector2d );

                            // First, rotate so that the camera is pointing at the screen (remove the 180 degree rotation that is implicit between facing the camera normal forwards vs facing the camera normal backwards)
                            // Then, the angle between the two vectors can be determined from the cross product between the camera's forward vector and the vector to the car (the bit we want to face backwards)
                            float sinAngle = cameraForwardVector2d.mX * cameraYawTargetVector2d.mY - cameraForwardVector2d.mY * cameraYawTargetVector2d.mX;
                            // This is the signed angle from camera to target in the XZ plane, in
                            // -pi..pi, negated to match the rotationY sense.
                            float yaw = (float)-System.Math.Atan2( sinAngle, cosAngle );

                            // Apply the yaw rate - a larger number will cause the camera to turn faster
                            float desiredYawSpeed = yaw * Tweaks.GetChaseCameraYawSpeed();
                            // Yaw moves at a rate and never snaps. For example, an error of 0.5
                            // rad at yaw speed 4 over 0.02 s turns 0.04 rad. m_Yaw is never
                            // wrapped.
                            m_Yaw += desiredYawSpeed * timestep.GetSeconds();
                        }
                    }
                }

                // extract pitch direction from road
                // we currently 'hack' this in on the positive side of the road                
                TrackPositionComponent trackPositionComponent = m_Driver.GetTrackPositionComponent();
                if ( trackPositionComponent.IsOnTrack() )
                {
                    TrackSplinePointInfo trackSplinePoint = trackPositionComponent.GetSplinePointInfo();
                    Vector3 tangent = trackSplinePoint.GetTangent();

                    Vector3 flatTangent = tangent;
                    Vector2 tangent2 = new Vector2( tangent.mX, tangent.mZ );

                    flatTangent.mY = 0.0f;
                    flatTangent = Vector3.normalize( flatTangent );
                    tangent = Vector3.normalize( tangent);

                    // Clamping the dot product keeps Acos defined against rounding, so the angle
                    // stays in 0..pi/2. Uphill is then made negative.
                    float angle = (float)Math.Acos( cynovik.math.math.clamp( Vector3.dot( flatTangent, tangent ), 0.0f, 1.0f ) );
                    if ( tangent.mY > 0.0f )
                    {
                        angle = -angle;
                    }

                    m_SmoothedPitchOffset.SetTargetValue( tangent.mY );

                    // When the car faces against the spline direction, the pitch is flipped so the
                    // slope is relative to the car.
                    if ( Vector2.dot( tangent2, carForwardVector2d ) < 0.0f )
                    {
                        m_YOffset = -m_YOffset;
                        angle = -angle;
                    }

                    // Only 70% of the slope angle is used.
                    m_SmoothedPitchAngle.SetTargetValue( angle * 0.7f );
                }

                // These are stepped even off-track, so they settle on the last targets.
                m_SmoothedPitchOffset.Update( timestep.GetMilliseconds() );
                m_SmoothedPitchAngle.Update( timestep.GetMilliseconds() );

                // Apply neutral camera stuff
                m_YOffset = m_SmoothedPitchOffset.GetFilteredValue();
                m_Angle = m_SmoothedPitchAngle.GetFilteredValue();

                Matrix3 yPitch = Matrix3.rotationX( m_Angle );

                // For example, a tangent Y of 0.2 raises the look-at point by 0.2 and lowers the
                // camera by 0.2.
                offset = yPitch * offset;
                actualLookAtOffset.mY = actualLookAtOffset.mY + m_YOffset;
                offset.mY = offset.mY - m_YOffset;

                float newFov = Tweaks.GetCameraFovDefault();
                if( m_EngineComponent.IsNitroActive() || m_EngineComponent.IsOverdriveActive() )
                {
                    newFov = Tweaks.GetCameraFovMaxNitro();
                }

                m_SmoothedFOV.SetTargetValue( newFov );
                m_SmoothedFOV.Update( timestep.GetMilliseconds() );

                // Apply yaw
                SetFov( m_SmoothedFOV.GetFilteredValue() );

                Matrix3 rotX = Matrix3.rotationY( m_Yaw );
                Point3 position = new Point3();
                Point3 lookat = new Point3();

				Vector3 rotatedOffset = rotX * offset;
                Vector3 pivotOffset = pivot + rotatedOffset;
				// The look-at point is in car-local space, so it follows the car's full
				// orientation, while the offset follows only m_Yaw.
				Vector3 rotatedLookAtOffset = m_TargetTransformComponent.TransformPoint( actualLookAtOffset );

                // The low tier has no springs: position and look-at are set directly every frame.
                if ( cynovik.app.Application.GetApplication().GetTier() == cynovik.app.Application.Tier.TIER_LOW )
                {
                    position = new Point3( noiseOffset + pivotOffset );
                    lookat = new Point3( rotatedLookAtOffset );
                }
                else
                {
                    m_OffsetX.SetTargetValue( pivotOffset.mX );
                    m_OffsetY.SetTargetValue( pivotOffset.mY );
                    m_OffsetZ.SetTargetValue( pivotOffset.mZ );

                    m_LookAtX.SetTargetValue( rotatedLookAtOffset.mX );
				    m_LookAtY.SetTargetValue( rotatedLookAtOffset.mY );
				    m_LookAtZ.SetTargetValue( rotatedLookAtOffset.mZ );

				    // After SetCarActor or ResetToCarRotation, the springs start at their targets
				    // instead of flying in from the old position.
				    if ( m_FirstUpdate == true )
				    {
					    m_FirstUpdate = false;

                        m_OffsetX.SetValue( m_OffsetX.GetTargetValue() );
                        m_OffsetY.SetValue( m_OffsetY.GetTargetValue() );
                        m_OffsetZ.SetValue( m_OffsetZ.GetTargetValue() );

                        m_LookAtX.SetValue( m_LookAtX.GetTargetValue() );
					    m_LookAtY.SetValue( m_LookAtY.GetTargetValue() );
					    m_LookAtZ.SetValue( m_LookAtZ.GetTargetValue() );
				    }

				    // Springs step in fixed 10 ms slices whatever the frame rate, and time under
				    // 10 ms carries over. A 16 ms frame makes one step and carries 6; the next 16
				    // ms makes 22, which gives two steps and carries 2.
				    int fixedTimestepMs = 10;

                    int accumulatedFrameTime = 0;
				    int totalTime = timestep.GetMilliseconds() + m_FixedRemainder;
				    m_FixedRemainder = 0;
				    while( accumulatedFrameTime < totalTime )
				    {
					    if ( ( totalTime - accumulatedFrameTime ) < fixedTimestepMs )
					    {
						    m_FixedRemainder = totalTime - accumulatedFrameTime;
						    break;
					    }

                        int timestepToUse = fixedTimestepMs;
                        Timestep fixedTimestep = new Timestep ( timestepToUse );

                        m_OffsetX.Update( fixedTimestep );
                        m_OffsetY.Update( fixedTimestep );
                        m_OffsetZ.Update( fixedTimestep );

                        m_LookAtX.Update( fixedTimestep );
					    m_LookAtY.Update( fixedTimestep );
					    m_LookAtZ.Update( fixedTimestep );

                        accumulatedFrameTime += timestepToUse;
				    }

				    // Constrain camera changes while rotating (don't allow y to fall below previous offset)
				    Vector3 offset1 = new Vector3( m_OffsetX.GetValue (), m_OffsetY.GetValue (), m_OffsetZ.GetValue () );
				    float offsetDist = Vector3.length( offset1 - pivotOffset );
				    // The spring lag is capped at 1 unit from the target; a lag of 3 is pulled
				    // back to 1.
				    if ( offsetDist > 1.0f )
				    {
					    offset1 = Vector3.normalize( offset1 - pivotOffset ) * 1.0f + pivotOffset;
				    }

				    Vector3 lookat1 = new Vector3( m_LookAtX.GetValue (), m_LookAtY.GetValue (), m_LookAtZ.GetValue () );
				    offsetDist = Vector3.length( lookat1 - rotatedLookAtOffset );
				    if ( offsetDist > 1.0f )
				    {
					    lookat1 = Vector3.normalize( lookat1 - rotatedLookAtOffset ) + rotatedLookAtOffset;
				    }

				    // Back in the yawed frame around the pivot, Z may not fall below the desired
				    // offset's Z, so the sprung camera never trails further behind than the target
				    // distance.
				    rotX = Matrix3.rotationY( -m_Yaw );

				    offset1 = rotX * ( offset1 - pivot );

				    rotX = Matrix3.rotationY( m_Yaw );
				    offset1.mZ = System.Math.Max( offset.mZ, offset1.mZ );

				    offset1 = rotX * offset1 + pivot;

                    // Noise is added after the constraints, so it is not limited by them.
                    position = new Point3( noiseOffset + offset1 );
                    lookat = new Point3( lookat1 );
                }

                Vector3 up = new Vector3( 0.0f, 1.0f, 0.0f );
				Matrix4 transform = Matrix4.lookAt( position, lookat, up );

				SetTransform( transform );

                m_CarPreviousSpeed = carLinearVelocityLength;
            }

            // Stepped even without a car, so scale and noise keep settling.
            m_SmoothedOffsetScale.Update( timestep.GetMilliseconds() );
            m_SmoothedNoise.Update( timestep.GetMilliseconds() );
        }

        /// <summary>
        /// Snaps the camera straight behind the car using the unscaled offset, with no pitch, noise
        /// or springs. Yaw comes from the car's +Z (rear) axis. Requires a car to be set.
        /// </summary>
        public void ResetToCarRotation()
        {
            Vector3 forward = m_TargetTransformComponent.GetWorldTransform().mCol2.getXYZ();
            m_Yaw = MathUtilities.GetYawAngleFromVector( forward );
            // Makes the next sprung update restart at its targets.
            m_FirstUpdate = true;

            Vector3 offset = m_DesiredOffset;
			Vector3 pivot = m_TargetTransformComponent.GetWorldTransform().getTranslation();

			Matrix3 rotX = Matrix3.rotationY( m_Yaw );

            offset = rotX * offset;
			Point3 position = new Point3( pivot + offset );
			Point3 lookat = new Point3( m_TargetTransformComponent.TransformPoint( m_LookAtOffset ) );

            Vector3 up = new Vector3( 0.0f, 1.0f, 0.0f );
			Matrix4 transform = Matrix4.lookAt( position, lookat, up );
			SetTransform( transform );
        }

        public void SetOffsetScale( float scale )
        {
            m_SmoothedOffsetScale.SetTargetValue( scale );
        }

        private bool GetVectorDirection( Vector3 vector, ref Vector2 result )
        {
            // Only the horizontal XZ part counts.
            result = new Vector2( vector.mX, vector.mZ );

            // Test that the length of the vector is large enough to include in the average - a small number is important to avoid small jitters when the car starts and stops moving
            float minimumVectorLength = 0.3f * 0.3f;
            float vectorLength = Vector2.lengthSqr( result );
            // Lengths under 0.3 (0.09 squared) return false and leave the projection unnormalized
            // in result.
            if ( vectorLength < minimumVectorLength )
            {
                return false;
            }

            result = Vector2.normalize( result );
            return true;
        }

        // Calculates the yaw angle (in 0-2pi) from the camera's normal vector
        private bool CalculateCameraYaw( ref float yaw )
        {
            Vector3 cameraDirectionVector = Quat.rotate( GetRotation(), new Vector3( 0.0f, 0.0f, -1.0f ) );
            Vector2 cameraDirectionVector2d = new Vector2( cameraDirectionVector.mX, cameraDirectionVector.mZ );

            // Test that the length of the vector is large enough to include in the average
            float minimumVectorLength = 0.3f * 0.3f;
            float vectorLength = Vector2.lengthSqr( cameraDirectionVector2d );
            if ( vectorLength < minimumVectorLength )
            {
                return false;
            }

            cameraDirectionVector2d = Vector2.normalize( cameraDirectionVector2d );

            yaw = (float)System.Math.Atan2( cameraDirectionVector2d.mX, -cameraDirectionVector2d.mY );

            // Convert to range [0 2pi]
            if ( yaw < 0.0f )
            {
                // Maps negative angles into [0, 2pi); for example, -pi/2 becomes 3pi/2.
                yaw = (float)( ( 2.0f * System.Math.PI ) - System.Math.Abs( yaw ) );
            }

            return true;
        }

        // Member
        private SignalFilter m_SmoothedFOV;
        private general.filters.SpringFilter m_YawSpring;
        private general.filters.SpringFilter m_PitchSpring;

        private general.filters.VerletSpringFilter m_OffsetX;
        private general.filters.VerletSpringFilter m_OffsetY;
        private general.filters.VerletSpringFilter m_OffsetZ;

        private general.filters.VerletSpringFilter m_LookAtX;
        private general.filters.VerletSpringFilter m_LookAtY;
        private general.filters.VerletSpringFilter m_LookAtZ;

        private Vector3 m_DesiredOffset;
        private Vector3 m_LookAtOffset;
        private TransformComponent m_TargetTransformComponent;

        // The maximum speed of the player car - used to work out how much zooming out to do
        private float m_CarMaxVelocity;
        private float m_CarMaxAcceleration;
        private SignalFilter m_SmoothedOffsetScale;
        private SignalFilter m_SmoothedNoise;
        private SignalFilter m_SmoothedPitchOffset;
        private SignalFilter m_SmoothedPitchAngle;
        private bool m_IsReversing;
        private bool m_FirstUpdate;

        private float m_Angle;
        private float m_YOffset;

        private float m_TimeReversing;

        private int m_FixedRemainder;

        private float m_LocalTime;
        private SignalFilter m_AccelerationZoom;
        private float m_Yaw;

        // Car previous speed - useful to know if the car is accelerating/decelerating
        private float m_CarPreviousSpeed;

        // The range of speeds within which the camera starts switching from the car movement vector to the
        // car's forward vector
        private float m_CameraStartSwitchSpeed;
        private float m_CameraEndSwitchSpeed;

        private RaycastDriver m_Driver;
        private SignalFilter m_SpikeStripDeploymentZoom;
        private RaycastCarComponent m_RaycastCarComponent;
        private EngineComponent m_EngineComponent;
        private sydaro.physics.RigidBodyComponent m_RigidBodyComponent;
    }
}
