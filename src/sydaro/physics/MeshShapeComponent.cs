using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using cynovik;
using microedition.m3g;
using cynovik.componentsold;
using cynovik.serialization;

namespace sydaro.physics
{
	/// <summary>
	/// A mesh shape component containing a vertex buffer and its index buffers.
	/// </summary>
	public class MeshShapeComponent : Component
	{
		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public MeshShapeComponent()
		{
			m_VertexBuffer = null;
			m_IndexBuffers = new List<IndexBuffer>();
			m_MaterialNames = new List<string>();
			m_Mesh = null;
		}
		#endregion
		#region Methods

		/// <summary>
		/// Destructor.
		/// </summary>
		public override void Destructor()
		{
			// The mesh is released before the buffers it was built from; null index buffers are
			// skipped.
			if (m_Mesh != null)
			{
				m_Mesh.Destructor();
			}
			m_Mesh = null;

			foreach (IndexBuffer buffer in m_IndexBuffers)
			{
				if (buffer != null)
				{
					buffer.Destructor();
				}
			}
			m_IndexBuffers.Clear();

			if (m_VertexBuffer != null)
			{
				m_VertexBuffer.Destructor();
			}
			m_VertexBuffer = null;

			base.Destructor();
		}

		/// <summary>
		/// Returns the type of the component.
		/// Assumes the Type method has been called.
		/// </summary>
		public static ComponentType Type() { return result; }

		/// <summary>
		/// Creates a new component.
		/// </summary>
		public static Component Create() { return new MeshShapeComponent(); }

		/// <summary>
		/// Loads data for the Component.
		/// </summary>
		/// <param name="lookup">Used to look up previously loaded resources.</param>
		/// <param name="object_">Serializable data.</param>
		public override void LoadData(cynovik.componentsold.ISceneLookup lookup, cynovik.serialization.Object object_)
		{
			AssetCollection collection = lookup.GetAssetCollection();

			// Get the vertex buffer.
			cynovik.serialization.Object vertexBufferAsset = object_.GetObject("VertexBuffer");
			// Debug.Assert fires only in debug builds; elsewhere a missing or non-VertexBuffer
			// asset leaves this null.
			m_VertexBuffer = collection.GetM3GObject(vertexBufferAsset) as VertexBuffer;
			Debug.Assert(m_VertexBuffer != null, "Vertex buffer reference is invalid");

			// Get the index buffers.
			cynovik.serialization.Array indexBuffersAsset = object_.GetArray("IndexBuffers");
			List<Object3D> indexBuffers = collection.GetM3GObjectArray(indexBuffersAsset);
			foreach (Object3D object_m3g in indexBuffers)
			{
				// Entries that are not IndexBuffers are dropped, and the rest are numbered from 0
				// in order. GetMaterialName pairs names by this position.
				IndexBuffer indexBuffer = object_m3g as IndexBuffer;
				if (indexBuffer != null)
				{
					m_IndexBuffers.Add(indexBuffer);
				}
			}

			// Get the material names.
			cynovik.serialization.Array materialsAsset = object_.GetArray("MaterialNames");
			// MaterialNames is optional. When it is absent the list stays empty and
			// GetMaterialName throws for any index.
			if (materialsAsset.IsValid())
			{
				for (int i = 0; i < materialsAsset.Size(); ++i)
				{
					string materialName = materialsAsset.GetObject(i).GetString("Name");
					m_MaterialNames.Add(materialName);
				}
			}
		}

		/// <summary>
		/// Deserializes this component from an serialization.Object.
		/// 
		/// </summary>
		/// <param name="component">The component to deserialize.</param>
		/// <param name="object_">Serializable data.</param>
		/// <param name="sceneDeserializer">Callback to retrieve resources. Also to ensure that dependent components are loaded first.</param>
		public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
		{
			// A component that is not a MeshShapeComponent casts to null, and LoadData then throws
			// NullReferenceException.
			MeshShapeComponent meshShapeComponent = component as MeshShapeComponent;
			meshShapeComponent.LoadData(sceneDeserializer, object_);
		}

		/// <summary>
		/// Returns the component type.
		/// </summary>
		public override ComponentType GetType() { return result; }

		/// <summary>
		/// Returns the vertex buffer.
		/// </summary>
		public VertexBuffer GetVertexBuffer()
		{
			return m_VertexBuffer;
		}

		/// <summary>
		/// Returns the number of index buffers in the mesh.
		/// </summary>
		public int GetIndexBufferCount()
		{
			return m_IndexBuffers.Count;
		}

		/// <summary>
		/// Returns index buffer with the specified index.
		/// </summary>
		public IndexBuffer GetIndexBuffer(int index)
		{
			return m_IndexBuffers[index];
		}

		/// <summary>
		/// Returns the material name for the given index buffer.
		/// </summary>
		public string GetMaterialName(int index)
		{
			// The index must be below the number of names loaded, not only below the index buffer
			// count.
			return m_MaterialNames[index];
		}

		/// <summary>
		/// Returns mesh object that can be used for rendering.
		/// The component retains ownership.
		/// </summary>
		public Mesh GetRenderingMesh()
		{
			// Built once, from the vertex buffer and only the first index buffer. It needs at
			// least one index buffer, else the [0] access throws.
			if (m_Mesh == null)
			{
				int numIndices = GetIndexBufferCount();
				m_Mesh = new Mesh(m_VertexBuffer, m_IndexBuffers[0], null);
			}

			return m_Mesh;
		}

		public override void OnActorAddedToScene(cynovik.componentsold.Scene scene)
		{
			// Nothing to do yet.
		}

		#endregion

		#region Private members
		static ComponentType result = new ComponentType(
				"MeshShapeComponent",
				Component.Type(),
				new ComponentType.CreateCallback(Create),
				new ComponentType.DeserializeCallback(Deserialize));

		// Vertex buffer.
		private VertexBuffer m_VertexBuffer;

		// Index buffer(s).
		private List<microedition.m3g.IndexBuffer> m_IndexBuffers;

		// material name(s), one entry per index buffer  
		private List<string> m_MaterialNames;

		// Mesh.
		private Mesh m_Mesh;

		#endregion
	}
}
