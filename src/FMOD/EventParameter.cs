/*
 * Holds one event parameter read from XML, with its range, velocity and optional sustain point,
 * and forwards value changes to the parent Event by name. setValue clamps a caller's value into
 * the range and passes it on normalised to 0..1. start and update drive the parameter over time
 * only when Velocity is positive, passing elapsed seconds times Velocity with the time flag set.
 * keyOff releases a sustained parameter so that update lets it move past the sustain point.
 */
using System;
using System.Xml.Linq;

namespace FMOD
{
	public class EventParameter
    {
        public Event Parent;
        public String Name;
        public String Guid;
        public float rangeMin, rangeMax, rangeSpacing;
        public float sustainPoint;
        public float Value;
        public float Velocity;

        private long startTime;
        private bool sustained;

        public EventParameter(Event parent, XElement elem)
        {
            Parent = parent;
            Name = elem.Element("name").Value;
            Guid = elem.Element("guid").Value;
            rangeMin = float.Parse(elem.Element("rangemin").Value, EventSystem.ci);
            rangeMax = float.Parse(elem.Element("rangemax").Value, EventSystem.ci);
            rangeSpacing = float.Parse(elem.Element("rangespacing").Value, EventSystem.ci);
            Velocity = float.Parse(elem.Element("velocity").Value, EventSystem.ci);
            Value = 0;
            XElement elem2 = elem.Element("sustainpoint");
            if (elem2 != null)
            {
                sustainPoint = float.Parse(elem2.Element("value").Value, EventSystem.ci);
            }
            else
            {
                sustainPoint = 0.0f;
            }
        }

        public FMOD_RESULT getRange(out float rangemin, out float rangemax)
        {
            rangemin = rangeMin;
            rangemax = rangeMax;
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT setValue(float value)
        {
            Value = value;
            if (value > rangeMax)
            {
                value = rangeMax;
            }
            if (value < rangeMin)
            {
                value = rangeMin;
            }
            // Value keeps the unclamped input for getValue, and only the forwarded value is
            // clamped and normalised; e.g. range 0..200 and value 50 send 0.25.
            Parent.setValue(Name, (value - rangeMin) / (rangeMax - rangeMin), false);
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT getValue(out float value)
        {
            value = Value;
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT setVelocity(float value)
        {
            Velocity = value;
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT getVelocity(out float value)
        {
            value = Velocity;
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT keyOff()
        {
            // Only a parameter with a sustain point can be released; any other reports
            // FMOD_ERR_INVALID_PARAM.
            if (sustainPoint > 0)
            {
                sustained = false;
                return FMOD_RESULT.FMOD_OK;
            }
            return FMOD_RESULT.FMOD_ERR_INVALID_PARAM;
        }

        public FMOD_RESULT start()
        {
            if (Velocity > 0)
            {
                // The start time is kept in milliseconds; the sustain hold applies only when a
                // sustain point exists.
                startTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                sustained = sustainPoint > 0;
            }
            return FMOD_RESULT.FMOD_OK;
        }

        public FMOD_RESULT update()
        {
            if (Velocity > 0)
            {
                long now = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                float t = (now - startTime) / 1000.0f * Velocity;
                // While sustained, once t reaches the sustain point, startTime is moved so that t
                // equals the sustain point again and no value is sent; e.g. sustainPoint 2 and
                // Velocity 1 put startTime 2000 ms before now.
                if ((t >= sustainPoint) && sustained)
                {
                    startTime = now - (long)(sustainPoint * 1000 / Velocity);
                }
                else
                {
                    Parent.setValue(Name, t, true);
                }
            }
            return FMOD_RESULT.FMOD_OK;
        }
    }
}
