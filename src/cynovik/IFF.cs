/*
 * Loads an IFF chunk tree from a VFS path or a stream, reading big-endian. It returns null when
 * the file cannot be opened or when IFFChunk.Load flags an error.
 */
using System.IO;


namespace cynovik {
	internal class IFFCodec {
		public static IFFChunk Load(string path)
		{
			// The stream is disposed once the nested Load has built the tree.
			using (Stream stream = VFS.GetVFS().OpenInputStream(path))
			if (stream != null)
			{
				return Load(stream);
			}
			return null;
		}

		public static IFFChunk Load(Stream stream)
		{
			DataInputStreamBigEndian dis = new DataInputStreamBigEndian(stream);
			bool errorstate = false;
			IFFChunk root = IFFChunk.Load(dis, null, ref errorstate);
			if (errorstate) {
				return (IFFChunk) null;
			}
			if ( dis.GetPosition() != -1 && dis.GetSize() != -1 ) {
				int left = dis.GetSize() - dis.GetPosition();
			}
			return root;
		}

		public static void Save(IFFChunk root, string path)
		{
		}
	}


}
