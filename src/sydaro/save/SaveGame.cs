/*
 * Persists one serialization database in isolated storage, under a file name chosen by trial mode.
 * Construction tries to load that file and otherwise starts with an empty database. Either way,
 * the autolog event stats and Blaze persistent data are then loaded from the active database. Save
 * first writes those two services back into the database, compacts it, writes the file and marks
 * the options as saved. SaveIfOptionsChanged and Reset both go through Save. After
 * NoAvailablePersistantMemory is called, Save writes nothing.
 */
using System.IO.IsolatedStorage;
using System.IO;

using microedition.m3g;

using cynovik;
using cynovik.componentsold.m3g;
using cynovik.serialization;
using cynovik.componentsold;
using cynovik.debug;
using cynovik.math;
using cynovik.app;
using sydaro.gamedata;

namespace sydaro.save
{
    public class SaveGame
    {
        private static string s_FilepathBin = "sydaro_save24.sb";

        private static string s_FilepathBinTrial = "sydaro_save306.sb";

        public SaveGame()
        {
            // The store handle must be set before Load runs, because Load and Save use it for
            // every file check and open.
            isoFile = IsolatedStorageFile.GetUserStoreForApplication();


            m_Database = null;
            m_CannotSave = false;

            // A successful Load already loads the service data from the file. This branch only
            // feeds the services from a fresh, empty database when the file is missing or invalid.
            if (!Load(GetFilepathBin()))
            {
                SetDatabase(new cynovik.serialization.Database());
                general.http.autolog.Autolog.GetInstance().LoadEventStats(m_Database);
                general.http.blaze.Blaze.GetInstance().LoadPersistentData(m_Database);
            }
        }

        public virtual void Dispose()
        {
        }

        public bool Load()
        {
            return Load(GetFilepathBin());
        }

        /// <summary>
        /// Returns false without touching the current database when the file is absent or fails
        /// IsValid. On success, the parsed root is cloned into a new Database, and that new one
        /// becomes active instead of the one built on the stream.
        /// </summary>
        public bool Load(string filename)
        {
            if (isoFile.FileExists(filename))
            {
                Stream input = isoFile.OpenFile(filename, FileMode.Open);
                cynovik.serialization.Database database = new cynovik.serialization.Database(input);
                // The stream is closed on this early return as well as on the success path.
                if (!database.IsValid())
                {
                    input.Close();
                    return false;
                }

                cynovik.serialization.Database safeDatabase = new cynovik.serialization.Database();
                safeDatabase.GetRoot().Clone(database.GetRoot());
                SetDatabase(safeDatabase);

                if (m_Database != null)
                {
                    general.http.autolog.Autolog.GetInstance().LoadEventStats(m_Database);
                    general.http.blaze.Blaze.GetInstance().LoadPersistentData(m_Database);
                }

                input.Close();

                return true;
            }
            return false;
        }

        public void Save()
        {
            Save(GetFilepathBin());
        }

        /// <summary>
        /// Requires a non-null database. The services write into it before Compact, so their data
        /// is part of what gets saved.
        /// </summary>
        public void Save(string filename)
        {
            if (!m_CannotSave)
            {
                general.http.autolog.Autolog.GetInstance().SaveEventStats(m_Database);
                general.http.blaze.Blaze.GetInstance().SavePersistentData(m_Database);

                m_Database.Compact();

                Stream fileStream;
                // FileMode.Truncate needs an existing file, so a missing file is created instead.
                // In both cases the old contents are replaced.
                if (!isoFile.FileExists(filename))
                {
                    fileStream = isoFile.CreateFile(filename);
                }
                else
                {
                    fileStream = isoFile.OpenFile(filename, FileMode.Truncate);
                }

                m_Database.Save(fileStream);

                fileStream.Close();

                // Once we've saved options, the application should no longer think there are changed 
                // options that need to be saved.
                Application application = Application.GetApplication();
                Options options = application.GetOptions();
                options.OnSaved();
            }
        }

        public void SaveIfOptionsChanged()
        {
            SaveIfOptionsChanged(GetFilepathBin());
        }

        /// <summary>
        /// Writes only when the options report unsaved values. Save then calls OnSaved, which ends
        /// the changed-options state until options change again.
        /// </summary>
        public void SaveIfOptionsChanged(string filename)
        {
            Application application = Application.GetApplication();

            if (application.GetOptions().AreAnyValuesUnsaved())
            {
                Save(filename);
            }
        }

        /// <summary>
        /// Progression reset also erases achievements, event stats and Blaze data. Save runs even
        /// when both flags are false, so the current database is always rewritten.
        /// </summary>
        public void Reset(bool resetProgression, bool resetOptions)
        {
            if (resetProgression)
            {
                cynovik.app.Application application = cynovik.app.Application.GetApplication();
                application.GetProgressionManager().ResetProgression();
                application.GetAchievements().Erase();
                general.http.autolog.Autolog.GetInstance().EraseEventStats();
                general.http.blaze.Blaze.GetInstance().ErasePersistentData();
            }

            if (resetOptions)
            {
                cynovik.app.Application application = cynovik.app.Application.GetApplication();
                application.GetOptions().ResetToDefault();
            }

            Save();
        }

        /// <summary>
        /// Every parameterless Load, Save and SaveIfOptionsChanged call gets its file from here, so
        /// the trial flag decides which file is both read and written.
        /// </summary>
        public static string GetFilepathBin()
        {
            // We want to override what the full version does so trial can't load a full version DB
            if (tallavo.SYDARO.TrialMode)
            {
                return s_FilepathBinTrial;
            }
            else
            {
                return s_FilepathBin;
            }
        }

        public cynovik.serialization.Database GetDatabase()
        {
            return m_Database;
        }

        /// <summary>
        /// Sets a flag that turns every later Save into a no-op. Nothing in this class clears it
        /// again.
        /// </summary>
        public void NoAvailablePersistantMemory()
        {
            m_CannotSave = true;
        }

        public void SetDatabase(cynovik.serialization.Database database)
        {
            m_Database = database;
        }

        private cynovik.serialization.Database m_Database;

        private IsolatedStorageFile isoFile;

        bool m_CannotSave;
    }
}
