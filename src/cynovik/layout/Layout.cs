/*
 * Keeps an ordered list of entities and drives them through drawing, per-frame updates, lookup by
 * id, property setters, tap handling and duplication. An entity that is a SubLayout holds a nested
 * Layout. Id lookup, hit testing, pointer reset, updates and the colour and alpha broadcasts all
 * recurse through these nested layouts. Every walk of m_Entities in this class happens inside a
 * lock on entityLockObject, and a nested layout takes its own lock while the parent's is still
 * held. Most setters find an entity of the needed type with GetEntity<T> and change it, doing
 * nothing when the id is not found; the char[] overloads build a String and delegate.
 */
using System;
using System.Collections.Generic;
using Vectormath.Aos;

namespace cynovik.layout
{
    public class Layout
    {
        private List<Entity> m_Entities;
        private String m_Id;
        private float m_AlphaFactor;
        private Color m_ModulationColor;

        /// <summary>
        /// Public so code outside the class can hold it while reading or changing the list returned
        /// by GetEntities. C# locks are reentrant, so the same thread may call back into this
        /// layout while holding it.
        /// </summary>
        public Object entityLockObject = new Object();

        /// <summary>
        /// Static, so one setting applies to every Layout.
        /// </summary>
        static bool s_DebugDraw;

        /// <summary>
        /// The alpha factor starts at 1 and the modulation colour at white. Duplicate relies on
        /// these defaults for the copy.
        /// </summary>
        public Layout()
        {
            m_Entities = new List<Entity>();
            m_AlphaFactor = 1.0f;
            m_ModulationColor = Color.WHITE;
        }

        /// <summary>
        /// Passes 255 as the render pass when none is given.
        /// </summary>
        public virtual void Draw(SpriteGraphics sg, TexturePack texturePack, float x, float y, float w, float h)
        {
            Draw(sg, texturePack, x, y, w, h, 255);
        }

        /// <summary>
        /// Entities draw in list order, so later entries are painted over earlier ones. Invisible
        /// entities are skipped, and DebugDraw runs after the lock is released.
        /// </summary>
        public virtual void Draw(SpriteGraphics sg, TexturePack texturePack, float x, float y, float w, float h, int renderPass)
        {
            lock (entityLockObject)
            {
                foreach (Entity entity in m_Entities)
                {
                    if (entity.IsVisible())
                    {
                        entity.Draw(sg, texturePack, x, y, w, h, renderPass);
                    }
                }
            }
            //layout/entity debug draw code
            DebugDraw(sg, x, y, w, h);
        }

        public virtual void Draw(SpriteGraphics sg, List<TexturePack> texturePackList, float x, float y, float w, float h)
        {
            Draw(sg, texturePackList, x, y, w, h, 255);
        }

        /// <summary>
        /// Same walk as the TexturePack overload, but each entity picks its textures from the list
        /// through DrawFromPackList.
        /// </summary>
        public virtual void Draw(SpriteGraphics sg, List<TexturePack> texturePackList, float x, float y, float w, float h, int renderPass)
        {
            lock (entityLockObject)
            {
                foreach (Entity entity in m_Entities)
                {
                    if (entity.IsVisible())
                    {
                        entity.DrawFromPackList(sg, texturePackList, x, y, w, h, renderPass);
                    }
                }
            }
            //layout/entity debug draw code
            DebugDraw(sg, x, y, w, h);
        }

        private void DebugDraw(SpriteGraphics sg, float x, float y, float width, float height)
        {
        }

        /// <summary>
        /// Searches this level first, in list order, and only then descends into each SubLayout in
        /// turn, where the same two-phase search repeats. So a match nearer the top wins over a
        /// deeper one. An entity whose id matches but is not a T is skipped and the search goes on.
        /// String == compares content, so ids built from char[] find the same entities.
        /// </summary>
        private T GetEntity<T>(String entityId) where T : Entity
        {
            lock (entityLockObject)
            {
                foreach (Entity entity in m_Entities)
                {
                    if (entity.GetId() == entityId)
                    {
                        T t = entity as T;
                        if (t != null) return t;
                    }
                }
            }
            //now go a layer deeper
            if (true)
            {
                lock (entityLockObject)
                {
                    foreach (Entity entity in m_Entities)
                    {
                        SubLayout subLayout = entity as SubLayout;
                        if (subLayout != null)
                        {
                            // The parent's lock stays held while the nested layout takes its own
                            // lock.
                            T t = subLayout.GetLayout().GetEntity<T>(entityId);
                            if (t != null) return t;
                        }
                    }
                }
            }
            //nothing found
            return null;
        }

        public Entity GetEntity(String entityID)
        {
            return GetEntity<Entity>(entityID);
        }

        public void Update(float timeStepSec)
        {
            Update(timeStepSec, true);
        }

        /// <summary>
        /// Every entity is updated, visible or not. A SubLayout's nested layout is updated right
        /// after the SubLayout itself, and the flag is passed on unchanged.
        /// </summary>
        public void Update(float timeStepSec, bool recursive)
        {
            lock (entityLockObject)
            {
                foreach (Entity entity in m_Entities)
                {
                    entity.Update(timeStepSec);
                    SubLayout subLayout = entity as SubLayout;
                    if (subLayout != null)
                    {
                        subLayout.GetLayout().Update(timeStepSec, recursive);
                    }
                }
            }

        }

        /// <summary>
        /// Returns the live list, not a copy. ClearAllTextCache walks it directly, and other
        /// callers should hold entityLockObject while touching it.
        /// </summary>
        public List<Entity> GetEntities()
        {
            return m_Entities;
        }

        /// <summary>
        /// Maps the entity's first vertex into the x, y, w, h frame. When no entity has the id, a
        /// default-constructed Vector2 is returned.
        /// </summary>
        public Vector2 GetEntityPosition(String entityId, float x, float y, float w, float h)
        {
            Entity entity = GetEntity(entityId);
            if (entity != null)
            {
                return new Vector2(entity.GetVertex(0).GetScreenX(x, w), entity.GetVertex(0).GetScreenY(y, h));
            }
            return new Vector2();
        }

        public Vector2 GetEntityPosition(char[] entityId, float x, float y, float w, float h)
        {
            return GetEntityPosition(new String(entityId), x, y, w, h);
        }

        /// <summary>
        /// Gives the entity's rectangle in the given frame, or a default FloatRectangle when the id
        /// is unknown.
        /// </summary>
        public FloatRectangle GetEntityRect(String entityId, float x, float y, float w, float h)
        {
            Entity entity = GetEntity(entityId);
            if (entity != null)
            {
                return entity.GetRect(x, y, w, h);
            }
            return new FloatRectangle();
        }

        public FloatRectangle GetEntityRect(char[] entityId, float x, float y, float w, float h)
        {
            return GetEntityRect(new String(entityId), x, y, w, h);
        }

        /// <summary>
        /// Like GetEntityPosition, but only HelperPoint entities match.
        /// </summary>
        public Vector2 GetHelperPointPosition(String entityId, float x, float y, float w, float h)
        {
            HelperPoint helper = GetEntity<HelperPoint>(entityId);
            if (helper != null)
            {
                return new Vector2(helper.GetVertex(0).GetScreenX(x, w), helper.GetVertex(0).GetScreenY(y, h));
            }
            return new Vector2();
        }

        public Vector2 GetHelperPointPosition(char[] entityId, float x, float y, float w, float h)
        {
            return GetHelperPointPosition(new String(entityId), x, y, w, h);
        }

        /// <summary>
        /// Only MutableText entities match. An unknown id, or an entity of another type, leaves
        /// everything unchanged.
        /// </summary>
        public void SetMutableText(String entityId, String text)
        {
            MutableText mutableText = GetEntity<MutableText>(entityId);
            if (mutableText != null)
            {
                mutableText.SetText(text);
            }
        }

        public void SetMutableText(char[] entityId, String text)
        {
            SetMutableText(new String(entityId), text);
        }

        /// <summary>
        /// These typed getters return null when no entity of that type has the id.
        /// </summary>
        public ImageRegion GetImageRegion(String entityId)
        {
            return GetEntity<ImageRegion>(entityId);
        }

        public ImageRegion GetImageRegion(char[] entityId)
        {
            return GetImageRegion(new String(entityId));
        }

        public AbstractColoredEntity GetColoredEntity(String entityId)
        {
            return GetEntity<AbstractColoredEntity>(entityId);
        }

        public AbstractColoredEntity GetColoredEntity(char[] entityId)
        {
            return GetColoredEntity(new String(entityId));
        }

        public AbstractText GetTextEntity(String entityId)
        {
            return GetEntity<AbstractText>(entityId);
        }

        public AbstractText GetTextEntity(char[] entityId)
        {
            return GetTextEntity(new String(entityId));
        }

        public void SetEntityVisible(String entityId, bool visible)
        {
            Entity entity = GetEntity(entityId);
            if (entity != null)
            {
                entity.SetVisible(visible);
            }
        }

        public void SetEntityVisible(char[] entityId, bool visible)
        {
            SetEntityVisible(new String(entityId), visible);
        }

        /// <summary>
        /// Unlike most broadcasts here, this touches only this level. Entities inside SubLayouts
        /// keep their own visibility, though a hidden SubLayout is skipped by Draw as a whole.
        /// </summary>
        public void SetAllEntitiesVisible(bool visible)
        {
            lock (entityLockObject)
            {
                foreach (Entity entity in m_Entities)
                {
                    entity.SetVisible(visible);
                }
            }
        }

        /// <summary>
        /// Always resets the relative pivot to (0.5, 0.5), replacing any pivot set earlier. The
        /// four-argument overload lets the caller choose the pivot.
        /// </summary>
        public void SetImageRotation(String regionId, float radians)
        {
            AbstractImageEntity entity = GetEntity<AbstractImageEntity>(regionId);
            if (entity != null)
            {
                entity.SetRotation(radians);
                entity.SetRelativeRotationPivot(0.5f, 0.5f);
            }
        }

        public void SetImageRotation(char[] regionId, float radians)
        {
            SetImageRotation(new string(regionId), radians);
        }

        public void SetImageRotation(String regionId, float radians, float relPivotX, float relPivotY)
        {
            AbstractImageEntity entity = GetEntity<AbstractImageEntity>(regionId);
            if (entity != null)
            {
                entity.SetRotation(radians);
                entity.SetRelativeRotationPivot(relPivotX, relPivotY);
            }
        }

        public void SetImageRotation(char[] regionId, float radians, float relPivotX, float relPivotY)
        {
            SetImageRotation(new string(regionId), radians, relPivotX, relPivotY);
        }

        /// <summary>
        /// Sets X and Y scale to the same value.
        /// </summary>
        public void SetImageScale(String regionId, float scale)
        {
            AbstractImageEntity entity = GetEntity<AbstractImageEntity>(regionId);
            if (entity != null)
            {
                entity.SetScaleX(scale);
                entity.SetScaleY(scale);
            }
        }

        public void SetImageScale(char[] regionId, float scale)
        {
            SetImageScale(new String(regionId), scale);
        }

        /// <summary>
        /// Unlike SetImageRotation, this keeps the entity's current pivot and matches any entity
        /// type.
        /// </summary>
        public void SetEntityRotation(String entityId, float radians)
        {
            Entity entity = GetEntity(entityId);
            if (entity != null)
            {
                entity.SetRotation(radians);
            }
        }

        public void SetEntityRotation(char[] entityId, float radians)
        {
            SetEntityRotation(new String(entityId), radians);
        }

        public void SetEntityRotation(String entityId, float radians, float relPivotX, float relPivotY)
        {
            Entity entity = GetEntity(entityId);
            if (entity != null)
            {
                entity.SetRotation(radians);
                entity.SetRelativeRotationPivot(relPivotX, relPivotY);
            }
        }

        public void SetEntityRotation(char[] entityId, float radians, float relPivotX, float relPivotY)
        {
            SetEntityRotation(new String(entityId), radians, relPivotX, relPivotY);
        }

        public void SetEntityScale(String entityId, float scale)
        {
            Entity entity = GetEntity(entityId);
            if (entity != null)
            {
                entity.SetScaleX(scale);
                entity.SetScaleY(scale);
            }
        }

        public void SetEntityScale(char[] entityId, float scale)
        {
            SetEntityScale(new string(entityId), scale);
        }

        public void SetColoredEntityBlendMode(String regionId, int mode)
        {
            AbstractColoredEntity entity = GetEntity<AbstractColoredEntity>(regionId);
            if (entity != null)
            {
                entity.SetBlendMode(mode);
            }
        }

        public void SetColoredEntityBlendMode(char[] regionId, int mode)
        {
            SetColoredEntityBlendMode(new string(regionId), mode);

        }

        public void SetColoredEntityAlpha(String regionId, byte alpha)
        {
            AbstractColoredEntity entity = GetEntity<AbstractColoredEntity>(regionId);
            if (entity != null)
            {
                entity.SetAlpha(alpha);
            }
        }

        public void SetColoredEntityAlpha(char[] regionId, byte alpha)
        {
            SetColoredEntityAlpha(new String(regionId), alpha);
        }

        public void SetColoredEntityColor(String regionId, Color color)
        {
            AbstractColoredEntity entity = GetEntity<AbstractColoredEntity>(regionId);
            if (entity != null)
            {
                entity.SetColor(color);
            }
        }

        public void SetColoredEntityColor(char[] regionId, Color color)
        {
            SetColoredEntityColor(new String(regionId), color);
        }

        /// <summary>
        /// An entity is recoloured only if its user flags share at least one bit with the mask.
        /// With flags 0b0110, an entity flagged 0b0100 matches and one flagged 0b1001 does not; a
        /// mask of 0 recolours nothing. SubLayouts pass the same mask down.
        /// </summary>
        public void SetColoredEntityColors(Color color, int flags)
        {
            lock (entityLockObject)
            {
                foreach (Entity entity in m_Entities)
                {
                    AbstractColoredEntity cEnt = entity as AbstractColoredEntity;
                    if (cEnt != null)
                    {
                        if ((cEnt.GetUserFlags() & flags) != 0)
                        {
                            cEnt.SetColor(color);
                        }
                    }
                    else
                    {
                        SubLayout subLayout = entity as SubLayout;
                        if (subLayout != null)
                        {
                            subLayout.GetLayout().SetColoredEntityColors(color, flags);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like SetColoredEntityColors without the flag test: every coloured entity in the tree
        /// gets the colour.
        /// </summary>
        public void OverrideColoredEntityColors(Color color)
        {
            lock (entityLockObject)
            {
                foreach (Entity entity in m_Entities)
                {
                    AbstractColoredEntity cEnt = entity as AbstractColoredEntity;
                    if (cEnt != null)
                    {
                        cEnt.SetColor(color);
                    }
                    else
                    {
                        SubLayout subLayout = entity as SubLayout;
                        if (subLayout != null)
                        {
                            subLayout.GetLayout().OverrideColoredEntityColors(color);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the alpha of every coloured entity in the whole tree.
        /// </summary>
        public void SetColoredEntityAlphas(byte alpha)
        {
            lock (entityLockObject)
            {
                foreach (Entity entity in m_Entities)
                {
                    AbstractColoredEntity cEnt = entity as AbstractColoredEntity;
                    if (cEnt != null)
                    {
                        cEnt.SetAlpha(alpha);
                    }
                    else
                    {
                        SubLayout subLayout = entity as SubLayout;
                        if (subLayout != null)
                        {
                            subLayout.GetLayout().SetColoredEntityAlphas(alpha);
                        }
                    }
                }
            }
        }

        public void SetColoredEntityRGB(String regionId, byte r, byte g, byte b)
        {
            AbstractColoredEntity entity = GetEntity<AbstractColoredEntity>(regionId);
            if (entity != null)
            {
                entity.SetRGB(r, g, b);
            }
        }

        public void SetColoredEntityRGB(char[] regionId, byte r, byte g, byte b)
        {
            SetColoredEntityRGB(new string(regionId), r, g, b);
        }

        /// <summary>
        /// The argument order is left, right, top, bottom; all four are relative values handed
        /// straight to ImageRegion.SetClip.
        /// </summary>
        public void SetImageRegionRelativeClip(String regionId, float xLeftRel, float xRightRel, float yTopRel, float yBottomRel)
        {
            ImageRegion entity = GetEntity<ImageRegion>(regionId);
            if (entity != null)
            {
                entity.SetClip(xLeftRel, xRightRel, yTopRel, yBottomRel);
            }
        }

        public void SetImageRegionRelativeClip(char[] regionId, float xLeftRel, float xRight, float yTopRel, float yBottomRel)
        {
            SetImageRegionRelativeClip(new string(regionId), xLeftRel, xRight, yTopRel, yBottomRel);
        }

        /// <summary>
        /// Gives the region an IClipRegion such as a ClipPolygon. UnsetImageRegionClip is the way
        /// to remove it.
        /// </summary>
        public void SetImageRegionClip(String regionId, IClipRegion clipRegion)
        {
            ImageRegion entity = GetEntity<ImageRegion>(regionId);
            if (entity != null)
            {
                entity.SetClipRegion(clipRegion);
            }
        }

        public void SetImageRegionClip(char[] regionId, IClipRegion clipRegion)
        {
            SetImageRegionClip(new String(regionId), clipRegion);
        }

        public void UnsetImageRegionClip(String regionId)
        {
            ImageRegion entity = GetEntity<ImageRegion>(regionId);
            if (entity != null)
            {
                entity.UnsetClip();
            }
        }

        public void UnsetImageRegionClip(char[] regionId)
        {
            UnsetImageRegionClip(new String(regionId));
        }

        /// <summary>
        /// First clears this pointer's state across the whole tree, so an earlier press that was
        /// never released cannot combine with this one. Returns true when a tappable entity was hit
        /// and marked as pressed.
        /// </summary>
        public bool OnPointerPressed(float layoutX, float layoutY, float layoutWidth, float layoutHeight, float tapX, float tapY, int pointerId)
        {
            ResetPointerState(pointerId);
            Entity entity = Hit(layoutX, layoutY, layoutWidth, layoutHeight, tapX, tapY);
            if (entity != null)
            {
                entity.RegisterPointerDown(pointerId);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hit-tests again at the release point. Whether this release completes a tap is left to
        /// PointerUpWillTriggerTap. Pointer state is not cleared here; the next press does that.
        /// </summary>
        public bool OnPointerReleased(float layoutX, float layoutY, float layoutWidth, float layoutHeight, float tapX, float tapY, int pointerId)
        {
            Entity entity = Hit(layoutX, layoutY, layoutWidth, layoutHeight, tapX, tapY);
            if (entity != null && entity.PointerUpWillTriggerTap(pointerId))
            {
                // Hit only returns entities whose tap callback was non-null. The callback runs
                // after Hit has released the lock, so it may change this layout.
                entity.GetOnTapCallback()();
                return true;
            }
            return false;
        }

        public void ResetPointerState(int pointerId)
        {
            lock (entityLockObject)
            {
                foreach (Entity entity in m_Entities)
                {
                    entity.ResetPointerState(pointerId);
                    SubLayout subLayout = entity as SubLayout;
                    if (subLayout != null)
                    {
                        subLayout.GetLayout().ResetPointerState(pointerId);
                    }
                }
            }
        }

        /// <summary>
        /// Setting a callback is what makes an entity a candidate for Hit. Returns false when the
        /// id is unknown.
        /// </summary>
        public bool RegisterOnTapCallback(String entityId, EntityOnTapCallback callback)
        {
            Entity entity = GetEntity(entityId);
            if (entity != null)
            {
                entity.SetOnTapCallback(callback);
                return true;
            }
            return false;
        }

        public SubLayout GetSubLayout(String entityId)
        {
            return GetEntity<SubLayout>(entityId);
        }

        /// <summary>
        /// Copies the id, the alpha factor and a duplicate of each entity, in order; entities whose
        /// Duplicate returns null are left out. The modulation colour is not copied, so the copy
        /// starts from white.
        /// </summary>
        public Layout Duplicate()
        {
            Layout duplicate = new Layout();
            duplicate.SetId(m_Id);
            duplicate.m_AlphaFactor = m_AlphaFactor;
            lock (entityLockObject)
            {
                foreach (Entity entity in m_Entities)
                {
                    Entity dupEnt = entity.Duplicate();
                    if (dupEnt != null)
                    {
                        lock (duplicate.entityLockObject)
                        {
                            duplicate.m_Entities.Add(dupEnt);
                        }
                    }
                }
            }
            return duplicate;
        }

        /// <summary>
        /// Sets the stored alpha factor to 1 and calls Reset on each entity on this level. The
        /// modulation colour is kept.
        /// </summary>
        public void Reset()
        {
            m_AlphaFactor = 1.0f;
            lock (entityLockObject)
            {
                foreach (Entity entity in m_Entities)
                {
                    entity.Reset();
                }
            }
        }

        public String GetId()
        {
            return m_Id;
        }

        public void SetId(String id)
        {
            m_Id = id;
        }

        /// <summary>
        /// Gives the same factor to every coloured entity and every nested layout, replacing their
        /// values rather than multiplying them. Entities added afterwards do not receive it.
        /// </summary>
        public void SetAlphaFactor(float alphaFactor)
        {
            m_AlphaFactor = alphaFactor;
            lock (entityLockObject)
            {
                foreach (Entity entity in m_Entities)
                {
                    AbstractColoredEntity cEnt = entity as AbstractColoredEntity;
                    if (cEnt != null)
                    {
                        cEnt.SetAlphaFactor(alphaFactor);
                    }
                    else
                    {
                        SubLayout subLayout = entity as SubLayout;
                        if (subLayout != null)
                        {
                            subLayout.GetLayout().SetAlphaFactor(alphaFactor);
                        }
                    }
                }
            }

        }

        public float GetAlphaFactor()
        {
            return m_AlphaFactor;
        }

        /// <summary>
        /// Stored and pushed down the tree the same way as SetAlphaFactor.
        /// </summary>
        public void SetModulationColor(Color color)
        {
            m_ModulationColor = color;
            lock (entityLockObject)
            {
                foreach (Entity entity in m_Entities)
                {
                    AbstractColoredEntity cEnt = entity as AbstractColoredEntity;
                    if (cEnt != null)
                    {
                        cEnt.SetModulationColor(color);
                    }
                    else
                    {
                        SubLayout subLayout = entity as SubLayout;
                        if (subLayout != null)
                        {
                            subLayout.GetLayout().SetModulationColor(color);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Works in two passes. The first returns the earliest entity on this level that has a tap
        /// callback and contains the point, so earlier list entries win even though Draw paints
        /// later ones over them. The second searches each SubLayout that has no callback of its
        /// own, using its rectangle in this frame as the nested layout's frame. A SubLayout with a
        /// callback is hit as one unit, and its children are never searched. Returns null when
        /// nothing matches.
        /// </summary>
        public Entity Hit(float layoutX, float layoutY, float layoutWidth, float layoutHeight, float x, float y)
        {
            lock (entityLockObject)
            {
                foreach (Entity entity in m_Entities)
                {
                    bool isHit = entity.GetOnTapCallback() != null && entity.ContainsPoint(layoutX, layoutY, layoutWidth, layoutHeight, x, y);
                    if (isHit)
                    {
                        return entity;
                    }
                }
            }

            Entity pressedEntity = null;
            //now go a layer deeper

            lock (entityLockObject)
            {
                foreach (Entity entity in m_Entities)
                {
                    SubLayout subLayout = entity as SubLayout;
                    if (subLayout != null && subLayout.GetOnTapCallback() == null)
                    {
                        FloatRectangle rect = subLayout.GetRect(layoutX, layoutY, layoutWidth, layoutHeight);
                        pressedEntity = subLayout.GetLayout().Hit(rect.MinX(), rect.MinY(), rect.Width, rect.Height, x, y);
                        if (pressedEntity != null)
                        {
                            return pressedEntity;
                        }
                    }
                }
            }
            return pressedEntity;
        }

        /// <summary>
        /// marks the case transform caches of all text entities dirty, including those in sublayouts
        /// </summary>
        public void ClearAllTextCache()
        {
            List<Entity> entities = GetEntities();

            lock (entityLockObject)
            {
                foreach (Entity entity in entities)
                {
                    AbstractText text = entity as AbstractText;
                    if (text != null)
                    {
                        text.SetCaseTransformDirty();
                    }
                    else
                    {
                        SubLayout sub = entity as SubLayout;
                        if (sub != null)
                        {
                            //recursive call of text clear for sublayouts
                            sub.GetLayout().ClearAllTextCache();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// allow to control debug draw of the layout bounding boxes
        /// </summary>
        /// <param name="debugDraw"></param>
        public static void SetDebugDraw(bool debugDraw)
        {
            s_DebugDraw = debugDraw;
        }

        /// <summary>
        /// get debug draw state
        /// </summary>
        /// <returns></returns>
        public static bool GetDebugDraw()
        {
            return s_DebugDraw;
        }
    }
}
