/*
 * Pulses a colored entity's alpha while waiting for a pointer release, and latches that tap until
 * ClearTapped.
 */
using cynovik;
using cynovik.layout;

namespace sydaro.ui {
	public class TapToContinue {
		private AbstractColoredEntity m_Entity;
		private float m_Time;
		private byte m_Alpha;
		private bool m_Tapped;
		
		public TapToContinue(AbstractColoredEntity entity) : this(entity, true) {
		}
		public TapToContinue(AbstractColoredEntity entity, bool visible) {
			m_Entity = entity;
			m_Alpha = 255;
			m_Time = 0.0f;
			m_Tapped = false;
			SetVisible(visible);
		}
		public void Dispose() {
			if (m_Entity != null) {
				// Restores full opacity after the pulsing.
				m_Entity.SetAlpha(255);
			}
		}
		public void SetVisible(bool visible) {
			if (m_Entity != null) {
				m_Entity.SetVisible(visible);
			}
		}
		public void Update(Timestep timestep) {
			m_Time += timestep.GetSeconds();
			// 127.5*(1+sin(6t)) sweeps 0..255, starting at 127 and repeating about every 1.05
			// seconds.
			m_Alpha = (byte)(127.5 * (1.0 + System.Math.Sin(6.0f * m_Time)));
			if (m_Entity != null) {
				m_Entity.SetAlpha(m_Alpha);
			}
		}
		public bool OnEvent(Event event_) {
			if (event_.GetType() == (int)Event.CoreEventType.POINTER_RELEASE) {
				m_Tapped = true;
				// A full garbage collection and finalizer wait run on the tap before the event is
				// reported as handled.
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				return true;
			}
			return false;
		}
		public bool HasTapped() {
			return m_Tapped;
		}
		public void ClearTapped() {
			m_Tapped = false;
		}
	}
}
