/*
 * Draws and drives a rotating ring of menu items: the active item sits at a layout point on a
 * circle around a rotation center, and neighbours sit at multiples of a fixed angular spacing,
 * shrinking with distance. Update advances an intro/outro transition (ring rotations, item angle
 * offsets, fade), a 0.15 s eased spin between items, a pulsing glow, and a selection animation
 * whose end runs the active item's tap callback. OnEvent follows a single tracked pointer and
 * turns it into press feedback, tangential swipes and taps on the active, next or previous slot;
 * swipes and side taps start a spin, and a tap on the active item starts the selection. Input is
 * ignored unless the intro has finished and no selection is playing. InitTransitionIn must run
 * before the first Update, since only it creates the transition tracks that Update reads.
 */
using System;

using Microsoft.Xna.Framework.Input.Touch;

using Vectormath.Aos;

using cynovik;
using cynovik.app;
using cynovik.layout;
using sydaro.car;

using bullet;

using general.math;

using sydaro.debug;
using sydaro.ui;

namespace sydaro.ui
{
	public class RadialMenu
	{
		/// <summary>
		/// Length of one spin between neighbouring items in seconds; m_TransitionTimer equal to it
		/// means no spin is running.
		/// </summary>
		const float TRANSITION_TIME = 0.15f;
		/// <summary>
		/// Scale for press distances: a press farther than this radius times the square root of two
		/// from the active item counts as away from the menu.
		/// </summary>
		const float SWIPE_DETECTION_RADIUS = 90;
		
		/// <summary>
		/// Index into m_Items of the item in the active slot; it changes only when a spin completes
		/// or through SetCurrentItemIndex, and spins keep it in range through Mod.
		/// </summary>
		int m_ActiveMenuItemIndex;
		/// <summary>
		/// Seconds summed in Update; drives the one-second glow pulse.
		/// </summary>
		float m_Time;
		
		/// <summary>
		/// Seconds into the current spin; StartTransition zeroes it and Update clamps it back to
		/// TRANSITION_TIME, so any value below that means a spin is under way.
		/// </summary>
		float m_TransitionTimer;
		
		private System.Collections.Generic.List<RadialMenuItem> m_Items = new System.Collections.Generic.List<RadialMenuItem>();
		
		float 		m_AngleOffset= 0.0f;			// View-aligned angle of rotation (to position active icon)
		/// <summary>
		/// Distance from the rotation center to the active slot; every item is drawn on a circle of
		/// this radius.
		/// </summary>
		float 		m_Radius;
		Vector2 	m_RotationCenter = new Vector2(0.0f, 0.0f);
		/// <summary>
		/// Screen positions of the three tappable slots; the previous slot is the next slot
		/// mirrored across the line from the rotation center to the active slot.
		/// </summary>
		Vector2 	m_ActiveItemPos = new Vector2(0.0f, 0.0f);
		Vector2 	m_NextItemPos = new Vector2(0.0f, 0.0f);
		Vector2 	m_PreviousItemPos = new Vector2(0.0f, 0.0f);
		/// <summary>
		/// Tap circles for those slots, set once in the constructor.
		/// </summary>
		float		m_ActiveItemTapRadius = 0.0f;
		float		m_NextItemTapRadius = 0.0f;
		float		m_PreviousItemTapRadius = 0.0f;
		bool		m_IsForMainMenu;
		/// <summary>
		/// Unit vector perpendicular to the center-to-active radius; a move counts as a swipe only
		/// when it runs almost parallel or antiparallel to it.
		/// </summary>
		Vector2 	m_CwSwipeDir = new Vector2();
		/// <summary>
		/// Point of the latest press of the tracked pointer; CheckForTapInCircle requires it inside
		/// the circle too, so a press that starts outside a button and slides in is not a tap.
		/// </summary>
		Vector2 	m_PointerDownPos = new Vector2();
		/// <summary>
		/// Angle between neighbouring items, found as the difference between the next and active
		/// slot angles around the rotation center.
		/// </summary>
		float 		m_ItemSpacing;

		Layout 		m_RadialMenuLayout;
		TexturePack m_TexturePack;
		
		// Menu Items
		ImageRegion 				m_ItemBackground;
		ImageRegion 				m_ItemBorder;
		ImageRegion 				m_ArrowGlow1;
		ImageRegion 				m_ArrowGlow2;
		StretchingImageRegion 		m_Ring;
		Color 						m_IconColor = new Color();

		/// <summary>
		/// Direction of the current or last spin; Draw reads it for the sign of the angle offset
		/// and Update for the index step.
		/// </summary>
		TransitionDirection m_TransitionDirection;
		
		/// <summary>
		/// Swipe progress of the current press; see SwipeState.
		/// </summary>
		SwipeState m_SwipeState = SwipeState.SWIPE_STATE_UNCHECKED;
		/// <summary>
		/// True when the rotation center lies in the right half of the view; swipe-to-spin
		/// directions are swapped then.
		/// </summary>
		bool m_RotationFlipped = false;
		
		/// <summary>
		/// UNCHECKED: the press was not close enough to the active item or hit a layout control, so
		/// moves are not swipes; NONE: tracking a swipe; MADE_NEG/MADE_POS: a swipe already
		/// requested a spin; RELEASED: the pointer came back and the opposite spin was requested.
		/// </summary>
		enum SwipeState
		{
			SWIPE_STATE_UNCHECKED,
			SWIPE_STATE_SWIPE_NONE,
			SWIPE_STATE_SWIPE_MADE_NEG,
			SWIPE_STATE_SWIPE_MADE_POS,
			SWIPE_STATE_SWIPE_RELEASED,	
		};
			
		TransitionState m_TransitioningState = TransitionState.TRANSITIONING_NONE;

		/// <summary>
		/// Lifecycle: IN while the intro tracks play, DISPLAY once all have finished and input is
		/// accepted, OUT while the reversed tracks play, then NONE.
		/// </summary>
		enum TransitionState
		{
			TRANSITIONING_NONE,
			TRANSITIONING_IN,
			TRANSITIONING_DISPLAY,
			TRANSITIONING_OUT
		};
		
		/// <summary>
		/// False when the press landed well away from the active item; the release then returns
		/// false without any tap checks.
		/// </summary>
		bool m_PressedNearMenu = false;
		/// <summary>
		/// Pointer id taken from the latest press; moves and releases from other pointers are
		/// swallowed, and -1 means none is tracked.
		/// </summary>
		int m_SinglePointerId = -1;
		/// <summary>
		/// Set while the selection tracks play; blocks input and spins, and its end fires the
		/// active item's callback.
		/// </summary>
		bool m_PlayingSelectedAnimation = false;

		/// <summary>
		/// Builds only the selection tracks; no layout regions, positions or transition tracks are
		/// loaded and m_Items stays empty, so Draw returns at once.
		/// </summary>
		public RadialMenu ()
		{
			m_RadialMenuLayout = new Layout();
			m_TexturePack = new TexturePack();
			
			m_ScaleTrack = new KeyframeTrack(1.0f);
			m_AlphaTrack = new KeyframeTrack(1.0f);
			m_ColorTrack = new KeyframeTrack(0.0f);
			m_RingAlphaTrack = new KeyframeTrack(0.0f);
			m_RingScaleTrack = new KeyframeTrack(1.0f);
			
			InitAnimations();
		}

		public RadialMenu( 	string layoutID, 
							TexturePack texturePack, 
							System.Collections.Generic.List<RadialMenuItem> items,
							Color iconColor, bool IsForMainMenu)
		{
			m_IsForMainMenu = IsForMainMenu;
			m_RadialMenuLayout = LayoutData.GetInstance().GetLayout(layoutID);
			m_TexturePack = texturePack;
			m_Time = 0.0f;
			m_TransitionTimer = TRANSITION_TIME;
			m_ActiveMenuItemIndex = 0;
			m_PointerDownPos = new Vector2();
			m_Items = items;
			m_IconColor = iconColor;
			
			m_SwipeState = SwipeState.SWIPE_STATE_UNCHECKED;
			m_RotationFlipped = false;
			m_PlayingSelectedAnimation = false;
			 
			m_ScaleTrack = new KeyframeTrack(1.0f);
			m_AlphaTrack = new KeyframeTrack(1.0f);
			m_ColorTrack = new KeyframeTrack(0.0f);
			m_RingAlphaTrack = new KeyframeTrack(0.0f);
			m_RingScaleTrack = new KeyframeTrack(1.0f);

			m_TransitioningState = TransitionState.TRANSITIONING_IN;
			m_PressedNearMenu = false;
			m_SinglePointerId = -1;
			m_ButtonState = ButtonState.BUTTONSTATE_NONE;

			float viewW = Application.GetApplication().GetM3GView().GetWidth();
			float viewH = Application.GetApplication().GetM3GView().GetHeight();

			Layout buttonLayout = LayoutData.GetInstance().GetLayout("UI_RADIAL_BUTTON");
			m_ItemBackground	= buttonLayout.GetImageRegion("BTN_RADIAL_FILL");
			m_ItemBackground.SetColor(Color.BLACK);
			m_ItemBorder		= buttonLayout.GetImageRegion("BTN_RADIAL_RING");
			m_Ring				= buttonLayout.GetEntity("BTN_GLOW") as StretchingImageRegion;
			
			m_ArrowGlow1		= m_RadialMenuLayout.GetImageRegion("ARROW_GLOW1");
			m_ArrowGlow2		= m_RadialMenuLayout.GetImageRegion("ARROW_GLOW2");
			m_ArrowGlow1.SetVisible(true);
			m_ArrowGlow2.SetVisible(true);

			// Positions come from layout helper points resolved against the full view; radius,
			// base angle, spacing and swipe direction all derive from the rotation center and
			// these two slots.
			m_RotationCenter = m_RadialMenuLayout.GetHelperPointPosition("POS_BTN_ROT_AXIS", 0, 0, viewW, viewH);
			m_ActiveItemPos = m_RadialMenuLayout.GetHelperPointPosition("POS_BTN_CNTR", 0, 0, viewW, viewH);
			m_NextItemPos = m_RadialMenuLayout.GetHelperPointPosition("POS_BTN_CNTR_NEXT", 0, 0, viewW, viewH);
			if(m_RotationCenter.mX > (viewW / 2.0f))
			{
				m_RotationFlipped = true;
			}


			float dx = m_ActiveItemPos.mX - m_RotationCenter.mX;
			float dy = m_ActiveItemPos.mY - m_RotationCenter.mY;
			
			// Example: center (100, 300) and active slot (100, 100) give dx 0, dy -200, radius
			// 200, m_AngleOffset = -atan2(-200, 0) = π/2 and m_CwSwipeDir (1, 0).
			m_Radius = (float)Math.Sqrt(dx*dx + dy*dy);
			m_AngleOffset = (float)-Math.Atan2(dy, dx);
			
			m_CwSwipeDir = new Vector2(-dy / m_Radius, dx / m_Radius);
			
			dx = m_NextItemPos.mX - m_RotationCenter.mX;
			dy = m_NextItemPos.mY - m_RotationCenter.mY;
			// m_AngleOffset is minus the active angle, so this is next angle minus active angle;
			// MenuAngleToScreenPosition(m_ItemSpacing) lands on the next slot reflected across the
			// active radius, giving the previous slot, while -m_ItemSpacing lands on the next slot
			// itself.
			m_ItemSpacing = m_AngleOffset + (float)Math.Atan2(dy, dx);
			m_PreviousItemPos = MenuAngleToScreenPosition(m_ItemSpacing);
			
			// Side slots are one spacing away, where GetItemScaleAtAngle gives 0.5; a 100-wide
			// background gives radii 50 and 25, which become 65 and 32.5 after the enlargement
			// below.
			m_ActiveItemTapRadius = 0.5f * m_ItemBackground.GetWidth();
			m_PreviousItemTapRadius = m_ActiveItemTapRadius * GetItemScaleAtAngle(m_ItemSpacing);
			m_NextItemTapRadius = m_PreviousItemTapRadius;
			
			// Tap radius modification - make it easier to tap.
			m_ActiveItemTapRadius *= 1.3f;
			m_PreviousItemTapRadius *= 1.3f;
			m_NextItemTapRadius *= 1.3f;
			
			m_RadialMenuLayout.SetColoredEntityColor("STRING_BTN_RADIAL", m_IconColor);
			m_RadialMenuLayout.SetEntityRotation("STRING_BTN_RADIAL", 0.27f);
			InitAnimations();
			
			// The ring lines turn about the menu's rotation center rather than their own rects, so
			// the center is converted into each line's rect-relative pivot.
			SetEntityRotationPivot(m_RadialMenuLayout.GetEntity("RADIAL_LINE1"), m_RotationCenter, 0, 0, viewW, viewH);
			SetEntityRotationPivot(m_RadialMenuLayout.GetEntity("RADIAL_LINE2"), m_RotationCenter, 0, 0, viewW, viewH);
			SetEntityRotationPivot(m_RadialMenuLayout.GetEntity("RADIAL_LINE3"), m_RotationCenter, 0, 0, viewW, viewH);
			
			// Both arrow handlers refuse to spin unless the menu is displayed and no selection is
			// playing.
			m_RadialMenuLayout.RegisterOnTapCallback("ARROW_GLOW1", OnSpinLeftTapped);
			m_RadialMenuLayout.RegisterOnTapCallback("ARROW_GLOW2", OnSpinRightTapped);

		}
	

		/// <summary>
		/// Draws the layout, the label, then five slots from two before to two after the active
		/// item; with fewer than five items Mod wraps, so one item can fill several slots, and an
		/// empty list draws nothing.
		/// </summary>
		public void Draw(cynovik.SpriteGraphics sg)
		{
			if(m_Items.Count == 0)
				return;
			
			float viewW = Application.GetApplication().GetM3GView().GetWidth();
			float viewH = Application.GetApplication().GetM3GView().GetHeight();
			m_RadialMenuLayout.Draw(sg, m_TexturePack, 0, 0, viewW, viewH);

			float transitionAngleOffset = GetTransitionAngleOffset();

			DrawActiveItemText(transitionAngleOffset);
			
			for(int itemIdx = -2; itemIdx <= 2; itemIdx++)
			{
				int ti = Mod(itemIdx + m_ActiveMenuItemIndex, m_Items.Count);
				
				// During a CCW spin every slot moves toward positive angles by up to one spacing,
				// and when the spin ends Update lowers the index by one, so each item lands
				// exactly where its new slot begins and the motion stays continuous; CW mirrors
				// this.
				float theta = m_ItemSpacing * itemIdx
					+ (m_TransitionDirection == TransitionDirection.CCW ? transitionAngleOffset : -transitionAngleOffset);
						
				// The intro offsets push slots -1, 0 and 1 (drawn at the next, active and previous
				// positions) out by up to 1.0 radian; slots ±2 get none and at rest scale to zero.
				float transitionOffset = 0.0f;
				if(itemIdx == -1)
					transitionOffset = m_Item1TransitionTrack.GetValue();
				else if(itemIdx == 0)
					transitionOffset = m_Item2TransitionTrack.GetValue();
				else if(itemIdx == 1)
					transitionOffset = m_Item3TransitionTrack.GetValue();
					
				float scale = GetItemScaleAtAngle(theta + transitionOffset);
						
				Vector2 pos = MenuAngleToScreenPosition(theta + transitionOffset);

				// Scale is also passed as alpha, so items fade as they shrink away from the active
				// slot.
				DrawItem(sg, ti, pos.mX, pos.mY, scale, scale);
			}

		}
		
		/// <summary>
		/// Call once per frame; intro/outro tracks advance only outside DISPLAY, while the glow,
		/// selection animation and spin timer always advance.
		/// </summary>
		public void Update(cynovik.Timestep timestep)
		{
			m_Time += timestep.GetSeconds();
			
			if(m_TransitioningState != TransitionState.TRANSITIONING_DISPLAY)
			{
				UpdateTransition(timestep);
			}
				
			// Update glow alpha
			m_ArrowGlow1.SetAlpha((byte)(GetGlowAlpha() * m_AlphaTransitionTrack.GetValue()));
			// Arrow glow is the pulse scaled by the intro fade, so the arrows stay dark until the
			// fade track rises.
			m_ArrowGlow2.SetAlpha((byte)(GetGlowAlpha() * m_AlphaTransitionTrack.GetValue()));
	
			// Update selection animation
			if(m_PlayingSelectedAnimation)
			{
				m_AlphaTrack.OnUpdate(timestep);
				m_ScaleTrack.OnUpdate(timestep);
				m_ColorTrack.OnUpdate(timestep);
				
				m_RingScaleTrack.OnUpdate(timestep);
				m_RingAlphaTrack.OnUpdate(timestep);
				
				// Completion waits only on the alpha, scale and color tracks, not the ring tracks.
				// The callback runs only while the menu is displayed, so a selection that ends
				// after an outro has begun fires nothing.
				if(m_AlphaTrack.IsFinished() && m_ScaleTrack.IsFinished() && m_ColorTrack.IsFinished())
				{
					m_PlayingSelectedAnimation = false;

					if(m_TransitioningState == TransitionState.TRANSITIONING_DISPLAY
					&& m_Items[m_ActiveMenuItemIndex].GetIcon().GetOnTapCallback() != null )
					{
						// Execute callback at animation end
						m_Items[m_ActiveMenuItemIndex].GetIcon().GetOnTapCallback()();
					}
				}
			}

			// When the timer crosses TRANSITION_TIME it is clamped, which makes
			// GetTransitionAngleOffset return zero, and the index moves one step, -1 for CCW and
			// +1 for CW, wrapping through Mod: index 0 of 5 going CCW becomes 4.
			if(m_TransitionTimer < TRANSITION_TIME)
			{
				m_TransitionTimer += timestep.GetSeconds();
				if(m_TransitionTimer >= TRANSITION_TIME)
				{
					m_TransitionTimer = TRANSITION_TIME; // Clamp
					m_ActiveMenuItemIndex = Mod(m_ActiveMenuItemIndex + (m_TransitionDirection == TransitionDirection.CCW ? -1 : 1), m_Items.Count);
				}
			}
		}
		
		/// <summary>
		/// Spins CCW so the item shown in the next slot (index one lower) becomes active.
		/// </summary>
		void OnSpinRightTapped()
		{
			if(m_PlayingSelectedAnimation || m_TransitioningState != TransitionState.TRANSITIONING_DISPLAY)
				return;
			
			StartTransition(TransitionDirection.CCW);
		}
		
		/// <summary>
		/// Spins CW so the item shown in the previous slot (index one higher) becomes active.
		/// </summary>
		void OnSpinLeftTapped()
		{
			if(m_PlayingSelectedAnimation || m_TransitioningState != TransitionState.TRANSITIONING_DISPLAY)
				return;

			StartTransition(TransitionDirection.CW);
		}
		
		/// <summary>
		/// Both the given point and m_PointerDownPos must lie strictly inside the circle; distances
		/// are compared squared, so no square root is needed.
		/// </summary>
		bool CheckForTapInCircle(float x, float y, float r, float tapX, float tapY)
		{
			float dx = tapX - x;
			float dy = tapY - y;
			float d2 = dx*dx + dy*dy;
			float r2 = r*r;
			
			dx = m_PointerDownPos.mX - x;
			dy = m_PointerDownPos.mY - y;
			float pd2 = dx*dx + dy*dy;
			
			return (d2 < r2) && (pd2 < r2);
		}
		
		/// <summary>
		/// Handles one pointer at a time; while the intro or outro runs or a selection plays it
		/// returns false for everything, and otherwise returns true where it handles the event
		/// itself.
		/// </summary>
		public bool OnEvent(cynovik.Event event_)
		{
			if(m_PlayingSelectedAnimation
			|| m_TransitioningState != TransitionState.TRANSITIONING_DISPLAY)
			{
				return false;
			}

			float viewW = Application.GetApplication().GetM3GView().GetWidth();
			float viewH = Application.GetApplication().GetM3GView().GetHeight();

			if(event_.GetType() == (int)Event.CoreEventType.POINTER_PRESS)
			{
				cynovik.PointerPressEvent pressEvent = event_ as cynovik.PointerPressEvent;
				
				m_PressedNearMenu = true; // Reset this flag
				m_SwipeState = SwipeState.SWIPE_STATE_UNCHECKED;
				if(pressEvent != null)
				{
					m_SinglePointerId = pressEvent.GetPointer();
					m_PointerDownPos = new Vector2(pressEvent.GetX(), pressEvent.GetY());
				
					// If a layout control took the press, swipe tracking stays off. Otherwise a
					// press within 90 units of the active item enables swipes, one beyond about
					// 127 units (90 times root two) marks the gesture as away from the menu, and
					// one in between does neither.
					if(!m_RadialMenuLayout.OnPointerPressed(0, 0, viewW, viewH, pressEvent.GetX(), pressEvent.GetY(), pressEvent.GetPointer()))
					{
						float dx = pressEvent.GetX() - m_ActiveItemPos.mX;
						float dy = pressEvent.GetY() - m_ActiveItemPos.mY;
						float d2 = dx*dx + dy*dy;
						if(d2 < (90)*(90))
						{
							m_SwipeState = SwipeState.SWIPE_STATE_SWIPE_NONE;
						}
						else if(d2 > SWIPE_DETECTION_RADIUS * SWIPE_DETECTION_RADIUS * 2.0f)
						{
							// Too far from menu
							m_PressedNearMenu = false;
						}
					}
					// Inert button press
					float cx = m_ActiveItemPos.mX;
					float cy = m_ActiveItemPos.mY;
					float r = m_ActiveItemTapRadius;

					// Press feedback is checked even when a layout control took the press; a
					// disabled active item consumes the press without showing the fill.
					if(CheckForTapInCircle(cx, cy, r, pressEvent.GetX(), pressEvent.GetY()))
					{
						if(!m_Items[m_ActiveMenuItemIndex].GetEnabled())
							return true;
						
						TransitionButtonState(ButtonState.BUTTONSTATE_DOWN);
					}
				}
			}
			else if(event_.GetType() == (int)Event.CoreEventType.POINTER_MOVE)
			{
				cynovik.PointerMoveEvent moveEvent = event_ as cynovik.PointerMoveEvent;
				if(moveEvent != null)
				{
					
					// We need to be tracking this very pointer
					if(m_SinglePointerId != moveEvent.GetPointer())
					{
						return true;
					}

					// Inert button stuff
					float cx = m_ActiveItemPos.mX;
					float cy = m_ActiveItemPos.mY;
					float r = m_ActiveItemTapRadius;
					
					// Sliding out of the active circle lifts the button to DRAGGED and sliding
					// back presses it again, so the fill follows the pointer.
					if(m_ButtonState == ButtonState.BUTTONSTATE_DRAGGED
					&& CheckForTapInCircle(cx, cy, r, moveEvent.GetX(), moveEvent.GetY()))
					{
						if(!m_Items[m_ActiveMenuItemIndex].GetEnabled())
							return true;
						
						TransitionButtonState(ButtonState.BUTTONSTATE_DOWN);
					}
					else if(m_ButtonState == ButtonState.BUTTONSTATE_DOWN
					&& !CheckForTapInCircle(cx, cy, r, moveEvent.GetX(), moveEvent.GetY()))
					{
						TransitionButtonState(ButtonState.BUTTONSTATE_DRAGGED);
					}
					
					// Swipe detection
					if(m_SwipeState != SwipeState.SWIPE_STATE_UNCHECKED)
					{
						// D is the offset from the press point and a its component along
						// m_CwSwipeDir. With circularity 0.98 the move must lie within about 11.5
						// degrees of that direction and be longer than the active tap radius; a
						// 100-unit move needs a above 98.
						Vector2 D = new Vector2(moveEvent.GetX() - m_PointerDownPos.mX, moveEvent.GetY() - m_PointerDownPos.mY);
						float m = (float)System.Math.Sqrt(D.mX*D.mX + D.mY*D.mY);
						
						float a = D.mX * m_CwSwipeDir.mX + D.mY * m_CwSwipeDir.mY;
						float circularity = 0.98f;
						
						if(m_SwipeState == SwipeState.SWIPE_STATE_SWIPE_NONE
						&&  a > circularity * m
						&&  m > m_ActiveItemTapRadius)
						{
							// Made a full CW swipe
							m_SwipeState = SwipeState.SWIPE_STATE_SWIPE_MADE_POS;
							TransitionButtonState(ButtonState.BUTTONSTATE_RELEASED);
							
							if(!m_RotationFlipped)
							{
								StartTransition(TransitionDirection.CCW);
							}
							else
							{
								StartTransition(TransitionDirection.CW);
							}
							
							// Reset pressedNearMenu to avoid awkward interactions
							m_PressedNearMenu = true;
							return true;
						}
						else if(m_SwipeState == SwipeState.SWIPE_STATE_SWIPE_NONE
						&&  a < -circularity * m
						&&  m > m_ActiveItemTapRadius)
						{
							// Made a full CCW swipe
							m_SwipeState = SwipeState.SWIPE_STATE_SWIPE_MADE_NEG;
							TransitionButtonState(ButtonState.BUTTONSTATE_RELEASED);
							
							if(!m_RotationFlipped)
							{
								StartTransition(TransitionDirection.CW);
							}
							else
							{
								StartTransition(TransitionDirection.CCW);
							}
							
							// Reset pressedNearMenu to avoid awkward interactions
							m_PressedNearMenu = true;
							return true;
						}
						else if(m_SwipeState == SwipeState.SWIPE_STATE_SWIPE_MADE_NEG
							 && 0.0f < a)
						{
							// Made a full swipe AND moved back, retract it
							m_SwipeState = SwipeState.SWIPE_STATE_SWIPE_RELEASED;
							
							if(!m_RotationFlipped)
							{
								StartTransition(TransitionDirection.CCW);
							}
							else
							{
								StartTransition(TransitionDirection.CW);
							}
							return true;
							
						}
						else if(m_SwipeState == SwipeState.SWIPE_STATE_SWIPE_MADE_POS
							 && 0.0f > a)
						{
							// Made a full swipe AND moved back, retract it
							m_SwipeState = SwipeState.SWIPE_STATE_SWIPE_RELEASED;

							if(!m_RotationFlipped)
							{
								StartTransition(TransitionDirection.CW);
							}
							else
							{
								StartTransition(TransitionDirection.CCW);
							}
							return true;
						}
					}
				}
			}
			else if(event_.GetType() == (int)Event.CoreEventType.POINTER_RELEASE)
			{
				cynovik.PointerReleaseEvent releaseEvent = event_ as cynovik.PointerReleaseEvent;
				if(releaseEvent != null)
				{
					// A release from any other pointer is consumed and leaves the tracked gesture
					// untouched.
					if(m_SinglePointerId == releaseEvent.GetPointer())
					{
						m_SinglePointerId = -1;
					}
					else
					{
						// Ignore other pointers!!!
						return true;
					}					
					
					// The button is released before the near-menu test, so the fill clears even
					// for releases far from the menu.
					TransitionButtonState(ButtonState.BUTTONSTATE_RELEASED);
					
					if(!m_PressedNearMenu)
					{
						return false;	
					}
					
					if(m_SwipeState == SwipeState.SWIPE_STATE_SWIPE_MADE_NEG
					|| m_SwipeState == SwipeState.SWIPE_STATE_SWIPE_MADE_POS
					|| m_SwipeState == SwipeState.SWIPE_STATE_SWIPE_RELEASED)
					{
						// Let the animation do its thing,
						// do not propogate event
						m_SwipeState = SwipeState.SWIPE_STATE_UNCHECKED;
						return true;
					}
					
					// Check for click on active item
					{
						// Tap tests run in the order active, next, previous, then the wider disc;
						// the first hit wins, and each test also needs the press point inside the
						// same circle.
						float cx = m_ActiveItemPos.mX;
						float cy = m_ActiveItemPos.mY;
						float r = m_ActiveItemTapRadius;
						
						if(CheckForTapInCircle(cx, cy, r, releaseEvent.GetX(), releaseEvent.GetY()))
						{
							// Ignore tap on the top item if it is disabled
							if (!m_Items[m_ActiveMenuItemIndex].GetEnabled())
								return true;
							
							PlaySelectedAnimation();
							return true;
						}
					}
					
					// Check for click on next item
					{
						float cx = m_NextItemPos.mX;
						float cy = m_NextItemPos.mY;
						float r = m_NextItemTapRadius;
						if(CheckForTapInCircle(cx, cy, r, releaseEvent.GetX(), releaseEvent.GetY()))
						{
							OnSpinRightTapped();
							return true;
						}
					}
					
					// Check for click on previous item
					{
						float cx = m_PreviousItemPos.mX;
						float cy = m_PreviousItemPos.mY;
						float r = m_PreviousItemTapRadius;
						if(CheckForTapInCircle(cx, cy, r, releaseEvent.GetX(), releaseEvent.GetY()))
						{
							OnSpinLeftTapped();
							return true;
						}
					}
					
					// Check for tap inside radial menu
					{
						float dx = m_RotationCenter.mX - releaseEvent.GetX();
						float dy = m_RotationCenter.mY - releaseEvent.GetY();
						// A release within 1.2 times the ring radius of the rotation center that
						// hit no item is consumed; radius 200 gives a 240-unit disc.
						float m = m_Radius * 1.2f;
						
						if(dx*dx + dy*dy < m*m)
						{
							// Eat in menu taps
							return true;	
						}
					}
					
				}
			}
			else if(event_.GetType() == (int)Event.CoreEventType.POINTER_CANCEL)
			{
				// Cancel clears the fill but leaves the swipe state and tracked pointer as they
				// are.
				TransitionButtonState(ButtonState.BUTTONSTATE_CANCELLED);

			}
			
			return false;
		}
		
		/// <summary>
		/// Smoothstep easing: t = 0.25 gives 0.15625 and t = 0.5 gives 0.5, so the angle starts and
		/// ends slowly; outside a spin the offset is zero.
		/// </summary>
		float GetTransitionAngleOffset()
		{
			float t = m_TransitionTimer / TRANSITION_TIME;

			// Ease in, ease out.
			float x = -2.0f * t * t * t + 3.0f * t * t;

			if(m_TransitionTimer < TRANSITION_TIME)
				return m_ItemSpacing * x;
			else
				return 0.0f;
		}
		
		/// <summary>
		/// Scale falls linearly with distance measured in spacings: 1 at the active slot, 0.5 one
		/// spacing away, 0 at two or more; an item 1.5 spacings out has scale 0.25.
		/// </summary>
		float GetItemScaleAtAngle(float angle)
		{
			float s = angle / m_ItemSpacing;
			if(s < 0.0f)
			{
				s = -s;
			}
			
			float amplitudeConstant = 0.5f;
			return System.Math.Max(0.0f, 1.0f - amplitudeConstant * s);
		}
		
		/// <summary>
		/// Adding the base angle maps zero to the active slot; y is subtracted because screen y
		/// grows downward, so positive angles turn counter-clockwise on screen.
		/// </summary>
		Vector2 MenuAngleToScreenPosition(float angle)
		{
			float x = (float)(m_RotationCenter.mX + m_Radius * System.Math.Cos(m_AngleOffset + angle));
			float y = (float)(m_RotationCenter.mY - m_Radius * System.Math.Sin(m_AngleOffset + angle));

			return new Vector2(x, y);
		}
		
		/// <summary>
		/// Sets the index directly with no range check or animation; callers must pass a valid
		/// index into m_Items.
		/// </summary>
		public void SetCurrentItemIndex(int currentItemIndex)
		{
			m_ActiveMenuItemIndex = currentItemIndex;
		}
		
		/// <summary>
		/// Requires InitTransitionIn to have run, since only it creates these tracks. The longest
		/// duration of the seven is found first and passed to every Reverse, so all reversed tracks
		/// share one length.
		/// </summary>
		public void InitTransitionOut()
		{
			
			float maxTime = m_RingInnerTransitionTrack.GetMaxTime();
			
			maxTime = m_RingMidTransitionTrack.GetMaxTime()
					> maxTime ? m_RingMidTransitionTrack.GetMaxTime()
					: maxTime;
			
			maxTime = m_RingOuterTransitionTrack.GetMaxTime()
					> maxTime ? m_RingOuterTransitionTrack.GetMaxTime()
					: maxTime;
			
			maxTime = m_Item3TransitionTrack.GetMaxTime()
					> maxTime ? m_Item3TransitionTrack.GetMaxTime()
					: maxTime;
					
			maxTime = m_Item2TransitionTrack.GetMaxTime()
					> maxTime ? m_Item2TransitionTrack.GetMaxTime()
					: maxTime;
			
			maxTime = m_Item1TransitionTrack.GetMaxTime()
					> maxTime ? m_Item1TransitionTrack.GetMaxTime()
					: maxTime;
			
			maxTime = m_AlphaTransitionTrack.GetMaxTime()
					> maxTime ? m_AlphaTransitionTrack.GetMaxTime()
					: maxTime;
			
			m_RingInnerTransitionTrack.Reset();
			m_RingInnerTransitionTrack = m_RingInnerTransitionTrack.Reverse(maxTime);
			m_RingInnerTransitionTrack.Play();
			
			m_RingMidTransitionTrack.Reset();
			m_RingMidTransitionTrack = m_RingMidTransitionTrack.Reverse(maxTime);
			m_RingMidTransitionTrack.Play();
			
			m_RingOuterTransitionTrack.Reset();
			m_RingOuterTransitionTrack = m_RingOuterTransitionTrack.Reverse(maxTime);
			m_RingOuterTransitionTrack.Play();
			
			m_Item3TransitionTrack.Reset();
			m_Item3TransitionTrack = m_Item3TransitionTrack.Reverse(maxTime);
			m_Item3TransitionTrack.Play();
			
			m_Item2TransitionTrack.Reset();
			m_Item2TransitionTrack = m_Item2TransitionTrack.Reverse(maxTime);
			m_Item2TransitionTrack.Play();
			
			m_Item1TransitionTrack.Reset();
			m_Item1TransitionTrack = m_Item1TransitionTrack.Reverse(maxTime);
			m_Item1TransitionTrack.Play();
			
			m_AlphaTransitionTrack.Reset();
			m_AlphaTransitionTrack = m_AlphaTransitionTrack.Reverse(maxTime);
			m_AlphaTransitionTrack.Play();
			
			// Leaving DISPLAY blocks input; UpdateTransition moves to NONE once all reversed
			// tracks finish.
			m_TransitioningState = TransitionState.TRANSITIONING_OUT;
		}
		
		public void InitTransitionIn()
		{
			// Keyframe times are multiples of scaleTime truncated to int. Example: a speed scale
			// of 150 gives scaleTime 10 and inTime 50; the inner ring runs 0 to 50, the mid ring
			// holds to 20 and settles at 70, the outer holds to 40 and settles at 90.
			float scaleTime = Tweaks.GetMainMenuAnimationSpeedScale() / 15;
			float ringScale = 1.8f;

			float inTime = (int)(5 * scaleTime);
			
			// Inner
			m_RingInnerTransitionTrack = new KeyframeTrack(0.0f);
			m_RingInnerTransitionTrack.AddKeyframe(0, 			ringScale, InterpolationType.INTERP_SmoothOut);
			m_RingInnerTransitionTrack.AddKeyframe((int)(inTime), 		0, InterpolationType.INTERP_SmoothOut);
			m_RingInnerTransitionTrack.Play();
			
			// Mid
			m_RingMidTransitionTrack = new KeyframeTrack(0.0f);
			m_RingMidTransitionTrack.AddKeyframe(0, 				ringScale, 	InterpolationType.INTERP_SmoothOut);
			m_RingMidTransitionTrack.AddKeyframe((int)(2*scaleTime), 		ringScale, 	InterpolationType.INTERP_SmoothOut);
			m_RingMidTransitionTrack.AddKeyframe((int)(2*scaleTime + inTime),	0, 		InterpolationType.INTERP_SmoothOut);
			m_RingMidTransitionTrack.Play();
			
			// Outer
			m_RingOuterTransitionTrack = new KeyframeTrack(0.0f);
			m_RingOuterTransitionTrack.AddKeyframe(0, 				ringScale, 	InterpolationType.INTERP_SmoothOut);
			m_RingOuterTransitionTrack.AddKeyframe((int)(4*scaleTime),			ringScale, 	InterpolationType.INTERP_SmoothOut);
			m_RingOuterTransitionTrack.AddKeyframe((int)(4*scaleTime + inTime), 	0, 		InterpolationType.INTERP_SmoothOut);
			m_RingOuterTransitionTrack.Play();

			// Items start after the outer ring's hold: with scaleTime 10, slot 1 keeps its 1.0
			// offset until 40 and reaches 0 at 90, slot 0 runs 60 to 110 and slot -1 runs 80 to
			// 130.
			float offset = 4*scaleTime;
			float t = 0.0f;
			
			// Item3 (right)
			m_Item3TransitionTrack = new KeyframeTrack(0.0f);
			m_Item3TransitionTrack.AddKeyframe(0,				1.0f,	 	InterpolationType.INTERP_SmoothOut);
			m_Item3TransitionTrack.AddKeyframe((int)(t+offset),			1.0f, 		InterpolationType.INTERP_SmoothOut);
			m_Item3TransitionTrack.AddKeyframe((int)(t+inTime+offset), 	0.0f, 		InterpolationType.INTERP_SmoothOut);
			m_Item3TransitionTrack.Reset();
			m_Item3TransitionTrack.Play();
			
			// Item2 (top)
			m_Item2TransitionTrack = new KeyframeTrack(0.0f);
			m_Item2TransitionTrack.AddKeyframe(0,				1.0f, 		InterpolationType.INTERP_Linear	);
			m_Item2TransitionTrack.AddKeyframe((int)(t+offset+2*scaleTime),	1.0f, 		InterpolationType.INTERP_SmoothOut);
			m_Item2TransitionTrack.AddKeyframe((int)(t+inTime+offset+2*scaleTime),0.0f, 	InterpolationType.INTERP_SmoothOut);
			m_Item2TransitionTrack.Reset();
			m_Item2TransitionTrack.Play();
			
			// Item1 (left)
			m_Item1TransitionTrack = new KeyframeTrack(0.0f);
			m_Item1TransitionTrack.AddKeyframe(0,				1.0f, 		InterpolationType.INTERP_Linear	);
			m_Item1TransitionTrack.AddKeyframe((int)(t+offset+4*scaleTime),	1.0f, 		InterpolationType.INTERP_SmoothOut);
			m_Item1TransitionTrack.AddKeyframe((int)(t+inTime+offset+4*scaleTime),0.0f, 	InterpolationType.INTERP_SmoothOut);
			m_Item1TransitionTrack.Reset();
			m_Item1TransitionTrack.Play();

			// The fade holds at zero until 5 scaleTime and reaches full at 10 scaleTime, 50 to 100
			// in the example above.
			m_AlphaTransitionTrack = new KeyframeTrack(0.0f);
			m_AlphaTransitionTrack.AddKeyframe(0,				0.0f, 		InterpolationType.INTERP_Linear	);
			m_AlphaTransitionTrack.AddKeyframe((int)(5*scaleTime),				0.0f, 		InterpolationType.INTERP_Linear	);
			m_AlphaTransitionTrack.AddKeyframe((int)(10*scaleTime),	1.0f, 		InterpolationType.INTERP_Linear);
			m_AlphaTransitionTrack.Play();
			
			m_TransitioningState = TransitionState.TRANSITIONING_IN;
			
			// A zero-length Update applies the first keyframe values at once, so rings, fades and
			// glows show their starting poses before the next frame.
			Update(new cynovik.Timestep(0));
		}
		
		/// <summary>
		/// Advances all seven intro/outro tracks and pushes their values into the layout: ring
		/// tracks become line rotations and the fade track sets the alpha of the background, arrows
		/// and label.
		/// </summary>
		void UpdateTransition(cynovik.Timestep timestep)
		{
			m_RingInnerTransitionTrack.OnUpdate(timestep);
			m_RingMidTransitionTrack.OnUpdate(timestep);
			m_RingOuterTransitionTrack.OnUpdate(timestep);
			m_AlphaTransitionTrack.OnUpdate(timestep);
			
			m_Item1TransitionTrack.OnUpdate(timestep);
			m_Item2TransitionTrack.OnUpdate(timestep);
			m_Item3TransitionTrack.OnUpdate(timestep);

			bool isFinished = (m_Item1TransitionTrack.IsFinished() &&
							  m_Item2TransitionTrack.IsFinished() &&
							  m_Item3TransitionTrack.IsFinished() &&
							  m_RingInnerTransitionTrack.IsFinished() &&
							  m_RingMidTransitionTrack.IsFinished() &&
							  m_RingOuterTransitionTrack.IsFinished() &&
							  m_AlphaTransitionTrack.IsFinished());
							  
			// State changes only once every track has finished; in DISPLAY this method is no
			// longer called, so the last values stay applied.
			if(isFinished && m_TransitioningState == TransitionState.TRANSITIONING_IN)
			{
				m_TransitioningState = TransitionState.TRANSITIONING_DISPLAY;
			}
			else if(isFinished && m_TransitioningState == TransitionState.TRANSITIONING_OUT)
			{
				m_TransitioningState = TransitionState.TRANSITIONING_NONE;
			}
			
			m_RadialMenuLayout.SetEntityRotation("RADIAL_LINE1", m_RingOuterTransitionTrack.GetValue());
			m_RadialMenuLayout.SetEntityRotation("RADIAL_LINE2", m_RingMidTransitionTrack.GetValue());
			m_RadialMenuLayout.SetEntityRotation("RADIAL_LINE3", m_RingInnerTransitionTrack.GetValue());
			
			m_RadialMenuLayout.SetColoredEntityAlpha("RADIAL_BG", 
							(byte)(255 * m_AlphaTransitionTrack.GetValue()));
			m_RadialMenuLayout.SetColoredEntityAlpha("ARROW_DOWN", 
							(byte)(255 * m_AlphaTransitionTrack.GetValue()));
			m_RadialMenuLayout.SetColoredEntityAlpha("ARROW_UP", 
							(byte)(255 * m_AlphaTransitionTrack.GetValue()));
			m_RadialMenuLayout.SetColoredEntityAlpha("STRING_BTN_RADIAL",
							(byte)(255 * m_AlphaTransitionTrack.GetValue()));
		}
	
		/// <summary>
		/// Selection keyframes, added once by each constructor: icon alpha flashes twice within
		/// 200, scale and color rise by 80 and return by 480, and the border ring grows to double
		/// size while fading from 0.5 to nothing over 480.
		/// </summary>
		void InitAnimations()
		{
			m_ScaleTrack.AddKeyframe(0, 1.0f, InterpolationType.INTERP_Linear	);
			m_ScaleTrack.AddKeyframe(80, 1.1f, InterpolationType.INTERP_Linear	);
			m_ScaleTrack.AddKeyframe(400, 1.1f, InterpolationType.INTERP_Linear	);
			m_ScaleTrack.AddKeyframe(480, 1.0f, InterpolationType.INTERP_Linear	);
			
			m_AlphaTrack.AddKeyframe(0,   1.0f,		InterpolationType.INTERP_Linear	);
			m_AlphaTrack.AddKeyframe(50,  0.0f,		InterpolationType.INTERP_Linear	);
			m_AlphaTrack.AddKeyframe(100, 1.0f,		InterpolationType.INTERP_Linear	);
			m_AlphaTrack.AddKeyframe(150, 0.0f,		InterpolationType.INTERP_Linear	);
			m_AlphaTrack.AddKeyframe(200, 1.0f,		InterpolationType.INTERP_Linear	);
			
			// Non-reversed
			m_ColorTrack.AddKeyframe(0, 0.0f, InterpolationType.INTERP_Linear	);
			m_ColorTrack.AddKeyframe(80, 1.0f, InterpolationType.INTERP_Linear	);
			m_ColorTrack.AddKeyframe(400, 1.0f, InterpolationType.INTERP_Linear	);
			m_ColorTrack.AddKeyframe(480, 0.0f, InterpolationType.INTERP_Linear	);
			
			m_RingAlphaTrack.AddKeyframe(0, 0.5f, InterpolationType.INTERP_Linear	);
			m_RingAlphaTrack.AddKeyframe(80, 0.5f, InterpolationType.INTERP_Linear	);
			m_RingAlphaTrack.AddKeyframe(480, 0.0f, InterpolationType.INTERP_SmoothIn );
			
			m_RingScaleTrack.AddKeyframe(0, 1.0f, InterpolationType.INTERP_Linear	);
			m_RingScaleTrack.AddKeyframe(480, 2.0f, InterpolationType.INTERP_SmoothOut  );
		}
		
		/// <summary>
		/// One pulse per second: sin(2π·m_Time) mapped from -1..1 to 0..255, giving 127 at m_Time 0
		/// and 255 at 0.25 s.
		/// </summary>
		public byte GetGlowAlpha()
		{
			return (byte)(0xff * (Math.Sin(m_Time * (float)Math.PI * 2) * 0.5 + 0.5));
		}
		
		public bool IsButtonSelectAnimationPlaying()
		{
			return m_PlayingSelectedAnimation;
		}

		/// <summary>
		/// Turns a screen point into a rect-relative pivot, px = (point.x - rect.MinX) / width; a
		/// rect starting at x 100, 200 wide, with point x 300 gives px 1.0, and points outside the
		/// rect give values beyond 0..1. Empty rects are skipped so nothing divides by zero.
		/// </summary>
		void SetEntityRotationPivot(Entity entity, Vector2 screenCoord, float x, float y, float w, float h)
		{
			FloatRectangle rect = entity.GetRect(x, y, w, h);
			
			if(rect.Width <= 0 || rect.Height <= 0)
				return;
			
			// How much we have to shift the screenspace positions to make them fit into widget space.
			float diffX = rect.MinX() - screenCoord.mX;
			float diffY = rect.MinY() - screenCoord.mY;

			float px = -diffX / rect.Width;
			float py = -diffY / rect.Height;
			
			entity.SetRelativeRotationPivot(px, py);
		}

		/// <summary>
		/// Draws one item centered at (x, y) as fill, border and icon in that order, using the
		/// unscaled background size for each part plus the scale set on each region; alpha is
		/// clamped to 0..1 before becoming a byte.
		/// </summary>
		void DrawItem(cynovik.SpriteGraphics sg, int idx, float x, float y, float scale, float alpha)
		{
			float w = m_ItemBackground.GetWidth();
			float h = m_ItemBackground.GetHeight();
			
			byte a = (byte)(0xff * Math.Min(Math.Max(0.0f, alpha), 1.0f));
			byte r = m_IconColor.GetRed();
			byte g = m_IconColor.GetGreen();
			byte b = m_IconColor.GetBlue();
			
			byte br = 0;
			byte bg = 0;
			byte bb = 0;
			
			byte glowAlpha = GetGlowAlpha();
			
			// The active item gets either the selection effects or, when idle and enabled, the
			// pulsing glow ring drawn beneath it.
			if(idx == m_ActiveMenuItemIndex)
			{
				if(m_PlayingSelectedAnimation)
				{
					// f blends the fill from black toward the icon color and the icon from its
					// color toward white; an expanding, fading copy of the border is drawn first,
					// and its scale is overwritten below before the normal border draw.
					a = (byte)(a * m_AlphaTrack.GetValue());
					scale = scale * m_ScaleTrack.GetValue();
					float f = m_ColorTrack.GetValue();

					br = MathUtilities.Lerp(f, br, m_IconColor.GetRed());
					bg = MathUtilities.Lerp(f, bg, m_IconColor.GetGreen());
					bb = MathUtilities.Lerp(f, bb, m_IconColor.GetBlue());
					
					r = MathUtilities.Lerp(f, r, 0xff);
					g = MathUtilities.Lerp(f, g, 0xff);
					b = MathUtilities.Lerp(f, b, 0xff);
					m_ItemBorder.SetScaleX(scale * m_RingScaleTrack.GetValue());
					m_ItemBorder.SetScaleY(scale * m_RingScaleTrack.GetValue());
					m_ItemBorder.SetAlpha(   (byte)(0xff * m_RingAlphaTrack.GetValue())   );
					m_ItemBorder.Draw(sg, m_TexturePack, x - w/2, y - h/2, w, h, 0xff);
				}
				else
				{
					if( m_Items[m_ActiveMenuItemIndex].GetEnabled() )
					{
						m_Ring.SetScaleX(scale);
						m_Ring.SetScaleY(scale);
						m_Ring.SetAlpha(glowAlpha);
						m_Ring.Draw(sg, m_TexturePack, x - w/2, y - h/2, w, h, 0xff);
					}
				}
				
			}
			
			// Draw background fill
			m_ItemBackground.SetScaleX(scale);
			m_ItemBackground.SetScaleY(scale);
			m_ItemBackground.SetAlpha(a);
			
			// Set button color by button state
			if(idx != m_ActiveMenuItemIndex
			|| m_PlayingSelectedAnimation)
			{
				// Recolor the icon to the original UI color for inactive buttons
				m_Items[idx].GetIcon().SetRGB(r, g, b);
				// Inactive items and the selection animation take the computed colors; only an
				// idle active item in the DOWN state shows a white icon on an icon-colored fill.
				// Since the fill color is set here on every draw, it overrides what
				// ButtonFillVisible stored.
				m_ItemBackground.SetRGB(br, bg, bb);
			}
			else if (       m_ButtonState == ButtonState.BUTTONSTATE_DOWN)
			{
				m_Items[idx].GetIcon().SetColor(Color.WHITE);
				m_ItemBackground.SetColor(m_IconColor);
			}
			else
			{
				m_Items[idx].GetIcon().SetRGB(r, g, b);
				m_ItemBackground.SetRGB(br, bg, bb);
			}

			m_ItemBackground.Draw(sg, m_TexturePack, x - w/2, y - h/2, w, h, 0xff);

			// Draw border
			m_ItemBorder.SetScaleX(scale);
			m_ItemBorder.SetScaleY(scale);
			m_ItemBorder.SetAlpha(a);
			m_ItemBorder.Draw(sg, m_TexturePack, x - w/2, y - h/2, w, h, 0xff);

			// Draw icon
			m_Items[idx].GetIcon().SetScaleX(scale);
			m_Items[idx].GetIcon().SetScaleY(scale);
			m_Items[idx].GetIcon().SetAlpha(a);
			m_Items[idx].GetIcon().Draw(sg, m_TexturePack, x - w/2, y - h/2, w, h, 0xff);
		}
		
		/// <summary>
		/// Shows the active label only when no spin is running (offset exactly zero). Disabled
		/// items get dark gray; on the main menu enabled items get the label's layout color,
		/// captured on first use while m_DefaultColor still holds RED.
		/// </summary>
		void DrawActiveItemText(float transitionAngleOffset)
		{
			if(transitionAngleOffset == 0.0f)
			{
				if(!m_Items[m_ActiveMenuItemIndex].GetEnabled())
				{
					m_RadialMenuLayout.SetColoredEntityColor("STRING_BTN_RADIAL", Color.DARK_GRAY);
				}
				else if(m_IsForMainMenu)
				{
					if(m_DefaultColor == Color.RED)
					{
						m_DefaultColor = m_RadialMenuLayout.GetColoredEntity("STRING_BTN_RADIAL").GetColor();
						m_DefaultColor.SetAlpha(255);
					}
					m_RadialMenuLayout.SetColoredEntityColor("STRING_BTN_RADIAL", m_DefaultColor);
				}
				
				
				m_RadialMenuLayout.SetEntityVisible("STRING_BTN_RADIAL", true);
				
				m_RadialMenuLayout.SetMutableText("STRING_BTN_RADIAL", TextManager.GetInstance().GetString(m_Items[m_ActiveMenuItemIndex].GetStringID()));
				
				// If the label's first vertex has Y below -70, that vertex moves by 8 along X and
				// 4 along Y; sx holds the Y value and sy the X value.
				Entity e = m_RadialMenuLayout.GetEntity("STRING_BTN_RADIAL");
				System.Collections.Generic.List<cynovik.layout.Vertex> vertices = e.GetVertices();
				float sx = vertices[0].GetY();
				if(sx < -70)
				{
					float sy = vertices[0].GetX();
					vertices[0].SetXY(sy + 8.0f, sx + 4.0f);
				}
			}
			else
			{
				m_RadialMenuLayout.SetEntityVisible("STRING_BTN_RADIAL", false);
			}
		}
		
		/// <summary>
		/// RED marks the label color as not yet captured in DrawActiveItemText.
		/// </summary>
		Color m_DefaultColor = Color.RED;
		
		/// <summary>
		/// Ignored while already playing, and an empty sound id plays no sound; input stays blocked
		/// until Update sees the tracks finish.
		/// </summary>
		void PlaySelectedAnimation()
		{
			if(!m_PlayingSelectedAnimation)
			{
				m_PlayingSelectedAnimation = true;
				m_ScaleTrack.Play();
				m_AlphaTrack.Play();
				m_ColorTrack.Play();
				m_RingAlphaTrack.Play();
				m_RingScaleTrack.Play();

				if(m_Items[m_ActiveMenuItemIndex].GetSoundID().Length > 0)
				{
					new sydaro.sound.Sound(m_Items[m_ActiveMenuItemIndex].GetSoundID(), new btVector3(), true);
				}
			}
		}
		
		/// <summary>
		/// Non-negative remainder for item indices: Mod(-1, 5) is 4 and Mod(7, 5) is 2, while a
		/// non-positive y returns 0, so an empty list yields index 0. Negative x is raised by
		/// adding y once per loop pass.
		/// </summary>
		int Mod(int x, int y)
		{
			if(y <= 0)
				return 0;
			
			while(x < 0) { x += y; }
			return x % y;
		}
		
		/// <summary>
		/// One spin at a time: a request during a running spin is dropped, not queued. Otherwise
		/// the timer restarts, the direction is stored for Draw and Update, and the radial sound
		/// plays.
		/// </summary>
		void StartTransition(TransitionDirection dir)
		{
			if(m_TransitionTimer < TRANSITION_TIME)
			{
				return; // Ignore inputs while in transition.
			}
			
			m_TransitionTimer = 0.0f;
			m_TransitionDirection = dir;
			new sydaro.sound.Sound(sydaro.sound.SoundLoader.GetUISoundRadial(), new btVector3(), true);
		}

		/// <summary>
		/// Press feedback for the active item; COUNT is never set as a state.
		/// </summary>
		enum ButtonState
		{
			BUTTONSTATE_NONE,
			BUTTONSTATE_DOWN,
			BUTTONSTATE_DRAGGED,
			BUTTONSTATE_RELEASED,
			BUTTONSTATE_CANCELLED,
			BUTTONSTATE_COUNT
		};
		
		ButtonState m_ButtonState = ButtonState.BUTTONSTATE_NONE;
		/// <summary>
		/// Only DOWN shows the colored fill; every other state turns the fill black. The state is
		/// stored after the fill change and read by OnEvent and DrawItem.
		/// </summary>
		void TransitionButtonState(ButtonState newButtonState)
		{
			switch(newButtonState)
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
				ButtonFillVisible(false);
				break;
			case ButtonState.BUTTONSTATE_CANCELLED:
				ButtonFillVisible(false);
				break;
			}
			
			m_ButtonState = newButtonState;
		}
		
		/// <summary>
		/// The background region is shared by every item, so this color lasts only until DrawItem
		/// sets it again.
		/// </summary>
		void ButtonFillVisible(bool visible)
		{
			Color c = Color.BLACK;
			if(visible)
			{
				c = m_IconColor;
			}
			
			m_ItemBackground.SetColor(c);
		}
		
		// Selection stuffs
		KeyframeTrack m_AlphaTrack;
		/// <summary>
		/// Selection tracks, created in the constructors and filled by InitAnimations.
		/// </summary>
		KeyframeTrack m_ScaleTrack;
		KeyframeTrack m_ColorTrack;

		KeyframeTrack m_RingScaleTrack;
		KeyframeTrack m_RingAlphaTrack;
		
		// Intro-transition stuffs
		KeyframeTrack m_RingInnerTransitionTrack;
		/// <summary>
		/// Intro and outro tracks, created by InitTransitionIn and reversed by InitTransitionOut;
		/// Item1, Item2 and Item3 offset slots -1, 0 and 1.
		/// </summary>
		KeyframeTrack m_RingMidTransitionTrack;
		KeyframeTrack m_RingOuterTransitionTrack;
		KeyframeTrack m_Item1TransitionTrack;
		KeyframeTrack m_Item2TransitionTrack;
		KeyframeTrack m_Item3TransitionTrack;
		KeyframeTrack m_AlphaTransitionTrack;
	}
}
