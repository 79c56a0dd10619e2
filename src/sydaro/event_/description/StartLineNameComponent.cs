/*
 * Holds the name of a race start line, read from the "StartLineName" string in scene data and
 * stored in lower case. Deserialize and LoadData share one path, so both ways of loading give the
 * same stored value.
 */
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.serialization;

namespace sydaro.event_.description
{
    public class StartLineNameComponent : Component
    {
        public StartLineNameComponent()
        {
        }

        // Component member functions
        public static ComponentType Type() { return result; }
        public override ComponentType GetType() { return Type(); }

        public static Component Create() { return new StartLineNameComponent(); }
        public static void Deserialize(Component component, Object object_, cynovik.componentsold.SceneDeserializer sceneDeserializer)
        {
            StartLineNameComponent startLine = (StartLineNameComponent)component;
            startLine.LoadData(sceneDeserializer, object_);
        }

        public string GetName()
        {
            return this.m_Name;
        }

        public override void LoadData(cynovik.componentsold.ISceneLookup lookup, Object object_)
        {
            // ToLower makes the stored name case-insensitive, so callers comparing against it need
            // lower-case names too.
            this.m_Name = object_.GetString("StartLineName").ToLower();
        }

        // Component registration
        static ComponentType result = new ComponentType(
            "StartLineNameComponent", Component.Type(), new ComponentType.CreateCallback(Create), new ComponentType.DeserializeCallback(Deserialize));

        private string m_Name;
    };
}
