/*
 * Draws several particle emitters as one mesh with one submesh per emitter. All emitters write
 * into a single shared vertex buffer, each into its own contiguous range starting at a recorded
 * offset. Construction computes those offsets and the buffer, creates each emitter's index buffer
 * against its offset, then copies each emitter's appearance into the matching submesh. Animation
 * stores the time, and PreRender later derives camera transforms and has every emitter rewrite its
 * vertices for that time.
 */
using microedition.m3g;
using Vectormath.Aos;

namespace particles {
	public class ParticleEffect : Mesh {
		private int m_EmitterCount;
		private Emitter[] m_Emitters;
		/// <summary>
		/// Start vertex of each emitter's range in the shared buffer, indexed like m_Emitters.
		/// </summary>
		private int[] m_EmitterVertexOffsets;
		private int m_WorldTimeMillis;

		/// <summary>
		/// These scratch transforms are shared by all instances, so their values are only
		/// meaningful during a single PreRender call.
		/// </summary>
		private static Transform invLocal    = new Transform();
		private static Transform newCamera   = new Transform();
		private static Transform newInverseCamera = new Transform();
		
		private ParticleEffect(ParticleEffect particleEffect) : base() {
		}
		public ParticleEffect(Emitter emitter) : base(1, 0) {
			m_EmitterCount = 1;
			m_Emitters = new Emitter[m_EmitterCount];
			m_Emitters[0] = emitter;
			emitter.SetParent(this);
			m_EmitterVertexOffsets = new int[1];
			// The order matters: index buffers and appearances depend on the offsets and vertex
			// buffer created first.
			CreateVertexBuffer();
			CreateIndexBuffers();
			UpdateAppearances();
		}
		public ParticleEffect(Emitter[] emitters) : base(emitters.Length, 0) {
			m_EmitterCount = emitters.Length;
			m_Emitters = new Emitter[m_EmitterCount];
			for (int i = 0; i < m_EmitterCount; ++i) {
				Emitter emitter = emitters[i];
				m_Emitters[i] = emitter;
				emitter.SetParent(this);
			}
			m_EmitterVertexOffsets = new int[emitters.Length];
			CreateVertexBuffer();
			CreateIndexBuffers();
			UpdateAppearances();
		}
		public int GetEmitterCount() {
			return m_EmitterCount;
		}
		public Emitter GetEmitter(int index) {
			return m_Emitters[index];
		}
		private void CreateVertexBuffer() {
			bool hasMultiTexturing = false;

			int vertexCount = 0;
			int emitterCount = GetEmitterCount();
			for (int i = 0; i < emitterCount; ++i) {
				Emitter emitter = GetEmitter(i);
				Particles particles = emitter.GetParticles();
				// Offsets are running sums: emitters with 40 and 24 vertices get offsets 0 and 40
				// and a 64-vertex buffer.
				m_EmitterVertexOffsets[i] = vertexCount;
				vertexCount += particles.GetVertexCount();
				Appearance appearance = (Appearance)emitter.GetParticleMode().GetAppearance();
				// A second texture coordinate set is allocated only when some emitter's appearance
				// has a texture in unit 1, and then it covers every vertex.
				if (appearance.GetTexture(1) != null) {
					hasMultiTexturing = true;
				}
			}
			VertexBuffer vertexBuffer = new VertexBuffer();
			VertexArray positions = new VertexArray(vertexCount, 4, 4);
			vertexBuffer.SetPositions(positions, 1.0f, null);
			// Colors use four one-byte components per vertex.
			VertexArray normals = new VertexArray(vertexCount, 4, 1);
			vertexBuffer.SetColors(normals);
			VertexArray texCoords0 = new VertexArray(vertexCount, 2, 4);
			vertexBuffer.SetTexCoords(0, texCoords0, 1.0f, null);
			if (hasMultiTexturing) {
				VertexArray texCoords1 = new VertexArray(vertexCount, 2, 4);
				vertexBuffer.SetTexCoords(1, texCoords1, 1.0f, null);
			}
			SetVertexBuffer(vertexBuffer);

			for (int i = 0; i < emitterCount; ++i) {
				Emitter emitter = GetEmitter(i);
				// Runs after SetVertexBuffer so each emitter receives the final buffer together
				// with its offset.
				emitter.SetupConstants(m_EmitterVertexOffsets[i], GetVertexBuffer());
			}
		}
		private void CreateIndexBuffers() {
			int emitterCount = GetEmitterCount();
			for (int i = 0; i < emitterCount; ++i) {
				Emitter emitter = GetEmitter(i);
				Particles particles = emitter.GetParticles();
				int emitterVertexOffset = m_EmitterVertexOffsets[i];
				// Each emitter's index buffer is built for its own offset, so its indices point
				// into its own range of the shared buffer.
				IndexBuffer indexBuffer = particles.CreateIndexBuffer(emitterVertexOffset);

				SetIndexBuffer(i, indexBuffer);
				particles.SetIndexBuffer(indexBuffer);
			}
		}
		public void UpdateAppearances() {
			int emitterCount = GetEmitterCount();
			for (int i = 0; i < emitterCount; ++i) {
				Emitter emitter     = GetEmitter(i);
				Particles particles = emitter.GetParticles();
				ParticleMode particleMode = particles.GetParticleMode();
				AppearanceBase appearance = particleMode.GetAppearance();
				SetAppearanceBase(i, appearance);
			}
		}
		public void PostAnimate(int time) {
			m_WorldTimeMillis = time;
		}
		// Animate(time) reaches the effect here; the effect keeps the time for its next render.
		protected override int AnimateReferences(int time) {
			int validity = base.AnimateReferences(time);
			PostAnimate(time);
			return validity;
		}
		public override void PreRender(Transform cameraTransform, Transform inverseCameraTransform) {
			int emitterCount = GetEmitterCount();
			for (int i = 0; i < emitterCount; ++i) {
				Emitter emitter = GetEmitter(i);
				// Every emitter's world transform is overwritten with the effect's own before the
				// update.
				emitter.GetWorldTransform().Set(GetWorldTransform());
			}
			if (!GetUseWorldSpaceTransform()) {
				// In local-space mode the camera is re-expressed relative to the effect: the
				// inverse world transform is post-multiplied by the camera transform, and the
				// matching inverse is recomputed.
				invLocal.Set(GetWorldTransform());
				invLocal.Invert();
				newCamera.Set(invLocal);
				newCamera.PostMultiply(cameraTransform);
				newInverseCamera.Set(newCamera);
				newInverseCamera.Invert();
				Update(m_WorldTimeMillis, invLocal, newCamera, newInverseCamera);
			} else {
				// In world-space mode invLocal holds the world transform itself, not inverted, and
				// the camera transform is copied unchanged.
				invLocal.Set(GetWorldTransform());
				newCamera.SetIdentity();
				newCamera.PostMultiply(cameraTransform);
				newInverseCamera.Set(newCamera);
				newInverseCamera.Invert();
				Update(m_WorldTimeMillis, invLocal, newCamera, newInverseCamera);
			}
		}
		public override void PreRender(Transform cameraTransform, Transform inverseCameraTransform, Matrix4 worldTransform) {
			// The supplied matrix replaces the effect's world transform before the usual
			// pre-render work.
			GetWorldTransform().SetMatrix(worldTransform);
			PreRender(cameraTransform, inverseCameraTransform);
		}
		public void Update(int worldTimeMillis, Transform invLocal, Transform cameraTransform, Transform invCameraTransform) {
			int emitterCount = GetEmitterCount();
			for (int i = 0; i < emitterCount; ++i) {
				Emitter emitter = GetEmitter(i);
				int emitterVertexOffset = m_EmitterVertexOffsets[i];
				emitter.Update(worldTimeMillis, emitterVertexOffset, GetVertexBuffer(), invLocal, cameraTransform, invCameraTransform);
			}
			// Keeps the time passed in, so a later PreRender reuses it unless animation supplies a
			// newer one.
			m_WorldTimeMillis = worldTimeMillis;
		}
		public void ResetVertexBuffer() {
			for (int i = 0; i < GetEmitterCount(); ++i) {
				GetEmitter(i).ResetVertexBuffer(m_EmitterVertexOffsets[i], GetVertexBuffer());
			}
		}
		public void Reset() {
			for (int i = 0; i < GetEmitterCount(); ++i) {
				GetEmitter(i).Reset(m_EmitterVertexOffsets[i], GetVertexBuffer());
			}
		}
		/// <summary>
		/// Returns true when any emitter's particles are visible, and false when there are no
		/// emitters.
		/// </summary>
		public bool IsVisible() {
			for (int i =0; i < GetEmitterCount(); ++i) {
				if (GetEmitter(i).GetParticles().IsVisible()) {
					return true;
				}
			}
			return false;
		}
		public bool IsActive() {
			for (int i = 0; i < GetEmitterCount(); ++i) {
				if(GetEmitter(i).GetParticles().IsActive()) {
					return true;
				}
			}
			return false;
		}
	}
}
