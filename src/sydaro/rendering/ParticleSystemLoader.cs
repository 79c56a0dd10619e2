/*
 * Loads particle effects from IFF files and caches the deserialized effect per filename, so each
 * file is read once. Every successful call returns a new effect rebuilt from the cached template's
 * emitters, never the cached object itself.
 */
using System.Collections.Generic;
using cynovik;
using cynovik.serialization_old;
using particles;
using microedition.m3g;

namespace sydaro.rendering
{
	public class ParticleSystemLoader
	{
		public static ParticleEffect LoadSystem(string filename, float scale)
		{
			ParticleEffect effect_out;

			ParticleEffect effect = null;

			// A cache hit skips file loading and deserialization entirely.
			m_CachedSystems.TryGetValue(filename, out effect);

			if (effect != null)
			{
				effect_out = effect;
			}
			else
			{
				IFFChunk file = IFFCodec.Load(filename);

				if (file != null)
				{
					DeserializationEngine deserializationEngine = DeserializationEngine.Create( file );
					if( deserializationEngine == null )
					{
						return null;
					}

					Deserializer deserializer = deserializationEngine.GetRoot();
					if (!deserializer.Valid())
					{
						return null;
					}

					// Accepts only a root whose first "Children" entry is typed "Effect"; any
					// earlier failure returns null and caches nothing.
					Deserializer effectDeserializer = deserializer.GetStructArray( "Children" )[ 0 ];
					if( effectDeserializer.GetTypeName() != "Effect" )
					{
						return null;
					}

					effect_out = ParticleLoader.DeserializeParticleEffect(effectDeserializer, scale);

					// The template is cached before duplication, so later calls for this filename
					// return copies of it.
					m_CachedSystems.Add(filename, effect_out);
				}
				else
				{
					return null;
				}
			}

			if (effect_out != null)
			{
				effect_out = DuplicateSystem(effect_out);
			}

			return effect_out;
		}

		public static ParticleEffect DuplicateSystem(ParticleEffect effect)
		{
			int numEmitters = effect.GetEmitterCount();
			Emitter[] pEmitters = new Emitter[numEmitters];

			for (int i = 0; i < numEmitters; ++i)
			{
				pEmitters[i] = DuplicateEmitter(effect.GetEmitter(i));
			}

			ParticleEffect newEffect = new ParticleEffect(pEmitters);
			return newEffect;
		}

		public static Emitter DuplicateEmitter(Emitter emitter)
		{
			// Each new emitter is built only from type, max particle count, particle mode and
			// emission mode.
			int type = emitter.GetType();
			int maxParticles = emitter.GetMaxParticleCount();
			ParticleMode mode = emitter.GetParticleMode();
			EmissionMode emissionMode = emitter.GetEmissionMode();
			return Emitter.CreateEmitter(type, maxParticles, mode, emissionMode);
		}

		
		public static void Shutdown()
		{
			// Empties the cache, so the next LoadSystem for any file reloads it from disk.
			m_CachedSystems.Clear();
		}
		
		private static Dictionary<string, ParticleEffect> m_CachedSystems = new Dictionary<string, ParticleEffect>();
	}
}
