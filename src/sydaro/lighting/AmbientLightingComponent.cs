/*
 * Tints a set of meshes each update by modulating the colour each mesh had on its first enabled
 * update with an ambient colour. That colour is the environment variant's ambient light, or a
 * debug override, or white. When track positioning is used, it is combined with point lighting
 * that the track path computes for this object's distance along the main path. Meshes come from a
 * constructor list or from the Meshes array at load time. The component type is registered with
 * create and deserialize callbacks.
 */
using System.Collections.Generic;

using microedition.m3g;

using cynovik;
using cynovik.componentsold;
using cynovik.serialization;

using general.components;
using sydaro.track;

namespace sydaro.lighting
{
    public class AmbientLightingComponent : UpdateComponent
    {
        public static ComponentType Type()
        {
            return Type_result;
        }

        bool m_UseTrackPosition;
        List<Mesh> m_Meshes;

        /// <summary>
        /// Index-aligned with m_Meshes: entry i is mesh i's colour as captured on the first enabled
        /// update.
        /// </summary>
        List<Color> m_OriginalColors = new List<Color>();

        /// <summary>
        /// LoadData sets this again so colours are recaptured after a load.
        /// </summary>
        bool m_FirstUpdate;

        bool m_Enabled;

        TrackPositionComponent m_TrackPosition;

        bool m_LoggingEnabled;

        public AmbientLightingComponent()
        {
            m_UseTrackPosition = true;
            m_Meshes            = new List<Mesh>();
            m_OriginalColors    = new List<Color>();
            m_FirstUpdate       = true;
            m_Enabled           = true;
            m_LoggingEnabled    = false;
        }

        public AmbientLightingComponent(List<Mesh> meshes)
        {
            m_UseTrackPosition  = true;
            m_Meshes            = meshes;
            m_OriginalColors    = new List<Color>();
            m_FirstUpdate       = true;
            m_Enabled           = true;
            m_LoggingEnabled    = false;
        }

        public override void Destructor()
        {
            foreach (Mesh mesh in m_Meshes)
            {
                // Meshes gathered from MeshComponents during LoadData are destroyed here as well
                // as constructor-supplied ones.
                mesh.Destructor();
            }
            m_Meshes.Clear();
            base.Destructor();
        }

        public static Component Create()
        {
            return new AmbientLightingComponent();
        }

        public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
        {
            AmbientLightingComponent ambientLighting = component as AmbientLightingComponent;
            ambientLighting.LoadData(sceneDeserializer, object_);
        }

        public override void LoadData(ISceneLookup lookup, Object object_)
        {
            Array meshNodes = object_.GetArray("Meshes");
            // Entries whose MeshComponent lookup fails are skipped, and new meshes are appended to
            // any already held.
            for (int i = 0; i < meshNodes.Size(); ++i)
            {
                Object meshNode = meshNodes.GetObject(i);
                cynovik.componentsold.m3g.MeshComponent meshComponent = lookup.FindComponent<cynovik.componentsold.m3g.MeshComponent>(meshNode);
                if (meshComponent != null)
                {
                    m_Meshes.Add(meshComponent.GetMesh());
                }
            }
            m_OriginalColors.Clear();

            // UseTrackPosition defaults to true when the key is absent.
            m_UseTrackPosition = object_.Get("UseTrackPosition", true);
            m_FirstUpdate = true;
        }

        public override ComponentType GetType()
        {
            return Type();
        }

        public override void Update(Timestep timestep)
        {
            if (m_Enabled)
            {
                Color colour = CalculateColour();
                for (int i = 0; i < m_Meshes.Count; ++i)
                {
                    if (m_FirstUpdate)
                    {
                        // The original colour is captured only on the first pass; later passes
                        // reuse it.
                        m_OriginalColors.Add(new Color((uint)m_Meshes[i].GetColor()));
                    }
                    // The tint always modulates the stored original rather than the mesh's current
                    // colour, so tints do not compound from frame to frame.
                    m_Meshes[i].SetColor((uint)Color.Modulate(colour, m_OriginalColors[i]).GetARGB());
                }
                
                // The flag stays true while the component is disabled, so capture waits for the
                // first enabled update.
                m_FirstUpdate = false;
            }
        }

        public void SetEnabled(bool enabled)
        {
            m_Enabled = enabled;
        }

        public void EnableLogging()
        {
            m_LoggingEnabled = true;
        }

        Color CalculateColour()
        {

            if (m_UseTrackPosition)
            {
                AmbientLightingPointInfo pointInfo = CalculateLightingPointInfo();
                if (debug.DebugOptions.OverridePositionalAmbientLight())
                {
                    // The debug override replaces only the point colour; the environment tint is
                    // still applied to it.
                    pointInfo.SetColour(debug.DebugOptions.GetPositionalAmbientLight());
                }

                Color environmentTint = CalculateEnvironmentTint();
                
                return pointInfo.ApplyEnvironmentTint(environmentTint);
            }
            else
            {
                return CalculateEnvironmentTint();
            }
        }

        AmbientLightingPointInfo CalculateLightingPointInfo()
        {
            if (m_TrackPosition == null)
            {
                // The lookup runs once. If there is no TrackPositionComponent, track positioning
                // is switched off for good, and CalculateColour uses the environment tint alone
                // from then on.
                m_TrackPosition = GetComponent<TrackPositionComponent>(TrackPositionComponent.Type());
                if (m_TrackPosition == null)
                {
                    m_UseTrackPosition = false;
                    return new AmbientLightingPointInfo(Color.WHITE, 1.0f);
                }
            }

            if (!m_TrackPosition.IsOnTrack())
            {
                // Off the track, the same white, 1.0 point info is returned as when no track
                // position exists.
                return new AmbientLightingPointInfo(Color.WHITE, 1.0f);
            }

            PathComponent path = m_TrackPosition.GetPath();
            float distance = m_TrackPosition.GetMainPathDistance();
            AmbientLightingPointInfo pointInfo = path.CalculateLightingPointInfo(distance, m_LoggingEnabled);
            return pointInfo;
        }

        Color CalculateEnvironmentTint()
        {
            // Precedence runs from the debug override, to the race layer's environment variant, to
            // white.
            if (debug.DebugOptions.OverrideEnvironmentAmbientLight())
            {
                return debug.DebugOptions.GetEnvironmentAmbientLight();
            }
            else if (cynovik.app.Application.GetApplication().GetRaceLayer() != null
                && cynovik.app.Application.GetApplication().GetRaceLayer().GetNFSScene().GetEnvironmentVariant() != null)
            {
                return cynovik.app.Application.GetApplication().GetRaceLayer().GetNFSScene().GetEnvironmentVariant().GetAmbientLightColour(); 
            }
            else
            {
                return Color.WHITE;
            }
        }

        /// <summary>
        /// Registers the type name with UpdateComponent's type as parent, plus the create and
        /// deserialize callbacks. Those callbacks build a default instance and fill it through
        /// LoadData.
        /// </summary>
        static ComponentType Type_result = new ComponentType("AmbientLightingComponent", UpdateComponent.Type(), new ComponentType.CreateCallback(Create), new ComponentType.DeserializeCallback(Deserialize));
    }
}
