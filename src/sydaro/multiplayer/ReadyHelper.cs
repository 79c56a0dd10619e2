/*
 * Tracks this player's side of a multiplayer ready-up exchange and reports each state change
 * through a callback. Construction readies up with the connection manager and reports READY, and a
 * host also schedules proceed stage 2 for when everyone is ready. While ready, proceed signals set
 * the state from their stage number. The host answers ALL by scheduling stage 3 after the given
 * delay, and answers a cancel or a local Unready by proceeding to stage 1. Dispose removes the
 * listener and unreadies.
 */
using cynovik;
using cynovik.componentsold;
using multiplayer;
using multiplayer.data;
using multiplayer.event_;
using sydaro.GameEvent;

namespace sydaro.multiplayer
{
    public class ReadyHelper : IEventListener
    {
        private ReadyState.ReadyState m_State;
        private int m_DelayMillis;
        private ReadyStateCallback m_Callback;

        /// <summary>
        /// Both delegates are created once in the constructor and reused on every OnEvent dispatch.
        /// </summary>
        private EventDispatch.DispathEventToTypeCallback OnProceedEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnProceedCancelledEventDelegate;

        public ReadyHelper(ReadyStateCallback onNewReadyState, int countDownMillis)
        {
            OnProceedEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnProceedEvent);
            OnProceedCancelledEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnProceedCancelledEvent);

            m_State = ReadyState.ReadyState.UNREADY;

            m_DelayMillis = countDownMillis;
            m_Callback = onNewReadyState;

            ConnectionManager cm = ConnectionManager.GetConnectionManager();
            cm.AddListener(this, "ReadyHelper");

            cm.Ready();
            // The callback fires synchronously here, while the constructor is still running.
            ChangeReadyState(ReadyState.ReadyState.READY);

            if (cm.IsHost())
            {
                cm.SetProceedWhenReady(new Proceed(2));
            }
        }

        public void Dispose()
        {
            ConnectionManager cm = ConnectionManager.GetConnectionManager();
            cm.RemoveListener(this);
            cm.Unready();
        }

        public bool InProgress()
        {
            return IsReady();
        }

        public void Unready()
        {
            if (IsReady())
            {
                ConnectionManager cm = ConnectionManager.GetConnectionManager();
                cm.Unready();
                ChangeReadyState(ReadyState.ReadyState.UNREADY);

                if (cm.IsHost())
                {
                    cm.Proceed(new Proceed(1));
                }
            }
        }

        public virtual bool OnEvent(Event event_)
        {
            EventDispatch d = new EventDispatch(event_);
            // Proceed signals are dispatched only in READY or ALL, so after Unready they no longer
            // change the state.
            if (IsReady())
            {
                d.Dispatch<ReadyHelper>(this, OnProceedEventDelegate, GameEvent.GameEvent.MULTIPLAYER_SIGNAL_PROCEED);
                d.Dispatch<ReadyHelper>(this, OnProceedCancelledEventDelegate, GameEvent.GameEvent.MULTIPLAYER_SIGNAL_PROCEED_CANCELLED);
            }
            return d.GetResult();
        }

        private void ChangeReadyState(ReadyState.ReadyState newState)
        {
            m_State = newState;
            if (m_Callback != null)
            {
                m_Callback(newState);
            }
        }

        // EVENT CALLBACKS -----------------------------

        private bool OnProceedEvent(Event e)
        {
            ConnectionManager cm = ConnectionManager.GetConnectionManager();
            // The stage number is cast directly to ReadyState, so proceed stages must match the
            // enum's values.
            ChangeReadyState((ReadyState.ReadyState)cm.GetProceedData().proceedStage);

            if (cm.IsHost() && m_State == ReadyState.ReadyState.ALL)
            {
                // Uses the delay given to the constructor as countDownMillis.
                cm.SetProceedWhenReady(new Proceed(3), m_DelayMillis);
            }
            return true;
        }

        private bool OnProceedCancelledEvent(Event e)
        {
            ConnectionManager cm = ConnectionManager.GetConnectionManager();
            if (cm.IsHost() && m_State == ReadyState.ReadyState.ALL)
            {
                cm.Proceed(new Proceed(1));
            }
            return true;
        }

        // HELPERS --------------------------------------
        private bool IsReady()
        {
            return m_State == ReadyState.ReadyState.READY || m_State == ReadyState.ReadyState.ALL;
        }
    }
}
