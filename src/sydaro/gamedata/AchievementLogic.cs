/*
 * Base class for one achievement tracked per career. Construction stores the career, the storage
 * ID and the per-level reward arrays, and adds a debug cheat entry that calls GrantLevel.
 * Initialize must run before progress is stored. It finds or creates the career's Cop or Racer
 * object under the given root, then this achievement's own data object inside it.
 */
namespace sydaro.gamedata
{
  using m = cynovik.math.math;
  using gm = general.GlobalMembersDebugMenuUtils;

  public abstract class AchievementLogic
  {
    protected cynovik.serialization.Object m_Data = new cynovik.serialization.Object();
    protected CareerType.CareerType m_Career;
    protected string m_StorageID;
    protected AchievementID.AchievementID m_ID;
    protected Achievements m_Owner;
    /// <summary>
    /// GetReward indexes this by level, so it needs an entry for every level a caller asks for.
    /// </summary>
    protected readonly int[] m_Reward;

    /// <summary>
    /// Only the reference is stored, so SetWP7_AvievementPointsFromServer writes into the caller's
    /// array.
    /// </summary>
    protected readonly int[] m_WP7_APoints;

    public AchievementLogic(Achievements owner, CareerType.CareerType career, AchievementID.AchievementID id, string idstring, int[] reward, int[] wp7_APoints)
    {
      m_Owner = owner;
      m_Career = career;
      m_ID = id;
      m_StorageID = idstring;
      m_Reward = reward;
      m_WP7_APoints = wp7_APoints;

      // Any career other than Racer files its cheat under "Cop/".
      string menus = "Cop/";
      if (m_Career == CareerType.CareerType.CareerType_Racer)
      {
        menus = "Racer/";
      }
      cynovik.debug.DebugMenu.Add(gm.CombineDebugMenuItemNames(gm.CombineDebugMenuItemNames("Cheats/Achievements/", menus), m_StorageID), GrantLevel);
    }

    public abstract void Commit();

    public abstract void Reset();

    // Server name with COP_ or RACER_ at the front
    public string GetServerString()
    {
      // Any career other than Cop gets the RACER_ prefix.
      return (m_Career == CareerType.CareerType.CareerType_Cop ? "COP_" : "RACER_") + m_StorageID;
    }

    public virtual void StartEvent(event_.EventLoaderTask loader)
    {
    }

    //! Called once per session to initialize any members that need initializing

    public virtual void Initialize(cynovik.serialization.Object rootObject)
    {
      cynovik.serialization.Object root = new cynovik.serialization.Object();

      switch (m_Career)
      {
        case CareerType.CareerType.CareerType_Cop:

          root = rootObject.GetObject("Cop");
          break;

        case CareerType.CareerType.CareerType_Racer:

          root = rootObject.GetObject("Racer");
          break;
      }

      // A missing career object is created and attached to rootObject under its career name, so
      // later lookups find it.
      if (!root.IsValid())
      {
        // Create the root Cop or Racer object
        root = rootObject.GetDatabase().CreateObject();

        switch (m_Career)
        {
          case CareerType.CareerType.CareerType_Cop:

            rootObject.Set("Cop", root);
            break;

          case CareerType.CareerType.CareerType_Racer:

            rootObject.Set("Racer", root);
            break;
        }
      }

      m_Data = root.GetObject(m_StorageID);

      // The same create-and-attach step for this achievement's own entry, keyed by its storage ID.
      if (!m_Data.IsValid())
      {
        m_Data = root.GetDatabase().CreateObject();
        root.Set(m_StorageID, m_Data);
      }
    }

    public virtual void UpdateEvent(cynovik.Timestep timestep)
    {
    }

    //! Called every time the Achievements Progression is
    //!	updated

    public virtual void UpdateProgression()
    {
    }

    // Called for every event received during a session,
    // Return true to indicate the event should stop being
    // broadcast .

    public virtual bool OnEvent(cynovik.Event event_)
    {
      return false;
    }

    public CareerType.CareerType GetCareer()
    {
      return m_Career;
    }

    public AchievementID.AchievementID GetID()
    {
      return m_ID;
    }

    public virtual int GetLevel()
    {
      return 0;
    }

    public virtual int GetMaxLevel()
    {
      return 0;
    }

    public virtual void SetFullAwarded()
    {
    }

    public string GetStorageID()
    {
      return m_StorageID;
    }

    public virtual int GetRequirements(int level)
    {
      return 0;
    }

    public int GetReward(int level)
    {
      return m_Reward[level];
    }

    public int GetWP7_AvievementPoints(int level)
    {
      return m_WP7_APoints[level];
    }

    public int GetWP7_AvievementPoints()
    {
      // The last entry holds the overall value, which the server setter overwrites.
      return m_WP7_APoints[m_WP7_APoints.Length - 1];
    }

    public void SetWP7_AvievementPointsFromServer(int points)
    {
      m_WP7_APoints[m_WP7_APoints.Length - 1] = points;
    }

    public virtual void SetSuccessCount(float newValue)
    {
    }

    /// <summary>
    /// Sets progress to exactly the next level's requirement; e.g. at level 2 of 5 it passes
    /// GetRequirements(3). At the maximum it does nothing, and with the base defaults of 0 and 0
    /// nothing happens.
    /// </summary>
    public virtual void GrantLevel()
    {
      if (GetLevel() < GetMaxLevel())
      {
        SetSuccessCount(GetRequirements(GetLevel() + 1));
      }
    }
  }
}
