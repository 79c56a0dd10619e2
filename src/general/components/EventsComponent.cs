/*
 * Keeps a list of event listeners and forwards each incoming event to all of them in registration
 * order, reporting whether any returned true. Registration skips null and already-registered
 * listeners, so each listener is called at most once per event.
 */
using System;
using System.Collections.Generic;
using cynovik; 

namespace general
{
	namespace components
	{
		public class EventsComponent : cynovik.componentsold.Component
		{
			public static cynovik.componentsold.ComponentType Type()
			{
				return myComponentType;	
			}
		
			public override cynovik.componentsold.ComponentType GetType()
			{
				return Type();
			}
		
			public override void OnAddedToActor(cynovik.componentsold.Actor actor) 
			{
			}

			// Begin IEventListener		
	        public bool OnEvent(Event event_) 
			{ 
				bool rtn = false;
				// The non-short-circuit |= keeps calling later listeners after one returns true;
				// registering or unregistering from inside a listener would change the list
				// mid-loop, which List rejects with an exception.
				foreach(IEventListener function in m_EventListeners)
				{
					rtn |= function.OnEvent(event_);
				}

				return rtn;
			}
			// End IEventListener
			
			public void RegisterEvent(IEventListener func) 
			{
				if (func != null)
			    {
					if (m_EventListeners.Contains(func))
					{
						return;
					}
					else 
			       	{
						m_EventListeners.Add(func);	
					}
				}
			}
			
			public void UnregisterEvent(IEventListener func) 
			{
				if (func != null)
			    {
					m_EventListeners.Remove(func);
				}
			}

			private List<IEventListener> m_EventListeners = new List<IEventListener>();
			internal static cynovik.componentsold.ComponentType myComponentType = new cynovik.componentsold.ComponentType("Events", cynovik.componentsold.Component.Type());
		}
	}
}
