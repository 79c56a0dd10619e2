/*
 * Implements a left/right selector that steps through a list of items and shows the current item's
 * text in a layout. ArrowBoxItem holds an id plus either a string id that is looked up through
 * TextManager on every read, or fixed pre-localised text. ArrowBox is built through Create, which
 * clones the sublayout, builds the two arrow buttons from it, and then applies the colour, the hit
 * rectangle and the change callback. Arrow taps and swipes over BTN_SWIPE move the index with
 * wrap-around, redraw the text, notify the callback and play a toggle sound. The box only looks
 * enabled while it is enabled and holds more than one item.
 */
using System;
using System.Collections.Generic;
using cynovik;
using cynovik.layout;

namespace sydaro.ui
{
	public class ArrowBoxItem
	{
		/// <summary>
		/// The default item has an empty id and no text, and it serves as the blank placeholder for
		/// an empty or cleared box.
		/// </summary>
		public ArrowBoxItem()
		{
			m_Type = ItemType.ITEM_STRINGID;
			m_Id = "";
			m_Text = null;
		}
		
		public ArrowBoxItem(string stringID)
		{
			m_Type = ItemType.ITEM_STRINGID;
			m_Id = stringID;
			m_Text = null;
		}
		
		public ArrowBoxItem(string id, string text)
		{
			m_Type = ItemType.ITEM_PRELOCALISED;
			m_Id = id;
			m_Text = text;
		}
		
		public string GetId()
		{
			return m_Id;
		}
		
		/// <summary>
		/// String-id items are resolved on every call, so their text follows TextManager's current
		/// strings. Pre-localised items return the stored text unchanged.
		/// </summary>
		public string GetText()
		{
			if (m_Type == ItemType.ITEM_STRINGID)
			{
				return TextManager.GetInstance().GetString(m_Id);
			}
			else
			{
				return m_Text;
			}
		}
		
		enum ItemType
		{
			ITEM_STRINGID = 0,
			ITEM_PRELOCALISED = 1
		}
		
		ItemType m_Type;
		private string m_Id;
		private string m_Text;
	}

	public class ArrowBox
	{
		public delegate void ItemChangedCallback(string id, int index);
		
		public static ArrowBox Create(SubLayout sublayout, Color upColor, FloatRectangle parentLayoutRect, ItemChangedCallback onItemChanged)
		{
			// The referenced layout is cloned first, so the layout read on the next lines is the
			// cloned one.
			sublayout.CloneReferencedLayout();

			ArrowBox arrowBox = new ArrowBox();
			// SetLayout must run first because it replaces the placeholder buttons with ones built
			// from the layout. The colour and parent rectangle set next are forwarded only to
			// those new buttons.
			arrowBox.SetLayout(sublayout.GetLayout());
			arrowBox.SetUpUIEntityColour(upColor);
			arrowBox.SetParentLayoutRect(parentLayoutRect);
			arrowBox.SetItemChangedCallback(onItemChanged);
			
			return arrowBox;
		}
		
		public ArrowBox()
		{
			m_CurrentItemIndex = 0;
			m_Enabled = true;
		}
		
		/// <summary>
		/// Every event goes to both arrow buttons first. Swipes count only when the layout has a
		/// BTN_SWIPE entity and the swipe's start point lies inside it, measured against the parent
		/// layout rectangle.
		/// </summary>
		public void OnEvent(Event event_)
		{
			if (m_Layout != null)
			{
				m_LeftButton.OnEvent(event_);
				m_RightButton.OnEvent(event_);
				
				Entity swipe = m_Layout.GetEntity("BTN_SWIPE");
				if (swipe != null)
				{
					if (event_.GetType() == (int)sydaro.GameEvent.GameEvent.SWIPE_LEFT_STARTED)
					{
						SwipeLeftStartedEvent swipeLeftEvent = event_ as SwipeLeftStartedEvent;
						if (swipeLeftEvent != null &&
							swipe.ContainsPoint(m_ParentLayoutRect.Left, m_ParentLayoutRect.Top, m_ParentLayoutRect.Width, m_ParentLayoutRect.Height, swipeLeftEvent.m_X, swipeLeftEvent.m_Y))
						{
							// A left swipe moves forward, as the right arrow does.
							IncrementIndex();
						}
					}
					else if (event_.GetType() == (int)sydaro.GameEvent.GameEvent.SWIPE_RIGHT_STARTED)
					{
						SwipeRightStartedEvent swipeRightEvent = event_ as SwipeRightStartedEvent;
						if (swipeRightEvent != null &&
							swipe.ContainsPoint(m_ParentLayoutRect.Left, m_ParentLayoutRect.Top, m_ParentLayoutRect.Width, m_ParentLayoutRect.Height, swipeRightEvent.m_X, swipeRightEvent.m_Y))
						{
							// A right swipe moves backward, as the left arrow does.
							DecrementIndex();
						}
					}
				}
			}
		}
		
		public void AddItem(string stringID)
		{
			AddItem(new ArrowBoxItem(stringID));
		}
		
		/// <summary>
		/// Adding an item never fires the change callback. Only the first item is drawn at once,
		/// since the index already points at slot 0.
		/// </summary>
		public void AddItem(ArrowBoxItem item)
		{
			m_Items.Add(item);
			// update the arrow box to display the first item if this is the only item
			// I don't know why but we have to do this explicitly or things break
			if(GetItemCount() == 1)
			{
				UpdateBoxText(GetCurrentArrowBoxItem());
			}
			UpdateEnabledAppearance();
		}
		
		/// <summary>
		/// Only the first item with a matching id is removed. Afterwards the box jumps to index 0,
		/// which fires the callback if a layout is set and items remain.
		/// </summary>
		public void RemoveItem(string stringID)
		{
			foreach(ArrowBoxItem item in m_Items)
			{
				if(item.GetId() == stringID)
				{
					m_Items.Remove(item);
					UpdateEnabledAppearance();
					break;
				}
			}
			SetCurrentItem(0);
		}
		
		public string GetCurrentItem()
		{
			return GetCurrentArrowBoxItem().GetId();
		}
		
		public int GetCurrentItemIndex()
		{
			return m_CurrentItemIndex;
		}
		
		/// <summary>
		/// An out-of-range index, or a box without a layout, is ignored silently. A valid index
		/// redraws the text and fires ItemChanged even when it equals the current index.
		/// </summary>
		public void SetCurrentItem(int currentItemIndex)
		{
			if (m_Layout != null && currentItemIndex >= 0 && currentItemIndex < m_Items.Count)
			{
				m_CurrentItemIndex = currentItemIndex;
				UpdateBoxText(GetCurrentArrowBoxItem());
				ItemChanged();
			}
		}
		
		public int GetItemCount()
		{
			return m_Items.Count;
		}
		
		/// <summary>
		/// Clearing resets the index but does not fire the change callback.
		/// </summary>
		public void ClearItems()
		{
			m_Items.Clear();
			m_CurrentItemIndex = 0;
			// make the box display a blank item rather than the last thing that was displayed
			UpdateBoxText(new ArrowBoxItem());
			UpdateEnabledAppearance();
		}
		
		/**
		 * Sets the colors of the UI up. The button colours are set here, also the text colour and the
		 * currently displaying the left & right button icons is updated as that is also dependent upon whether
		 * or not the box is enabled.
		 */
		public void SetUpUIEntityColour(Color color)
		{
			if (m_LeftButton != null && m_RightButton != null)
			{
				m_LeftButton.SetUpUIEntityColour(color);
				m_RightButton.SetUpUIEntityColour(color);
				UpdateEnabledAppearance();
			}
		}

		/**
		 * Sets the layout holding the left & right buttons and the text, and creates the arrow buttons from it.
		 */
		public void SetLayout(Layout layout)
		{
			m_Layout = layout;
			if (m_Layout != null)
			{
				m_CurrentItemIndex = 0;
				
				m_LeftButton = Button.Create(m_Layout.GetSubLayout("BTN_LEFT"), "ARROW_LEFT_B", new Button.ButtonCallback(DecrementIndex));
				m_RightButton = Button.Create(m_Layout.GetSubLayout("BTN_RIGHT"), "ARROW_RIGHT_B", new Button.ButtonCallback(IncrementIndex));
				
				UpdateEnabledAppearance();
			}
		}

		/** 
		 * To be able to determine if an input press lands within this entity's bounds.
		 */
		public void SetParentLayoutRect(FloatRectangle parentLayoutRect)
		{
			m_ParentLayoutRect = parentLayoutRect;
			
			if (m_LeftButton != null && m_RightButton != null)
			{
				m_LeftButton.SetParentLayoutRect(m_ParentLayoutRect);
				m_RightButton.SetParentLayoutRect(m_ParentLayoutRect);
			}
		}
		
		public void SetItemChangedCallback(ItemChangedCallback onItemChanged)
		{
			m_OnItemChanged = onItemChanged;
		}
		
		public void SetEnabled(bool enabled)
		{
			m_Enabled = enabled;
			UpdateEnabledAppearance();
		}
		
		public bool Enabled()
		{
			return m_Enabled;
		}
		
		/// <summary>
		/// Linear search by id that returns the index of the first match, or -1 when nothing
		/// matches.
		/// </summary>
		public int FindItem(string stringID)
		{
			int itemIndex = 0;
			foreach (ArrowBoxItem item in m_Items)
			{
				if(item.GetId() == stringID)
				{
					return itemIndex;
				}
				++itemIndex;
			}
			return -1;
		}
		
		/// <summary>
		/// Falls back to a new blank item when the index is out of range, so GetCurrentItem on an
		/// empty box returns an empty id instead of throwing.
		/// </summary>
		private ArrowBoxItem GetCurrentArrowBoxItem()
		{
			if (m_CurrentItemIndex >= 0 && m_CurrentItemIndex < m_Items.Count)
			{
				return m_Items[m_CurrentItemIndex];
			}
			else
			{
				return new ArrowBoxItem();
			}
		}
		
		private void UpdateBoxText(ArrowBoxItem item)
		{
			if (m_Layout != null)
			{
				m_Layout.SetMutableText("TEXT_LEFT_RIGHT", item.GetText());
			}
		}
		
		private void UpdateEnabledAppearance()
		{
			// A box with zero or one item shows as disabled even when m_Enabled is true, because
			// there is nothing to step to.
			bool enabled = m_Enabled && GetItemCount() > 1;

			if (m_Layout != null)
			{
				// buttons themselves are responsible for their own appearance
				// which is why we pass the enabled logic onto them
				m_LeftButton.SetEnabled(enabled);
				m_RightButton.SetEnabled(enabled);
				
				// the text has to have its alpha changed manually
				byte arrowBoxAlpha = enabled ? (byte)255 : (byte)0x4C;
				byte textAlpha = enabled ? (byte)255 : (byte)0x7F;
								
				m_Layout.SetColoredEntityAlphas(arrowBoxAlpha);
				m_Layout.GetColoredEntity("TEXT_LEFT_RIGHT").SetAlpha(textAlpha);
			}
		}
		
		private void IncrementIndex()
		{
			int itemCount = GetItemCount();
			if (itemCount > 1)
			{
				m_CurrentItemIndex++;
			
				// Wraps past the end: with 3 items, index 2 becomes 3, and 3 % 3 gives 0.
				m_CurrentItemIndex %= itemCount;
				
				UpdateBoxText(GetCurrentArrowBoxItem());
				ItemChanged();
			}
		}
		
		private void DecrementIndex()
		{
			int itemCount = GetItemCount();
			if (itemCount > 1)
			{
				m_CurrentItemIndex--;
			
				if (m_CurrentItemIndex < 0)
				{
					// Wraps below zero: with 3 items, index 0 becomes -1 and is set to 2.
					m_CurrentItemIndex = itemCount - 1;
				}
				
				UpdateBoxText(GetCurrentArrowBoxItem());
				ItemChanged();
			}
		}
		
		/// <summary>
		/// The callback receives the current item's id and index. The toggle sound plays whether or
		/// not a callback is set.
		/// </summary>
		private void ItemChanged()
		{
			if (m_OnItemChanged != null)
			{
				m_OnItemChanged(GetCurrentItem(), m_CurrentItemIndex);
			}
			PlayUISound();
		}
		
		private void PlayUISound()
		{
			new sydaro.sound.Sound(sydaro.sound.SoundLoader.GetUISoundToggle(), new bullet.btVector3(), true);
		}
		
		private int m_CurrentItemIndex;
		private List<ArrowBoxItem> m_Items = new List<ArrowBoxItem>();
		private Button m_LeftButton = new Button();
		private Button m_RightButton = new Button();
		private Layout m_Layout;
		private ItemChangedCallback m_OnItemChanged;
		private FloatRectangle m_ParentLayoutRect = new FloatRectangle();

		/// <summary>
		/// This flag is set by SetEnabled. Enabled() returns it on its own, without the item-count
		/// rule that UpdateEnabledAppearance adds.
		/// </summary>
		private bool m_Enabled;
	}
}
