/*
 * Builds particle effects from deserialized data. DeserializeCachedEffect reads each Emitter child
 * and turns its first EmissionDefinition and first ParticleDefinition child into an EmissionMode
 * and a ParticleMode, storing both with the type and count in a CachedParticleEffect.
 * CreateParticleEffect then makes one Emitter per entry, and DeserializeParticleEffect is those
 * two steps in order. A scale factor multiplies distances, speeds and sizes, and an optional
 * ObjectCache replaces direct texture loading. The shorter overloads supply scale 1.0, no bicolour
 * flag and no cache.
 */
using System;
using System.Collections.Generic;
using System.Text;
using microedition.m3g;

using cynovik.serialization_old;
using cynovik.m3g;

namespace particles
{
class ParticleLoader
{
	/// <summary>
	/// Particle type value that turns on bicolour handling in DeserializeParticleMode, where it
	/// changes only the base texture's wrap mode.
	/// </summary>
	private const uint BicolourParticleType = 4;

	/*
	 * Deserializes the particle mode from the DOM
	 */
	static public ParticleMode DeserializeParticleMode(
		Deserializer ds)
	{
		return DeserializeParticleMode(ds, 1.0f, false, null);
	}

	static public ParticleMode DeserializeParticleMode(
		Deserializer ds, float scale)
	{
		return DeserializeParticleMode(ds, scale, false, null);
	}

	static public ParticleMode DeserializeParticleMode(
		Deserializer ds, float scale, bool bicolour)
	{
		return DeserializeParticleMode(ds, scale, bicolour, null);
	}

	static public ParticleMode DeserializeParticleMode(
		Deserializer ds, float scale, bool bicolour, ObjectCache cache)
	{
		ParticleMode particleMode = new ParticleMode();

		// Lifetime and its deviation are multiplied by 1000, so a MeanLifetime of 1.5 becomes
		// 1500.
		particleMode.SetMeanTimeToLive(
			ds.GetFloat("MeanLifetime")*1000.0f,
			ds.GetFloat("LifetimeDeviation")*1000.0f);

		particleMode.SetUseNormalizedParticleLife(
			ds.GetBoolean("UseNormalizedParticleLife"));

		particleMode.SetInitialRotation(
			ds.GetFloat("InitialRotation"),
			ds.GetFloat("InitialRotationDeviation"));

		particleMode.SetSorted(ds.GetBoolean("Sorted"));

		// The stored integer is cast straight to the enum; only the cutoff is scaled, so a cutoff
		// of 4 at scale 0.5 becomes 2.
		particleMode.SetVelocityScaling(
			(ParticleMode.VelocityScalingMode)ds.GetUnsignedInt("VelocityScalingFactor"),
			ds.GetFloat("VelocityScalingCutoff")*scale);

		// These are read now but applied later: the rotation deviation with a rotation sequence,
		// the rest on the Appearance built after the loop. DepthTest, DepthOffset and Layer are
		// read with defaults of true, 0 and 0.
		float rotationSpeedDeviation = ds.GetFloat("RotationSpeedDeviation");
		bool depthWrite = ds.GetBoolean("DepthWrite");
		uint blending = ds.GetUnsignedInt("BlendMode");
		bool depthTest = ds.GetBoolean("DepthTest", true);
		float depthOffset = ds.GetFloat("DepthOffset", 0.0f);
		int layer = ds.GetInt("Layer", 0);

		String textureFile = ds.GetString("TextureFile");
		String maskFile = ds.GetString("MaskFile");

		// Each child is a keyframe sequence told apart by its type name; a type not matched below
		// is skipped.
		List<Deserializer> keyframeSequences = ds.GetStructArray("Children");

		bool hadColour = false;
		for (int i=0; i<keyframeSequences.Count; i++)
		{
			if (keyframeSequences[i].GetTypeName() == "ColourKeyframeSequence")
			{
				List<Deserializer> keyframes = keyframeSequences[i].GetStructArray("Children");

				// Every sequence is built the same way: one keyframe per child in order, a
				// component count set by its kind (4 for colour and UV, 1 for rotation and uniform
				// scale, 2 for scale), linear or step interpolation from LinearInterpolate, and
				// constant repeat mode.
				KeyframeSequence k = new KeyframeSequence(
					keyframes.Count,
					4,
					keyframeSequences[i].GetBoolean("LinearInterpolate") ?
					KeyframeSequence.LINEAR :
					KeyframeSequence.STEP);

				k.SetRepeatMode(KeyframeSequence.CONSTANT);

				for (int j=0; j<keyframes.Count; j++)
				{
					float[] value = new float[4];
					value[0] = keyframes[j].GetFloat("R");
					value[1] = keyframes[j].GetFloat("G");
					value[2] = keyframes[j].GetFloat("B");
					value[3] = keyframes[j].GetFloat("A");
					k.SetKeyframe(j,
						(int)(keyframes[j].GetUnsignedInt("Time")),
						value);
				}
				// The first colour sequence becomes the primary colour; each later one goes to
				// SetSecondaryColor, so with three, the third is the last secondary set.
				if (hadColour)
				{
					particleMode.SetSecondaryColor(k);
				}
				else
				{
					particleMode.SetColor(k);
				}
				hadColour = true;
			}
			else if (keyframeSequences[i].GetTypeName() == "UVKeyframeSequence")
			{
				List<Deserializer> keyframes = keyframeSequences[i].GetStructArray("Children");

				KeyframeSequence k = new KeyframeSequence(
					keyframes.Count,
					4,
					keyframeSequences[i].GetBoolean("LinearInterpolate") ?
					KeyframeSequence.LINEAR :
					KeyframeSequence.STEP);

				k.SetRepeatMode(KeyframeSequence.CONSTANT);

				for (int j=0; j<keyframes.Count; j++)
				{
					float[] value = new float[4];
					keyframes[j].GetMultiple("UVs", ref value, 4);
					k.SetKeyframe(j,
						(int)(keyframes[j].GetUnsignedInt("Time")),
						value);
				}
				particleMode.SetCrop(k);
			}
			else if (keyframeSequences[i].GetTypeName() == "RotationKeyframeSequence")
			{
				List<Deserializer> keyframes = keyframeSequences[i].GetStructArray("Children");

				KeyframeSequence k = new KeyframeSequence(
					keyframes.Count,
					1,
					keyframeSequences[i].GetBoolean("LinearInterpolate") ?
					KeyframeSequence.LINEAR :
					KeyframeSequence.STEP);

				k.SetRepeatMode(KeyframeSequence.CONSTANT);

				for (int j=0; j<keyframes.Count; j++)
				{
					float[] value = new float[1];
					// Speed is stored negated, so a Speed of 90 becomes -90.
					value[0] = -keyframes[j].GetFloat("Speed");
					k.SetKeyframe(j,
						(int)(keyframes[j].GetUnsignedInt("Time")),
						value);
				}
				particleMode.SetRotationSpeed(k, rotationSpeedDeviation);
			}
			else if (keyframeSequences[i].GetTypeName() == "UniformScaleKeyframeSequence")
			{
				List<Deserializer> keyframes = keyframeSequences[i].GetStructArray("Children");

				KeyframeSequence k = new KeyframeSequence(
					keyframes.Count,
					1,
					keyframeSequences[i].GetBoolean("LinearInterpolate") ?
					KeyframeSequence.LINEAR :
					KeyframeSequence.STEP);

				k.SetRepeatMode(KeyframeSequence.CONSTANT);

				for (int j=0; j<keyframes.Count; j++)
				{
					float[] value = new float[1];
					// Sizes are multiplied by scale, so an Amount of 2 at scale 3 gives 6.
					value[0] = keyframes[j].GetFloat("Amount")*scale;
					k.SetKeyframe(j,
						(int)(keyframes[j].GetUnsignedInt("Time")),
						value);
				}
				particleMode.SetScale(k);
			}
			else if (keyframeSequences[i].GetTypeName() == "ScaleKeyframeSequence")
			{
				List<Deserializer> keyframes = keyframeSequences[i].GetStructArray("Children");

				KeyframeSequence k = new KeyframeSequence(
					keyframes.Count,
					2,
					keyframeSequences[i].GetBoolean("LinearInterpolate") ?
					KeyframeSequence.LINEAR :
					KeyframeSequence.STEP);

				k.SetRepeatMode(KeyframeSequence.CONSTANT);

				for (int j=0; j<keyframes.Count; j++)
				{
					float[] value = new float[2];
					value[0] = keyframes[j].GetFloat("X")*scale;
					value[1] = keyframes[j].GetFloat("Y")*scale;
					k.SetKeyframe(j,
						(int)(keyframes[j].GetUnsignedInt("Time")),
						value);
				}
				// Uniform and two-axis scale both go to SetScale, so whichever comes later in
				// Children is applied last.
				particleMode.SetScale(k);
			}
		}

		// The appearance always gets a new compositing mode and a fog set to NONE, with or without
		// a texture.
		Appearance appearance = new Appearance();
		appearance.SetCompositingMode(new CompositingMode());
		appearance.GetCompositingMode().SetBlending((int)blending);
		appearance.GetCompositingMode().SetDepthWriteEnable(depthWrite);
		appearance.GetCompositingMode().SetDepthTestEnable(depthTest);
		// Only the second depth offset argument is set, scaled like other distances; the first
		// stays 0.
		appearance.GetCompositingMode().SetDepthOffset(0.0f, depthOffset*scale);
		appearance.SetLayer(layer);
		Fog fog = new Fog();
		fog.SetMode(Fog.NONE);
		appearance.SetFog(fog);
		// Textures are looked up under the ParticleBaseTextures folder, from the cache when one
		// was given and otherwise by loading the file; only the first object returned is used.
		if (textureFile.Length != 0)
		{
			Image2D image;
			if (cache != null)
			{
				image = Image2D.m3g_cast(cache.GetObjects(
					"/published/ParticleBaseTextures/"+textureFile)
					[0]);
			}
			else
			{
				image = Image2D.m3g_cast(microedition.m3g.Loader.Load(
					"/published/ParticleBaseTextures/"+textureFile)
					[0]);
			}
			image.LoadTexture();
			microedition.m3g.Texture2D tex = new microedition.m3g.Texture2D(image);
			tex.SetFiltering(microedition.m3g.Texture2D.FILTER_LINEAR, microedition.m3g.Texture2D.FILTER_LINEAR);
			// Bicolour particles without a mask clamp the base texture at its edges; every other
			// case repeats it.
			if (bicolour && maskFile.Length == 0)
			{
				tex.SetWrapping(microedition.m3g.Texture2D.WRAP_CLAMP, microedition.m3g.Texture2D.WRAP_CLAMP);
			}
			else
			{
				tex.SetWrapping(microedition.m3g.Texture2D.WRAP_REPEAT, microedition.m3g.Texture2D.WRAP_REPEAT);
			}
			appearance.SetTexture(0, tex);
		}

		// The mask is applied even without a base texture: it goes to texture unit 1 with clamped
		// wrapping and modulate blending.
		if (maskFile.Length != 0)
		{
			Image2D image;
			if (cache != null)
			{
				image = (Image2D)cache.GetObjects(
					"/published/ParticleBaseTextures/"+maskFile)
					[0];
			}
			else
			{
				image = (Image2D)microedition.m3g.Loader.Load(
					"/published/ParticleBaseTextures/"+maskFile)
					[0];
			}
			microedition.m3g.Texture2D tex = new microedition.m3g.Texture2D(image);
			tex.SetFiltering(microedition.m3g.Texture2D.FILTER_LINEAR, microedition.m3g.Texture2D.FILTER_LINEAR);
			tex.SetWrapping(microedition.m3g.Texture2D.WRAP_CLAMP, microedition.m3g.Texture2D.WRAP_CLAMP);
			tex.SetBlending(microedition.m3g.Texture2D.FUNC_MODULATE);
			appearance.SetTexture(1, tex);
		}

		particleMode.SetAppearance(appearance);

		return particleMode;
	}

	/*
	 * Deserializes the emission mode from the DOM
	 */
	static public EmissionMode DeserializeEmissionMode(
		Deserializer ds)
	{
		return DeserializeEmissionMode(ds, 1.0f);
	}

	static public EmissionMode DeserializeEmissionMode(
		Deserializer ds, float scale)
	{
		EmissionMode particleMode = new EmissionMode();

		// Rate and radius are used as read; only speed, speed deviation and acceleration are
		// scaled. EmissionRadius defaults to 0.
		float rate = ds.GetFloat("EmissionRate");
		particleMode.SetRate(rate);		

		particleMode.SetRadius(ds.GetFloat("EmissionRadius", 0.0f));

		particleMode.SetSpeed(ds.GetFloat("InitialSpeed")*scale,
			ds.GetFloat("InitialSpeedDeviation")*scale);

		particleMode.SetSpreadAngle(ds.GetFloat("EmissionAngle"),
			ds.GetFloat("EmissionAngleDeviation"));

		// Acceleration needs at least three entries. Each is scaled, and SetAcceleration is called
		// only if one of the first three was non-zero, so [0, -9.8, 0] at scale 2 sets [0, -19.6,
		// 0] while all zeros sets nothing.
		float[] acceleration = ds.GetArrayFloat("Acceleration");
		bool hadAcceleration = false;
		for (int i=0; i<3; i++)
		{
			if (acceleration[i] != 0.0f)
			{
				hadAcceleration = true;
			}
			acceleration[i] *= scale;
		}
		if (hadAcceleration)
		{
			particleMode.SetAcceleration(acceleration);
		}

		particleMode.SetSpreadAngle(ds.GetFloat("EmissionAngle"),
			ds.GetFloat("EmissionAngleDeviation"));

		// BurstDelay is read as a float and truncated to a whole number, so 2.9 becomes 2.
		particleMode.SetBurst(ds.GetBoolean("Burst"),
			(uint)ds.GetFloat("BurstDelay"));

		return particleMode;
	}

	/*
	 * Deserializes the particle emitter from the DOM
	 */
	static public Emitter DeserializeEmitter(
		Deserializer ds)
	{
		return DeserializeEmitter(ds, 1.0f);
	}

	static public Emitter DeserializeEmitter(
		Deserializer ds, float scale)
	{
		// Takes the first EmissionDefinition and first ParticleDefinition child, so indexing [0]
		// throws if either is missing; the bicolour flag is set when the type matches
		// BicolourParticleType, and no cache is passed, so textures are loaded directly.
		uint type = ds.GetUnsignedInt("ParticleType");
		uint count = ds.GetUnsignedInt("ParticleCount");

		EmissionMode emissionMode = DeserializeEmissionMode(ds.GetStructArrayWithType("Children", "EmissionDefinition")[0], scale);
		ParticleMode particleMode = DeserializeParticleMode(ds.GetStructArrayWithType("Children", "ParticleDefinition")[0], scale, type == BicolourParticleType);		

		return Emitter.CreateEmitter((int)type, (int)count, particleMode, emissionMode);
	}

	static public ParticleEffect DeserializeParticleEffect(
		Deserializer ds)
	{
		return DeserializeParticleEffect(ds, 1.0f, null);
	}

	static public ParticleEffect DeserializeParticleEffect(
		Deserializer ds, float scale)
	{
		return DeserializeParticleEffect(ds, scale, null);
	}

	static public ParticleEffect DeserializeParticleEffect(
		Deserializer ds, float scale, ObjectCache cache)
	{
		// A CachedParticleEffect from DeserializeCachedEffect can also be passed to
		// CreateParticleEffect later without reading the data again.
		CachedParticleEffect cachedEffect = DeserializeCachedEffect(ds, scale, cache);
		return CreateParticleEffect(cachedEffect);
	}

	static public CachedParticleEffect DeserializeCachedEffect(
		Deserializer ds)
	{
		return DeserializeCachedEffect(ds, 1.0f, null);
	}

	static public CachedParticleEffect DeserializeCachedEffect(
		Deserializer ds, float scale)
	{
		return DeserializeCachedEffect(ds, scale, null);
	}

	static public CachedParticleEffect DeserializeCachedEffect(
		Deserializer ds, float scale, ObjectCache cache)
	{
		// Only Emitter children are read, in order; with none, the result holds no emitters.
		List<Deserializer> children = ds.GetStructArrayWithType("Children", "Emitter");
		CachedParticleEffect effect = new CachedParticleEffect();

		for (int i=0; i<children.Count; i++)
		{
			CachedParticleEffect.CachedEmitter emitter;
			emitter.m_Type = children[i].GetUnsignedInt("ParticleType");
			emitter.m_Count = children[i].GetUnsignedInt("ParticleCount");
			emitter.m_EmissionMode = DeserializeEmissionMode(children[i].GetStructArrayWithType("Children", "EmissionDefinition")[0], scale);
			// Unlike DeserializeEmitter, this path forwards the cache, so textures come from it
			// when one is given.
			emitter.m_ParticleMode = DeserializeParticleMode(children[i].GetStructArrayWithType("Children", "ParticleDefinition")[0], scale, emitter.m_Type == BicolourParticleType, cache);
			effect.m_Emitters.Add(emitter);
		}
		return effect;
	}

	static public ParticleEffect CreateParticleEffect(
		CachedParticleEffect effect)
	{
		// One emitter per cached entry in the same order; type and count are cast from uint to
		// int, and the stored modes are handed to Emitter.CreateEmitter as they are.
		Emitter[] emitters = new Emitter[effect.m_Emitters.Count];

		for (int i=0; i<effect.m_Emitters.Count; i++)
		{
			emitters[i] = Emitter.CreateEmitter((int)(effect.m_Emitters[i].m_Type),
												(int)(effect.m_Emitters[i].m_Count),
												effect.m_Emitters[i].m_ParticleMode,
												effect.m_Emitters[i].m_EmissionMode);
		}

		return new ParticleEffect(emitters);
	}
}
}
