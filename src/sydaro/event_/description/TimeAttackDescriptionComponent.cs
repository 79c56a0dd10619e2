/*
 * Extends the checkpoint race description with four time-attack timing values that are loaded from
 * serialized data and exposed through getters. The type is registered with Create and Deserialize
 * callbacks. Deserialize forwards to LoadData, which loads the base checkpoint fields before its
 * own.
 */
using cynovik.componentsold;
using cynovik.serialization;

namespace sydaro.event_.description {
    public class TimeAttackDescriptionComponent : CheckpointRaceDescriptionComponent {

        private static ComponentType result = new ComponentType("TimeAttackDescriptionComponent", CheckpointRaceDescriptionComponent.Type(), new ComponentType.CreateCallback(Create), new ComponentType.DeserializeCallback(Deserialize));

        private float m_TimePerCheckpoint;
        private float m_GoldTimeRemaining;
        private float m_SilverTimeRemaining;
        private float m_InitialTime;

        public TimeAttackDescriptionComponent() {
        }

        public static ComponentType Type() {
            return result;
        }

        public override ComponentType GetType() {
            return Type();
        }

        public static Component Create() {
            return new TimeAttackDescriptionComponent();
        }

        /// <summary>
        /// The component passed in must be a TimeAttackDescriptionComponent, such as one made by
        /// Create.
        /// </summary>
        public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer) {
            TimeAttackDescriptionComponent timeAttackDescriptionComponent = component as TimeAttackDescriptionComponent;
            timeAttackDescriptionComponent.LoadData(sceneDeserializer, object_);
        }

        public override void LoadData(ISceneLookup lookup, Object object_) {
            base.LoadData(lookup, object_);
            // Each second argument is the default handed to Get: 10 for time per checkpoint, 20
            // for the gold time, 10 for the silver time and 20 for the initial time.
            m_TimePerCheckpoint = object_.Get("TimePerCheckpoint", 10.0f);
            m_GoldTimeRemaining = object_.Get("GoldTimeRemaining", 20.0f);
            m_SilverTimeRemaining = object_.Get("SilverTimeRemaining", 10.0f);
            m_InitialTime = object_.Get("InitialTime", 20.0f);
        }

        public float GetTimePerCheckpoint() {
            return m_TimePerCheckpoint;
        }

        public float GetInitialTime() {
            return m_InitialTime;
        }

        public float GetGoldTimeRemaining()
        {
            return m_GoldTimeRemaining;
        }

        public float GetSilverTimeRemaining()
        {
            return m_SilverTimeRemaining;
        }
    }
}
