/*
 * Wraps one sound entry of a layer, linking it by name to a SoundDef from the event system and
 * passing playback calls through to it. x and width give its span on the layer's parameter axis,
 * and autopitch, when enabled, turns the parameter value into a pitch. Calls that return an
 * FMOD_RESULT report FMOD_ERR_EVENT_FAILED when no SoundDef with that name was found.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;

namespace FMOD
{
	public class Sound
	{
		public string Name;

		public SoundDef soundDef;
		public int loopMode;
		public int loopCount2;

		public float x;
		public float width;
		public bool autopitchEnabled;
		public float autopitchReference;

		public Sound(EventSystem es, XElement elem, bool isMusic)
		{
			Name = elem.Element("name").Value;
			if (!es.soundDefs.TryGetValue(Name, out soundDef))
			{
				soundDef = null;
			}
			if (soundDef != null)
			{
				// The definition is shared through the event system's dictionary, so the last
				// sound constructed for a name sets the music flag for every sound using it.
				soundDef.setIsMusic(isMusic);
			}
			loopMode = int.Parse(elem.Element("loopmode").Value);
			loopCount2 = int.Parse(elem.Element("loopcount2").Value);
			x = float.Parse(elem.Element("x").Value, EventSystem.ci);
			width =  float.Parse(elem.Element("width").Value, EventSystem.ci);
			if (elem.Element("autopitchenabled") != null)
			{
				autopitchEnabled = (int.Parse(elem.Element("autopitchenabled").Value) == 1);
				if (autopitchEnabled)
				{
					autopitchReference = float.Parse(elem.Element("autopitchreference").Value, EventSystem.ci);
				}
			}
			else
			{
				autopitchEnabled = false;
			}
		}

		public FMOD_RESULT start(float volume, float pitch)
		{
			if (soundDef != null)
			{
				return soundDef.start(loopMode, loopCount2, volume, pitch);
			}
			return FMOD_RESULT.FMOD_ERR_EVENT_FAILED;
		}

		public FMOD_RESULT stop()
		{
			if (soundDef != null)
			{
				return soundDef.stop();
			}
			return FMOD_RESULT.FMOD_ERR_EVENT_FAILED;
		}
		public FMOD_RESULT setVolume(float volume)
		{
			if (soundDef != null)
			{
				return soundDef.setVolume(volume);
			}
			return FMOD_RESULT.FMOD_ERR_EVENT_FAILED;
		}
		public FMOD_RESULT setPitch(float pitch)
		{
			if (soundDef != null)
			{
				return soundDef.setPitch(pitch);
			}
			return FMOD_RESULT.FMOD_ERR_EVENT_FAILED;
		}
		public FMOD_RESULT setAutopitch(float param)
		{
			if (soundDef != null)
			{
				if (autopitchEnabled)
				{
					// Pitch is the base-2 log of param over the reference; e.g. param 2 with
					// reference 1 gives 1, and a param equal to the reference gives 0.
					float pitch = (float)Math.Log(param / autopitchReference, 2);
					return soundDef.setPitch(pitch);
				}
				return FMOD_RESULT.FMOD_OK;
			}
			return FMOD_RESULT.FMOD_ERR_EVENT_FAILED;
		}
        public FMOD_RESULT setMute(bool mute)
        {
            if (soundDef != null)
            {
                return soundDef.setMute(mute);
            }
            return FMOD_RESULT.FMOD_ERR_EVENT_FAILED;
        }
        public bool isPlaying()
		{
			return (soundDef != null) && soundDef.isPlaying();
		}

		public void update3D(AudioEmitter audioEmitter)
        {
            if (soundDef != null)
            {
                soundDef.update3D(audioEmitter, loopMode);
            }
        }
	}
}
