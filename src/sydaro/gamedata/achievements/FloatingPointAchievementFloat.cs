/*
 * Tracks a tiered achievement whose progress is a float measured against one threshold per reward
 * level. Commit turns the levels gained since the previous commit into career points, notifies the
 * owner, and stores the value under "Value". Reset and Initialize restore that saved value, so
 * progress that was never committed is lost. StartEvent caches the player, its power-up manager
 * and the race component.
 */
namespace sydaro.gamedata.achievements
{
	public class FloatingPointAchievementFloat : AchievementLogic
	{
		public FloatingPointAchievementFloat(float[] requirements, int[] reward, Achievements owner, sydaro.gamedata.CareerType.CareerType career, sydaro.gamedata.AchievementID.AchievementID id, string idstring, int[] wp7_APoints) : base(owner, career, id, idstring, reward, wp7_APoints)
		{
			m_Requirements = requirements;
		}

		public override int GetMaxLevel()
		{
			return m_Reward.Length;
		}

		public override void SetFullAwarded()
		{
			// Both values jump to the final threshold, so the top level shows without any points
			// being credited at the next Commit.
			m_PriorValue = m_Value = m_Requirements[m_Requirements.Length - 1];
		}

		public override void Initialize(cynovik.serialization.Object rootObject)
		{
			base.Initialize(rootObject);
			Reset();
		}

		public override void Commit()
		{
			sydaro.gamedata.ProgressionManager ProgressionManager = cynovik.app.Application.GetApplication().GetProgressionManager();
			int oldLevel = GetPrivateLevel(m_PriorValue);
			int newLevel = GetPrivateLevel(m_Value);
			// Each level between the old one and the new one adds its reward once. With rewards 1,
			// 2, 3 and a jump from level 1 to level 3, rewards 2 and 3 are added.
			if (oldLevel != newLevel)
			{
				// additional CarrerPoints have been achieved ...
				for (; oldLevel != newLevel; oldLevel++)
				{
					ProgressionManager.SetCareerPoints((uint)(ProgressionManager.GetCareerPoints(GetCareer()) + m_Reward[oldLevel]), GetCareer());
				}
				m_Owner.AchievementReached(this);
			}
			m_PriorValue = m_Value;
			m_Data.Set<float>("Value", m_Value);
		}

		public override void Reset()
		{
			m_Value = m_Data.Get("Value", 0f);
			m_PriorValue = m_Value;
		}

		// if m_Value is updated meanwhile this may show different values!!!
		public override int GetLevel()
		{
			return GetPrivateLevel(m_Value);
		}

		public override void StartEvent(sydaro.event_.EventLoaderTask loader)
		{
			m_Manager = loader.GetNFSScene().GetPlayer().GetPowerUpManager();
			m_Driver = loader.GetNFSScene().GetPlayer();
			m_RaceComponent = loader.GetRaceComponent();
		}

		public override void SetSuccessCount(float newValue)
		{
			m_Value = newValue;
		}

		public override int GetRequirements(int level)
		{
			// Valid levels run from 1 to the reward count and map to the threshold at index level
			// minus one, truncated to int. Any other level gives 0.
			if (level > 0 && level <= GetMaxLevel())
			{
				return (int)m_Requirements[level - 1];
			}
			else
			{
				return 0;
			}
		}

		protected int GetPrivateLevel(float value)
		{
			for (int i = m_Reward.Length - 1; i >= 0; i--)
			{
				if (value >= m_Requirements[i])
				{
					return i + 1;
				}
			}
			return 0;
		}

		protected float m_PriorValue;

		protected float m_Value;

		protected readonly float[] m_Requirements;

		protected sydaro.powerups.PowerUpManager m_Manager;

		protected sydaro.car.RaycastDriver m_Driver;

		protected sydaro.event_.RaceComponent m_RaceComponent;
	}
}
