/*
 * Runs a bounded retry loop that asks the connection manager to synchronise race time and reports
 * the outcome through one of two callbacks. Construction registers the helper as a connection
 * listener and sends the first attempt at once. The helper then reacts to sync-now and sync-failed
 * events only while an attempt is active. Update drives both the one-second retry cooldown and a
 * ten-second overall deadline, so the owner has to call it every frame. Dispose unregisters the
 * listener when neither outcome path has already done so.
 */
using cynovik;
using cynovik.app;
using multiplayer;
using multiplayer.event_;
using sydaro.GameEvent;
using sydaro.layers;

namespace sydaro.multiplayer
{
    public class SynchroniseHelper : IEventListener
    {
        private SynchroniseCallback m_OnSuccess;
        private SynchroniseCallback m_OnFailed;
        private bool m_Active;
        private bool m_Listening;
        /// <summary>
        /// Starts at 3 and is decremented by each MakeAttempt, so the constructor's attempt leaves
        /// 2 retries; a failure arriving with 0 left takes the give-up path.
        /// </summary>
        private int m_AttemptsRemaining;
        /// <summary>
        /// Seconds until the next retry; it is only counted down while positive, so 0 means no
        /// retry is pending.
        /// </summary>
        private float m_CoolDown;
        /// <summary>
        /// Overall deadline in seconds, counted down across all attempts together.
        /// </summary>
        private float m_Time;

        public SynchroniseHelper(SynchroniseCallback onSuccess, SynchroniseCallback onFailed)
        {
            OnSyncNowEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnSyncNowEvent);
            OnSyncFailedEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnSyncFailedEvent);

            m_OnSuccess = onSuccess;
            m_OnFailed = onFailed;
            m_Active = false;
            m_Listening = false;
            m_AttemptsRemaining = 3;
            m_CoolDown = 0;
            m_Time = 10f;

            ConnectionManager.GetConnectionManager().AddListener(this, "SynchroniseHelper");
            m_Listening = true;

            // The first attempt is sent here, so the helper is already active when the constructor
            // returns.
            MakeAttempt();
        }

        public void Dispose()
        {
            if (m_Listening)
            {
                ConnectionManager.GetConnectionManager().RemoveListener(this);
                m_Listening = false;
            }
        }

        public bool InProgress()
        {
            return m_Active;
        }

        public void Stop()
        {
            if (m_Active)
            {
                // Zeroing the counter stops Update from scheduling more retries and sends any
                // later sync-failed event down the final failure path.
                m_AttemptsRemaining = 0;
                ConnectionManager.GetConnectionManager().FailSynchronisation();
            }
        }

        public virtual bool OnEvent(Event event_)
        {
            EventDispatch e = new EventDispatch(event_);
            // Events are ignored once synchronisation has succeeded or finally failed, because
            // both of those paths clear m_Active.
            if (m_Active)
            {
                e.Dispatch<SynchroniseHelper>(this, OnSyncNowEventDelegate, sydaro.GameEvent.GameEvent.MULTIPLAYER_SYNC_NOW);
                e.Dispatch<SynchroniseHelper>(this, OnSyncFailedEventDelegate, sydaro.GameEvent.GameEvent.MULTIPLAYER_SYNC_FAILED);
            }

            return e.GetResult();
        }

        public void Update(Timestep timestep)
        {
            if (m_Active)
            {
                m_Time -= timestep.GetSeconds();
                if (m_Time <= 0.0f)
                {
                    Stop();
                    return;
                }

                // Retries only count down after a sync-failed event has set a cooldown; for
                // example, a cooldown of 1.0 at 60 updates per second reaches 0 after about 60
                // updates, and then the next attempt is sent.
                if ((m_AttemptsRemaining > 0) && (m_CoolDown > 0))
                {
                    m_CoolDown -= timestep.GetSeconds();
                    if (m_CoolDown <= 0)
                    {
                        MakeAttempt();
                    }
                }
            }
        }

        private EventDispatch.DispathEventToTypeCallback OnSyncNowEventDelegate;

        private bool OnSyncNowEvent(Event e)
        {
            SyncNowEvent myEvent = e as SyncNowEvent;

            RaceLayer raceLayer = cynovik.app.Application.GetApplication().GetRaceLayer();
            if (raceLayer != null)
            {
                // Applies the agreed target time to the local race clock, truncated to int; with
                // no race layer, only the unregistering and the callback run.
                raceLayer.SetRaceTime((int)myEvent.GetTargetTime());
            }

            // Unregisters before running the success callback, so the helper receives no further
            // connection events.
            ConnectionManager.GetConnectionManager().RemoveListener(this);
            m_Listening = false;

            m_Active = false;

            if (m_OnSuccess != null)
            {
                m_OnSuccess();
            }

            return true;
        }

        private EventDispatch.DispathEventToTypeCallback OnSyncFailedEventDelegate;

        private bool OnSyncFailedEvent(Event e)
        {
            // With 3 initial attempts, the third consecutive failure reaches the else branch and
            // reports failure.
            if (m_AttemptsRemaining > 0)
            {
                m_CoolDown = 1.0f;
            }
            else
            {
                ConnectionManager.GetConnectionManager().RemoveListener(this);
                m_Listening = false;

                m_Active = false;

                if (m_OnFailed != null)
                {
                    m_OnFailed();
                }
            }

            return true;
        }

        private void MakeAttempt()
        {
            ConnectionManager connection = ConnectionManager.GetConnectionManager();

            // Only the host contributes its current race time; clients send 0.
            int raceTime = 0;
            if (connection.IsHost())
            {
                RaceLayer raceLayer = cynovik.app.Application.GetApplication().GetRaceLayer();
                if (raceLayer != null)
                {
                    raceTime = raceLayer.GetRaceTime();
                }
            }

            // Both values are cast to uint, and the allowance is read from Settings on every
            // attempt.
            connection.Synchronise((uint)raceTime, (uint)Settings.GetHostSynchroniseAllowTime());

            m_Active = true;
            m_AttemptsRemaining--;
        }

	
    }
}
