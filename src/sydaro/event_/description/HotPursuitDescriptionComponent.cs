/*
 * Holds the settings of a hot pursuit event as read from scene data: one opponent description,
 * whether a chopper takes part, the gold and silver time thresholds, the starting time, the track
 * direction and the player's health. The static ComponentType registers Create, which builds an
 * empty instance, and Deserialize, which fills it. The getters then return the loaded values.
 */
using System;
using cynovik.componentsold;

namespace sydaro
{
namespace event_
{
namespace description
{

public class HotPursuitDescriptionComponent : Component
{

    static private ComponentType result = new ComponentType(
    	"HotPursuitDescriptionComponent",
    	Component.Type(),
    	new ComponentType.CreateCallback(HotPursuitDescriptionComponent.Create),
    	new ComponentType.DeserializeCallback(HotPursuitDescriptionComponent.Deserialize));
    static public ComponentType Type() { return result; }

    public override ComponentType GetType() { return Type(); }

    public HotPursuitDescriptionComponent()
        : base()
    {
    }

    static public Component Create()
    {
        return new HotPursuitDescriptionComponent();
    }

    static public void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
    {
        HotPursuitDescriptionComponent hotPursuitDescriptionComponent = component as HotPursuitDescriptionComponent;
        // Deserialize expects component to be of this type. The "Opponent" sub-object is parsed by
        // the opponent description's own Deserialize.
        hotPursuitDescriptionComponent.m_Opponent.Deserialize(object_.GetObject("Opponent"));
        hotPursuitDescriptionComponent.m_HasChopper = object_.GetBoolean("Chopper");
        // Missing keys fall back to these defaults: gold 120, silver 60, initial time 180, not
        // reversed, health 100. "Chopper" is read with no default given here.
        hotPursuitDescriptionComponent.m_GoldTimeRemaining = object_.Get("GoldTimeRemaining", 120.0f);
        hotPursuitDescriptionComponent.m_SilverTimeRemaining = object_.Get("SilverTimeRemaining", 60.0f);
        hotPursuitDescriptionComponent.m_InitialTime = object_.Get("InitialTime", 180.0f);
        hotPursuitDescriptionComponent.m_ReverseTrack = object_.Get("ReverseTrack", false);
        hotPursuitDescriptionComponent.m_PlayerHealth = object_.Get("PlayerHealth", 100f);
	}
	
	public OpponentsComponent.OpponentDescription GetOpponent() { return m_Opponent; }
	public bool HasChopper() { return m_HasChopper; }
	
	public float GetGoldTimeRemaining() { return m_GoldTimeRemaining; }
	public float GetSilverTimeRemaining() { return m_SilverTimeRemaining; }
	public float GetInitialTime() { return m_InitialTime; }
	public bool GetTrackReversed() { return m_ReverseTrack; }
	public float GetPlayerHealth() { return m_PlayerHealth; }

    /// <summary>
    /// These initial values hold until Deserialize runs; for example, all the times read 0 before
    /// loading.
    /// </summary>
    OpponentsComponent.OpponentDescription m_Opponent = new OpponentsComponent.OpponentDescription();
    bool m_ReverseTrack = false;
    bool m_HasChopper = false;
    float m_GoldTimeRemaining = 0.0f;
    float m_SilverTimeRemaining = 0.0f;
    float m_InitialTime = 0.0f;
	float m_PlayerHealth = 0.0f;
}
}
}
}
