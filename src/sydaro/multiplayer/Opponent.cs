/*
 * Holds one multiplayer participant's data: peer, chosen car and colour, cop or racer side, name,
 * win and loss tally, and bounties together with the rank titles derived from them. Each bounty
 * setter looks up the matching rank title in the game description straight away, so rank titles
 * follow the bounties. The constructor takes bounties from the progression manager for the local
 * peer and from the peer's two-field session info otherwise. CreateSessionInfo writes that
 * two-field layout for the local user.
 */
using cynovik;
using cynovik.app;
using multiplayer;
using multiplayer.data;
using sydaro.gamedata;
using sydaro.car;
using sydaro.event_;
using CareerType = sydaro.gamedata.CareerType;
using EventResultType = sydaro.event_.EventResultType;
using Vectormath.Aos;

namespace sydaro.multiplayer
{
	/// <summary>
	/// An opponent in a multiplayer session.
	/// </summary>
	public class Opponent
	{
		private Peer m_Peer;
		private CarDescriptionComponent m_Car;
		private cynovik.Color m_Colour;
		private bool m_IsCop;
		private string m_Name;
		private int m_WinCount;
		private int m_LossCount;
		private sydaro.event_.EventResultType.EventResultType m_LastResult;
		private int m_CopBounty;
		private int m_RacerBounty;
		private string m_CopRank;
		private string m_RacerRank;

		/// <summary>
		/// Constructor.
		/// peer may be null for the local peer.
		/// </summary>
		public Opponent(Peer peer)
		{
			m_Peer = peer;
			m_Car = null;
			m_Colour = cynovik.Color.WHITE;
			m_IsCop = false;
			// Remains the name when the peer is null.
			m_Name = "Unknown";
			m_WinCount = 0;
			m_LossCount = 0;
			m_LastResult = EventResultType.EventResultType.NONE;
			m_CopBounty = 0;
			m_RacerBounty = 0;
			m_CopRank = null;
			m_RacerRank = null;

			// Make sure descriptions are initiated.
			SetCopBounty(m_CopBounty);
			SetRacerBounty(m_RacerBounty);

			// Sort out the peer's data if we have a peer.
			if (m_Peer != null)
			{
				m_Name = m_Peer.GetName();
				// The local user's bounties come from progression data; remote peers' bounties
				// come from their published session info.
				if (m_Peer == ConnectionManager.GetConnectionManager().GetLocalPeer())
				{
					LoadRankData();
				}
				else
				{
					ReadSessionInfo();
				}
			}
		}

		/// <summary>
		/// Copy constructor.
		/// Copies the other object verbatim.
		/// </summary>
		public Opponent(Opponent o)
		{
			// Copies field by field, so the peer and car references are shared with the source.
			m_Peer = o.m_Peer;
			m_Car = o.m_Car;
			m_Colour = o.m_Colour;
			m_IsCop = o.m_IsCop;
			m_Name = o.m_Name;
			m_WinCount = o.m_WinCount;
			m_LossCount = o.m_LossCount;
			m_LastResult = o.m_LastResult;
			m_CopBounty = o.m_CopBounty;
			m_RacerBounty = o.m_RacerBounty;
			m_CopRank = o.m_CopRank;
			m_RacerRank = o.m_RacerRank;
		}

		public Peer GetPeer()
		{
			return m_Peer;
		}

		/// <summary>
		/// Is the opponent valid?
		/// It's valid if it have a car and matches isCop.
		/// </summary>
		public bool IsValid()
		{
			// Requires a car whose cop flag matches the side set through SetCop; for example, a
			// cop car while IsCop is false is invalid.
			return m_Car != null && m_Car.IsCop() == IsCop();
		}

		public CarDescriptionComponent GetCarDescription()
		{
			return m_Car;
		}
		public void SetCarDescription(CarDescriptionComponent carDescription)
		{
			m_Car = carDescription;
		}
		public Color GetCarColour()
		{
			return m_Colour;
		}
		public void SetCarColour(Color colour)
		{
			m_Colour = colour;
		}

		public bool IsCop()
		{
			return m_IsCop;
		}
		public void SetCop(bool isCop)
		{
			m_IsCop = isCop;
		}

		public string GetName()
		{
			return m_Name;
		}

		public void AddResult(sydaro.event_.EventResultType.EventResultType result)
		{
			m_LastResult = result;
			// Only SUCCESS and FAILURE change the tallies; any other result, such as NONE, is
			// recorded only as the last result.
			if (result == sydaro.event_.EventResultType.EventResultType.SUCCESS)
			{
				m_WinCount++;
			}
			else if (result == sydaro.event_.EventResultType.EventResultType.FAILURE)
			{
				m_LossCount++;
			}
		}

		public EventResultType.EventResultType GetLastResult()
		{
			return m_LastResult;
		}
		public int GetWinCount()
		{
			return m_WinCount;
		}
		public int GetLossCount()
		{
			return m_LossCount;
		}

		public int GetCopBounty()
		{
			return m_CopBounty;
		}
		public void SetCopBounty(int bounty)
		{
			// The rank title is recomputed on every set, so the application's game description
			// must exist, even during construction.
			m_CopBounty = bounty;
			GameDescriptionComponent gameDescription = Application.GetApplication().GetGameDescription();
			RankDescriptionComponent rank = gameDescription.GetCurrentRank(CareerType.CareerType.CareerType_Cop, m_CopBounty);
			m_CopRank = rank.GetRankTitle();
		}
		public int GetRacerBounty()
		{
			return m_RacerBounty;
		}
		public void SetRacerBounty(int bounty)
		{
			m_RacerBounty = bounty;
			GameDescriptionComponent gameDescription = Application.GetApplication().GetGameDescription();
			// Same lookup as SetCopBounty, using the racer career.
			RankDescriptionComponent rank = gameDescription.GetCurrentRank(CareerType.CareerType.CareerType_Racer, m_RacerBounty);
			m_RacerRank = rank.GetRankTitle();
		}
		public string GetRank()
		{
			// Picks the rank of the side this opponent currently plays.
			if (IsCop())
			{
				return m_CopRank;
			}
			else
			{
				return m_RacerRank;
			}
		}
		public string GetCopRank()
		{
			return m_CopRank;
		}
		public string GetRacerRank()
		{
			return m_RacerRank;
		}


		/// <summary>
		/// Creates the session info holding the local user's cop and racer points.
		/// </summary>
		public static SessionInfo CreateSessionInfo()
		{
			ProgressionManager progressionManager = Application.GetApplication().GetProgressionManager();
			uint copPoints = progressionManager.GetCareerPoints(CareerType.CareerType.CareerType_Cop);
			uint racerPoints = progressionManager.GetCareerPoints(CareerType.CareerType.CareerType_Racer);
			// Number field 0 holds cop points and field 1 holds racer points, the order
			// ReadSessionInfo reads them back in.
			SessionInfo sessionInfo = new SessionInfo(0, 2);
			sessionInfo.SetNumberField(0, copPoints);
			sessionInfo.SetNumberField(1, racerPoints);
			return sessionInfo;
		}

		// Need a public interface for this, as the multiplayer
		// entries holds a number of opponents.
		public void UpdatePlayerBounty()
		{
			// Re-reads the local user's current career points through LoadRankData.
			LoadRankData();
		}

		// Reads the session info of the remote peer.
		private void ReadSessionInfo()
		{
			SessionInfo sessionInfo = m_Peer.GetSessionInfo();
			// Missing info, or a field count other than 2, leaves the bounties at 0 with the ranks
			// set during construction.
			if (sessionInfo != null && sessionInfo.GetNumberFieldCount() == 2)
			{
				// Unsigned points are cast to int; in the default unchecked context, values above
				// int.MaxValue wrap to negative.
				SetCopBounty((int)sessionInfo.GetNumberField(0));
				SetRacerBounty((int)sessionInfo.GetNumberField(1));
			}
		}
		// Loads data from local peer (the user).
		private void LoadRankData()
		{
			ProgressionManager progressionManager = Application.GetApplication().GetProgressionManager();
			SetCopBounty((int)progressionManager.GetCareerPoints(CareerType.CareerType.CareerType_Cop));
			SetRacerBounty((int)progressionManager.GetCareerPoints(CareerType.CareerType.CareerType_Racer));
		}
	}
}
