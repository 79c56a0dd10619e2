using microedition.m3g;

namespace general.rendering
{
	public class ImageUtilities
	{
		/// <summary>
		/// Queues the textures of the mesh's appearances for upload; the application uploads its queue on FlushUploadTextureQueue.
		/// </summary>
		public static void UploadTexturesForMesh(Renderer renderer, Mesh mesh)
		{
			// A null mesh queues nothing.
			if (mesh != null)
			{
				cynovik.app.Application.GetApplication().AddUploadTextureMesh(mesh);
			}
		}
	}
}
