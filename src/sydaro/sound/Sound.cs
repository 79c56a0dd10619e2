/*
 * Wraps one FMOD event looked up by name through the sound manager, converting Bullet vectors to
 * FMOD vectors for 3D placement and exposing start, stop, volume and named parameters. If the
 * lookup returns null, every method does nothing and getters return zero or false. Setters reuse
 * three FMOD_VECTOR fields as conversion buffers, while getters read all three attributes from the
 * event and return the one requested. Volume calls check results through NoFMODError and the other
 * calls through AssertNoFMODError.
 */
using bullet;
using System;

#pragma warning disable 1591

namespace sydaro.sound
{
    public class Sound
    {
        /// <summary>
        /// Volumes are divided by this on the way to FMOD and multiplied on the way back, so
        /// SetVolume(1.0f) stores about 0.909 and GetVolume then reports 1.0.
        /// </summary>
        private const float VolumeScale = 1.1f;

        public static IServiceProvider ServiceProvider { get; protected set; }

        /// <summary>
        /// Uses a default btVector3 as the position and does not start the event.
        /// </summary>
        public Sound(string name)
            :
            this(name, default(btVector3), false)
        {
        }

        public Sound(String name, btVector3 position)
            :
            this(name, position, false)
        {
        }

        /// <summary>
        /// A fire-and-forget sound starts before its position and volume are applied; any other
        /// sound stays stopped until Start is called.
        /// </summary>
        public Sound(String name, btVector3 position, bool fireAndForget)
        {
            // create event here
            m_Event = SoundManager.GetSoundManager().GetEvent(name);
            m_EventName = name;
            m_FireAndForget = fireAndForget;

            if (m_Event != null)
            {
                if (fireAndForget)
                {
                    Start();
                }

                SetPosition(position);
                SetVolume(1.0f);
            }
        }

        public void Set3DAttributes(btVector3 pos, btVector3 vel, btVector3 dir)
        {
            if (m_Event != null)
            {
                // The fields act as buffers holding the converted FMOD vectors, and they keep the
                // last values converted.
                GlobalMembersSoundManager.BulletToFMOD(pos, ref position);
                GlobalMembersSoundManager.BulletToFMOD(vel, ref velocity);
                GlobalMembersSoundManager.BulletToFMOD(dir, ref direction);

                FMOD_RESULT result = m_Event.set3DAttributes(position, velocity, direction);

                GlobalMembersSoundManager.AssertNoFMODError(result);
            }
        }

        public void Get3DAttributes(ref btVector3 pos, ref btVector3 vel, ref btVector3 dir)
        {
            if (m_Event != null)
            {
                FMOD_VECTOR position, velocity, direction;

                FMOD_RESULT result = m_Event.get3DAttributes(out position, out velocity, out direction);

                GlobalMembersSoundManager.AssertNoFMODError(result);

                pos = GlobalMembersSoundManager.FMODToBullet(position);
                vel = GlobalMembersSoundManager.FMODToBullet(velocity);
                dir = GlobalMembersSoundManager.FMODToBullet(direction);
            }
        }

        public void SetPosition(btVector3 pos)
        {
            if (m_Event != null)
            {
                GlobalMembersSoundManager.BulletToFMOD(pos, ref position);

                // Passing null for velocity and direction sets only the position; SetVelocity and
                // SetConeDirection follow the same pattern for their own component.
                FMOD_RESULT result = m_Event.set3DAttributes(position, null, null);

                GlobalMembersSoundManager.AssertNoFMODError(result);
            }
        }

        public void SetVelocity(btVector3 vel)
        {
            if (m_Event != null)
            {
                GlobalMembersSoundManager.BulletToFMOD(vel, ref velocity);

                FMOD_RESULT result = m_Event.set3DAttributes(null, velocity, null);

                GlobalMembersSoundManager.AssertNoFMODError(result);
            }
        }

        public void SetConeDirection(btVector3 dir)
        {
            if (m_Event != null)
            {
                GlobalMembersSoundManager.BulletToFMOD(dir, ref direction);

                FMOD_RESULT result = m_Event.set3DAttributes(null, null, direction);

                GlobalMembersSoundManager.AssertNoFMODError(result);
            }
        }

        public btVector3 GetPosition()
        {
            if (m_Event != null)
            {
                FMOD_VECTOR position, velocity, direction;

                FMOD_RESULT result = m_Event.get3DAttributes(out position, out velocity, out direction);

                GlobalMembersSoundManager.AssertNoFMODError(result);

                return GlobalMembersSoundManager.FMODToBullet(position);
            }

            // All three getters return the zero vector when there is no event.
            return new btVector3(0, 0, 0);
        }

        public btVector3 GetVelocity()
        {
            if (m_Event != null)
            {
                FMOD_VECTOR position, velocity, direction;

                FMOD_RESULT result = m_Event.get3DAttributes(out position, out velocity, out direction);

                GlobalMembersSoundManager.AssertNoFMODError(result);

                return GlobalMembersSoundManager.FMODToBullet(velocity);
            }

            return new btVector3(0, 0, 0);
        }

        public btVector3 GetConeDirection()
        {
            if (m_Event != null)
            {
                FMOD_VECTOR position, velocity, direction;

                FMOD_RESULT result = m_Event.get3DAttributes(out position, out velocity, out direction);

                GlobalMembersSoundManager.AssertNoFMODError(result);

                return GlobalMembersSoundManager.FMODToBullet(direction);
            }

            return new btVector3(0, 0, 0);
        }

        public void SetUserProperty(string name, float value)
        {
            if (m_Event != null)
            {
                FMOD.EventParameter param;
                FMOD_RESULT result = m_Event.getParameter(name, out param);

                GlobalMembersSoundManager.AssertNoFMODError(result);

                // When the parameter is null, setValue is skipped and the getParameter result is
                // asserted a second time.
                if (param != null)
                {
                    result = param.setValue(value);
                }

                GlobalMembersSoundManager.AssertNoFMODError(result);
            }
        }

        public float GetUserProperty(string name)
        {
            if (m_Event != null)
            {
                FMOD.EventParameter param;
                FMOD_RESULT result = m_Event.getParameter(name, out param);

                GlobalMembersSoundManager.AssertNoFMODError(result);

                // Stays 0 when the parameter is missing.
                float value = 0;

                if (param != null)
                {
                    result = param.getValue(out value);
                }

                GlobalMembersSoundManager.AssertNoFMODError(result);

                return value;
            }

            return 0;
        }

        public void KeyoffUserProperty(string name)
        {
            if (m_Event != null)
            {
                FMOD.EventParameter param;
                FMOD_RESULT result = m_Event.getParameter(name, out param);

                GlobalMembersSoundManager.AssertNoFMODError(result);

                if (param != null)
                {
                    result = param.keyOff();
                }

                GlobalMembersSoundManager.AssertNoFMODError(result);
            }
        }

        public bool IsPlaying()
        {
            if (m_Event != null)
            {
                uint state;

                FMOD_RESULT result = m_Event.getState(out state);

                GlobalMembersSoundManager.AssertNoFMODError(result);

                // The state is a bit mask, and only the PLAYING bit is tested.
                return ((state & ((uint)FMOD.EVENT_STATE.PLAYING)) != 0);
            }

            return false;
        }

        public void Start()
        {
            if (m_Event != null)
            {
                FMOD_RESULT result = m_Event.start();

                GlobalMembersSoundManager.AssertNoFMODError(result);
            }
        }

        public void Stop()
        {
            if (m_Event != null)
            {
                FMOD_RESULT result = m_Event.stop();

                // An invalid-handle result returns quietly instead of being asserted.
                if (result == FMOD_RESULT.FMOD_ERR_INVALID_HANDLE)
                {
                    return;
                }

                GlobalMembersSoundManager.AssertNoFMODError(result);
            }
        }

        public void SetVolume(float value)
        {
            if (m_Event != null)
            {
                FMOD_RESULT result = m_Event.setVolume(value / VolumeScale);

                GlobalMembersSoundManager.NoFMODError(result);
            }
        }

        public float GetVolume()
        {
            float volume = 0.0f;

            if (m_Event != null)
            {
                FMOD_RESULT result = m_Event.getVolume(out volume);

                GlobalMembersSoundManager.NoFMODError(result);
            }

            // With no event this returns 0 * 1.1 = 0.
            return volume * VolumeScale;
        }

        public FMOD.Event GetEvent()
        {
            return m_Event;
        }

        public String GetEventName()
        {
            return m_EventName;
        }

        private bool m_FireAndForget = false;

        private FMOD.Event m_Event;
        private String m_EventName;

        /// <summary>
        /// Conversion buffers for the setters; the getters use their own locals instead.
        /// </summary>
        private FMOD_VECTOR position;
        private FMOD_VECTOR velocity;
        private FMOD_VECTOR direction;
    }
}
