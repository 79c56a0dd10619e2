using System.Collections.Generic;

using bullet;
using cynovik.physics;
using microedition.m3g;
using Vectormath.Aos;

namespace sydaro.physics
{
	/// <summary>
	/// A static triangle mesh for collisions and ray tests, built from M3G vertex and index buffers.
	/// Each index buffer is one part of the mesh; the vertices are stored in world space.
	/// </summary>
	public class TriangleMeshShape
	{
		/// <summary>
		/// An empty shape. Callers must add a vertex buffer, then its index buffers, then call
		/// Finalise before the shape is used.
		/// </summary>
		public TriangleMeshShape()
		{
			m_MeshInterface = new btTriangleIndexVertexArray();
			m_Vertices = null;
			m_TriangleMeshShape = null;
			m_RaycastCallback = new TriangleMeshRaycastCallback();
		}

		public TriangleMeshShape( List<MeshShapeComponent> meshShapeComponents ) : this()
		{
			foreach( MeshShapeComponent meshShapeComponent in meshShapeComponents )
			{
				Matrix4 transform = Matrix4.identity();
				// An actor without a transform component keeps the identity, so its vertices stay
				// in model space.
				if( meshShapeComponent.GetActor() != null && meshShapeComponent.GetActorUnsafe().GetTransformComponent() != null )
				{
					transform = meshShapeComponent.GetActorUnsafe().GetTransformComponent().GetWorldTransform();
				}

				AddVertexBuffer( meshShapeComponent.GetVertexBuffer(), transform );
				for( int index = 0; index < meshShapeComponent.GetIndexBufferCount(); ++index )
				{
					AddIndexBuffer( meshShapeComponent.GetIndexBuffer( index ) );
				}
			}
			Finalise();
		}

		/// <summary>
		/// Clears all references, so the object cannot be used after this.
		/// </summary>
		public void Destructor()
		{
			if( m_TriangleMeshShape != null )
			{
				m_TriangleMeshShape.Destructor();
			}
			m_TriangleMeshShape = null;
			m_MeshInterface = null;
			m_Vertices = null;
		}

		// the index buffers added next index these vertices
		public void AddVertexBuffer( VertexBuffer vertexBuffer, Matrix4 transform )
		{
			// GetPositions fills scaleBias with the scale, then the x, y, z bias. For example, a
			// stored 100 with scale 0.01 and bias 1 becomes 2.
			float[] scaleBias = new float[4];
			VertexArray positions = vertexBuffer.GetPositions( ref scaleBias );
			int vertexCount = positions.GetVertexCount();
			int componentCount = positions.GetComponentCount();
			// Only x, y and z are read, so the positions need at least three components.
			float[] values = new float[vertexCount * componentCount];
			positions.Get( 0, vertexCount, ref values );

			// Replaces the current vertex array. Index buffers added after this call index into
			// it, so each AddIndexBuffer must follow the AddVertexBuffer it refers to.
			m_Vertices = new btVector3[vertexCount];
			for( int i = 0; i < vertexCount; ++i )
			{
				Point3 point = new Point3( values[i * componentCount + 0] * scaleBias[0] + scaleBias[1],
										   values[i * componentCount + 1] * scaleBias[0] + scaleBias[2],
										   values[i * componentCount + 2] * scaleBias[0] + scaleBias[3] );
				// Vertices are stored in world space, which is why RayTest uses an identity
				// transform.
				m_Vertices[i] = BulletConversion.AosToBullet( ( transform * point ).getXYZ() );
			}
		}

		// returns the part id of the triangles of the index buffer
		public int AddIndexBuffer( IndexBuffer indexBuffer )
		{
			// Indices are stored as shorts. The ushort casts read values above 32767 as
			// 32768..65535 rather than as negatives.
			short[] indices = indexBuffer.GetExplicitIndices();
			List<int> triangles = new List<int>();
			if( indexBuffer.IsStripped() )
			{
				int start = 0;
				foreach( ushort length in indexBuffer.GetStripLengths() )
				{
					// A strip of length n gives n-2 triangles. Strips shorter than 3 give none but
					// still advance start.
					for( int i = 0; i + 2 < length; ++i )
					{
						// every other triangle of a strip is wound the other way
						int a = (ushort)indices[start + i], b = (ushort)indices[start + i + 1], c = (ushort)indices[start + i + 2];
						triangles.Add( a );
						// For strip 0,1,2,3 this gives (0,1,2) then (1,3,2), which keeps both
						// triangles wound the same way.
						triangles.Add( ( i & 1 ) == 0 ? b : c );
						triangles.Add( ( i & 1 ) == 0 ? c : b );
					}
					start += length;
				}
			}
			else
			{
				// Trailing indices that do not make a full triangle are ignored.
				for( int i = 0; i + 2 < indices.Length; i += 3 )
				{
					triangles.Add( (ushort)indices[i] );
					triangles.Add( (ushort)indices[i + 1] );
					triangles.Add( (ushort)indices[i + 2] );
				}
			}
			m_MeshInterface.addIndexedMesh( new btIndexedMesh( triangles.ToArray(), m_Vertices ) );
			// The part id is the zero-based order of this index buffer among all that have been
			// added.
			return m_MeshInterface.getNumSubParts() - 1;
		}

		public void Finalise()
		{
			// Must run after every index buffer has been added, since the BVH is built over the
			// parts present now.
			m_TriangleMeshShape = new btBvhTriangleMeshShape( m_MeshInterface, true );
		}

		public btCollisionShape GetTriangleMeshShape()
		{
			return m_TriangleMeshShape;
		}

		public bool RayTest( ref RaycastResult result, Vector3 fromPosition, Vector3 direction, float maxDistance )
		{
			// maxDistance is a true distance only if direction has unit length. The hit fraction
			// is relative to this segment.
			Vector3 toPosition = fromPosition + maxDistance * direction;
			btVector3 from = BulletConversion.AosToBullet( fromPosition );
			btVector3 to = BulletConversion.AosToBullet( toPosition );

			ClosestTriangleResultCallback resultCallback = new ClosestTriangleResultCallback( from, to );
			btTransform identity = new btTransform();
			identity.Constructor();
			m_RaycastCallback.Init( from, to, resultCallback, m_TriangleMeshShape, ref identity );

			// processAllTriangles visits only triangles whose bounds overlap this box, so the box
			// must enclose the whole segment.
			Vector3 min = Vector3.minPerElem( fromPosition, toPosition );
			Vector3 max = Vector3.maxPerElem( fromPosition, toPosition );
			m_TriangleMeshShape.processAllTriangles( m_RaycastCallback, BulletConversion.AosToBullet( min ), BulletConversion.AosToBullet( max ) );

			// A null shape info means no triangle reported a hit.
			if( resultCallback.m_ShapeInfo == null )
			{
				return false;
			}
			result = new RaycastResult( fromPosition, toPosition, resultCallback.m_closestHitFraction,
										BulletConversion.BulletToAos( resultCallback.m_hitPointWorld ), BulletConversion.BulletToAos( resultCallback.m_hitNormalWorld ),
										resultCallback.m_ShapeInfo.m_shapePart, resultCallback.m_ShapeInfo.m_triangleIndex );
			return true;
		}

		// the closest hit, with the part and triangle it was on
		private class ClosestTriangleResultCallback : btCollisionWorld.ClosestRayResultCallback
		{
			/// <summary>
			/// Set together with each accepted hit, so the part and triangle match the stored hit
			/// point and normal.
			/// </summary>
			public btCollisionWorld.LocalShapeInfo m_ShapeInfo;

			public ClosestTriangleResultCallback( btVector3 from, btVector3 to ) : base( from, to )
			{
				m_ShapeInfo = null;
			}

			public override float addSingleResult( btCollisionWorld.LocalRayResult rayResult, bool normalInWorldSpace )
			{
				m_ShapeInfo = rayResult.m_localShapeInfo;
				return base.addSingleResult( rayResult, normalInWorldSpace );
			}
		}

		private btTriangleIndexVertexArray m_MeshInterface;
		private btVector3[] m_Vertices;
		private btBvhTriangleMeshShape m_TriangleMeshShape;
		private TriangleMeshRaycastCallback m_RaycastCallback;
	}
}
