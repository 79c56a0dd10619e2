using System;
using System.Collections.Generic;
using cynovik;
using cynovik.app;
using cynovik.layout;
using sydaro.sound;

namespace sydaro.ui
{
	/// <summary>
	/// Touch button over a SubLayout that tracks a press, drag-out, drag-in and release cycle,
	/// shows "fill" entities and recolours a down entity while pressed, and on a release inside its
	/// bounds marks itself selected, plays an optional sound and invokes the click callback.
	/// </summary>
	public class Button
	{
		public delegate void ButtonCallback();	
	
		enum ButtonState
		{
			BUTTONSTATE_NONE = 0,
			BUTTONSTATE_DOWN,
			BUTTONSTATE_DRAGGED,
			BUTTONSTATE_RELEASED,
			BUTTONSTATE_CANCELLED,
			BUTTONSTATE_COUNT
		};

		/// <summary>
		/// Changed only by TransitionButtonState, and only when a sublayout is set, so it stays
		/// NONE on a button with no sublayout.
		/// </summary>
		private ButtonState m_ButtonState;
		private SubLayout m_SubLayout;
		private AbstractColoredEntity m_DownEntity;
		private Color m_UpUIEntityColour;
		private Color m_DownUIEntityColour;
		/// <summary>
		/// Bounds passed to SubLayout.ContainsPoint for hit tests; the default is the full view
		/// size captured at construction.
		/// </summary>
		private FloatRectangle m_ParentLayoutRect;
		private bool m_StaySelected;
		private bool m_Selected;
		private bool m_Enabled;
		/// <summary>
		/// Mirrors the last value given to ButtonFillVisible, so IsDown reports the fill state
		/// rather than the pointer state.
		/// </summary>
		private bool m_IsDown;
		/// <summary>
		/// When true, fill entities are always shown, and the layout's coloured entities switch
		/// between the fill colour and black instead.
		/// </summary>
		private bool m_FillVisibleOnUp;
		/// <summary>
		/// Taken from the last coloured entity passed to AddFillEntity, so with several fills the
		/// last one added wins.
		/// </summary>
		private Color m_FillUIEntityColour;
		private ButtonCallback m_OnClicked;
		private String m_SoundID;	
		private List<Entity> m_FillEntities=new List<Entity>();

		public Button()
		{
			m_SubLayout=null;
			m_DownEntity=null;
			m_ButtonState=ButtonState.BUTTONSTATE_NONE;
			m_UpUIEntityColour=Color.WHITE;
			m_DownUIEntityColour=LayoutLayerFactory.GetInstance().GetDownUIEntityColour();
			m_ParentLayoutRect=new FloatRectangle(0.0f,0.0f,(float) Application.GetApplication().GetM3GView().GetWidth(),(float) Application.GetApplication().GetM3GView().GetHeight());
			m_StaySelected=false;
			m_Selected=false;
			m_Enabled=true;
			m_IsDown=false;
			m_OnClicked=null;
			m_FillVisibleOnUp=false;
			m_FillUIEntityColour=Color.WHITE;
		}

		/// <summary>
		/// Maps each state to fill visibility. With stay-selected set, RELEASED and CANCELLED keep
		/// the fill showing if the button is selected; otherwise they hide it.
		/// </summary>
		private void TransitionButtonState(ButtonState newButtonState)
		{
			if(m_SubLayout!=null)
			{
				switch (newButtonState)
				{
					case ButtonState.BUTTONSTATE_NONE:
						ButtonFillVisible(false);
						break;
					case ButtonState.BUTTONSTATE_DOWN:
						ButtonFillVisible(true);
						break;
					case ButtonState.BUTTONSTATE_DRAGGED:
						ButtonFillVisible(false);
						break;
					case ButtonState.BUTTONSTATE_RELEASED:
						
						if(m_StaySelected)
						{
							ButtonFillVisible(m_Selected);
						}
						else
						{
							ButtonFillVisible(false);
						}
						
						if(m_StaySelected)
						{
							ButtonFillVisible(m_Selected);
						}
						else
						{
							ButtonFillVisible(false);
						}

						break;
					case ButtonState.BUTTONSTATE_CANCELLED:
						if(m_StaySelected)
						{
							ButtonFillVisible(m_Selected);
						}
						else
						{
							ButtonFillVisible(false);
						}
						break;
				}		
				
				m_ButtonState=newButtonState;
			}
		}

		/// <summary>
		/// Applies the fill state to three things in turn: the fill entities' visibility, the
		/// layout colours when fill-on-up is set, and the down entity's down or up colour.
		/// </summary>
		private void ButtonFillVisible(bool visible)
		{
			m_IsDown=visible;
			foreach(Entity fillEntity in m_FillEntities)
			{
				if(!m_FillVisibleOnUp)
				{
					fillEntity.SetVisible(visible);
				}
				else
				{
					fillEntity.SetVisible(true);
				}
			}
			if(m_FillVisibleOnUp)
			{
				if(visible)
				{
					// This path dereferences m_SubLayout, so fill-on-up needs a sublayout.
					m_SubLayout.GetLayout().SetColoredEntityColors(m_FillUIEntityColour, 1);
				}
				else
				{
					m_SubLayout.GetLayout().SetColoredEntityColors(Color.BLACK, 1);
				}
			}

			if(m_DownEntity!=null)
			{
				if(visible)
				{
					m_DownEntity.SetColor(m_DownUIEntityColour);
				}
				else
				{
					m_DownEntity.SetColor(m_UpUIEntityColour);
				}
			}
			
		}

		/// <summary>
		/// An empty sound ID means no sound, because OnEvent skips null or empty IDs.
		/// </summary>
		public static Button Create(SubLayout sublayout,String downEntityID, ButtonCallback callback)
		{
		 	return Create(sublayout,downEntityID,callback,"");
		}

		public static Button Create(SubLayout sublayout,String downEntityID, ButtonCallback callback, String soundID)
		{
			// Clones the referenced layout before any entity lookups, so the recolouring below
			// acts on this button's copy.
			sublayout.CloneReferencedLayout();
			
			Button button=new Button();
			// The sublayout must be set first, because SetupDefaultEntities and SetDownEntity
			// resolve entities by ID through it.
			button.SetSubLayout(sublayout);
			button.SetupDefaultEntities();
			button.SetDownEntity(downEntityID);
			button.SetSelected(false);
			button.SetClickedCallback(callback);
			button.SetSoundEventID(soundID);
			
			return button;
		}
		
		/// <summary>
		/// Keeps RGB and replaces alpha: 255 when enabled, 76 when disabled (76/255 ≈ 0.3).
		/// </summary>
		private Color TransformColourEnabled(Color color, bool enabled)
		{
			Byte alpha;
			if(enabled)
			{
				alpha=255;
			}
			else
			{
				alpha=76;  // 30%
			}

			return new Color(alpha,color.GetRed(),color.GetGreen(),color.GetBlue());
		}

		public void SetSubLayout(SubLayout sublayout)
		{
			this.m_SubLayout=sublayout;
		}

		/// <summary>
		/// Returns true only when a press completes with a release inside the bounds; disabled
		/// buttons and every other event return false.
		/// </summary>
		public bool OnEvent(Event event_)
		{
			if(!m_Enabled)
			{
				return false;
			}
		
			if(m_SubLayout!=null)
			{
				if(event_.GetType()==(int)Event.CoreEventType.POINTER_PRESS)
				{
					PointerPressEvent pointerSelect=event_ as PointerPressEvent;
					
					if(pointerSelect!=null)
					{
						// A press outside the bounds leaves the state unchanged, so a later
						// release falls through to the plain RELEASED transition.
						if(this.m_SubLayout.ContainsPoint(m_ParentLayoutRect.Left, m_ParentLayoutRect.Top,m_ParentLayoutRect.Width, m_ParentLayoutRect.Height, pointerSelect.GetX(), pointerSelect.GetY()))
						{
							TransitionButtonState(ButtonState.BUTTONSTATE_DOWN);
						}
					}
				}
				else if(event_.GetType()==(int)Event.CoreEventType.POINTER_MOVE)
				{
					PointerMoveEvent pointerMove=event_ as PointerMoveEvent;
					if(pointerMove!=null)
					{
						// Dragging back inside after leaving restores DOWN, and leaving while DOWN
						// hides the fill as DRAGGED; a release inside still counts as a click in
						// either state.
						if(m_ButtonState==ButtonState.BUTTONSTATE_DRAGGED&&
							this.m_SubLayout.ContainsPoint(m_ParentLayoutRect.Left, m_ParentLayoutRect.Top, m_ParentLayoutRect.Width, m_ParentLayoutRect.Height, pointerMove.GetX(), pointerMove.GetY()))
						{
							TransitionButtonState(ButtonState.BUTTONSTATE_DOWN);
						}
						else if(m_ButtonState==ButtonState.BUTTONSTATE_DOWN&&
							!this.m_SubLayout.ContainsPoint(m_ParentLayoutRect.Left, m_ParentLayoutRect.Top, m_ParentLayoutRect.Width, m_ParentLayoutRect.Height, pointerMove.GetX(), pointerMove.GetY()))
						{
							TransitionButtonState(ButtonState.BUTTONSTATE_DRAGGED);
						}
					}
				}
				else if(event_.GetType()==(int)Event.CoreEventType.POINTER_RELEASE)
				{
					PointerReleaseEvent pointerRelease=event_ as PointerReleaseEvent;
					if(pointerRelease!=null)
					{
						if(m_ButtonState==ButtonState.BUTTONSTATE_DRAGGED||
							m_ButtonState==ButtonState.BUTTONSTATE_DOWN)
						{
							if(m_SubLayout.ContainsPoint(m_ParentLayoutRect.Left, m_ParentLayoutRect.Top,m_ParentLayoutRect.Width, m_ParentLayoutRect.Height, pointerRelease.GetX(), pointerRelease.GetY()))
							{
								// Selected is set before the transition, so a stay-selected button
								// keeps its fill after the click.
								this.m_Selected=true;
								TransitionButtonState(ButtonState.BUTTONSTATE_RELEASED);
								
								if(m_SoundID!=null&&m_SoundID.Length>0)
								{
									new Sound(m_SoundID,new bullet.btVector3(),true);
								}								
								// The callback runs after the state and sound updates, so it sees
								// the button already selected.
								if(this.m_OnClicked!=null)
								{
									this.m_OnClicked();
								}
								return true;
							}
						}
						
						// A release outside the bounds, or one with no preceding inside press,
						// resets visuals without selecting.
						TransitionButtonState(ButtonState.BUTTONSTATE_RELEASED);
					}
				}
				else if(event_.GetType()==(int)Event.CoreEventType.POINTER_CANCEL)
				{
					TransitionButtonState(ButtonState.BUTTONSTATE_CANCELLED);
				}
			}
			
			return false;
		}

		/// <summary>
		/// Does nothing without a sublayout; an ID that resolves to null is dropped by the Entity
		/// overload.
		/// </summary>
		public void AddFillEntity(String entityStringID)
		{
			if(m_SubLayout!=null)
			{
				Entity fillEntity=m_SubLayout.GetLayout().GetEntity(entityStringID);			
				AddFillEntity(fillEntity);	
			}
		}

		public void AddFillEntity(Entity entity)
		{
			// Null entities are ignored. Only coloured entities update the fill colour, but any
			// entity joins the fill list.
			if(entity!=null)
			{
				m_FillEntities.Add(entity);
				AbstractColoredEntity coloredEntity=entity as AbstractColoredEntity;
				if(coloredEntity!=null)
				{
					m_FillUIEntityColour=coloredEntity.GetColor();
				}
			}
		}

		public void RemoveFillEntity(Entity entity)
		{
			this.m_FillEntities.Remove(entity);
		}

		public void ClearFillEntities()
		{
			this.m_FillEntities.Clear();	
		}

		public void SetDownEntity(String downEntityID)
		{
			
			if(m_SubLayout!=null)
			{
				m_DownEntity=m_SubLayout.GetLayout().GetColoredEntity(downEntityID);
			}
		}
		public void SetDownEntity(AbstractColoredEntity colouredEntity)
		{
			m_DownEntity=colouredEntity;
		}

		/// <summary>
		/// Looks up the three standard fill parts; any lookup that returns null is skipped by
		/// AddFillEntity.
		/// </summary>
		public void SetupDefaultEntities()
		{
			if(this.m_SubLayout!=null)
			{
				this.AddFillEntity(m_SubLayout.GetLayout().GetEntity("BTN_FILL_L"));
				this.AddFillEntity(m_SubLayout.GetLayout().GetEntity("BTN_FILL_M"));
				this.AddFillEntity(m_SubLayout.GetLayout().GetEntity("BTN_FILL_R"));
			}
		}

		public void SetUpUIEntityColour(Color color)
		{
			SetUpUIEntityColour(color,false);
		}
		
		/// <summary>
		/// The given colour gets the alpha for the current enabled state. Forcing repaints every
		/// coloured entity in the layout and needs a sublayout. The down entity is recoloured at
		/// once.
		/// </summary>
		public void SetUpUIEntityColour(Color color,bool forceColorForUpState)
		{
			m_UpUIEntityColour=TransformColourEnabled(color,m_Enabled);			
			
			if(forceColorForUpState)
			{
				m_SubLayout.GetLayout().SetColoredEntityColors(m_UpUIEntityColour, 1);
			}
			
			if(m_DownEntity!=null)
			{
				m_DownEntity.SetColor(m_UpUIEntityColour);
			}
		}

		public void SetDownUIEntityColour(Color colour)
		{
			this.m_DownUIEntityColour=colour;
		}
		
		/// <summary>
		/// Calling ButtonFillVisible(false) applies the new mode immediately rather than at the
		/// next state change.
		/// </summary>
		public void SetFillVisibleOnUp(bool fillVisible)
		{
			this.m_FillVisibleOnUp=fillVisible;
			ButtonFillVisible(false);	 
		}

		public void SetParentLayoutRect(FloatRectangle parentLayoutRect)
		{
			this.m_ParentLayoutRect=parentLayoutRect;
		}
		public void SetStaySelected(bool staySelected)
		{
			this.m_StaySelected=staySelected;
		}
		/// <summary>
		/// Updates the fill directly without changing m_ButtonState.
		/// </summary>
		public void SetSelected(bool selected)
		{
			this.m_Selected=selected;
			ButtonFillVisible(selected);
		}
		public bool IsSelected()
		{
			return this.m_Selected;
		}
		public bool IsDown()
		{
			return this.m_IsDown;
		}
		/// <summary>
		/// Dereferences m_SubLayout, so a sublayout is required. Disabling drops layout alphas and
		/// the up colour's alpha to 76, clears selection and resets the state to NONE.
		/// </summary>
		public void SetEnabled(bool enabled)
		{
			Byte textAlpha;
			if(enabled)
			{
				textAlpha=255;
			}
			else
			{
				textAlpha=76; //30%
			}
			m_SubLayout.GetLayout().SetColoredEntityAlphas(textAlpha);

			m_UpUIEntityColour=TransformColourEnabled(m_UpUIEntityColour,enabled);
			
			this.m_Enabled=enabled;
			
			this.m_Selected=false;
			TransitionButtonState(ButtonState.BUTTONSTATE_NONE);
		}
		public bool Enabled()
		{
			return this.m_Enabled;
		}
		public void SetClickedCallback(ButtonCallback callback)
		{
			this.m_OnClicked=callback;	
		}
		public void SetSoundEventID(String soundID)
		{
			this.m_SoundID=soundID;
		}
		public Color GetUpUIEntityColour()
		{
			return this.m_UpUIEntityColour;
		}
	}
	
	/// <summary>
	/// Button whose whole highlight sublayout acts as fill, with a text entity as the down entity.
	/// It starts disabled and keeps its selection after a click.
	/// </summary>
	public class MultiplayerButton : Button
	{
		private SubLayout m_Highlight;
		private AbstractText m_Text;

		public static new MultiplayerButton Create(SubLayout sublayout,AbstractText textEntity, Color colour,ButtonCallback callback)
		{
		 	return Create(sublayout,textEntity,colour,callback,"");
		}

		/// <summary>
		/// Order matters: SetColour needs the highlight set, and SetEnabled needs the text entity
		/// set. SetEnabled(false) then lowers the up colour set by SetColour to alpha 76.
		/// </summary>
		public static new MultiplayerButton Create(SubLayout sublayout,AbstractText textEntity, Color colour,ButtonCallback callback,String soundID)
		{
			sublayout.CloneReferencedLayout();
			
			MultiplayerButton button=new MultiplayerButton();
			button.SetHightlight(sublayout);
			button.SetTextEntity(textEntity);
			button.SetClickedCallback(callback);
			button.SetColour(colour);
			button.SetEnabled(false);
			button.SetStaySelected(true);
			button.SetSoundEventID(soundID);
			return button;
		}

		public MultiplayerButton()
		{
		}
		
		/// <summary>
		/// Every entity of the highlight layout becomes a fill entity. The layout's entity lock is
		/// held while enumerating, so the entity collection is not read while other code holding
		/// that lock changes it.
		/// </summary>
		public void SetHightlight(SubLayout sublayout)
		{
			this.m_Highlight=sublayout;
			
			SetSubLayout(m_Highlight);
			
			lock(sublayout.GetLayout().entityLockObject)
			{
				foreach(Entity entity in sublayout.GetLayout().GetEntities())
				{
					AddFillEntity(entity);
				}
			}
			
		}

		/// <summary>
		/// The text is shown only while enabled. As the down entity it turns white when pressed and
		/// reverts to the up colour otherwise.
		/// </summary>
		public void SetTextEntity(AbstractText textEntity)
		{
			m_Text=textEntity;
			m_Text.SetVisible(Enabled());
			this.SetDownEntity(m_Text);
			this.SetDownUIEntityColour(Color.WHITE);
		}
		/// <summary>
		/// Sets the up colour at the current alpha, then overrides the highlight layout's coloured
		/// entities with the raw colour.
		/// </summary>
		public void SetColour(Color colour)
		{
			this.SetUpUIEntityColour(colour);
			m_Highlight.GetLayout().OverrideColoredEntityColors(colour);
		}
		public new void SetClickedCallback(ButtonCallback callback)
		{
			base.SetClickedCallback(callback);
		}
		public void SetText(String text)
		{
			MutableText mutableText=m_Text as MutableText;
			if(mutableText!=null)
			{
				mutableText.SetText(text);		
			}
			
		}
		/// <summary>
		/// Returns an empty string when the button is disabled or the text is not a MutableText.
		/// </summary>
		public new String GetText()
		{
			if(Enabled())
			{
				MutableText mutableText=m_Text as MutableText;
				if(mutableText!=null)
				{
					return mutableText.GetString();
				}
			}
			return "";
		}
		/// <summary>
		/// Because this hides rather than overrides, calls made through a Button reference skip the
		/// text visibility change.
		/// </summary>
		public new void SetEnabled(bool enable)
		{
			base.SetEnabled(enable);
			m_Text.SetVisible(enable);
		}
		public new bool Enabled()
		{
			return base.Enabled();
		}
		public new void SetStaySelected(bool staySelected)
		{
			base.SetStaySelected(staySelected);
		}
		public new void SetSelected(bool selected)
		{
			base.SetSelected(selected);
		}
		public new bool IsSelected()
		{
			return base.IsSelected();
		}
		/// <summary>
		/// Discards the base result, so callers of this type cannot tell whether a click happened;
		/// the bool is available only through a Button reference.
		/// </summary>
		public void OnEvent(Event event_)
		{
			base.OnEvent(event_);
		}

		/// <summary>
		/// Guarded because m_Text is null until SetTextEntity runs.
		/// </summary>
		public void ResetTextScroll()
		{
			if(m_Text!=null)
			{
				m_Text.ResetScrolling();	
			}
		}
	}
	
}
