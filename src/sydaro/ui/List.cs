/*
 * Implements a scrolling list of ListItems, clipped to a rectangle, that scrolls on the axis set
 * in the flag byte. Pointer events go through OnEvent's dispatch to four handlers. A press inside
 * the clip area captures that pointer. Moves then drag the translation and set the velocity. Once
 * the pointer travels past three pixels, the items get a cancel so the gesture counts as a drag
 * and not a tap. A release or cancel frees the pointer. While no pointer is captured, OnUpdate
 * pulls the translation back inside the bounds and damps the velocity. OnDraw lays the items end
 * to end from the translation and draws only those that overlap the clip area.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using cynovik;
using cynovik.app;

using Vectormath.Aos;

using microedition.m3g;

namespace sydaro.ui
{
	public class List
	{
        /// <summary>
        /// Bit values cast from the constructor's byte; when both axis bits are set, the Y branch
        /// wins in most checks, while AddItem and RemoveItem test X first.
        /// </summary>
        private enum Flags
        {
            SCROLL_FLAG_NONE = 0,
            SCROLL_FLAG_X = (1 << 0),
            SCROLL_FLAG_Y = (1 << 1),
            SCROLL_FLAG_LOCK = (1 << 2)
        }

        private FloatRectangle m_ListClipArea;
        private FloatRectangle m_ListItemBounds;

        private FloatRectangle m_ListBounds;
        private TexturePack m_ListTexturePack;

        private Vector2 m_Translation;
        private Vector2 m_Velocity;

		private System.Collections.Generic.List<ListItem> m_ListItems;

		private Timestep m_Timestep;

		private Flags m_Flags;

		/// <summary>
		/// Id of the captured pointer, or -1 when none is held; OnUpdate only animates scrolling
		/// while it is -1.
		/// </summary>
		private int m_Pointer;
		private int m_PointerX;
		private int m_PointerY;
		/// <summary>
		/// Latches true once a drag moves more than three pixels, and is reset only by the next
		/// captured press.
		/// </summary>
		private bool m_PointerThreshold;
		private bool m_PointerWithinBounds;

		public List(byte flags, FloatRectangle listClipArea, TexturePack listTexturePack, FloatRectangle listItemBounds)
		{
            OnPointerPressEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnPointerPressEvent);
            OnPointerMoveEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnPointerMoveEvent);
            OnPointerReleaseEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnPointerReleaseEvent);
            OnPointerCancelEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnPointerCancelEvent);

			m_Flags = (Flags)flags;

			m_ListClipArea = listClipArea;
            m_ListItemBounds = listItemBounds;

			m_ListTexturePack = listTexturePack;

			m_Velocity = new Vector2(0, 0);
			m_Translation = new Vector2(0, 0);

            m_ListItems = new System.Collections.Generic.List<ListItem>();

            m_Timestep = new Timestep(0);

			m_Pointer = -1;
			m_PointerX = 0;
			m_PointerY = 0;
			m_PointerThreshold = false;
			m_PointerWithinBounds = false;

            // Every later step, bound and visibility test uses this reduced height; for example,
            // items 50 high are placed 49 apart.
            m_ListItemBounds.Height -= 1f;

            if (IsVertical())
            {
                // Starts far past the upper bound so OnUpdate slides the list into place; with a
                // clip height of 300, mY is 6000 and the first pull-back velocity is -6000/0.2 =
                // -30000.
                m_Translation.mY = m_ListClipArea.Height*20;
            }
            else if (IsHorizontal())
            {
                m_Translation.mX = m_ListClipArea.Width*20;
            }
		}

		private void Lock()
		{
			m_Flags |= Flags.SCROLL_FLAG_LOCK;
		}

		private void Unlock()
		{
			m_Flags &= ~Flags.SCROLL_FLAG_LOCK;
		}

		private bool IsLocked()
		{
			return ((m_Flags & Flags.SCROLL_FLAG_LOCK) != 0);
		}

		private bool IsVertical()
		{
			return ((m_Flags & Flags.SCROLL_FLAG_Y) != 0);
		}

		private bool IsHorizontal()
		{
			return ((m_Flags & Flags.SCROLL_FLAG_X) != 0);
		}

		public void AddItem(ListItem listItem)
		{
			// Indices follow insertion order and match each item's position in m_ListItems.
			listItem.SetIndex(m_ListItems.Count);
			m_ListItems.Add(listItem);
			if ((m_Flags & Flags.SCROLL_FLAG_X) != 0)
			{
				m_ListBounds = new FloatRectangle(0, 0, m_ListItemBounds.Width*m_ListItems.Count, 0);

				// Pads the content by the part of the clip area that no whole item fills; with a
				// clip width of 300, items 80 wide and 5 items, the width is 400 + 60 = 460, so
				// the scroll minimum is -160.
				m_ListBounds.Width += (int)m_ListClipArea.Width % (int)m_ListItemBounds.Width;
			}
			else if ((m_Flags & Flags.SCROLL_FLAG_Y) != 0)
			{
				m_ListBounds = new FloatRectangle(0, 0, 0, m_ListItemBounds.Height*m_ListItems.Count);

				m_ListBounds.Height += (int)m_ListClipArea.Height % (int)m_ListItemBounds.Height;
			}
		}

         public void RemoveItem(int index)
         {
             int i = 0;

             foreach (ListItem item in m_ListItems)
             {
                 if (i == index)
                 {
                     // The break right after Remove ends the foreach before it can move on over
                     // the changed list; an index out of range removes nothing.
                     m_ListItems.Remove(item);
                     break;
                 }

                 i++;
             }
                 

             // Renumbers the items that followed the removed one; i starts at the removed index,
             // so earlier items keep their numbers.
             while (i < m_ListItems.Count)
                 m_ListItems[i].SetIndex(i++);

             if ((m_Flags & Flags.SCROLL_FLAG_X) != 0)
             {
                 m_ListBounds = new FloatRectangle(0, 0, m_ListItemBounds.Width * m_ListItems.Count, 0);
             }
             else if ((m_Flags & Flags.SCROLL_FLAG_Y) != 0)
             {
                 m_ListBounds = new FloatRectangle(0, 0, 0, m_ListItemBounds.Height * m_ListItems.Count);
             }
         }

		public void OnDraw(SpriteGraphics sg)
		{
			float width = Application.GetApplication().GetM3GView().GetWidth();
			float height = Application.GetApplication().GetM3GView().GetHeight();

			sg.Push();
			sg.PushAppearance();

			sg.SetClip(m_ListClipArea);

			// Items are drawn at the translation plus the running offset, so scrolling moves every
			// item together.
			Vector2 position = new Vector2(m_Translation.mX, m_Translation.mY);
			
            int i = 0;
			foreach (ListItem e in m_ListItems)
			{
                if (IsVertical())
                {
                    // Item i spans mY + i*h to mY + (i+1)*h; it is drawn only if that span,
                    // shifted by 2, overlaps 0 to the clip height.
                    if ((m_Translation.mY + (i + 1) * m_ListItemBounds.Height + 2.0f >= 0.0f) && (m_Translation.mY + i * m_ListItemBounds.Height + 2.0f <= m_ListClipArea.Height))
                    {
                        e.GetSubLayout().Draw(sg, m_ListTexturePack, position.mX, position.mY, width, height);
                    }
                }
                else if (IsHorizontal())
                {
                    if ((m_Translation.mX + (i + 1) * m_ListItemBounds.Width >= 0) && (m_Translation.mX + i * m_ListItemBounds.Width <= m_ListClipArea.Width))
                    {
                        e.GetSubLayout().Draw(sg, m_ListTexturePack, position.mX, position.mY, width, height);
                    }
                }

				// Every item gets its position recorded, even when it is not drawn.
				e.SetTranslation(position);

				if (IsVertical())
				{
					position.mY += m_ListItemBounds.Height;
				}
				else if (IsHorizontal())
				{
					position.mX += m_ListItemBounds.Width;
				}

                i++;
			}

			sg.PopAppearance();
			sg.Pop();
		}

		public void OnUpdate(Timestep timestep)
		{
			if (m_Pointer == -1)
			{
				// Kept so OnPointerMoveEvent can turn a drag distance into a velocity using the
				// last frame time.
				m_Timestep = timestep;

				if (CanScrollX())
				{
                    float dx = 0f;

					// Lowest allowed translation; it is clamped to 0 when the content is smaller
					// than the clip area, so such lists rest at 0.
					float min = -(m_ListBounds.Width-m_ListClipArea.Width);

					if (min > 0)
						min = 0;

					if (m_Translation.mX < min)
						dx = min - m_Translation.mX;

					if (m_Translation.mX > 0)
					{
						dx = -m_Translation.mX;
					}

                    // Aims to close the overshoot in about 0.2 s. A velocity already heading the
                    // same way is replaced by it, and an opposite one has it added, so a fling
                    // past the edge is braked. Inside the bounds dx is 0, so its sign never
                    // matches a nonzero velocity, and the fling keeps going with 0 added.
                    float velocity = dx / 0.2f;
                    if (Math.Sign(velocity) == Math.Sign(m_Velocity.mX))
                        m_Velocity.mX = velocity;
                    else
                        m_Velocity.mX += velocity;
				}
                else
                {
                    m_Velocity.mX = 0f;
                }

                if (CanScrollY())
                {
                    float dy = 0f;

                    float min = -(m_ListBounds.Height - m_ListClipArea.Height);

                    if (min > 0)
                        min = 0;

                    if (m_Translation.mY < min)
                        dy = min - m_Translation.mY;

                    if (m_Translation.mY > 0)
                    {
                        dy = -m_Translation.mY;
                    }

                    float velocity = dy / 0.2f;
                    if (Math.Sign(velocity) == Math.Sign(m_Velocity.mY))
                        m_Velocity.mY = velocity;
                    else
                        m_Velocity.mY += velocity;
                }
                else
                {
                    m_Velocity.mY = 0f;
                }

		        // Damping removes 4*dt of the velocity each frame, for example 6.4% at dt 0.016,
		        // and the translation then moves by the damped velocity.
		        m_Velocity = m_Velocity - m_Velocity * 4.0f * timestep.GetSeconds(); 
		        m_Translation = m_Translation + m_Velocity * timestep.GetSeconds(); 
			}

			// Items update every frame, even while a pointer is held.
			foreach (ListItem e in m_ListItems)
			{
				e.OnUpdate(timestep);
			}
		}

	public bool CanScrollX()
	{
		// While the lock flag is set, neither axis scrolls; both release and cancel clear it.
		if ((m_Flags & Flags.SCROLL_FLAG_LOCK) != 0)
			return false;
		
		return ((m_Flags & Flags.SCROLL_FLAG_X) != 0);
	}

	public bool CanScrollY()
	{
		if ((m_Flags & Flags.SCROLL_FLAG_LOCK) != 0)
			return false;
		
		return ((m_Flags & Flags.SCROLL_FLAG_Y) != 0);
	}

	public void SetScrollX(float dx)
	{
		// Halves the drag while outside the bounds, which gives the rubber-band resistance.
		if (IsOverBounds())
			dx *= 0.5f;

        if (CanScrollX())
        {
            m_Translation.mX += dx;
        }
        else
        {
            // Pins a non-scrolling axis at 0, except while locked, when it stays where it is.
            if (!IsLocked())
                m_Translation.mX = 0f;
        }
	}

	public void SetScrollY(float dy)
	{
		if (IsOverBounds())
			dy *= 0.5f;

        if (CanScrollY())
        {
            m_Translation.mY += dy;
        }
        else
        {
            if (!IsLocked())
                m_Translation.mY = 0f;
        }
	}

	public void SetPointerPosition(int x, int y, int pointer)
	{
		// Compares against the last stored position, which stays at the press point until the
		// threshold is first passed; from then on every move updates it.
		if (m_PointerThreshold || (Math.Abs(m_PointerX-x) > 3) || (Math.Abs(m_PointerY-y) > 3))
		{
			if (!m_PointerThreshold)
			{
				// Sent only once per drag, at the moment the threshold is crossed, so items can
				// drop the press they received.
				PointerCancelEvent e = new PointerCancelEvent(x, y, pointer);
				foreach (ListItem item in m_ListItems)
					item.OnEvent(e);
			}

			m_PointerThreshold = true;

			m_PointerX = x;
			m_PointerY = y;
		}
	}

    public bool IsOverBounds()
    {
        if (CanScrollX())
        {
            float min = -(m_ListBounds.Width-m_ListClipArea.Width);

            if (min > 0)
                min = 0;

            // Over bounds means outside the range from min to 0 on any scrollable axis.
            if ((m_Translation.mX < min) || (m_Translation.mX > 0))
            {
                return true;
            }
        }

        if (CanScrollY())
        {
            float min = -(m_ListBounds.Height-m_ListClipArea.Height);

            if (min > 0)
                min = 0;

            if ((m_Translation.mY < min) || (m_Translation.mY > 0))
            {
                return true;
            }
        }

        return false;
    }

	public void SetUIColor(Color color)
	{
		foreach (ListItem item in m_ListItems)
			item.GetSubLayout().GetLayout().SetColoredEntityColors(color, 1);
	}

	private bool OnEvent(Event event_)
	{
		EventDispatch dispatch = new EventDispatch(event_);

		// All four handlers get a chance, and each ignores events that are not its type.
		dispatch.Dispatch<List>(this, OnPointerPressEventDelegate, Event.CoreEventType.POINTER_PRESS);
		dispatch.Dispatch<List>(this, OnPointerMoveEventDelegate, Event.CoreEventType.POINTER_MOVE);
		dispatch.Dispatch<List>(this, OnPointerReleaseEventDelegate, Event.CoreEventType.POINTER_RELEASE);
		dispatch.Dispatch<List>(this, OnPointerCancelEventDelegate, Event.CoreEventType.POINTER_CANCEL);

		if (dispatch.GetResult())
			return true;

		return false;
	}

	private EventDispatch.DispathEventToTypeCallback OnPointerPressEventDelegate;
    private bool OnPointerPressEvent(Event ev)
    {
        PointerPressEvent e = ev as PointerPressEvent;
		if (e == null)
			return false;

		int x = e.GetX();
		int y = e.GetY();
		int pointer = e.GetPointer();

		// Only one pointer is tracked at a time; presses from other pointers are ignored while one
		// is held.
		if (m_Pointer == -1)
		{
			if (m_ListClipArea.ContainsPoint(x, y))
			{
				m_Pointer = pointer;

				m_PointerX = x;
				m_PointerY = y;
				m_PointerThreshold = false;
				m_PointerWithinBounds = true;

				if (m_ListClipArea.ContainsPoint(e.GetX(), e.GetY()))
				{
					foreach (ListItem item in m_ListItems)
						item.OnEvent(e);
				}
			}
		}

        // Returns false so the press stays unconsumed even when it is captured.
        return false;
    }

	private EventDispatch.DispathEventToTypeCallback OnPointerMoveEventDelegate;
    private bool OnPointerMoveEvent(Event ev)
    {
        PointerMoveEvent e = ev as PointerMoveEvent;
		if (e == null)
			return false;

		if (m_Pointer == e.GetPointer())
		{
			bool withinBounds = m_ListClipArea.ContainsPoint(e.GetX(), e.GetY());
			m_PointerWithinBounds = withinBounds;

			// Items see moves only before the drag threshold and while the pointer is inside the
			// clip area.
			if (m_PointerWithinBounds && !m_PointerThreshold)
			{
				foreach (ListItem item in m_ListItems)
					item.OnEvent(e);
			}

            if (CanScrollX())
            {
                SetScrollX(e.GetX() - m_PointerX);
                // The velocity is the frame's drag distance over the last update's seconds; 8 px
                // at 0.016 s gives 500 px/s, which OnUpdate carries on as a fling after release.
                m_Velocity.mX = (e.GetX() - m_PointerX) / m_Timestep.GetSeconds();
            }

            if (CanScrollY())
            {
                SetScrollY(e.GetY() - m_PointerY);
                m_Velocity.mY = (e.GetY() - m_PointerY) / m_Timestep.GetSeconds();
            }

			SetPointerPosition(e.GetX(), e.GetY(), e.GetPointer());

            return true;
		}

        return false;
    }

	private EventDispatch.DispathEventToTypeCallback OnPointerReleaseEventDelegate;
    private bool OnPointerReleaseEvent(Event ev)
    {
        PointerReleaseEvent e = ev as PointerReleaseEvent;
		if (e == null)
			return false;

		if (e.GetPointer() == m_Pointer)
		{
			m_Pointer = -1;
			Unlock();

			// Items get the release only for a tap, meaning no drag past the threshold and an end
			// inside the clip area.
			if (!m_PointerThreshold && m_ListClipArea.ContainsPoint(e.GetX(), e.GetY()))
			{
				foreach (ListItem item in m_ListItems)
					item.OnEvent(e);

            }

            return true;
		}
		else if (m_Pointer == -1)
		{
			// With nothing captured, releases inside the area still reach the items and are not
			// consumed.
			if (m_ListClipArea.ContainsPoint(e.GetX(), e.GetY()))
			{
				foreach (ListItem item in m_ListItems)
					item.OnEvent(e);
			}
		}

        return false;
    }

    private EventDispatch.DispathEventToTypeCallback OnPointerCancelEventDelegate;
    private bool OnPointerCancelEvent(Event ev)
    {
        PointerCancelEvent e = ev as PointerCancelEvent;
		if (e == null)
			return false;

		if (e.GetPointer() == m_Pointer)
		{
			// A cancel frees the pointer and the lock without passing anything to the items.
			m_Pointer = -1;
			Unlock();

            return true;
        }

        return false;
    }
	}
}
