/*
 * Holds the ambient light colour for a point on the track. LoadData reads the colour and
 * environment-variant settings from serialized data and looks up the track-position component.
 * ApplyEnvironmentVariant copies colour and tint flag from a child node whose variant filename
 * matches. GetMainPathDistance computes the point's distance along the main path once and caches
 * it. The type registers under the name "AmbientLightNodeComponent", with Create and Deserialize
 * as its factory and loader.
 */
using System;
using System.Collections.Generic;
using cynovik;
using cynovik.componentsold;
using cynovik.serialization;
using sydaro.track;

namespace sydaro.lighting
{
    public class AmbientLightingNodeComponent : Component
    {
        public static ComponentType Type()
        {
            return Type_result;
        }

        public static Component Create()
        {
            return new AmbientLightingNodeComponent();
        }

        public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
        {
            AmbientLightingNodeComponent ambientLightNode = component as AmbientLightingNodeComponent;
            // The scene deserializer is passed to LoadData as its lookup.
            ambientLightNode.LoadData(sceneDeserializer, object_);
        }

        public override void LoadData(ISceneLookup lookup, cynovik.serialization.Object object_)
        {
            m_TrackFixedPosition = GetComponent<TrackFixedPositionComponent>(TrackFixedPositionComponent.Type());

            cynovik.serialization.Object colour = object_.GetObject("Colour");
            byte red = colour.GetUnsignedChar("Red");
            byte green = colour.GetUnsignedChar("Green");
            byte blue = colour.GetUnsignedChar("Blue");
            // The colour takes a fixed 255 as its first component, followed by the serialized red,
            // green and blue.
            m_Colour = new Color((byte)255, red, green, blue);

            m_NoEnvironmentTint = object_.GetBoolean("NoEnvironmentTint");
            m_EnvironmentVariantFilename = object_.GetString("EnvironmentVariantFilename");

            // Clear out cached values.
            m_HasCalculatedMainPathDistance = false;
            // Loading clears the cached distance so the next GetMainPathDistance recomputes it
            // from the newly loaded position component.
            m_MainPathDistance = 0.0f;
        }

        public AmbientLightingNodeComponent() : base()
        {
            m_Colour = Color.WHITE;
            m_NoEnvironmentTint = false;

            m_HasCalculatedMainPathDistance = false;
            m_MainPathDistance = 0.0f;
        }

        public override ComponentType GetType()
        {
            return Type();
        }

        public void ApplyEnvironmentVariant(string environmentVariantFilename)
        {
            // Fills the shared static list with the node components under this actor, then clears
            // it after use so it is empty between calls.
            GetActorUnsafe().GetComponentsInChildren<AmbientLightingNodeComponent>(ApplyEnvironmentVariant_replacements);
            foreach (AmbientLightingNodeComponent other in ApplyEnvironmentVariant_replacements)
            {
                // Every child with a matching filename is copied in turn, so the last match wins;
                // with no match the node keeps its own values.
                if (other.GetEnvironmentVariantFilename() == environmentVariantFilename)
                {
                    DuplicateFrom(other);
                }
            }
            ApplyEnvironmentVariant_replacements.Clear();
        }

        public Color GetColour()
        {
            return m_Colour;
        }

        public bool GetNoEnvironmentTint()
        {
            return m_NoEnvironmentTint;
        }

        public float GetMainPathDistance()
        {
            if (m_HasCalculatedMainPathDistance == false)
            {
                // Needs m_TrackFixedPosition from LoadData. It maps the position's distance on its
                // own path onto the main path, and does so on the first call only.
                m_MainPathDistance = m_TrackFixedPosition.GetPathComponent().MapCurrentPathToMainPath(m_TrackFixedPosition.GetDistance());
                m_HasCalculatedMainPathDistance = true;
            }
            return m_MainPathDistance;
        }

        public string ToDebugString()
        {
            return new AmbientLightingPointInfo(this).ToDebugString() + " MPD " + GetMainPathDistance();
        }

        private void DuplicateFrom(AmbientLightingNodeComponent other)
        {
            // Only the colour and tint flag are copied; the filename and the cached distance
            // remain this node's own.
            m_Colour = other.m_Colour;
            m_NoEnvironmentTint = other.m_NoEnvironmentTint;
        }

        private string GetEnvironmentVariantFilename()
        {
            return m_EnvironmentVariantFilename;
        }

        private static ComponentType Type_result = new ComponentType("AmbientLightNodeComponent", Component.Type(), Create, Deserialize);
        private static List<AmbientLightingNodeComponent> ApplyEnvironmentVariant_replacements = new List<AmbientLightingNodeComponent>();

        private TrackFixedPositionComponent m_TrackFixedPosition;
        private string m_EnvironmentVariantFilename;
        private Color m_Colour;
        private bool m_NoEnvironmentTint;

        private bool m_HasCalculatedMainPathDistance;
        private float m_MainPathDistance;
    }
}
