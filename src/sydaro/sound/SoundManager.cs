/*
 * Wraps an FMOD event system in one shared SoundManager that loads and unloads event projects and
 * FSB sound banks, fades category volumes, eases per-sound event parameters, and plays one looping
 * music track with a fade-out slot. OnUpdate drives it each frame: parameter easing runs first and
 * calls the event system update, which is also where the end of the music is detected and the
 * track restarted. Category faders and the music fade-out are advanced after that. Most methods
 * use m_EventSystem, which exists only between Init and Shutdown. Music start and the event system
 * update share a static lock, and the helper class converts vectors between FMOD and bullet by
 * swapping y and z.
 */
using System.Collections.Generic;
using cynovik;
using FMOD;


public static class GlobalMembersSoundManager {
/// <summary>
/// Returns true for any result; callers ignore the return value, so an FMOD error never changes
/// control flow.
/// </summary>
public static bool AssertNoFMODError(FMOD_RESULT result) {
	return true;
}
public static bool NoFMODError(FMOD_RESULT result) {
	return true;
}
/// <summary>
/// A null FMOD vector becomes the zero vector; otherwise y and z swap, so FMOD (1, 2, 3) becomes
/// bullet (1, 3, 2).
/// </summary>
public static bullet.btVector3 FMODToBullet(FMOD_VECTOR v) {
	if (v == null) {
		return new bullet.btVector3(0.0f, 0.0f, 0.0f);
	}
	else {
		return new bullet.btVector3(v.x, v.z, v.y);
	}
}
/// <summary>
/// The zero vector maps to null rather than (0, 0, 0); any other vector fills result, allocating
/// one if needed, with y and z swapped, so bullet (1, 2, 3) becomes FMOD (1, 3, 2).
/// </summary>
public static void BulletToFMOD(bullet.btVector3 v, ref FMOD_VECTOR result) {
	if (v.m_floats0 == 0.0f && v.m_floats1 == 0.0f && v.m_floats2 == 0.0f) {
		result = null;
	}
	else {
		if (result == null) {
			result = new FMOD_VECTOR();
		}
		result.x = v.m_floats0;
		result.y = v.m_floats2;
		result.z = v.m_floats1;
	}
}
}

namespace sydaro
{
	namespace sound
	{

		public class SoundManager {
	private const float RESUME_TIME = 10.0f;


	/// <summary>
	/// Keeps the full path and stream count so that unloadFSB can later be called with the same
	/// arguments used to preload the bank.
	/// </summary>
	private class PreloadedSound {
				public string m_Name;
				public int m_Streams;
				public FSBFile m_Sound;
		public PreloadedSound(string name, int streams, FSBFile sound) {
					m_Name = name;
					m_Streams = streams;
					m_Sound = sound;
				}
	}
	private class FadeUpdater {
				public string m_CategoryPath;
				public float m_FadeSpeed;
				public float m_FadeTarget;
				public EventCategory m_Category;
		/// <summary>
		/// Looks up the category through the singleton at construction, so the event system must
		/// already exist.
		/// </summary>
		public FadeUpdater(string category, float speed, float target) {
					m_CategoryPath = category;
					m_FadeSpeed = speed;
					m_FadeTarget = target;
					EventSystem es = SoundManager.GetSoundManager().GetEventSystem();
					FMOD_RESULT result = es.getCategory(category, out m_Category);
					GlobalMembersSoundManager.NoFMODError(result);
				}
	}

	public static SoundManager GetSoundManager() { return GetSoundManager_ptr; }

	/// <summary>
	/// Built when the type is first used, through the private constructor; GetSoundManager always
	/// returns this one instance.
	/// </summary>
	private static SoundManager GetSoundManager_ptr = new SoundManager();


	private List<SoundManager.PreloadedSound> m_PreloadedSounds = new List<SoundManager.PreloadedSound>();
	private Dictionary<string, EventProject> m_Projects = new Dictionary<string, EventProject>();

	/// <summary>
	/// Volume change per second, indexed by the FadeSpeed enum order: VeryFast is 5.0 and VerySlow
	/// is 0.1. At Medium (1.0), a fade from 1 to 0 takes one second.
	/// </summary>
	private readonly float[] FadeSpeeds = {5.0f, 2.0f, 1.0f, 0.5f, 0.1f};
	private List<FadeUpdater> m_Faders = new List<FadeUpdater>();
	private List<FadeUpdater> m_FadersToDelete = new List<FadeUpdater>();
	/// <summary>
	/// value is the current level, nextValue the target, and speed the change per second, signed
	/// toward the target.
	/// </summary>
	public class InterpolatedParameter {
		public Sound sound;
		public FMOD.EventParameter parameter;
		public string name;
		public float value;
		public float nextValue;
		public float speed;
		public InterpolatedParameter() {}
	};
	public List<InterpolatedParameter> m_InterpolatedParameters = new List<InterpolatedParameter>();
	private List<InterpolatedParameter> toDelete = new List<InterpolatedParameter>();

public enum FadeSpeed {
		VeryFast, Fast, Medium, Slow, VerySlow
	}
	/// <summary>
	/// Separate clock for parameter easing, ticked by each UpdateInterpolatedUserProperties call
	/// rather than taken from OnUpdate's timestep.
	/// </summary>
	private GameTimer updateTimer = new GameTimer();

	public void Dispose() {
		EndCurrentMusicPrompt();
	}

	/// <summary>
	/// Safe to call repeatedly; the master category fetched here is what SetMasterPitch and
	/// GetMasterPitch use.
	/// </summary>
	public void Init() {
		if (m_EventSystem != null) {
			return; // Return if the event system is already created
		}

		m_EventSystem = FMOD_System.Create();
		m_EventSystem.init();

		// Configure EventSystem
		m_EventSystem.getCategory("master", out m_MasterCategory);
	}

	/// <summary>
	/// Releases every event project and preloaded bank but keeps the event system itself alive.
	/// </summary>
	public void Unload() {
		FMOD_RESULT fmodResult;
		foreach (KeyValuePair<string, EventProject> kvp in m_Projects) {
			fmodResult = (kvp.Value).release();
			GlobalMembersSoundManager.AssertNoFMODError(fmodResult);
		}
		m_Projects.Clear();
		foreach (PreloadedSound preload in m_PreloadedSounds) {
			m_EventSystem.unloadFSB(preload.m_Name, preload.m_Streams);
			preload.m_Sound.release();
			preload.m_Sound = null;
		}
		m_PreloadedSounds.Clear();
	}

	public void Reinit() {
		if (m_EventSystem == null) {
			Init();
		}
	}

	public void OnMediaPickerDismissed(bool didStartMusic) {
		if (didStartMusic) {
			m_IsOtherAudioPlaying = true;
		}
	}

	public void OnUpdate(Timestep timestep) {
		// Passing true makes the event system update on every frame, even when no parameter moved.
		UpdateInterpolatedUserProperties(true);
		if (m_EventSystem != null) {
			UpdateFaders(timestep);
		}

	}
	public void Set3DListenerAttributes(FMOD_VECTOR listenerPos, FMOD_VECTOR listenerVel, FMOD_VECTOR listenerDir) {
		Set3DListenerAttributes(listenerPos, listenerVel, listenerDir, null);
	}
	public void Set3DListenerAttributes(FMOD_VECTOR listenerPos, FMOD_VECTOR listenerVel) {
		Set3DListenerAttributes(listenerPos, listenerVel, null, null);
	}
	public void Set3DListenerAttributes(FMOD_VECTOR listenerPos) {
		Set3DListenerAttributes(listenerPos, null, null, null);
	}
	/// <summary>
	/// Sets listener 0; the shorter overloads pass null for the vectors they omit.
	/// </summary>
	public void Set3DListenerAttributes(FMOD_VECTOR listenerPos, FMOD_VECTOR listenerVel, FMOD_VECTOR listenerDir, FMOD_VECTOR listenerUp) {
		m_EventSystem.set3DListenerAttributes(0, listenerPos, listenerVel, listenerDir, listenerUp);
	}

	public bool IsOtherAudioPlaying() {
		return m_IsOtherAudioPlaying;
	}

	public bool Is221Device() {
		return m_Is221Device;
	}

	public void LoadEvents(string path, bool preload) {
		// The last three characters of the path, normally its extension, become fdp under the
		// Content folder: "/a/b.xyz" loads "<resources>Content/a/b.fdp".
		string fullPath = cynovik.Platform.GetPlatform().GetResourcePath() + "Content" + path;
		fullPath = fullPath.Substring(0, fullPath.Length - 3) + "fdp";

		EventProject project = null;

		FMOD_RESULT result = m_EventSystem.load(fullPath, preload, out project);

		// Keyed by the path as passed in; loading the same path twice keeps the first project in
		// the table.
		if (!m_Projects.ContainsKey(path)) {
			m_Projects.Add(path, project);
		}
		GlobalMembersSoundManager.AssertNoFMODError(result);
	}

	public void UnloadEvents(string path) {
		EventProject value;
		// Unknown paths are ignored; otherwise the project is released, unloaded by its full path
		// and forgotten.
		if (m_Projects.TryGetValue(path, out value)) {
			FMOD_RESULT result = value.release();
			GlobalMembersSoundManager.AssertNoFMODError(result);
			string fullPath = cynovik.Platform.GetPlatform().GetResourcePath() + "Content" + path;
			fullPath = fullPath.Substring(0, fullPath.Length - 3) + "fdp";
			m_EventSystem.unload(fullPath);
			m_Projects.Remove(path);
		}
	}

	public void LoadFSB(string path) {
		LoadFSB(path, 0);
	}

	public void LoadFSB(string path, int streams) {
		FSBFile sound = null;
		// Unlike event projects, bank paths get no Content prefix or extension change; a missing
		// file returns without recording anything.
		string fullPath = cynovik.Platform.GetPlatform().GetResourcePath() + path;
		FMOD_RESULT result = FMOD_System.createSound(fullPath, out sound);
		if (result == FMOD_RESULT.FMOD_ERR_FILE_NOTFOUND) {
			return;
		}
		GlobalMembersSoundManager.AssertNoFMODError(result);
		result = m_EventSystem.preloadFSB(fullPath, streams, sound);
		GlobalMembersSoundManager.AssertNoFMODError(result);
		m_PreloadedSounds.Add(new PreloadedSound(fullPath, streams, sound));
	}
	public void UnloadFSB(string path) {
		string fullPath = cynovik.Platform.GetPlatform().GetResourcePath() + path;
		// A not-found result returns early and leaves any matching record in place.
		FMOD_RESULT result = m_EventSystem.unloadFSB(fullPath, 0);
		if (result == FMOD_RESULT.FMOD_ERR_FILE_NOTFOUND) {
			return;
		}
		GlobalMembersSoundManager.AssertNoFMODError(result);
		foreach (PreloadedSound preload in m_PreloadedSounds) {
			if (preload.m_Name == fullPath) {
				preload.m_Sound.release();
				preload.m_Sound = null;
				m_EventSystem.unloadFSB(preload.m_Name, preload.m_Streams);
				// Returning right after Remove ends the foreach before it could see the modified
				// list.
				m_PreloadedSounds.Remove(preload);
				return;
			}
		}
	}

	public void UnloadAllFSBs() {
		while (m_PreloadedSounds.Count > 0) {
			// Strips the resource path from the stored full name, since UnloadFSB adds it again;
			// the loop depends on each call removing the first entry.
			UnloadFSB((m_PreloadedSounds[0]).m_Name.Substring(cynovik.Platform.GetPlatform().GetResourcePath().Length));
		}
	}

	public bool IsFSBLoaded(string path) {
		string fullPath = cynovik.Platform.GetPlatform().GetResourcePath() + path;

		foreach (PreloadedSound preload in m_PreloadedSounds) {
			if (preload.m_Name == fullPath) {
				return true;
			}
		}
		return false;
	}

	public FMOD.Event GetEvent(string name) {
		if (m_EventSystem != null) {
			string eventPath = name;
			FMOD.Event fe = null;
			// An empty name returns null without asking FMOD, and an event mismatch result is not
			// asserted.
			if (name.Length > 0) {
				FMOD_RESULT result = m_EventSystem.getEvent(eventPath, EVENT_MODE.EVENT_DEFAULT, out fe);
				if (result != FMOD_RESULT.FMOD_ERR_EVENT_MISMATCH)
				{
					GlobalMembersSoundManager.AssertNoFMODError(result);
				}
			}
			return fe;
		}
		return null;
	}
	public void EndCurrentMusicPrompt() {
	}

	public EventSystem GetEventSystem() { return m_EventSystem; }

	public void StartCategoryFade(string path, FadeSpeed speed, float target) {
		// When SYDARO.active is set the volume is eased over frames; otherwise it jumps straight
		// to the target. A fader already running for the same category is retargeted rather than
		// duplicated.
		if (tallavo.SYDARO.active) {
			foreach (FadeUpdater it in m_Faders) {
				if (it.m_CategoryPath == path) {
					it.m_FadeSpeed = FadeSpeeds[(int)speed];
					it.m_FadeTarget = target;
					return;
				}
			}
			m_Faders.Add(new FadeUpdater(path, FadeSpeeds[(int)speed], target));
		} else {
			SetCategoryVolume(path, target);
		}
	}

	public void SetCategoryVolume(string path, float volume) {
		EventCategory cat = null;
		FMOD_RESULT result = GetEventSystem().getCategory(path, out cat);
		GlobalMembersSoundManager.NoFMODError(result);
		result = cat.setVolume(volume);
		GlobalMembersSoundManager.NoFMODError(result);
	}

	public void SetCategoryMute(string path, bool mute) {
		if (GetEventSystem() != null) {
			EventCategory cat = null;
			FMOD_RESULT result = GetEventSystem().getCategory(path, out cat);
			GlobalMembersSoundManager.NoFMODError(result);
			if (cat != null) {
				result = cat.setMute(mute);
				GlobalMembersSoundManager.NoFMODError(result);
			}
		}
	}

	public bool IsMusicEnabled() {
		return m_MusicEnabled;
	}

	public bool IsMusicPlaying() {
		return m_Music != null && m_Music.IsPlaying();
	}
	public void StartMusic(string eventID) {
		StartMusic(eventID, false);
	}
	public void StartMusic(string eventID, bool force) {
		// Asking for the event ID already recorded does nothing unless force is set, so repeated
		// calls don't restart the track.
		if (!force && m_MusicEventID == eventID) {
			return;
		}
		lock (musicLockObject) {
			// While music is disabled or m_RestoreUserMusicAfterVideo is set, only the event ID is
			// recorded, so a later forced start can play it.
			if (m_MusicEnabled && !m_RestoreUserMusicAfterVideo) {
				if (m_Music != null) {
					m_Music.Stop();
				}
				m_Music = new Sound(eventID, new bullet.btVector3(), true);
			}
			m_MusicEventID = eventID;
		}
	}

	/// <summary>
	/// The current track moves to the fade-out slot, where UpdateFaders fades it at Medium speed;
	/// clearing the ID and disabling music makes later StartMusic calls only record their ID.
	/// </summary>
	public void StopMusic() {
		m_MusicFadingOut = m_Music;
		m_Music = null;
		m_MusicEnabled = false;
		m_MusicEventID = "";
	}

	public void KillOrResumeMusicIfUserMusic() {
		if (m_EventSystem != null) {
			// Game music is killed while the platform music player is playing; otherwise it is
			// re-enabled and the recorded event restarted, unless SYDARO.externalMusic is set.
			if (cynovik.Platform.GetPlatform().GetMusicPlayerState() == cynovik.MusicPlayerState.MusicPlayerStatePlaying) {
				KillMusic();
			}
			else {
				if (!m_MusicEnabled && !tallavo.SYDARO.externalMusic) {
					m_MusicEnabled = true;
					StartMusic(m_MusicEventID, true);
				}
			}
		}
	}
	public void ForceEnableMusic() {
		m_MusicEnabled = true;
		StartMusic(m_MusicEventID, true);
	}
	public void SetMasterPitch(float pitch) {
		m_MasterCategory.setPitch(pitch);
	}
	public float GetMasterPitch() {
		float pitch = 0.0f;
		m_MasterCategory.getPitch(out pitch);
		return pitch;
	}
	public void InterpolateUserProperty(Sound sound, string name, float value) {
		foreach (InterpolatedParameter it in m_InterpolatedParameters) {
			InterpolatedParameter interp = it;
			if (sound == interp.sound && name == interp.name) {
				interp.nextValue = value;
				// Speed is chosen so the new target is reached in 0.2 seconds: from 0 to 1 gives 5
				// per second, which takes 12 steps of 1/60 s.
				interp.speed = (interp.nextValue - interp.value) / 0.2f;
				return;
			}
		}
		InterpolatedParameter param = new InterpolatedParameter();
		// A new entry is set at once with no ramp; if the sound's event has no such parameter,
		// nothing is recorded.
		sound.GetEvent().getParameter(name, out param.parameter);
		if (param.parameter != null) {
			param.sound = sound;
			param.name = name;
			param.value = value;
			param.nextValue = value;
			param.speed = 0.0f;
			param.parameter.setValue(value);
			m_InterpolatedParameters.Add(param);
		}
	}
	public void StopInterpolateUserProperty(Sound sound) {
		// Matches are gathered first and removed afterwards so m_InterpolatedParameters isn't
		// changed during its own foreach; the parameters keep their last values.
		List<SoundManager.InterpolatedParameter> soundsToDelete = new List<SoundManager.InterpolatedParameter>();
		foreach (InterpolatedParameter it in m_InterpolatedParameters) {
			InterpolatedParameter interp = it;
			if (sound == interp.sound) {
				soundsToDelete.Add(it);
			}
		}
		foreach (InterpolatedParameter it2 in soundsToDelete) {
			m_InterpolatedParameters.Remove(it2);
		}
		soundsToDelete.Clear();
	}
	public void UpdateInterpolatedUserProperties() { UpdateInterpolatedUserProperties(false); }
	public void UpdateInterpolatedUserProperties(bool needsUpdate) {
		updateTimer.Tick();
		float timestepSeconds = updateTimer.GetTimestepSeconds();
		foreach (InterpolatedParameter it in m_InterpolatedParameters) {
			InterpolatedParameter interp = it;
			if (interp.value != interp.nextValue) {
				needsUpdate = true;
				// Moves each value by speed times elapsed seconds and clamps any overshoot: 0.9
				// heading to 1 at speed 5 with 0.05 s gives 1.15, clamped to 1.
				interp.value += interp.speed * timestepSeconds;
				if (interp.speed > 0.0f && interp.value > interp.nextValue) {
					interp.value = interp.nextValue;
				}
				else if (interp.speed < 0.0f && interp.value < interp.nextValue) {
					interp.value = interp.nextValue;
				}
				interp.parameter.setValue(interp.value);
			}
		}
		if (needsUpdate && m_EventSystem != null) {
			bool wasMusicPlaying;
			lock (musicLockObject) {
				wasMusicPlaying = IsMusicPlaying();
				m_EventSystem.update();
			}
			// This is a hack, FMOD doesn't support this :(
			if (wasMusicPlaying && !IsMusicPlaying()) {
				MusicEnded(m_MusicEventID);
			}
		}
	}

	public virtual void Shutdown() {
		if (m_EventSystem != null) {
			// Setting the field to null lets Init or Reinit create a fresh event system later.
			m_EventSystem.release();
			m_EventSystem = null;
		}
	}

	private SoundManager() {
		m_EventSystem = null;
		// Music starts out enabled, so the first StartMusic after Init plays.
		m_MusicEnabled = true;
		m_Music = null;
		m_MusicFadingOut = null;
		m_RestoreUserMusicAfterVideo = false;
		m_Is221Device = false;
	}


	private EventSystem m_EventSystem;
	private bool IsOtherAudioPlayingInternal() {
		return false;
	}

	private bool m_IsOtherAudioPlaying;
	private bool m_Is221Device;
	private EventCategory m_MasterCategory;
	private bool m_MusicEnabled;
	private bool m_RestoreUserMusicAfterVideo;
	private string m_MusicEventID;
	// The current music
	private Sound m_Music;
	// The music currently fading out (stop references to this in OnUpdate when it's done)
	private Sound m_MusicFadingOut;
	private static object musicLockObject = new object();

	// Faders
	private void UpdateFaders(Timestep timestep) {
		FMOD_RESULT result;
		foreach (FadeUpdater fader in m_Faders) {
			// Each fader moves its category's volume toward the target by seconds times speed.
			// When the next step would reach or pass the target, the volume snaps to it and the
			// fader is queued for removal. Removal waits until after the loop so m_Faders isn't
			// changed while it is being iterated.
			float delta = timestep.GetSeconds() * fader.m_FadeSpeed;
			float current = 0.0f;
			result = fader.m_Category.getVolume(out current);
			GlobalMembersSoundManager.NoFMODError(result);
			if (fader.m_FadeTarget < current) {
				if (current - delta < fader.m_FadeTarget) {
					// delta past target, set to target
					result = fader.m_Category.setVolume(fader.m_FadeTarget);
					m_FadersToDelete.Add(fader);
				}
				else {
					result = fader.m_Category.setVolume(current - delta);
				}
			}
			else {
				if (current + delta > fader.m_FadeTarget) {
					// delta past target, set to target
					result = fader.m_Category.setVolume(fader.m_FadeTarget);
					m_FadersToDelete.Add(fader);
				}
				else {
					result = fader.m_Category.setVolume(current + delta);
				}
			}
			GlobalMembersSoundManager.NoFMODError(result);
		}
		foreach (FadeUpdater fader in m_FadersToDelete) {
			m_Faders.Remove(fader);
		}
		m_FadersToDelete.Clear();
		if (m_MusicFadingOut != null) {
			// The fading track drops at Medium speed and is stopped once the next step would go
			// below zero; the reference itself is cleared only by MusicEnded or KillMusic.
			float delta = timestep.GetSeconds() * FadeSpeeds[(int)FadeSpeed.Medium];
			float current = m_MusicFadingOut.GetVolume();
			if (current - delta < 0.0f) {
				// delta past target, kill
				m_MusicFadingOut.Stop();
			} else {
				m_MusicFadingOut.SetVolume(current - delta);
			}
		}
	}
	/// <summary>
	/// If the ended event is the fading track, that slot is dropped. If it is the current music,
	/// the slot is cleared and the same event is started again while music is enabled, which loops
	/// the track.
	/// </summary>
	private void MusicEnded(string eventID) {
		if (m_MusicFadingOut != null && eventID == m_MusicFadingOut.GetEventName()) {
			m_MusicFadingOut = null;
		}
		// restart music if it's still going
		else if (m_Music != null && eventID == m_Music.GetEventName()) {
			m_Music = null;
			if (m_MusicEnabled) {
				StartMusic(eventID, true);
			}
		}
	}
	/// <summary>
	/// Stops both the current and the fading track at once, with no fade, and disables music so
	/// StartMusic only records IDs.
	/// </summary>
	public void KillMusic() {
		m_MusicEnabled = false;
		if (m_Music != null) {
			m_Music.Stop();
			m_Music = null;
		}
		if (m_MusicFadingOut != null) {
			m_MusicFadingOut.Stop();
			m_MusicFadingOut = null;
		}
	}
	public void StartVideo() {
		m_RestoreUserMusicAfterVideo = false;
	}
	public void StopVideo() {
		// Music is killed here only when m_RestoreUserMusicAfterVideo is set, and the flag is
		// cleared afterwards.
		if (m_RestoreUserMusicAfterVideo) {
			KillMusic();
			m_RestoreUserMusicAfterVideo = false;
		}
	}
	public void PlayUserMusic() {
		// Disabling music does not stop the current track; it makes later StartMusic calls only
		// record their event ID.
		m_MusicEnabled = false;
	}
		}
	}
}
