/*
 * Keeps named driver actions and a shared combo scoring state. While racing or in a tutorial, each
 * frame updates every action and posts the most recently activated one to the HUD. In any mode the
 * combo timer counts down, and when it runs out the multiplier and each action's combo state are
 * cleared. Points passed to AddPoints are scaled by the multiplier, added to the total, announced
 * on the scene and fed to the player's power-up charge.
 */
using System;
using System.Collections.Generic;
using sydaro.layers;
using sydaro.debug;
using cynovik;


namespace sydaro.driveractions
{

	public class DriverActionManager
	{
		public DriverActionManager( NFSScene scene )
		{
			m_Scene = scene;
			m_ComboMultiplier = 0;
			m_ComboTimer = 0;
			m_TotalDriverActionPoints = 0;
			m_IsPlayingRacer = true;
			m_InRace = false;
			m_InTutorial = false;
			m_NotificationTimeout = 0.0f;
		}

		public void Destructor()
		{
			foreach(KeyValuePair<String, DriverAction> entry in m_DriverActionMap)
			{
				entry.Value.Destructor();
			}
			m_Scene = null;		
		}

		public void AddDriverAction( DriverAction driverAction )
		{
			String actionName = driverAction.GetName();
			// A second action with the same name replaces the first rather than adding an entry.
			m_DriverActionMap[actionName] = driverAction;
		}

		public DriverAction GetDriverAction( String actionName )
		{
			// Dictionary indexer: an unknown name throws KeyNotFoundException.
			return m_DriverActionMap[actionName];
		}

		public void RemoveDriverAction( String actionName )
		{

		}

		public void OnRaceEnded()
		{
			foreach(KeyValuePair<String, DriverAction> entry in m_DriverActionMap)
			{
				entry.Value.OnRaceEnded();
			}
		}

		public void OnUpdate( Timestep timestep )
		{
			if( m_InRace || m_InTutorial)
			{
				DriverAction newestAction = null;
				// Starts high so the first active action found always wins; the loop then keeps
				// the one with the smallest time since activation, which is the newest.
				float shortestTime = 99999.0f;

				//display one action at a time
				foreach(KeyValuePair<String, DriverAction> entry in m_DriverActionMap)
				{
					DriverAction driverAction = entry.Value;
					driverAction.Update( timestep );

					//queue show all active actions
					if(driverAction.IsActionActive() && 
						driverAction.GetTimeSinceActivation() < shortestTime)
					{
						shortestTime = driverAction.GetTimeSinceActivation();
						newestAction = driverAction;
						m_NotificationTimeout = 1.0f;//display for a second
					}
				}

				//display queued
				if(newestAction != null && m_NotificationTimeout > 0.0f)
				{
					m_NotificationTimeout -= timestep.GetSeconds();
					
					SetProfileActionMessage(newestAction.GetDisplayTextID(), newestAction.GetDisplayPoints());

					// Non-accumulative actions are switched off once shown, so they are not picked
					// again unless reactivated. Accumulative ones stay active and keep being
					// reposted.
					if(!newestAction.IsAccumulative())
					{
						newestAction.SetActionActive( false );
					}
				}
			}

			// This runs every frame, even outside a race. For example, with a 3-second timeout and
			// no further ResetComboTimer call, the multiplier drops back to 0 after 3 seconds.
			m_ComboTimer -= timestep.GetSeconds();
			if( m_ComboTimer <= 0)
			{
				ResetComboStates();
				m_ComboMultiplier = 0;
			}
		}

		public void DisableAllDuringTutorial()
		{
			// Clearing both flags stops OnUpdate from updating or displaying any action, on top of
			// disabling each one.
			m_InTutorial = false;
			m_InRace = false;
			foreach( KeyValuePair<String, DriverAction> entry in m_DriverActionMap )
			{
				DriverAction driverAction = entry.Value;
				driverAction.SetEnabled( false );
			}
		}

		public void EnableHandbrakeOnlyDuringTutorial()
		{
			m_InTutorial = true;
			m_InRace = false;

			foreach( KeyValuePair<String, DriverAction> entry in m_DriverActionMap )
			{
				DriverAction driverAction = entry.Value;
				if(driverAction.IsHandbrakeAction())
				{
					driverAction.SetEnabled( true );
				}
				else
				{
					driverAction.SetEnabled( false );
				}
			}
		}

		public void EnableNitroOnlyDuringTutorial()
		{
			m_InTutorial = true;
			m_InRace = false;
			
			foreach( KeyValuePair<String, DriverAction> entry in m_DriverActionMap )
			{
				DriverAction driverAction = entry.Value;
				if(driverAction.IsNitroAction())
				{
					driverAction.SetEnabled( true );
				}
				else
				{
					driverAction.SetEnabled( false );
				}
			}
		}

		public void EnableDuringTutorial()
		{
			m_InTutorial = true;
			m_InRace = false;
			
			foreach( KeyValuePair<String, DriverAction> entry in m_DriverActionMap )
			{
				DriverAction driverAction = entry.Value;
				driverAction.SetEnabled( true );
			}
		}

		public bool OnEvent( Event event_ )
		{
			if(event_.GetType() == global::sydaro.event_.RaceStateChangedEvent.Type())
			{
				global::sydaro.event_.RaceStateChangedEvent stateChangedEvent = event_ as global::sydaro.event_.RaceStateChangedEvent;
			    if (stateChangedEvent.GetCurrentState() != null && stateChangedEvent.GetCurrentState().GetType().IsOfType(global::sydaro.event_.state.InRaceStateComponent.Type()))
				{
					// Any other state, or a missing one, clears both flags, so a tutorial mode set
					// earlier ends on the next race state change.
					m_InRace = true;
					m_InTutorial = false;
				}
				else
				{
					m_InTutorial = false;
					m_InRace = false;
				}
			}

			return true;
		}

		public void ResetDriverActions()
		{
			m_TotalDriverActionPoints = 0;
			m_ComboMultiplier = 0;
			
			foreach(KeyValuePair<String, DriverAction> entry in m_DriverActionMap)
			{
				entry.Value.OnReset();
			}
		}

		public int GetTotalDriverActionPoints()
		{
			return m_TotalDriverActionPoints;
		}

		public void SetIsPlayingRacer( bool racer )
		{
			m_IsPlayingRacer = racer;
		}

		public void AddPoints( int points )
		{
			// The multiplier starts at 0, so points count only after IncreaseComboMultiplier has
			// been called. For example, 50 points at multiplier 3 add 150, while a zero or
			// negative product changes nothing and raises no event.
			int totalAddedPoints = (points * GetComboMultiplier());
			if( totalAddedPoints > 0 )
			{
				m_TotalDriverActionPoints += totalAddedPoints;
			
				DriverActionPointsRewardedEvent e = new DriverActionPointsRewardedEvent( totalAddedPoints );
				GetScene().OnEvent( e );
				// Needs a scene whose player has a power-up manager; Destructor sets the scene to
				// null.
				GetScene().GetPlayer().GetPowerUpManager().DistributePointsForCharge(totalAddedPoints);
			}
		}

		public void IncreaseComboMultiplier()
		{
			++m_ComboMultiplier;
		}

		public void ResetComboTimer()
		{
			//always reset
			m_ComboTimer = Tweaks.GetDriverActionComboTimeout();
		}

		public float GetComboTimer()
		{
			// The stored timer goes below zero while counting down, and callers see 0 instead.
			return Math.Max(0.0f, m_ComboTimer);
		}

		public void ResetComboStates()
		{
			m_ComboMultiplier = 0;
			foreach( KeyValuePair<String, DriverAction> entry in m_DriverActionMap )
			{
				entry.Value.ResetComboState();
			}
		}

		public void Reset()
		{
			// Unlike ResetDriverActions, this also restarts the combo timer and clears each
			// action's combo state.
			ResetComboTimer();
			ResetComboStates();
			foreach( KeyValuePair<String, DriverAction> entry in m_DriverActionMap )
			{
				entry.Value.OnReset();
			}
			m_TotalDriverActionPoints = 0;
		}

		public int GetComboMultiplier()
		{
			return m_ComboMultiplier;
		}

		public void SetProfileActionMessage(String messageID, int points)
		{
			cynovik.app.Application.GetApplication().GetRaceLayer().GetHUDLayer().PostProfileActionMessage(messageID, points);
		}
		private NFSScene GetScene()
		{
			return m_Scene; 
		}
		private NFSScene m_Scene;
		private Dictionary<String, DriverAction> m_DriverActionMap = new Dictionary<String, DriverAction>();
		private float m_ComboTimer;
		private int m_ComboMultiplier;
		private int m_TotalDriverActionPoints;
		private bool m_IsPlayingRacer;
		private bool m_InRace;
		private bool m_InTutorial;
		private float m_NotificationTimeout;
	}
}
//eof namespace
