using System;
using System.Collections.Generic;
using microedition.m3g;

namespace particles
{
	// The particles of one emitter: each lives for its time to live, moves with its velocity and is drawn as a
	// quad of four vertices in the effect's vertex buffer, coloured, scaled, rotated and cropped along its life
	// by the keyframe sequences of its particle mode.
	public abstract class Particles
	{
		/// <summary>
		/// age and timeToLive are in milliseconds and rotation in degrees. rotationSpeedDeviation
		/// is drawn once at emission and kept for the whole life.
		/// </summary>
		protected struct Particle
		{
			public bool alive;
			public float age;
			public float timeToLive;
			public float rotation;
			public float rotationSpeedDeviation;
		}

		private ParticleMode m_ParticleMode;
		private Emitter m_Emitter;
		private int m_MaxParticleCount;
		private Particle[] m_Particles;
		/// <summary>
		/// Four floats per particle, starting at i * 4. Only the first three are read or written.
		/// </summary>
		private float[] m_Positions;
		private float[] m_Velocities;
		private IndexBuffer m_IndexBuffer;
		private int m_AliveCount;

		/// <summary>
		/// Scratch buffers shared by every instance, so vertex writing must not run for two
		/// particle sets at once.
		/// </summary>
		private static float[] s_Up = new float[4];
		private static float[] s_Side = new float[4];
		private static float[] s_Position = new float[4];
		private static float[] s_Velocity = new float[4];
		private static float[] s_Sample = new float[4];
		private static float[] s_Quad = new float[16];
		private static float[] s_UVs = new float[8];
		private static byte[] s_Colors = new byte[16];

		/// <summary>
		/// Takes only the capacity, mode and emitter, so the copy starts with every particle dead.
		/// </summary>
		protected Particles(Particles other)
			: this(other.m_MaxParticleCount, other.m_ParticleMode, other.m_Emitter)
		{
		}

		protected Particles(int maxParticleCount, ParticleMode particleMode, Emitter emitter)
		{
			m_MaxParticleCount = maxParticleCount;
			m_ParticleMode = particleMode;
			m_Emitter = emitter;
			m_Particles = new Particle[maxParticleCount];
			m_Positions = new float[maxParticleCount * 4];
			m_Velocities = new float[maxParticleCount * 4];
		}

		// The vectors from a particle's centre to the middle of its top edge and of its side edge.
		public abstract void CalculatePolygons(
			int index, float life, float lifepct,
			ref float[] upvector, ref float[] sidevector,
			float xinput, float yinput,
			Transform cameraTransform, Transform invCameraTransform,
			float[] position, int position_pos, float[] velocity, int velocity_pos);

		// The half width and half height of a particle at its age.
		public abstract void GetXYDimensions(
			int index, float life, float lifepct, float[] velocity, int velocity_pos,
			ref float xdim, ref float ydim);

		public ParticleMode GetParticleMode()
		{
			return m_ParticleMode;
		}

		public Emitter GetEmitter()
		{
			return m_Emitter;
		}

		public int GetMaxParticleCount()
		{
			return m_MaxParticleCount;
		}

		public int GetVertexCount()
		{
			return m_MaxParticleCount * 4;
		}

		public int GetAliveCount()
		{
			return m_AliveCount;
		}

		// Two triangles for each particle's quad.
		public IndexBuffer CreateIndexBuffer(int vertexOffset)
		{
			int[] indices = new int[m_MaxParticleCount * 6];
			for (int i = 0; i < m_MaxParticleCount; i++)
			{
				// With vertex offset 8 and particle 1, v is 12 and the triangles are 12 13 14 and
				// 12 14 15.
				int v = vertexOffset + i * 4;
				indices[i * 6 + 0] = v;
				indices[i * 6 + 1] = v + 1;
				indices[i * 6 + 2] = v + 2;
				indices[i * 6 + 3] = v;
				indices[i * 6 + 4] = v + 2;
				indices[i * 6 + 5] = v + 3;
			}
			return new IndexBuffer(IndexBuffer.TRIANGLES, m_MaxParticleCount * 2, indices);
		}

		public void SetIndexBuffer(IndexBuffer indexBuffer)
		{
			m_IndexBuffer = indexBuffer;
		}

		public IndexBuffer GetIndexBuffer()
		{
			return m_IndexBuffer;
		}

		public bool IsVisible()
		{
			return m_AliveCount > 0;
		}

		public bool IsActive()
		{
			// Unlike IsVisible, this stays true while the emitter still emits, even when no
			// particle is alive.
			return m_AliveCount > 0 || m_Emitter.IsEmitting();
		}

		public void Reset()
		{
			for (int i = 0; i < m_MaxParticleCount; i++)
			{
				// Positions and velocities are left as they are. Emit overwrites them before a
				// slot is reused.
				m_Particles[i].alive = false;
			}
			m_AliveCount = 0;
		}

		// Starts a particle at a world position with a world velocity; false when all are alive.
		public bool Emit(Random random, float[] position, float[] velocity)
		{
			// Takes the first dead slot. Only three components of position and velocity are
			// copied.
			for (int i = 0; i < m_MaxParticleCount; i++)
			{
				if (!m_Particles[i].alive)
				{
					Particle p;
					p.alive = true;
					p.age = 0;
					// A mean of 1000 with deviation 100 gives 900 to 1100. The floor of 1 ms keeps
					// the life fraction from dividing by zero or by a negative life.
					p.timeToLive = Math.Max(1.0f, m_ParticleMode.GetMeanTimeToLive() + (2 * (float)random.NextDouble() - 1) * m_ParticleMode.GetMeanTimeToLiveDeviation());
					p.rotation = m_ParticleMode.GetInitialRotation() + (2 * (float)random.NextDouble() - 1) * m_ParticleMode.GetInitialRotationDeviation();
					p.rotationSpeedDeviation = (2 * (float)random.NextDouble() - 1) * m_ParticleMode.GetRotationSpeedDeviation();
					m_Particles[i] = p;
					Array.Copy(position, 0, m_Positions, i * 4, 3);
					Array.Copy(velocity, 0, m_Velocities, i * 4, 3);
					m_AliveCount++;
					return true;
				}
			}
			return false;
		}

		// Ages and moves the particles by the time in milliseconds.
		public void Simulate(int deltaMillis, float[] acceleration)
		{
			// Velocity and acceleration are per second, while age is in milliseconds.
			float dt = deltaMillis / 1000.0f;
			for (int i = 0; i < m_MaxParticleCount; i++)
			{
				if (!m_Particles[i].alive)
				{
					continue;
				}
				m_Particles[i].age += deltaMillis;
				// A particle dies in the step its age reaches its life and is not moved in that
				// step.
				if (m_Particles[i].age >= m_Particles[i].timeToLive)
				{
					m_Particles[i].alive = false;
					m_AliveCount--;
					continue;
				}
				int p = i * 4;
				if (acceleration != null)
				{
					m_Velocities[p] += acceleration[0] * dt;
					m_Velocities[p + 1] += acceleration[1] * dt;
					m_Velocities[p + 2] += acceleration[2] * dt;
				}
				// Uses the velocity just updated by the acceleration.
				m_Positions[p] += m_Velocities[p] * dt;
				m_Positions[p + 1] += m_Velocities[p + 1] * dt;
				m_Positions[p + 2] += m_Velocities[p + 2] * dt;

				float lifepct = m_Particles[i].age / m_Particles[i].timeToLive;
				m_Particles[i].rotation += (SampleScalar(m_ParticleMode.GetRotationSpeed(), m_Particles[i].age, lifepct, 0) + m_Particles[i].rotationSpeedDeviation) * dt;
			}
		}

		// Writes every particle's quad into the vertex buffer, in the space of toVertexSpace; the dead ones
		// collapse to a point.
		public void WriteVertices(int vertexOffset, VertexBuffer vertexBuffer, Transform toVertexSpace, Transform cameraTransform, Transform invCameraTransform)
		{
			VertexArray positions = vertexBuffer.GetPositions();
			VertexArray colors = vertexBuffer.GetColors();
			VertexArray texCoords0 = vertexBuffer.GetTexCoords(0);
			VertexArray texCoords1 = vertexBuffer.GetTexCoords(1);
			for (int i = 0; i < m_MaxParticleCount; i++)
			{
				int v = vertexOffset + i * 4;
				// Zero positions put all four vertices on one point, so the quad covers no area.
				// All colour bytes are zero, and the texture coordinates are left as they were.
				if (!m_Particles[i].alive)
				{
					Array.Clear(s_Quad, 0, 16);
					Array.Clear(s_Colors, 0, 16);
					positions.Set(v, 4, s_Quad);
					colors.Set(v, 4, s_Colors);
					continue;
				}
				float life = m_Particles[i].age;
				float lifepct = life / m_Particles[i].timeToLive;

				// A w of 1 lets the transform's translation move the position. The w of 0 below
				// turns the velocity without moving it.
				Array.Copy(m_Positions, i * 4, s_Position, 0, 3);
				s_Position[3] = 1.0f;
				toVertexSpace.TransformVector(ref s_Position);
				Array.Copy(m_Velocities, i * 4, s_Velocity, 0, 3);
				s_Velocity[3] = 0.0f;
				toVertexSpace.TransformVector(ref s_Velocity);

				float xdim = 0, ydim = 0;
				GetXYDimensions(i, life, lifepct, s_Velocity, 0, ref xdim, ref ydim);
				CalculatePolygons(i, life, lifepct, ref s_Up, ref s_Side, xdim, ydim, cameraTransform, invCameraTransform, s_Position, 0, s_Velocity, 0);
				// Must follow CalculatePolygons, since it turns the up and side vectors that call
				// just wrote.
				Rotate(m_Particles[i].rotation);

				for (int c = 0; c < 3; c++)
				{
					// Corners in order: minus side plus up, minus side minus up, plus side minus
					// up, plus side plus up. WriteUVs gives them (u1,v1), (u1,v2), (u2,v2),
					// (u2,v1) in the same order.
					s_Quad[0 + c] = s_Position[c] - s_Side[c] + s_Up[c];
					s_Quad[4 + c] = s_Position[c] - s_Side[c] - s_Up[c];
					s_Quad[8 + c] = s_Position[c] + s_Side[c] - s_Up[c];
					s_Quad[12 + c] = s_Position[c] + s_Side[c] + s_Up[c];
				}
				s_Quad[3] = s_Quad[7] = s_Quad[11] = s_Quad[15] = 1.0f;
				positions.Set(v, 4, s_Quad);

				WriteColor(m_ParticleMode.GetColor(), life, lifepct);
				colors.Set(v, 4, s_Colors);

				WriteUVs(life, lifepct);
				texCoords0.Set(v, 4, s_UVs);
				if (texCoords1 != null)
				{
					texCoords1.Set(v, 4, s_UVs);
				}
			}
			vertexBuffer.InvalidateVertexData(VertexBuffer.InvalidVertexData.ALL);
		}

		// Turns the quad's edge vectors by the particle's rotation about the axis facing the camera.
		private static void Rotate(float degrees)
		{
			if (degrees == 0)
			{
				return;
			}
			float r = degrees * (float)Math.PI / 180.0f;
			float cos = (float)Math.Cos(r);
			float sin = (float)Math.Sin(r);
			for (int c = 0; c < 3; c++)
			{
				float up = s_Up[c];
				float side = s_Side[c];
				// At 90 degrees, up becomes minus side and side becomes up.
				s_Up[c] = up * cos - side * sin;
				s_Side[c] = side * cos + up * sin;
			}
		}

		private float SampleScalar(KeyframeSequence sequence, float life, float lifepct, float otherwise)
		{
			if (sequence == null)
			{
				return otherwise;
			}
			return sequence.Sample(m_ParticleMode.GetUseNormalizedParticleLife() ? lifepct * 10000.0f : life, 0);
		}

		private void WriteColor(KeyframeSequence sequence, float life, float lifepct)
		{
			s_Sample[0] = s_Sample[1] = s_Sample[2] = s_Sample[3] = 1.0f;
			if (sequence != null)
			{
				sequence.Sample(m_ParticleMode.GetUseNormalizedParticleLife() ? lifepct * 10000.0f : life, 0, ref s_Sample);
			}
			for (int v = 0; v < 4; v++)
			{
				for (int c = 0; c < 4; c++)
				{
					// The byte cast truncates, so 0.5 gives 127.
					s_Colors[v * 4 + c] = (byte)(Math.Max(0.0f, Math.Min(1.0f, s_Sample[c])) * 255.0f);
				}
			}
		}

		// The crop sequence gives the texture rectangle (u1, v1, u2, v2); the whole texture without one.
		private void WriteUVs(float life, float lifepct)
		{
			float u1 = 0, v1 = 0, u2 = 1, v2 = 1;
			KeyframeSequence crop = m_ParticleMode.GetCrop();
			if (crop != null)
			{
				crop.Sample(m_ParticleMode.GetUseNormalizedParticleLife() ? lifepct * 10000.0f : life, 0, ref s_Sample);
				u1 = s_Sample[0];
				v1 = s_Sample[1];
				u2 = s_Sample[2];
				v2 = s_Sample[3];
			}
			s_UVs[0] = u1; s_UVs[1] = v1;
			s_UVs[2] = u1; s_UVs[3] = v2;
			s_UVs[4] = u2; s_UVs[5] = v2;
			s_UVs[6] = u2; s_UVs[7] = v1;
		}
	}

	// Particles drawn as quads that face the camera.
	public class QuadParticles : Particles
	{
		private static float[] s_Scale = new float[2];

		protected QuadParticles(QuadParticles qp)
			: base(qp)
		{
		}

		public QuadParticles(int maxParticleCount, ParticleMode particleMode, Emitter emitter)
			: base(maxParticleCount, particleMode, emitter)
		{
		}

		// The camera's up and right axes, scaled by the particle's size.
		public override void CalculatePolygons(
			int index, float life, float lifepct,
			ref float[] upvector, ref float[] sidevector,
			float xinput, float yinput,
			Transform cameraTransform, Transform invCameraTransform,
			float[] position, int position_pos, float[] velocity, int velocity_pos)
		{
			// A w of 0 takes only the camera's rotation, so the quad lies in the plane of the
			// camera's up and right axes.
			upvector[0] = 0; upvector[1] = 1; upvector[2] = 0; upvector[3] = 0;
			sidevector[0] = 1; sidevector[1] = 0; sidevector[2] = 0; sidevector[3] = 0;
			cameraTransform.TransformVector(ref upvector);
			cameraTransform.TransformVector(ref sidevector);
			for (int c = 0; c < 3; c++)
			{
				upvector[c] *= yinput;
				sidevector[c] *= xinput;
			}
		}

		public override void GetXYDimensions(
			int index, float life, float lifepct, float[] velocity, int velocity_pos,
			ref float xdim, ref float ydim)
		{
			// The corners are the position plus or minus these, so 0.5 gives a quad one unit
			// across.
			xdim = 0.5f;
			ydim = 0.5f;
			KeyframeSequence scale = GetParticleMode().GetScale();
			if (scale == null)
			{
				return;
			}
			float time = GetParticleMode().GetUseNormalizedParticleLife() ? lifepct * 10000.0f : life;
			if (scale.GetComponentCount() == 2)
			{
				scale.Sample(time, 0, ref s_Scale);
				xdim = s_Scale[0];
				ydim = s_Scale[1];
			}
			else
			{
				xdim = ydim = scale.Sample(time, 0);
			}
		}
	}
}
