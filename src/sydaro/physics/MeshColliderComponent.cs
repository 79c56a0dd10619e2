/*
 * Gives scene actors triangle-mesh collision built from mesh shape components. Deserialize calls
 * LoadData, which resolves each "MeshShapes" entry by path into m_MeshShapeComponents.
 * OnActorAddedToScene then builds m_TriangleMeshShape from that list, so GetCollisionShape needs
 * the actor to have joined a scene with at least one shape. The ground subclass builds the shape
 * itself: it bakes in each shape's world transform and parses each material name into a ground
 * type and material keyed by part id, which RayTest reports on a hit.
 * CustomMaterialCombinerCallback, shaped as a Bullet contact callback, adjusts internal-edge
 * contacts, turns normals upward and combines friction and restitution.
 */
using System.Collections.Generic;

using cynovik.componentsold;
using Vectormath.Aos;

using bullet;

using cynovik.serialization;

namespace sydaro.physics
{
	public class MeshColliderComponent : ColliderComponent
	{

		public static ComponentType Type()
		{
			return sType;
		}

		public static Component Create()
		{
			return new MeshColliderComponent();
		}

		public override void LoadData( ISceneLookup lookup, Object object_ )
		{
			Array childrenArray = object_.GetArray( "MeshShapes" );
			// Components are appended in the array's order, one per entry, after any already in
			// the list.
			for( int index = 0; index < childrenArray.Size(); ++index )
			{
				Object object_child = childrenArray.GetObject( index );

				string path = object_child.GetString( "path" );
				MeshShapeComponent component = lookup.FindComponent( path, MeshShapeComponent.Type() ) as MeshShapeComponent;
				m_MeshShapeComponents.Add( component );
			}
			return;
		}


		public static void Deserialize( Component component, Object object_, SceneDeserializer sceneDeserializer )
		{
			MeshColliderComponent meshColliderComponent = component as MeshColliderComponent;
			meshColliderComponent.LoadData( sceneDeserializer, object_ );
			return;
		}

		public MeshColliderComponent()
		{
			m_MeshShapeComponents = new List<MeshShapeComponent>();
			m_TriangleMeshShape = null;

			return;
		}

		/// <summary>
		/// The list is kept by reference, not copied, so the caller shares it and Destructor's
		/// Clear empties the caller's list too.
		/// </summary>
		public MeshColliderComponent( List<MeshShapeComponent> meshShapeComponents )
		{
			m_MeshShapeComponents = meshShapeComponents;
			m_TriangleMeshShape = null;

			return;
		}

		/// <summary>
		/// Owned shapes are destroyed first, then the triangle shape, then the base. The Clear and
		/// the null assignment mean a second call finds nothing left to destroy.
		/// </summary>
		public override void Destructor()
		{
			foreach( MeshShapeComponent component in m_MeshShapeComponents )
			{
				component.Destructor();
			}
			m_MeshShapeComponents.Clear();

			if( m_TriangleMeshShape != null )
			{
				m_TriangleMeshShape.Destructor();
			}
			m_TriangleMeshShape = null;

			base.Destructor();

			return;
		}

		public static float CalculateCombinedFriction( float friction0, float friction1 )
		{
			// from CalculateCombinedFriction in btManifoldResult.cpp
			float friction = friction0 * friction1;
			// The product is clamped to [-10, 10]: 4 and 3 give 12, which becomes 10, while 0.5
			// and 0.8 give 0.4 unchanged.
			float MAX_FRICTION  = 10.0f;
			if( friction < -MAX_FRICTION )
			{
				friction = -MAX_FRICTION;
			}
			if( friction > MAX_FRICTION )
			{
				friction = MAX_FRICTION;
			}
			return friction;
		}

		public static float CalculateCombinedRestitution( float restitution0, float restitution1 )
		{
			// from CalculateCombinedRestitution in btManifoldResult.cpp
			return restitution0 * restitution1;
		}

		public static bool CustomMaterialCombinerCallback( ref btManifoldPoint cp, btCollisionObject colObj0, int partId0, int index0, btCollisionObject colObj1, int partId1, int index1 )
		{
			// Object 1's part and triangle index are passed as the mesh side, and the adjustment
			// runs before the normal check so that check sees the adjusted normal.
			btInternalEdgeUtility.btAdjustInternalEdgeContacts( ref cp, colObj1, colObj0, partId1, index1 );

			// A normal with negative y is negated, so (0,-1,0) becomes (0,1,0) and contact normals
			// never point downward; y of exactly 0 is left alone.
			if( cp.m_normalWorldOnB.dot( new btVector3( 0.0f, 1.0f, 0.0f ) ) < 0.0f )
			{
				cp.m_normalWorldOnB = -cp.m_normalWorldOnB;
			}

			float friction0 = colObj0.getFriction();
			float friction1 = colObj1.getFriction();

			float restitution0 = colObj0.getRestitution();
			float restitution1 = colObj1.getRestitution();

			float combinedFriction = CalculateCombinedFriction( friction0, friction1 );
			float combinedRestitution = CalculateCombinedRestitution( restitution0, restitution1 );

			// Writing into cp replaces the values Bullet would otherwise combine; true is returned
			// after they are set.
			cp.m_combinedFriction = combinedFriction;
			cp.m_combinedRestitution = combinedRestitution;

			return true;
		}

		public override ComponentType GetType()
		{
			return sType;
		}

		public override void OnActorAddedToScene( Scene scene )
		{
			// With an empty list no shape is built and m_TriangleMeshShape stays null.
			if( m_MeshShapeComponents.Count > 0 )
			{
				BuildInternalTriangleMeshShape( m_MeshShapeComponents );
			}
			return;
		}

		public override btCollisionShape GetCollisionShape()
		{
			return m_TriangleMeshShape.GetTriangleMeshShape();
		}

		private void BuildInternalTriangleMeshShape( List<MeshShapeComponent> meshShapeComponents )
		{
			m_TriangleMeshShape = new TriangleMeshShape( meshShapeComponents );
		}

		public List<MeshShapeComponent> m_MeshShapeComponents;
		public TriangleMeshShape m_TriangleMeshShape;
		/// <summary>
		/// Registers this type under ColliderComponent with the create and deserialize callbacks
		/// the scene loader uses.
		/// </summary>
		static ComponentType sType = new ComponentType( "MeshColliderComponent", ColliderComponent.Type(), new ComponentType.CreateCallback( Create ), new ComponentType.DeserializeCallback( Deserialize ) );
	};

	public class GroundColliderComponent : MeshColliderComponent
	{
		public static ComponentType Type()
		{
			return sType;
		}

		public override ComponentType GetType()
		{
			return sType;
		}

		public static void Deserialize( Component component, Object object_, SceneDeserializer sceneDeserializer )
		{
			MeshColliderComponent.Deserialize( component, object_, sceneDeserializer );
			return;
		}

		public static Component Create()
		{
			return new GroundColliderComponent();
		}

		public GroundColliderComponent()
		{
			// Filled by OnActorAddedToScene with one entry per index buffer and read by RayTest.
			m_GroundMaterialsComponent = new GroundMaterialsComponent();
		}

		/// <summary>
		/// Replaces the base build without calling it: an empty shape is filled buffer by buffer
		/// and then finalised.
		/// </summary>
		public override void OnActorAddedToScene( Scene scene )
		{
			if( m_MeshShapeComponents.Count > 0 )
			{
				m_TriangleMeshShape = new TriangleMeshShape();

				foreach( MeshShapeComponent meshShapeComponent in m_MeshShapeComponents )
				{
					microedition.m3g.VertexBuffer vertexBuffer = meshShapeComponent.GetVertexBuffer();

					Matrix4 transform = Matrix4.identity();
					// Without an actor or transform component the vertices are added
					// untransformed; otherwise the world transform at this moment is used.
					if( meshShapeComponent.GetActor() != null && meshShapeComponent.GetActorUnsafe().GetTransformComponent() != null )
					{
						transform = meshShapeComponent.GetActorUnsafe().GetTransformComponent().GetWorldTransform();
					}

					m_TriangleMeshShape.AddVertexBuffer( vertexBuffer, transform );
					for( int indexBufferIndex = 0; indexBufferIndex < meshShapeComponent.GetIndexBufferCount(); ++indexBufferIndex )
					{
						microedition.m3g.IndexBuffer indexBuffer = meshShapeComponent.GetIndexBuffer( indexBufferIndex );
						string materialName = meshShapeComponent.GetMaterialName( indexBufferIndex );

						// Each index buffer becomes its own part, and the returned part id keys
						// the material entry below.
						int partId = m_TriangleMeshShape.AddIndexBuffer( indexBuffer );

						// These defaults stand when the name lacks two underscores or a word
						// matches nothing listed.
						GroundMaterialType groundMaterialType = GroundMaterialType.Road;
						GroundMaterial groundMaterial = GroundMaterial.Unknown;

						string groundTypeName = null, groundMaterialName = null;

						int splitIndex1 = -1, splitIndex2 = -1;

						// collision_road_asphalt
						splitIndex1 = materialName.IndexOf( '_' );
						// For "collision_offroad_grass_wet" the indices are 9 and 17, giving the
						// type "offroad" and the material "grass_wet". That material matches no
						// case below, so it stays Unknown. A name with no underscore leaves both
						// indices at -1.
						splitIndex2 = materialName.IndexOf( '_', splitIndex1 + 1 );
						if( splitIndex1 != -1 && splitIndex2 != -1)
						{
							groundTypeName = materialName.Substring( splitIndex1 + 1, splitIndex2 - (splitIndex1 + 1 ) );
							groundMaterialName = materialName.Substring( splitIndex2 + 1 );

							// type
							if( groundTypeName == "road" )
							{
								groundMaterialType = GroundMaterialType.Road;
							}
							else if( groundTypeName == "offroad" )
							{
								groundMaterialType = GroundMaterialType.Offroad;
							}

							// materal
							if( groundMaterialName == "asphalt" )
							{
								groundMaterial = GroundMaterial.Asphalt;
							}
							else if( groundMaterialName == "dirt" || groundMaterialName == "cobblestone" )
							{
								// Cobblestone is treated as dirt.
								groundMaterial = GroundMaterial.Dirt;
							}
							else if( groundMaterialName == "grass" )
							{
								groundMaterial = GroundMaterial.Grass;
							}
							else if( groundMaterialName == "gravel" )
							{
								groundMaterial = GroundMaterial.Gravel;
							}
							else if( groundMaterialName == "sand" )
							{
								groundMaterial = GroundMaterial.Sand;
							}
							else if( groundMaterialName == "cement" )
							{
								groundMaterial = GroundMaterial.Cement;
							}
						}

						// Every part gets an entry, even when only defaults apply, so RayTest's
						// part lookup has a value for each.
						m_GroundMaterialsComponent.AddMaterial( partId, groundMaterialType, groundMaterial );
					}
				}
				// Runs once, after every vertex and index buffer has been added.
				m_TriangleMeshShape.Finalise();
			}
			return;
		}

		public bool RayTest( Vector3 fromPosition, Vector3 direction, float maxDistance, ref RaycastResult result_ )
		{
			// On a hit, the part id stored in result_ selects the ground material and type copied
			// into it.
			bool hasHit = m_TriangleMeshShape.RayTest( ref result_, fromPosition, direction, maxDistance );
			if( hasHit == true )
			{
				GroundMaterialDefinition groundMaterialDefinition = m_GroundMaterialsComponent.GetMaterialForPart( result_.GetPart() );
				result_.SetGroundMaterial( groundMaterialDefinition.mat );
				result_.SetGroundMaterialType( groundMaterialDefinition.type );
				return true;
			}
			return false;
		}

		GroundMaterialsComponent m_GroundMaterialsComponent;
		static ComponentType sType = new ComponentType( "GroundColliderComponent", MeshColliderComponent.Type(), new ComponentType.CreateCallback( Create ), new ComponentType.DeserializeCallback( Deserialize ) );
	};
}
