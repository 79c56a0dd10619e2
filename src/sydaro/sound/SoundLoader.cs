/*
 * Static helpers that build file paths under /published/sounds and hand them to the SoundManager
 * singleton, fetched anew in each method, to load or unload event (.fev) and bank (.fsb) files,
 * plus getters that return fixed event ID strings for UI sounds and music. Engine sounds load both
 * files from one base name. Effects and VO load their event files through LoadGameEvents but load
 * their banks by file name through separate calls, so the two kinds are loaded and unloaded apart.
 */
using System;


namespace sydaro.sound
{
	public class SoundLoader
	{
		/// <summary>
		/// Loads the engine's event and bank files and returns a Sound for its engine event; for
		/// base name "v8" the files are /published/sounds/engine/v8.fev and v8.fsb and the event ID
		/// is "v8/car/v8/v8_engine".
		/// </summary>
		public static Sound LoadEngine( string baseName )
		{
			SoundManager smgr = SoundManager.GetSoundManager();
			smgr.LoadEvents("/published/sounds/engine/"+baseName+".fev", true);
			smgr.LoadFSB("/published/sounds/engine/"+baseName+".fsb");
			return new Sound( baseName + "/car/" + baseName +"/"+baseName+"_engine");
		}

		/// <summary>
		/// Unloads the same two engine files that LoadEngine loaded for that base name.
		/// </summary>
		public static void UnloadEngine( string baseName )
		{
			SoundManager smgr = SoundManager.GetSoundManager();
			smgr.UnloadEvents("/published/sounds/engine/" + baseName + ".fev");
			smgr.UnloadFSB("/published/sounds/engine/" + baseName + ".fsb");
		}
		
		public static void LoadGameEvents()
		{
			SoundManager smgr = SoundManager.GetSoundManager();
			
			// Effects events load before VO events, and both load before any category volume is
			// set.
			LoadEffectsEvents();
			LoadVOEvents();

			// set default volume to 0.0 at first, so all sounds are silenced while loading
			// ui and menu music will override this
			smgr.SetCategoryVolume("sounds/in_game", 0.0f);

			// Child categories get their own volumes after the parent is zeroed;
			// sounds/vo_cinematic sits outside sounds/in_game.
			smgr.SetCategoryVolume("sounds/in_game/collisions", 0.85f);
			smgr.SetCategoryVolume("sounds/in_game/powerups", 0.5f);
			smgr.SetCategoryVolume("sounds/in_game/tyres", 0.6f);
			smgr.SetCategoryVolume("sounds/in_game/vo", 0.5f);
			smgr.SetCategoryVolume("sounds/vo_cinematic", 0.5f);
		}

		/// <summary>
		/// Unloads only the effects and VO event files; banks loaded through LoadEffectsBank or
		/// LoadVOBank need their own unload calls.
		/// </summary>
		public static void UnloadGameEvents()
		{
			SoundManager smgr = SoundManager.GetSoundManager();
			smgr.UnloadEvents("/published/sounds/effects/effects.fev");
			smgr.UnloadEvents("/published/sounds/vo/vo.fev");
		}

		// Effects
		public static void LoadEffectsEvents()
		{
			SoundManager smgr = SoundManager.GetSoundManager();
			smgr.LoadEvents("/published/sounds/effects/effects.fev", true);
		}

		public static void LoadEffectsBank(string fsb)
		{
			// An empty name skips the load; a null name throws NullReferenceException on Length.
			if( fsb.Length>0)
			{
				SoundManager smgr = SoundManager.GetSoundManager();
				smgr.LoadFSB("/published/sounds/effects/"+fsb);
			}
		}

		public static void UnloadEffectsBank(string fsb)
		{
			if( fsb.Length>0)
			{
				SoundManager smgr = SoundManager.GetSoundManager();
				smgr.UnloadFSB("/published/sounds/effects/" + fsb);
			}
		}

		// VO
		public static void LoadVOEvents()
		{
			SoundManager smgr = SoundManager.GetSoundManager();
			smgr.LoadEvents("/published/sounds/vo/vo.fev", false);
		}
		
		/// <summary>
		/// Same empty-name rule as the effects bank, but under the vo folder.
		/// </summary>
		public static void LoadVOBank(string fsb)
		{
			if( fsb.Length>0)
			{
				SoundManager smgr = SoundManager.GetSoundManager();
				smgr.LoadFSB("/published/sounds/vo/"+fsb);
			}
		}

		public static void UnloadVOBank(string fsb)
		{
			if( fsb.Length>0)
			{
				SoundManager smgr = SoundManager.GetSoundManager();
				smgr.UnloadFSB("/published/sounds/vo/" + fsb);
			}
		}

		// UI
		public static void LoadUIEvents()
		{
			SoundManager smgr = SoundManager.GetSoundManager();
			smgr.LoadEvents("/published/sounds/ui/ui.fev", false);
		}

		// Load Composed Version of Music
		public static void LoadMusicEventsComposed()
		{
			SoundManager smgr = SoundManager.GetSoundManager();
			smgr.LoadEvents("/published/sounds/music/music.fev", false);
		}
		
		// Load Licensed Version of Music
		public static void LoadMusicEventsLicensed()
		{
			SoundManager smgr = SoundManager.GetSoundManager();
			smgr.LoadEvents("/published/sounds/music/music_licensed.fev", false);
		}

		// UI
		public static string GetUISoundSelect()
		{
			return "ui/generic/select";
		}
		public static string GetUISoundBack()
		{
			return "ui/generic/back";
		}
		public static string GetUISoundHome()
		{
			return "ui/generic/home";
		}
		public static string GetUISoundNavigate()
		{
			return "ui/generic/navigate";
		}
		public static string GetUISoundRadial()
		{
			return "ui/generic/radial";
		}
		public static string GetUISoundToggle()
		{
			return "ui/generic/toggle";
		}
		public static string GetUISoundPopup()
		{
			return "ui/generic/popup";
		}
		public static string GetUISoundPopupYes()
		{
			return "ui/generic/popup_yes";
		}
		public static string GetUISoundPopupNo()
		{
			return "ui/generic/popup_no";
		}
		public static string GetUISoundCamera()
		{
			return "ui/generic/camera";
		}							
		public static string GetUISoundLocked()
		{
			return "ui/generic/locked";
		}
		public static string GetUISoundTapToContinue()
		{
			return "ui/generic/tap";
		}
		
		
		/// <summary>
		/// Returns the same ID on every call, despite its name.
		/// </summary>
		public static string GetRandomLicensedMusicID()
		{	
			return "music_licensed/music/licensed";
		}

		public static string GetRandomComposedMusicID()
        {
            string musicEventID = null;
            Random random = new Random();
            // NextDouble is in [0, 1), so the product truncates to 0, 1 or 2; for example 0.5
            // gives 1.5, cast to 1, selecting t2, and the default case takes 2.
            switch ((int)(random.NextDouble() * 3))
            {
                case 0:
                    musicEventID = "music/music/t1";
                    break;
                case 1:
                    musicEventID = "music/music/t2";
                    break;
                default:
                    musicEventID = "music/music/t3";
                    break;
            }

            return musicEventID;
        }

		

	}


}
