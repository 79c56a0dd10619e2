/*
 * Cinematic step that finishes itself after a set time. OnActivate zeroes the timer, each
 * OnFrameUpdate adds the frame's seconds, and once the total exceeds the trigger time it calls
 * Finish. The trigger time defaults to 1 second, is replaced by the serialized TriggerTime in
 * LoadData, and is also reported as the step's duration.
 */
using System;
using cynovik;
using cynovik.componentsold;
using cynovik.serialization;
using sydaro.event_.state;
using App = cynovik.app.Application;
namespace sydaro.event_.state
{
    public class TimedCallbackComponent : CinematicComponent
    {
        private float m_Timer;
        private float m_TriggerTime;

        new public static ComponentType Type() { return TYPE; }
        public override ComponentType GetType() { return Type(); }

        public static Component Create() { return new TimedCallbackComponent(); }

        public override void LoadData(ISceneLookup sceneDeserializer, cynovik.serialization.Object object_)
        {
            base.LoadData(sceneDeserializer, object_);

            // Overrides any trigger time set by a constructor, including a subclass's own default.
            SetTriggerTime(object_.GetFloat("TriggerTime"));
        }

        private static ComponentType TYPE = new ComponentType("TimedCallbackComponent", CinematicComponent.Type(), Create, Deserialize);

        public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
        {
            TimedCallbackComponent sndc = (TimedCallbackComponent)component;

            sndc.LoadData(sceneDeserializer, object_);
        }

        public TimedCallbackComponent()
        {
            m_TriggerTime = 1.0f;
            m_Timer = 0.0f;
        }

        public override void OnFrameUpdate(Timestep timestep)
        {
            m_Timer += timestep.GetSeconds();
            // The comparison is strict: with a 1.0 s trigger and 0.5 s steps, the timer reaches
            // 1.0 on the second frame without finishing, and Finish runs on the third frame at
            // 1.5.
            if (m_Timer > m_TriggerTime)
            {
                Finish();
            }
        }

        public virtual void SetTriggerTime(float seconds)
        {
            m_TriggerTime = seconds;
        }

        public override void OnActivate()
        {
            m_Timer = 0;
        }

        public virtual float GetCurrentTime()
        {
            return m_Timer;
        }

        public override float GetDurationSecs()
        {
            return m_TriggerTime;
        }
    }
}
