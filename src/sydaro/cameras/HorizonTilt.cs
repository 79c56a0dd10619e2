/*
 * Works out a camera screen tilt from the device's accelerometer roll and pitch, smoothed across
 * frames and faded in or out by a weight. Update reads the shared GameAccelerometer each frame and
 * eases a stored driving angle toward the roll. It then blends that angle with last frame's tilt,
 * wraps the result and scales it by pitch. GetTiltRadians multiplies the stored tilt by the
 * current interpolated weight.
 */
using System;
using cynovik;
using general.math;
using sydaro.car;

namespace sydaro.cameras
{

public class HorizonTilt
{
    // RADIANS
    private float   m_CurrentScreenTiltRadians;
    private Interpolated          m_Weight;
    
    private float m_TiltDrivingDegrees;  

   


    public HorizonTilt()
    {
        m_CurrentScreenTiltRadians  = 0.0f;
        m_Weight                    = new Interpolated(0.0f);
        
        m_TiltDrivingDegrees = 0.0f;  
    }

    public void Update(Timestep timestep)
    {
        m_Weight.Update(timestep);

        #region "new" tilt code 
        {
            float drivingAngle = m_TiltDrivingDegrees;
            float accelerometerAngle = GameAccelerometer.GetGameAccelerometer().GetRoll();
			//speed independent hack for slow devices dragging wheel
			float largePositveValue = 10000.0f;
			// With 10000, (1/10000)^seconds is the share of the gap left each frame, and the
			// shares over frames that add up to one second always multiply to 1/10000, whatever
			// the frame rate; a 0.016 s step gives a factor of about 0.137.
			float speedIndependentFactor = 1.0f - (float)Math.Pow((1.0f / largePositveValue), timestep.GetSeconds());
			

            drivingAngle = MathUtilities.Lerp(speedIndependentFactor, drivingAngle, accelerometerAngle);

            m_TiltDrivingDegrees = drivingAngle;

            float desiredScreenTiltAngle = 0;
            float filterCoefficient =  0.7f;
            
            // 57.295776 turns the stored radians back into degrees; with a coefficient of 0.7, a
            // driving angle of 10° and a previous tilt of 0 give 3°.
            desiredScreenTiltAngle = drivingAngle * ( 1.0f - filterCoefficient) + m_CurrentScreenTiltRadians * 57.295776f * filterCoefficient;

            // Brings the angle into -180..180, so 200 becomes -160.
            for (;desiredScreenTiltAngle > 180.0f; desiredScreenTiltAngle -= Math.Max(1f, desiredScreenTiltAngle/360.0f)*360.0f) { }            
            for (;desiredScreenTiltAngle < -180.0f; desiredScreenTiltAngle += Math.Max(1f, -desiredScreenTiltAngle/360.0f)*360.0f) { }
            
            float pitch = GameAccelerometer.GetGameAccelerometer().GetPitch();
                        
            // GetPitch returns 0..180 degrees, so the coefficient rises to 1 at 90 and falls back
            // after it: 45 and 135 both give 0.5.
            float pitchCoefficient = pitch/90.0f;
            
            
            if(pitchCoefficient > 1.0f)
                pitchCoefficient = 2.0f - pitchCoefficient;
                                           
            // Converts the wrapped degrees to radians and scales them by the pitch coefficient, so
            // the tilt shrinks as pitch moves away from 90.
            m_CurrentScreenTiltRadians = desiredScreenTiltAngle * (float)Math.PI / 180.0f * pitchCoefficient;
        }        
        #endregion
       
    }

    public float GetTiltRadians()
    {
        return m_CurrentScreenTiltRadians * GetWeight();
    }

    public void SetWeight(float weight)
    {
        m_Weight.SetTarget(weight);
    }

    public void SetTargetWeight(float weight)
    {
        SetTargetWeight(weight, 0.0f);
    }

    public void SetTargetWeight(float weight, float rateOfChange)
    {
        m_Weight.SetTarget(weight);
        m_Weight.SetRateOfChange(rateOfChange);
    }

    public float GetWeight()
    {
        return m_Weight.GetCurrentValue();
    }
};

}
