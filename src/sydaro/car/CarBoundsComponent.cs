/*
 * Keeps a car's bounding points in two lists: local positions decoded once from a mesh's vertex
 * buffer, and world positions recomputed from them. OnActorAddedToScene looks up the actor's
 * TransformComponent. Until that lookup succeeds and UpdateWorldBoundingPoints runs, the world
 * list simply holds the local positions. GetWorldBoundingPoints returns the live list, which later
 * updates overwrite in place.
 */
using microedition.m3g;
using cynovik.math;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.serialization;
using Vectormath.Aos;
using System.Collections.Generic;


namespace sydaro.car
{
	public class CarBoundsComponent : Component
	{
		// Static type
		private static ComponentType result = new ComponentType("CarBoundsComponent", Component.Type());

		public static ComponentType Type()
		{
			return result;
		}


		public override ComponentType GetType()
		{
			return Type();
		}



		private TransformComponent m_TransformComponent = null;
		
		
		private List<Vector3> m_LocalBoundingPoints;
		private List<Vector3> m_WorldBoundingPoints;		
		
		public CarBoundsComponent(Mesh boundingMesh)
		{
			m_LocalBoundingPoints = new List<Vector3>();
			m_WorldBoundingPoints = new List<Vector3>();
			
			float[] scaleAndOffset = new float[4];
			// Positions are stored in scaled form: the first element of scaleAndOffset is a
			// uniform scale and the next three are a per-axis bias.
			VertexArray pointArray = boundingMesh.GetVertexBuffer().GetPositions(ref scaleAndOffset);
			float scale = scaleAndOffset[0];
			Vector3 offset = new Vector3(scaleAndOffset[1], scaleAndOffset[2], scaleAndOffset[3]);
			
			int vertCount = pointArray.GetVertexCount();
			int componentCount = pointArray.GetComponentCount();
			int totalComponentCount = (vertCount * componentCount);
			float[] vertNumbers = new float[totalComponentCount];
			pointArray.Get(0, vertCount, ref vertNumbers);
			
			for (int i=0; i < vertCount; ++i)
			{
				// Reads with a stride of 3, so the buffer is expected to hold three components per
				// vertex. A vertex of (2, 0, 4) with scale 0.5 and bias (1, 1, 1) becomes (2, 1,
				// 3).
				Vector3 point = new Vector3(vertNumbers[(i*3)+0] * scale + offset.mX, vertNumbers[(i*3)+1] * scale + offset.mY, vertNumbers[(i*3)+2] * scale + offset.mZ);
				m_LocalBoundingPoints.Add(point);				
				
				m_WorldBoundingPoints.Add(point);
			}
		}


		
		new public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
        {
		
		}
		
		public override void OnActorAddedToScene(Scene scene)
		{
			m_TransformComponent = GetComponent<TransformComponent>(TransformComponent.Type());
		}
		
		public List<Vector3> GetWorldBoundingPoints()
		{
			return m_WorldBoundingPoints;
		}
		
		public void UpdateWorldBoundingPoints()
		{
			// Without a transform, the world list is left unchanged.
			if (m_TransformComponent != null)
			{
				Matrix4 transform = m_TransformComponent.GetWorldTransform();
				for (int i=0; i < m_LocalBoundingPoints.Count; ++i)
				{
					Vector3 point = m_LocalBoundingPoints[i];
					// Each point gets w = 1 so that the transform's translation is applied.
					m_WorldBoundingPoints[i] = (transform * new Vector4(point.mX, point.mY, point.mZ, 1.0f)).getXYZ();
				}
			}
		}
	}
}
