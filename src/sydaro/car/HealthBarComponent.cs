/*
 * Builds a two-part bar from flat textured quads, an empty section covering 25 to 100 percent and
 * a filled section covering 0 to 25 percent, each wrapped in its own mesh component. The type
 * record carries create and deserialize callbacks so the component system can construct it by
 * type; deserialization reads nothing and the listener handles no events.
 */
using System;
using System.IO;

using cynovik.serialization;
using cynovik.debug;

using microedition.m3g;


namespace sydaro
{
	namespace car
	{
		public class HealthBarComponent : cynovik.componentsold.Component, cynovik.IEventListener
		{
			private Mesh m_FilledBarMesh;

			private Mesh m_EmptyBarMesh;
			
			private cynovik.componentsold.m3g.MeshComponent m_FilledBarMeshComponent;
			
			private cynovik.componentsold.m3g.MeshComponent m_EmptyBarMeshComponent;

			
			private static cynovik.componentsold.ComponentType result = new cynovik.componentsold.ComponentType("HealthBarComponent", cynovik.componentsold.Component.Type(), new cynovik.componentsold.ComponentType.CreateCallback(HealthBarComponent.Create), new cynovik.componentsold.ComponentType.DeserializeCallback(HealthBarComponent.Deserialize));

			public HealthBarComponent()
			{
				// One Appearance is shared by both meshes, so any change to it shows on both
				// sections.
				Appearance appearance = new Appearance();
				
				// The two ranges meet at 25 percent, so the sections abut without overlapping.
				this.m_EmptyBarMesh = CreateBarMesh(appearance, 25.0f, 100.0f);
				this.m_FilledBarMesh = CreateBarMesh(appearance, 0.0f, 25.0f);
				
				this.m_FilledBarMeshComponent = new cynovik.componentsold.m3g.MeshComponent(this.m_FilledBarMesh);
				this.m_EmptyBarMeshComponent = new cynovik.componentsold.m3g.MeshComponent(this.m_EmptyBarMesh);
			}
			
			public new static cynovik.componentsold.ComponentType Type()
			{
				return result;
			}

			public override cynovik.componentsold.ComponentType GetType()
			{
				return Type();
			}

			public static cynovik.componentsold.Component Create()
			{
				return new HealthBarComponent();
			}

			public static void Deserialize(cynovik.componentsold.Component component, cynovik.serialization.Object object_, cynovik.componentsold.SceneDeserializer sceneDeserializer)
			{
			}
	
			// Begin IEventListener
			public virtual bool OnEvent(cynovik.Event event_)
			{
				return false;
			}
			// End IEventListener

			// Begin Component
			public override void OnActorAddedToScene(cynovik.componentsold.Scene scene)
			{
			}
			
			public override void AddRequiredComponents(cynovik.componentsold.Actor actor)
			{
			}
			// End Component
			
			// Begin Class Functions
			private Mesh CreateBarMesh(Appearance appearance, float minPercentage, float maxPercentage)
			{
				// width becomes the constant z of every vertex, and height the span along x that
				// the percentages divide.
				float width = 2.3f;
				float height = 2.0f;
				
				// Percent maps onto x from -1 at 0 to 1 at 100: for the empty section, min 25
				// gives front = -1 + 0.01*25*2 = -0.5 and max 100 gives back = 1.
				float front = -height / 2.0f + 0.01f * minPercentage * height;
				float back = -height / 2.0f + 0.01f * maxPercentage * height;
				
		        // Texture coordinates follow the same corner order as the positions, so each
		        // section is mapped with the whole texture regardless of its length.
		        VertexArray textureCoordinates = new VertexArray( 4, 2, 4);
		        float[] texData ={ 0.0f, 0.0f,
		            				0.0f, 1.0f,
		            				1.0f, 1.0f,
		            				1.0f, 0.0f } ;
		            				
		        textureCoordinates.Set(0, 4, texData);
		        
				VertexArray vertices = new VertexArray ( 4, 3, 4 );
		        float[] vertexData = {
		            0.0f, -1.0f, 0.0f,
		            0.0f, 1.0f, 0.0f,
		            0.0f, 1.0f, 0.0f,
		            0.0f, -1.0f, 0.0f };
		        // Only x and z of the template are overwritten; the y values -1, 1, 1, -1 stay,
		        // giving corners (front,-1), (front,1), (back,1), (back,-1) in the plane z =
		        // width.
		        vertexData[0] = front;
		        vertexData[2] = width;
		        vertexData[3] = front;
		        vertexData[5] = width;
		        vertexData[6] = back;
		        vertexData[8] = width;
		        vertexData[9] = back;
		        vertexData[11] = width;
		        vertices.Set ( 0, 4, vertexData );

		        // Triangles 2-1-0 and 0-3-2 share the diagonal from corner 0 to corner 2 and
		        // together cover the quad.
		        IndexBuffer indices = new IndexBuffer ( 8, 2, new int[]{ 2, 1, 0, 0, 3, 2 } );

		        VertexBuffer vertexBuffer = new VertexBuffer ();
		        vertexBuffer.SetPositions ( vertices, 1.0f, null );
		        vertexBuffer.SetTexCoords ( 0, textureCoordinates, 1.0f, null  );
		        
		        return new Mesh(vertexBuffer, indices, appearance);
			}
			// End Class Functions
		}
	}
}
