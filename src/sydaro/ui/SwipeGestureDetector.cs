/*
 * Turns pointer press, move and release events into swipe events, tracking each pointer index
 * separately in a fixed array. A press anchors a start point. A move farther than the tweakable X
 * or Y threshold from that anchor posts a Started event in that direction and re-anchors there; a
 * later move back past the threshold posts the opposite Started event and marks the swipe
 * reversed. Release posts a Finished event only for a swipe that was made and not reversed.
 * OnUpdate re-anchors aging tracks, so only movement that crosses the threshold within the time
 * limit counts.
 */
namespace sydaro.ui
{
    /// <summary>
    /// Detects swipes and fires appropriate swipe events.
    /// </summary>
    public class SwipeGestureDetector
    {
        /// <summary>
        /// Sizes the track array at construction and bounds every index check and loop; pointer
        /// indices at or above it are ignored.
        /// </summary>
        public static int MAX_POINTERS = 11;

        /// <summary>
        /// X changes map to left and right; an increase in y is reported as down and a decrease as
        /// up.
        /// </summary>
        private enum SwipeType
        {
            SWIPE_NONE = 0,
            SWIPE_LEFT,
            SWIPE_RIGHT,
            SWIPE_UP,
            SWIPE_DOWN
        };

        /// <summary>
        /// RELEASED means no finger, NO_SWIPE means pressed with no threshold crossed yet,
        /// SWIPE_MADE means a direction was reported, and SWIPE_REVERSED means movement came back
        /// past the threshold, which suppresses the Finished event on release.
        /// </summary>
        private enum PointerTrackState
        {
            TRACK_RELEASED = 0,
            TRACK_NO_SWIPE,
            TRACK_SWIPE_MADE,
            TRACK_SWIPE_REVERSED
        };

        /// <summary>
        /// Receiver for the Started and Finished swipe events.
        /// </summary>
        public delegate void SwipeEventCallback( cynovik.Event event_ );

        /// <summary>
        /// Per-pointer state; swipeStartPoint is the anchor that distances are measured from, which
        /// is not always where the finger went down.
        /// </summary>
        private class PointerTrack
        {
            public PointerTrack()
            {
                swipeStartPoint = default( ScreenPoint );
                currentPoint = default( ScreenPoint );
                trackState = PointerTrackState.TRACK_RELEASED;
                detectingTime = 0.0f;
                currentSwipe = SwipeType.SWIPE_NONE;
            }

            public ScreenPoint swipeStartPoint;
            public ScreenPoint currentPoint;
            public PointerTrackState trackState;
            /// <summary>
            /// Seconds since the anchor was last set, accumulated by OnUpdate.
            /// </summary>
            public float detectingTime;
            public SwipeType currentSwipe;
        }

        /// <summary>
        /// Indexed directly by pointer index.
        /// </summary>
        private PointerTrack[] m_PointerArray;

        /// <summary>
        /// For real time purposes, it's better to use real time seconds, not simulation steps
        /// </summary>
        private float m_DetectionTimeLimit;

        private SwipeEventCallback m_PostEventCallback;

        /// <summary>
        /// Every slot gets a fresh track, so all start released.
        /// </summary>
        public SwipeGestureDetector( float detectionTimeLimit ) // in real time seconds
        {
            m_DetectionTimeLimit = detectionTimeLimit;
            m_PointerArray = new PointerTrack[ MAX_POINTERS ];
            for ( int I = 0; I < MAX_POINTERS; ++I )
            {
                m_PointerArray[ I ] = new PointerTrack();
            }
        }

        /// <summary>
        /// Listens to player's interaction events in order to check for swipe gestures
        /// </summary>
        /// <param name="event_">Single player touch event</param>
        public void OnEvent( cynovik.Event event_ )
        {
            // The event is tested as a press, then a move, then a release; any other type is
            // ignored.
            cynovik.PointerPressEvent pressEvent = event_ as cynovik.PointerPressEvent;
            if ( pressEvent != null )
            {
                int index = pressEvent.GetPointer();
                if ( index < MAX_POINTERS )
                {
                    PointerTrack touchTrack = m_PointerArray[ index ];
                    // A press resets every field of the track, discarding state left from an
                    // earlier touch on the same pointer.
                    touchTrack.swipeStartPoint.Set( pressEvent.GetX(), pressEvent.GetY() );
                    touchTrack.currentPoint = touchTrack.swipeStartPoint;
                    touchTrack.trackState = PointerTrackState.TRACK_NO_SWIPE;
                    touchTrack.detectingTime = 0;
                    touchTrack.currentSwipe = SwipeType.SWIPE_NONE;
                }
            }
            else
            {
                cynovik.PointerMoveEvent moveEvent = event_ as cynovik.PointerMoveEvent;
                if ( moveEvent != null )
                {
                    int index = moveEvent.GetPointer();
                    if ( index < MAX_POINTERS )
                    {
                        PointerTrack touchTrack = m_PointerArray[ index ];
                        // The current point is updated in every state; in the released and
                        // reversed states nothing else happens.
                        touchTrack.currentPoint.Set( moveEvent.GetX(), moveEvent.GetY() );

                        switch ( touchTrack.trackState )
                        {
                        case PointerTrackState.TRACK_NO_SWIPE:
                            // Horizontal checks come before vertical ones, so a diagonal move past
                            // both thresholds counts as horizontal. With both thresholds at 40 and
                            // the anchor at (100, 100), a move to (150, 160) posts right, not
                            // down.
                            if ( touchTrack.currentPoint.x - touchTrack.swipeStartPoint.x > sydaro.debug.Tweaks.GetXSwipeThreshold() ) {
                                PostEvent( new SwipeRightStartedEvent( index, moveEvent.GetX(), moveEvent.GetY() ) );
                                // Re-anchoring here makes the later reversal check measure from
                                // the point where the swipe was recognised.
                                touchTrack.swipeStartPoint = touchTrack.currentPoint;   //update the starting point
                                touchTrack.trackState = PointerTrackState.TRACK_SWIPE_MADE;
                                touchTrack.currentSwipe = SwipeType.SWIPE_RIGHT;
                                touchTrack.detectingTime = 0.0f;                        //since we have just changed starting point
                            } else if ( touchTrack.currentPoint.x - touchTrack.swipeStartPoint.x < -sydaro.debug.Tweaks.GetXSwipeThreshold() ) {
                                PostEvent( new SwipeLeftStartedEvent( index, moveEvent.GetX(), moveEvent.GetY() ) );
                                touchTrack.swipeStartPoint = touchTrack.currentPoint;           //update the starting point
                                touchTrack.trackState = PointerTrackState.TRACK_SWIPE_MADE;
                                touchTrack.currentSwipe = SwipeType.SWIPE_LEFT;
                                touchTrack.detectingTime = 0.0f;                                //since we have just changed starting point
                            } else if ( touchTrack.currentPoint.y - touchTrack.swipeStartPoint.y > sydaro.debug.Tweaks.GetYSwipeThreshold() ) {
                                PostEvent( new SwipeDownStartedEvent( index, moveEvent.GetX(), moveEvent.GetY() ) );
                                touchTrack.swipeStartPoint = touchTrack.currentPoint;                                    //update the starting point
                                touchTrack.trackState = PointerTrackState.TRACK_SWIPE_MADE;
                                touchTrack.currentSwipe = SwipeType.SWIPE_DOWN;
                                touchTrack.detectingTime = 0.0f;                                //since we have just changed starting point
                            } else if ( touchTrack.currentPoint.y - touchTrack.swipeStartPoint.y < -sydaro.debug.Tweaks.GetYSwipeThreshold() ) {
                                PostEvent( new SwipeUpStartedEvent( index, moveEvent.GetX(), moveEvent.GetY() ) );
                                touchTrack.swipeStartPoint = touchTrack.currentPoint;           //update the starting point
                                touchTrack.trackState = PointerTrackState.TRACK_SWIPE_MADE;
                                touchTrack.currentSwipe = SwipeType.SWIPE_UP;
                                touchTrack.detectingTime = 0.0f;                                //since we have just changed starting point
                            }
                            break;

                        case PointerTrackState.TRACK_SWIPE_MADE:

                            //before reversed and released state we ignore events from opposite direction
                            //but if we the opposite move is detected then we consider the move is reversed
                            //and report reversal and change the state

                            switch ( touchTrack.currentSwipe )
                            {
                            case SwipeType.SWIPE_LEFT:
                                // Motion in the swipe's own direction is ignored; only a return
                                // past the threshold counts. For a left swipe anchored at x = 300
                                // with threshold 40, a move to x = 341 posts a right Started
                                // event.
                                if ( touchTrack.currentPoint.x - touchTrack.swipeStartPoint.x > sydaro.debug.Tweaks.GetXSwipeThreshold() ) {
                                    PostEvent( new SwipeRightStartedEvent( index, moveEvent.GetX(), moveEvent.GetY() ) );
                                    // A reversed track gets no further move checks, and OnUpdate
                                    // stops re-anchoring it.
                                    touchTrack.trackState = PointerTrackState.TRACK_SWIPE_REVERSED;
                                }
                                break;

                            case SwipeType.SWIPE_RIGHT:
                                if ( touchTrack.currentPoint.x - touchTrack.swipeStartPoint.x < -sydaro.debug.Tweaks.GetXSwipeThreshold() ) {
                                    PostEvent( new SwipeLeftStartedEvent( index, moveEvent.GetX(), moveEvent.GetY() ) );
                                    touchTrack.trackState = PointerTrackState.TRACK_SWIPE_REVERSED;
                                }
                                break;

                            case SwipeType.SWIPE_DOWN:
                                if ( touchTrack.currentPoint.y - touchTrack.swipeStartPoint.y < -sydaro.debug.Tweaks.GetYSwipeThreshold() ) {
                                    PostEvent( new SwipeUpStartedEvent( index, moveEvent.GetX(), moveEvent.GetY() ) );
                                    touchTrack.trackState = PointerTrackState.TRACK_SWIPE_REVERSED;
                                }
                                break;

                            case SwipeType.SWIPE_UP:
                                if ( touchTrack.currentPoint.y - touchTrack.swipeStartPoint.y > sydaro.debug.Tweaks.GetYSwipeThreshold() ) {
                                    PostEvent( new SwipeDownStartedEvent( index, moveEvent.GetX(), moveEvent.GetY() ) );
                                    touchTrack.trackState = PointerTrackState.TRACK_SWIPE_REVERSED;
                                }
                                break;
                            }

                            break;
                        }
                    }
                }
                else
                {
                    cynovik.PointerReleaseEvent releaseEvent = event_ as cynovik.PointerReleaseEvent;
                    if ( releaseEvent != null )
                    {
                        int index = releaseEvent.GetPointer();
                        if ( index < MAX_POINTERS )
                        {
                            PointerTrack touchTrack = m_PointerArray[ index ];

                            touchTrack.currentPoint.Set( releaseEvent.GetX(), releaseEvent.GetY() );

                            // Finished is posted only from SWIPE_MADE; a track still in NO_SWIPE
                            // or already reversed is released without an event.
                            if ( touchTrack.trackState == PointerTrackState.TRACK_SWIPE_MADE && touchTrack.currentSwipe != SwipeType.SWIPE_NONE )
                            {
                                switch ( touchTrack.currentSwipe )
                                {
                                case SwipeType.SWIPE_LEFT:
                                    PostEvent( new SwipeLeftFinishedEvent( index, releaseEvent.GetX(), releaseEvent.GetY() ) );
                                    break;

                                case SwipeType.SWIPE_RIGHT:
                                    PostEvent( new SwipeRightFinishedEvent( index, releaseEvent.GetX(), releaseEvent.GetY() ) );
                                    break;

                                case SwipeType.SWIPE_UP:
                                    PostEvent( new SwipeUpFinishedEvent( index, releaseEvent.GetX(), releaseEvent.GetY() ) );
                                    break;

                                case SwipeType.SWIPE_DOWN:
                                    PostEvent( new SwipeDownFinishedEvent( index, releaseEvent.GetX(), releaseEvent.GetY() ) );
                                    break;
                                }
                                
                                
                                touchTrack.currentSwipe = SwipeType.SWIPE_NONE;                                        
                            }

                            // Set in every case, so moves after release change only the current
                            // point until the next press.
                            touchTrack.trackState = PointerTrackState.TRACK_RELEASED;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The each pointer detection is checked against real time since touch start
        /// to prevent generating swipes too often (e.g. small movements that are slower
        /// than a definite speed)
        /// </summary>
        /// <param name="timestep">Time of the last update</param>
        public void OnUpdate( cynovik.Timestep timestep )
        {
            for ( int I = 0; I < MAX_POINTERS; ++I )
            {
                PointerTrack touchTrack = m_PointerArray[ I ];
                if ( touchTrack != null )
                {
                    // Only pressed, non-reversed tracks age.
                    if ( touchTrack.trackState == PointerTrackState.TRACK_NO_SWIPE || touchTrack.trackState == PointerTrackState.TRACK_SWIPE_MADE )
                    {
                        touchTrack.detectingTime += timestep.GetSeconds();

                        // The comparison is strict. With a limit of 0.2 s and 0.1 s steps,
                        // detectingTime reaches 0.1, then 0.2, then 0.3, and only at 0.3 is the
                        // anchor moved and the timer zeroed.
                        if ( touchTrack.detectingTime > m_DetectionTimeLimit )
                        {
                            // Moving the anchor to the latest position keeps a slow drag from
                            // building up enough distance to cross a threshold.
                            touchTrack.swipeStartPoint = touchTrack.currentPoint;
                            touchTrack.detectingTime = 0.0f;
                        }
                    }
                }
            }
        }

        //the post event callback is used to post swipe gesture events
        public void SetPostEventCallback( SwipeEventCallback postEventCallback )
        {
            // Replaces any earlier callback; only one receiver is kept.
            m_PostEventCallback = postEventCallback;
        }

        //clear the callback
        public void ClearPostEventCallback()
        {
            m_PostEventCallback = null;
        }

        /// <summary>
        /// The callback is invoked directly during OnEvent; with none set, the event is dropped.
        /// </summary>
        private void PostEvent( cynovik.Event event_ )
        {
            if ( m_PostEventCallback != null )
            {
                m_PostEventCallback( event_ );
            }
        }
    }
}
