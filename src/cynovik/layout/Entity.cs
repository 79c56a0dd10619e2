/*
 * Defines the base of layout entities, whose position comes from a list of anchor-based Vertex
 * objects: one vertex makes a point, and two make a rectangle computed against the enclosing
 * layout's x, y, width and height. Entity keeps an id, user flags, visibility with a default to
 * return to, a tap callback and the pointer that pressed it, plus rotation, scale, pivot and a
 * clip region. DuplicateTo copies this state and Reset restores the runtime part. SubLayout draws
 * a nested Layout inside its two-vertex rectangle, wrapping the draw in its transform and clip,
 * and HelperPoint is a plain point marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace cynovik.layout
{
    public abstract class Entity
    {
        // The M3G blendings that the layout data names.
        public enum BlendMode
        {
            eBlendMode_Transparency = 64,
            eBlendMode_Transparency_Additive = 65,
            eBlendMode_Additive = 69
        }

        /// <summary>
        /// Each subclass builds a new instance and fills it through DuplicateTo.
        /// </summary>
        public abstract Entity Duplicate();

        /// <summary>
        /// Code below treats one vertex as a point and two as a rectangle, and several methods
        /// index [0] or [1] without checking the count.
        /// </summary>
        protected List<Vertex> m_Vertices = new List<Vertex>();

        private string m_Id;
        private int m_UserFlags;
        private bool m_IsVisible;
        private bool m_IsVisibleDefault;
        private EntityOnTapCallback m_OnTapCallback;
        /// <summary>
        /// Pointer id that went down on this entity, or -1 when there is none; a pointer up counts
        /// as a tap only for the same id.
        /// </summary>
        private int m_PointerDownId;

        /// <summary>
        /// Rotation and scale pivot as a fraction of the drawn width and height; 0.5, 0.5 is the
        /// centre.
        /// </summary>
        protected float m_RelPivotX;
        protected float m_RelPivotY;

        protected float m_Rotation;
        protected float m_ScaleX;
        protected float m_ScaleY;
        /// <summary>
        /// Set by any rotation or scale setter and never cleared in this class, not even by Reset.
        /// </summary>
        protected bool m_HasRotationOrScale;

        protected IClipRegion m_ClipRegion;
        protected bool m_ClipRegionSet;

        public Entity()
        {
            this.m_RelPivotX = 0.5f;
            this.m_RelPivotY = 0.5f;
            this.m_Rotation = 0;
            this.m_ScaleX = 1;
            this.m_ScaleY = 1;
            this.m_HasRotationOrScale = false;
            this.m_ClipRegion = null;
            this.m_ClipRegionSet = false;
            this.m_Id = "";
            this.m_UserFlags = 0;
            this.m_IsVisible = true;
            this.m_IsVisibleDefault = true;
            this.m_PointerDownId = -1;
        }

        public List<Vertex> GetVertices()
        {
            return m_Vertices;
        }

        public int GetVertexCount()
        {
            return GetVertices().Count;
        }

        public Vertex GetVertex(int vertexIndex)
        {
            return m_Vertices[vertexIndex];
        }

        public bool IsVisible()
        {
            return m_IsVisible;
        }

        public void SetVisible(bool vis)
        {
            m_IsVisible = vis;
        }

        public string GetId()
        {
            return m_Id;
        }

        public void RegisterPointerDown(int pointerId)
        {
            m_PointerDownId = pointerId;
        }

        /// <summary>
        /// Clears only if the same pointer registered, so a second finger lifting does not cancel
        /// the first finger's pending tap.
        /// </summary>
        public void ResetPointerState(int pointerId)
        {
            if (m_PointerDownId == pointerId)
            {
                m_PointerDownId = -1;
            }
        }

        public bool PointerUpWillTriggerTap(int pointerId)
        {
            return m_PointerDownId == pointerId;
        }

        public void SetId(string id)
        {
            m_Id = id;
        }

        /// <summary>
        /// The value that Reset restores m_IsVisible to.
        /// </summary>
        public void SetVisibleDefault(bool vis)
        {
            m_IsVisibleDefault = vis;
        }

        /// <summary>
        /// Vertices are rebuilt one by one so the copy moves on its own, while the clip region
        /// object is shared. The tap callback and pointer state are not copied.
        /// </summary>
        protected void DuplicateTo(Entity target)
        {
            target.m_Vertices.Clear();
            foreach (Vertex v in m_Vertices)
            {
                Vertex copy = new Vertex(v.GetX(), v.GetY(), v.GetInitialAnchorX(), v.GetInitialAnchorY());
                copy.SetAnchorOffsetX(v.GetAnchorOffsetX());
                copy.SetAnchorOffsetY(v.GetAnchorOffsetY());
                target.m_Vertices.Add(copy);
            }

            target.m_RelPivotX = m_RelPivotX;
            target.m_RelPivotY = m_RelPivotY;
            target.m_Rotation = m_Rotation;
            target.m_ScaleX = m_ScaleX;
            target.m_ScaleY = m_ScaleY;
            target.m_HasRotationOrScale = m_HasRotationOrScale;
            target.m_ClipRegion = m_ClipRegion;
            target.m_ClipRegionSet = m_ClipRegionSet;
            target.SetId(GetId());
            target.SetVisible(IsVisible());
            target.SetUserFlags(GetUserFlags());
            target.SetVisibleDefault(m_IsVisibleDefault);
        }

        /// <summary>
        /// Forwards with pass 255; the base seven-argument Draw draws nothing, so subclasses
        /// override it.
        /// </summary>
        public virtual void Draw(SpriteGraphics sg, TexturePack texturePack,
            float layoutX, float layoutY, float layoutWidth, float layoutHeight)
        {
            Draw(sg, texturePack, layoutX, layoutY, layoutWidth, layoutHeight, 255);
        }

        public virtual void Draw(SpriteGraphics sg, TexturePack texturePack, float layoutX, float layoutY, float layoutWidth, float layoutHeight, int pass)
        {
        }

        public virtual void DrawFromPackList(SpriteGraphics sg, List<TexturePack> texturePackList, float layoutX, float layoutY, float layoutWidth, float layoutHeight)
        {
            DrawFromPackList(sg, texturePackList, layoutX, layoutY, layoutWidth, layoutHeight, 255);
        }

        /// <summary>
        /// The base version draws once through Draw with a newly constructed TexturePack rather
        /// than an entry from the list.
        /// </summary>
        public virtual void DrawFromPackList(SpriteGraphics sg, List<TexturePack> texturePackList, float layoutX, float layoutY, float layoutWidth, float layoutHeight, int pass)
        {
            TexturePack texturePack = new TexturePack();
            this.Draw(sg, texturePack, layoutX, layoutY, layoutWidth, layoutHeight, pass);
        }

        /// <summary>
        /// Only two-vertex entities can be hit; points and every other vertex count report false.
        /// </summary>
        public virtual bool ContainsPoint(float layoutX, float layoutY, float layoutWidth, float layoutHeight,
            float pointX, float pointY)
        {
            if (m_Vertices.Count == 2)
            {
                return GetRect(layoutX, layoutY, layoutWidth, layoutHeight).ContainsPoint(pointX, pointY);
            }

            return false;
        }

        /// <summary>
        /// Truncates the rectangle centre to ints, and reports -1, -1 when the entity is not a
        /// two-vertex rectangle.
        /// </summary>
        public virtual void GetCenterCoordinates(float layoutX, float layoutY, float layoutWidth, float layoutHeight, out int pointX, out int pointY)
        {
            if (m_Vertices.Count == 2)
            {
                FloatRectangle rect = GetRect(layoutX, layoutY, layoutWidth, layoutHeight);
                pointX = (int)rect.CenterX();
                pointY = (int)rect.CenterY();
            }
            else
            {
                pointX = -1;
                pointY = -1;
            }
        }

        public EntityOnTapCallback GetOnTapCallback()
        {
            return m_OnTapCallback;
        }

        public void SetOnTapCallback(EntityOnTapCallback callback)
        {
            m_OnTapCallback = callback;
        }

        /// <summary>
        /// Reads the first vertex only, so it needs at least one vertex; SetAnchorOffset writes the
        /// same offset to every vertex, which keeps them in step.
        /// </summary>
        public float GetAnchorOffsetX()
        {
            return m_Vertices[0].GetAnchorOffsetX();
        }

        public float GetAnchorOffsetY()
        {
            return m_Vertices[0].GetAnchorOffsetY();
        }

        public void SetAnchorOffset(float anchorOffsetX, float anchorOffsetY)
        {
            foreach (Vertex v in m_Vertices)
            {
                v.SetAnchorOffsetX(anchorOffsetX);
                v.SetAnchorOffsetY(anchorOffsetY);
            }
        }

        /// <summary>
        /// Base sizes are 0; SubLayout overrides the layout-relative pair.
        /// </summary>
        public virtual float GetHeight()
        {
            return 0;
        }

        public virtual float GetWidth()
        {
            return 0;
        }

        public virtual float GetHeight(float layoutY, float layoutHeight)
        {
            return 0;
        }

        public virtual float GetWidth(float layoutX, float layoutWidth)
        {
            return 0;
        }

        public int GetUserFlags()
        {
            return m_UserFlags;
        }

        public void SetUserFlags(int flags)
        {
            m_UserFlags = flags;
        }

        /// <summary>
        /// Normalises the first two vertices, so their order does not matter. Example: vertex 0 at
        /// screen (100, 50) and vertex 1 at (40, 80) give x 40, y 50, width 60, height 30. One
        /// vertex gives a zero-size rectangle at that point, and no vertex gives a default
        /// FloatRectangle.
        /// </summary>
        public virtual FloatRectangle GetRect(float x, float y, float w, float h)
        {
            if (GetVertexCount() == 1)
            {
                float sx = GetVertex(0).GetScreenX(x, w);
                float sy = GetVertex(0).GetScreenY(y, h);
                return new FloatRectangle(sx, sy, 0, 0);
            }
            else if (GetVertexCount() >= 2)
            {
                float sx0 = GetVertex(0).GetScreenX(x, w);
                float sy0 = GetVertex(0).GetScreenY(y, h);
                float sx1 = GetVertex(1).GetScreenX(x, w);
                float sy1 = GetVertex(1).GetScreenY(y, h);
                float sx = Math.Min(sx0, sx1);
                float sy = Math.Min(sy0, sy1);
                float sw = Math.Abs(sx1 - sx0);
                float sh = Math.Abs(sy1 - sy0);
                return new FloatRectangle(sx, sy, sw, sh);
            }

            return new FloatRectangle();
        }

        public virtual bool IsPoint()
        {
            return m_Vertices.Count == 1;
        }

        public virtual bool IsRectangle()
        {
            return m_Vertices.Count == 2;
        }

        /// <summary>
        /// Zeroes anchor offsets, removes the callback, returns visibility to its default and moves
        /// the pivot back to the centre; rotation, scale and their flag are kept.
        /// </summary>
        public virtual void Reset()
        {
            foreach (Vertex v in m_Vertices)
            {
                v.SetAnchorOffsetX(0.0f);
                v.SetAnchorOffsetY(0.0f);
            }

            m_OnTapCallback = null;
            m_IsVisible = m_IsVisibleDefault;
            m_RelPivotX = 0.5f;
            m_RelPivotY = 0.5f;
        }

        /// <summary>
        /// Raises the transform flag, so SubLayout applies rotation and scale when drawing.
        /// </summary>
        public void SetRotation(float radians)
        {
            m_Rotation = radians;
            m_HasRotationOrScale = true;
        }

        public void SetScaleX(float scale)
        {
            m_ScaleX = scale;
            m_HasRotationOrScale = true;
        }

        public void SetScaleY(float scale)
        {
            m_ScaleY = scale;
            m_HasRotationOrScale = true;
        }

        public void SetRelativeRotationPivot(float x, float y)
        {
            m_RelPivotX = x;
            m_RelPivotY = y;
        }

        public void SetClipRegion(IClipRegion clipRegion)
        {
            m_ClipRegion = clipRegion;
        }

        public IClipRegion GetClipRegion()
        {
            return m_ClipRegion;
        }

        public virtual void Update(float timeStepSec)
        {
        }
    }

    /// <summary>
    /// Entity that draws a nested Layout inside the rectangle spanned by its first two vertices,
    /// widened or narrowed by a size offset.
    /// </summary>
    public class SubLayout : Entity
    {
        private Layout m_Layout;
        private float m_WidthOffset;
        private float m_HeightOffset;

        /// <summary>
        /// Used only by Duplicate, which fills the fields right after.
        /// </summary>
        private SubLayout()
        {
        }

        public SubLayout(Layout layout)
        {
            m_Layout = layout;
            m_WidthOffset = 0;
            m_HeightOffset = 0;
        }

        public Layout GetLayout()
        {
            return m_Layout;
        }

        public void SetLayout(Layout layout)
        {
            m_Layout = layout;
        }

        public override void Draw(SpriteGraphics sg, TexturePack texturePack,
            float layoutX, float layoutY, float layoutWidth, float layoutHeight)
        {
            this.Draw(sg, texturePack, layoutX, layoutY, layoutWidth, layoutHeight, 255);
        }

        /// <summary>
        /// Requires two vertices. Width and height are signed (vertex 1 minus vertex 0, plus the
        /// offset) and are not normalised as in GetRect. The transform pivots: translate to the
        /// pivot, rotate, scale, translate back; with sx 100, sw 200 and pivot 0.5 the pivot x is
        /// 200.
        /// </summary>
        public override void Draw(SpriteGraphics sg, TexturePack texturePack, float layoutX, float layoutY, float layoutWidth, float layoutHeight, int renderPass)
        {
            float sx = m_Vertices[0].GetScreenX(layoutX, layoutWidth);
            float sy = m_Vertices[0].GetScreenY(layoutY, layoutHeight);
            float sw = m_Vertices[1].GetScreenX(layoutX, layoutWidth) - sx + m_WidthOffset;
            float sh = m_Vertices[1].GetScreenY(layoutY, layoutHeight) - sy + m_HeightOffset;

            // Saved here and restored by the matching Pop and PopAppearance at the end, so
            // transform and appearance changes stay inside this entity's draw.
            sg.PushAppearance();
            sg.Push();

            if (m_HasRotationOrScale)
            {
                sg.Translate(sx + m_RelPivotX * sw, sy + m_RelPivotY * sh);
                sg.Rotate(m_Rotation);
                sg.Scale(m_ScaleX, m_ScaleY);
                sg.Translate(-sx - m_RelPivotX * sw, -sy - m_RelPivotY * sh);
            }

            if (m_ClipRegion != null)
            {
                sg.SetClip(m_ClipRegion);
            }

            m_Layout.Draw(sg, texturePack, sx, sy, sw, sh, renderPass);

            if (m_ClipRegionSet || m_ClipRegion != null)
            {
                sg.UnsetClip();
            }

            sg.Pop();
            sg.PopAppearance();
        }

        public override void DrawFromPackList(SpriteGraphics sg, List<TexturePack> texturePackList, float layoutX, float layoutY, float layoutWidth, float layoutHeight)
        {
            DrawFromPackList(sg, texturePackList, layoutX, layoutY, layoutWidth, layoutHeight, 255);
        }

        /// <summary>
        /// Same steps as Draw, but passes the whole pack list to the nested layout.
        /// </summary>
        public override void DrawFromPackList(SpriteGraphics sg, List<TexturePack> texturePackList, float layoutX, float layoutY, float layoutWidth, float layoutHeight, int renderPass)
        {
            float sx = m_Vertices[0].GetScreenX(layoutX, layoutWidth);
            float sy = m_Vertices[0].GetScreenY(layoutY, layoutHeight);
            float sw = m_Vertices[1].GetScreenX(layoutX, layoutWidth) - sx + m_WidthOffset;
            float sh = m_Vertices[1].GetScreenY(layoutY, layoutHeight) - sy + m_HeightOffset;

            sg.PushAppearance();
            sg.Push();

            if (m_HasRotationOrScale)
            {
                sg.Translate(sx + m_RelPivotX * sw, sy + m_RelPivotY * sh);
                sg.Rotate(m_Rotation);
                sg.Scale(m_ScaleX, m_ScaleY);
                sg.Translate(-sx - m_RelPivotX * sw, -sy - m_RelPivotY * sh);
            }

            if (m_ClipRegion != null)
            {
                sg.SetClip(m_ClipRegion);
            }

            m_Layout.Draw(sg, texturePackList, sx, sy, sw, sh, renderPass);

            if ((m_ClipRegionSet) || (m_ClipRegion != null))
            {
                sg.UnsetClip();
            }

            sg.Pop();
            sg.PopAppearance();
        }

        /// <summary>
        /// Inclusive on every edge and uses the offset-adjusted size; a negative width or height
        /// makes every point miss.
        /// </summary>
        public override bool ContainsPoint(float layoutX, float layoutY, float layoutWidth, float layoutHeight,
            float pointX, float pointY)
        {
            float sx = m_Vertices[0].GetScreenX(layoutX, layoutWidth);
            float sy = m_Vertices[0].GetScreenY(layoutY, layoutHeight);
            float sw = m_Vertices[1].GetScreenX(layoutX, layoutWidth) - sx + m_WidthOffset;
            float sh = m_Vertices[1].GetScreenY(layoutY, layoutHeight) - sy + m_HeightOffset;

            bool inside = (pointX >= sx && pointX <= sx + sw && pointY >= sy && pointY <= sy + sh);

            return inside;
        }

        /// <summary>
        /// Centre of the offset-adjusted rectangle, truncated to int.
        /// </summary>
        public override void GetCenterCoordinates(float layoutX, float layoutY, float layoutWidth, float layoutHeight, out int pointX, out int pointY)
        {
            float sx = m_Vertices[0].GetScreenX(layoutX, layoutWidth);
            float sy = m_Vertices[0].GetScreenY(layoutY, layoutHeight);
            float sw = m_Vertices[1].GetScreenX(layoutX, layoutWidth) - sx + m_WidthOffset;
            float sh = m_Vertices[1].GetScreenY(layoutY, layoutHeight) - sy + m_HeightOffset;

            pointX = (int)(sx + sw / 2);
            pointY = (int)(sy + sh / 2);
        }

        /// <summary>
        /// Replaces the shared Layout reference with a duplicate that this entity owns.
        /// </summary>
        public void CloneReferencedLayout()
        {
            m_Layout = m_Layout.Duplicate();
        }

        public void SetSizeOffset(float widthOffset, float heightOffset)
        {
            m_HeightOffset = heightOffset;
            m_WidthOffset = widthOffset;
        }

        /// <summary>
        /// Excludes the size offset, unlike the width used for drawing and hit testing.
        /// </summary>
        public override float GetWidth(float layoutX, float layoutWidth)
        {
            float sx = m_Vertices[0].GetScreenX(layoutX, layoutWidth);

            return m_Vertices[1].GetScreenX(layoutX, layoutWidth) - sx;
        }

        public override float GetHeight(float layoutY, float layoutHeight)
        {
            float sy = m_Vertices[0].GetScreenY(layoutY, layoutHeight);

            return m_Vertices[1].GetScreenY(layoutY, layoutHeight) - sy;
        }

        /// <summary>
        /// Overload resolution picks DuplicateTo(SubLayout), which copies the Layout reference and
        /// the offsets; CloneReferencedLayout then gives the copy its own Layout, so later changes
        /// do not reach the original.
        /// </summary>
        public override Entity Duplicate()
        {
            SubLayout r = new SubLayout();
            DuplicateTo(r);
            r.CloneReferencedLayout();
            return r;
        }

        /// <summary>
        /// Also zeroes the size offsets after the base reset.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            m_HeightOffset = 0.0f;
            m_WidthOffset = 0.0f;
        }

        protected void DuplicateTo(SubLayout target)
        {
            base.DuplicateTo(target);
            target.m_Layout = m_Layout;
            target.m_HeightOffset = m_HeightOffset;
            target.m_WidthOffset = m_WidthOffset;
        }
    }

    /// <summary>
    /// Marker entity that reports itself as a point whatever its vertex count, and duplicates only
    /// the base state.
    /// </summary>
    class HelperPoint : Entity
    {
        public HelperPoint()
        {
        }

        public override Entity Duplicate()
        {
            HelperPoint r = new HelperPoint();
            DuplicateTo(r);
            return r;
        }

        public override bool IsPoint()
        {
            return true;
        }

        protected void DuplicateTo(HelperPoint target)
        {
            base.DuplicateTo(target);
        }
    }
}
