/*
 * Handles touch input for driving. The top half of the layer is a brake button, a press in the
 * lower half starts accelerating, every press or move steers from its horizontal position, and any
 * release stops accelerating. Each action is posted as an event rather than applied directly.
 */
using cynovik;
using cynovik.layout;
using sydaro;
using sydaro.car;
using sydaro.layers;
using sydaro.GameEvent;
using general.ui;

namespace sydaro.layers
{
	public class SimulatorInputLayer : DrivingPointerInputLayer
	{
	    protected SloppyButton m_BrakeButton;

		private EventDispatch.DispathEventToTypeCallback OnPointerPressDelegate;
		private EventDispatch.DispathEventToTypeCallback OnPointerReleaseDelegate;
		private EventDispatch.DispathEventToTypeCallback OnPointerMoveDelegate;
		
		public SimulatorInputLayer()
		{
						OnPointerPressDelegate = OnPointerPress;
			OnPointerMoveDelegate = OnPointerMove;
			OnPointerReleaseDelegate = OnPointerRelease;
			
			m_BrakeButton = new SloppyButton("Brake");
			GetRootWidget().AppendChild(m_BrakeButton);	
			m_BrakeButton.SetPointerMoveInHandler(StartBraking);
			m_BrakeButton.SetPointerMoveOutHandler(StopBraking);
			
		}
		
		public override void OnDraw(SpriteGraphics sg)
		{
		}
		
	    public override void SetOrientation(Orientation orientation)
	    {
	        base.SetOrientation(orientation);
	        
					int halfheight = GetHeight()/2;
					
				
	        // The brake button spans the full width and the top half, and its bounds are
	        // recomputed whenever the orientation changes.
	        m_BrakeButton.SetBounds(new Rectangle(0,0, GetWidth(), halfheight));
					
	    }

		public override bool OnEvent(Event event_)
		{
			EventDispatch dispatch = new EventDispatch(event_);

			dispatch.Dispatch(this, OnPointerPressDelegate, Event.CoreEventType.POINTER_PRESS);
			dispatch.Dispatch(this, OnPointerReleaseDelegate, Event.CoreEventType.POINTER_RELEASE);
			dispatch.Dispatch(this, OnPointerMoveDelegate, Event.CoreEventType.POINTER_MOVE);
			
			
			// The base layer sees the event only when the dispatch result is false.
			return !dispatch.GetResult() && base.OnEvent(event_);
		}
		
		public bool OnPointerPress(Event event_)
		{
			PointerPressEvent ppe = (event_ as PointerPressEvent);
				
			
			// Only presses below half the layer height start accelerating.
			if(ppe.GetY() > GetHeight() / 2)
			{
					PostEvent(new StartAcceleratingEvent());
			}
			
			Steer(ppe.GetX(), ppe.GetY()-GetHeight()/2);
			
			return false;
		}


		public bool OnPointerRelease(Event event_)
		{
			PostEvent(new StopAcceleratingEvent());
			
			return false;
		}
		
		public bool OnPointerMove(Event event_)
		{
			PointerMoveEvent pme = (event_ as PointerMoveEvent);
			Steer(pme.GetX(), pme.GetY()-GetHeight()/2);
			
			return false;
		}


		public override void ManualControlSet()
		{
		}
		
		protected override void OnReset()
		{
			// A pointer id of -1 means the button holds no pointer.
			if(m_BrakeButton.GetPointerId() != -1)
			{
					m_BrakeButton.ForceRelease();
			}
		}
		
	    protected override void OnInvalidPointer(int pointerId)
	    {
	        // Stops braking if the pointer that went invalid was the one on the brake button.
	        if(pointerId == m_BrakeButton.GetPointerId())
	        {
	            StopBraking();
	        }
	    }
		
		
		protected void StartBraking()
		{
			if(!IsInvalidPointerSet(m_BrakeButton.GetPointerId()))
			{
				PostEvent(new StartBrakingEvent());
			}
		}
		
		protected void StopBraking()
		{
			PostEvent(new StopBrakingEvent());
		}					
		
		protected void Steer(int x, int y)
		{
			// Maps x across the width to -0.5..0.5, then scales and flips it. On a 480-wide layer,
			// x=120 gives -0.25 and a steering value of 30; the centre gives 0 and the right edge
			// gives -60.
			float steerX = (float)x/GetWidth() - 0.5F;
		
			PostEvent( new SteeringEvent(-steerX * 120.0f));
	
		}
	};
}
