/*
 * Pools particle effects by effect filename so that finished effects are reused instead of loaded
 * again. CreateInstance loads a particle system, wraps it in a named actor added to the scene
 * root, and leaves its mesh hidden; AllocateEffect fills a pool ahead of time. InstanceEffect
 * takes the first pooled instance, creating one when the pool is empty, resets and shows it, and
 * moves it to the active list. Update animates active instances and sends finished ones, hidden,
 * back to the pool recorded as their owner. Reset does the same for all active instances at once.
 */
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using particles;
using Vectormath.Aos;

namespace sydaro
{
	namespace rendering
	{

		public class EffectsManager {
					protected cynovik.componentsold.Scene m_Scene;
					protected System.Collections.Generic.Dictionary<string, EffectPool> m_EffectPools = new System.Collections.Generic.Dictionary<string, EffectPool>();
					protected System.Collections.Generic.List<EffectInstance> m_ActiveEffects = new System.Collections.Generic.List<EffectInstance>();

			/// <summary>
			/// Scratch list that Update swaps with m_ActiveEffects, so the two lists trade roles on
			/// each frame where an effect finishes.
			/// </summary>
			System.Collections.Generic.List<EffectInstance> tempList = new System.Collections.Generic.List<EffectInstance>();


			public class EffectPool {
				public System.Collections.Generic.List<EffectInstance> m_Pool = new System.Collections.Generic.List<EffectInstance>();
				public EffectPool() {}
			}

			public EffectsManager(cynovik.componentsold.Scene scene) {
				m_Scene = scene;
			}

			public void Destructor() {
				m_Scene = null;
				ParticleSystemLoader.Shutdown();
			}

			/// <summary>
			/// Creates count instances for this filename up front and parks them in its pool; each
			/// one also adds an actor to the scene.
			/// </summary>
			public void AllocateEffect(string effectFilename, uint count) {
				EffectPool pool = GetPool(effectFilename);
				for (int i = 0; i < count; ++i) {
					EffectInstance effectInstance = CreateInstance(effectFilename);
					effectInstance.SetOwner(pool);
					pool.m_Pool.Add(effectInstance);
				}
			}
			public EffectInstance InstanceEffect(string effectFilename) {
				return InstanceEffect(effectFilename, true);
			}
			public EffectInstance InstanceEffect(string effectFilename, bool emitInWorldSpace) {
				EffectPool pool = GetPool(effectFilename);
				// Allocate a new one if we are out
				if (pool.m_Pool.Count == 0) {
					EffectInstance newInstance = CreateInstance(effectFilename);
					newInstance.SetOwner(pool);
					pool.m_Pool.Add(newInstance);
				}
				// Grab the first in the list to reuse
				EffectInstance poolEntry = pool.m_Pool[0];
				EffectInstance instance = poolEntry;
				// Resets the reused instance so nothing from its last use carries over: particle
				// state, emission space, and any relative transform set by SetupRelativeTransform,
				// which OnUpdate would otherwise keep applying.
				instance.GetActor().GetMeshComponent().SetVisible(true);
				instance.GetParticleEffect().Reset();
				instance.GetParticleEffect().SetUseWorldSpaceTransform(emitInWorldSpace);
				instance.m_TransformComponent = null;
				instance.GetActor().GetTransformComponent().ResetManualTransform();
				// New effects go to the front of the active list.
				m_ActiveEffects.Insert(0, instance);
				pool.m_Pool.Remove(poolEntry);
				return instance;
			}
			public void Update(cynovik.Timestep timestep) {
				bool wasChanged = false;
				foreach (EffectInstance effect in m_ActiveEffects) {
					effect.OnUpdate(timestep);
					// A finished effect is hidden and returned to its owning pool; effects still
					// running are copied to tempList.
					if (!effect.GetParticleEffect().IsActive()) {
						effect.GetActor().GetMeshComponent().SetVisible(false);
						effect.GetOwner().m_Pool.Add(effect);
						wasChanged = true;
					}
					else {
						tempList.Add(effect);
					}
				}
				// Swapping avoids a copy: tempList becomes the active list and the old list
				// becomes scratch, cleared below. When nothing finished, only the scratch list is
				// cleared.
				if (wasChanged) {
					System.Collections.Generic.List<EffectInstance> temp = m_ActiveEffects;
					m_ActiveEffects = tempList;
					tempList = temp;
				}
				tempList.Clear();
			}
			public void Reset() {
				// Returns every active effect to its pool without waiting for it to finish; its
				// particle state is reset when InstanceEffect reuses it.
				foreach (EffectInstance effect in m_ActiveEffects) {
					effect.GetActor().GetMeshComponent().SetVisible(false);
					effect.GetOwner().m_Pool.Add(effect);
				}
				m_ActiveEffects.Clear();
			}

			/// <summary>
			/// Creates the pool for a filename on first request, so every later call with the same
			/// string gets the same pool.
			/// </summary>
			protected EffectPool GetPool(string effectFilename) {
				EffectPool pool = null;
				if (!m_EffectPools.TryGetValue(effectFilename, out pool)) {
					pool = new EffectPool();
					m_EffectPools.Add(effectFilename, pool);
				}
				return pool;
			}

			protected EffectInstance CreateInstance(string effectFilename) {
				EffectInstance effectInstance = new EffectInstance();
				effectInstance.SetParticleEffect(ParticleSystemLoader.LoadSystem(effectFilename, 1.0f));
				string name = "Effect-" + effectFilename;
				effectInstance.SetActor(new Actor(name));
				ParticleSystemComponent particleSystemComponent = new ParticleSystemComponent(effectInstance.GetParticleEffect());
				particleSystemComponent.SetVisible(true);
				effectInstance.GetActor().AddComponent(particleSystemComponent);
				// The actor stays hidden until InstanceEffect makes it visible.
				effectInstance.GetActor().GetMeshComponent().SetVisible(false);
				m_Scene.AddRootActor(effectInstance.GetActor());
				effectInstance.GetActor().GetTransformComponent().SetWorldSpace(true, true);
				return effectInstance;
			}
		}

		public class EffectInstance {
					cynovik.componentsold.Actor m_Actor;
			public cynovik.componentsold.transforms.TransformComponent m_TransformComponent;
					Matrix4 m_TransformMatrix;
					particles.ParticleEffect m_ParticleEffect;
					int m_CurrentTime;
					EffectsManager.EffectPool m_Owner;

			public EffectInstance(cynovik.componentsold.Actor actor, particles.ParticleEffect particleEffect, EffectsManager.EffectPool owner) {
				m_Actor = actor;
				m_ParticleEffect = particleEffect;
				m_CurrentTime = 0;
				m_Owner = owner;
			}
			/// <summary>
			/// Leaves the owner null; CreateInstance callers set it with SetOwner before the
			/// instance enters a pool.
			/// </summary>
			public EffectInstance() {
				m_Actor = null;
				m_ParticleEffect = null;
				m_CurrentTime = 0;
			}

			/// <summary>
			/// m_CurrentTime adds up milliseconds from construction onward, and the effect is
			/// animated to that total. When a relative transform is set, the actor's local
			/// transform becomes the target's world transform times the stored offset matrix, so
			/// the effect follows the target each frame.
			/// </summary>
			public void OnUpdate(cynovik.Timestep timestep) {
				m_CurrentTime += timestep.GetMilliseconds();
				if (m_TransformComponent != null) {
					m_Actor.GetTransformComponent().SetLocalTransform(m_TransformComponent.GetWorldTransform() * m_TransformMatrix);
				}
				m_ParticleEffect.Animate(m_CurrentTime);
			}

			public void SetActor(Actor actor) {
				m_Actor = actor;
			}
			public void SetParticleEffect(particles.ParticleEffect particleEffect) {
				m_ParticleEffect = particleEffect;
			}
			public Actor GetActor() { return m_Actor; }
			public particles.ParticleEffect GetParticleEffect() { return m_ParticleEffect; }
			public void SetOwner(EffectsManager.EffectPool pool) {
				m_Owner = pool;
			}
			public EffectsManager.EffectPool GetOwner() { return m_Owner; }
			public bool IsActive() {
				return m_ParticleEffect.IsActive();
			}

			/// <summary>
			/// Makes OnUpdate place this effect relative to another transform with the given
			/// offset; InstanceEffect clears the reference when the instance is reused.
			/// </summary>
			public void SetupRelativeTransform(cynovik.componentsold.transforms.TransformComponent relativeTo, Matrix4 matrix) {
				m_TransformComponent = relativeTo;
				m_TransformMatrix = matrix;
			}
		}
	}
}
