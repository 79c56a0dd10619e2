using Microsoft.Xna.Framework.Input.Touch;

namespace cynovik
{
	// A view that the M3G renderer draws into.
	public abstract class IViewM3G : IView
	{
	}

	// The buffer formats asked of the GL view.
	public struct GLESConfig
	{
		public int redSize;
		public int greenSize;
		public int blueSize;
		public int alphaSize;
		public int depthSize;
		public int stencilSize;
		public int samples;
	}

	// The XNA game window as the application's view: it passes the touches on to its listener as pointer events,
	// in the coordinates of its orientation.
	public class IViewGLES : IViewM3G
	{
		private static System.Collections.Generic.List<IViewGLES> s_Views = new System.Collections.Generic.List<IViewGLES>();

		private IEventListener m_Listener;
		private GLESConfig m_Config;
		private Orientation m_Orientation;

		protected IViewGLES(IEventListener listener, GLESConfig config)
		{
			m_Listener = listener;
			m_Config = config;
			TouchPanel.EnableMouseTouchPoint = true;
			s_Views.Add(this);
		}

		public static void PollAllInput()
		{
			foreach (IViewGLES view in s_Views)
			{
				view.PollInput();
			}
		}

		public static IViewM3G CreateViewGLES(IEventListener listener, GLESConfig config)
		{
			return new IViewGLES(listener, config);
		}

		public override int GetUntransformedWidth()
		{
			return Platform.GetPlatform().GetOrientation().GetUntransformedWidth();
		}

		public override int GetUntransformedHeight()
		{
			return Platform.GetPlatform().GetOrientation().GetUntransformedHeight();
		}

		public override void ClearInput()
		{
			while (TouchPanel.IsGestureAvailable)
			{
				TouchPanel.ReadGesture();
			}
		}

		public override Orientation GetOrientation()
		{
			if (m_Orientation == null)
			{
				return Platform.GetPlatform().GetViewOrientation();
			}
			return m_Orientation;
		}

		public override bool SetOrientation(Orientation orientation)
		{
			m_Orientation = orientation;
			return true;
		}

		public override IEventListener GetListener()
		{
			return m_Listener;
		}

		// Reads the touch panel and sends a pointer event for each touch that began, moved or ended.
		public void PollInput()
		{
			if (m_Listener == null || tallavo.SYDARO.graphicsDevice == null)
			{
				return;
			}
			TouchCollection touches = TouchPanel.GetState();
			Microsoft.Xna.Framework.Graphics.PresentationParameters pp = tallavo.SYDARO.graphicsDevice.PresentationParameters;
			float sx = (float)GetOrientation().GetWidth() / pp.BackBufferWidth;
			float sy = (float)GetOrientation().GetHeight() / pp.BackBufferHeight;
			foreach (TouchLocation touch in touches)
			{
				int x = (int)(touch.Position.X * sx);
				int y = (int)(touch.Position.Y * sy);
				switch (touch.State)
				{
					case TouchLocationState.Pressed:
						m_Listener.OnEvent(new PointerPressEvent(x, y, touch.Id));
						break;
					case TouchLocationState.Moved:
						m_Listener.OnEvent(new PointerMoveEvent(x, y, touch.Id));
						break;
					case TouchLocationState.Released:
						m_Listener.OnEvent(new PointerReleaseEvent(x, y, touch.Id));
						break;
				}
			}
		}
	}
}
