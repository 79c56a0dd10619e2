/*
 * Loads a career's ranks, tiers and cars from serialized data, each from its own prefab file named
 * in the career's arrays. For each category it keeps three parallel lists of actors, components
 * and IDs, appended together in file order, so one index means the same item in all three. Each
 * loaded description is stamped with its ID, the career's cop flag and a link back to this career.
 * Lookups go by ID through a linear search or by index. The starting car list is derived on demand
 * from rank requirements and kept.
 */
namespace sydaro.gamedata
{
public class CareerDescriptionComponent : cynovik.componentsold.Component
{
	/// <summary>
	/// The career ID stays null until SetCareerID is called, and the cop flag reads true only until
	/// LoadData replaces it.
	/// </summary>
	public CareerDescriptionComponent()
	{
		m_CareerID = null;
		m_IsCopCareer = true;
		m_RankDescriptionActors = new System.Collections.Generic.List<cynovik.componentsold.Actor>();
		m_RankDescriptions = new System.Collections.Generic.List<RankDescriptionComponent>();
		m_RankIDs = new System.Collections.Generic.List<string>();
		m_TierDescriptionActors = new System.Collections.Generic.List<cynovik.componentsold.Actor>();
		m_TierDescriptions = new System.Collections.Generic.List<TierDescriptionComponent>();
		m_TierIDs = new System.Collections.Generic.List<string>();
		m_CarDescriptionActors = new System.Collections.Generic.List<cynovik.componentsold.Actor>();
		m_CarDescriptions = new System.Collections.Generic.List<sydaro.car.CarDescriptionComponent>();
		m_CarIDs = new System.Collections.Generic.List<string>();
		m_StartingCarIDs = new System.Collections.Generic.List<string>();
	}

	/// <summary>
	/// Returns the static registration object declared with the fields, which links the name to
	/// Create and Deserialize.
	/// </summary>
	public static cynovik.componentsold.ComponentType Type()
	{
		return result;
	}

	public override cynovik.componentsold.ComponentType GetType()
	{
		return Type();
	}

	public static cynovik.componentsold.Component Create()
	{
		return new CareerDescriptionComponent();
	}

	/// <summary>
	/// Registered entry point; it expects a component built by Create and passes the scene
	/// deserializer on as the lookup.
	/// </summary>
	public static void Deserialize(cynovik.componentsold.Component component, cynovik.serialization.Object object_, cynovik.componentsold.SceneDeserializer sceneDeserializer)
	{
		CareerDescriptionComponent careerDescriptionComponent = component as CareerDescriptionComponent;
		careerDescriptionComponent.LoadData(sceneDeserializer, object_);
	}

	public override void LoadData(cynovik.componentsold.ISceneLookup lookup, cynovik.serialization.Object object_)
	{
		base.LoadData(lookup, object_);
		// One cache serves every prefab loaded below.
		cynovik.m3g.ObjectCache m3GCache = cynovik.app.Application.GetApplication().GetM3GCache();
		// Read before the loops because every rank, tier and car is stamped with this flag.
		m_IsCopCareer = object_.GetBoolean("IsCopCareer");
		cynovik.serialization.Array rankFilenames = object_.GetArray("RankPrefabFilenames");
		for (int i = 0; i < rankFilenames.Size(); i++)
		{
			string rankID = rankFilenames.GetObject(i).GetString("Filename");
			// The filename becomes both the ID and the path, so "rookie" loads
			// "/published/ranks/rookie.prefabs.sb" from its "root" actor.
			string rankPrefabPath = "/published/ranks/" + rankID + ".prefabs.sb";
			cynovik.componentsold.Actor rankActor = cynovik.componentsold.SceneDeserializer.DeserializePrefab(rankPrefabPath, "root", m3GCache);
			RankDescriptionComponent rankDescription = rankActor.GetComponent<RankDescriptionComponent>(RankDescriptionComponent.Type());
			rankDescription.SetRankID(rankID);
			rankDescription.SetIsCopRank(m_IsCopCareer);
			rankDescription.SetParentCareer(this);
			// These three adds must stay together to keep the lists index-aligned.
			m_RankDescriptionActors.Add(rankActor);
			m_RankDescriptions.Add(rankDescription);
			m_RankIDs.Add(rankID);
		}
		cynovik.serialization.Array tierFilenames = object_.GetArray("TierPrefabFilenames");
		for (int j = 0; j < tierFilenames.Size(); j++)
		{
			// The first tier in this array becomes the starting tier returned by
			// GetStartingTierID.
			string tierID = tierFilenames.GetObject(j).GetString("Filename");
			string tierPrefabPath = "/published/tiers/" + tierID + ".prefabs.sb";
			cynovik.componentsold.Actor tierActor = cynovik.componentsold.SceneDeserializer.DeserializePrefab(tierPrefabPath, "root", m3GCache);
			TierDescriptionComponent tierDescription = tierActor.GetComponent<TierDescriptionComponent>(TierDescriptionComponent.Type());
			tierDescription.SetTierID(tierID);
			tierDescription.SetIsCopTier(m_IsCopCareer);
			tierDescription.SetParentCareer(this);
			m_TierDescriptionActors.Add(tierActor);
			m_TierDescriptions.Add(tierDescription);
			m_TierIDs.Add(tierID);
		}
		cynovik.serialization.Array carFilenames = object_.GetArray("CarPrefabFilenames");
		for (int k = 0; k < carFilenames.Size(); k++)
		{
			// The order of this array fixes the indices that GetCarDescriptionIndex returns.
			string carID = carFilenames.GetObject(k).GetString("Filename");
			string carPrefabPath = "/published/cars/" + carID + ".prefabs.sb";
			cynovik.componentsold.Actor carActor = cynovik.componentsold.SceneDeserializer.DeserializePrefab(carPrefabPath, "root", m3GCache);
			sydaro.car.CarDescriptionComponent carDescription = carActor.GetComponent<sydaro.car.CarDescriptionComponent>(sydaro.car.CarDescriptionComponent.Type());
			carDescription.SetID(carID);
			carDescription.SetIsCop(m_IsCopCareer);
			carDescription.SetParentCareer(this);
			m_CarDescriptionActors.Add(carActor);
			m_CarDescriptions.Add(carDescription);
			m_CarIDs.Add(carID);
		}
	}

	public bool IsCopCareer()
	{
		return m_IsCopCareer;
	}

	public string GetCareerID()
	{
		return m_CareerID;
	}

	public void SetCareerID(string careerID)
	{
		m_CareerID = careerID;
	}

	public System.Collections.Generic.List<cynovik.componentsold.Actor> GetRankDescriptionActors()
	{
		return m_RankDescriptionActors;
	}

	public System.Collections.Generic.List<RankDescriptionComponent> GetRankDescriptions()
	{
		return m_RankDescriptions;
	}

	public System.Collections.Generic.List<string> GetRankIDs()
	{
		return m_RankIDs;
	}

	/// <summary>
	/// String == compares contents; the first match wins and null means no rank has that ID.
	/// </summary>
	public RankDescriptionComponent GetRankDescription(string rankID)
	{
		foreach (RankDescriptionComponent rankDescription in m_RankDescriptions)
		{
			if (rankDescription.GetRankID() == rankID)
			{
				return rankDescription;
			}
		}
		return null;
	}

	/// <summary>
	/// An index outside the loaded ranks throws ArgumentOutOfRangeException.
	/// </summary>
	public RankDescriptionComponent GetRankDescription(int index)
	{
		return m_RankDescriptions[index];
	}

	public System.Collections.Generic.List<cynovik.componentsold.Actor> GetTierDescriptionActors()
	{
		return m_TierDescriptionActors;
	}

	public System.Collections.Generic.List<TierDescriptionComponent> GetTierDescriptions()
	{
		return m_TierDescriptions;
	}

	public System.Collections.Generic.List<string> GetTierIDs()
	{
		return m_TierIDs;
	}

	public TierDescriptionComponent GetTierDescription(string tierID)
	{
		foreach (TierDescriptionComponent tierDescription in m_TierDescriptions)
		{
			if (tierDescription.GetTierID() == tierID)
			{
				return tierDescription;
			}
		}
		return null;
	}

	public TierDescriptionComponent GetTierDescription(int index)
	{
		return m_TierDescriptions[index];
	}

	/// <summary>
	/// Takes the first tier in file order, so it throws when no tiers were loaded.
	/// </summary>
	public string GetStartingTierID()
	{
		return m_TierIDs[0];
	}

	public System.Collections.Generic.List<cynovik.componentsold.Actor> GetCarDescriptionActors()
	{
		return m_CarDescriptionActors;
	}

	public System.Collections.Generic.List<sydaro.car.CarDescriptionComponent> GetCarDescriptions()
	{
		return m_CarDescriptions;
	}

	public System.Collections.Generic.List<string> GetCarIDs()
	{
		return m_CarIDs;
	}

	/// <summary>
	/// Built on first use: a car counts as a starting car when the rank it requires needs zero
	/// career points, e.g. a car whose required rank needs 0 points is added and one needing 500 is
	/// not. Every car's required rank ID must name a loaded rank. Because the cache test is Count
	/// == 0, an empty result is rebuilt on every call.
	/// </summary>
	public System.Collections.Generic.List<string> GetStartingCarIDs()
	{
		if (m_StartingCarIDs.Count == 0)
		{
			foreach (sydaro.car.CarDescriptionComponent carDescription in m_CarDescriptions)
			{
				RankDescriptionComponent rankDescription = GetRankDescription(carDescription.GetRequiredRankID());
				if (rankDescription.GetCareerPointsRequired() == 0)
				{
					m_StartingCarIDs.Add(carDescription.GetID());
				}
			}
		}
		return m_StartingCarIDs;
	}

	public sydaro.car.CarDescriptionComponent GetCarDescription(string carID)
	{
		foreach (sydaro.car.CarDescriptionComponent carDescription in m_CarDescriptions)
		{
			if (carDescription.GetID() == carID)
			{
				return carDescription;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns 0 when no car matches, the same value as a match on the first car.
	/// </summary>
	public int GetCarDescriptionIndex(string carID)
	{
		for (int i = 0; i < m_CarDescriptions.Count; i++)
		{
			if (m_CarDescriptions[i].GetID() == carID)
			{
				return i;
			}
		}
		return 0;
	}

	public GameDescriptionComponent GetParentGame()
	{
		return m_ParentGame;
	}

	public void SetParentGame(GameDescriptionComponent parent)
	{
		m_ParentGame = parent;
	}

	/// <summary>
	/// Static registration naming this type, its base type, and the factory and deserializer used
	/// to build and load it.
	/// </summary>
	private static cynovik.componentsold.ComponentType result = new cynovik.componentsold.ComponentType("CareerDescriptionComponent", cynovik.componentsold.Component.Type(), Create, Deserialize);

	private string m_CareerID;

	private bool m_IsCopCareer;

	private System.Collections.Generic.List<cynovik.componentsold.Actor> m_RankDescriptionActors;

	private System.Collections.Generic.List<RankDescriptionComponent> m_RankDescriptions;

	private System.Collections.Generic.List<string> m_RankIDs;

	private System.Collections.Generic.List<cynovik.componentsold.Actor> m_TierDescriptionActors;

	private System.Collections.Generic.List<TierDescriptionComponent> m_TierDescriptions;

	private System.Collections.Generic.List<string> m_TierIDs;

	private System.Collections.Generic.List<cynovik.componentsold.Actor> m_CarDescriptionActors;

	private System.Collections.Generic.List<sydaro.car.CarDescriptionComponent> m_CarDescriptions;

	private System.Collections.Generic.List<string> m_CarIDs;

	/// <summary>
	/// Filled lazily by GetStartingCarIDs, never by LoadData.
	/// </summary>
	private System.Collections.Generic.List<string> m_StartingCarIDs;

	/// <summary>
	/// Null until SetParentGame is called.
	/// </summary>
	private GameDescriptionComponent m_ParentGame;
}
}
