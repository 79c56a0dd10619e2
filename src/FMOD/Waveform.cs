/*
 * Plays one audio file either as music through FMOD_System or as an XNA SoundEffect with a single
 * instance, depending on the flag set by setIsMusic. The file name from XML is rewritten into a
 * content asset name before loading. Effects load lazily, or in setIsMusic when preload is set,
 * and the instance is recreated when its looping mode no longer matches the requested one.
 * update3D switches the waveform to positional play and replaces any instance created before it
 * first ran.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace FMOD
{
	public class Waveform
	{
		public string FileName;
		public string SoundbankName;
		public int Weight;

		SoundEffect effect;
		bool isStarted;
		SoundEffectInstance effectInstance;
		ContentManager Content;
		float effectVolume;
		bool isMuted;
		bool is3D;
		bool isMusic;

		public Waveform(ContentManager content, XElement elem)
		{
			Content = content;
			FileName = elem.Element("filename").Value;
			// E.g. "../foo/bar.wav" becomes "sounds/foo/bar": a leading ".." is replaced with
			// "sounds" and a .wav or .aiff extension is dropped, since ContentManager loads by
			// asset name.
			if (FileName.StartsWith(".."))
			{
				FileName = "sounds" + FileName.Substring(2);
			}
			if (FileName.EndsWith(".wav"))
			{
				FileName = FileName.Substring(0, FileName.Length - 4);
			}
			if (FileName.EndsWith(".aiff"))
			{
				FileName = FileName.Substring(0, FileName.Length - 5);
			}
			SoundbankName = elem.Element("soundbankname").Value;
			Weight = int.Parse(elem.Element("weight").Value);
			effect = null;
			effectInstance = null;
			isMuted = false;
			is3D = false;
			isStarted = false;
		}

		public void unload()
		{
			stop();
			// Music waveforms keep their fields. Effect waveforms drop the effect and instance, so
			// the next start reloads them, and leave positional mode.
			if (!isMusic)
			{
				effect = null;
				effectInstance = null;
				is3D = false;
			}
		}
		public void setIsMusic(bool isMusic_, bool preload)
		{
			isMusic = isMusic_;
			if (!isMusic)
			{
				if (effect == null)
				{
					if (preload)
					{
						try
						{
							// Load failures are ignored here; start loads again and reports
							// FMOD_ERR_FILE_NOTFOUND if that fails.
							effect = Content.Load<SoundEffect>(FileName);
						}
						catch
						{
						}
					}
				}
			}
		}

		public FMOD_RESULT start(int loopmode, int loopcount2, float volume, float dp)
		{
			if (isMusic)
			{
				// loopmode 0 means looping, here and for effect instances.
				FMOD_System.StartMusic(FileName, loopmode == 0, volume);
			}
			else
			{
				// A new instance is made when none exists or its IsLooped does not match loopmode;
				// an existing matching instance is reused and played again.
				if ((effect == null) || (effectInstance == null) || (effectInstance.IsLooped != (loopmode == 0)))
				{
					try
					{
						if (effect == null)
						{
							effect = Content.Load<SoundEffect>(FileName);
						}
						effectInstance = effect.CreateInstance();
						effectInstance.IsLooped = (loopmode == 0);
					}
					catch
					{
						return FMOD_RESULT.FMOD_ERR_FILE_NOTFOUND;
					}
				}
				effectInstance.Volume = volume;
				// The pitch is clamped to -1..1, the range SoundEffectInstance.Pitch accepts.
				if (dp < -1f)
				{
					dp = -1f;
				}
				if (dp > 1f)
				{
					dp = 1f;
				}
				effectInstance.Pitch = dp;
				try
				{
					effectInstance.Play();
					isStarted = true;
				}
				catch
				{
					// A failed Play leaves isStarted false, so isPlaying reports false.
					isStarted = false;
				}
			}
			return FMOD_RESULT.FMOD_OK;
		}

		public FMOD_RESULT stop()
		{
			if (isMusic)
			{
				FMOD_System.StopMusic();
			}
			else
			{
				isStarted = false;
				if ((effect != null) && (effectInstance != null))
				{
					effectInstance.Stop();
					return FMOD_RESULT.FMOD_OK;
				}
			}
			return FMOD_RESULT.FMOD_ERR_FILE_NOTFOUND;
		}
		public FMOD_RESULT setVolume(float volume)
		{
			if (isMusic)
			{
				FMOD_System.SetMusicVolume(volume);
			}
			else if ((effect != null) && (effectInstance != null))
			{
				if (volume < 0f) volume = 0f;
				if (volume > 1f) volume = 1f;
				// A one-shot effect set to volume 0 is stopped rather than silenced. A looped one
				// that is muted only stores the volume in effectVolume, so that unmuting restores
				// it.
				if ((volume == 0f) && !effectInstance.IsLooped)
				{
					effectInstance.Stop();
				}
				else if (effectInstance.IsLooped)
				{
					if(isMuted)
						effectVolume = volume;
					else
						effectInstance.Volume = volume;
				}
				else
				{
					effectInstance.Volume = volume;
				}
				return FMOD_RESULT.FMOD_OK;
			}
			return FMOD_RESULT.FMOD_ERR_FILE_NOTFOUND;
		}
		public FMOD_RESULT setPitch(float pitch)
		{
			if (effectInstance != null)
			{
				if (pitch < -1f) pitch = -1f;
				if (pitch > 1f) pitch = 1f;
				effectInstance.Pitch = pitch;
				return FMOD_RESULT.FMOD_OK;
			}
			return FMOD_RESULT.FMOD_ERR_FILE_NOTFOUND;
		}
		public FMOD_RESULT setMute(bool mute)
		{
            if (isMusic)
            {
                FMOD_System.SetMusicMute(mute);
            }
            else if ((effect != null) && (effectInstance != null))
            {
                // Muting stops a one-shot effect outright, while a looped one is silenced and its
                // volume saved in effectVolume; unmuting restores that volume only if the waveform
                // was muted.
                if (mute && !effectInstance.IsLooped)
                {
                    effectInstance.Stop();
                }
                else if (mute && effectInstance.IsLooped)
                {
					isMuted = true;
					effectVolume = effectInstance.Volume;
                    effectInstance.Volume = 0;
                }
                else if (isMuted)
				{
					isMuted = false;
					effectInstance.Volume = effectVolume;
				}
                return FMOD_RESULT.FMOD_OK;
            }
            return FMOD_RESULT.FMOD_ERR_FILE_NOTFOUND;
		}
		public bool isPlaying()
		{
			if (isMusic)
			{
				// A music waveform counts as playing when its file is the current track and music
				// is playing, or when its file is queued.
				if (FMOD_System.GetCurrentMusic() == FileName)
				{
					return FMOD_System.IsMusicPlaying();
				}
				else if (FMOD_System.GetQueuedMusic() == FileName)
				{
					return true;
				}
				return false;
			}
			else
			{
				if (!isStarted)
				{
					return false;
				}
				return (effect != null) && (effectInstance != null) && (effectInstance.State == SoundState.Playing);
			}
		}
        public void update3D(AudioEmitter audioEmitter, int loopmode)
        {
            if (!isMusic)
            {
                // The first update3D stops and drops an instance made for non-positional play, so
                // that a new instance gets the 3D settings.
                if (!is3D && (effect != null) && (effectInstance != null))
                {
                    effectInstance.Stop();
                    effectInstance = null;
                }
                is3D = true;
                if ((effect == null) || (effectInstance == null) || (effectInstance.IsLooped != (loopmode == 0)))
                {
                    try
                    {
                        if (effect == null)
                        {
                            effect = Content.Load<SoundEffect>(FileName);
                        }
                        effectInstance = effect.CreateInstance();
                        effectInstance.IsLooped = (loopmode == 0);
                        effectInstance.Apply3D(FMOD_System.GetEventSystem().audioListener, audioEmitter);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // An existing instance with the right looping mode is only repositioned
                    // against the event system's listener; update3D never starts playback itself.
                    effectInstance.Apply3D(FMOD_System.GetEventSystem().audioListener, audioEmitter);
                }
            }
        }
    }
}
