/*
 * Holds one node of an IFF chunk tree and parses it from a big-endian stream. Load reads a 4-byte
 * ID and a size, classifies the chunk, and either reads a DATA payload or recursively loads
 * children until the container's size is used up. Any failure sets errorstate and unwinds to a
 * null result. Sizes are recomputed from the tree via GetSize/GetChunkSize, property lookup climbs
 * through LIST ancestors, and AddChild/AddProperty/Create build trees in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace cynovik {
	public class IFFChunk {
		public enum Type { FORM, LIST, CAT, PROP, FILLER, DATA, UNKNOWN };
		
		protected String m_Name;
		protected byte[] m_Data;
		/// <summary>
		/// For DATA, the payload length. For containers, the bytes of filler children absorbed
		/// while loading, since those are not kept as children.
		/// </summary>
		protected UInt32 m_DataSize;
		protected IFFChunk m_Parent;
		protected IFFChunk.Type m_Type;
		protected List<IFFChunk> m_Children;

		protected IFFChunk(IFFChunk parent) {
			m_Name = null;
			m_Data = null;
			m_DataSize = 0;
			m_Parent = parent;
			m_Type = IFFChunk.Type.UNKNOWN;
			m_Children = new List<IFFChunk>();
		}


		
		public static IFFChunk Load(DataInputStreamBigEndian stream, IFFChunk parent, ref bool errorstate)
		{
			byte[] buf = new byte[4];
			if (stream.Read(buf, 4) != 4)
			{
				errorstate = true;
				return null;
			}

			IFFChunk.Type type = Type.UNKNOWN;
			UInt32 size = 0;
			if (buf[0] == 'F' && buf[1] == 'O' && buf[2] == 'R' && buf[3] == 'M')
			{
				type = IFFChunk.Type.FORM;
			}
			else if (buf[0] == ' ' && buf[1] == ' ' && buf[2] == ' ' && buf[3] == ' ')
			{
				type = IFFChunk.Type.FILLER;
				stream.Read(out size);
				// A filler chunk is skipped: the size is padded to even and the header term
				// cancels the -8, so size 5 skips 6 bytes. A childless FILLER node is returned so
				// the caller can count its bytes.
				stream.SetPosition((int)((size + 1) & ~1u) + (int)IFFChunk.GetHeaderSize(type) - 8,
					SeekOffset.CURRENT);
				IFFChunk chunk = new IFFChunk(parent);
				chunk.m_Type = IFFChunk.Type.FILLER;
				chunk.m_DataSize = size;
				return chunk;
			}
			else if (buf[0] == 'C' && buf[1] == 'A' && buf[2] == 'T' && buf[3] == ' ')
			{
				type = IFFChunk.Type.CAT;
			}
			else if (buf[0] == 'L' && buf[1] == 'I' && buf[2] == 'S' && buf[3] == 'T')
			{
				type = IFFChunk.Type.LIST;
			}
			else if (buf[0] == 'P' && buf[1] == 'R' && buf[2] == 'O' && buf[3] == 'P')
			{
				type = IFFChunk.Type.PROP;
				// The 4 bytes after "PROP" overwrite buf, so they, not "PROP", become this chunk's
				// name; property lookup matches on that name.
				if (stream.Read(buf, 4) != 4)
				{
					errorstate = true;
					return null;
				}
			}
			else if ((buf[0] == 'F' && buf[1] == 'O' && buf[2] == 'R' && buf[3] >= '1' && buf[3] <= '9') ||
				(buf[0] == 'L' && buf[1] == 'I' && buf[2] == 'S' && buf[3] >= '1' && buf[3] <= '9') ||
				(buf[0] == 'C' && buf[1] == 'A' && buf[2] == 'T' && buf[3] >= '1' && buf[3] <= '9'))
			{
				stream.Read(out size);
				// Chunks such as "FOR1" or "LIS3" are skipped in the stream but reported as an
				// error.
				stream.SetPosition((int)((size + 1) & ~1u) + (int)IFFChunk.GetHeaderSize(IFFChunk.Type.FORM) - 8, SeekOffset.CURRENT);
				errorstate = true;
				return null;
			}
			else type = IFFChunk.Type.DATA;

			stream.Read(out size);
			// A DATA chunk cannot be the root, and a PROP must sit directly under a LIST and be at
			// least 8 bytes long.
			if ( type == IFFChunk.Type.DATA && parent == null ) {
				errorstate = true;
				return null;
			}
			
			if ( type == IFFChunk.Type.PROP ) {
				if ( parent == null || parent.GetChunkType() != IFFChunk.Type.LIST ) {
					errorstate = true;
					return null;
				}
				if ( size < 8 ) {
					errorstate = true;
					return null;
				}
			}
			else if ( type == IFFChunk.Type.FORM ) {
				if ( parent != null ) {
					IFFChunk.Type typeParent = parent.GetChunkType();
				}
			}
			IFFChunk newChunk = new IFFChunk(parent);
			char[] charName = new char[4] { (char) buf[0], (char) buf[1], (char) buf[2], (char) buf[3] };
			newChunk.m_Name = new String(charName);
			newChunk.m_Type = type;
			newChunk.m_DataSize = (type == IFFChunk.Type.DATA) ? size : 0;
			if ( type != IFFChunk.Type.DATA ) {
				int bytesLeft = (int)size;
				// Reads children until fewer than 8 bytes remain, subtracting each child's full
				// GetSize (header plus padded body). A failed child makes the whole subtree null.
				while (bytesLeft >= 8) {
					IFFChunk child = IFFChunk.Load(stream, newChunk, ref errorstate);
					if ( child == null || errorstate ) {
						newChunk = null;
						return null;
					}
					bytesLeft -= (int)child.GetSize();
					if ( child.GetChunkType() == IFFChunk.Type.FILLER ) {
						// Filler bytes are added to the parent's m_DataSize so GetChunkSize still
						// counts them.
						newChunk.m_DataSize += child.GetSize();
						child = null;
					}
					else {
						newChunk.m_Children.Add(child);
					}
				}
			}
			else {
				newChunk.m_Data = new byte[newChunk.m_DataSize];
				if (stream.Read(newChunk.m_Data, (int)newChunk.m_DataSize) != (int) newChunk.m_DataSize) {
					newChunk = null;
					errorstate = true;
					return null;
				}
				// An odd payload is followed by one pad byte that is skipped so the next chunk
				// starts on an even offset.
				if ((newChunk.m_DataSize & 1) != 0) {
					stream.SetPosition(1, SeekOffset.CURRENT);
				}
			}
			return newChunk;
		}
		
		
		protected static UInt32 GetHeaderSize(IFFChunk.Type type)
		{
			if (type == IFFChunk.Type.PROP)
			{
				// A PROP header holds the ID, the property type word and the size.
				return 12;
			}
			return 8;
		}
		
		protected UInt32 GetHeaderSize()
		{
			return IFFChunk.GetHeaderSize(this.m_Type);
		}


		/// <summary>
		/// Full on-disk footprint: a DATA chunk with 5 bytes gives 8 + 6 = 14, and a FORM holding
		/// only it gives 8 + 14 = 22.
		/// </summary>
		protected UInt32 GetSize()
		{
			UInt32 num = this.GetChunkSize();
			if ((num & 1) != 0)
			{
				num += 1;
			}
			return (this.GetHeaderSize() + num);
		}
		
		
		public String GetChunkName()
		{
			return this.m_Name;
		}
		
		public IFFChunk.Type GetChunkType()
		{
			return this.m_Type;
		}
		
		/// <summary>
		/// For containers, filler bytes in m_DataSize plus every child's full size, computed
		/// recursively.
		/// </summary>
		public UInt32 GetChunkSize()
		{
			UInt32 dataSize = this.m_DataSize;
			if (this.m_Type == IFFChunk.Type.DATA)
			{
				return dataSize;
			}
			for (int i = 0; i < this.GetChildCount(); i++)
			{
				UInt32 childSize = this.m_Children[i].GetSize();
				dataSize += childSize;
			}
			return dataSize;
		}
		
		public byte[] GetChunkData()
		{
			return this.m_Data;
		}
		
		public Stream GetDataStream()
		{
			if (this.m_Data != null)
			{
				return new MemoryStream(this.m_Data, 0, (int)this.m_DataSize);
			}
			// A FORM wrapping a single DATA child exposes that child's payload; other chunks
			// without data return null.
			if (this.m_Type == IFFChunk.Type.FORM && this.GetChildCount() == 1 && this.m_Children[0].GetChunkType() == IFFChunk.Type.DATA)
			{
				return this.m_Children[0].GetDataStream();
			}
			return null;
		}
		
		public List<IFFChunk> GetChildren()
		{
			return this.m_Children;
		}
		
		public UInt32 GetChildCount()
		{
			return (UInt32) ( this.m_Children.Count);
		}
		
		public IFFChunk GetChild(UInt32 index)
		{
			if (index < this.m_Children.Count)
			{
				return this.m_Children[(int) index];
			}
			return null;
		}
		
		/// <summary>
		/// Looks at direct children first, then asks the parent for a property named name, passing
		/// this chunk's name as the type with relaxed matching.
		/// </summary>
		public IFFChunk GetNamedChild(String name)
		{
			for (int i = 0; i < this.m_Children.Count; i++)
			{
				if (this.m_Children[i].GetChunkName() == name)
				{
					return this.m_Children[i];
				}
			}
			if (this.m_Parent != null)
			{
				return this.m_Parent.GetNamedProperty(name, this.m_Name, true);
			}
			return null;
		}
		
		/// <summary>
		/// In a LIST, looks for PROP children whose first child is named name. A PROP named type is
		/// returned at once, while one named with four spaces is kept as a fallback (the last such
		/// match) for relaxed lookups. Otherwise the search moves to the parent, comparing against
		/// this chunk's name.
		/// </summary>
		public IFFChunk GetNamedProperty(String name, String type, bool relaxed)
		{
			if (this.m_Type == IFFChunk.Type.LIST)
			{
				IFFChunk typeChunk = null;
				for (int i = 0; i < this.m_Children.Count; i++)
				{
					if (this.m_Children[i].GetChunkType() == IFFChunk.Type.PROP && this.m_Children[i].GetChildCount() > 0 && this.m_Children[i].GetChild(0).GetChunkName() == name)
					{
						if (this.m_Children[i].GetChunkName() == type)
						{
							return this.m_Children[i];
						}
						if (this.m_Children[i].GetChunkName() == "    ")
						{
							typeChunk = this.m_Children[i];
						}
					}
				}
				if (relaxed && typeChunk != null)
				{
					return typeChunk;
				}
			}
			if (this.m_Parent != null)
			{
				return this.m_Parent.GetNamedProperty(name, this.m_Name, relaxed);
			}
			return null;
		}
		
		/// <summary>
		/// Strict variant: only PROPs named with four spaces match, checked in each LIST up the
		/// ancestor chain.
		/// </summary>
		public IFFChunk GetNamedProperty(String name)
		{
			if (this.m_Type == IFFChunk.Type.LIST)
			{
				for (int i = 0; i < this.m_Children.Count; i++)
				{
					if (this.m_Children[i].GetChunkType() == IFFChunk.Type.PROP && this.m_Children[i].GetChildCount() > 0 && this.m_Children[i].GetChild(0).GetChunkName() == name && this.m_Children[i].GetChunkName() == "    ")
					{
						return this.m_Children[i];
					}
				}
			}
			if (this.m_Parent != null)
			{
				return this.m_Parent.GetNamedProperty(name);
			}
			return null;
		}
		
		public IFFChunk GetParent()
		{
			return this.m_Parent;
		}
		
		public IFFChunk AddChild(IFFChunk.Type type, String name)
		{
			// DATA, FILLER and PROP chunks take no new container children; names longer than 4
			// characters are truncated.
			if (this.m_Type == IFFChunk.Type.DATA || this.m_Type == IFFChunk.Type.FILLER || this.m_Type == IFFChunk.Type.PROP)
			{
				return null;
			}
			IFFChunk chunk = new IFFChunk(this);
			chunk.m_Name = ((name.Length > 4) ? name.Substring(0, 4) : name);
			chunk.m_Type = type;
			this.m_Children.Add(chunk);
			return chunk;
		}
		
		public IFFChunk AddChild(byte[] data, UInt32 datasize, String name)
		{
			// PROP is allowed here so AddProperty can attach its DATA child; the first datasize
			// bytes of data are copied.
			if (this.m_Type == IFFChunk.Type.DATA || this.m_Type == IFFChunk.Type.FILLER)
			{
				return null;
			}
			IFFChunk chunk = new IFFChunk(this);
			chunk.m_Name = ((name.Length > 4) ? name.Substring(0, 4) : name);
			chunk.m_Type = IFFChunk.Type.DATA;
			chunk.m_DataSize = datasize;
			chunk.m_Data = new byte[datasize];
			for (int i = 0; i < datasize; i++)
			{
				chunk.m_Data[i] = data[i];
			}
			this.m_Children.Add(chunk);
			return chunk;
		}
		
		public IFFChunk AddProperty(byte[] data, UInt32 datasize, String name)
		{
			return AddProperty(data, datasize, name, "    ");
		}
		
		/// <summary>
		/// Only on a LIST: creates a PROP named type holding a DATA child named name, and returns
		/// that DATA child.
		/// </summary>
		public IFFChunk AddProperty(byte[] data, UInt32 datasize, String name, String type)
		{
			if (this.m_Type != IFFChunk.Type.LIST)
			{
				return null;
			}
			IFFChunk prop = AddChild(IFFChunk.Type.PROP, type);
			return prop.AddChild(data, datasize, name);
		}

		public static IFFChunk Create(IFFChunk.Type type)
		{
			return IFFChunk.Create(type, "");
		}
		
		/// <summary>
		/// Creates a root chunk with no parent; the name is not truncated here.
		/// </summary>
		public static IFFChunk Create(IFFChunk.Type type, String name)
		{
			IFFChunk chunk = new IFFChunk(null);
			chunk.m_Name = name;
			chunk.m_Type = type;
			return chunk;
		}
		
		public static IFFChunk Create(String name, byte[] data, UInt32 datasize)
		{
			IFFChunk chunk = new IFFChunk(null);
			chunk.m_Name = name;
			chunk.m_Type = IFFChunk.Type.DATA;
			chunk.m_DataSize = datasize;
			chunk.m_Data = new byte[datasize];
			Array.Copy(data, chunk.m_Data, (int)datasize);
			return chunk;
		}
		
		public int FindChild(String name)
		{
			for (int i = 0; i < this.m_Children.Count; i++)
			{
				if (this.m_Children[i].GetChunkName() == name)
				{
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Returns false when index is at or past the end.
		/// </summary>
		public bool DeleteChild(int index)
		{
			if (index < this.m_Children.Count)
			{
				this.m_Children.RemoveAt(index);
				return true;
			}
			return false;
		}
	}


}
