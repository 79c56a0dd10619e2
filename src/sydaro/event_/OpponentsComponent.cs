/*
 * Holds the opponent roster for an event as loaded from scene data. Deserialize walks the
 * "OpponentArray" entries in order and appends one OpponentDescription per entry. Each description
 * holds a driver's name, prefab, colour, handling scales, health and per-power-up timer ranges.
 * Any value missing from an entry falls back to the same defaults the constructor sets, except for
 * the four keys read without a fallback.
 */
using sydaro.event_;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.serialization;
using System.Collections.Generic;

namespace sydaro.event_
{
    public class OpponentsComponent : Component
    {
        /// <summary>
        /// Plain data record with public fields; callers read it straight from the list returned by
        /// GetOpponentList.
        /// </summary>
        public class OpponentDescription
        {
            public string m_Name;
            public string m_PrefabName;
            public cynovik.Color m_Color;
            public float m_Difficulty;
            public float m_CorneringSpeedScale;
            public float m_SpeedScaleOffset;
            public bool m_CannotNitro;
            public float m_Health;
            public float m_PowerupTimerMin;
            public float m_PowerupTimerMax;
            public float m_OverDriveMinTime;    
            public float m_OverDriveMaxTime;    
            public float m_OilSlickMinTime;     
            public float m_OilSlickMaxTime;     
            public float m_JammerMinTime;       
            public float m_JammerMaxTime;       
            public float m_RoadBlockMinTime;    
            public float m_RoadBlockMaxTime;    
            public float m_SpikeStripMinTime;   
            public float m_SpikeStripMaxTime;   
            public float m_EmpMinTime;          
            public float m_EmpMaxTime;          

            /// <summary>
            /// Defaults give full difficulty and cornering scale, no speed offset, nitro allowed,
            /// 50 health, and 5–10 second ranges for the general power-up timer and each power-up.
            /// Colour is left unset here and is filled only by Deserialize.
            /// </summary>
            public OpponentDescription()
            {
                m_Name = null;
                m_PrefabName = null;
                m_Difficulty = 1.0f;
                m_CorneringSpeedScale = 1.0f;
                m_SpeedScaleOffset = 0.0f;   
                m_CannotNitro = false;       

                m_Health = 50.0f;

                m_PowerupTimerMin = 5.0f;   
                m_PowerupTimerMax = 10.0f;  
                m_OverDriveMinTime = 5.0f;  
                m_OverDriveMaxTime = 10.0f; 
                m_OilSlickMinTime = 5.0f;   
                m_OilSlickMaxTime = 10.0f;  
                m_JammerMinTime = 5.0f;     
                m_JammerMaxTime = 10.0f;    
                m_RoadBlockMinTime = 5.0f;  
                m_RoadBlockMaxTime = 10.0f; 
                m_SpikeStripMinTime = 5.0f; 
                m_SpikeStripMaxTime = 10.0f;
                m_EmpMinTime = 5.0f;        
                m_EmpMaxTime = 10.0f;       
            }

            /// <summary>
            /// DriverName, PrefabName, Difficulty, CorneringSpeedScale and Color are read without a
            /// fallback value. The remaining keys pass one, so an entry may leave them out.
            /// </summary>
            public void Deserialize(Object node)
            {
                m_Name = node.GetString("DriverName");
                m_PrefabName = node.GetString("PrefabName");
                m_Difficulty = node.GetFloat("Difficulty");
                m_CorneringSpeedScale = node.GetFloat("CorneringSpeedScale");
                m_SpeedScaleOffset = node.GetFloat("SpeedScaleOffset", 0.0f);
                m_CannotNitro = node.GetBoolean("CannotNitro", false);
                
                Object colorData = node.GetObject("Color");
                byte R = colorData.GetUnsignedChar("Red");
                byte G = colorData.GetUnsignedChar("Green");
                byte B = colorData.GetUnsignedChar("Blue");
                // The first Color argument is fixed at 255 and the three channels read from data
                // follow it.
                m_Color = new cynovik.Color((byte)255, R, G, B);

                m_Health = node.Get<float>("Health", 50.0f);
                // A zero or negative health is treated like a missing one. Example: Health -5
                // becomes 50.
                if (m_Health <= 0.0f)
                {
                    m_Health = 50.0f;
                }

                // Each min and max is read on its own with its own fallback, so an entry can
                // override one end of a range and keep the default for the other.
                m_PowerupTimerMin = node.Get<float>("PowerupTimerMin", 5.0f);
                m_PowerupTimerMax = node.Get<float>("PowerupTimerMax", 10.0f);
                m_OverDriveMinTime = node.Get<float>("PowerupOverdriveMinTime", 5.0f);
                m_OverDriveMaxTime = node.Get<float>("PowerupOverdriveMaxTime", 10.0f);
                m_OilSlickMinTime = node.Get<float>("PowerupOilSlickMinTime", 5.0f);
                m_OilSlickMaxTime = node.Get<float>("PowerupOilSlickMaxTime", 10.0f);
                m_JammerMinTime = node.Get<float>("PowerupJammerMinTime", 5.0f);
                m_JammerMaxTime = node.Get<float>("PowerupJammerMaxTime", 10.0f);
                m_RoadBlockMinTime = node.Get<float>("PowerupRoadBlockMinTime", 5.0f);
                m_RoadBlockMaxTime = node.Get<float>("PowerupRoadBlockMaxTime", 10.0f);
                m_SpikeStripMinTime = node.Get<float>("PowerupSpikeStripMinTime", 5.0f);
                m_SpikeStripMaxTime = node.Get<float>("PowerupSpikeStripMaxTime", 10.0f);
                m_EmpMinTime = node.Get<float>("PowerupEMPMinTime", 5.0f);
                m_EmpMaxTime = node.Get<float>("PowerupEMPMaxTime", 10.0f);
            }
        };

        public OpponentsComponent()
        {
        }

        // Component member functions
        public static ComponentType Type() { return result; }
        public override ComponentType GetType() { return Type(); }

        public static Component Create() { return new OpponentsComponent(); }
        /// <summary>
        /// Entries are appended to the existing list, so deserializing into the same component
        /// again adds a second copy of every opponent.
        /// </summary>
        public static void Deserialize(Component component, Object object_, cynovik.componentsold.SceneDeserializer sceneDeserializer)
        {
            OpponentsComponent opponents = (OpponentsComponent)component;

            Array opponentArray = object_.GetArray("OpponentArray");
            for (int i = 0; i < opponentArray.Size(); ++i)
            {
                Object nodeOpponentDescription = opponentArray.GetObject(i);
                OpponentDescription opponentDesc = new OpponentDescription();
                opponentDesc.Deserialize(nodeOpponentDescription);
                opponents.m_Opponents.Add(opponentDesc);
            }
        }

        /// <summary>
        /// Returns the component's own list, not a copy, so changes a caller makes are seen by
        /// every other reader.
        /// </summary>
        public List<OpponentDescription> GetOpponentList()
        {
            return m_Opponents;
        }

        // Component registration
        static ComponentType result = new ComponentType(
            "OpponentsComponent", Component.Type(), new ComponentType.CreateCallback(Create), new ComponentType.DeserializeCallback(Deserialize));

        private List<OpponentDescription> m_Opponents = new List<OpponentDescription>();
    };
}
