/*
 * Models a clutch position that runs from 0, released, to 1, pushed in, and moves over time toward
 * a requested end. PushIn and Release set the action and its durations. Update then advances the
 * value each timestep until it reaches its end, and the action goes back to None. PrepareUpdate
 * and ApplyUpdate copy all four state fields to and from a ClutchState so peers can share the
 * clutch.
 */
using cynovik;
using sydaro.multiplayer;

namespace sydaro.car
{

public class CarClutch
{
    public enum ClutchAction
    {
        None, 
        PushIn,
        Release
    }

    private ClutchAction m_Action;
    private float        m_Value;
    private float        m_HoldTimeSecs;
    private float        m_ActionTimeSecs;

    public CarClutch()
    {
        m_Action         = ClutchAction.None;
        m_Value          = 0.0f;
        m_HoldTimeSecs   = 0.0f;
        m_ActionTimeSecs = 0.0f;
    }

    public float GetValueIn()
    {
        return m_Value;
    }

    public float GetValueOut()
    {
        return 1.0f - m_Value;
    }

    public bool IsPushedIn()
    {
        // Exact equality works because PushIn and Update set the value to exactly 1.0 when a push
        // finishes.
        return m_Value == 1.0f;
    }

    public bool IsReleased()
    {
        return m_Value == 0.0f;
    }

    public bool PushingIn()
    {
        return m_Action == ClutchAction.PushIn;
    }

    public bool Releasing()
    {
        return m_Action == ClutchAction.Release;
    }

    public void SetValue(float value)
    {
        m_Value = value;
    }

    public void Reset()
    {
        m_Action         = ClutchAction.None;
        m_Value          = 0.0f;
        m_HoldTimeSecs   = 0.0f;
        m_ActionTimeSecs = 0.0f;
    }

    public void Release(float holdTimeSecs, float releaseTimeSecs)
    {
        m_HoldTimeSecs   = holdTimeSecs;
        m_ActionTimeSecs = releaseTimeSecs;
        m_Action         = ClutchAction.Release;
        // When both times are zero the clutch jumps straight to released and no action is left
        // running.
        if (holdTimeSecs == 0.0f && releaseTimeSecs == 0.0f)
        {
            m_Value  = 0.0f;
            m_Action = ClutchAction.None;
        }
    }

    /// <summary>
    /// A zero duration sets the clutch fully in at once; any other duration lets Update ramp up
    /// from the current value.
    /// </summary>
    public void PushIn(float timeSecs)
    {
        m_ActionTimeSecs = timeSecs;
        m_Action         = ClutchAction.PushIn;
        if (m_ActionTimeSecs == 0.0f)
        {
            m_Value  = 1.0f;
            m_Action = ClutchAction.None;
        }
    }

    public void Update(Timestep timeStep)
    {
        switch (m_Action)
        {
            case ClutchAction.PushIn:
            {
                // Each step adds its share of the duration: a 0.5 s push with 0.1 s steps rises
                // 0.2 per step and clamps at 1 after five steps.
                m_Value += timeStep.GetSeconds() / m_ActionTimeSecs;
                if (m_Value >= 1.0f)
                {
                    m_Value  = 1.0f;
                    m_Action = ClutchAction.None;
                }
                break;
            }
            case ClutchAction.Release:
            {
                // A release first counts down the hold time. After that, a zero release time snaps
                // the value to 0, and any other release time ramps it down.
                if (m_HoldTimeSecs > 0)
                {
                    m_HoldTimeSecs -= timeStep.GetSeconds();
                }
                else
                {
                    if (m_ActionTimeSecs == 0)
                    {
                        m_Value  = 0.0f;
                        m_Action = ClutchAction.None;
                    }
                    else
                    {
                        m_Value -= timeStep.GetSeconds() / m_ActionTimeSecs;
                        if (m_Value <= 0.0f)
                        {
                            m_Value  = 0.0f;
                            m_Action = ClutchAction.None;
                        }
                    }
                }
                break;
            }
        }
    }

    public void PrepareUpdate(ref ClutchState clutchUpdate)
    {
        // The action is sent as its enum integer, so both peers depend on the order None, PushIn,
        // Release.
        clutchUpdate.clutchAction = (int)m_Action;
        clutchUpdate.value        = m_Value;
        clutchUpdate.holdTime     = m_HoldTimeSecs;
        clutchUpdate.actionTime   = m_ActionTimeSecs;
    }

    public void ApplyUpdate(ClutchState clutchUpdate)
    {
        m_Action         = (ClutchAction)clutchUpdate.clutchAction;
        m_Value          = clutchUpdate.value;
        m_HoldTimeSecs   = clutchUpdate.holdTime;
        m_ActionTimeSecs = clutchUpdate.actionTime;
    }
};

}
