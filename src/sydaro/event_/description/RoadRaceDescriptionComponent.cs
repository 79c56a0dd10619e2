/*
 * Component that holds two road race settings read from serialized scene data: whether the track
 * is reversed, and the player's health. Both are set only in Deserialize, so a component that is
 * created but never deserialized reports false and 0.
 */
using System;

using cynovik.componentsold;
using cynovik.serialization;
using Vectormath.Aos;
using sydaro.layers;
using sydaro.physics;
using sydaro.track;

namespace sydaro.event_.description
{
    public class RoadRaceDescriptionComponent : Component
    {
        private static ComponentType result = new ComponentType("RoadRaceDescriptionComponent", Component.Type(), Create, Deserialize);
        private bool m_ReverseTrack;
        private float m_PlayerHealth;

        public RoadRaceDescriptionComponent()
            : base()
        {
        }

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
            return new RoadRaceDescriptionComponent();
        }

        /// <summary>
        /// Missing keys fall back to false for ReverseTrack and 100 for PlayerHealth.
        /// </summary>
        public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
        {
            RoadRaceDescriptionComponent roadRaceDescripComponent = component as RoadRaceDescriptionComponent;

            roadRaceDescripComponent.m_ReverseTrack = object_.Get("ReverseTrack", false);
            roadRaceDescripComponent.m_PlayerHealth = object_.Get("PlayerHealth", 100.0f);
        }

        public Boolean GetTrackReversed()
        {
            return m_ReverseTrack;
        }

        public float GetPlayerHealth()
        {
            return m_PlayerHealth;
        }
    }
}
