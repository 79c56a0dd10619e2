using System;
using microedition.m3g;

namespace particles
{
	// Emits the particles of one particle mode as its emission mode says: at a rate per second, or in bursts,
	// from its place in its particle effect.
	public class Emitter : Transformable
	{
		/// <summary>
		/// Any type other than CylinderParticleType gets quads, including the bicolour type from
		/// the loader.
		/// </summary>
		public const int QuadParticleType = 0;
		public const int CylinderParticleType = 1;

		private int m_Type;
		private Particles m_Particles;
		private ParticleMode m_ParticleMode;
		private EmissionMode m_EmissionMode;
		private Mesh m_Parent;
		private Transform m_WorldTransform = new Transform();
		private Random m_Random = new Random();
		/// <summary>
		/// -1 means no update has run yet, so the first update advances by 0 ms.
		/// </summary>
		private int m_LastTimeMillis = -1;
		/// <summary>
		/// Fractional particles owed by the rate, carried from one update to the next.
		/// </summary>
		private float m_PendingEmission;
		private int m_BurstTimer;
		private bool m_BurstDone;
		private bool m_Enabled = true;

		/// <summary>
		/// Scratch state shared by all emitters.
		/// </summary>
		private static Transform s_Emitter = new Transform();
		private static Transform s_ToVertexSpace = new Transform();
		private static float[] s_Position = new float[4];
		private static float[] s_Velocity = new float[4];

		/// <summary>
		/// Construction goes through this factory because the particles need a reference to their
		/// emitter.
		/// </summary>
		public static Emitter CreateEmitter(int type, int maxParticleCount, ParticleMode particleMode, EmissionMode emissionMode)
		{
			Emitter emitter = new Emitter(type, particleMode, emissionMode);
			if (type == CylinderParticleType)
			{
				emitter.m_Particles = new CylinderParticles(maxParticleCount, particleMode, emitter);
			}
			else
			{
				emitter.m_Particles = new QuadParticles(maxParticleCount, particleMode, emitter);
			}
			return emitter;
		}

		private Emitter(int type, ParticleMode particleMode, EmissionMode emissionMode)
		{
			m_Type = type;
			m_ParticleMode = particleMode;
			m_EmissionMode = emissionMode;
		}

		public new int GetType()
		{
			return m_Type;
		}

		public int GetMaxParticleCount()
		{
			return m_Particles.GetMaxParticleCount();
		}

		public Particles GetParticles()
		{
			return m_Particles;
		}

		public ParticleMode GetParticleMode()
		{
			return m_ParticleMode;
		}

		public EmissionMode GetEmissionMode()
		{
			return m_EmissionMode;
		}

		public void SetParent(Mesh parent)
		{
			m_Parent = parent;
		}

		// A disabled emitter gives out no new particles; those it gave out live on.
		public void SetEnabled(bool enabled)
		{
			m_Enabled = enabled;
		}

		// The world transform of the effect the emitter belongs to.
		public Transform GetWorldTransform()
		{
			return m_WorldTransform;
		}

		// Still giving out particles: a steady emitter always, a burst until it has burst (or forever with a delay).
		public bool IsEmitting()
		{
			if (!m_Enabled)
			{
				return false;
			}
			if (m_EmissionMode.GetBurst())
			{
				// A burst with a delay repeats, so it never stops emitting.
				return !m_BurstDone || m_EmissionMode.GetBurstDelay() > 0;
			}
			return m_EmissionMode.GetRate() > 0;
		}

		public void SetupConstants(int vertexOffset, VertexBuffer vertexBuffer)
		{
			ResetVertexBuffer(vertexOffset, vertexBuffer);
		}

		public void ResetVertexBuffer(int vertexOffset, VertexBuffer vertexBuffer)
		{
			s_ToVertexSpace.SetIdentity();
			m_Particles.WriteVertices(vertexOffset, vertexBuffer, s_ToVertexSpace, s_ToVertexSpace, s_ToVertexSpace);
		}

		/// <summary>
		/// Clears timing and burst state, so the next update acts as the first and a burst can fire
		/// again.
		/// </summary>
		public void Reset(int vertexOffset, VertexBuffer vertexBuffer)
		{
			m_Particles.Reset();
			m_LastTimeMillis = -1;
			m_PendingEmission = 0;
			m_BurstTimer = 0;
			m_BurstDone = false;
			ResetVertexBuffer(vertexOffset, vertexBuffer);
		}

		// Advances to the world time: emits, moves the particles (kept in world space) and writes their quads in
		// the space the effect is drawn in.
		public void Update(int worldTimeMillis, int vertexOffset, VertexBuffer vertexBuffer, Transform invLocal, Transform cameraTransform, Transform invCameraTransform)
		{
			// The first update, or a clock that has gone back, gives 0. Example: last 1000 and now
			// 1033 give 33.
			int delta = m_LastTimeMillis < 0 ? 0 : Math.Max(0, worldTimeMillis - m_LastTimeMillis);
			m_LastTimeMillis = worldTimeMillis;

			// Simulation runs before emission, so particles born this frame do not move until the
			// next update.
			m_Particles.Simulate(delta, m_EmissionMode.GetAcceleration());
			Emit(delta);

			// For a world-space parent, vertices keep their world positions. Otherwise invLocal
			// brings them into the effect's local space.
			bool worldSpace = m_Parent != null && m_Parent.GetUseWorldSpaceTransform();
			if (worldSpace)
			{
				s_ToVertexSpace.SetIdentity();
			}
			else
			{
				s_ToVertexSpace.Set(invLocal);
			}
			m_Particles.WriteVertices(vertexOffset, vertexBuffer, s_ToVertexSpace, cameraTransform, invCameraTransform);
		}

		private void Emit(int delta)
		{
			if (!m_Enabled)
			{
				return;
			}
			int count = 0;
			if (m_EmissionMode.GetBurst())
			{
				m_BurstTimer -= delta;
				// A burst fires only when its timer has run out and no earlier particle is still
				// visible. It emits the full particle count.
				if ((!m_BurstDone || m_EmissionMode.GetBurstDelay() > 0) && m_BurstTimer <= 0 && !m_Particles.IsVisible())
				{
					count = m_Particles.GetMaxParticleCount();
					m_BurstDone = true;
					m_BurstTimer = (int)m_EmissionMode.GetBurstDelay();
				}
			}
			else
			{
				// Example: 30 per second over 33 ms adds 0.99, so none are emitted. The next frame
				// reaches 1.98, so 1 is emitted and 0.98 carries.
				m_PendingEmission += m_EmissionMode.GetRate() * delta / 1000.0f;
				count = (int)m_PendingEmission;
				m_PendingEmission -= count;
			}
			if (count == 0)
			{
				return;
			}

			// The emitter's place: the effect's world transform, then the emitter's own transform.
			s_Emitter.Set(m_WorldTransform);
			Transform local = new Transform();
			GetCompositeTransform(ref local);
			s_Emitter.PostMultiply(local);

			for (int i = 0; i < count; i++)
			{
				m_EmissionMode.GetParticleStartPosition(m_Random, ref s_Position);
				m_EmissionMode.GetParticleStartVelocity(m_Random, ref s_Velocity);
				s_Emitter.TransformVector(ref s_Position);
				s_Emitter.TransformVector(ref s_Velocity);
				// Emission stops at the first particle refused. The rest of the count is dropped,
				// not carried over.
				if (!m_Particles.Emit(m_Random, s_Position, s_Velocity))
				{
					break;
				}
			}
		}
	}
}
