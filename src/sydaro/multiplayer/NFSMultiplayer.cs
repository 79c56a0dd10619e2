using System.Linq;
using System.Text;
using cynovik;
using cynovik.app;
using multiplayer;
using sydaro.ui;

namespace sydaro.multiplayer
{
    /// <summary>
    /// Class that handles the syncrhonisation process
    /// for a multiplayer game of NFS
    /// 
    /// This includes sending innitial data about player names and number of laps
    /// to the opponent, handling ready up status and finally the race progress
    /// after a traditional NFS sync.
    /// 
    /// There within also exists the state of a game of NFS.
    /// As per the chart.
    /// - Lobby (Searching for player, or informing player about status)
    /// - Loading (Loading the game)
    /// - Pregame (Players each game until they are ready_
    /// - Ready (Both players ready and waiting for pregames to finish)
    /// - InGame (Game happening with updated opponent status)
    /// - PostGame (Killing conection logic and sending opponent the winner)
    /// - Lobby (Back to lobby and start the game from the beginning)
    ///
    /// \ingroup multiplayer
    /// </summary>
    public class NFSMultiplayer
    {
        /// <summary>
        /// Innitialises an instance of NFSMultiplayer
        /// </summary>
        private NFSMultiplayer()
        {
            // Only Create builds instances. Every helper starts null and is created as the state
            // machine advances.
            m_Data = null;
            m_SessionHelper = null;
            m_PostRaceHelper = null;
            m_ReadyHelper = null;
            m_SynchroniseHelper = null;
            m_InGameHelper = null;

            m_State = NFSState.NFSState.NONE;
            m_HasResults = false;
            // Text ID of the disconnect message. ShutdownOnApplicationSuspended switches it to the
            // own-disconnect variant.
            m_DisconnectedFormat = "MULTI_DISCONNECTED";
        }

        /// <summary>
        /// If the conection manager is idle, then it will create an instance of NFSMultiplayer and set it to the application
        /// </summary>
        /// <returns>The newly created NFSMultiplayer instance or null is one already exists in the application</returns>
        public static NFSMultiplayer Create()
        {
            // Returns null while the connection manager is not idle.
            if (!ConnectionManager.GetConnectionManager().IsIdle())
            {
                return null;
            }

            NFSMultiplayer instance = new NFSMultiplayer();
            Application.GetApplication().SetNFSMultiplayer(instance);
            return instance;
        }

        /// <summary>
        /// Shuts down the conection manager by setting the state to NONE
        /// </summary>
        public virtual void Dispose()
        {
            // Goes through SetState so the NONE teardown runs. When already NONE, SetState returns
            // early and nothing is shut down.
            SetState(NFSState.NFSState.NONE);
        }

        /// <summary>
        /// Innitialises the conection manager with the connection type.
        /// This allows the ConnectionManager to test if this connection type is available to be used
        /// </summary>
        public static void SetAvailableConnectionType()
        {
            ConnectionManager connectionManager = ConnectionManager.GetConnectionManager();
            
            // Probing happens only while idle, so the connection type never changes mid-session.
            if (connectionManager.GetManagerState() != ConnectionManager.ManagerState.IDLE)
            {
                return;
            }
            //
            // Start by testing the wifi connection
            //
            connectionManager.SetConnectionType(ConnectionManager.ConnectionType.CONNECT_WIFI);
            // The order is the preference, wifi before bluetooth. The last type set stays on the
            // manager.
            if (connectionManager.TestConnectionType() == true)
            {
                return;
            }
            //
            // If that is not possible, test the bluetooth connection
            //
            connectionManager.SetConnectionType(ConnectionManager.ConnectionType.CONNECT_BLUETOOTH);
            if (connectionManager.TestConnectionType() == true)
            {
                return;
            }
            //
            // Neither is available, set the connection type to none
            //
            connectionManager.SetConnectionType(ConnectionManager.ConnectionType.CONNECT_NONE);
        }

        /// <summary>
        /// Getter for the session data information
        /// </summary>
        /// <returns>A NFSSessionData class that contains all the session information</returns>
        public NFSSessionData GetData()
        {
            return m_Data;
        }

        /// <summary>
        /// Stores all the session information in a class
        /// </summary>
        /// <param name="data">The NFSSessionData class with all the session information</param>
        public void SetData(NFSSessionData data)
        {
            m_Data = data;
        }

        /// <summary>
        /// Getter for the oppenent conection status or helper
        /// </summary>
        /// <returns>The session helper class with the status of the opponent conection</returns>
        public SessionHelper GetSessionHelper()
        {
            return m_SessionHelper;
        }

        /// <summary>
        /// Getter for the PostRaceHelper for the error-less post race process
        /// </summary>
        /// <returns>The post race helper class used by NFS to check the post race progress</returns>
        public PostRaceHelper GetPostRaceHelper()
        {
            return m_PostRaceHelper;
        }

        /// <summary>
        /// Starts the synchronisation process with the delegates given as callback methods.
        /// </summary>
        /// <param name="onSuccess">Callback delegate to indicate the process succeeded</param>
        /// <param name="onFailed">Callback delegate to indicate the process failed</param>
        /// <returns>True if the synchronisation process starts, false if one is already in progress</returns>
        public bool Synchronise(SynchroniseCallback onSuccess, SynchroniseCallback onFailed)
        {
            // A running helper is left as it is and the new callbacks are not registered. A
            // finished one is replaced.
            if (m_SynchroniseHelper != null && m_SynchroniseHelper.InProgress())
            {
                return false;
            }

            m_SynchroniseHelper = new SynchroniseHelper(onSuccess, onFailed);
            return true;
        }

        /// <summary>
        /// Stops the synchronisation process
        /// </summary>
        public void SynchroniseStop()
        {
            if (m_SynchroniseHelper != null && m_SynchroniseHelper.InProgress())
            {
                m_SynchroniseHelper.Stop();
            }
        }

        /// <summary>
        /// Updates the synchronisation process to send data back and forth
        /// </summary>
        /// <param name="timestep">Holds the time passed since the last game loop occured</param>
        public void SynchroniseUpdate(Timestep timestep)
        {
            if (m_SynchroniseHelper != null && m_SynchroniseHelper.InProgress())
            {
                m_SynchroniseHelper.Update(timestep);
            }
        }

        /// <summary>
        /// Sets up the ready up process so that each player can start a game of NFS.
        /// Given delegate method allows help to know when its safe to begin the game
        /// </summary>
        /// <param name="onReadyStateChanged">Callback function which is used to check the current status of game readyness</param>
        /// <param name="countDownTimerMillis">Time in milliseconds until the game starts</param>
        /// <returns>True if the ready up process succesfully begins, false if already started</returns>
        public bool ReadyUp(ReadyStateCallback onReadyStateChanged, int countDownTimerMillis)
        {
            // A running helper keeps its callback and countdown, and these arguments are ignored.
            if (m_ReadyHelper != null && m_ReadyHelper.InProgress())
            {
                return false;
            }

            m_ReadyHelper = new ReadyHelper(onReadyStateChanged, countDownTimerMillis);
            return true;
        }

        /// <summary>
        /// Stops the ready state process
        /// </summary>
        public void UnreadyUp()
        {
            if (m_ReadyHelper != null)
            {
                m_ReadyHelper.Unready();
            }
        }

        /// <summary>
        /// Stops the ready helper storage left in the application
        /// </summary>
        public void ReadyFinished()
        {
            // Drops the helper without calling Unready, so ReadyUp can start a fresh one.
            if (m_ReadyHelper != null)
            {
                m_ReadyHelper = null;
            }
        }

        /// <summary>
        /// Updates the ingame helper
        /// </summary>
        /// <param name="timestep">Holds the time passed since the last game loop occured</param>
        public void OnUpdate(Timestep timestep)
        {
            // Network updates go out only in INGAME. m_InGameHelper exists from INGAME until
            // POSTGAME.
            if (m_State == NFSState.NFSState.INGAME && m_InGameHelper != null)
            {
                m_InGameHelper.Update(timestep);
            }
        }

        /// <summary>
        /// Getter for the current state of the multiplayer game
        /// </summary>
        /// <returns>Current NFS multiplayer state</returns>
        public NFSState.NFSState GetState()
        {
            return m_State;
        }
        
        /// <summary>
        /// Setter for the multiplayer state of NFS.
        /// Handles the progression down the states of the mutliplayer state machine
        /// </summary>
        /// <param name="newState">The new state of the multiplayer game</param>
        /// <returns>True if state change succeeded, false otherwise.</returns>
        public bool SetState(NFSState.NFSState newState)
        {
            // Return if games staet doesn't need to change
            if (m_State == newState)
            {
                return false;
            }

            // Allowed transitions: LOBBY from NONE or LOADOUT, LOADING from LOBBY, PREGAME from
            // LOADING or RESTART, INGAME from PREGAME, POSTGAME from INGAME, and RESTART or
            // LOADOUT from POSTGAME. Any other request leaves the state unchanged and returns
            // false.
            switch (newState)
            {
                case NFSState.NFSState.NONE:
                    {
                        m_State = NFSState.NFSState.NONE;
                        m_HasResults = false;
                        // Callbacks are cleared before the shutdown, so the Pause handlers
                        // installed for INGAME are no longer registered when the connection
                        // closes.
                        SetSessionHelperToRecord();
                        ConnectionManager.GetConnectionManager().Shutdown();
                        return true;
                    }
                case NFSState.NFSState.LOBBY: // Can only go to lobby if currently idle or in the loadout
                    {
                        if (m_State == NFSState.NFSState.NONE || m_State == NFSState.NFSState.LOADOUT)
                        {
                            m_State = NFSState.NFSState.LOBBY;
                            return true;
                        }
                        break;
                    }
                case NFSState.NFSState.LOADING: // Can only go to loading if currently in the lobby
                    {
                        if (m_State == NFSState.NFSState.LOBBY)
                        {
                            m_State = NFSState.NFSState.LOADING;
                            SetSessionHelperToRecord();
                            return true;
                        }
                        break;
                    }
                case NFSState.NFSState.PREGAME: // Can only go to pregame if currently loading, or on restart
                    {
                        if (m_State == NFSState.NFSState.LOADING || m_State == NFSState.NFSState.RESTART)
                        {
                            m_State = NFSState.NFSState.PREGAME;
                            // Reset on every entry, so the flag applies to each race on its own.
                            m_HasTriedPregame = false;

                            // Runs after the state change, because Pause pushes the dialog only in
                            // PREGAME or INGAME.
                            Pause();
                            return true;
                        }
                        break;
                    }
                case NFSState.NFSState.INGAME: // Can only go to ingame if the pregame is currently active
                    {
                        if (m_State == NFSState.NFSState.PREGAME) 
                        {
                            m_State = NFSState.NFSState.INGAME;
                            m_HasTriedPregame = false;
                            // Built from m_Data, which must be set before entering INGAME.
                            m_InGameHelper = new InGameHelper(m_Data);

                            // From here, a disconnect, a sync failure, peer loss or an error
                            // pushes the pause dialog.
                            SetSessionHelperToPause();
                            return true;
                        }
                        break;
                    }
                case NFSState.NFSState.POSTGAME: // Can only got to postgame if currently ingame
                    {
                        if (m_State == NFSState.NFSState.INGAME)
                        {
                            m_State = NFSState.NFSState.POSTGAME;
                            // Finish runs before EndSynchronised, so the last car and host updates
                            // are prepared while still synchronised.
                            m_InGameHelper.Finish();
                            m_InGameHelper = null;

                            ConnectionManager.GetConnectionManager().EndSynchronised();

                            m_PostRaceHelper = new PostRaceHelper();
                            return true;
                        }
                        break;
                    }
                case NFSState.NFSState.RESTART: // Can only restart if currently in the postgame
                    {
                        if (m_State == NFSState.NFSState.POSTGAME)
                        {
                            m_State = NFSState.NFSState.RESTART;

                            SetSessionHelperToRecord();
                            // RESTART keeps both monitors. LOADOUT below clears them.
                            m_PostRaceHelper = null;
                            m_HasResults = false;

                            return true;
                        }
                        break;
                    }
                case NFSState.NFSState.LOADOUT: // Can only go back to loadout if currently in the postgame
                    {
                        if (m_State == NFSState.NFSState.POSTGAME)
                        {
                            m_State = NFSState.NFSState.LOADOUT;
                            SetSessionHelperToRecord();

                            m_PostRaceHelper = null;
                            m_HasResults = false;
                            m_Data.ClearHostMonitor();
                            m_Data.ClearPlayerMonitor();

                            return true;
                        }
                        break;
                    }
            }

            return false;
        }

        /// <summary>
        /// Sets the result
        /// </summary>
        /// <param name="result">HostResult class that is used to send information to a new instance of host</param>
        public void SendResult(HostResult result)
        {
            // The ints are cast directly, so they must be valid EventResultType values. Each
            // side's result goes to that side's opponent data.
            m_Data.GetHostOpponentData().AddResult((event_.EventResultType.EventResultType)result.hostResult);
            m_Data.GetClientOpponentData().AddResult((event_.EventResultType.EventResultType)result.clientResult);
            m_HasResults = true;
        }

        /// <summary>
        /// Setter for the race results
        /// </summary>
        public void OnResultsReceived()
        {
            m_HasResults = true;
        }

        /// <summary>
        /// Getter for the status of the race results
        /// </summary>
        /// <returns>HasResults member variable</returns>
        public bool HasResults()
        {
            return m_HasResults;
        }

        /// <summary>
        /// If the state of multiplayer is PREGAME or INGAME, pushes the multiplayer pause dialog to the application
        /// </summary>
        public void Pause()
        {
            // Outside PREGAME and INGAME, callbacks that reach here push no dialog.
            if (m_State == NFSState.NFSState.PREGAME || m_State == NFSState.NFSState.INGAME)
            {
                Application.GetApplication().GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateLayoutLayer((int)Screen.SCREEN_MULTI_PAUSE));
            }
        }

        /// <summary>
        /// Setter for the session helper in the pause state
        /// </summary>
        public void SetSessionHelperToPause()
        {
            if (m_SessionHelper == null)
            {
                // Created on the first INGAME entry and reused for later races.
                m_SessionHelper = new SessionHelper();
            }

            // Cleared first so only these four handlers remain from earlier registrations.
            m_SessionHelper.ClearCallbacks();
            m_SessionHelper.SetDisconnectedCallback(Pause);
            m_SessionHelper.SetSyncFailedCallback(Pause);
            m_SessionHelper.SetPeerLostCallback(Pause);
            m_SessionHelper.SetErrorCallback(Pause);
        }

        /// <summary>
        /// Setter for the session helper in the record state
        /// </summary>
        public void SetSessionHelperToRecord()
        {
            // Does nothing until the first INGAME entry has created the helper.
            if (m_SessionHelper != null)
            {
                m_SessionHelper.ClearCallbacks();
            }
        }

        /// <summary>
        /// Getter for the opponent name
        /// </summary>
        /// <returns>The opponents name currently in the session data</returns>
        public string GetOpponentName()
        {
            string name = cynovik.TextManager.GetInstance().GetString("MULTI_PLAYER");

            // Only the first opponent is named. With none, the localised generic player text is
            // used.
            if (m_Data.GetOpponents().Count > 0)
            {
                name = m_Data.GetOpponents()[0].GetName();
            }

            return name;
        }

        /// <summary>
        /// Shuts down the multiplayer aspects of NFS due to the application loosing focus.
        /// </summary>
        public void ShutdownOnApplicationSuspended()
        {
            // Set before the helper is marked disconnected, so anything reading the format
            // afterwards gets the own-disconnect text.
            m_DisconnectedFormat = "MULTI_YOU_DISCONNECTED";
            ConnectionManager.GetConnectionManager().Shutdown();
            ConnectionManager.GetConnectionManager().FlushOutgoingEvents();
            
            if (m_SessionHelper != null)
            {
                m_SessionHelper.SetDisconnected();
            }
        }

        /// <summary>
        /// Pauses the conection manager and tries to stop the game synchronisation process
        /// </summary>
        public void PauseMultiplayer()
        {
            // Leaves m_State unchanged.
            ConnectionManager.GetConnectionManager().FailSynchronisation();
            ConnectionManager.GetConnectionManager().FlushOutgoingEvents();
        }

        /// <summary>
        /// Checks whether the conection manager is in use
        /// </summary>
        /// <returns>True if the conection manager is not idle</returns>
        public bool IsConnected()
        {
            // Reflects the connection manager, not m_State.
            return !ConnectionManager.GetConnectionManager().IsIdle();
        }

        /// <summary>
        /// Getter for m_HasTriedPregame
        /// </summary>
        /// <returns>m_HasTriedPregame</returns>
        public bool HasPregameBeedTried()
        {
            return m_HasTriedPregame;
        }

        /// <summary>
        /// Setter for m_HasTriedPregame
        /// </summary>
        public void SetPregameTried()
        {
            m_HasTriedPregame = true;
        }

        /// <summary>
        /// Getter for the disconnected format
        /// </summary>
        /// <returns>m_DisconnectedFormat</returns>
        public string GetDisconnectedFormat()
        {
            return m_DisconnectedFormat;
        }
        /// <summary>
        /// Contains all the session info
        /// </summary>
        private NFSSessionData m_Data;

        /// <summary>
        /// Tells the application the status of the conection
        /// </summary>
        private SessionHelper m_SessionHelper;

        /// <summary>
        /// Processes the post race helper used to send and recieve opponent race data
        /// </summary>
        private PostRaceHelper m_PostRaceHelper;

        /// <summary>
        /// Helper class to handle the readyup and countdown process
        /// </summary>
        private ReadyHelper m_ReadyHelper;

        /// <summary>
        /// Helper class to handle the syncos multiplayer process
        /// </summary>
        private SynchroniseHelper m_SynchroniseHelper;

        /// <summary>
        /// Helper class to manage the ingame multiplayer effects to the game
        /// </summary>
        private InGameHelper m_InGameHelper;

        /// <summary>
        /// Current status of the multiplayer mode
        /// </summary>
        private sydaro.multiplayer.NFSState.NFSState m_State;

        /// <summary>
        /// False if not all results have been sent/recieved, true otherwise
        /// </summary>
        private bool m_HasResults;
        /// <summary>
        /// Cleared on entry to PREGAME and INGAME, and set only by SetPregameTried.
        /// </summary>
        private bool m_HasTriedPregame;
        private string m_DisconnectedFormat;
    }
}
