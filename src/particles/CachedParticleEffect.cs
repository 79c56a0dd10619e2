/*
 * Stores each emitter's type, count and parsed modes, so effects are rebuilt without re-parsing.
 */
using System.Collections.Generic;

namespace particles
{
class CachedParticleEffect
{
	public struct CachedEmitter
	{
		public uint m_Count;
		public uint m_Type;
		public ParticleMode m_ParticleMode;
		public EmissionMode m_EmissionMode;
	}

	public List<CachedEmitter> m_Emitters = new List<CachedEmitter>();
}
}
