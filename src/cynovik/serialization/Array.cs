/*
 * Represents an array stored in a Database as a handle made of the database and an object index.
 * Reads go through the database, which returns a byte buffer and the offset of the object's data.
 * Element i lies after the array header, at i times the stride, and the header supplies the
 * element count and type. Equality compares database and index, not contents. Clone resizes to the
 * source's length, lets the database clone nested structs, then fills each slot: nested arrays and
 * objects are deep-cloned and their new indices written, strings are looked up again, and plain
 * values are copied byte for byte.
 */
using System;
using System.IO;
using cynovik.serialization;
using cynovik.serialization.binary;
using cynovik.serialization.internal_;
using cynovik.serialization.serialization;


namespace cynovik.serialization
{
    public class Array : ObjectBase<Array, int>, ObjectBaseInterface<int>, IComparable<Array>
    {
		/// <summary>
		/// Element type and its byte width, read once by the database constructor; the
		/// parameterless constructor sets the type to unknown and the stride to 0.
		/// </summary>
		private FieldType m_Type;
		private int m_Stride;

        /// <summary>
        /// Shared scratch definitions re-initialised on each use; temp is only asked for its header
        /// size.
        /// </summary>
        private static ArrayObjectDefinition arrayObjectDefinition = new ArrayObjectDefinition();
        private static ArrayObjectDefinition temp = new ArrayObjectDefinition();


        public Array()
        {
            m_Type = new FieldType(PrimitiveType.PrimitiveTypeUnknown);
            m_Stride = 0;
        }

		
		/// <summary>
		/// An index of -1 marks an array that is not bound to a stored object.
		/// </summary>
		public bool IsValid()
		{
			return m_ObjectIndex != -1;
		}


		/// <summary>
		/// Unbound arrays report 0 elements, so loops over Size do nothing for them.
		/// </summary>
		public int Size()
        {
            if (!IsValid()) 
            {
                return 0;
            }

            int index;
            byte[] data = GetData(out index);
            arrayObjectDefinition.Init(data, index);
            return arrayObjectDefinition.GetSize();
        }


        public FieldType GetType()
        {
            return m_Type;
        }


        /// <summary>
        /// Does nothing when the size is unchanged; otherwise the database resizes the stored
        /// object through its header.
        /// </summary>
        public void Resize(int size)
        {
            if (size == Size())
            {
                return;
            }

            ObjectHeaderDefinition objectHeaderDefinition = GetObjectHeaderDefinition();

            m_Db.ResizeArray(objectHeaderDefinition, size);
        }


        /// <summary>
        /// Linear scan that returns the first matching index, or -1 when nothing matches or the
        /// array is unbound.
        /// </summary>
        public int Find<T>(T value) 
			where T : IComparable<T>, new()
        {
            int size = Size();
            for (int i=0; i<size; i++)
            {
                if (Get<T>(i).CompareTo(value) == 0)
                {
                    return i;
                }
            }

            return -1;
        }
		
		
		public int Find(string value)
        {
            int size = Size();
            for (int i=0; i<size; i++)
            {
                if (Get(i).CompareTo(value) == 0)
                {
                    return i;
                }
            }

            return -1;
        }


		/// <summary>
		/// Removes only the first match.
		/// </summary>
		public void Remove<T>(T value) 
			where T : IComparable<T>, new()
        {
            int index = Find<T>(value);
            if (index != -1)
            {
                RemoveAtIndex(index);
            }
        }


		public void Remove(string value)
        {
            int index = Find(value);
            if (index != -1)
            {
                RemoveAtIndex(index);
            }
        }


        public void RemoveAtIndex(int index)
        {
            ObjectHeaderDefinition objectHeaderDefinition = GetObjectHeaderDefinition();

            m_Db.RemoveArrayElement(objectHeaderDefinition, index);
        }
		
		
		public void Clone(Array other)
        {
            // Resizing first makes every index below other.Size() valid here, because GetData
            // returns null outside the range. Structs are cloned before the slots are filled.
            Resize(other.Size());
            
            InternalCloneStructs(other);            
            
            InternalClone(other);
        }
		
		
		public static bool operator ==(Array first, Array other)
        {
			// Casting to object avoids calling this operator recursively; two nulls are equal, one
			// null is not.
			if ((object)first == null || (object)other == null)
			{
				return (object)first == (object)other;
			}
			// Two handles are equal when they point at the same stored object, even if they were
			// created separately.
			return first.m_Db == other.m_Db && first.m_ObjectIndex == other.m_ObjectIndex;
        }
		
		
        public static bool operator !=(Array first, Array other)
        {
            return !(first == other);
        }


        public override bool Equals(object b)
        {
            return b is Array && this == b as Array;
        }
		
		
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
		
		
		/// <summary>
		/// Gives 0 for the same stored array and -1 otherwise, so it tests identity and imposes no
		/// order.
		/// </summary>
		public virtual int CompareTo(Array other)
        {
            if (this == other)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
	


        public FieldType GetFieldType(int index)
        {
            return m_Type;
        }

        /// <summary>
        /// Offset is data start plus header size plus index times stride: with data at 100, an
        /// 8-byte header and stride 4, index 3 gives 120. Out-of-range indices return null with
        /// offset 0.
        /// </summary>
        public byte[] GetData(int index, out int ind)
        {
            ind = 0;
            if (index >= 0 && index < Size())
            {
                byte[] bytes = GetData(out ind);
                ind += (temp.GetBufferSize() + index * m_Stride);

                return bytes;
            }
            return null;
        }

        public byte[] GetDataForWrite(int index, FieldType fieldType, out int ind)
        {
            return GetData(index, out ind);
        }

        public int GetDataOffset()
        {
            return 0;
        }

        public FieldType GetFieldTypeForWrite<T>(int index, T value) 
			where T : IComparable<T>, new()
        {
            return m_Type;
        }

        public FieldType GetFieldTypeForWrite(int index, string value)
        {
            return m_Type;
        }

        public Array(Database db, int objectIndex) : base(db, objectIndex) 
		{
            // Reads the element type from the stored header and asks the database for that type's
            // stride.
            if (m_ObjectIndex != -1)
            {
                int index;
                byte[] data = GetData(out index);
                ArrayObjectDefinition objectDefinition = new ArrayObjectDefinition(data, index);
                m_Type = objectDefinition.GetType();

                m_Stride = m_Db.GetFieldStride(m_Type);
            }
        }

        private byte[] GetData(out int ind)
        {
            ObjectHeaderDefinition objectHeaderDefinition = GetObjectHeaderDefinition();
            return m_Db.GetObjectData(objectHeaderDefinition, out ind);
        }

        private ObjectHeaderDefinition GetObjectHeaderDefinition()
        {
            return m_Db.GetObjectHeaderDefinition(m_ObjectIndex);
        }





		/// <summary>
		/// For array and reference element types, each object the source refers to is passed to the
		/// database's struct cloning; other element types need nothing here.
		/// </summary>
		public void InternalCloneStructs(Array other)
        {            
            if (m_Type.primitiveType == PrimitiveType.PrimitiveTypeArray)
            {
                for (int i = 0; i < other.Size(); i++)
                {
                    Array array = other.GetArray(i);
                    
                    GetDatabase().CloneObjectStructs(array);
                }
            }
            else if (m_Type.primitiveType == PrimitiveType.PrimitiveTypeReference)
            {
                for (int i = 0; i < other.Size(); i++)
                {
                    Object o = other.GetObject(i);
                    
                    if (o.GetDatabase().ObjectIsArray(o))
                    {
                        GetDatabase().CloneObjectStructs(other.GetArray(i));
                    }
                    else
                    {
                        GetDatabase().CloneObjectStructs(o);
                    }
                }
            }
        }
		

		public void InternalClone(Array other)
        {            
            // Each nested array is deep-cloned and its new object index written as a 4-byte
            // integer into this array's slot. The MemoryStream wraps the database buffer, so the
            // write changes the stored data in place.
            if (m_Type.primitiveType == PrimitiveType.PrimitiveTypeArray)
            {
                for (int i = 0; i < other.Size(); i++)
                {
                    Array array = GetDatabase().CloneObject(other.GetArray(i));

                    int index;
                    byte[] bits = GetData(i, out index);
                    MemoryStream stream = new MemoryStream(bits, index, 4);
                    BinaryWriter writer = new BinaryWriter(stream);
                    writer.Write(array.GetObjectIndex());
                }
            }
            else if (m_Type.primitiveType == PrimitiveType.PrimitiveTypeReference)
            {
                for (int i = 0; i < other.Size(); i++)
                {
                    Object other_o = other.GetObject(i);
                    
                    // A reference slot may hold an array or a plain object, and the source
                    // object's database decides which clone path applies.
                    if (other_o.GetDatabase().ObjectIsArray(other_o))
                    {
                        Array array = GetDatabase().CloneObject(other.GetArray(i));
                        
                        int index;
                        byte[] bits = GetData(i, out index);
                        MemoryStream stream = new MemoryStream(bits, index, 4);
                        BinaryWriter writer = new BinaryWriter(stream);
                        writer.Write(array.GetObjectIndex());
                    }
                    else
                    {
                        Object o = GetDatabase().CloneObject(other_o);
                        
                        int index;
                        byte[] bits = GetData(i, out index);
                        MemoryStream stream = new MemoryStream(bits, index, 4);                                    
                        BinaryWriter writer = new BinaryWriter(stream);
                        writer.Write(o.GetObjectIndex());
                    }
                }
            }
            else if (m_Type.primitiveType == PrimitiveType.PrimitiveTypeInlineStruct)
            {
                for (int i=0; i<other.Size(); i++)
                {
                    // For inline structs, Read fills o for slot i, which is then cloned from the
                    // source element; no object index is written here.
                    Object o = new Object(m_Db, -1);
                    Read<Object>(i, ref o);
                    o.Clone(other.GetObject(i));
                }
            }
            else if (m_Type.primitiveType == PrimitiveType.PrimitiveTypeString)
            {
                for (int i = 0; i < other.Size(); i++)
                {
                    string s = other.GetString(i);
                    // Strings are stored as indices from the database's GetString, written as 16
                    // bits; the cast keeps only the low 16 bits of a larger index.
                    int stringIndex = GetDatabase().GetString(s);

                    int index;
                    byte[] bits = GetData(i, out index);
                    MemoryStream stream = new MemoryStream(bits, index, 2);
                    BinaryWriter writer = new BinaryWriter(stream);
                    writer.Write((UInt16)stringIndex);
                }
            }
            else
            {
                for (int i=0; i<other.Size(); i++)
                {
                    // Plain values are copied byte for byte at the field size for this type. The
                    // writer's stream is bound to its offset before index is reused for the source
                    // offset.
                    int size = GetDatabase().GetFieldSize(m_Type);

                    int index;
                    byte[] bits = GetData(i, out index);
                    MemoryStream stream = new MemoryStream(bits, index, size);
                    BinaryWriter writer = new BinaryWriter(stream);
                    
                    byte[] otherBits = other.GetData(i, out index);
                    
                    MemoryStream otherStream = new MemoryStream(otherBits, index, size);
                    BinaryReader reader = new BinaryReader(otherStream);
                                    
                    writer.Write(reader.ReadBytes(size));
                }
            }
        }		
    }
}
