/*
 * Keeps HUD messages of which only the first entry is updated and shown. A new message is refused
 * while an unfinished head has a higher priority. Otherwise it replaces the list, or is appended
 * when addMultiple is true. Update advances a running clock, which stamps creation times, and
 * drops the head once it finishes.
 */
using System.Collections.Generic;

namespace sydaro.layers
{
  using cynovik;
  using cynovik.debug;
  using cynovik.math;

  public class HUDMessageQueue
  {
    public HUDMessageQueue()
    {
      m_Messages = new List<HUDMessage>();
      m_Time = 0.0f;
    }

    // Add the HUD message and set its creation time
    public void AddMessage(HUDMessage message)
    {
      AddMessage(message, false);
    }

    public void AddMessage(HUDMessage message, bool addMultiple)
    {
      if (m_Messages.Count > 0)
      {
        if (!m_Messages[0].IsFinished())
        {
          // Equal priority is accepted, so a new message of the same level replaces the current
          // one.
          if (m_Messages[0].GetMessage().GetPriority() > message.GetMessage().GetPriority())
          {
            // We cannot show this message as there is already a higher priority message playing
            return;
          }
        }
      }

      message.SetCreationTime(m_Time);
      if (!addMultiple)
        m_Messages.Clear();
      m_Messages.Add(message);
    }

    public void Update(Timestep timestep)
    {
      m_Time += timestep.GetSeconds();

      if (m_Messages.Count == 0)
        return;

      // Appended messages start only after the head is removed, on a later Update.
      if (m_Messages[0].Update(timestep))
        m_Messages.Remove(m_Messages[0]);
    }

    public void Clear()
    {
      m_Messages.Clear();
    }

    public bool IsEmpty()
    {
      return m_Messages.Count == 0;
    }

    public HUDMessage GetActiveMessage()
    {
      // Callers get a blank message instead of null when nothing is queued.
      if (IsEmpty())
        return new HUDMessage();

      return m_Messages[0];
    }

    private float m_Time;
    private List<HUDMessage> m_Messages = new List<HUDMessage>();
  }
}
