/*
 * Base component for per-frame updates, tracking an activation flag and the name of the update
 * layer it belongs to. Actor enable and disable events drive Activate and Deactivate, which set
 * the flag and then call the OnActivated and OnDeactivated hooks that subclasses override. Update
 * is the per-frame hook and is empty here.
 */
#region

using cynovik.componentsold;
using cynovik.serialization;
using Array = cynovik.serialization.Array;

#endregion

namespace general.components
{
    public class UpdateComponent : Component
    {
        internal static ComponentType myComponentType = new ComponentType("UpdateComponent", Component.Type(),
            Create, Deserialize);

        protected bool m_IsActivated;
        protected string m_LayerName;

        public static ComponentType Type()
        {
            return myComponentType;
        }

        protected virtual void OnActivated()
        {
        }

        protected virtual void OnDeactivated()
        {
        }

        public UpdateComponent()
        {
            m_LayerName = ComponentUpdateManager.GetDefaultLayerName();
        }

        public UpdateComponent(string layerName)
        {
            m_LayerName = layerName;
        }

        public override ComponentType GetType()
        {
            return Type();
        }

        public static Component Create()
        {
            // The factory path names its layer "UpdateComponent" instead of the default layer
            // name; Deserialize then replaces that with the stored LayerName.
            return new UpdateComponent("UpdateComponent");
        }

        private static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
        {
            UpdateComponent childTC = (UpdateComponent) component;

            childTC.m_LayerName = object_.GetString("LayerName");
        }

        public void Activate()
        {
            m_IsActivated = true;

            OnActivated();
        }

        public void Deactivate()
        {
            m_IsActivated = false;

            OnDeactivated();
        }

        public override void OnActorEnabled()
        {
            // The flag check stops a repeated enable from calling OnActivated a second time, and
            // the disable handler below mirrors it.
            if (!m_IsActivated)
            {
                Activate();
            }
        }

        public override void OnActorDisabled()
        {
            if (m_IsActivated)
            {
                Deactivate();
            }
        }

        public virtual void Update(cynovik.Timestep timestep)
        {
        }

        public bool IsActivated()
        {
            return m_IsActivated;
        }

        public string GetLayerName()
        {
            return m_LayerName;
        }
    }
}
