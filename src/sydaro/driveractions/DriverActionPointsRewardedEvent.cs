/*
 * Event posted with the DRIVERACTION_REWARD ID, carrying a points amount for listeners to read
 * back.
 */
namespace sydaro.driveractions
{
  using EventID = sydaro.GameEvent.GameEvent;
  using cynovik;

  public class DriverActionPointsRewardedEvent : cynovik.BaseEvent
  {
    public DriverActionPointsRewardedEvent(int points)
      : base((int) EventID.DRIVERACTION_REWARD)
    {
      m_Points = points;
    }

    public int GetPoints()
    {
      return m_Points;
    }

    private int m_Points;
  }
}
