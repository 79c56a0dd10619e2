/*
 * Holds typed game settings whose values live in the root object of the save game database, each
 * under its own database key. Every read goes back to the database and passes the option's default
 * as the fallback, and a write happens only when the new value differs, which marks that option as
 * unsaved. Options builds one instance of each setting and, if the locale reads zero, seeds it
 * from the device language. It then lists the settings so that reset, the unsaved check and the
 * saved acknowledgement can run across all of them together.
 */
using System.Collections.Generic;
using cynovik.serialization;
using cynovik.app;
using sydaro.debug;
using sydaro.ui;

namespace sydaro.gamedata
{
    /*
	* Base class for an option stored in the save game database.
	*/
    public class Option
    {
        protected Option(string databaseID, string menuItemName)
        {
            m_DatabaseID = databaseID;
            m_MenuItemName = menuItemName;
            m_ValueUnsaved = false;
        }

        /// <summary>
        /// Subclasses override this to write their stored default, and the base version does
        /// nothing.
        /// </summary>
        public virtual void ResetToDefault() { }
        public virtual void AddToDebugMenu(string menuName) {}

        public string GetDatabaseID() {return m_DatabaseID;}
        public string GetMenuItemName() {return m_MenuItemName;}
        public bool IsValueUnsaved() { return m_ValueUnsaved; }
        /// <summary>
        /// Only clears the flag and writes nothing to the database itself.
        /// </summary>
        public void OnSaved() { m_ValueUnsaved = false; }

        protected void OnValueChanged() { m_ValueUnsaved = true; }

        private string m_DatabaseID;
        private string m_MenuItemName;
        private bool m_ValueUnsaved;
    };

    public class FloatOption : Option
    {
        public FloatOption(string databaseID, string menuItemName, float minValue, float maxValue, float defaultValue) 
            : base (databaseID, menuItemName)
        {
            m_MinValue = minValue;
            m_MaxValue = maxValue;
            m_DefaultValue = defaultValue;
        }

        /// <summary>
        /// Nothing is cached here: each call fetches the save game database root and passes
        /// m_DefaultValue as the fallback argument to Get.
        /// </summary>
        public float GetValue()
        {
            Database db = cynovik.app.Application.GetApplication().GetSaveGame().GetDatabase();
            Object root = db.GetRoot();
            return root.Get(GetDatabaseID(), m_DefaultValue);
        }

        public void SetValue(float value)
        {
            // Skipping an equal value keeps the unsaved flag down when nothing changed. The test
            // is exact float equality, so setting 0.75f again is skipped, but a value that differs
            // in the last bit is written.
            if (value == GetValue())
            {
                return;
            }

            Database db = cynovik.app.Application.GetApplication().GetSaveGame().GetDatabase();
            Object root = db.GetRoot();
            root.Set(GetDatabaseID(), value);
            OnValueChanged();
        }

        public override void ResetToDefault()
        {
            // Going through SetValue means that resetting an option which already holds its
            // default leaves it unmarked.
            SetValue(m_DefaultValue);
        }

        public override void AddToDebugMenu(string menuName)
        {
        }

        private float m_MinValue;
        private float m_MaxValue;
        private float m_DefaultValue;
    };

    public class IntOption : Option
    {
        public IntOption(string databaseID, string menuItemName, int minValue, int maxValue, int defaultValue) 
            : base (databaseID, menuItemName)
        {
            m_MinValue = minValue;
            m_MaxValue = maxValue;
            m_DefaultValue = defaultValue;
        }

        public int GetValue()
        {
            Database db = cynovik.app.Application.GetApplication().GetSaveGame().GetDatabase();
            Object root = db.GetRoot();
            return root.Get(GetDatabaseID(), m_DefaultValue);
        }

        public void SetValue(int value)
        {
            if(value == GetValue())
            {
                return;
            }

            Database db = cynovik.app.Application.GetApplication().GetSaveGame().GetDatabase();
            Object root = db.GetRoot();
            root.Set(GetDatabaseID(), value);
            OnValueChanged();
        }

        public override void ResetToDefault()
        {
            SetValue(m_DefaultValue);
        }

        public override void AddToDebugMenu(string menuName)
        {
        }

        private int m_MinValue;
        private int m_MaxValue;
        private int m_DefaultValue;
    };

    public class BoolOption : Option
    {
        public BoolOption(string databaseID, string menuItemName, bool defaultValue) 
            : base (databaseID, menuItemName)
        {
            m_DefaultValue = defaultValue;
        }

        public bool GetValue()
        {
            Database db = cynovik.app.Application.GetApplication().GetSaveGame().GetDatabase();
            Object root = db.GetRoot();
            return root.Get(GetDatabaseID(), m_DefaultValue);
        }

        public void SetValue(bool value)
        {
            if (value == GetValue())
            {
                return;
            }

            Database db = cynovik.app.Application.GetApplication().GetSaveGame().GetDatabase();
            Object root = db.GetRoot();
            root.Set(GetDatabaseID(), value);
            OnValueChanged();
        }

        public override void ResetToDefault()
        {
            SetValue(m_DefaultValue);
        }
        public override void AddToDebugMenu(string menuName)
        {
        }

        private bool m_DefaultValue;
    };

    public class Options
    {
        public Options()
        {
            // Default these to false
            playTutorial = false;
            // These two flags are plain fields rather than Option instances, so they are not
            // stored in the database and not touched by the bulk methods below.
            firstPlayFlow = false;

            // Zero is treated here as not yet chosen, and it is also locale's default, so a fresh
            // save gets the device language. This runs in the constructor, so the save game
            // database must already be reachable when Options is built, and the write leaves
            // locale marked unsaved.
            if (locale.GetValue() == 0)
            {
                locale.SetValue((int) LocaleUtilities.GetDeviceLanguage(LocaleUtilities.Locale.LOCALE_ENGLISH));
            }

            // This must come after the seeding above so that on a first run it sees the device
            // language rather than zero.
            general.http.autolog.Autolog.SetLocale(LocaleUtilities.GetAutologLocaleCode((LocaleUtilities.Locale) locale.GetValue()));


            // Only options added here take part in reset, the unsaved check and OnSaved, so a new
            // option field must also be added to this list.
            m_Options.Add(masterVolume);
            m_Options.Add(musicVolume);
            m_Options.Add(soundVolume);
            m_Options.Add(autoAccelerate);
            m_Options.Add(useKPH);
            m_Options.Add(horizonTilt);
            m_Options.Add(tiltSensitivity);
            m_Options.Add(cameraMode);
            m_Options.Add(locale);

        }

        /// <summary>
        /// Each option's own override decides what is added to the menu.
        /// </summary>
        public void AddToDebugMenu(string name)
        {
            foreach(Option option in m_Options)
            {
                option.AddToDebugMenu(name);
            }
        }

        public void ResetToDefault()
        {
            foreach (Option option in m_Options)
            {
                option.ResetToDefault();
            }
        }

        /// <summary>
        /// Returns at the first option with the flag set, and gives false when none is set.
        /// </summary>
        public bool AreAnyValuesUnsaved()
        {
            foreach (Option option in m_Options)
            {
                if (option.IsValueUnsaved())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clearing every listed flag makes the next AreAnyValuesUnsaved report only changes made
        /// after this call.
        /// </summary>
        public void OnSaved()
        {
            foreach (Option option in m_Options)
            {
                option.OnSaved();
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so these objects already exist when
        /// it reads locale. The arguments are key, menu path, min, max and default, so music starts
        /// at 0.75.
        /// </summary>
        public FloatOption masterVolume = new FloatOption("MasterVolume", "Volume/Master", 0.0f, 1.0f, 1.0f);
        public FloatOption musicVolume = new FloatOption("MusicVolume", "Volume/Music", 0.0f, 1.0f, 0.75f);
        public FloatOption soundVolume = new FloatOption("SoundVolume", "Volume/Sound", 0.0f, 1.0f, 1.0f);
        public BoolOption autoAccelerate = new BoolOption("AutoAccelerate", "Auto Accelerate", true);
        public BoolOption useKPH = new BoolOption("UseKPH", "Use KPH", false);
        public BoolOption horizonTilt = new BoolOption("HorizonTilt", "Tilt/Horizon Tilt", true);
        /// <summary>
        /// The range and default come from Tweaks when Options is constructed.
        /// </summary>
        public FloatOption tiltSensitivity = new FloatOption("TiltSensitivity", "Tilt/Steering Sensitivity", 
            Tweaks.GetMinTiltSensitivity(), Tweaks.GetMaxTiltSensitivity(), Tweaks.GetDefaultTiltSensitivity());
        public IntOption cameraMode = new IntOption("CameraMode", "Camera Mode", 0, 0, 2);
        /// <summary>
        /// The locale is stored as an int cast from LocaleUtilities.Locale.
        /// </summary>
        public IntOption locale = new IntOption("Locale", "Locale", 0, 5, 0);
        
        public bool playTutorial;
        public bool firstPlayFlow;

        private List<Option> m_Options = new List<Option>();
    }
}
