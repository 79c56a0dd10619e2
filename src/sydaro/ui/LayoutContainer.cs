/*
 * Places a layout in a fixed screen rectangle with its texture pack: it draws the layout there and
 * forwards pointer press and release events with that rectangle and the pointer position. Each
 * update ticks the layout in seconds and every registered AnimatedEntity with the raw timestep.
 * The animating flag is rebuilt from all entities on each update. The transition flag copies it
 * only during transition-in or transition-out screen states, otherwise keeping whatever was last
 * set.
 */
using System;
using System.Collections.Generic;
using cynovik;
using cynovik.layout;

namespace sydaro.ui
{
	public class LayoutContainer
	{
		/// <summary>
		/// Animating starts true, so IsAnimating reports true until the first OnUpdate recomputes
		/// it.
		/// </summary>
		public LayoutContainer(TexturePack texturePack, cynovik.layout.Layout layout, int x, int y, int width, int height, cynovik.Color layoutEntityColour)
		{
			m_Layout = layout;
			m_TexturePack = texturePack;
			m_X = x;
			m_Y = y;
			m_Width = width;
			m_Height = height;
			m_LayoutEntityColour = layoutEntityColour;
            m_AnimatedEntities = new Dictionary<Entity, AnimatedEntity>();
			m_IsInTransition = false;
            m_Animating = true;
		}
		
		public void OnDraw(cynovik.SpriteGraphics sg)
		{
			// A null layout draws nothing and also ignores pointer events and updates.
			if (m_Layout != null)
			{
				m_Layout.Draw(sg, m_TexturePack, m_X, m_Y, m_Width, m_Height, 255);
			}
		}
		
		public void OnEvent(cynovik.Event event_)
		{
			// Event types are compared as ints; anything other than pointer press or release is
			// ignored.
			if (event_.GetType() == (int)cynovik.Event.CoreEventType.POINTER_RELEASE)
			{
				cynovik.PointerReleaseEvent pointerReleaseEvent = event_ as cynovik.PointerReleaseEvent;
				
				if (pointerReleaseEvent != null) // this should never be false
				{
					if (m_Layout != null)
					{
						// The layout receives the container's rectangle together with the pointer
						// position and pointer, so the same layout can sit anywhere on screen.
						m_Layout.OnPointerReleased(m_X, m_Y, m_Width, m_Height, pointerReleaseEvent.GetX(), pointerReleaseEvent.GetY(), pointerReleaseEvent.GetPointer());
					}
				}
			}
			else if (event_.GetType() == (int)cynovik.Event.CoreEventType.POINTER_PRESS)
			{
				cynovik.PointerPressEvent pointerPressEvent = event_ as cynovik.PointerPressEvent;
				
				if (pointerPressEvent != null) // this should never be false
				{
					if (m_Layout != null)
					{
						m_Layout.OnPointerPressed(m_X, m_Y, m_Width, m_Height, pointerPressEvent.GetX(), pointerPressEvent.GetY(), pointerPressEvent.GetPointer());
					}
				}
			}
		}
		
		public void OnUpdate(cynovik.Timestep timestep, ScreenState screenState)
		{
            // Convert timestep from milliseconds to seconds
            float seconds = timestep.GetSeconds();

			if (m_Layout != null)
				m_Layout.Update(seconds);

            // Reset before the loop so the flag is true only if at least one entity is unfinished
            // this frame; with no entities it stays false.
            m_Animating = false;

            Dictionary<Entity, AnimatedEntity>.ValueCollection animatedEntities = m_AnimatedEntities.Values;
            foreach (AnimatedEntity animatedEntity in animatedEntities)
            {
                bool isFinished = animatedEntity.Update(timestep, screenState);
                // The OR keeps one unfinished entity decisive: with three entities where only one
                // still runs, m_Animating ends true.
                m_Animating = m_Animating || !isFinished;
            }

            // Outside transition states m_IsInTransition is left as is, so SetIsInTransition
            // values persist there.
            if (screenState == ScreenState.SCREENSTATE_TRANSITIONIN || screenState == ScreenState.SCREENSTATE_TRANSITIONOUT)
            {
                m_IsInTransition = m_Animating;
            }
		}
		
		public TexturePack GetTexturePack()
		{
			return m_TexturePack;
		}
		
		public Layout GetLayout()
		{
			return m_Layout;
		}
		
		public cynovik.Color GetLayoutEntityColour()
		{
			return m_LayoutEntityColour;
		}
		
		///<SUMMARY>
		/// Overrides the default color for a layout.
		///</SUMMARY>
		public void SetLayoutEntityColour(cynovik.Color newColor)
		{
			m_LayoutEntityColour = newColor;
		}
		
		public bool IsInTransition()
		{
			return m_IsInTransition;
		}
		
		public void SetIsInTransition(bool isInTransition)
		{
			m_IsInTransition = isInTransition;
		}

        public bool IsAnimating()
        {
            return m_Animating;
        }

        public void AddAnimatedEntity(AnimatedEntity animatedEntity)
        {
            Entity entity = animatedEntity.GetEntity();
            // Null entities and entities already registered are ignored, so the first
            // AnimatedEntity for an entity is kept.
            if (entity != null && !m_AnimatedEntities.ContainsKey(entity))
            {
                m_AnimatedEntities.Add(entity, animatedEntity);
            }
        }

        public AnimatedEntity GetAnimatedEntity(Entity entity)
        {
            // Null or unregistered entities yield null, not an exception.
            if (entity == null)
            {
                return null;
            }

            AnimatedEntity animatedEntity;
            if (m_AnimatedEntities.TryGetValue(entity, out animatedEntity))
            {
                return animatedEntity;
            }

            return null;
        }

        public void ClearAnimations()
        {
            m_AnimatedEntities.Clear();
        }

        ///<summary>
        /// Calls Reset() on each AnimatedEntity in the container.
        ///</summary>
        public void ResetAnimations()
        {
            Dictionary<Entity, AnimatedEntity>.ValueCollection animatedEntities = m_AnimatedEntities.Values;
            foreach (AnimatedEntity animatedEntity in animatedEntities)
            {
                animatedEntity.Reset();
            }
        }
		
		private TexturePack m_TexturePack = null;
		private cynovik.layout.Layout m_Layout = null;
		private int m_X = 0;
		private int m_Y = 0;
		private int m_Width = 0;
		private int m_Height = 0;
		private cynovik.Color m_LayoutEntityColour;
        /// <summary>
        /// Keyed by entity, so each entity has at most one animation.
        /// </summary>
        private Dictionary<Entity, AnimatedEntity> m_AnimatedEntities;
        private bool m_IsInTransition;
        private bool m_Animating;
	}
}
