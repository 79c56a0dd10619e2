/*
 * Runs one piece of race logic behind two flags, finished and paused, passing frame updates, fixed
 * updates and events to overridable hooks only while neither flag is set. It starts paused.
 * Activate looks up the race and UI layers, sets camera horizon tilt from a subclass hook, calls
 * OnActivate and only then unpauses. Finish stops all forwarding and fires the completion
 * callback. Reset clears both flags and the running timers before calling OnReset. Optional
 * callbacks run after the matching hook on each running update.
 */
using System;
using System.Runtime.CompilerServices;
using cynovik;
using cynovik.componentsold;
using sydaro.layers;
using cynovik.app;

namespace sydaro.event_
{
	///////////////////////////////////////////////////
	public class RaceStateComponent : Component
	{
		public delegate void rsc_UpdateCallback(Timestep ts);
		public delegate void rsc_CompleteCallback();
		/// <summary>
		/// Created once under the name "RaceState" with Component's type as its parent, and both
		/// Type and GetType return this same instance.
		/// </summary>
		private static ComponentType result = new ComponentType("RaceState", Component.Type());

		public new static ComponentType Type()
		{
			return RaceStateComponent.result;
		}

		public override ComponentType GetType()
		{
			return RaceStateComponent.Type();
		}

		public RaceStateComponent()
			: base()
		{
			this.m_Finished = false;
			this.m_Paused = true;
			this.m_UiLayer = null;
			this.m_RaceLayer = null;
			this.m_FrameTimeSeconds = 0f;
			this.m_FixedTimeSeconds = 0f;
			this.m_SpeedTrapOutroCinematic = false;
		}

		public void FrameUpdate(Timestep timestep)
		{
			if (!this.m_Finished && !this.m_Paused)
			{
				this.OnFrameUpdate(timestep);
				// Time is added only on calls that pass the flag check, so the running total
				// leaves out paused and finished spans. A subclass reading it inside OnFrameUpdate
				// sees the total from before this step.
				this.m_FrameTimeSeconds += timestep.GetSeconds();
				
				// Invoke the callback if there is one set
				if (m_FrameUpdateCallback != null)
				{
					m_FrameUpdateCallback(timestep);
				}
			}
		}

		public void FixedUpdate(Timestep timestep)
		{
			if (!this.m_Finished && !this.m_Paused)
			{
				this.OnFixedUpdate(timestep);
				this.m_FixedTimeSeconds += timestep.GetSeconds();
				
				// Invoke the callback if there is one set
				if (m_FixedUpdateCallback != null)
				{
					m_FixedUpdateCallback(timestep);
				}
			}
		}

		public bool Event(Event event_)
		{
			// Short-circuit evaluation keeps OnEvent from being called at all while finished or
			// paused, and the result is false then.
			return !this.m_Finished && !this.m_Paused && this.OnEvent(event_);
		}

		public virtual void Activate()
		{
			RaceLayer rl = Application.GetApplication().GetRaceLayer();
			this.m_RaceLayer = rl;
			NFSScene scene = rl.GetNFSScene();
			this.m_UiLayer = Application.GetApplication().GetGameUILayer();
			if (EnableHorizonTilt())
			{
				scene.GetCameraControllerManager().EnableHorizonTilt(0f);
			}
			else
			{
				scene.GetCameraControllerManager().DisableHorizonTilt(0f);
			}
			// OnActivate runs while the component is still paused, so no update or event reaches
			// the hooks until it has returned.
			this.OnActivate();
			this.m_Paused = false;
		}

		public virtual void Deactivate()
		{
			this.m_Paused = true;
			this.OnDeactivate();
		}

		public virtual void Finish()
		{
			// The flag is set before the callback runs, so a callback that checks IsFinished sees
			// true. The paused flag is left as it was.
			this.m_Finished = true;
			
			if (m_CompleteCallback != null)
			{
				m_CompleteCallback();
			}
		}

		public virtual bool IsFinished()
		{
			return this.m_Finished;
		}

		public virtual void Pause()
		{
			this.m_Paused = true;
		}

		public virtual void UnPause()
		{
			this.m_Paused = false;
		}

		public virtual bool IsPaused()
		{
			return this.m_Paused;
		}
		
		public virtual void SetOnFrameUpdateCallback(rsc_UpdateCallback callback)
		{
			this.m_FrameUpdateCallback = callback;
		}
		
		public virtual void SetOnFixedUpdateCallback(rsc_UpdateCallback callback)
		{
			this.m_FixedUpdateCallback = callback;
		}
		
		public virtual void SetOnCompleteCallback(rsc_CompleteCallback callback)
		{
			this.m_CompleteCallback = callback;
		}
		
		public virtual void Reset()
		{
			// Unlike the constructor, Reset leaves the component unpaused, so forwarding resumes
			// at once.
			this.m_Paused = false;
			this.m_Finished = false;
			this.m_FrameTimeSeconds = 0f;
			this.m_FixedTimeSeconds = 0f;
			this.OnReset();
		}

		public NFSScene GetScene()
		{
			// m_RaceLayer is assigned only in Activate, so calling this earlier dereferences null.
			return m_RaceLayer.GetNFSScene();
		}

		public RaceLayer GetRaceLayer()
		{
			return m_RaceLayer;
		}

		public float GetFrameTimeRunningSeconds()
		{
			return this.m_FrameTimeSeconds;
		}

		public float GetFixedTimeRunningSeconds()
		{
			return this.m_FixedTimeSeconds;
		}

		public void SetSpeedTrapOutroCinematic(bool speedTrapOutroCinematic)
		{
			this.m_SpeedTrapOutroCinematic = speedTrapOutroCinematic;
		}

		public bool IsSpeedTrapOutroCinematic()
		{
			return this.m_SpeedTrapOutroCinematic;
		}

		protected virtual void OnFrameUpdate(Timestep timestep)
		{
		}

		protected virtual void OnFixedUpdate(Timestep timestep)
		{
		}

		public virtual bool OnEvent(Event event_)
		{
			return false;
		}

		protected virtual void OnActivate()
		{
		}

		protected virtual void OnDeactivate()
		{
		}

		protected virtual void OnReset()
		{
		}

		/// <summary>
		/// The default of false makes Activate disable horizon tilt.
		/// </summary>
		protected virtual bool EnableHorizonTilt()
		{
			return false;
		}

		protected RaceLayer m_RaceLayer = null;
		protected rsc_UpdateCallback	m_FrameUpdateCallback = null;
		protected rsc_UpdateCallback	m_FixedUpdateCallback = null;
		protected rsc_CompleteCallback	m_CompleteCallback = null;
		protected GameUILayer m_UiLayer = null;
		private bool m_Finished;
		private bool m_Paused;
		private float m_FrameTimeSeconds;
		private float m_FixedTimeSeconds;
		protected bool m_SpeedTrapOutroCinematic;
	}
}
