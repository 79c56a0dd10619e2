/*
 * Turns raw accelerometer readings into roll and pitch angles in degrees for steering and camera
 * tilt. GetGameAccelerometer creates one shared instance the first time it is called. The
 * constructor sets the sensor rate by device tier, and Update keeps a rolling average of roll in
 * m_TiltData.
 */
using System;
using Vectormath.Aos;
using cynovik;
using cynovik.app;
using general.components;
using sydaro.debug;

namespace sydaro.car
{

public class GameAccelerometer : Accelerometer
{
    // Averaged readings to smooth tilt input.
    private const int m_TiltDataCount = 1;
    
    // Current index in the rolling array.
    private int m_CurrentTiltDataIndex;
    
    private float   m_TiltDrivingDegrees;    
    
    static GameAccelerometer ptr;

    public static GameAccelerometer GetGameAccelerometer()
    {   
        if (ptr == null)
        {
            ptr = new GameAccelerometer();
        }       
        return ptr;
    }

    private float[] m_TiltData = new float[m_TiltDataCount];
    
    public GameAccelerometer()
    {
        m_TiltDrivingDegrees    = 0.0f;        
        m_CurrentTiltDataIndex  = 0;
        
        Initialize();
    }

    public void Initialize()
    {
        // With no platform accelerometer, the sample rate is left unset.
        if (IAccelerometer.GetAccelerometer() == null)
        {
            return;
        }

        if (Application.GetApplication().GetTier() == Application.Tier.TIER_LOW)
        {
            IAccelerometer.GetAccelerometer().SetFrequency(15.0f);
        }
        else
        {
            IAccelerometer.GetAccelerometer().SetFrequency(30.0f);
        }
    }

    public override void Update()
    {
        base.Update();
        
        m_TiltData[m_CurrentTiltDataIndex]  = GetRoll();        
        m_TiltDrivingDegrees = 0.0f;        
        for (int i = 0; i < m_TiltDataCount; i++)
        {
            m_TiltDrivingDegrees += m_TiltData[i];
        }        
        // Because m_TiltDataCount is 1, this average is just the latest roll.
        m_TiltDrivingDegrees /= (float)m_TiltDataCount;
        m_CurrentTiltDataIndex = (m_CurrentTiltDataIndex + 1) % m_TiltDataCount;
    }

    public float GetDrivingAngleDegrees()
    {
        return m_TiltDrivingDegrees;
    }

    public float GetRoll()
    {
        Vector3 acceleration = GetAcceleration();
        float acceleration_length = (float)Math.Sqrt(acceleration.mX * acceleration.mX + acceleration.mY * acceleration.mY + acceleration.mZ * acceleration.mZ);

        if(acceleration_length > 0.15f)
        {
            // acos of the x share gives 0..180 degrees, and adding -90 shifts it to -90..90: an x
            // of 0 gives 0, and an x equal to the full length gives -90.
            return (float)Math.Acos(acceleration.mX / acceleration_length) * 180.0f / (float)Math.PI + -90;
        }
        // Readings of length 0.15 or less return -90.
        return 0.0f + -90;
    }
 
    public float GetPitch()
    {
        Vector3 acceleration = GetAcceleration();
        float acceleration_length = (float)Math.Sqrt(acceleration.mX * acceleration.mX + acceleration.mY * acceleration.mY + acceleration.mZ * acceleration.mZ);

        if(acceleration_length > 0.15f)
        {
            // Pitch lies in 0..180 and is 90 when z is 0; weak readings return 0.
            return (float)Math.Acos(-acceleration.mZ / acceleration_length) * 180.0f / (float)Math.PI + 0;
        }
        return 0.0f + 0;
    }
}

}
