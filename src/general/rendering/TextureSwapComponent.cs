using microedition.m3g;
using cynovik.componentsold;
using cynovik.componentsold.m3g;

namespace general.rendering
{
	/// <summary>
	/// Puts the texture of the named image file on every submesh of its actor's mesh.
	/// </summary>
	public class TextureSwapComponent : Component
	{
		private static ComponentType result = new ComponentType("TextureSwapComponent", Component.Type(), Create, Deserialize);

		private string m_TextureFilename;

		public static ComponentType Type()
		{
			return result;
		}

		public override ComponentType GetType()
		{
			return Type();
		}

		public static Component Create()
		{
			return new TextureSwapComponent();
		}

		public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
		{
			TextureSwapComponent swap = (TextureSwapComponent)component;
			// Only the name is stored here; the texture is put on the mesh only when
			// SetTextureFilename runs.
			swap.m_TextureFilename = object_.GetString("TextureFilename");
		}

		public void SetTextureFilename(string filename)
		{
			m_TextureFilename = filename;

			MeshComponent meshComponent = GetActor() == null ? null : GetActor().GetMeshComponent();
			Mesh mesh = meshComponent == null ? null : meshComponent.GetMesh();
			// With no actor, mesh component or mesh, or an empty name, the name is kept and
			// nothing is loaded.
			if (mesh == null || filename == null || filename.Length == 0)
			{
				return;
			}

			// Each call loads the file again into a new object cache and expects the first loaded
			// object to be an Image2D.
			Image2D image = Image2D.m3g_cast(new cynovik.m3g.Loader(new cynovik.m3g.ObjectCache()).Load(filename)[0]);
			image.LoadTexture();
			Texture2D texture = new Texture2D(image);
			for (int i = 0; i < mesh.GetSubmeshCount(); i++)
			{
				Appearance appearance = mesh.GetAppearance(i);
				if (appearance != null)
				{
					// One texture object is shared by every submesh in texture unit 0; submeshes
					// without an appearance are skipped.
					appearance.SetTexture(0, texture);
				}
			}
		}
	}
}
