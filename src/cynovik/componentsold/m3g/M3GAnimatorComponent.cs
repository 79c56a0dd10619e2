using System;
using System.Linq;
using microedition.m3g;
using cynovik;
using Vectormath.Aos;

namespace cynovik.componentsold.m3g
{
	/// <summary>
	/// Plays animations embedded in M3G file.
	/// </summary>
	public class M3GAnimatorComponent : Component
	{	
		/// <summary>
		/// The component's type.
		/// </summary>
		private static ComponentType result = new ComponentType("M3GAnimatorComponent", Component.Type(), new ComponentType.CreateCallback(M3GAnimatorComponent.Create), new ComponentType.DeserializeCallback(M3GAnimatorComponent.Deserialize));

		private uint m_LocalTime;
		protected Node m_Target;

		protected bool m_GroupMode;
		/// <summary>
		/// Shared by all instances. It holds a quaternion (4 floats); translation and scale use the
		/// first 3.
		/// </summary>
		private static float[] buffer = new float[4];
		public static ComponentType Type() { return M3GAnimatorComponent.result; }
		public override ComponentType GetType() { return M3GAnimatorComponent.Type(); }

		/// <summary>
		/// Prototype for factory method.  Used at runtime to create a new instance of the class;
		/// </summary>
		/// <returns></returns>
		public new static Component Create()
		{
			return new M3GAnimatorComponent();
		}

		/// <summary>
		/// Sets object properties based on data read from an object file.
		/// </summary>
		/// <param name="component"></param>
		public new static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
		{
			// Priority 100 runs this after lower-priority components such as MeshComponent (-10),
			// so their node is loaded by then. With neither component present, m_Target stays
			// null.
			M3GAnimatorComponent m3GAnimator = (M3GAnimatorComponent)component;

			GroupComponent grp = m3GAnimator.GetComponent<GroupComponent>(GroupComponent.Type());

			if (grp != null)
			{
				m3GAnimator.m_GroupMode = true;
				m3GAnimator.m_Target = (microedition.m3g.Node)(grp.GetGroup());
			}
			else
			{
				m3GAnimator.m_GroupMode = false;

				MeshComponent mesh = m3GAnimator.GetComponent<MeshComponent>(MeshComponent.Type());

				if (mesh != null)
					m3GAnimator.m_Target = mesh.GetMesh();
			}
		}
		
		/// <summary>
		/// Animator's animate functon.  Advances time state and animates target node's associated animation track.
		/// </summary>
		/// <param name="timestep"></param>
		public void Animate(cynovik.Timestep timestep)
		{
			if (GetActorUnsafe().IsEnabled())
			{
				// Time accumulates as uint milliseconds and is passed to Animate as int.
				m_LocalTime += (uint)timestep.GetMilliseconds();

				if (m_Target != null)
				{
					m_Target.Animate((int)m_LocalTime);

					// Group mode copies the animated rotation, position and scale back to the
					// actor's transform. Mesh mode only animates the mesh node.
					if(m_GroupMode)
					{
						m_Target.GetOrientationQuat(ref buffer);
						GetActorUnsafe().GetTransformComponent().SetLocalRotation(new Quat(buffer[0], buffer[1], buffer[2], buffer[3]));

						m_Target.GetTranslation(ref buffer);
						GetActorUnsafe().GetTransformComponent().SetLocalPosition(new Vector3(buffer[0], buffer[1], buffer[2]));

						m_Target.GetScale(ref buffer);
						GetActorUnsafe().GetTransformComponent().SetLocalScale(new Vector3(buffer[0], buffer[1], buffer[2]));
					}
				}
			}
		}

		public override int GetDeserializePriority()
		{
			return 100;
		}
		protected M3GAnimatorComponent()
		{
			m_LocalTime = 0;
			m_Target = null;
			m_GroupMode = false;
		}

		/// <summary>
		/// Object destructor.  Called by DestroyComponent().
		/// </summary>
		public override void Destructor()
		{
            if (m_Target != null)
            {
                m_Target.Destructor();
            }
            m_Target = null;

			base.Destructor();
		}

	}

}
