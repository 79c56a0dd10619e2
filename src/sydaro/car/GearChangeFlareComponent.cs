using cynovik;
using cynovik.componentsold;
using general.components;

namespace sydaro.car
{
    // A flash of the exhaust flames when the engine shifts up: the nitro effect runs its activate and deactivate once
    public class GearChangeFlareComponent : UpdateComponent
    {
        private static ComponentType result = new ComponentType("GearChangeFlareComponent", UpdateComponent.Type());

        public static new ComponentType Type() { return result; }
        public override ComponentType GetType() { return Type(); }

        public GearChangeFlareComponent(RaycastCarComponent raycastCarComponent, NitroComponent nitroComponent)
        {
            m_RaycastCarComponent = raycastCarComponent;
            m_NitroComponent = nitroComponent;
        }

        /// <summary>
        /// This is checked on every update that reports a gear increase. It is skipped while nitro
        /// is already active, so the enable/disable pair never runs on top of a live boost.
        /// </summary>
        public override void Update(Timestep timestep)
        {
            EngineComponent engine = m_RaycastCarComponent.GetEngineComponent();
            if (m_NitroComponent != null && engine != null && engine.DidIncreaseGear() && !engine.IsNitroActive())
            {
                // The effect is switched on first. Then nitro goes on and straight off in the same
                // update.
                m_NitroComponent.EnableEffect(true);
                m_NitroComponent.EnableNitro();
                m_NitroComponent.DisableNitro();
            }
        }

        private RaycastCarComponent m_RaycastCarComponent;
        private NitroComponent m_NitroComponent;
    }
}
