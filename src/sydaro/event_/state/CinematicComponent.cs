/*
 * Base class for one step of a cinematic sequence. It holds a link back to its owning
 * CinematicStateComponent, a completion flag and an optional completion callback. Finish sets the
 * flag, runs the OnFinish hook and then invokes the callback. OnReset clears the flag again, and
 * the remaining hooks are empty defaults for subclasses. GetDurationSecs reports zero unless a
 * subclass overrides it.
 */
using System;
using cynovik;
using cynovik.componentsold;
using cynovik.serialization;

namespace sydaro.event_.state
{
    public delegate void CompleteCallback();

    public class CinematicComponent : Component
    {
        private CinematicStateComponent m_Owner;
        private bool m_Complete;
        private CompleteCallback m_CompleteCallback;

        public new static ComponentType Type() { return TYPE; }
        public override ComponentType GetType() { return Type(); }

        /// <summary>
        /// Registered with Component's type as its parent, mirroring the class hierarchy.
        /// </summary>
        private static ComponentType TYPE = new ComponentType("CinematicComponent", Component.Type());

        public CinematicComponent()
        {
        }

        public virtual void SetOwner(CinematicStateComponent owner)
        {
            m_Owner = owner;
        }

        public virtual CinematicStateComponent GetOwner() 
        {
            return m_Owner;
        }

        public virtual bool IsFinished() 
        {
            return m_Complete;
        }

        /// <summary>
        /// The flag is set before OnFinish and the callback run, so code in either sees IsFinished
        /// return true. A second call runs OnFinish and the callback again.
        /// </summary>
        public virtual void Finish() 
        {
            m_Complete = true;
            OnFinish();
            if (m_CompleteCallback != null)
            {
                m_CompleteCallback();
            }
        }

        public virtual void SetOnCompleteCallback(CompleteCallback callback)
        {
            m_CompleteCallback = callback;
        }

        public virtual void OnActivate() 
        {
        }

        public virtual void OnDeactivate()
        {
        }

        /// <summary>
        /// Only the completion flag is cleared; the owner and the callback stay as they were.
        /// </summary>
        public virtual void OnReset()
        {
            m_Complete = false;
        }
        
        public virtual void OnFixedUpdate(Timestep timestep) 
        {
        }

        public virtual void OnFrameUpdate(Timestep timestep)
        {
        }

        public virtual void OnFinish() 
        {
        }

        public virtual float GetDurationSecs() 
        {
            return 0;
        }
    }
}
