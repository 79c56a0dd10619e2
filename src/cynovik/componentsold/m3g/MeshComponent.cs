/*
 * Node component that owns an M3G Mesh and keeps it in both m_Mesh and the inherited m_Node.
 * Deserialize sends the serialized object to LoadData, which builds the mesh from a vertex buffer,
 * index buffers and appearances taken from the lookup's asset collection. When the actor joins a
 * scene the mesh is registered there, and if the actor's world transform mirrors geometry, each
 * submesh's face culling is swapped. Removal from the scene unregisters the mesh.
 */
using System;
using System.Collections.Generic;

using cynovik;
using cynovik.componentsold.transforms;
using cynovik.serialization;

using microedition.m3g;

namespace cynovik.componentsold.m3g
{
	public class MeshComponent : NodeComponent
	{
        /// <summary>
        /// Converts a list of Object3D into an array of T.
        /// </summary>
        private T[] m3g_array<T>(List<Object3D> objects) where T : Object3D { 
            // Elements that are not of type T become null in the result, because the cast uses as.
            T[] result = new T[objects.Count];
            int j = 0;
            foreach (Object3D o in objects)
            {
                result[j++] = o as T;
            }
            
            return result;
        }

        /// <summary>
        /// Returns the static ComponentType, which is registered under NodeComponent's type with
        /// Create and Deserialize as its factory and loader.
        /// </summary>
        public static new ComponentType Type() { return result; }
        public static Component Create() { return new MeshComponent(); }
        static public void Deserialize(Component genericComponent, serialization.Object object_, SceneDeserializer sceneDeserializer)
        {
            MeshComponent c = genericComponent as MeshComponent;
            // The SceneDeserializer is passed on as the lookup that supplies the asset collection.
            c.LoadData(sceneDeserializer, object_);
        }
        
        public MeshComponent()
		{
		}
		
		/// <summary>
		/// The mesh goes to the base constructor as the node, so m_Node and m_Mesh start out as the
		/// same object.
		/// </summary>
		public MeshComponent(Mesh mesh): base(mesh)
		{
			m_Mesh = mesh;
		}

        public override void Destructor()
        {
            m_Mesh = null;
            base.Destructor();
        }

        public override ComponentType GetType() { return Type(); }
		
		public Mesh GetMesh() {return m_Mesh;}
		public void SetMesh(Mesh mesh)
		{
			m_Mesh = mesh;
			// Keeps the base node in step with the mesh, so the base class always works on the
			// mesh that is currently set.
			m_Node = mesh;
		}

        public override void AddRequiredComponents(Actor actor)
        {
 	        base.AddRequiredComponents (actor);
            // A TransformComponent is required because OnActorAddedToScene reads the actor's world
            // transform.
            actor.AddRequiredComponent<TransformComponent>(TransformComponent.Type());
        }

		public override void OnActorAddedToScene(Scene scene)
		{
			base.OnActorAddedToScene(scene);
			
			scene.AddMeshToScene(this);

            // A negative determinant of the upper 3x3 means the transform mirrors space, which
            // reverses triangle winding, so front and back faces trade places.
            if (Vectormath.Aos.Matrix3.determinant(GetActorUnsafe().GetTransformComponent().GetWorldTransform().getUpper3x3()) < 0.0f)
            {
                for (int i = 0; i < m_Mesh.GetSubmeshCount(); i++)
                {
                    Appearance appearance;
                    if (m_Mesh.GetAppearance(i) != null)
                    {
                        // The appearance is duplicated, so the culling change lands on a copy that
                        // only this mesh uses, not on the instance it held before.
                        appearance = (Appearance)m_Mesh.GetAppearance(i).Duplicate();
                    }
                    else
                    {
                        appearance = new Appearance();
                    }

                    if (appearance.GetPolygonMode() != null)
                    {
                        // CULL_NONE culls no faces, so mirroring does not affect it and it is left
                        // as it is.
                        if (appearance.GetPolygonMode().GetCulling() != PolygonMode.CULL_NONE)
                        {
                            PolygonMode polyMode = (PolygonMode)appearance.GetPolygonMode().Duplicate();
                            // Back becomes front and any other culling becomes back, applied to a
                            // duplicated PolygonMode.
                            if (polyMode.GetCulling() == PolygonMode.CULL_BACK)
                            {
                                polyMode.SetCulling(PolygonMode.CULL_FRONT);
                            }
                            else
                            {
                                polyMode.SetCulling(PolygonMode.CULL_BACK);
                            }
                            appearance.SetPolygonMode(polyMode);
                        }
                    }
                    else
                    {
                        // With no PolygonMode, M3G culls back faces by default, so a new mode set
                        // to CULL_FRONT is the mirrored equivalent.
                        PolygonMode polyMode = new PolygonMode();
                        polyMode.SetCulling(PolygonMode.CULL_FRONT);
                        appearance.SetPolygonMode(polyMode);
                    }

                    m_Mesh.SetAppearance(i, appearance);
                }
            }
		}

        public override void OnRemovedFromScene(Scene scene)
        {
            base.OnRemovedFromScene(scene);

            scene.RemoveMeshFromScene(this);
        }

        public override int GetDeserializePriority() { return -10; }
        /// <summary>
        /// Reads "VertexBuffer", "IndexBuffers" and "Appearances" from the serialized object. The
        /// two arrays are matched to submeshes by position.
        /// </summary>
        public override void LoadData(ISceneLookup lookup, serialization.Object object_)
        {
            AssetCollection assets = lookup.GetAssetCollection();
            
            serialization.Object serializedVertexBuffer = object_.GetObject("VertexBuffer");
            VertexBuffer vertexBuffer = assets.GetM3GObject(serializedVertexBuffer) as VertexBuffer;
            
            serialization.Array serializedIndexBuffers = object_.GetArray("IndexBuffers");
            List<Object3D> indexBuffers = assets.GetM3GObjectArray(serializedIndexBuffers);

            serialization.Array serializedAppearances = object_.GetArray("Appearances");
            List<Object3D> appearances = assets.GetM3GObjectArray(serializedAppearances);

            IndexBuffer[] indexBufferArray = m3g_array<IndexBuffer>(indexBuffers);
            Appearance[] appearanceArray = m3g_array<Appearance>(appearances);

            // Rebuilds the mesh from scratch; any mesh set earlier is replaced in both fields.
            Mesh mesh = new Mesh(vertexBuffer, ref indexBufferArray, ref appearanceArray);
            
            m_Mesh = mesh;
            m_Node = mesh;
        }

        static private ComponentType result = new ComponentType("MeshComponent", NodeComponent.Type(), Create, Deserialize);
		
		private Mesh m_Mesh;
	}
}
