using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace FMOD
{
    // The event system and the music channel. Music plays one piece at a time; a piece that cannot start
    // (no audio device) stays queued, silently, until it is stopped or replaced.
    public static class FMOD_System
    {
        /// <summary>
        /// Guards the music fields and the event system's active list. A C# lock is reentrant, so
        /// StartMusic can call StopMusic while already holding it.
        /// </summary>
        public static object musicLockObject = new object();

        static EventSystem eventSystem;
        static SoundEffectInstance music;
        static string currentMusic;
        static string queuedMusic;
        static float musicVolume = 1.0f;
        static bool musicMute;

        public static EventSystem Create()
        {
            eventSystem = new EventSystem();
            return eventSystem;
        }

        public static EventSystem GetEventSystem()
        {
            return eventSystem;
        }

        public static FMOD_RESULT createSound(string name, out FSBFile sound)
        {
            sound = null;
            try
            {
                // Opening and closing the stream only checks that the file exists; the bank itself
                // is never read.
                TitleContainer.OpenStream(name).Dispose();
            }
            catch (Exception)
            {
                return FMOD_RESULT.FMOD_ERR_FILE_NOTFOUND;
            }
            sound = new FSBFile(name);
            return FMOD_RESULT.FMOD_OK;
        }

        public static void StartMusic(string name, bool loop, float volume)
        {
            lock (musicLockObject)
            {
                // StopMusic clears queuedMusic, so the name has to be set after this call.
                StopMusic();
                // Set before loading, so a failed load or Play leaves the piece queued, and
                // Waveform.isPlaying reports it as playing.
                queuedMusic = name;
                musicVolume = MathHelper.Clamp(volume, 0f, 1f);
                try
                {
                    music = tallavo.SYDARO.content.Load<SoundEffect>(name).CreateInstance();
                    music.IsLooped = loop;
                    // Muted music starts at volume 0, while musicVolume keeps the level for
                    // unmuting.
                    music.Volume = musicMute ? 0f : musicVolume;
                    music.Play();
                    currentMusic = name;
                    queuedMusic = null;
                }
                catch (Exception)
                {
                    music = null;
                }
            }
        }

        public static void StopMusic()
        {
            lock (musicLockObject)
            {
                if (music != null)
                {
                    music.Stop();
                    music.Dispose();
                    music = null;
                }
                currentMusic = null;
                queuedMusic = null;
            }
        }

        public static void SetMusicVolume(float volume)
        {
            // The level is stored even while muted, so a later unmute restores it.
            musicVolume = MathHelper.Clamp(volume, 0f, 1f);
            if (music != null && !musicMute)
            {
                music.Volume = musicVolume;
            }
        }

        public static void SetMusicMute(bool mute)
        {
            musicMute = mute;
            if (music != null)
            {
                music.Volume = mute ? 0f : musicVolume;
            }
        }

        public static string GetCurrentMusic()
        {
            return currentMusic;
        }

        public static string GetQueuedMusic()
        {
            return queuedMusic;
        }

        public static bool IsMusicPlaying()
        {
            // Read once into a local, so the null check and the State read see the same instance.
            SoundEffectInstance m = music;
            return m != null && m.State == SoundState.Playing;
        }
    }

    // A sound bank file. The waves of this event system load one by one through the ContentManager,
    // so a bank only has to be there.
    public class FSBFile
    {
        public string Name;

        public FSBFile(string name)
        {
            Name = name;
        }

        public FMOD_RESULT release()
        {
            return FMOD_RESULT.FMOD_OK;
        }
    }
}
