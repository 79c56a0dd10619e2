/*
 * Describes a speed-trap event as a checkpoint-race description with extra settings: gold, silver
 * and bronze speed-score thresholds, a time limit, player health and one opponent. Its static
 * component type is registered under the checkpoint-race type. The type's callbacks build an empty
 * instance and then fill it through LoadData, which loads the base fields before these settings.
 */
namespace sydaro.event_.description
{
	public class SpeedTrapDescriptionComponent : CheckpointRaceDescriptionComponent
	{
		#region Construction
		public SpeedTrapDescriptionComponent() : base()
		{

		}
		#endregion

		#region Components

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
			return new SpeedTrapDescriptionComponent();
		}

		/// <summary>
		/// Expects a component made by Create, so the cast yields this type and LoadData can run
		/// with the scene deserializer as its lookup.
		/// </summary>
		public static void Deserialize(cynovik.componentsold.Component component, cynovik.serialization.Object object_, cynovik.componentsold.SceneDeserializer sceneDeserializer)
		{
			SpeedTrapDescriptionComponent speedTrapDescriptionComponent = component as SpeedTrapDescriptionComponent;
			speedTrapDescriptionComponent.LoadData(sceneDeserializer, object_);
		}

		public override void LoadData(cynovik.componentsold.ISceneLookup lookup, cynovik.serialization.Object object_)
		{
			base.LoadData(lookup, object_);
			// Each key falls back to the given default, so a missing GoldSpeedScore reads as 200.
			m_GoldSpeedScore = object_.Get<int>("GoldSpeedScore", 200);
			m_SilverSpeedScore = object_.Get<int>("SilverSpeedScore", 150);
			m_BronzeSpeedScore = object_.Get<int>("BronzeSpeedScore", 100);
			m_TimeLimit = object_.Get("TimeLimit", 40f);
			m_PlayerHealth = object_.Get("PlayerHealth", 100f);
			// The opponent description already exists from the field initializer and is filled in
			// place from the Opponent sub-object.
			m_Opponent.Deserialize(object_.GetObject("Opponent"));
		}

		#endregion

		#region Accessors

		public int GetGoldSpeedScore()
		{
			return m_GoldSpeedScore;
		}

		public int GetSilverSpeedScore()
		{
			return m_SilverSpeedScore;
		}			

		public int GetBronzeSpeedScore()
		{
			return m_BronzeSpeedScore;
		}

		public float GetTimeLimit()
		{
			return m_TimeLimit;
		}

		public float GetPlayerHealth()
		{
			return m_PlayerHealth;
		}

		public OpponentsComponent.OpponentDescription GetOpponent()
		{
			return m_Opponent;
		}

		#endregion

		#region Members

		private int m_GoldSpeedScore;

		private int m_SilverSpeedScore;

		private int m_BronzeSpeedScore;

		private float m_TimeLimit;

		private float m_PlayerHealth;

		private OpponentsComponent.OpponentDescription m_Opponent = new OpponentsComponent.OpponentDescription();

		/// <summary>
		/// Passing the parent's type makes this known as a kind of checkpoint-race description.
		/// </summary>
		private static cynovik.componentsold.ComponentType result = new cynovik.componentsold.ComponentType("SpeedTrapDescriptionComponent", CheckpointRaceDescriptionComponent.Type(), new cynovik.componentsold.ComponentType.CreateCallback(Create), new cynovik.componentsold.ComponentType.DeserializeCallback(Deserialize));

		#endregion
	}
}
