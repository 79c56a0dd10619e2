/*
 * Base for scoring actions owned by a DriverActionManager. Subclasses supply the points value and
 * per-frame logic, and call OnActionTrigger when the action happens, which feeds the manager's
 * combo multiplier, combo timer and points. Update passes control to OnUpdate only while the
 * action is enabled. Each action also keeps track-object queries between the player's vehicle and
 * other drivers, keyed by driver actor, plus helpers that play voice-over lines.
 */
using System;
using System.Collections.Generic;

using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.debug;
using Vectormath.Aos;
using general.components;
using sydaro.GameEvent;
using sydaro.layers;
using sydaro.car;
using sydaro.physics;
using sydaro.queries;
using sydaro.track;
using sydaro.multiplayer;
using sydaro.debug;

namespace sydaro.driveractions
{       
    public abstract class DriverAction : IEventListener
    {

        private NFSScene m_Scene;
        private DriverActionManager m_DriverActionManager;
        private String m_Name;
        private DriverActionType m_DriverActionType;
        /// <summary>
        /// Set by the first trigger after a reset. While it is set, further triggers do not raise
        /// the combo multiplier again.
        /// </summary>
        private bool m_UsedInCombo;
        private float m_TimeSinceActivation;
        private bool m_IsActionActive;
        /// <summary>
        /// Maps each added driver actor to the query the scene's query manager returns for the
        /// player's vehicle and that driver.
        /// </summary>
        private Dictionary<Actor, TrackObjectQuery> m_TrackObjectQueries = new Dictionary<Actor, TrackObjectQuery>();
        private String m_DisplayText;
        private bool m_Enabled;

        public enum DriverActionType
        {
            DriverAction_Racer,
            DriverAction_Cop,
            DriverAction_Universal
        };

        public abstract int GetPointsToAward();
        protected abstract void OnUpdate(Timestep timestep);

        public DriverAction(NFSScene scene, DriverActionManager manager, string name, string displayTextID, DriverActionType type)
        {
            m_Scene = scene;
            m_DriverActionManager = manager;
            m_Name = name;
            m_DisplayText = displayTextID;
            m_DriverActionType = type;
            m_UsedInCombo = false;
            m_TimeSinceActivation = 0f;
            m_IsActionActive = false;
            m_Enabled = true;
        }

        public void Destructor()
        {
            m_Scene = null;
        }

        public void SetEnabled(bool enabled)
        {
            m_Enabled = enabled;
        }

        public bool IsEnabled()
        {
            return m_Enabled;
        }

        /// <summary>
        /// Disabled actions skip OnUpdate entirely. OnEvent is not gated here, so a subclass must
        /// check IsEnabled itself, as TakedownAction does.
        /// </summary>
        public void Update(Timestep timestep)
        {
            if (IsEnabled())
            {
                OnUpdate(timestep);
            }
        }
        public virtual bool OnEvent(Event event_)
        {
            return false;
        }

        /// <summary>
        /// Clears the active flag, the timer and the combo flag, so the next trigger raises the
        /// multiplier again.
        /// </summary>
        public virtual void OnReset()
        {
            m_IsActionActive = false;
            m_TimeSinceActivation = 0f;
            m_UsedInCombo = false;
        }

        public virtual void OnRaceEnded()
        {

        }



        public string GetName()
        {
            return m_Name;
        }

        public DriverActionType GetDriverActionType()
        {
            return m_DriverActionType;
        }

        /// <summary>
        /// Clears only the combo flag and leaves the active state and timer as they are.
        /// </summary>
        public void ResetComboState()
        {
            m_UsedInCombo = false;
        }

        public virtual bool IsAccumulative()
        {
            return false;
        }

        /// <summary>
        /// This is a subclass override and is separate from the m_IsActionActive flag read by
        /// IsActionActive.
        /// </summary>
        public virtual bool IsActive()
        {
            return false;
        }

        public virtual bool IsNitroAction()
        {
            return false;
        }

        public virtual bool IsHandbrakeAction()
        {
            return false;
        }

        public virtual bool IsDisabledInTutorial()
        {
            return false;
        }

        public float GetTimeSinceActivation()
        {
            return m_TimeSinceActivation;
        }

        public String GetDisplayTextID()
        {
            return m_DisplayText;
        }

        public virtual int GetDisplayPoints()
        {
            return GetPointsToAward();
        }

        public bool IsActionActive()
        {
            return m_IsActionActive;
        }

        /// <summary>
        /// Activating restarts the timer; deactivating leaves it at its current value.
        /// </summary>
        public void SetActionActive(bool active)
        {
            m_IsActionActive = active;

            if (active)
            {
                m_TimeSinceActivation = 0.0f;
            }
        }


        /// <summary>
        /// On each trigger, the multiplier rises only if this is the first trigger since the combo
        /// flag was cleared. The combo timer restarts every time, and then GetPointsToAward is
        /// added. For example, three triggers of a 200-point action with no reset raise the
        /// multiplier once and add 200 three times.
        /// </summary>
        protected void OnActionTrigger()
        {
            if (!m_UsedInCombo)
            {
                m_UsedInCombo = true;
                GetManager().IncreaseComboMultiplier();
            }

            GetManager().ResetComboTimer();

            GetManager().AddPoints(GetPointsToAward());

            m_IsActionActive = true;
            m_TimeSinceActivation = 0.0f;
        }

        protected NFSScene GetScene()
        {
            return m_Scene;
        }

        protected DriverActionManager GetManager()
        {
            return m_DriverActionManager;
        }

        /// <summary>
        /// Asks the scene's manager for the query between the player's vehicle and this driver. Any
        /// existing entry for the driver is removed first so Add does not throw on a duplicate key,
        /// which means the newest query wins.
        /// </summary>
        public void AddDriverActor(Actor driver)
        {
            TrackObjectQueryManager trackObjectQueryManager = GetScene().GetTrackObjectQueryManager();
            TrackObjectQuery trackObjectQuery = trackObjectQueryManager.GetQuery(GetScene().GetPlayer().GetVehicleActor(), driver);

            if (m_TrackObjectQueries.ContainsKey(driver))
            {
                m_TrackObjectQueries.Remove(driver);
            }
            m_TrackObjectQueries.Add(driver, trackObjectQuery);
        }

        protected void SetDisplayTextID(String displayTextID)
        {
            m_DisplayText = displayTextID;
        }

        public TrackObjectQuery GetTrackObjectQuery(Actor otherActor)
        {
            // Uses the dictionary indexer, so a driver never passed to AddDriverActor throws
            // KeyNotFoundException.
            return m_TrackObjectQueries[otherActor];
        }

        protected bool IsUsedInCombo()
        {
            return m_UsedInCombo;
        }

        protected void SetUsedInCombo(bool used)
        {
            m_UsedInCombo = used;
        }


        /// <summary>
        /// Plays the line on every listed driver that is non-null and enabled. The list itself must
        /// not be null.
        /// </summary>
        protected void PlayVO(ref List<RaycastDriver> drivers, string vo, CarSoundComponent.VOPriority priority)
        {
            foreach (RaycastDriver driver in drivers)
            {
                if (driver != null && driver.IsEnabled())
                {
                    driver.GetSounds().PlayVOCareer(vo, priority);
                }
            }
        }


        /// <summary>
        /// Unlike the list overload, this does no null or enabled check, so driver must be
        /// non-null.
        /// </summary>
        protected void PlayVO(RaycastDriver driver, string vo, CarSoundComponent.VOPriority priority)
        {
            driver.GetSounds().PlayVOCareer(vo, priority);
        }

    }
}
