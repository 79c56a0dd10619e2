/*
 * Accumulates points for a driver action while it stays active and banks them with the manager
 * when it ends. OnUpdate adds GetPointsToAward each time the award timer passes
 * GetPointsIterationTime. OnEndAction hands the total over and raises the combo multiplier the
 * first time the action counts toward the combo.
 */
namespace sydaro.driveractions
{
  using sydaro.layers;
  using cynovik;

  public abstract class DriverActionAccumulative : DriverAction
  {
    #region CTOR

    public DriverActionAccumulative(NFSScene scene, DriverActionManager manager, string name, string displayTextID, DriverActionType type) :
      base(scene, manager, name, displayTextID, type)
    {
      m_ActiveTime = 0.0f;
      m_AwardTimer = 0.0f;
      m_PointsAwarded = 0;
    }

    #endregion //CTOR

    protected override void OnUpdate(Timestep timestep)
    {
      // Action update
      if (IsActionActive())
      {
        m_ActiveTime += timestep.GetSeconds();
        m_AwardTimer += timestep.GetSeconds();

        // At most one award per update, with the excess carried over; e.g. an iteration time of
        // 1.0 and a timer reaching 1.3 awards once and leaves 0.3.
        if (m_AwardTimer >= GetPointsIterationTime())
        {
          m_AwardTimer -= GetPointsIterationTime();

          // Keep adding to the combo while you get points for the driver action
          GetManager().ResetComboTimer();
          m_PointsAwarded += GetPointsToAward();
        }
      }
    }

    public override void OnRaceEnded()
    {
      // Ending the action at race end banks any points earned so far.
      OnEndAction();
    }

    public override bool IsAccumulative()
    {
      return true;
    }

    public virtual float GetPointsIterationTime()
    {
      return 1.0f;
    }

    public virtual void OnBeginAction()
    {
      // Repeated calls while already active keep the running totals.
      if (!IsActionActive())
      {
        SetActionActive(true);

        m_ActiveTime = 0.0f;
        m_AwardTimer = 0.0f;
        m_PointsAwarded = 0;
      }
    }

    public virtual void OnEndAction()
    {
      if (IsActionActive())
      {
        SetActionActive(false);

        // An action that earned nothing neither touches the combo nor adds points.
        if (m_PointsAwarded > 0.0f)
        {
          if (!IsUsedInCombo())
          {
            SetUsedInCombo(true);
            GetManager().IncreaseComboMultiplier();
          }
          GetManager().ResetComboTimer();
          GetManager().AddPoints(m_PointsAwarded);
        }
      }
    }

    public override int GetDisplayPoints()
    {
      return m_PointsAwarded;
    }

    protected float m_ActiveTime;
    protected float m_AwardTimer;
    protected int m_PointsAwarded;
  }
}
