/*
 * Runs the TimedCallbackComponent countdown on the fixed-step update instead of the per-frame
 * update. OnFrameUpdate is emptied, and OnFixedUpdate calls the base frame-update logic, so the
 * trigger time is measured in accumulated fixed timesteps.
 */
using System;
using cynovik;
using cynovik.componentsold;
using cynovik.serialization;

namespace sydaro.event_.state
{
    public class FixedUpdateTimedCallbackComponent : TimedCallbackComponent
    {
        new public static ComponentType Type() { return TYPE; }
        public override ComponentType GetType() { return Type(); }

        public static Component Create() { return new FixedUpdateTimedCallbackComponent(); }

        public override void LoadData(ISceneLookup sceneDeserializer, cynovik.serialization.Object object_)
        {
            base.LoadData(sceneDeserializer, object_);
        }

        private static ComponentType TYPE = new ComponentType("FixedUpdateTimedCallbackComponent", TimedCallbackComponent.Type(), Create, Deserialize);

        public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
        {
            FixedUpdateTimedCallbackComponent sndc = (FixedUpdateTimedCallbackComponent)component;

            sndc.LoadData(sceneDeserializer, object_);
        }

        public FixedUpdateTimedCallbackComponent()
        {
        }

        /// <summary>
        /// Kept empty so the timer does not also advance per frame, which would count time on both
        /// updates.
        /// </summary>
        public override void OnFrameUpdate(Timestep timestep)
        {
        }

        public override void OnFixedUpdate(Timestep timestep)
        {
            // Calls base.OnFrameUpdate rather than base.OnFixedUpdate because the timer
            // accumulation and the Finish check live in TimedCallbackComponent.OnFrameUpdate.
            base.OnFrameUpdate(timestep);
        }


    }
}
