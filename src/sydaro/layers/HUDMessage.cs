/*
 * Describes a HUD message and animates its display. HUDMessageOptions holds the text, score,
 * display time, priority and flags. HUDMessage steps through fading in, staying active and fading
 * out, restarting its timer at each stage, and reports an alpha value for drawing. The fade
 * lengths come from Tweaks and the active time from the options.
 */
namespace sydaro.layers
{
  using cynovik;
  using cynovik.math;
  using cynovik.debug;

  using sydaro.debug;
  using sydaro.gamedata;

  public class HUDMessageOptions
  {
    // Fixed constructor
    public HUDMessageOptions(string message, int score)
    {
      m_Message = message;
      m_Score = score;
      m_TextOnly = false;
      m_Time = Tweaks.GetHUDMessageDisplayTime();
      // The short form uses the Tweaks display time and normal priority, with both flags false.
      m_Priority = (int)Priority.PRIORITY_NORMAL;
      m_Localised = false;
    }

    // Full constructors
    public HUDMessageOptions(string message, int score, bool textOnly, float time, int priority, bool localised)
    {
      m_Message = message;
      m_Score = score;
      m_TextOnly = textOnly;
      m_Time = time;
      m_Priority = priority;
      m_Localised = localised;
    }

    // Priority levels
    public enum Priority
    {
      /// <summary>
      /// HUDMessageQueue compares priorities as ints, so later members outrank earlier ones.
      /// </summary>
      PRIORITY_NORMAL,
      PRIORITY_INTENSITY,
      PRIORITY_EVENTINFO,
    }

    // Basic getters
    public string GetMessage()
    {
      return m_Message;
    }

    public int GetScore()
    {
      return m_Score;
    }

    public bool IsTextOnly()
    {
      return m_TextOnly;
    }

    public float GetTime()
    {
      return m_Time;
    }

    public int GetPriority()
    {
      return m_Priority;
    }

    public bool IsLocalised()
    {
      return m_Localised;
    }

    // Member variables
    private string m_Message;
    private int m_Score;
    private bool m_TextOnly;
    private float m_Time;
    private int m_Priority;
    private bool m_Localised;
  }

  public enum HUDMessageState
  {
    TransitioningIn,
    Active,
    TransitioningOut
  }

  public class HUDMessage
  {
    // HUDMessage constructors

    // Fixed constructor
    public HUDMessage(string messageStringID, int score)
    {
      m_Message = new HUDMessageOptions(messageStringID, score);

      m_State = HUDMessageState.TransitioningIn;
      m_Timer = 0.0f;
      m_CreationTime = 0.0f;
      m_Finished = false;
    }

    public HUDMessage(string messageStringID)
    {
      m_Message = new HUDMessageOptions(messageStringID, 0);

      m_Timer = 0.0f;
      m_State = HUDMessageState.TransitioningIn;
      m_CreationTime = 0.0f;
      m_Finished = false;
    }

    public HUDMessage()
    {
      m_Message = new HUDMessageOptions("", 0);
      m_Timer = 0.0f;
      m_State = HUDMessageState.TransitioningIn;
      m_CreationTime = 0.0f;
      m_Finished = false;
    }

    public HUDMessage(HUDMessageOptions message)
    {
      m_Message = message;

      m_Timer = 0.0f;
      m_State = HUDMessageState.TransitioningIn;
      m_CreationTime = 0.0f;
      m_Finished = false;
    }

    // Handle the timer and manage state progress
    public bool Update(Timestep timestep)
    {
      // At most one stage change happens per call, and the timer restarts at zero instead of
      // carrying the overshoot. Once finished, the state stays TransitioningOut and every later
      // call returns true.
      float dt = timestep.GetSeconds();
      m_Timer += dt;

      if (m_State == HUDMessageState.TransitioningIn && m_Timer > Tweaks.GetHUDMessageTransitionTime())
      {
        m_State = HUDMessageState.Active;
        m_Timer = 0;
      }
      else if (m_State == HUDMessageState.Active && m_Timer > m_Message.GetTime())
      {
        m_State = HUDMessageState.TransitioningOut;
        m_Timer = 0;
      }
      else if (m_State == HUDMessageState.TransitioningOut && m_Timer > Tweaks.GetHUDMessageTransitionTime())
      {
        m_Finished = true;
      }

      return m_Finished;
    }

    public float GetAlphaFactor()
    {
      // Alpha rises from 0 to 1 while fading in, stays 1 while active and falls back to 0 while
      // fading out; e.g. a 0.5 s transition with 0.2 s elapsed gives 0.4 fading in and 0.6 fading
      // out.
      float result = 1.0f;

      // Set transparency
      if (m_State == HUDMessageState.TransitioningIn)
        result = GetRelativeStateTime();
      else if (m_State == HUDMessageState.TransitioningOut)
        result = 1.0f - GetRelativeStateTime();

      return result;
    }

    public HUDMessageOptions GetMessage()
    {
      return m_Message;
    }

    public void SetCreationTime(float t)
    {
      // HUDMessageQueue sets this from its own clock when it accepts the message.
      m_CreationTime = t;
    }

    public float GetCreationTime()
    {
      return m_CreationTime;
    }

    public bool IsFinished()
    {
      return m_Finished;
    }

    private float GetRelativeStateTime()
    {
      float result = 0.0f;
      if (m_State == HUDMessageState.TransitioningIn || m_State == HUDMessageState.TransitioningOut)
        result = m_Timer / Tweaks.GetHUDMessageTransitionTime();
      else if (m_State == HUDMessageState.Active)
        result = m_Timer / m_Message.GetTime();

      // Clamping keeps the ratio within 0 to 1, since the timer can overshoot a stage before
      // Update moves on.
      result = math.clamp(result, 0.0f, 1.0f);

      return result;
    }

    // Member variables
    private HUDMessageOptions m_Message;
    private HUDMessageState m_State;
    private float m_Timer;
    private float m_CreationTime;
    private bool m_Finished;
  }
}
