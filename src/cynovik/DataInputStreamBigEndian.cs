/*
 * Reads from a wrapped Stream, exposing its length and position as int and decoding 4-byte
 * big-endian unsigned integers. EndianSwap separately reverses byte order in place for 2-, 4- and
 * 8-byte arrays.
 */
using System;
using System.IO;

namespace cynovik
{
  public struct EndianSwap
  {
    private static void swap(ref byte a, ref byte b) {
      byte t = b;
      b = a;
      a = t;
    }

    public static void SwapBytes2(byte[] bytes)
    {
      swap(ref bytes[0], ref bytes[1]);
    }

    /// <summary>
    /// Reverses the first four bytes in place, so {1,2,3,4} becomes {4,3,2,1}; an array shorter
    /// than four throws.
    /// </summary>
    public static void SwapBytes4(byte[] bytes)
    {
      swap(ref bytes[0], ref bytes[3]);
      swap(ref bytes[1], ref bytes[2]);
    }

    public static void SwapBytes8(byte[] bytes)
    {
      swap(ref bytes[0], ref bytes[7]);
      swap(ref bytes[1], ref bytes[6]);
      swap(ref bytes[2], ref bytes[5]);
      swap(ref bytes[3], ref bytes[4]);
    }
  }

  public class DataInputStreamBigEndian
  {
    private Stream m_Stream;
    
    public DataInputStreamBigEndian(Stream stream)
    {
      m_Stream = stream;
    }
    
    public virtual int GetSize()
    {
      return (int) m_Stream.Length;
    }

    public virtual int Read(byte[] buffer, int n)
    {
      return m_Stream.Read(buffer, 0, n);
    }

    public virtual int GetPosition()
    {
      return (int) m_Stream.Position;
    }

    public virtual void SetPosition(int position, SeekOffset offset)
    {
      // SeekOffset is converted to SeekOrigin by its numeric value.
      m_Stream.Seek(position, (System.IO.SeekOrigin)offset);
    }

		public Boolean Read(out UInt32 v)
		{
			Byte[] b = new Byte[4];
			// On a short read, v is 0 and false is returned, but the stream has still advanced by
			// however many bytes were read.
			if (m_Stream.Read(b, 0, 4) == 4) {
				// The first byte is the most significant, so bytes 0x01 0x02 0x03 0x04 give
				// 0x01020304.
				v = (uint)b[0] << 24 | (uint)b[1] << 16 | (uint)b[2] << 8 | (uint)b[3];
        return true;
			} else {
				v = 0;
        return false;
			}
		}
  }
}
