/*
 * Turns a scene actor's child meshes into a sky dome that follows the camera horizontally. When
 * the actor joins a scene, every submesh appearance gets layer -100, depth writes turned off and a
 * new zero-density Fog, while each mesh's original world transform and translation are stored in
 * lists index-aligned with m_Meshes. SetCameraPosition then shifts each original transform by the
 * camera's X and Z, so the dome stays centred over the camera but keeps its height. It depends on
 * OnActorAddedToScene having filled the lists first.
 */
using System;
using System.Collections.Generic;
using Vectormath.Aos;
using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.m3g;
using microedition.m3g;

namespace sydaro.track
{
	public class SkydomeComponent: Component
	{
		public SkydomeComponent()
        {
            m_OriginalWorldTransforms = new List<Matrix4>();
			m_Meshes = new List<MeshComponent>();
            m_OriginalWorldTranslations = new List<Vector3>();
        }

        /// <summary>
        /// Destroys the collected meshes before the base destructor, then empties the list so
        /// nothing refers to them.
        /// </summary>
        public override void Destructor()
        {
            foreach (MeshComponent meshComponent in m_Meshes)
            {
                meshComponent.Destructor();
            }
            m_Meshes.Clear();
            base.Destructor();
        }
		
		public static ComponentType Type()
		{
			return result;
		}
		
		public static Component Create()
		{
			return new SkydomeComponent();
		}
		
		public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
		{
			SkydomeComponent skydomeComponent = component as SkydomeComponent;

			// Deserialization only forwards to LoadData, which reads nothing.
			skydomeComponent.LoadData(sceneDeserializer, object_);
		}

		public override void LoadData(ISceneLookup lookup, cynovik.serialization.Object object_)
		{
		}
		
		public override void OnActorAddedToScene(Scene scene)
		{
			GetActorUnsafe().GetComponentsInChildren<MeshComponent>(m_Meshes);

			foreach (MeshComponent meshComponent in m_Meshes)
			{
				int numSubMeshes = meshComponent.GetMesh().GetSubmeshCount();
				for(int subMesh = 0 ; subMesh < numSubMeshes ; ++subMesh)
				{
					Appearance appearance = meshComponent.GetMesh().GetAppearance(subMesh);
					appearance.SetLayer(-100);
					// With depth writes off, the sky leaves the depth buffer free for geometry
					// drawn after it.
					appearance.GetCompositingMode().SetDepthWriteEnable(false);

                    Fog fog = new Fog();
                    fog.SetDensity(0.0f);
                    fog.SetMode(-1);
                    appearance.SetFog(fog);
				}

                // Stored in the same order as m_Meshes; SetCameraPosition relies on index i
                // matching across all three lists.
                m_OriginalWorldTransforms.Add(meshComponent.GetActorUnsafe().GetTransformComponent().GetWorldTransform());
                m_OriginalWorldTranslations.Add(meshComponent.GetActorUnsafe().GetTransformComponent().GetWorldPosition());
			}
		}
		
		public override ComponentType GetType()
		{
			return result;
		}

        public void SetCameraPosition(Vector3 cameraPosition)
        {
            for (int i = 0; i < m_Meshes.Count; i++)
            {
                MeshComponent meshComponent = m_Meshes[i];
                Vector3 worldPos = m_OriginalWorldTranslations[i];
                // Y is zeroed, so a camera at (50, 8, -20) shifts the dome by (50, 0, -20).
                Vector3 pos = new Vector3(cameraPosition.mX, 0.0f, cameraPosition.mZ);
                Matrix4 localTransform = m_OriginalWorldTransforms[i];
                // The shift is pre-multiplied onto the original world transform, so the dome is
                // always rebuilt from its start pose and offsets never add up across calls.
                localTransform = Matrix4.translation(pos) * localTransform;

                // The result is applied as a world-space transform, not relative to a parent.
                meshComponent.GetActorUnsafe().GetTransformComponent().SetWorldSpace(true);
                meshComponent.GetActorUnsafe().GetTransformComponent().SetLocalTransform(localTransform);
            }
        }
		
		private static ComponentType result = new ComponentType("SkydomeComponent", Component.Type(), new ComponentType.CreateCallback(Create), new ComponentType.DeserializeCallback(Deserialize));

		private List<MeshComponent> m_Meshes;
        private List<Vector3> m_OriginalWorldTranslations;
        private List<Matrix4> m_OriginalWorldTransforms;
	}
}
