using System;
using cynovik.componentsold;

namespace sydaro
{
namespace event_
{
namespace description
{

// Interceptor event: the opponent, the chopper, and the times for each rating (the racer escapes within a time,
// the cop takes down with time remaining)
public class InterceptorDescriptionComponent : Component
{

    static private ComponentType result = new ComponentType(
    	"InterceptorDescriptionComponent",
    	Component.Type(),
    	new ComponentType.CreateCallback(InterceptorDescriptionComponent.Create),
    	new ComponentType.DeserializeCallback(InterceptorDescriptionComponent.Deserialize));
    static public ComponentType Type() { return result; }

    public override ComponentType GetType() { return Type(); }

    static public Component Create()
    {
        return new InterceptorDescriptionComponent();
    }

    /// <summary>
    /// A component of another type makes the cast yield null. Missing time keys use the defaults
    /// shown.
    /// </summary>
    static public void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
    {
        InterceptorDescriptionComponent interceptorDescriptionComponent = component as InterceptorDescriptionComponent;
        // The nested "Opponent" object is read into the instance created at construction.
        interceptorDescriptionComponent.m_Opponent.Deserialize(object_.GetObject("Opponent"));
        interceptorDescriptionComponent.m_HasChopper = object_.GetBoolean("Chopper");
        // Elapsed-time thresholds rise from gold to bronze (60/120/180 by default), because
        // escaping sooner is better.
        interceptorDescriptionComponent.m_GoldTime = object_.Get("GoldTime", 60.0f);
        interceptorDescriptionComponent.m_SilverTime = object_.Get("SilverTime", 120.0f);
        interceptorDescriptionComponent.m_BronzeTime = object_.Get("BronzeTime", 180.0f);
        // Remaining-time thresholds fall from gold to silver (120/60 by default), because more
        // time left is better.
        interceptorDescriptionComponent.m_GoldTimeRemaining = object_.Get("GoldTimeRemaining", 120.0f);
        interceptorDescriptionComponent.m_SilverTimeRemaining = object_.Get("SilverTimeRemaining", 60.0f);
    }

    public OpponentsComponent.OpponentDescription GetOpponent() { return m_Opponent; }
    public bool HasChopper() { return m_HasChopper; }

    public float GetGoldTime() { return m_GoldTime; }
    public float GetSilverTime() { return m_SilverTime; }
    public float GetBronzeTime() { return m_BronzeTime; }
    public float GetGoldTimeRemaining() { return m_GoldTimeRemaining; }
    public float GetSilverTimeRemaining() { return m_SilverTimeRemaining; }

    OpponentsComponent.OpponentDescription m_Opponent = new OpponentsComponent.OpponentDescription();
    bool m_HasChopper = false;
    float m_GoldTime = 0.0f;
    float m_SilverTime = 0.0f;
    float m_BronzeTime = 0.0f;
    float m_GoldTimeRemaining = 0.0f;
    float m_SilverTimeRemaining = 0.0f;
}
}
}
}
