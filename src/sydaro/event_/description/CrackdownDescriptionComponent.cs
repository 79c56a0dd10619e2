using System;
using cynovik.componentsold;

namespace sydaro
{
namespace event_
{
namespace description
{

// Crackdown event: the time allowed, the chopper, the intro voice-over, and how many opponents to take down for
// each rating
public class CrackdownDescriptionComponent : Component
{

    static private ComponentType result = new ComponentType(
    	"CrackdownDescriptionComponent",
    	Component.Type(),
    	new ComponentType.CreateCallback(CrackdownDescriptionComponent.Create),
    	new ComponentType.DeserializeCallback(CrackdownDescriptionComponent.Deserialize));
    static public ComponentType Type() { return result; }

    public override ComponentType GetType() { return Type(); }

    static public Component Create()
    {
        return new CrackdownDescriptionComponent();
    }

    /// <summary>
    /// Missing keys fall back to 180 s total time, an empty voice-over and 3/2/1 opponents for
    /// gold/silver/bronze. The field initializers only hold before this runs. A component of
    /// another type makes the cast yield null.
    /// </summary>
    static public void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
    {
        CrackdownDescriptionComponent crackdownDescriptionComponent = component as CrackdownDescriptionComponent;
        crackdownDescriptionComponent.m_HasChopper = object_.GetBoolean("Chopper");
        crackdownDescriptionComponent.m_TotalTime = object_.Get("TotalTime", 180.0f);
        crackdownDescriptionComponent.m_IntroVO = object_.Get("IntroVO", "");
        // Gold needs the most takedowns, so the defaults fall from gold to bronze.
        crackdownDescriptionComponent.m_GoldOpponentsToBeat = object_.Get("GoldOpponentsToBeat", 3);
        crackdownDescriptionComponent.m_SilverOpponentsToBeat = object_.Get("SilverOpponentsToBeat", 2);
        crackdownDescriptionComponent.m_BronzeOpponentsToBeat = object_.Get("BronzeOpponentsToBeat", 1);
    }

    public bool HasChopper() { return m_HasChopper; }
    public float GetTotalTime() { return m_TotalTime; }
    public string GetIntroVO() { return m_IntroVO; }
    public int GetGoldOpponentsToBeat() { return m_GoldOpponentsToBeat; }
    public int GetSilverOpponentsToBeat() { return m_SilverOpponentsToBeat; }
    public int GetBronzeOpponentsToBeat() { return m_BronzeOpponentsToBeat; }

    bool m_HasChopper = false;
    float m_TotalTime = 0.0f;
    string m_IntroVO = "";
    int m_GoldOpponentsToBeat = 0;
    int m_SilverOpponentsToBeat = 0;
    int m_BronzeOpponentsToBeat = 0;
}
}
}
}
