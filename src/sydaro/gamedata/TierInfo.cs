/*
 * Holds one career tier's fixed unlock data and a single unlocked flag. The fixed data is the
 * tier's ID, the tier before it, its career, whether it is a cop tier, its index in the career,
 * and the events, rating and rank needed to unlock it. All of it is set once in the constructor
 * and only read afterwards. The flag starts false and changes only through SetUnlocked or Reset.
 */
using sydaro.event_.Rating;

namespace sydaro.gamedata
{
  public class TierInfo
  {
    public TierInfo(string tierID, string previousTierID, string careerID, bool isCopTier, uint careerTierIndex, int eventsCompletedRequiredToUnlock, Rating ratingRequiredToUnlock, string rankRequiredToUnlockID)
    {
      m_TierID = tierID;
      m_PreviousTierID = previousTierID;
      m_CareerID = careerID;
      m_IsCopTier = isCopTier;
      m_CareerTierIndex = careerTierIndex;
      m_EventsCompletedRequiredToUnlock = eventsCompletedRequiredToUnlock;
      m_RatingRequiredToUnlock = ratingRequiredToUnlock;
      m_RankRequiredToUnlockID = rankRequiredToUnlockID;
      m_Unlocked = false;
    }

    public string GetTierID()
    {
      return m_TierID;
    }

    public string GetPreviousTierID()
    {
      return m_PreviousTierID;
    }

    public string GetCareerID()
    {
      return m_CareerID;
    }

    public bool IsCopTier()
    {
      return m_IsCopTier;
    }

    public uint GetIndexInCareer()
    {
      return m_CareerTierIndex;
    }

    /// <summary>
    /// The index is unsigned, so 0 is the lowest value it can hold, and only that value marks a
    /// tier as the first in its career.
    /// </summary>
    public bool IsFirstTierInCareer()
    {
      return m_CareerTierIndex == (uint)0;
    }

    public int GetEventsCompletedRequiredToUnlock()
    {
      return m_EventsCompletedRequiredToUnlock;
    }

    public Rating GetRatingRequiredToUnlock()
    {
      return m_RatingRequiredToUnlock;
    }

    public string GetRankRequiredToUnlockID()
    {
      return m_RankRequiredToUnlockID;
    }

    public bool IsUnlocked()
    {
      return m_Unlocked;
    }

    public void SetUnlocked(bool unlocked)
    {
      m_Unlocked = unlocked;
    }

    /// <summary>
    /// Clears only the unlocked flag. The unlock requirements passed to the constructor stay as
    /// they were, so the tier can be unlocked again later through SetUnlocked.
    /// </summary>
    public void Reset()
    {
      m_Unlocked = false;
    }

    private string m_TierID;
    private string m_PreviousTierID;
    private string m_CareerID;
    private bool m_IsCopTier;
    private uint m_CareerTierIndex;
    private int m_EventsCompletedRequiredToUnlock;
    private Rating m_RatingRequiredToUnlock;
    private string m_RankRequiredToUnlockID;
    private bool m_Unlocked;
  }
}
