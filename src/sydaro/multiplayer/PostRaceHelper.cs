/*
 * Drives the post-race multiplayer choice between a rematch and a return to the lobby or menu,
 * producing dialog descriptions that the caller polls. Each trigger replaces m_NewDialog, and
 * GetDialogOptions hands it out once and clears it. Triggers are ready-state changes, a
 * lobby-return packet from the opponent, a disconnect, a lost peer or an error. The constructor
 * enters the unready state, hooks session callbacks and registers for connection events, so
 * Dispose is needed to unregister. Once the opponent leaves or the link fails, m_RestartImpossible
 * keeps the rematch prompt from being built again.
 */
using System;
using System.Text;
using cynovik;
using cynovik.app;
using multiplayer;
using multiplayer.data;
using multiplayer.event_;
using sydaro.multiplayer.ReadyState;
using sydaro.ui;

namespace sydaro.multiplayer
{
    public class PostRaceHelper : IEventListener
    {
        private PostRaceCallback m_OnRestart;
        private PostRaceCallback m_OnReturnToLobby;
        private PostRaceToMenuCallback m_OnReturnToMenu;
        /// <summary>
        /// Stays -1 until the menu overload of SetCallbacks supplies the index passed to
        /// m_OnReturnToMenu.
        /// </summary>
        private int m_OnReturnToMenuIndex = -1;

        private NFSMultiplayer m_NfsMultiplayer;
        private DialogOptions m_NewDialog;
        /// <summary>
        /// Set once this flow has finished; CloseDialog reports it to dialogs that use CloseDialog
        /// as their update callback.
        /// </summary>
        private bool m_CloseDialog;

        /// <summary>
        /// Either this flag or m_RestartImpossible stops later UNREADY states from building the
        /// rematch prompt.
        /// </summary>
        private bool m_ReturnedToLobby;
        private bool m_RestartImpossible;

        /// <summary>
        /// Guards Dispose so the listener is removed at most once.
        /// </summary>
        private bool m_Listening;

        public PostRaceHelper()
        {
            m_OnRestart = null;
            m_OnReturnToLobby = null;
            m_OnReturnToMenu = null;
            m_NfsMultiplayer = Application.GetApplication().GetNFSMultiplayer();
            m_NewDialog = null;
            m_CloseDialog = false;
            m_ReturnedToLobby = false;
            m_RestartImpossible = false;

            m_Listening = false;

            // ready state
            ReadyStateChanged(ReadyState.ReadyState.UNREADY);

            // session state
            SessionHelper h = m_NfsMultiplayer.GetSessionHelper();
            // Callbacks already on the shared session helper are cleared before this helper
            // installs its own.
            h.ClearCallbacks();
            h.SetDisconnectedCallback(OnDisconnected);
            h.SetPeerLostCallback(OnPeerLost);
            h.SetErrorCallback(OnMultiplayerError);

            // Events
            ConnectionManager cm = ConnectionManager.GetConnectionManager();
            cm.AddListener(this, "PostRaceHelper");
            m_Listening = true;
        }

        public void Dispose()
        {
            if (m_Listening)
            {
                ConnectionManager.GetConnectionManager().RemoveListener(this);
                m_Listening = false;
            }
        }

        /// <summary>
        /// Both overloads re-enter UNREADY, which rebuilds the rematch prompt unless a restart is
        /// already ruled out.
        /// </summary>
        public void SetCallbacks(PostRaceCallback onRestart, PostRaceCallback onReturnToLobby)
        {
            m_OnRestart = onRestart;
            m_OnReturnToLobby = onReturnToLobby;
            ReadyStateChanged(ReadyState.ReadyState.UNREADY);
        }

        public void SetCallbacks(PostRaceCallback onRestart, PostRaceToMenuCallback onReturnToMenu, Int32 onReturnToMenuIndex)
        {
            m_OnRestart = onRestart;
            m_OnReturnToMenu = onReturnToMenu;
            m_OnReturnToMenuIndex = onReturnToMenuIndex;
            ReadyStateChanged(ReadyState.ReadyState.UNREADY);
        }

        /// <summary>
        /// Serves as a dialog update callback and returns true while a newer dialog is waiting to
        /// be taken.
        /// </summary>
        public bool ShowNewDialog(Timestep ts)
        {
            return (m_NewDialog != null);
        }

        public bool ShowNewDialogNoArgs()
        {
            return (m_NewDialog != null);
        }
        /// <summary>
        /// Clears the pending dialog as it returns it, so each dialog is handed out once; returns
        /// null when none is pending.
        /// </summary>
        public DialogOptions GetDialogOptions()
        {
            if (m_NewDialog != null)
            {
                DialogOptions opt = m_NewDialog;
                m_NewDialog = null;
                return opt;
            }
            return m_NewDialog;
        }

        // EVENT HANDLERS -------------------------

        public virtual bool OnEvent(Event event_)
        {
            PeerDataEvent e = event_ as PeerDataEvent;
            if (e != null)
            {
                Packet p = e.GetPacket();
                // Only the lobby-return packet is handled; any other packet or event returns
                // false.
                if (p.GetHeader().type==Packet.Type.PACKET_TYPE_STATE_RETURN_TO_LOBBY)
                {
                    // opponent selected return to lobby
                    m_RestartImpossible = true;
                    String fmt = Format_.Format(TextManager.GetInstance().GetString("MULTI_RETURNED_LOBBY"), m_NfsMultiplayer.GetOpponentName());
                    m_NewDialog = new DialogOptions(fmt, true);
                    m_NewDialog.SetConfirmCallback(DialogLobbyPressed);
                    m_NewDialog.SetUpdateCallback(ShowNewDialog);
                    return true;
                }
            }
            return false;
        }

        private void DialogRestartPressed()
        {
            // ReadyStateChanged is the callback passed with 500 ms, so the later READY, ALL and
            // COMPLETE states arrive back here.
            m_NfsMultiplayer.ReadyUp(ReadyStateChanged, 500);
        }

        private void DialogLobbyPressed()
        {
            m_CloseDialog = true;
            m_ReturnedToLobby = true;
            // The lobby callback takes precedence over the menu callback; if neither is set, only
            // the unready step happens.
            m_NfsMultiplayer.UnreadyUp();
            if (m_OnReturnToLobby != null)
            {
                m_OnReturnToLobby();
            }
            else if (m_OnReturnToMenu != null)
            {
                m_OnReturnToMenu(m_OnReturnToMenuIndex);
            }
        }

        /// <summary>
        /// READY builds a waiting dialog with cancel, and UNREADY builds the rematch prompt. ALL
        /// builds a waiting dialog with only an update callback, and COMPLETE builds no dialog but
        /// closes the open one and restarts.
        /// </summary>
        private void ReadyStateChanged(ReadyState.ReadyState readyState)
        {
            if (readyState == ReadyState.ReadyState.READY)
            {
                String fmt = Format_.Format(TextManager.GetInstance().GetString("MULTI_WAITING"), m_NfsMultiplayer.GetOpponentName());
                m_NewDialog = new DialogOptions(fmt,true);
                m_NewDialog.SetDeclineCallback(DialogCancelPressed);
                m_NewDialog.SetUpdateCallback(CloseDialog);
            }
            else if (readyState == ReadyState.ReadyState.UNREADY)
            {
                if (!m_ReturnedToLobby && !m_RestartImpossible)
                {
                    String fmt = TextManager.GetInstance().GetString("MULTI_REMATCH");
                    m_NewDialog = new DialogOptions(fmt, true);
                    m_NewDialog.SetConfirmCallback(DialogRestartPressed);
                    m_NewDialog.SetDeclineCallback(DialogLobbyPressed);
                    m_NewDialog.SetUpdateCallback(CloseDialog);
                }
            }
            else if (readyState == ReadyState.ReadyState.ALL)
            {
                String fmt = Format_.Format(TextManager.GetInstance().GetString("MULTI_WAITING"), m_NfsMultiplayer.GetOpponentName());
                m_NewDialog = new DialogOptions(fmt, true);
                m_NewDialog.SetUpdateCallback(CloseDialog);
            }
            else if (readyState == ReadyState.ReadyState.COMPLETE)
            {
                // The flag is set before the restart callback so the open dialog's CloseDialog
                // reports it closed.
                m_CloseDialog = true;
                m_NfsMultiplayer.ReadyFinished();
                m_OnRestart();
            }
        }

        private void DialogCancelPressed()
        {
            m_NfsMultiplayer.UnreadyUp();
        }

        private void OnDisconnected()
        {
            m_RestartImpossible = true;
            // The multiplayer object supplies the text key itself, which is then formatted with
            // the opponent name.
            String mot = m_NfsMultiplayer.GetDisconnectedFormat();
            String fmt = Format_.Format(TextManager.GetInstance().GetString(mot), m_NfsMultiplayer.GetOpponentName());
            m_NewDialog = new DialogOptions(fmt, true);
            m_NewDialog.SetConfirmCallback(DialogLobbyPressed);
        }

        private void OnPeerLost()
        {
            m_RestartImpossible = true;
            String fmt = Format_.Format(TextManager.GetInstance().GetString("MULTI_PEER_LOST_RETURN_LOBBY"), m_NfsMultiplayer.GetOpponentName());
            m_NewDialog = new DialogOptions(fmt, true);
            m_NewDialog.SetConfirmCallback(DialogLobbyPressed);
        }

        private void OnMultiplayerError()
        {
            m_RestartImpossible = true;
            // This dialog uses the single-argument constructor and includes no opponent name.
            m_NewDialog = new DialogOptions(TextManager.GetInstance().GetString("MULTI_ERROR"));
            m_NewDialog.SetConfirmCallback(DialogLobbyPressed);
        }

        // HELPERS -------------------------------

        private bool CloseDialog(Timestep ts)
        {
            // True when a newer dialog has been queued or the flow has finished.
            return ShowNewDialog(ts) || m_CloseDialog;
        }
    }
}
