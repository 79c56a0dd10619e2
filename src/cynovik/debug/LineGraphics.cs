/*
 * Batches debug line segments into one fixed-size vertex buffer and draws them in a single render
 * call. The draw methods only append vertex pairs, and they drop segments once the buffer is
 * nearly full. Flush submits the pending pairs as line primitives and empties the batch, so lines
 * accumulate between Flush calls. GetLineGraphics hands out one shared instance.
 */
using System.IO;
using Vectormath.Aos;
using microedition.m3g;

namespace cynovik.debug {
	class LineGraphics {
		private const int DEFAULT_VERTEX_CAPACITY = 16;
		private const int LINE_PRIMITIVE_TYPE = 9;
		private Appearance m_Appearance;
		private VertexBuffer m_VertexBuffer;
		private IndexBuffer m_IndexBuffer;
		private VertexArray m_PositionArray;
		private VertexArray m_ColorArray;
		private int m_VertexCapacity;
		private int m_VertexCount;

		static private LineGraphics lg;

		public LineGraphics() : this(DEFAULT_VERTEX_CAPACITY) {
		}
		public LineGraphics(int capacity) {
			m_Appearance = new Appearance();

			// Assumes buffered as separate pairs
			// Create the IndexBuffer
			m_VertexCapacity = capacity;
			m_VertexCount = 0;
			// The index list is the identity 0..capacity-1, so vertex pair n forms line n and the
			// list never needs rewriting.
			short[] lineIndices = new short[m_VertexCapacity];
			for (int i = 0; i < m_VertexCapacity; ++i) {
				lineIndices[i] = (short)i;
			}
			m_IndexBuffer = new IndexBuffer(LINE_PRIMITIVE_TYPE, m_VertexCapacity / 2, 0);
			m_IndexBuffer.SetIndices(lineIndices);

			// Create the VertexBuffer
			m_PositionArray = new VertexArray(m_VertexCapacity, 4, 4);
			m_ColorArray    = new VertexArray(m_VertexCapacity, 4, 1);
			m_VertexBuffer  = new VertexBuffer();
			m_VertexBuffer.SetPositions(m_PositionArray, 1.0f, null);
			m_VertexBuffer.SetColors(m_ColorArray);

			// Create the Appearance
			m_Appearance.SetPolygonMode(new PolygonMode());
			m_Appearance.GetPolygonMode().SetCulling(PolygonMode.CULL_NONE);
			m_Appearance.SetCompositingMode(new CompositingMode());
			m_Appearance.GetCompositingMode().SetBlending(CompositingMode.ALPHA);
			m_Appearance.GetCompositingMode().SetAlphaWriteEnable(false);
			m_Appearance.GetCompositingMode().SetDepthWriteEnable(false);
			m_Appearance.GetCompositingMode().SetDepthTestEnable(false);
		}
		public void DrawLine(Vector3 p1, Vector3 p2, Color color) {
			DrawLine(p1, p2, color, color);
		}
		public void DrawLine(Vector3 p1, Vector3 p2, Color c1, Color c2) { 
			// A pair is rejected once the count reaches capacity minus two: with capacity 16, at
			// most 14 vertices (7 segments) are stored per batch.
			if (m_VertexCount + 2 >= m_VertexCapacity) {
				return;
			}
			byte[] colorBytes = new byte[8];
			// BinaryWriter writes each 32-bit ABGR value little-endian into the 8 color bytes,
			// giving one 4-byte color per vertex.
			BinaryWriter writer = new BinaryWriter(new MemoryStream(colorBytes));
			writer.Write((int)c1.GetABGR());
			writer.Write((int)c2.GetABGR());
			Vector4[] linePositions = new Vector4[]{
				new Vector4(p1.mX, p1.mY, p1.mZ, 1f),
				new Vector4(p2.mX, p2.mY, p2.mZ, 1f)
			};
			m_ColorArray.SetNoCheckLength(m_VertexCount, 2, colorBytes);
			m_PositionArray.SetNoCheckLength(m_VertexCount, 2, linePositions);
			m_VertexCount += 2;
		}

		public void DrawArrow(Vector3 p1, Vector3 p2, Color color) {
			float arrowHeadWidth = 0.1f; // arrow heads are this wide
			Vector3 p1p2dir = Vector3.normalize(p2 - p1);
			Vector3 n1 = Vector3.cross(p1p2dir, Vector3.yAxis());
			// If the direction is nearly parallel to the y axis, the cross product is too short,
			// so the x axis is used instead to build a perpendicular.
			if (Vector3.lengthSqr(n1) < 0.1f)
				n1 = Vector3.cross(p1p2dir, Vector3.xAxis());
			n1 = Vector3.normalize(n1);
			Vector3 n2 = Vector3.cross(p1p2dir, n1);
			Vector3 arrowShoulder = p2 - p1p2dir * arrowHeadWidth;

			// One arrow takes five segments, or ten vertices. Each segment is checked separately,
			// so a nearly full batch can keep the shaft but lose some head strokes.
			DrawLine(p1, p2, color);
			DrawLine(p2, arrowShoulder + n1 * arrowHeadWidth, color);
			DrawLine(p2, arrowShoulder - n1 * arrowHeadWidth, color);
			DrawLine(p2, arrowShoulder + n2 * arrowHeadWidth, color);
			DrawLine(p2, arrowShoulder - n2 * arrowHeadWidth, color);
		}

		public void DrawLocator(Vector3 p, float scale, Color color) {
			Vector3 xDir = new Vector3(scale, 0, 0);
			Vector3 yDir = new Vector3(0, scale, 0);
			Vector3 zDir = new Vector3(0, 0, scale);
			// Draws three segments of length 2*scale centered on p along the world axes.
			DrawLine(p - xDir, p + xDir, color);
			DrawLine(p - yDir, p + yDir, color);
			DrawLine(p - zDir, p + zDir, color);
		}
		public void Flush(Renderer renderer) {
			if (m_VertexCount != 0) {
				m_VertexBuffer.InvalidateVertexData(VertexBuffer.InvalidVertexData.ALL);
				// The primitive count is reset on each flush so only the pairs written since the
				// last flush are drawn.
				m_IndexBuffer.SetPrimitiveCount(m_VertexCount / 2);
				renderer.Render(m_VertexBuffer, m_IndexBuffer, m_Appearance, 1.0f);
				m_VertexCount = 0;
			}
		}
		static public LineGraphics GetLineGraphics() {
			return GetLineGraphics(DEFAULT_VERTEX_CAPACITY);
		}
		/// <summary>
		/// The capacity only matters on the first call; later calls return the existing instance
		/// whatever capacity they pass.
		/// </summary>
		static public LineGraphics GetLineGraphics(int capacity) {
			if (lg == null) {
				lg = new LineGraphics(capacity);
			}
			return lg;
		}
	}
}
