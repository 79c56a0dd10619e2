/*
 * Drives a brake light mesh from the brake input of the vehicle it belongs to. When the actor
 * joins a scene, the component finds a child actor named "mesh" and, if that actor has a mesh
 * component, the nearest input state component on this actor or an ancestor. Each update, each
 * activation and each tail-light change then works out visibility and brightness again from the
 * current brake input. Deactivation hides the mesh.
 */
using System;
using System.Text;
using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.m3g;
using Object = cynovik.serialization.Object;

namespace sydaro.car
{
    /// <summary>
    /// Shows the brake light mesh while the car brakes. With the tail lights on, the mesh stays visible and is dimmed while not braking.
    /// </summary>
    public class BrakelightComponent : general.components.UpdateComponent
    {
        public new static ComponentType Type()
        {
            return s_ComponentType;
        }

        public override ComponentType GetType()
        {
            return Type();
        }

        public static cynovik.componentsold.Component Create()
        {
            return new BrakelightComponent();
        }

        /// <summary>
        /// Only the layer name is read from the serialized object; the other fields keep their
        /// constructor defaults.
        /// </summary>
        public static void Deserialize(cynovik.componentsold.Component component, Object object_, SceneDeserializer sceneDeserializer)
        {
            BrakelightComponent brakelightComponent;

            brakelightComponent = component as BrakelightComponent;
            brakelightComponent.m_LayerName = object_.GetString("LayerName");
        }

        public BrakelightComponent(string layerName)
            : base(layerName)
        {
            m_BrakelightMeshComponent = null;
            m_VehicleInputStateComponent = null;
            m_TailLightsEnabled = false;
        }

        public BrakelightComponent()
            : base("")
        {
            m_BrakelightMeshComponent = null;
            m_VehicleInputStateComponent = null;
            m_TailLightsEnabled = false;
        }

        public override void OnActorAddedToScene(Scene scene)
        {
            Actor meshActor;

            meshActor = GetActorUnsafe().FindChild("mesh");
            if (meshActor != null)
            {
                m_BrakelightMeshComponent = meshActor.GetComponent<MeshComponent>(MeshComponent.Type());
            }

            // The input lookup is skipped when there is no mesh, which leaves the input reference
            // null, so UpdateLights does nothing.
            if (m_BrakelightMeshComponent != null)
            {
                // Find the input state on this actor or one of its parents
                for (Actor actor = GetActorUnsafe(); actor != null && m_VehicleInputStateComponent == null; actor = actor.GetParent())
                {
                    m_VehicleInputStateComponent = actor.GetComponent<VehicleInputStateComponent>(VehicleInputStateComponent.Type());
                }
            }
        }

        public override void Update(Timestep timestep)
        {
            UpdateLights();
        }

        public virtual void SetTailLightsEnabled(bool enabled)
        {
            m_TailLightsEnabled = enabled;
            // The change is applied at once, so it shows without waiting for the next Update.
            UpdateLights();
        }

        protected override void OnActivated()
        {
            UpdateLights();
        }

        protected override void OnDeactivated()
        {
            SetVisibility(false);
        }

        private void UpdateLights()
        {
            // Without a resolved input state, the mesh is left exactly as it was, including its
            // visibility.
            if (m_VehicleInputStateComponent != null)
            {
                // Any brake value above zero counts as braking; no larger threshold is used.
                bool isBraking = m_VehicleInputStateComponent.GetInput(VehicleInputStateComponent.InputType.Brake) > 0.0f;

                if (m_TailLightsEnabled)
                {
                    SetVisibility(true);
                    SetAlpha(isBraking ? 1.0f : 0.25f);
                }
                else
                {
                    // With tail lights off, the mesh is shown only while braking and is hidden
                    // otherwise.
                    SetVisibility(isBraking);
                }
            }
        }

        private void SetVisibility(bool visible)
        {
            if (m_BrakelightMeshComponent != null)
            {
                m_BrakelightMeshComponent.SetVisible(visible);
            }
        }

        private void SetAlpha(float alpha)
        {
            if (m_BrakelightMeshComponent != null)
            {
                // The brightness goes into the red, green and blue channels with alpha fixed at 1,
                // so dimming to 0.25 darkens the colour rather than making the mesh translucent.
                m_BrakelightMeshComponent.GetMesh().SetColor(alpha, alpha, alpha, 1.0f);
            }
        }

        private MeshComponent m_BrakelightMeshComponent;
        private bool m_TailLightsEnabled;
        private VehicleInputStateComponent m_VehicleInputStateComponent;

        /// <summary>
        /// Registers the type under "BrakelightComponent" as a subtype of UpdateComponent, with
        /// Create and Deserialize as the callbacks that build instances from scene data.
        /// </summary>
        private static ComponentType s_ComponentType = new ComponentType("BrakelightComponent", general.components.UpdateComponent.Type(), new ComponentType.CreateCallback(Create), new ComponentType.DeserializeCallback(Deserialize));
    }
}
