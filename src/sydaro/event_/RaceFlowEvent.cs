/*
 * Defines the events raised when a race finishes. WinEvent uses a fixed numeric id.
 * RaceCompletionEvent takes its id from a GameEvent value cast to int and carries the player's
 * Rating. Each subclass fixes the id and name for one race mode. WinHotPursuitEvent and
 * WinInterceptorEvent both use WIN_INTERCEPTOR, so only their names tell them apart.
 */
using cynovik.componentsold;
using System;
using sydaro.GameEvent;
using sydaro.event_.Rating;

namespace sydaro.event_
{
    public class WinEvent : cynovik.BaseEvent
    {
        /// <summary>
        /// The id here is a literal rather than a GameEvent member, and no rating is attached.
        /// </summary>
        public WinEvent()
            : base(1084, "WinEvent")
        {
        }
    }

    public class RaceCompletionEvent : cynovik.BaseEvent
    {
        public Rating.Rating m_Rating;
        /// <summary>
        /// The GameEvent value is cast to int to serve as the base event's numeric id; m_Rating is
        /// public for handlers to read.
        /// </summary>
        public RaceCompletionEvent( GameEvent.GameEvent Type, string Name, Rating.Rating rating)
            : base((int)Type, Name)
        {
            m_Rating = rating;
        }
    }

    public class WinCheckpointEvent : RaceCompletionEvent
    {
        public WinCheckpointEvent(Rating.Rating rating)
            : base(sydaro.GameEvent.GameEvent.WIN_CHECKPOINTRACE, "WinCheckpointEvent", rating)
        {
        }
    }

    public class WinCrackdownEvent : RaceCompletionEvent
    {
        public WinCrackdownEvent(Rating.Rating rating)
            : base(sydaro.GameEvent.GameEvent.WIN_CRACKDOWN, "WinCrackdownEvent", rating)
        {
        }
    }

    public class WinEliminatorEvent : RaceCompletionEvent
    {
        public WinEliminatorEvent(Rating.Rating rating)
            : base(sydaro.GameEvent.GameEvent.WIN_ELIMINATOR, "WinEliminatorEvent", rating)
        {
        }
    }

    public class WinHotPursuitEvent : RaceCompletionEvent
    {
        public WinHotPursuitEvent(Rating.Rating rating)
            : base(sydaro.GameEvent.GameEvent.WIN_INTERCEPTOR, "WinHotPursuitEvent", rating)
        {
        }
    }

    public class WinInterceptorEvent : RaceCompletionEvent
    {
        public WinInterceptorEvent(Rating.Rating rating)
            : base(sydaro.GameEvent.GameEvent.WIN_INTERCEPTOR, "WinInterceptorEvent", rating)
        {
        }
    }

    public class WinRoadRaceEvent : RaceCompletionEvent
    {
        public WinRoadRaceEvent(Rating.Rating rating)
            : base(sydaro.GameEvent.GameEvent.WIN_ROADRACE, "WinRoadRaceEvent", rating)
        {
        }
    }
}
