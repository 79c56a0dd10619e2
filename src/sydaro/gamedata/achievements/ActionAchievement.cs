/*
 * Counts occurrences of one event type for an achievement and turns the count into a level through
 * ascending thresholds. Commit awards career points for each level gained since the previous
 * commit, notifies the owner, and saves the count under Count, which Reset and Initialize read
 * back.
 */
namespace sydaro.gamedata.achievements
{
	public class ActionAchievement : sydaro.gamedata.AchievementLogic
	{
		protected int m_ActionID;

		protected int m_SuccessCount;

		protected int m_PriorSuccessCount;

		protected readonly int[] m_Requirements;

		public ActionAchievement(int ActionID, int[] requirements, int[] reward, sydaro.gamedata.Achievements owner, sydaro.gamedata.CareerType.CareerType career, sydaro.gamedata.AchievementID.AchievementID id, string idstring, int[] wp7_APoints) : base(owner, career, id, idstring, reward, wp7_APoints)
		{
			m_ActionID = ActionID;
			m_Requirements = requirements;
		}

		public override void Initialize(cynovik.serialization.Object rootObject)
		{
			base.Initialize(rootObject);
			Reset();
		}

		public override int GetMaxLevel()
		{
			return m_Requirements.Length;
		}

		public override void SetFullAwarded()
		{
			// Sets both counts to the top threshold, so a following Commit finds no level change
			// and awards nothing.
			m_PriorSuccessCount = m_SuccessCount = m_Requirements[m_Requirements.Length - 1];
		}

		public override void Commit()
		{
			ProgressionManager progressionManager;
			progressionManager = cynovik.app.Application.GetApplication().GetProgressionManager();
			int priorLevel;
			priorLevel = GetPrivateLevel(m_PriorSuccessCount);
			int finalLevel;
			finalLevel = GetPrivateLevel(m_SuccessCount);
			if (priorLevel != finalLevel)
			{
				for (; priorLevel != finalLevel; ++priorLevel)
				{
					// Each crossed level adds its reward, indexed by the level before the step:
					// going from 0 to 2 adds m_Reward[0] and m_Reward[1].
					progressionManager.SetCareerPoints((uint)(progressionManager.GetCareerPoints(GetCareer()) + m_Reward[priorLevel]), GetCareer());
				}
				m_Owner.AchievementReached(this);
			}
			m_PriorSuccessCount = m_SuccessCount;
			m_Data.Set<int>("Count", m_SuccessCount);
		}

		public override void Reset()
		{
			m_SuccessCount = m_Data.Get<int>("Count", 0);
			m_PriorSuccessCount = m_SuccessCount;
		}

		public override int GetLevel()
		{
			return GetPrivateLevel(m_SuccessCount);
		}

		public override bool OnEvent(cynovik.Event event_)
		{
			if (event_.GetType() == m_ActionID)
			{
				m_SuccessCount++;
			}
			return false;
		}

		public override void SetSuccessCount(float newValue)
		{
			m_SuccessCount = (int)newValue;
		}

		public override int GetRequirements(int level)
		{
			if (level > 0 && level <= GetMaxLevel())
			{
				return m_Requirements[level - 1];
			}
			return 0;
		}

		protected int GetPrivateLevel(int successCount)
		{
			// Scans from the highest threshold down; with requirements {5, 20, 50}, a count of 23
			// gives level 2 and a count of 4 gives 0.
			for (int i = m_Requirements.Length - 1; i >= 0; --i)
			{
				if (successCount >= m_Requirements[i])
				{
					return (i + 1);
				}
			}
			return 0;
		}
	}
}
