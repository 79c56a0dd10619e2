/*
 * Turns raw pointer presses, moves, releases and cancels into directional swipe events for
 * registered listeners, tracking up to five pointers at once. OnEvent routes each pointer event to
 * a handler. A press opens an undetermined track. A move measures the drag from the track's start
 * point and adopts the first registered direction whose thresholds it meets, posting a started
 * event. A release or cancel posts the matching finished event and closes the track. OnUpdate ages
 * each open track and moves its start point up to the current point whenever the track outlives
 * the timeout.
 */
using System;
using System.Collections.Generic;
using cynovik;
using cynovik.app;
using sydaro.ui;

namespace sydaro.layers
{
	public class SwipeInputLayer : cynovik.SpriteGraphicsLayer
	{
		/// <summary>
		/// Pointer indices at or above this are ignored by the press, move and release handlers.
		/// </summary>
		public const int MAX_POINTERS = 5;
		
		public enum SwipeType
		{
			SWIPE_TRACK_LEFT	= 0,
			SWIPE_TRACK_RIGHT,
			SWIPE_TRACK_UP,
			SWIPE_TRACK_DOWN,
			/// <summary>
			/// SWIPE_TRACK_COUNT sizes the parameter array, so only the four directions before it
			/// have parameters. NONE and UNDETERMINED are track states and are not used as an
			/// index.
			/// </summary>
			SWIPE_TRACK_COUNT,
			SWIPE_TRACK_NONE,
			SWIPE_TRACK_UNDETERMINED,
		};
		
		public struct SwipeTypeParameters
		{
			public const byte REGISTER_TYPE_NONE 	= 0;
			/// <summary>
			/// START and END choose which events a direction posts. A direction whose flags are
			/// nonzero but lack START is still matched by CalcSwipeType, which then leaves the
			/// track undetermined. ALL is START | END = 6 and leaves this bit out.
			/// </summary>
			public const byte REGISTER_TYPE_SUPRESS = 1 << 0;
			public const byte REGISTER_TYPE_START 	= 1 << 1;
			public const byte REGISTER_TYPE_END 	= 1 << 2;
			public const byte REGISTER_TYPE_ALL 	= ((1 << 1) | (1 << 2));
			
			public byte	registerType;
			/// <summary>
			/// Distance the drag must cover along the direction, in the same units as the pointer
			/// coordinates.
			/// </summary>
			public int	minDistance;
			/// <summary>
			/// Largest sideways drift allowed on either side.
			/// </summary>
			public int	tolerance;
		};

		public SwipeInputLayer() : base()
		{
			OnPointerPressDelegate = new cynovik.EventDispatch.DispathEventToTypeCallback(OnPointerPress);
			OnPointerMoveDelegate = new cynovik.EventDispatch.DispathEventToTypeCallback(OnPointerMove);
			OnPointerReleaseDelegate = new cynovik.EventDispatch.DispathEventToTypeCallback(OnPointerRelease);
			OnPointerCancelDelegate = new cynovik.EventDispatch.DispathEventToTypeCallback(OnPointerCancel);
			
			m_TimeoutSecs = 0.0f;
			m_EventListeners = new List<IEventListener>();
			
			m_PointerArray = new PointerTrack[MAX_POINTERS];
			for (int i = 0; i < MAX_POINTERS; i++)
			{
				m_PointerArray[i] = new PointerTrack();
			}
			
			for (int i = 0; i != MAX_POINTERS; i++)
			{
				m_PointerArray[i].trackType = SwipeType.SWIPE_TRACK_NONE;
			}
			// Every direction is marked unregistered, so none can match until SetRegisterSwipe is
			// called.
			for (int i = 0; i != (int) SwipeType.SWIPE_TRACK_COUNT; i++)
			{
				m_SwipeTypeArray[i].registerType = SwipeTypeParameters.REGISTER_TYPE_NONE;
			}
		}
		
		public void SetSwipeTimeout(float timeoutSecs)
		{
			// Compared against each track's age in OnUpdate. At the default of 0, any positive
			// step moves the start point on every update.
			m_TimeoutSecs = timeoutSecs;
		}
		
		public void SetRegisterSwipe(SwipeType swipeType, byte registerType, int minDistance, int tolerance)
		{
			m_SwipeTypeArray[(int)swipeType].registerType	= registerType;
			m_SwipeTypeArray[(int)swipeType].minDistance	= minDistance;
			m_SwipeTypeArray[(int)swipeType].tolerance		= tolerance;
		}
		
		//----------------------------------------
		
		public void AddEventListener(IEventListener eventListener)
		{
			m_EventListeners.Contains(eventListener);
			m_EventListeners.Add(eventListener);
		}
		
		//----------------------------------------
		
		public void Reset()
		{
			// Each track is pushed through OnPointerRelease at its last point, so directional
			// tracks post finished events where END is registered and then close. NONE tracks pass
			// through there unchanged.
			for (int i = 0; i < MAX_POINTERS; i++)
			{
				PointerTrack pointerTrack = m_PointerArray[i];
				if (pointerTrack.trackType != SwipeType.SWIPE_TRACK_UNDETERMINED)
				{
					Event ev = new PointerReleaseEvent(pointerTrack.lastPoint.x, pointerTrack.lastPoint.y, i);
					OnPointerRelease(ev);
				}
			}
		}

		//----------------------------------------

		public override void OnDraw(SpriteGraphics sg)
		{
		}

		public override bool OnUpdate(Timestep timestep)
		{
			for (int i = 0; i != MAX_POINTERS; i++)
			{
				PointerTrack pointerTrack = m_PointerArray[i];
				if (pointerTrack.trackType != SwipeType.SWIPE_TRACK_NONE)
				{
					// Undetermined and directional tracks both age; closed tracks do not.
					pointerTrack.timeSecs += timestep.GetSeconds();
					
					// timeout track?
					if (m_TimeoutSecs < pointerTrack.timeSecs)
					{
						// Moving the start point means a slow drag must cover the minimum distance
						// within one timeout window, counted from the last time the start point
						// was moved.
						pointerTrack.timeSecs = 0.0f;
						pointerTrack.startPoint = pointerTrack.lastPoint;
					}
				}
			}
			
			return false;
		}
		
		private SwipeType CalcSwipeType(int diffX, int diffY)
		{
			// Checks run left, right, up, down, and the first match wins. Each call passes the
			// drag along the direction and the sideways drift, and up uses -diffY, so up is a move
			// toward smaller y. Example: diffX = -60 and diffY = 10, with left registered at
			// minDistance 50 and tolerance 20, give 60 >= 50 and |10| <= 20, so LEFT.
			if (CheckValidType(ref m_SwipeTypeArray[(int)SwipeType.SWIPE_TRACK_LEFT],	-diffX, diffY))		return SwipeType.SWIPE_TRACK_LEFT;
			if (CheckValidType(ref m_SwipeTypeArray[(int)SwipeType.SWIPE_TRACK_RIGHT],	 diffX, diffY))		return SwipeType.SWIPE_TRACK_RIGHT;
			if (CheckValidType(ref m_SwipeTypeArray[(int)SwipeType.SWIPE_TRACK_UP],		-diffY, diffX))		return SwipeType.SWIPE_TRACK_UP;
			if (CheckValidType(ref m_SwipeTypeArray[(int)SwipeType.SWIPE_TRACK_DOWN],	 diffY, diffX))		return SwipeType.SWIPE_TRACK_DOWN;
			
			return SwipeType.SWIPE_TRACK_UNDETERMINED;
		}
		
		private bool CheckValidType(ref SwipeTypeParameters parameters, int swipeDistance, int lateralDisplacement)
		{
			// The tolerance band is inclusive at both ends, and a negative tolerance leaves it
			// empty.
			return (parameters.registerType != SwipeTypeParameters.REGISTER_TYPE_NONE) && (parameters.minDistance <= swipeDistance) && (-parameters.tolerance <= lateralDisplacement) && (lateralDisplacement <= parameters.tolerance);
		}
		
		//----------------------------------------

		public override bool OnEvent(Event event_)
		{
			EventDispatch ed = new EventDispatch(event_);
			ed.Dispatch<SwipeInputLayer>(this, this.OnPointerPressDelegate, Event.CoreEventType.POINTER_PRESS);
			ed.Dispatch<SwipeInputLayer>(this, this.OnPointerMoveDelegate, Event.CoreEventType.POINTER_MOVE);
			ed.Dispatch<SwipeInputLayer>(this, this.OnPointerReleaseDelegate, Event.CoreEventType.POINTER_RELEASE);
			ed.Dispatch<SwipeInputLayer>(this, this.OnPointerCancelDelegate, Event.CoreEventType.POINTER_CANCEL);
			
			return false;
		}
		
		private void PostEvent(Event event_)
		{
			// Listeners are called in the order they were added.
			foreach (IEventListener listener in m_EventListeners)
			{
				listener.OnEvent(event_);
			}
		}

		private bool OnPointerPress(Event ev)
		{
			PointerPressEvent ppEv = ev as PointerPressEvent;
			int pointer = ppEv.GetPointer();
			
			if (pointer < MAX_POINTERS)
			{
				PointerTrack pointerTrack	= m_PointerArray[pointer];
				
				// A new press always reopens the track, even if the same index already had an open
				// one.
				pointerTrack.trackType		= SwipeType.SWIPE_TRACK_UNDETERMINED;
				pointerTrack.startPoint.Set(ppEv.GetX(), ppEv.GetY());
				pointerTrack.lastPoint.Set(ppEv.GetX(), ppEv.GetY());
				pointerTrack.timeSecs		= 0.0f;
			}

			return false;
		}

		private bool OnPointerMove(Event ev)
		{
			PointerMoveEvent pmEv = ev as PointerMoveEvent;
			int pointer = pmEv.GetPointer();
			
			if (pointer < MAX_POINTERS)
			{
				PointerTrack pointerTrack	= m_PointerArray[pointer];
				
				pointerTrack.lastPoint.Set(pmEv.GetX(), pmEv.GetY());
				
				// Distance is measured from the start point, which OnUpdate may have moved
				// forward, so it is not necessarily the press position.
				SwipeType swipeType = CalcSwipeType(pointerTrack.lastPoint.x - pointerTrack.startPoint.x, pointerTrack.lastPoint.y - pointerTrack.startPoint.y);
				if (swipeType != SwipeType.SWIPE_TRACK_UNDETERMINED)
				{
					// Only an undetermined track can be adopted, so each press posts at most one
					// started event. A direction without the START bit leaves the track
					// undetermined and so never reaches a finished event either, because only this
					// branch sets a direction.
					if ((pointerTrack.trackType == SwipeType.SWIPE_TRACK_UNDETERMINED) && ((m_SwipeTypeArray[(int)swipeType].registerType & SwipeTypeParameters.REGISTER_TYPE_START) == SwipeTypeParameters.REGISTER_TYPE_START))
					{
						switch (swipeType)
						{
						case SwipeType.SWIPE_TRACK_LEFT:	PostEvent(new SwipeLeftStartedEvent(pmEv.GetPointer(), pmEv.GetX(), pmEv.GetY()));	break;
						case SwipeType.SWIPE_TRACK_RIGHT:	PostEvent(new SwipeRightStartedEvent(pmEv.GetPointer(), pmEv.GetX(), pmEv.GetY()));	break;
						case SwipeType.SWIPE_TRACK_UP:		PostEvent(new SwipeUpStartedEvent(pmEv.GetPointer(), pmEv.GetX(), pmEv.GetY()));	break;
						case SwipeType.SWIPE_TRACK_DOWN:	PostEvent(new SwipeDownStartedEvent(pmEv.GetPointer(), pmEv.GetX(), pmEv.GetY()));	break;
						}
						
						pointerTrack.trackType	= swipeType;
						// The start point moves to the adoption point and the age restarts, so
						// later timeouts count from here.
						pointerTrack.startPoint	= pointerTrack.lastPoint;
						pointerTrack.timeSecs	= 0.0f;
					}
				}
			}

			return false;
		}

		private bool OnPointerRelease(Event ev)
		{
			PointerReleaseEvent prEv = ev as PointerReleaseEvent;
			int pointer = prEv.GetPointer();
			
			if (pointer < MAX_POINTERS)
			{
				PointerTrack pointerTrack	= m_PointerArray[pointer];
				if ((pointerTrack.trackType != SwipeType.SWIPE_TRACK_UNDETERMINED) && (pointerTrack.trackType != SwipeType.SWIPE_TRACK_NONE))
				{
					// trackType is a direction at this point, so it is a valid index into the
					// four-entry array.
					if ((m_SwipeTypeArray[(int)pointerTrack.trackType].registerType & SwipeTypeParameters.REGISTER_TYPE_END) == SwipeTypeParameters.REGISTER_TYPE_END)
					{
						switch (pointerTrack.trackType)
						{
						case SwipeType.SWIPE_TRACK_LEFT:	PostEvent(new SwipeLeftFinishedEvent(prEv.GetPointer(), prEv.GetX(), prEv.GetY()));		break;
						case SwipeType.SWIPE_TRACK_RIGHT:	PostEvent(new SwipeRightFinishedEvent(prEv.GetPointer(), prEv.GetX(), prEv.GetY()));	break;
						case SwipeType.SWIPE_TRACK_UP:		PostEvent(new SwipeUpFinishedEvent(prEv.GetPointer(), prEv.GetX(), prEv.GetY()));		break;
						case SwipeType.SWIPE_TRACK_DOWN:	PostEvent(new SwipeDownFinishedEvent(prEv.GetPointer(), prEv.GetX(), prEv.GetY()));	break;
						}
					}
					
					// The track closes whether or not a finished event was posted. An undetermined
					// track is left as it is and is reopened by the next press.
					pointerTrack.trackType = SwipeType.SWIPE_TRACK_NONE;
				}
			}

			return false;
		}
		
		private bool OnPointerCancel(Event ev)
		{
			PointerCancelEvent pcEV = ev as PointerCancelEvent;
			// A cancel is treated as a release at the cancel position, so it also posts the
			// finished event.
			Event releaseEV = new PointerReleaseEvent(pcEV.GetX(), pcEV.GetY(), pcEV.GetPointer());
			OnPointerRelease(releaseEV);
			return false;
		}
		
		//----------------------------------------

		public class PointerTrack
		{
			/// <summary>
			/// NONE when closed, UNDETERMINED between press and adoption, and otherwise the adopted
			/// direction.
			/// </summary>
			public SwipeType		trackType;
			public ScreenPoint		startPoint;
			public ScreenPoint		lastPoint;
			public float			timeSecs;
		};
		
		//----------------------------------------

		private float								m_TimeoutSecs;
		private List<IEventListener>				m_EventListeners;
		private PointerTrack[]						m_PointerArray;
		private SwipeTypeParameters[]				m_SwipeTypeArray = new SwipeTypeParameters[(int) SwipeType.SWIPE_TRACK_COUNT];
		
		/// <summary>
		/// Created once in the constructor and reused for every dispatch.
		/// </summary>
		private cynovik.EventDispatch.DispathEventToTypeCallback 	OnPointerPressDelegate;
		private cynovik.EventDispatch.DispathEventToTypeCallback 	OnPointerMoveDelegate;
		private cynovik.EventDispatch.DispathEventToTypeCallback 	OnPointerReleaseDelegate;
		private cynovik.EventDispatch.DispathEventToTypeCallback 	OnPointerCancelDelegate;
	}
}
