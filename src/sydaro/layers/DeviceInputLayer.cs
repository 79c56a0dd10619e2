/*
 * Turns touch buttons and device tilt into car control events for the listeners held by the
 * DrivingPointerInputLayer base. The constructor attaches four SloppyButtons to the root widget.
 * It wires pointer move-in and move-out on accelerate, brake and handbrake to private start and
 * stop methods, which post cached event objects through PostEvent. Each OnUpdate reads the
 * accelerometer's driving angle and posts it as a steering event. Start events are dropped while
 * the button's pointer is the one marked invalid. Handbrake events are dropped whenever the
 * swipe-triggers-handbrake tweak is on.
 */
using general.ui;
using cynovik;
using cynovik.layout;
using sydaro.car;
using sydaro.debug;

namespace sydaro.layers
{
	public class DeviceInputLayer : DrivingPointerInputLayer
	{

		public DeviceInputLayer ()
        {
            m_AccelerateButton = new SloppyButton("Accelerate");
            m_BrakeButton = new SloppyButton("Brake");
            m_HandBrakeButton = new SloppyButton("HandBrake");
            m_NitroButton = new SloppyButton("Nitro");
            GetRootWidget().AppendChild(m_AccelerateButton);
            GetRootWidget().AppendChild(m_BrakeButton);
            GetRootWidget().AppendChild(m_HandBrakeButton);
            GetRootWidget().AppendChild(m_NitroButton);
            // Each action is driven by the pointer entering and leaving its button rather than by
            // separate press and release calls, so the start and stop methods below are the only
            // place events are posted from the buttons.
            m_AccelerateButton.SetPointerMoveInHandler(new SloppyButton.PointerMoveInHandler(StartAccelerating));
            m_AccelerateButton.SetPointerMoveOutHandler(new SloppyButton.PointerMoveOutHandler(StopAccelerating));
            m_BrakeButton.SetPointerMoveInHandler(new SloppyButton.PointerMoveInHandler(StartBraking));
            m_BrakeButton.SetPointerMoveOutHandler(new SloppyButton.PointerMoveOutHandler(StopBraking));
            m_HandBrakeButton.SetPointerMoveInHandler(new SloppyButton.PointerMoveInHandler(StartHandBraking));
            m_HandBrakeButton.SetPointerMoveOutHandler(new SloppyButton.PointerMoveOutHandler(StopHandBraking));
        }

        public override bool OnUpdate(Timestep timestep)
        {

            // The accelerometer is updated before it is read, so the angle taken below reflects
            // this OnUpdate call.
            GameAccelerometer.GetGameAccelerometer().Update();

            float drivingAngleDegrees=0;
            {
                drivingAngleDegrees = GameAccelerometer.GetGameAccelerometer().GetDrivingAngleDegrees();
            }
            // The same steering event object is refilled and posted every frame, so a listener
            // that keeps the reference sees only the latest angle.
            carSteeringEvent.SetValue(drivingAngleDegrees);

            PostEvent( carSteeringEvent );
            	
            return false;
        }

		public override void OnDraw(SpriteGraphics sg)		{		}
		
		
		public void DrawRectForButton(SpriteGraphics sg, SloppyButton button)
		{
		    sg.SetColor((button.GetState () == SloppyButton.SloppyButtonState.STATE_PRESSED) ? new cynovik.Color(255, 255, 0, 0) : new cynovik.Color(255, 255, 255, 255));
			Rectangle rect = button.GetBounds ();
			// The outline is inset by lineThickness on every side; for bounds Left 10, Top 20,
			// Width 100, Height 50 the corners come out at (12, 22) and (108, 68).
			int lineThickness = 2;
            int left = rect.Left + lineThickness;
			int	top = rect.Top + lineThickness;
			int	right = rect.Left + rect.Width - lineThickness;
			int	bottom = rect.Top + rect.Height - lineThickness;
			sg.DrawLine(left, top, right, top);
			sg.DrawLine(right, top, right, bottom);
			sg.DrawLine(left, top, left, bottom);
			sg.DrawLine(left, bottom, right, bottom);
			
		}

        /// <summary>
        /// Lays the buttons out after the base orientation change. The left half holds the
        /// handbrake in its top third and braking in the remaining two thirds, and the right half's
        /// lower two thirds accelerate. For a 480 by 320 layer, halfWidth is 240 and heightThird
        /// 106, giving Rectangle(0, 0, 240, 106), (0, 106, 240, 214) and (240, 106, 240, 214).
        /// </summary>
        public override void SetOrientation(Orientation orientation)
        {

            base.SetOrientation(orientation);

            int halfWidth = GetWidth()/2;

            int height = GetHeight();

            // Integer division drops the remainder, which the brake and accelerate rectangles
            // absorb through height - heightThird.
            int heightThird = height/3;

            m_HandBrakeButton.SetBounds(new Rectangle(0,0,halfWidth, heightThird));

            m_BrakeButton.SetBounds(new Rectangle(0,heightThird,halfWidth, height-heightThird));

            m_AccelerateButton.SetBounds(new Rectangle(halfWidth,heightThird,halfWidth, height-heightThird));


        }

        // STEERING

        override public void ManualControlSet()
        {
            // A pointer id of -1 means no pointer holds the button; otherwise the start event is
            // re-posted, still subject to the invalid-pointer check in StartAccelerating.
            if (m_AccelerateButton.GetPointerId() == -1)
            {
                StopAccelerating();
            }
            else
            {
                StartAccelerating();
            }
        }

        /// <summary>
        /// Called from the base Reset after the invalid pointer id has been cleared. Only buttons
        /// that currently have a pointer are force-released, and the handbrake is left alone while
        /// swipes own the handbrake.
        /// </summary>
        protected override void OnReset()
        {
            if (m_AccelerateButton.GetPointerId() != -1)
            {
                m_AccelerateButton.ForceRelease();
            }
            if (m_BrakeButton.GetPointerId() != -1)
            {
                m_BrakeButton.ForceRelease();
            }
            if (m_HandBrakeButton.GetPointerId() != -1 &&
                !sydaro.debug.Tweaks.GetSwipeTriggersHandBrake())
            {
                m_HandBrakeButton.ForceRelease();
            }
        }

        /// <summary>
        /// Posts stop events for whichever buttons the now-invalid pointer is holding. The checks
        /// are independent, and since idle buttons report -1, passing -1 matches each idle button
        /// and posts its stop event (the handbrake only when the tweak is off).
        /// </summary>
        protected override void OnInvalidPointer(int pointerId)
        {
            if (pointerId == m_AccelerateButton.GetPointerId())
            {
                StopAccelerating();
            }
            if (pointerId == m_BrakeButton.GetPointerId())
            {
                StopBraking();
            }
            if (pointerId == m_HandBrakeButton.GetPointerId() &&
                !sydaro.debug.Tweaks.GetSwipeTriggersHandBrake())
            {
                StopHandBraking();
            }
        }

        private void StartAccelerating()
        {
            // A press by the pointer marked invalid is ignored; StopAccelerating has no such
            // check, so releases always reach listeners.
            if (!IsInvalidPointerSet(m_AccelerateButton.GetPointerId()))
            {
                PostEvent(carStartAcceleratingEvent);
            }
        }

        private void StopAccelerating()
        {
            PostEvent(carStopAcceleratingEvent);
        }

        private void StartBraking()
        {
            if (!IsInvalidPointerSet(m_BrakeButton.GetPointerId()))
            {
                PostEvent(carStartBrakingEvent);
            }
        }

        private void StopBraking()
        {
            PostEvent(carStopBrakingEvent);
        }

        private void StartHandBraking()
        {
            if (!IsInvalidPointerSet(m_HandBrakeButton.GetPointerId()))
            {
                // With the tweak on, handbrake start and stop come from the swipe layer instead,
                // so the button posts nothing.
                if (!sydaro.debug.Tweaks.GetSwipeTriggersHandBrake())
                {
                    PostEvent(carStartHandBrakingEvent);
                }
            }
        }

        private void StopHandBraking()
        {
            if (!sydaro.debug.Tweaks.GetSwipeTriggersHandBrake())
            {
                PostEvent(carStopHandBrakingEvent);
            }
        }

		private SloppyButton					m_AccelerateButton;
        private SloppyButton					m_BrakeButton;
        private SloppyButton					m_HandBrakeButton;
        private SloppyButton					m_NitroButton;

        //Avoids memory allocation every frame
        private SteeringEvent carSteeringEvent = new SteeringEvent();
        /// <summary>
        /// Each event below is one instance reused for every post, unlike the nitro and power-up
        /// events the base class allocates per call.
        /// </summary>
        private StartAcceleratingEvent carStartAcceleratingEvent = new StartAcceleratingEvent();
        private StopAcceleratingEvent carStopAcceleratingEvent = new StopAcceleratingEvent();
        private StartBrakingEvent carStartBrakingEvent = new StartBrakingEvent();
        private StopBrakingEvent carStopBrakingEvent = new StopBrakingEvent();
        private StartHandBrakingEvent carStartHandBrakingEvent = new StartHandBrakingEvent();
        private StopHandBrakingEvent carStopHandBrakingEvent = new StopHandBrakingEvent();
	}
}
