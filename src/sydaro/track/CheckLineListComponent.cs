using System.Collections.Generic;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.serialization;
using general.math;
using Vectormath.Aos;

namespace sydaro.track
{
    public class CheckLineListComponent : Component
    {

        public CheckLineListComponent()
        {
            m_CheckLines = new List<CheckLineComponent>();
        }

        static ComponentType result = new ComponentType("CheckLineListComponent",
            Component.Type(), Create, Deserialize);

        public static ComponentType Type()
        {
            return result;
        }

        public override ComponentType GetType()
        {
            return Type();
        }

        public static Component Create()
        {
            return new CheckLineListComponent();
        }

        public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
        {
            CheckLineListComponent obj = (CheckLineListComponent)component;
            obj.LoadData((ISceneLookup)sceneDeserializer, object_);
        }

        /// <summary>
        /// Entries whose path does not resolve to a CheckLineComponent are skipped, so the list can
        /// be shorter than the array. Each call appends to the list and does not reset it.
        /// </summary>
        public override void LoadData(ISceneLookup lookup, Object object_)
        {
            //create the list from the scene file
            Array checklines_array = object_.GetArray("CheckLines");
            for (int i = 0; i < checklines_array.Size(); i++)
            {
                string path = checklines_array.GetObject(i).GetString("path");
                CheckLineComponent component = lookup.FindComponent(path, CheckLineComponent.Type()) as CheckLineComponent;
                if (component != null)
                {
                    m_CheckLines.Add(component);
                }
            }
        }

        /// <summary>
        /// Do a linear lookup of the checkline list finding the one with the passed in name
        /// </summary>
        /// <param name="actorName">The actor name to lookup in the checkline list</param>
        /// <returns>The checkline that had the matching actor name, returns null if none found</returns>
        public CheckLineComponent GetCheckLine(string actorName)
        {
            // Linear scan; the first checkline whose actor name matches wins.
            foreach (CheckLineComponent checkline in m_CheckLines)
            {
                if(checkline.GetActor().GetName().Equals(actorName))
                {
                    return checkline;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the live list, so changes made by callers affect this component.
        /// </summary>
        public List<CheckLineComponent> GetCheckLines()
        {
            return m_CheckLines;
        }

        public List<CheckLineComponent> m_CheckLines;
    }
}
