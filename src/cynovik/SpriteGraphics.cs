/*
 * Draws 2D lines, rectangles, images and text through two paths that share one stack of drawing
 * attributes and one stack of transforms. Untextured quads, and quads under a clip region other
 * than ClipRectangle, are transformed on the CPU by the Vectormath matrix and given per-vertex
 * colours and second texture coordinates. They are then appended to fixed vertex arrays, which
 * Flush renders through the bound Renderer in one call, and a change of blending, write or test
 * flags, or textures flushes first. Textured quads under no clip or a ClipRectangle, and strings
 * from DrawString, go instead to the shared XNA SpriteBatch, using the parallel XNA matrix, a 1.5
 * scale and a scissor rectangle. Bind must come before drawing because Flush and UpdateAppearance
 * use the renderer, and Unbind flushes and ends any sprite batch still open.
 */
using System;
using System.Collections.Generic;
using System.IO;

using tallavo;

using Vectormath.Aos;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using microedition.m3g;

using Matrix = Vectormath.Aos.Matrix4;
using XnaMatrix = Microsoft.Xna.Framework.Matrix;
using Vector2 = Vectormath.Aos.Vector2;
using Vector3 = Vectormath.Aos.Vector3;
using Vector4 = Vectormath.Aos.Vector4;
using Texture2D = microedition.m3g.Texture2D;
using IndexBuffer = microedition.m3g.IndexBuffer;
using VertexBuffer = microedition.m3g.VertexBuffer;

using Rectangle = cynovik.layout.Rectangle;
namespace cynovik
{
	/// <summary>
	/// One process-wide instance is reachable through GetSpriteGraphics, and the scratch arrays
	/// below are static, so every instance writes the same buffers.
	/// </summary>
	public class SpriteGraphics
	{
		private const Int32 MAX_ATTRIBUTES = 128;
		private const Int32 MAX_TRANSFORM = 128;
		/// <summary>
		/// Each quad takes four vertices and six indices (two triangles), so the arrays hold 2048
		/// vertices and 3072 indices.
		/// </summary>
		private const Int32 MAX_QUAD_COUNT = 512;
		private const Int32 MAX_INDEX_COUNT = MAX_QUAD_COUNT * 6;
		private const Int32 MAX_VERTEX_COUNT = MAX_QUAD_COUNT * 4;
		/// <summary>
		/// Each quad queued for the batched renderer gets a z this much above the previous one,
		/// starting again from Z_MIN at every Bind.
		/// </summary>
		private const Single Z_MIN = -0.3F;
		private const Single Z_INCR = 0.0001F;

		/// <summary>
		/// Texture coordinates for the corner order every quad here uses: (x1,y1), (x1,y2),
		/// (x2,y2), (x2,y1) receive (0,0), (0,1), (1,1), (1,0).
		/// </summary>
		private static Single[] DEFAULT_QUAD_TEX_COORDS = new Single[] { 0, 0, 0, 1, 1, 1, 1, 0 };

		private static SpriteGraphics staticPtr = new SpriteGraphics();

		private STextLayout slayout = new STextLayout();

		// the text layout is only rebuilt when the string, width or font changes
		private String prev_s = "";

		/// <summary>
		/// Rasterizer states passed to SpriteBatch; both turn culling off, and only clipState
		/// enables the scissor test.
		/// </summary>
		private RasterizerState noClipState;
		private RasterizerState clipState;

		private IFont prev_font;
		private Int32 prev_width;

		/// <summary>
		/// Scratch buffers reused by DrawImage and its relatives and by FillTransformedQuad.
		/// colours is the 16-byte backing store of ms, so br writing four UInt32 values fills
		/// exactly one ABGR colour per corner of a quad.
		/// </summary>
		private static Single[] vertices = new Single[8];
		private static Single[] texCoords = new Single[8];
		private static Vector4[] transformedVertices = new Vector4[4];
		private static Single[] texCoords1 = new Single[8];
		private static Byte[] colours = new Byte[16];
		private static MemoryStream ms = new MemoryStream(colours);
		private static BinaryWriter br = new BinaryWriter(ms);

		/// <summary>
		/// Null until Bind; Flush and UpdateAppearance call into it.
		/// </summary>
		private Renderer m_Renderer;
		private IndexBuffer m_IndexBuffer;
		private VertexBuffer m_VertexBuffer;
		private VertexArray m_PositionArray;
		private VertexArray m_ColorArray;
		private VertexArray m_TexCoord0Array;
		private VertexArray m_TexCoord1Array;
		/// <summary>
		/// Index of the current Attribute level; every setter and getter acts on
		/// m_AttributeStack[m_AttributePtr].
		/// </summary>
		private Int32 m_AttributePtr;
		private Attribute[] m_AttributeStack = new Attribute[MAX_ATTRIBUTES];
		private Appearance m_Appearance;
		/// <summary>
		/// Set when an appearance-related attribute changes; FillQuad checks it before queuing a
		/// batched quad, so UpdateAppearance runs only when needed.
		/// </summary>
		private Boolean m_AppearanceDirty;
		/// <summary>
		/// Shared index into m_TransformStack and m_Translation2DStack, which are pushed, popped
		/// and reset together so the batched and SpriteBatch paths see the same level.
		/// </summary>
		private Int32 m_TransformPtr;
		private Matrix[] m_TransformStack = new Matrix[MAX_TRANSFORM];
		/// <summary>
		/// Vertices queued since the last Flush; always a multiple of four.
		/// </summary>
		private Int32 m_VertexCount;
		private Single m_Z;
		private GlyphBuffer m_GlyphBuffer;
		private List<Glyph> m_Glyphs;
		private STextLayout m_CachedSTextLayout = new STextLayout();
		private XnaMatrix[] m_Translation2DStack = new XnaMatrix[MAX_TRANSFORM]; // XNA transformation for SpriteBatch drawing

		/// <summary>
		/// Parameters of the SpriteBatch currently open, compared by SpriteBatchBegin to decide
		/// whether drawing can keep appending to it.
		/// </summary>
		private Boolean spriteBatchStarted;
		private BlendState spriteBlendState;
		private Boolean spriteClip;
		private XnaMatrix spriteTrMatrix;

		public static SpriteGraphics GetSpriteGraphics()
		{
			return staticPtr;
		}

		public SpriteGraphics()
		{
			clipState = new RasterizerState();
			clipState.CullMode = CullMode.None;
			clipState.ScissorTestEnable = true;

			noClipState = new RasterizerState();
			noClipState.CullMode = CullMode.None;
			noClipState.ScissorTestEnable = false;

			m_Renderer = null;

			m_Appearance = new Appearance();

			m_VertexCount = 0;

			m_GlyphBuffer = new GlyphBuffer();

			// Build the index pattern once: quad j..j+3 becomes triangles (j, j+1, j+2) and (j,
			// j+2, j+3); the second quad (i = 6, j = 4) writes 4, 5, 6, 4, 6, 7. The indices never
			// change, so Flush only sets how many primitives to draw.
			Int32[] indices = new Int32[MAX_INDEX_COUNT];

			for (Int32 i = 0, j = 0; i < MAX_INDEX_COUNT; i += 6, j += 4)
			{
				indices[i + 0] = j + 0;
				indices[i + 1] = j + 1;
				indices[i + 2] = j + 2;
				indices[i + 3] = j + 0;
				indices[i + 4] = j + 2;
				indices[i + 5] = j + 3;
			}

			m_IndexBuffer = new IndexBuffer(8, MAX_QUAD_COUNT, indices);
			// In M3G VertexArray(count, components, component size) terms, positions are four
			// floats (x, y, z, w), colours four bytes, and each texture coordinate set two floats.
			m_PositionArray = new VertexArray(MAX_VERTEX_COUNT, 4, 4);
			m_ColorArray = new VertexArray(MAX_VERTEX_COUNT, 4, 1);
			m_TexCoord0Array = new VertexArray(MAX_VERTEX_COUNT, 2, 4);
			m_TexCoord1Array = new VertexArray(MAX_VERTEX_COUNT, 2, 4);

			m_VertexBuffer = new VertexBuffer();
			m_VertexBuffer.SetPositions(m_PositionArray, 1.0F, null);
			m_VertexBuffer.SetColors(m_ColorArray);
			m_VertexBuffer.SetTexCoords(0, m_TexCoord0Array, 1.0F, null);
			m_VertexBuffer.SetTexCoords(1, m_TexCoord1Array, 1.0F, null);

			// Defaults for the batched path: no culling, no depth write or test, no fog.
			// UpdateAppearance later changes the compositing fields and textures to match the
			// current Attribute.
			m_Appearance.SetPolygonMode(new PolygonMode());
			m_Appearance.GetPolygonMode().SetCulling(PolygonMode.CULL_NONE);
			m_Appearance.SetCompositingMode(new CompositingMode());
			m_Appearance.GetCompositingMode().SetAlphaWriteEnable(true);
			m_Appearance.GetCompositingMode().SetColorWriteEnable(true);
			m_Appearance.GetCompositingMode().SetDepthWriteEnable(false);
			m_Appearance.GetCompositingMode().SetDepthTestEnable(false);
			Fog fog = new Fog();
			fog.SetMode(Fog.NONE);
			m_Appearance.SetFog(fog);

			// Every level is allocated up front, so PushAppearance copies into an existing object
			// instead of allocating one.
			m_AttributePtr = 0;
			for (Int32 i = 0; i < MAX_ATTRIBUTES; i++)
			{
				m_AttributeStack[i] = new Attribute();
			}

			m_TransformPtr = 0;
			m_TransformStack[m_TransformPtr] = Matrix.identity();
			m_Translation2DStack[m_TransformPtr] = XnaMatrix.Identity;
		}

		public Renderer GetRenderer()
		{
			return m_Renderer;
		}

		/// <summary>
		/// The renderer must be stored before UpdateAppearance, which may Flush and clear the
		/// renderer's appearance cache. Only the current attribute level is reset (blending 71,
		/// white, width 1), and only the current transform level returns to identity; glyphs cached
		/// earlier are released.
		/// </summary>
		public void Bind(Renderer renderer)
		{
			m_Renderer = renderer;
			m_Z = Z_MIN;

			Attribute a = m_AttributeStack[m_AttributePtr];
			a.blending = 71;
			a.color = Color.WHITE;
			a.lineWidth = 1.0F;

			UpdateAppearance();
			SetIdentity();

			m_GlyphBuffer.ReleaseAllGlyphs();
		}


		/// <summary>
		/// Flushes before dropping the renderer so queued quads are still drawn with it, and closes
		/// any unclipped SpriteBatch that SpriteBatchEnd left open.
		/// </summary>
		public void Unbind()
		{
			Flush();
			SpriteBatchForceEnd();

			m_Renderer = null;
		}

		/// <summary>
		/// Renders the queued quads with the shared index pattern. The primitive count is vertices
		/// / 2 because each four-vertex quad is two triangles; 12 vertices from 3 quads give 6.
		/// Vertex data is invalidated so the renderer reads what FillClippedQuad wrote. With an
		/// empty queue nothing happens.
		/// </summary>
		public void Flush()
		{
			if (m_VertexCount > 0)
			{
				m_IndexBuffer.SetPrimitiveCount(m_VertexCount / 2);
				m_VertexBuffer.InvalidateVertexData(VertexBuffer.InvalidVertexData.ALL);

				m_Renderer.Render(m_VertexBuffer, m_IndexBuffer, m_Appearance, 1.0F);
				m_VertexCount = 0;
			}
		}

		/// <summary>
		/// Duplicates the current level of both matrix stacks so later Translate, Scale or Rotate
		/// calls can be undone by Pop; once the stack is full the call does nothing.
		/// </summary>
		public void Push()
		{
			if (m_TransformPtr < MAX_TRANSFORM - 1)
			{
				m_TransformStack[m_TransformPtr + 1] = m_TransformStack[m_TransformPtr];
				m_Translation2DStack[m_TransformPtr + 1] = m_Translation2DStack[m_TransformPtr];
				m_TransformPtr++;
			}
		}
		/// <summary>
		/// Stops at level 0, so extra Pops leave the base transform in place.
		/// </summary>
		public void Pop()
		{
			if (m_TransformPtr > 0)
			{
				m_TransformPtr--;
			}
		}
		public void SetIdentity()
		{
			m_TransformStack[m_TransformPtr] = Matrix.identity();
			m_Translation2DStack[m_TransformPtr] = XnaMatrix.Identity;
		}
		/// <summary>
		/// Both stacks compose so the new operation acts on points before the existing transform:
		/// Vectormath post-multiplies for column vectors and XNA pre-multiplies for row vectors.
		/// After Translate(10, 0) then Scale(2, 2), the point (1, 0) ends at (12, 0) on both paths.
		/// </summary>
		public void Translate(Single tx, Single ty, Single tz)
		{
			m_TransformStack[m_TransformPtr] *= Matrix.translation(new Vector3(tx, ty, tz));
			m_Translation2DStack[m_TransformPtr] = XnaMatrix.CreateTranslation(tx, ty, tz) * m_Translation2DStack[m_TransformPtr];
		}
		public void Translate(Single tx, Single ty)
		{
			Translate(tx, ty, 0);
		}
		public void Scale(Single sx, Single sy, Single sz)
		{
			m_TransformStack[m_TransformPtr] *= Matrix.scale(new Vector3(sx, sy, sz));
			m_Translation2DStack[m_TransformPtr] = XnaMatrix.CreateScale(sx, sy, sz) * m_Translation2DStack[m_TransformPtr];
		}
		public void Scale(Single sx, Single sy)
		{
			Scale(sx, sy, 1);
		}
		/// <summary>
		/// The angle is negated for both matrices, so the two stacks keep rotating the same way.
		/// </summary>
		public void Rotate(Single radians)
		{
			m_TransformStack[m_TransformPtr] *= Matrix.rotation(-radians, Vector3.zAxis());
			m_Translation2DStack[m_TransformPtr] = XnaMatrix.CreateRotationZ(-radians) * m_Translation2DStack[m_TransformPtr];
		}
		/// <summary>
		/// Translating to the point, rotating, then translating back turns about (tx, ty, tz)
		/// instead of the origin, because each later step acts on points first.
		/// </summary>
		public void RotateAlongPoint(Single radians, Single tx, Single ty, Single tz)
		{
			Translate(tx, ty, tz);
			Rotate(radians);
			Translate(-tx, -ty, -tz);
		}
		public void RotateAlongPoint(Single radians, Single tx, Single ty)
		{
			RotateAlongPoint(radians, tx, ty, 0);
		}
		/// <summary>
		/// Only the Vectormath matrix is multiplied, so this transform reaches quads queued for the
		/// batched renderer but not the XNA matrix used for SpriteBatch draws.
		/// </summary>
		public void Transform(Matrix affineTransform)
		{
			m_TransformStack[m_TransformPtr] *= affineTransform;
		}
		/// <summary>
		/// Copy gives the new level its own pooled ClipRectangle, so popping it later can return
		/// that rectangle without touching the level below. On a full stack the call does nothing,
		/// and later changes alter the current level.
		/// </summary>
		public void PushAppearance()
		{
			if (m_AttributePtr < MAX_ATTRIBUTES - 1)
			{
				m_AttributeStack[m_AttributePtr + 1].Copy(m_AttributeStack[m_AttributePtr]);
				m_AttributePtr++;
			}
		}
		/// <summary>
		/// Returns a pooled ClipRectangle owned by the discarded level, then marks the appearance
		/// dirty so the next batched quad syncs blending and textures with the restored level. The
		/// flag is set even when already at level 0.
		/// </summary>
		public void PopAppearance()
		{
			if (m_AttributePtr > 0)
			{
				Attribute a = m_AttributeStack[m_AttributePtr];
				if (a.clip != null)
				{
					if (a.clip is ClipRectangle)
					{
						(a.clip as ClipRectangle).returnToPool();
						a.clip = null;
					}
				}
				m_AttributePtr--;
			}

			m_AppearanceDirty = true;
		}
		public void SetBlending(Int32 blending)
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			a.blending = blending;
			m_AppearanceDirty = true;
		}
		public Int32 GetBlending()
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			return a.blending;
		}
		public void SetAlphaWrite(Boolean alphaWrite)
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			a.alphaWrite = alphaWrite;
			m_AppearanceDirty = true;
		}
		public Boolean GetAlphaWrite()
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			return a.alphaWrite;
		}
		public void SetColorWrite(Boolean colorWrite)
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			a.colorWrite = colorWrite;
			m_AppearanceDirty = true;
		}
		public Boolean GetColorWrite()
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			return a.colorWrite;
		}
		public void SetDepthWrite(Boolean depthWrite)
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			a.depthWrite = depthWrite;
			m_AppearanceDirty = true;
		}
		public Boolean GetDepthWrite()
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			return a.depthWrite;
		}
		public void SetDepthTest(Boolean depthTest)
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			a.depthTest = depthTest;
			m_AppearanceDirty = true;
		}
		public Boolean GetDepthTest()
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			return a.depthTest;
		}
		/// <summary>
		/// The colour goes into per-vertex data or the SpriteBatch tint, not the Appearance, so no
		/// dirty flag is needed; it also switches off the per-corner colour list.
		/// </summary>
		public void SetColor(Color color)
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			a.color = color;
			a.useColorArray = false;
		}
		private void MultiplyColor(Color color)
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			a.color *= color;
			a.useColorArray = false;
		}
		public Color GetColor()
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			return a.color;
		}
		/// <summary>
		/// FillClippedQuad reads the first four entries as the colours of the quad's four corners
		/// in order, so the list needs at least four.
		/// </summary>
		public void SetColorArray(List<Color> colors)
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			a.colors = colors;
			a.useColorArray = true;
		}
		public List<Color> GetColorArray()
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			return a.colors;
		}
		public void SetFont(IFont font)
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			a.font = font;
		}
		public IFont GetFont()
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			return a.font;
		}
		public void SetLineWidth(Single lineWidth)
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			a.lineWidth = lineWidth;
		}
		public Single GetLineWidth()
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			return a.lineWidth;
		}
		/// <summary>
		/// Takes a rectangle from the ClipRectangle pool; UnsetClip and PopAppearance hand pooled
		/// rectangles back.
		/// </summary>
		public void SetClip(FloatRectangle rect)
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			a.clip = ClipRectangle.Get(rect);
		}
		/// <summary>
		/// A region that is not a ClipRectangle is never pooled, and Copy shares it across levels.
		/// </summary>
		public void SetClip(IClipRegion region)
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			a.clip = region;
		}
		public void UnsetClip()
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			if (a.clip != null)
			{
				if (a.clip is ClipRectangle)
				{
					(a.clip as ClipRectangle).returnToPool();
				}
			}

			a.clip = null;
		}
		public Boolean GetClipEnabled()
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			return a.clip != null;
		}
		/// <summary>
		/// Widens the destination so it spans the whole texture rather than the image's UV
		/// sub-rectangle, so (p - maskRect.Left) / maskRect.Width yields a texture coordinate
		/// directly. With uvs 0.25 to 0.75 in x and x1 = 0, x2 = 100, sx is 200, x1 becomes -50 and
		/// x2 150, and local x = 0 maps to 0.25.
		/// </summary>
		public void SetMask(TextureImage image, Single x1, Single y1, Single x2, Single y2)
		{
			TransformSourceToCropBounds(image, ref x1, ref y1, ref x2, ref y2);
			Single[] uvs = image.GetUVs();

			Single sx = (x2 - x1) / (uvs[2] - uvs[0]);
			Single sy = (y2 - y1) / (uvs[3] - uvs[1]);
			x1 -= uvs[0] * sx;
			y1 -= uvs[1] * sy;
			x2 += (1 - uvs[2]) * sx;
			y2 += (1 - uvs[3]) * sy;

			Attribute a = m_AttributeStack[m_AttributePtr];
			a.textureMask = image.GetTexture();
			// The inverse of the transform current at this call is stored, so later quads are
			// masked in that coordinate space whatever the transform is when they are drawn.
			a.maskInverseTransform = Matrix.inverse(m_TransformStack[m_TransformPtr]);
			a.maskRect = new FloatRectangle(x1, y1, x2 - x1, y2 - y1);
			m_AppearanceDirty = true;
		}

		public void UnsetMask()
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			a.texture1 = null;
		}
		public void DrawLine(Vector2 p1, Vector2 p2)
		{
			DrawLine(p1.mX, p1.mY, p2.mX, p2.mY);
		}
		public void DrawLine(Single x1, Single y1, Single x2, Single y2)
		{
			DrawLine(x1, y1, x2, y2, false);
		}
		public void DrawArrow(Vector2 p1, Vector2 p2)
		{
			DrawLine(p1.mX, p1.mY, p2.mX, p2.mY, true);
		}
		public void DrawArrow(Single x1, Single y1, Single x2, Single y2)
		{
			DrawLine(x1, y1, x2, y2, true);
		}
		/// <summary>
		/// Each arm reaches four line widths from the centre.
		/// </summary>
		public void DrawCross(Single x, Single y)
		{
			Single r = GetLineWidth() * 4;
			DrawLine(x - r, y, x + r, y);
			DrawLine(x, y - r, x, y + r);
		}
		public void DrawRect(Single x1, Single y1, Single x2, Single y2)
		{
			SetTexture(null);
			DrawLine(x1, y1, x1, y2);
			DrawLine(x1, y2, x2, y2);
			DrawLine(x2, y1, x2, y2);
			DrawLine(x1, y1, x2 + 1, y1);
		}
		public void DrawRect(Rectangle rect)
		{
			DrawRect(rect.Left, rect.Top, rect.Right(), rect.Bottom());
		}
		/// <summary>
		/// Corners follow the order of DEFAULT_QUAD_TEX_COORDS and the index pattern.
		/// </summary>
		public void FillRect(Single x1, Single y1, Single x2, Single y2)
		{
			SetTexture(null);

			Single[] v = new Single[] { x1, y1, x1, y2, x2, y2, x2, y1 };

			FillQuad(v, DEFAULT_QUAD_TEX_COORDS);
		}
		public void FillRect(Rectangle rect)
		{
			FillRect(rect.Left, rect.Top, rect.Right(), rect.Bottom());
		}

		/// <summary>
		/// An open batch is reused only when blend state, clip flag and matrix all match; otherwise
		/// it is ended and a new deferred batch begins, using clipState when clip is true.
		/// </summary>
		public void SpriteBatchBegin(BlendState blendState, Boolean clip, XnaMatrix tr_matrix)
		{
			if (spriteBatchStarted)
			{
				if (blendState != spriteBlendState || clip != spriteClip || tr_matrix != spriteTrMatrix)
				{
					SYDARO.spriteBatch.End();
					spriteBatchStarted = false;
				}
			}
			if (!spriteBatchStarted)
			{
				SYDARO.spriteBatch.Begin(SpriteSortMode.Deferred, blendState, null, null,
					clip ? clipState : noClipState, null, tr_matrix);
				spriteBlendState = blendState;
				spriteClip = clip;
				spriteTrMatrix = tr_matrix;
				spriteBatchStarted = true;
			}
		}

		public void SpriteBatchForceEnd()
		{
			if (spriteBatchStarted)
			{
				SYDARO.spriteBatch.End();
				spriteBatchStarted = false;
			}
		}

		/// <summary>
		/// With deferred sorting the sprites are drawn at End, so a clipped batch must end here
		/// while the caller's scissor rectangle is still set; unclipped batches stay open so
		/// consecutive draws share one batch until parameters change or SpriteBatchForceEnd runs.
		/// </summary>
		public void SpriteBatchEnd()
		{
			// don't end SpriteBatch if it isn't clip and can be used more
			// SpriteBatch is ending on ForceEnd
			if (spriteBatchStarted && spriteClip)
			{
				SYDARO.spriteBatch.End();
				spriteBatchStarted = false;
			}
		}

		/// <summary>
		/// Starting from the last vertex closes the outline: points A, B, C give edges C-A, A-B,
		/// B-C.
		/// </summary>
		public void DrawPolygon(List<Vector2> vertices)
		{
			if (vertices.Count < 2)
			{
				return;
			}

			Vector2 p1 = vertices[vertices.Count - 1];
			foreach (Vector2 p2 in vertices)
			{
				DrawLine(p1, p2);
				p1 = p2;
			}
		}
		/// <summary>
		/// Positions and the scissor rectangle are multiplied by 1.5 to match the factor FillQuad
		/// applies through its matrix. The appearance is pushed so the font's blending applies only
		/// to this call, and every exit path pops it again.
		/// </summary>
		public void DrawString(String s, Single x, Single y, TextAlignment alignment)
		{

			IFont font = GetFont();

			if (GetColor().GetAlpha() == 0
				&& (font.GetBlending() == 64
				|| font.GetBlending() == 65
				|| font.GetBlending() == 71))
			{
				return; // fully transparent text would not be visible
			}

			SpriteFont sf = font.GetSpriteFont();
			Single s_w = font.MeasureStringAdvance(s);
			x = alignment.GetX(s_w, x);
			y = alignment.GetY(font, y);

			x *= 1.5F;
			y *= 1.5F;

			PushAppearance();
			SetBlending(font.GetBlending());

			Attribute m_a = m_AttributeStack[m_AttributePtr];
			XnaMatrix tr_matrix = m_Translation2DStack[m_TransformPtr];

			BlendState blendState;
			// Blending codes pick an XNA blend state; any other code, 71 included, falls back to
			// BlendState.Opaque.
			switch (GetBlending())
			{
				case 64:
					blendState = RendererXNA.blendStateAlpha;
					break;
				case 65:
					blendState = RendererXNA.blendStateAlphaAdd;
					break;
				case 69:
					blendState = RendererXNA.blendStateAlphaAddPremultiplied;
					break;
				case 66:
					blendState = RendererXNA.blendStateModulate;
					break;
				case 67:
					blendState = RendererXNA.blendStateModulatex2;
					break;
				default:
					blendState = BlendState.Opaque;
					break;
			}

			Microsoft.Xna.Framework.Rectangle saveScissor = SYDARO.graphicsDevice.ScissorRectangle;
 			RasterizerState saveRasterizerState = SYDARO.graphicsDevice.RasterizerState;

			Boolean scissorTestEnable = false;
			if (m_a.clip != null)
			{
				if (m_a.clip is ClipRectangle)
				{
					FloatRectangle clipRect = (m_a.clip as ClipRectangle).GetRectangle();

					// The clip is scaled by 1.5 and clamped to 0..800 by 0..480; Left 500 and
					// Width 60 give x 750 and width 90, trimmed to 50. If nothing is left after
					// clamping, nothing would be visible, so the call pops its appearance and
					// returns.
					Int32 x2 = (Int32)(clipRect.Left * 1.5F);
					Int32 y2 = (Int32)(clipRect.Top * 1.5F);
					Int32 w = (Int32)(clipRect.Width * 1.5F);
					Int32 h = (Int32)(clipRect.Height * 1.5F);

					if (x2 < 0) { w += x2; x2 = 0; };
					if (y2 < 0) { h += y2; y2 = 0; };
					if (x2 + w > 800) { w = 800 - x2; }
					if (y2 + h > 480) { h = 480 - y2; }

					if (w <= 0 || h <= 0)
					{
						PopAppearance();
						return;
					}

					SYDARO.graphicsDevice.ScissorRectangle = new Microsoft.Xna.Framework.Rectangle(x2, y2, w, h);
					scissorTestEnable = true;
				}
			}

			SpriteBatchBegin(blendState, scissorTestEnable, tr_matrix);
			SYDARO.spriteBatch.DrawString(sf, s, new Microsoft.Xna.Framework.Vector2(x, y), new Microsoft.Xna.Framework.Color((Int32)GetColor().GetRed(), (Int32)GetColor().GetGreen(), (Int32)GetColor().GetBlue(), (Int32)GetColor().GetAlpha()));
			SpriteBatchEnd();

			// The scissor rectangle is only restored when this call changed it.
			if (m_a.clip != null)
			{
				SYDARO.graphicsDevice.ScissorRectangle = saveScissor;
			}

			PopAppearance();
		}

		/// <summary>
		/// The cached layout wraps the string to the bounds width; the first line's y comes from
		/// the line count, and each line is placed horizontally by LineRenderer.
		/// </summary>
		public void DrawString(String s, Rectangle bounds, TextAlignment alignment)
		{
			IFont font = GetFont();
			if (GetColor().GetAlpha() == 0
					&& (font.GetBlending() == 64
							|| font.GetBlending() == 65
							|| font.GetBlending() == 71))
			{
				return; // fully transparent text would not be visible
			}

			if (s != prev_s || bounds.Width != prev_width || font != prev_font)
			{
				slayout = new STextLayout(s, (Single)bounds.Width, font);
				prev_s = s;
				prev_width = bounds.Width;
				prev_font = font;
			}

			Single y = alignment.GetY(font, slayout.GetLines().Count, bounds);

			PushAppearance();
			SetBlending(font.GetBlending());
 
			Attribute m_a = m_AttributeStack[m_AttributePtr];
			XnaMatrix tr_matrix = m_Translation2DStack[m_TransformPtr];

			BlendState blendState;
			switch (GetBlending())
			{
				case 64:
					blendState = RendererXNA.blendStateAlpha;
					break;
				case 65:
					blendState = RendererXNA.blendStateAlphaAdd;
					break;
				case 69:
					blendState = RendererXNA.blendStateAlphaAddPremultiplied;
					break;
				case 66:
					blendState = RendererXNA.blendStateModulate;
					break;
				case 67:
					blendState = RendererXNA.blendStateModulatex2;
					break;
				default:
					blendState = BlendState.Opaque;
					break;
			}

			Microsoft.Xna.Framework.Rectangle saveScissor = SYDARO.graphicsDevice.ScissorRectangle;
 			RasterizerState saveRasterizerState = SYDARO.graphicsDevice.RasterizerState;

			Boolean scissorTestEnable = false;
			if (m_a.clip != null)
			{
				if (m_a.clip is ClipRectangle)
				{
					FloatRectangle clipRect = (m_a.clip as ClipRectangle).GetRectangle();

					Int32 x2 = (Int32)(clipRect.Left * 1.5F);
					Int32 y2 = (Int32)(clipRect.Top * 1.5F);
					Int32 w = (Int32)(clipRect.Width * 1.5F);
					Int32 h = (Int32)(clipRect.Height * 1.5F);

					if (x2 < 0) { w += x2; x2 = 0; };
					if (y2 < 0) { h += y2; y2 = 0; };
					if (x2 + w > 800) { w = 800 - x2; }
					if (y2 + h > 480) { h = 480 - y2; }

					if (w <= 0 || h <= 0)
					{
						PopAppearance();
						return;
					}

					SYDARO.graphicsDevice.ScissorRectangle = new Microsoft.Xna.Framework.Rectangle(x2, y2, w, h);
					scissorTestEnable = true;
				}
			}

			SpriteBatchBegin(blendState, scissorTestEnable, tr_matrix);
			
			// LineRenderer is a mutable struct in a local variable, so each DoWork call advances
			// its own y and the next line lands one line height lower.
			LineRenderer lr = new LineRenderer(this, y, bounds, alignment);

			foreach (STextLayout.Line line in slayout.GetLines())
			{
				lr.DoWork(line);
			}

 				SpriteBatchEnd();


			if (m_a.clip != null)
			{
				SYDARO.graphicsDevice.ScissorRectangle = saveScissor;
			}

			PopAppearance();
		}
		public GlyphBuffer GetGlyphBuffer()
		{
			return m_GlyphBuffer;
		}
		/// <summary>
		/// A 480 by 320 image drawn at the origin is stretched to 534 units wide; any other image
		/// is drawn at its own size.
		/// </summary>
		public void DrawImage(TextureImage image, Single x, Single y)
		{
			if (x == 0 && y == 0 && image.GetWidth() == 480 && image.GetHeight() == 320)
			{
				DrawImage(image, x, y, x + 534, y + 320);
				return;
			}
			DrawImage(image, x, y, x + image.GetWidth(), y + image.GetHeight());
		}
		public void DrawImage(TextureImage image, Single x1, Single y1, Single x2, Single y2)
		{
			// The UVs are read before the destination is shrunk to the crop bounds.
			SetTexture(image.GetTexture());
			Single[] uvs = image.GetUVs();
			Single u1 = uvs[0];
			Single v1 = uvs[1];
			Single u2 = uvs[2];
			Single v2 = uvs[3];
			TransformSourceToCropBounds(image, ref x1, ref y1, ref x2, ref y2);
			vertices[0] = x1;
			vertices[1] = y1;
			vertices[2] = x1;
			vertices[3] = y2;
			vertices[4] = x2;
			vertices[5] = y2;
			vertices[6] = x2;
			vertices[7] = y1;
			texCoords[0] = u1;
			texCoords[1] = v1;
			texCoords[2] = u1;
			texCoords[3] = v2;
			texCoords[4] = u2;
			texCoords[5] = v2;
			texCoords[6] = u2;
			texCoords[7] = v1;
			FillQuad(vertices, texCoords);
		}
		/// <summary>
		/// sx and sy are texel positions in the underlying texture, converted through r and b. v is
		/// found by subtracting from uvs[1], so it falls as sy grows; for a texture 256 high and
		/// sy1 = 32, v1 is uvs[1] - 0.125.
		/// </summary>
		public void DrawImageRegion(TextureImage image, Single x1, Single y1, Single x2, Single y2, Single sx1, Single sy1, Single sx2, Single sy2)
		{
			SetTexture(image.GetTexture());
			TransformSourceToCropBounds(image, ref x1, ref y1, ref x2, ref y2);
			Single[] uvs = image.GetUVs();
			Single r = 1.0F / image.GetTexture().GetImage().GetWidth();
			Single b = 1.0F / image.GetTexture().GetImage().GetHeight();
			Single u1 = uvs[0] + sx1 * r;
			Single v1 = uvs[1] - sy1 * b;
			Single u2 = uvs[0] + sx2 * r;
			Single v2 = uvs[1] - sy2 * b;
			vertices[0] = x1;
			vertices[1] = y1;
			vertices[2] = x1;
			vertices[3] = y2;
			vertices[4] = x2;
			vertices[5] = y2;
			vertices[6] = x2;
			vertices[7] = y1;
			texCoords[0] = u1;
			texCoords[1] = v1;
			texCoords[2] = u1;
			texCoords[3] = v2;
			texCoords[4] = u2;
			texCoords[5] = v2;
			texCoords[6] = u2;
			texCoords[7] = v1;
			FillQuad(vertices, texCoords);
		}
		/// <summary>
		/// v runs from 1 at y1 to 0 at y2.
		/// </summary>
		public void DrawTexture(Single x1, Single y1, Single x2, Single y2, Texture2D texture)
		{
			SetTexture(texture);
			vertices[0] = x1;
			vertices[1] = y1;
			vertices[2] = x1;
			vertices[3] = y2;
			vertices[4] = x2;
			vertices[5] = y2;
			vertices[6] = x2;
			vertices[7] = y1;
			texCoords[0] = 0;
			texCoords[1] = 1;
			texCoords[2] = 0;
			texCoords[3] = 0;
			texCoords[4] = 1;
			texCoords[5] = 0;
			texCoords[6] = 1;
			texCoords[7] = 1;
			FillQuad(vertices, texCoords);
		}
		public void DrawTextureRegion(Single x1, Single y1, Single x2, Single y2, Texture2D texture, Single u1, Single v1, Single u2, Single v2)
		{
			SetTexture(texture);
			vertices[0] = x1;
			vertices[1] = y1;
			vertices[2] = x1;
			vertices[3] = y2;
			vertices[4] = x2;
			vertices[5] = y2;
			vertices[6] = x2;
			vertices[7] = y1;
			texCoords[0] = u1;
			texCoords[1] = v1;
			texCoords[2] = u1;
			texCoords[3] = v2;
			texCoords[4] = u2;
			texCoords[5] = v2;
			texCoords[6] = u2;
			texCoords[7] = v1;
			FillQuad(vertices, texCoords);
		}
		/// <summary>
		/// texture1 receives the same coordinates, copied in FillTransformedQuad, unless a mask is
		/// set.
		/// </summary>
		public void DrawTextureRegion(Single x1, Single y1, Single x2, Single y2, Texture2D texture0, Texture2D texture1, Single u1, Single v1, Single u2, Single v2)
		{
			SetTextures(texture0, texture1);
			vertices[0] = x1;
			vertices[1] = y1;
			vertices[2] = x1;
			vertices[3] = y2;
			vertices[4] = x2;
			vertices[5] = y2;
			vertices[6] = x2;
			vertices[7] = y1;
			texCoords[0] = u1;
			texCoords[1] = v1;
			texCoords[2] = u1;
			texCoords[3] = v2;
			texCoords[4] = u2;
			texCoords[5] = v2;
			texCoords[6] = u2;
			texCoords[7] = v1;
			FillQuad(vertices, texCoords);
		}
		/// <summary>
		/// The caller's arrays must hold eight values in the corner order used by the other quads.
		/// </summary>
		public void DrawTextureRegion(Single[] vertices, Single[] texCoords, Texture2D texture)
		{
			SetTexture(texture);
			FillQuad(vertices, texCoords);
		}

		/// <summary>
		/// Pulls each edge of the destination inward by the gap between the image's full size and
		/// its crop bounds; for a reversed axis the signs swap so a mirrored rectangle shrinks as
		/// well. With width 64, crop Left 4 and Right() 60, x1 = 10, x2 = 74 become 14 and 70, and
		/// x1 = 74, x2 = 10 become 70 and 14.
		/// </summary>
		internal static void TransformSourceToCropBounds(TextureImage image, ref Single x1, ref Single y1, ref Single x2, ref Single y2)
		{
			Rectangle cropBounds = image.GetCropBounds();
			if (x1 > x2)
			{
				x1 = x1 - cropBounds.Left;
				x2 = x2 + (image.GetWidth() - cropBounds.Right());
			}
			else
			{
				x1 = x1 + cropBounds.Left;
				x2 = x2 - (image.GetWidth() - cropBounds.Right());
			}

			if (y1 > y2)
			{
				y1 = y1 - cropBounds.Top;
				y2 = y2 + (image.GetHeight() - cropBounds.Bottom());
			}
			else
			{
				y1 = y1 + cropBounds.Top;
				y2 = y2 - (image.GetHeight() - cropBounds.Bottom());
			}
		}

		/// <summary>
		/// A new list sized to the string length is allocated on each call and filled by the glyph
		/// buffer; the one previously held in m_Glyphs is replaced, not reused.
		/// </summary>
		public List<Glyph> GetGlyphs(String s, IFont font)
		{
			m_Glyphs = new List<Glyph>(s.Length);
			m_GlyphBuffer.GetGlyphs(font, s, m_Glyphs);
			return m_Glyphs;
		}

		public STextLayout GetCachedSTextLayout()
		{
			return m_CachedSTextLayout;
		}

		/// <summary>
		/// Builds the line as a quad by offsetting both ends along the unit normal by half the line
		/// width.
		/// </summary>
		private void DrawLine(Single x1, Single y1, Single x2, Single y2, Boolean drawArrowHead)
		{
			SetTexture(null);
			Single lineWidth = m_AttributeStack[m_AttributePtr].lineWidth;
			// Lines narrower than 2 are shifted by half a unit on both axes.
			if (lineWidth < 2)
			{
				x1 += 0.5F;
				y1 += 0.5F;
				x2 += 0.5F;
				y2 += 0.5F;
			}

			// (nx, ny) is the direction turned a quarter turn, then scaled to half the width. When
			// both ends coincide, length is 0 and the offsets become NaN.
			Single nx = -(y2 - y1);
			Single ny = x2 - x1;
			Single length = (Single)Math.Sqrt(nx * nx + ny * ny);
			nx *= lineWidth / 2 / length;
			ny *= lineWidth / 2 / length;

			// (ny, -nx) points along the line with length lineWidth / 2, so the shaft is shortened
			// by six line widths to leave room for the head. A width-1 line from (0, 0) to (100,
			// 0) gets, after the half-unit shift, a shaft ending at x = 94.5.
			if (drawArrowHead)
			{
				Single dx = ny * 12;
				Single dy = -nx * 12;
				x2 -= dx;
				y2 -= dy;
			}

			Single[] v = new Single[] { x1 + nx, y1 + ny, x1 - nx, y1 - ny, x2 - nx, y2 - ny, x2 + nx, y2 + ny };
			FillQuad(v, DEFAULT_QUAD_TEX_COORDS);

			if (drawArrowHead)
			{
				// The head quad runs from the shortened end, out six widths to one side, to the
				// original end point, and out six widths to the other side; for the example above
				// that is (94.5, 0.5), (94.5, 6.5), (100.5, 0.5), (94.5, -5.5).
				Single tipX = ny * 12;
				Single tipY = -nx * 12;
				nx *= 12;
				ny *= 12;
				Single[] head = new Single[] { x2, y2, x2 + nx, y2 + ny, x2 + tipX, y2 + tipY, x2 - nx, y2 - ny };
				FillQuad(head, DEFAULT_QUAD_TEX_COORDS);
			}
		}

		private void SetTexture(Texture2D texture)
		{
			SetTextures(texture, null);
		}

		/// <summary>
		/// Any texture assignment marks the appearance dirty; UpdateAppearance then compares and
		/// only flushes on a real change.
		/// </summary>
		private void SetTextures(Texture2D texture0, Texture2D texture1)
		{
			m_AttributeStack[m_AttributePtr].texture0 = texture0;
			m_AttributeStack[m_AttributePtr].texture1 = texture1;
			m_AppearanceDirty = true;
		}

		/// <summary>
		/// A mask texture takes the place of texture1 in the second slot. Flush runs before any
		/// change so already queued quads are drawn with the state they were queued under, and
		/// ClearAppearanceCache follows the change. The dirty flag clears whether or not anything
		/// changed.
		/// </summary>
		private void UpdateAppearance()
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			Texture2D secondTexture = a.texture1;
			if (a.textureMask != null)
			{
				secondTexture = a.textureMask;
			}

			CompositingMode cm = m_Appearance.GetCompositingMode();
			if (cm.GetBlending() != a.blending
				|| cm.IsAlphaWriteEnabled() != a.alphaWrite
				|| cm.IsColorWriteEnabled() != a.colorWrite
				|| cm.IsDepthWriteEnabled() != a.depthWrite
				|| cm.IsDepthTestEnabled() != a.depthTest
				|| (Object)m_Appearance.GetTexture(0) != (Object)a.texture0
				|| (Object)m_Appearance.GetTexture(1) != (Object)secondTexture)
			{
				Flush();
				cm.SetBlending(a.blending);
				cm.SetAlphaWriteEnable(a.alphaWrite);
				cm.SetColorWriteEnable(a.colorWrite);
				cm.SetDepthWriteEnable(a.depthWrite);
				cm.SetDepthTestEnable(a.depthTest);
				m_Appearance.SetTexture(0, a.texture0);
				m_Appearance.SetTexture(1, secondTexture);
				m_Renderer.ClearAppearanceCache();
			}

			m_AppearanceDirty = false;
		}

		/// <summary>
		/// Quads with zero alpha under blending 64, 65 or 71 are skipped entirely.
		/// </summary>
		private void FillQuad(Single[] v, Single[] texCoords)
		{
			if (GetColor().GetAlpha() == 0
				&& (GetBlending() == 64
				|| GetBlending() == 65
				|| GetBlending() == 71))
			{
				return;
			}

			Attribute a = m_AttributeStack[m_AttributePtr];
			// Textured quads with no clip or a rectangle clip go to SpriteBatch; untextured quads
			// and other clip regions fall through to the batched renderer below. A texture whose
			// image has no texture2d draws nothing.
			if (a.texture0 != null && a.texture0.GetImage() != null && (a.clip == null || a.clip is ClipRectangle))
			{
				if (a.texture0.GetImage().texture2d == null)
				{
					return;
				}

				Microsoft.Xna.Framework.Graphics.Texture2D tex = a.texture0.GetImage().texture2d;
				SpriteEffects effects = SpriteEffects.None;
				XnaMatrix tr_matrix = m_Translation2DStack[m_TransformPtr];
				Boolean flipX = false;
				Boolean flipY = false;

				// Only corners v[0..1] and v[4..5] are read, so the quad is treated as an
				// axis-aligned rectangle from the first to the third corner; a reversed axis
				// becomes a positive size plus a flip flag. x from 100 to 50 gives destX 50, destW
				// 50 and flipX.
				Int32 destX, destY, destW, destH;
				if (v[4] > v[0])
				{
					destX = (Int32)v[0];
					destW = (Int32)(v[4] - v[0]);
				}
				else
				{
					destX = (Int32)v[4];
					destW = (Int32)(v[0] - v[4]);
					flipX = true;
				}
				if (v[5] > v[1])
				{
					destY = (Int32)v[1];
					destH = (Int32)(v[5] - v[1]);
				}
				else
				{
					destY = (Int32)v[5];
					destH = (Int32)(v[1] - v[5]);
					flipY = true;
				}

				// The source rectangle in texels comes from the same corners' UVs; a reversed UV
				// axis toggles the flip again, so a reversed destination and reversed UVs cancel
				// out.
				Int32 srcX, srcY, srcW, srcH;
				if (texCoords[4] > texCoords[0])
				{
					srcX = (Int32)(tex.Width * texCoords[0]);
					srcW = (Int32)(tex.Width * (texCoords[4] - texCoords[0]));
				}
				else
				{
					srcX = (Int32)(tex.Width * texCoords[4]);
					srcW = (Int32)(tex.Width * (texCoords[0] - texCoords[4]));
					flipX = !flipX;
				}
				if (texCoords[5] > texCoords[1])
				{
					srcY = (Int32)(tex.Height * texCoords[1]);
					srcH = (Int32)(tex.Height * (texCoords[5] - texCoords[1]));
				}
				else
				{
					srcY = (Int32)(tex.Height * texCoords[5]);
					srcH = (Int32)(tex.Height * (texCoords[1] - texCoords[5]));
					flipY = !flipY;
				}

				// Only one flip is passed through SpriteEffects here, so flipping both axes
				// becomes a half turn about the rectangle's top-left corner, which is why that
				// corner first moves by the width and height.
				Single rotation = 0;
				if (flipX && flipY)
				{
					destX += destW;
					destY += destH;
					rotation = (Single)Math.PI;
				}
				else if (flipX)
				{
					effects = SpriteEffects.FlipHorizontally;
				}
				else if (flipY)
				{
					effects = SpriteEffects.FlipVertically;
				}

				// The XNA transform is scaled by 1.5 (1.501 on x), matching the factor DrawString
				// applies to its positions.
				tr_matrix *= XnaMatrix.CreateScale(1.501F, 1.5F, 1F);

				BlendState blendState;
				switch (GetBlending())
				{
					case 64:
						blendState = RendererXNA.blendStateAlpha;
						break;
					case 65:
						blendState = RendererXNA.blendStateAlphaAdd;
						break;
					case 69:
						blendState = RendererXNA.blendStateAlphaAddPremultiplied;
						break;
					case 66:
						blendState = RendererXNA.blendStateModulate;
						break;
					case 67:
						blendState = RendererXNA.blendStateModulatex2;
						break;
					default:
						blendState = BlendState.Opaque;
						break;
				}

				Microsoft.Xna.Framework.Rectangle saveScissor = SYDARO.graphicsDevice.ScissorRectangle;
				RasterizerState saveRasterizerState = SYDARO.graphicsDevice.RasterizerState;

				Boolean scissorTestEnable = false;
				// Same scaling and clamping as in DrawString; an empty clip returns here with no
				// appearance to pop.
				if (a.clip != null)
				{
					if (a.clip is ClipRectangle)
					{
						FloatRectangle clipRect = (a.clip as ClipRectangle).GetRectangle();

						Int32 x2 = (Int32)(clipRect.Left * 1.5F);
						Int32 y2 = (Int32)(clipRect.Top * 1.5F);
						Int32 w = (Int32)(clipRect.Width * 1.5F);
						Int32 h = (Int32)(clipRect.Height * 1.5F);

						if (x2 < 0) { w += x2; x2 = 0; };
						if (y2 < 0) { h += y2; y2 = 0; };
						if (x2 + w > 800) { w = 800 - x2; }
						if (y2 + h > 480) { h = 480 - y2; }

						if (w <= 0 || h <= 0)
						{
							return;
						}

						SYDARO.graphicsDevice.ScissorRectangle = new Microsoft.Xna.Framework.Rectangle(x2, y2, w, h);
						scissorTestEnable = true;
					}
				}

				SpriteBatchBegin(blendState, scissorTestEnable, tr_matrix);
				SYDARO.spriteBatch.Draw(tex, new Microsoft.Xna.Framework.Rectangle(destX, destY, destW, destH),
					new Microsoft.Xna.Framework.Rectangle(srcX, srcY, srcW, srcH),
					new Microsoft.Xna.Framework.Color((Int32)a.color.GetRed(), (Int32)a.color.GetGreen(), (Int32)a.color.GetBlue(), (Int32)a.color.GetAlpha()),
					rotation, new Microsoft.Xna.Framework.Vector2(0, 0), effects, 0);
				SpriteBatchEnd();

				if (a.clip != null)
				{
					SYDARO.graphicsDevice.ScissorRectangle = saveScissor;
				}
				return;
			}

			// Syncing the Appearance before queuing means any flush it triggers happens before
			// this quad's vertices are added.
			if (m_AppearanceDirty)
			{
				UpdateAppearance();
			}

			// Vertices get the current z and w = 1 and are transformed on the CPU, so the renderer
			// receives final positions.
			transformedVertices[0] = new Vector4(v[0], v[1], m_Z, 1);
			transformedVertices[1] = new Vector4(v[2], v[3], m_Z, 1);
			transformedVertices[2] = new Vector4(v[4], v[5], m_Z, 1);
			transformedVertices[3] = new Vector4(v[6], v[7], m_Z, 1);
			for (Int32 i = 0; i < 4; i++)
			{
				transformedVertices[i] = m_TransformStack[m_TransformPtr] * transformedVertices[i];
			}

			FillTransformedQuad(transformedVertices, texCoords);
		}

		/// <summary>
		/// With a mask, each transformed corner is mapped back through the inverse stored by
		/// SetMask and normalised inside maskRect; with only texture1, the first coordinate set is
		/// copied. With neither, texCoords1 keeps what the previous quad left there.
		/// </summary>
		private void FillTransformedQuad(Vector4[] transformedVertices, Single[] texCoords0)
		{
			Attribute a = m_AttributeStack[m_AttributePtr];
			if (a.textureMask != null)
			{
				FloatRectangle maskRect = a.maskRect;
				Matrix maskInverseTransform = a.maskInverseTransform;
				for (Int32 i = 0; i < 4; i++)
				{
					Vector4 p = transformedVertices[i];
					maskInverseTransform.transform2d(ref p);
					texCoords1[i * 2] = (p.mX - maskRect.Left) / maskRect.Width;
					texCoords1[i * 2 + 1] = (p.mY - maskRect.Top) / maskRect.Height;
				}
			}
			else if (a.texture1 != null)
			{
				for (Int32 i = 0; i < 8; i++)
				{
					texCoords1[i] = texCoords0[i];
				}
			}

			// Without a clip the quad is queued directly; otherwise the clip region receives the
			// quad together with this instance.
			if (a.clip == null)
			{
				FillClippedQuad(transformedVertices, texCoords0, texCoords1);
			}
			else
			{
				a.clip.Clip(transformedVertices, texCoords0, texCoords1, this);
			}
		}

		/// <summary>
		/// Flushes when another quad would reach 2048 vertices, so at most 511 quads go into one
		/// Flush. The colour buffer is rewritten from its start for every quad; blending 71 uses
		/// the premultiplied form of the single colour, while a colour list is always written
		/// unpremultiplied.
		/// </summary>
		public void FillClippedQuad(Vector4[] transformedVertices, Single[] texCoords0, Single[] texCoords1)
		{
			if (m_VertexCount + 4 >= MAX_VERTEX_COUNT)
			{
				Flush();
			}

			Attribute a = m_AttributeStack[m_AttributePtr];
			ms.Position = 0;
			if (!a.useColorArray)
			{
				UInt32 abgr;
				if (GetBlending() == 71)
				{
					abgr = a.color.GetPremultipliedABGR();
				}
				else
				{
					abgr = a.color.GetABGR();
				}
				br.Write(abgr);
				br.Write(abgr);
				br.Write(abgr);
				br.Write(abgr);
				m_ColorArray.Set(m_VertexCount, 4, colours);
			}
			else
			{
				br.Write(a.colors[0].GetABGR());
				br.Write(a.colors[1].GetABGR());
				br.Write(a.colors[2].GetABGR());
				br.Write(a.colors[3].GetABGR());
				m_ColorArray.Set(m_VertexCount, 4, colours);
			}

			m_PositionArray.Set(m_VertexCount, 4, transformedVertices);
			m_TexCoord0Array.Set(m_VertexCount, 4, texCoords0);
			m_TexCoord1Array.Set(m_VertexCount, 4, texCoords1);
			// Advances the vertex count by one quad and raises z for the next quad.
			m_VertexCount += 4;
			m_Z += Z_INCR;
		}

		private List<Glyph> GetGlyphs(String s)
		{
			IFont font = GetFont();
			return GetGlyphs(s, font);
		}

		/// <summary>
		/// Draws one glyph at pen position (x, y) as a textured quad from its bounding box and UVs,
		/// then advances x by the glyph's advance; as a mutable struct it must be called through a
		/// variable so x carries over between glyphs.
		/// </summary>
		public struct GlyphRenderer
		{
			public SpriteGraphics sg;
			
			public Single x;
			public Single y;
			public GlyphRenderer(SpriteGraphics _sg, Single _x, Single _y)
			{
				sg = _sg;
				x = _x;
				y = _y;
			}

			public void DoWork(Glyph glyph)
			{

				Rectangle r = glyph.GetBoundingBox();

				Single[] t = glyph.GetUVs();

				sg.SetTexture(glyph.GetTexture());
				Single gx1 = x + r.Left;
				Single gy1 = y + r.Top;
				Single gx2 = gx1 + r.Width;
				Single gy2 = gy1 + r.Height;

				Single[] v = new Single[] { gx1, gy1, gx1, gy2, gx2, gy2, gx2, gy1 };

				Single tx1 = t[0];
				Single ty1 = t[1];
				Single tx2 = t[2];
				Single ty2 = t[3];

				Single[] tN = new Single[] { tx1, ty1, tx1, ty2, tx2, ty2, tx2, ty1 };

				sg.FillQuad(v, tN);
				x += glyph.GetAdvance();
			}
		}
		public struct LineRenderer
		{
			public SpriteGraphics sg;
			public Rectangle bounds;
			public Single y;
			public TextAlignment alignment;

			public LineRenderer(SpriteGraphics sg_, Single y_, Rectangle bounds_, TextAlignment alignment_)
			{
				sg = sg_;
				bounds = bounds_;
				y = y_;
				alignment = alignment_; 
			}

			/// <summary>
			/// Draws the whole line with SpriteBatch.DrawString at the 1.5 scale in the current
			/// font and colour, with x set by the alignment for this line's width, then moves y
			/// down by the font's line height.
			/// </summary>
			public void DoWork(STextLayout.Line line)
			{
				
				Single x = alignment.GetX(line.width, bounds);
				SYDARO.spriteBatch.DrawString(sg.GetFont().GetSpriteFont(), line.glyphs, new Microsoft.Xna.Framework.Vector2(x * 1.5F, y * 1.5F), 
					new Microsoft.Xna.Framework.Color((Int32)sg.GetColor().GetRed(), (Int32)sg.GetColor().GetGreen(), (Int32)sg.GetColor().GetBlue(), (Int32)sg.GetColor().GetAlpha()));
				GlyphRenderer gr = new GlyphRenderer(sg, x, y);

				y += sg.GetFont().GetLineHeight();
			}
		}
		/// <summary>
		/// One level of drawing state. The defaults write colour and alpha, skip depth writes and
		/// tests, draw white with line width 1, and set no clip, font, textures or mask.
		/// </summary>
		public class Attribute
		{
			public Int32 blending;
			public Boolean alphaWrite;
			public Boolean colorWrite;
			public Boolean depthWrite;
			public Boolean depthTest;
			public Color color;
			public Single lineWidth;
			public IClipRegion clip;
			public FloatRectangle maskRect;
			public Matrix maskInverseTransform;
			public IFont font;
			public List<Color> colors;
			public Boolean useColorArray;
			public Texture2D texture0;
			public Texture2D texture1;
			public Texture2D textureMask;

			public Attribute()
			{
				blending = 0;
				alphaWrite = true;
				colorWrite = true;
				depthWrite = false;
				depthTest = false;
				color = Color.WHITE;
				lineWidth = 1.0F;
				clip = null;
				maskRect = new FloatRectangle();
				maskInverseTransform = new Matrix();
				font = null;
				colors = new List<Color>();
				useColorArray = false;
				texture0 = null;
				texture1 = null;
				textureMask = null;
			}

			public Attribute(Attribute a)
			{
				Copy(a);
			}

			/// <summary>
			/// A ClipRectangle is copied into a fresh pooled one so each level returns its own to
			/// the pool; any other clip region, the colour list, the font and the textures are
			/// shared by reference.
			/// </summary>
			public void Copy(Attribute a)
			{
				blending = a.blending;
				alphaWrite = a.alphaWrite;
				colorWrite = a.colorWrite;
				depthWrite = a.depthWrite;
				depthTest = a.depthTest;
				color = a.color;
				lineWidth = a.lineWidth;
				if (a.clip != null && a.clip is ClipRectangle)
				{
					clip = ClipRectangle.Get((a.clip as ClipRectangle).GetRectangle());
				}
				else
				{
					clip = a.clip;
				}
				maskRect = a.maskRect;
				maskInverseTransform = a.maskInverseTransform;
				font = a.font;
				colors = a.colors;
				useColorArray = a.useColorArray;
				texture0 = a.texture0;
				texture1 = a.texture1;
				textureMask = a.textureMask;
			}
		}
	}
}
