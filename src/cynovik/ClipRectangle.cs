/*
 * Clips textured quads against an axis-aligned rectangle and hands the visible pieces to
 * SpriteGraphics.FillClippedQuad. Clip draws the quad unchanged when all four corners lie inside.
 * Otherwise it runs the Sutherland–Hodgman algorithm, sending the polygon through ClipEdge once
 * per side (right, left, top, bottom), with ClipRectangleEdge subclasses supplying the inside test
 * and the edge line. Crossing points come from ClipIntersect, which interpolates position and both
 * texture coordinates at once through Vertex arithmetic. The surviving polygon is cut into a fan
 * of quads, and instances are recycled through a static pool via Get and returnToPool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vectormath.Aos;


namespace cynovik {
public class ClipRectangle : IClipRegion
{
		/// <summary>
		/// Shared by every ClipRectangle. Get removes from the front and returnToPool appends, so a
		/// reused instance keeps its two vertex lists and only has its rectangle replaced.
		/// </summary>
		private static List<ClipRectangle> m_Pool = new List<ClipRectangle>();
		
		/// <summary>
		/// Bundles a position with two texture coordinates. The +, - and * operators act on all
		/// three, so v1 + (v2 - v1) * u interpolates every attribute with one factor.
		/// </summary>
		public struct Vertex
		{
			private Vector4 m_Position;
			private Vector2 m_TexCoord0;
			private Vector2 m_TexCoord1;

			public Vertex(Vector4 position, Vector2 texCoord0, Vector2 texCoord1) {
				this.m_Position = position;
				this.m_TexCoord0 = texCoord0;
				this.m_TexCoord1 = texCoord1;
			}

			public Vector4 GetPosition() {
				return this.m_Position;
			}

			public Vector2 GetTexCoord0() {
				return this.m_TexCoord0;
			}

			public Vector2 GetTexCoord1() {
				return this.m_TexCoord1;
			}
			
			public static Vertex operator +(Vertex one, Vertex other) {
				Vector4 resPosition = one.m_Position + other.m_Position;
				Vector2 resTexCoord0 = one.m_TexCoord0 + other.m_TexCoord0;
				Vector2 resTexCoord1 = one.m_TexCoord1 + other.m_TexCoord1;
				return new Vertex(resPosition, resTexCoord0, resTexCoord1);
			}

			public static Vertex operator -(Vertex one, Vertex other) {
				Vector4 resPosition = one.m_Position - other.m_Position;
				Vector2 resTexCoord0 = one.m_TexCoord0 - other.m_TexCoord0;
				Vector2 resTexCoord1 = one.m_TexCoord1 - other.m_TexCoord1;
				return new Vertex(resPosition, resTexCoord0, resTexCoord1);
			}

			public static Vertex operator *(Vertex one, float u) {
				Vector4 resPosition = one.m_Position * u;
				Vector2 resTexCoord0 = one.m_TexCoord0 * u;
				Vector2 resTexCoord1 = one.m_TexCoord1 * u;
				return new Vertex(resPosition, resTexCoord0, resTexCoord1);
			}
		}
		
		/// <summary>
		/// Reuses a pooled instance when one exists and retargets it with Set; otherwise it
		/// allocates a new one.
		/// </summary>
		public static ClipRectangle Get(FloatRectangle rect)
		{
			ClipRectangle clip;
			if (m_Pool.Count > 0) {
 		    	clip = m_Pool[0];
				m_Pool.RemoveAt(0);
				clip.Set(rect);
			}
			else {
				clip = new ClipRectangle(rect);
			}

			return clip;
		}

		public void returnToPool() 
		{
			m_Pool.Add(this);
		}

		// Variables
		private List<ClipRectangle.Vertex> m_ClippedPositionsA = new List<ClipRectangle.Vertex>();
		/// <summary>
		/// Together with m_ClippedPositionsA this is a ping-pong pair: each clip pass reads one
		/// list and writes the other, so no lists are allocated per call.
		/// </summary>
		private List<ClipRectangle.Vertex> m_ClippedPositionsB = new List<ClipRectangle.Vertex>();
		private FloatRectangle m_Rect;

		public ClipRectangle(FloatRectangle rect) {
			this.m_Rect = rect;
		}

		private void Set(FloatRectangle rect) {
			this.m_Rect = rect;
		}

		public FloatRectangle GetRectangle() {
			return this.m_Rect;
		}

		/// <summary>
		/// Static scratch buffers shared by all instances and overwritten for every emitted quad;
		/// FillClippedQuad receives these arrays directly.
		/// </summary>
		static Vector4[] clippedVertices = new Vector4[4];
		static Vector2[] clippedTexCoords0 = new Vector2[4];
		static Vector2[] clippedTexCoords1 = new Vector2[4];
		static float[] floatClippedTexCoords0 = new float[8];
		static float[] floatClippedTexCoords1 = new float[8];

		/// <summary>
		/// Expects four corners in vertices and eight floats in each texture array, laid out as x,y
		/// pairs in corner order.
		/// </summary>
		public virtual void Clip(Vector4[] vertices, float[] texCoords0, float[] texCoords1, SpriteGraphics sg) {
			bool isInsideClip = true;
			// Fast path: stops at the first corner outside m_Rect, and if none is outside the
			// original arrays are drawn without copying.
			for (int i = 0; i < 4 && isInsideClip != false; i++)
			{
				isInsideClip &= m_Rect.ContainsPoint(vertices[i].mX, vertices[i].mY);
			}
			if (isInsideClip)
			{
				sg.FillClippedQuad(vertices, texCoords0, texCoords1);
				return;
			}
			// Both lists are cleared first because the instance and its lists outlive a single
			// call.
			m_ClippedPositionsA.Clear();
			m_ClippedPositionsB.Clear();
			m_ClippedPositionsA.Add(new ClipRectangle.Vertex(vertices[0], new Vector2(texCoords0[0], texCoords0[1]), new Vector2(texCoords1[0], texCoords1[1])));
			m_ClippedPositionsA.Add(new ClipRectangle.Vertex(vertices[1], new Vector2(texCoords0[2], texCoords0[3]), new Vector2(texCoords1[2], texCoords1[3])));
			m_ClippedPositionsA.Add(new ClipRectangle.Vertex(vertices[2], new Vector2(texCoords0[4], texCoords0[5]), new Vector2(texCoords1[4], texCoords1[5])));
			m_ClippedPositionsA.Add(new ClipRectangle.Vertex(vertices[3], new Vector2(texCoords0[6], texCoords0[7]), new Vector2(texCoords1[6], texCoords1[7])));
			
			// Clip right
			ClipEdge(m_ClippedPositionsA, m_ClippedPositionsB, new ClipRight(m_Rect));
			
			// Clip left
			ClipEdge(m_ClippedPositionsB, m_ClippedPositionsA, new ClipLeft(m_Rect));
			
			// Clip top
			ClipEdge(m_ClippedPositionsA, m_ClippedPositionsB, new ClipTop(m_Rect));
			
			// Clip bottom
			ClipEdge(m_ClippedPositionsB, m_ClippedPositionsA, new ClipBottom(m_Rect));
			
			// The four passes alternate A→B, B→A, A→B, B→A, so the result ends in A. It is empty
			// when the quad lies wholly outside, because ClipEdge outputs nothing once a pass
			// receives fewer than three vertices.
			if (m_ClippedPositionsA.Count == 0)
			{
				return;
			}

			List<ClipRectangle.Vertex> clippedPositions = m_ClippedPositionsA;

			clippedVertices[0] = clippedPositions[0].GetPosition();
			clippedTexCoords0[0] = clippedPositions[0].GetTexCoord0();
			clippedTexCoords1[0] = clippedPositions[0].GetTexCoord1();
			// Fans the polygon around vertex 0, two new vertices per step. With 5 vertices the
			// quads are (0,1,2,3) and (0,3,4,4); with 4 vertices one quad (0,1,2,3); with 3
			// vertices (0,1,2,2).
			for (int i = 1; i+1 < clippedPositions.Count; i += 2)
			{
				clippedVertices[1] = clippedPositions[i].GetPosition();
				clippedTexCoords0[1] = clippedPositions[i].GetTexCoord0();
				clippedTexCoords1[1] = clippedPositions[i].GetTexCoord1();
				
				clippedVertices[2] = clippedPositions[i + 1].GetPosition();
				clippedTexCoords0[2] = clippedPositions[i + 1].GetTexCoord0();
				clippedTexCoords1[2] = clippedPositions[i + 1].GetTexCoord1();
				if (i + 2 < clippedPositions.Count)
				{
					clippedVertices[3] = clippedPositions[i + 2].GetPosition();
					clippedTexCoords0[3] = clippedPositions[i + 2].GetTexCoord0();
					clippedTexCoords1[3] = clippedPositions[i + 2].GetTexCoord1();
				} 
				else {
					// With no fourth vertex left, the third is repeated so the quad collapses to a
					// triangle.
					clippedVertices[3] = clippedVertices[2];
					clippedTexCoords0[3] = clippedTexCoords0[2];
					clippedTexCoords1[3] = clippedTexCoords1[2];
				}

				// Converts back to the flat x,y float layout that FillClippedQuad takes.
				floatClippedTexCoords0[0] = clippedTexCoords0[0].mX;
				floatClippedTexCoords0[1] = clippedTexCoords0[0].mY;

				floatClippedTexCoords0[2] = clippedTexCoords0[1].mX;
				floatClippedTexCoords0[3] = clippedTexCoords0[1].mY;

				floatClippedTexCoords0[4] = clippedTexCoords0[2].mX;
				floatClippedTexCoords0[5] = clippedTexCoords0[2].mY;

				floatClippedTexCoords0[6] = clippedTexCoords0[3].mX;
				floatClippedTexCoords0[7] = clippedTexCoords0[3].mY;

				floatClippedTexCoords1[0] = clippedTexCoords1[0].mX;
				floatClippedTexCoords1[1] = clippedTexCoords1[0].mY;
				
				floatClippedTexCoords1[2] = clippedTexCoords1[1].mX;
				floatClippedTexCoords1[3] = clippedTexCoords1[1].mY;
				
				floatClippedTexCoords1[4] = clippedTexCoords1[2].mX;
				floatClippedTexCoords1[5] = clippedTexCoords1[2].mY;
				
				floatClippedTexCoords1[6] = clippedTexCoords1[3].mX;
				floatClippedTexCoords1[7] = clippedTexCoords1[3].mY;
				sg.FillClippedQuad(clippedVertices, floatClippedTexCoords0, floatClippedTexCoords1);
			}
		}

		/// <summary>
		/// Returns where segment v1→v2 meets the infinite line p3→p4, using the parametric
		/// line-intersection formula on x and y only. Example: the right edge at x=10, v1 at (5,0)
		/// and v2 at (15,4) give num = 5h and denom = 10h (h being the edge height), so u = 0.5 and
		/// the result is (10,2) with texture coordinates halfway between. It is only called for
		/// endpoints on opposite sides of the edge, so the segment is not parallel to it and denom
		/// is nonzero.
		/// </summary>
		private ClipRectangle.Vertex ClipIntersect(ClipRectangle.Vertex v1, ClipRectangle.Vertex v2, Vector4 p3, Vector4 p4) {
			Vector4 p1 = v1.GetPosition();
			Vector4 p2 = v2.GetPosition();
			float num = (p4.mX - p3.mX) * (p1.mY - p3.mY) - (p4.mY - p3.mY) * (p1.mX - p3.mX);
			float denom = (p4.mY - p3.mY) * (p2.mX - p1.mX) - (p4.mX - p3.mX) * (p2.mY - p1.mY);
			float u = num / denom;
			ClipRectangle.Vertex clippedVertex = v1 + (v2 - v1) * u;
			return clippedVertex;
		}

		/// <summary>
		/// One Sutherland–Hodgman pass. v1 starts at the last vertex so the closing edge is also
		/// tested. Inside→inside emits v2; outside→inside emits the crossing then v2;
		/// inside→outside emits only the crossing; outside→outside emits nothing.
		/// </summary>
		private void ClipEdge(List<ClipRectangle.Vertex> input, List<ClipRectangle.Vertex> output, ClipRectangleEdge edge) {
			output.Clear();
			// A polygon with fewer than three vertices has no area, so the output stays empty and
			// later passes return early too.
			if (input.Count < 3)
			{
				return;
			}
			ClipRectangle.Vertex v1 = input[input.Count - 1];
			for (int i = 0; i < input.Count; i++)
			{
				ClipRectangle.Vertex v2 = input[i];
				bool v1Inside = edge.IsInside(v1.GetPosition());

				if (edge.IsInside(v2.GetPosition()))
				{
					if (!v1Inside)
					{
						Vector4 cp1 = new Vector4();
						Vector4 cp2 = new Vector4();
						edge.GetEdge(ref cp1, ref cp2);
						output.Add(ClipIntersect(v1, v2, cp1, cp2));
					}
					output.Add(v2);
				} 
				else if (v1Inside)
				{
					Vector4 cp1 = new Vector4();
					Vector4 cp2 = new Vector4();
					edge.GetEdge(ref cp1, ref cp2);
					output.Add(ClipIntersect(v1, v2, cp1, cp2));
				}
				v1 = v2;
			}
		}
};

/// <summary>
/// One side of the clip rectangle: IsInside tests which side a point is on (points on the line
/// count as inside), and GetEdge gives two points on that side's line for ClipIntersect.
/// </summary>
internal abstract class ClipRectangleEdge
{
	public FloatRectangle clip;
	public ClipRectangleEdge(FloatRectangle _clip) 
	{
		clip = _clip;
	}

	public abstract bool IsInside(Vector4 v);

	public abstract void GetEdge(ref Vector4 p1, ref Vector4 p2);
};

internal class ClipRight : ClipRectangleEdge
{

	public ClipRight(FloatRectangle clip) : base(clip)
	{
	}

	public override bool IsInside(Vector4 v) {
		return v.mX <= clip.Right();
	}

	/// <summary>
	/// Sets only mX and mY; callers pass fresh Vector4 values, and ClipIntersect ignores the other
	/// components.
	/// </summary>
	public override void GetEdge(ref Vector4 p1, ref Vector4 p2) {
		p1.mX = clip.Right();
		p1.mY = clip.Bottom();
		p2.mX = clip.Right();
		p2.mY = clip.Top;
	}
};

internal class ClipLeft : ClipRectangleEdge
{
	public ClipLeft(FloatRectangle clip) : base(clip)
	{
	}

	public override bool IsInside(Vector4 v) {
		return v.mX >= clip.Left;
	}

	public override void GetEdge(ref Vector4 p1, ref Vector4 p2) {
		p1.mX = clip.Left;
		p1.mY = clip.Bottom();
		p2.mX = clip.Left;
		p2.mY = clip.Top;
	}
};

internal class ClipTop : ClipRectangleEdge
{
	public ClipTop(FloatRectangle clip) : base(clip)
	{
	}

	/// <summary>
	/// Together with ClipBottom this keeps points with Top ≤ y ≤ Bottom(), so a point's y must be
	/// at least Top to survive.
	/// </summary>
	public override bool IsInside(Vector4 v) {
		return v.mY >= clip.Top;
	}

	public override void GetEdge(ref Vector4 p1, ref Vector4 p2) {
		p1.mX = clip.Left;
		p1.mY = clip.Top;
		p2.mX = clip.Right();
		p2.mY = clip.Top;
	}
};

internal class ClipBottom : ClipRectangleEdge
{
	public ClipBottom(FloatRectangle clip) : base(clip)
	{
	}

	public override bool IsInside(Vector4 v) {
		return v.mY <= clip.Bottom();
	}

	public override void GetEdge(ref Vector4 p1, ref Vector4 p2) {
		p1.mX = clip.Left;
		p1.mY = clip.Bottom();
		p2.mX = clip.Right();
		p2.mY = clip.Bottom();
	}
};

}
