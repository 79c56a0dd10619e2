/*
 * Stores the reward tiers of an event in which each rating is earned by reaching a numeric value.
 * LoadData, also reached through Deserialize, lets the base class load its own data first and then
 * appends one tier per element of the "ValueBasedObjectives" array. GetReward and GetValueRequired
 * scan the tiers in load order for the first one whose rating matches.
 */
using System.Collections.Generic;
using cynovik.serialization;
using cynovik.componentsold;

namespace sydaro
{
namespace event_
{
namespace objectives
{

public class ValueBasedObjectivesComponent : EventObjectivesComponent
{ 
    /// <summary>
    /// One tier: the rating it grants, the value needed to reach it and the reward paid.
    /// </summary>
    public struct ValueBasedObjective {
        public Rating.Rating rating;
        public float valueRequired;
        public int reward;
    };

    public ValueBasedObjectivesComponent()
    	: base()
    {
    }

    private static ComponentType result = new ComponentType(
    	"ValueBasedObjectivesComponent",
    	EventObjectivesComponent.Type(),
    	new ComponentType.CreateCallback(ValueBasedObjectivesComponent.Create),
    	new ComponentType.DeserializeCallback(ValueBasedObjectivesComponent.Deserialize));
    static public ComponentType Type() { return result; }

    public override ComponentType GetType() { return Type(); }

    static public Component Create()
    {
        return new ValueBasedObjectivesComponent();
    }
	        
    static public void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
    {
        ValueBasedObjectivesComponent valueBasedObjectivesComponent = component as ValueBasedObjectivesComponent;
        valueBasedObjectivesComponent.LoadData(sceneDeserializer, object_);
    }
    
    public override void LoadData(ISceneLookup lookup, Object object_)
    {
        // The base class reads the shared objective data before the tiers are read here.
        base.LoadData(lookup, object_);
    
        Array objectivesArray = object_.GetArray("ValueBasedObjectives");
        
        // Tiers are appended to the existing list, so calling LoadData again adds to the earlier
        // entries rather than replacing them.
        for (int i = 0; i < objectivesArray.Size(); ++i)
        {
        	ValueBasedObjective valueBasedObjective = new ValueBasedObjective();
        	// The rating is stored as an integer in the data and cast to the enum.
        	valueBasedObjective.rating = (Rating.Rating)objectivesArray.GetObject(i).GetInt("Rating");
        	valueBasedObjective.valueRequired = objectivesArray.GetObject(i).GetFloat("ValueRequired");
        	valueBasedObjective.reward = objectivesArray.GetObject(i).GetInt("Reward");
        	m_ValueBasedObjectives.Add(valueBasedObjective);
		}
    }
   
    public override int GetReward(Rating.Rating rating)
    {
        // If two tiers share a rating, the first one loaded wins. A rating with no tier returns 0,
        // the same value as a tier whose reward is zero.
        foreach (ValueBasedObjective valueBasedObjective in m_ValueBasedObjectives) {
            if (valueBasedObjective.rating == rating) {
                return valueBasedObjective.reward;
            }
        }

    	return 0;
    }
    
    public float GetValueRequired(Rating.Rating rating)
    {
        // Same scan as GetReward; an unmatched rating returns 0.0.
        foreach (ValueBasedObjective valueBasedObjective in m_ValueBasedObjectives) {
            if (valueBasedObjective.rating == rating) {
                return valueBasedObjective.valueRequired;
            }
        }

    	return 0.0f;
    }

    private List<ValueBasedObjective> m_ValueBasedObjectives = new List<ValueBasedObjective>();
}
}
}
}
