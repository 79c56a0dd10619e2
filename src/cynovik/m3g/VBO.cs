/*
 * Holds a vertex list, each vertex a position, byte RGBA colour and UV pair, with a modified flag
 * that starts true and a GL object number that starts at 0.
 */
using System.Collections.Generic;

namespace cynovik.m3g
{
	public class VBO {
	
		public class Vertex
		{
		    public float x, y, z;
		    public byte r, g, b, a;
		    public float u, v;
		}
	
		private List<Vertex> m_Vertices;
		private bool m_Modified;
		public uint m_GLObject;
	
		public VBO()
		{
			m_Vertices = new List<Vertex>();
			m_Modified = true;
			m_GLObject = 0;
		}
	
		public VBO(int reserve)
		{
			m_Vertices = new List<Vertex>(reserve);
			m_Modified = true;
			m_GLObject = 0;
		}
	
		/// <summary>
		/// Returns the live list; edits made through it do not set the modified flag.
		/// </summary>
		public List<Vertex> GetVertices()
		{
			return m_Vertices;
		}
	
		public bool IsModified()
		{
			return m_Modified;
		}
	
		public void SetModified()
		{
			m_Modified = true;
		}
	
		public void SetModified(bool modified)
		{
			m_Modified = modified;
		}
	}
}
