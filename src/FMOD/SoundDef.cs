/*
 * Holds a sound definition from XML, with randomised volume and pitch settings and a weighted list
 * of waveforms. start rolls a random volume factor and pitch offset, stores them in dv and dp, and
 * starts one waveform chosen by weight. Later setVolume and setPitch calls reapply the stored
 * values, so they keep the last start's randomisation. The other calls fan out to every waveform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace FMOD
{
	public class SoundDef
	{
		public string Name;
		public string Guid;
		public string Type;
		public int SpawntimeMin;
		public int SpawntimeMax;
		public int SpawnMax;
		public int Mode;
		public float Pitch;
		public int PitchRandmethod;
		public float PitchRandomization;
		public float VolumeDb;
		public float VolumeRandomization;
		public float PositionRandomization;
		public int TotalWeight;
		public List<Waveform> waveforms = new List<Waveform>();
		public ContentManager Content;


		/// <summary>
		/// dv is the linear volume factor and dp the pitch offset chosen by the last start; both
		/// stay 0 until start runs.
		/// </summary>
		float dp, dv;
		bool Preload;

		public SoundDef(ContentManager content, XElement elem, bool preload)
		{
			Content = content;
			Name = elem.Element("name").Value;
			Guid = elem.Element("guid").Value;
			Type = elem.Element("type").Value;
			SpawntimeMin = int.Parse(elem.Element("spawntime_min").Value);
			SpawntimeMax = int.Parse(elem.Element("spawntime_max").Value);
			SpawnMax = int.Parse(elem.Element("spawn_max").Value);
			Mode = int.Parse(elem.Element("mode").Value);
			Pitch = float.Parse(elem.Element("pitch").Value, EventSystem.ci);
			PitchRandmethod = int.Parse(elem.Element("pitch_randmethod").Value);
			PitchRandomization = float.Parse(elem.Element("pitch_randomization").Value, EventSystem.ci);
			VolumeDb = float.Parse(elem.Element("volume_db").Value, EventSystem.ci);
			VolumeRandomization = float.Parse(elem.Element("volume_randomization").Value, EventSystem.ci);
			PositionRandomization = float.Parse(elem.Element("position_randomization").Value, EventSystem.ci);
			TotalWeight = 0;
			IEnumerable<XElement> waveformelems = from el in elem.Elements("waveform") select el;
			foreach (var waveformelem in waveformelems)
			{
				var waveform = new Waveform(content, waveformelem);
				// TotalWeight sums the weights for the weighted pick in start.
				TotalWeight += waveform.Weight;
				waveforms.Add(waveform);
			}
			Preload = preload;
		}

		public void unload()
		{
			foreach (var waveform in waveforms)
			{
				waveform.unload();
			}
		}
		public void setIsMusic(bool isMusic)
		{
			foreach (var waveform in waveforms)
			{
				waveform.setIsMusic(isMusic, Preload);
			}
		}
		public FMOD_RESULT start(int loopmode, int loopcount2, float volume, float pitch)
		{
			dv = VolumeDb;
			if (VolumeRandomization != 0)
			{
				// Adds between 0 and VolumeRandomization decibels.
				dv += (float)EventSystem.random.NextDouble() * VolumeRandomization;
			}
			if (dv != 0)
			{
				// Converts decibels to a linear factor, since 1 / 10^(-dv/20) equals 10^(dv/20);
				// e.g. -6 dB gives about 0.5.
				dv = 1.0f / (float)Math.Pow(10, -dv / 20f);
			}
			else
			{
				dv = 1.0f;
			}
			dp = Pitch;
			if (PitchRandomization != 0)
			{
				// Spreads pitch evenly within plus or minus PitchRandomization around Pitch.
				dp += ((float)EventSystem.random.NextDouble() - 0.5f) * 2f * PitchRandomization;
			}
			float v = volume * dv;
			float p = pitch + dp;
			if (waveforms.Count > 1)
			{
				// Weighted pick in which R walks down the list; e.g. weights 1 and 3 pick the
				// first for R 0 and the second for R 1 to 3. With all weights 0, Next returns 0,
				// no waveform qualifies and the call fails.
				int R = EventSystem.random.Next(TotalWeight);
				foreach (Waveform w in waveforms)
				{
					if (R < w.Weight)
					{
						return w.start(loopmode, loopcount2, v, p);
					}
					else
					{
						R -= w.Weight;
					}
				}
				return FMOD_RESULT.FMOD_ERR_EVENT_FAILED;
			}
			else if (waveforms.Count > 0)
			{
				// A single waveform is started whatever its weight.
				return waveforms[0].start(loopmode, loopcount2, v, p);
			}
			else
			{
				return FMOD_RESULT.FMOD_ERR_EVENT_FAILED;
			}
		}

		public FMOD_RESULT stop()
		{
			if (waveforms.Count > 0)
			{
				foreach (Waveform w in waveforms)
				{
					w.stop();
				}
				return FMOD_RESULT.FMOD_OK;
			}
			else
			{
				return FMOD_RESULT.FMOD_ERR_EVENT_FAILED;
			}
		}

		public FMOD_RESULT setVolume(float volume)
		{
			foreach (Waveform w in waveforms)
			{
				// Applied to every waveform, not only the one that start picked, and scaled by the
				// dv of the last start.
				w.setVolume(volume * dv);
			}
			return FMOD_RESULT.FMOD_OK;
		}
        public FMOD_RESULT setMute(bool mute)
        {
            foreach (Waveform w in waveforms)
            {
				w.setMute(mute);
            }
            return FMOD_RESULT.FMOD_OK;
        }
		public FMOD_RESULT setPitch(float pitch)
		{
			foreach (Waveform w in waveforms)
			{
				w.setPitch(pitch + dp);
			}
			return FMOD_RESULT.FMOD_OK;
		}

		public bool isPlaying()
		{
			foreach (Waveform w in waveforms)
			{
				if (w.isPlaying())
				{
					return true;
				}
			}
			return false;
		}

		public void update3D(AudioEmitter audioEmitter, int loopmode)
		{
			foreach (Waveform w in waveforms)
			{
				w.update3D(audioEmitter, loopmode);
			}
		}
	}
}
