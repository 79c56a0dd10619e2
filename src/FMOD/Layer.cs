/*
 * Plays a layer of sounds laid along one control parameter axis, each sound spanning x to x+width,
 * with envelopes that shape the layer's volume and pitch. setValue, called with a parameter name,
 * first re-evaluates the matching envelopes, then stores the layer's own position and starts,
 * stops or adjusts each sound from it. The volume sent to a sound is the layer volume times the
 * product of the volume envelopes times a crossfade factor for overlapping sounds. Pitch is the
 * layer pitch plus the pitch envelope offsets.
 */
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;
using System.Linq;

namespace FMOD
{
	public class Layer
	{
		public string Name;
		public List<Sound> Sounds = new List<Sound>();
		public List<Envelope> Envelops = new List<Envelope>();
		public float Volume;
		public float Pitch;
		public string Parameter;
		public float ParamValue;
		
		public Layer(EventSystem es, XElement elem, bool isMusic)
		{
			Name = elem.Element("name").Value;
			if (elem.Element("controlparameter") != null)
			{
				Parameter = elem.Element("controlparameter").Value;
			}
			else
			{
				Parameter = "";
			}
			ParamValue = 0;
			IEnumerable<XElement> soundelems = from el in elem.Elements("sound") select el;
			foreach (var soundelem in soundelems)
			{
				Sound Sound = new Sound(es, soundelem, isMusic);
				Sounds.Add(Sound);
			}
			soundelems = from el in elem.Elements("envelope") select el;
			foreach (var soundelem in soundelems)
			{
				Envelope Envelop = new Envelope(soundelem);
				Envelops.Add(Envelop);
			}
		}

		public FMOD_RESULT start(float volume, float pitch)
		{
			Volume = volume;
			Pitch = pitch;
			if (Sounds.Count > 0)
			{
				for (int n = 0; n < Sounds.Count; ++n)
				{
					// Only sounds placed at the start of the axis start here; the others start
					// later in setValue once ParamValue reaches their x.
					if (Sounds[n].x == 0)
					{
						Sounds[n].start(volume * getVolumeEnvelopeResults() * getOverlapVolume(n), pitch + getPitchEnvelopeResults());
					}
				}
			}
			return FMOD_RESULT.FMOD_ERR_EVENT_FAILED;
		}

		public FMOD_RESULT stop()
		{
			foreach (Sound s in Sounds)
			{
				s.stop();
			}
			return FMOD_RESULT.FMOD_OK;
		}

		public FMOD_RESULT setVolume(float volume)
		{
			Volume = volume;
			for (int n = 0; n < Sounds.Count; ++n)
			{
				Sounds[n].setVolume(Volume * getVolumeEnvelopeResults() * getOverlapVolume(n));
			}
			return FMOD_RESULT.FMOD_OK;
		}
		public FMOD_RESULT setPitch(float pitch)
		{
			Pitch = pitch;
			foreach (Sound s in Sounds)
			{
				s.setPitch(pitch + getPitchEnvelopeResults());
			}
			return FMOD_RESULT.FMOD_OK;
		}

		public FMOD_RESULT setMute(bool mute)
		{
			foreach (Sound s in Sounds)
			{
				s.setMute(mute);
			}
			return FMOD_RESULT.FMOD_OK;
		}

		public FMOD_RESULT setValue(string param, float value, bool time)
		{
			bool doVolume = false;
			bool doPitch = false;
			foreach (Envelope e in Envelops)
			{
				if (e.Parameter == param)
				{
					// Called for its side effect: it updates e.Result, which the volume and pitch
					// totals below read.
					e.getResult(value);
					if (e.controlVolume)
					{
						doVolume = true;
					}
					if (e.controlPitch)
					{
						doPitch = true;
					}
				}
			}
			if (param == Parameter)
			{
				ParamValue = value;
			}
			for (int n = 0; n < Sounds.Count; ++n)
			{
				// For time-driven updates, a sound whose span ends before the position is stopped.
				// Otherwise a silent sound whose start has been reached is started, and playing
				// sounds get a new volume or pitch only when a matching envelope drives it or the
				// update is time-driven.
				if (time && ((Sounds[n].x + Sounds[n].width) < ParamValue))
				{
					Sounds[n].stop();
				}
				else if ((Sounds[n].x <= ParamValue) && !Sounds[n].isPlaying())
				{
					Sounds[n].start(Volume * getVolumeEnvelopeResults() * getOverlapVolume(n), Pitch + getPitchEnvelopeResults());
				}
				else if (time || doVolume)
				{
					Sounds[n].setVolume(Volume * getVolumeEnvelopeResults() * getOverlapVolume(n));
				}
				else if (doPitch)
				{
					Sounds[n].setPitch(Pitch + getPitchEnvelopeResults());
				}
			}
			if (param == Parameter)
			{
				for (int n = 0; n < Sounds.Count; ++n)
				{
					Sounds[n].setAutopitch(ParamValue);
				}
			}
			return FMOD_RESULT.FMOD_OK;
		}

		float getVolumeEnvelopeResults()
		{
			float total = 1;
			foreach (Envelope e in Envelops)
			{
				if (e.controlVolume)
				{
					total *= e.Result;
				}
			}
			return total;
		}

		float getPitchEnvelopeResults()
		{
			float total = 0;
			foreach (Envelope e in Envelops)
			{
				if (e.controlPitch)
				{
					// Maps an envelope result of 0..1 to an offset of -4..4, e.g. 0.75 gives 2;
					// several pitch envelopes add up.
					total += e.Result * 8 - 4;
				}
			}
			return total;
		}
		float getOverlapVolume(int n)
		{
			if (Sounds[n].x > ParamValue)
			{
				return 0;
			}
			if ((Sounds[n].x + Sounds[n].width) < ParamValue)
			{
				return 0;
			}
			// Crossfade with the next sound, where volume falls linearly across the overlap; e.g.
			// this sound spans 0..1, the next starts at 0.8, and ParamValue 0.9 gives 1 - 0.1 /
			// 0.2 = 0.5.
			if (n < Sounds.Count - 1 && (Sounds[n+1].x <= ParamValue) && ((Sounds[n+1].x + Sounds[n+1].width) > ParamValue))
			{
				return 1.0f - (ParamValue - Sounds[n+1].x) / (Sounds[n].x + Sounds[n].width - Sounds[n+1].x);
			}
			// Crossfade with the previous sound, where volume rises across the overlap, mirroring
			// the case above.
			if (n > 0 && (Sounds[n-1].x <= ParamValue) && ((Sounds[n-1].x + Sounds[n-1].width) > ParamValue))
			{
				return (ParamValue - Sounds[n].x) / (Sounds[n-1].x + Sounds[n-1].width - Sounds[n].x);
			}
			return 1;
		}

		public bool isPlaying()
		{
			foreach (Sound sound in Sounds)
			{
				if (sound.isPlaying())
				{
					return true;
				}
			}
			return false;
		}

		public void update3D(AudioEmitter audioEmitter)
		{
			foreach (Sound sound in Sounds)
			{
				sound.update3D(audioEmitter);
			}
		}
	}
}
