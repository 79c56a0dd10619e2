using System.Collections.Generic;
using microedition.m3g;
using cynovik.m3g;

namespace cynovik
{
	// The named images of an M3G file: each Texture2D of the file is an image under its name.
	public class TexturePack
	{
		private Dictionary<string, TextureImage> m_Images = new Dictionary<string, TextureImage>();

		public static TexturePack Load(string filename, ObjectCache cache)
		{
			TexturePack pack = new TexturePack();
			foreach (Object3D object_ in cache.GetObjects(filename))
			{
				Texture2D texture = object_ as Texture2D;
				if (texture != null && texture.GetImage() != null)
				{
					pack.m_Images[texture.GetName()] = new TextureImage(texture);
				}
			}
			return pack;
		}

		public TextureImage GetImage(string name)
		{
			TextureImage image;
			m_Images.TryGetValue(name, out image);
			return image;
		}

		public void Destructor()
		{
			m_Images.Clear();
		}
	}
}
