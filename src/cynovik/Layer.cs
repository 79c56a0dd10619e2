/*
 * Defines the base for drawable layers kept in a LayerStack, plus a variant that draws sprites.
 * Layer holds its size, its visibility and a reference back to its stack. Subclasses must
 * implement OnDraw and may override the event, update and back-key hooks, whose defaults report
 * that nothing was handled. SetOrientation stores the orientation size and passes it back through
 * OnEvent as a LayerResizeEvent. SpriteGraphicsLayer creates its camera only in SetOrientation, so
 * that call must come before OnDraw, which sets the camera, binds the shared SpriteGraphics, runs
 * the SpriteGraphics overload and unbinds it.
 */
using Vectormath.Aos;

using microedition.m3g;

namespace cynovik
{
    public abstract class Layer : IEventListener
    {
		public LayerStack m_LayerStack;

		/// <summary>
		/// Starts true and is written only by SetVisible; IsVisible and ReceivesEvents both return
		/// it, so a hidden layer also stops receiving events unless a subclass overrides one of
		/// them.
		/// </summary>
		protected bool ak;

		protected int m_Width;
		protected int m_Height;

		protected string m_DebugName;

		protected Layer()
			: this("Layer")
		{

		}

		protected Layer(string debugName)
		{
			ak = true;

			m_Width = 0;
			m_Height = 0;

			m_LayerStack = null;

			m_DebugName = debugName;
		}

		public virtual void Destructor()
		{

		}

        private Layer(Layer l)
        {

        }

		public string GetDebugName()
		{
			return m_DebugName;
		}

		public virtual void OnPrepare()
		{

		}

		public abstract void OnDraw(Renderer renderer);

		public virtual bool OnEvent(Event event_)
		{
			return false;
		}

		public virtual bool OnHardBackKeyEvent()
		{
			return false;
		}

		public virtual bool OnUpdate(Timestep timestep)
		{
			return false;
		}

		public virtual bool IsOpaque()
		{
			return false;
		}

		public virtual void SetOrientation(Orientation orientation)
		{
			m_Width = orientation.GetWidth();
			m_Height = orientation.GetHeight();

			// The resize reaches a subclass only through its own OnEvent override, because the
			// base OnEvent ignores every event.
			OnEvent(new LayerResizeEvent(m_Width, m_Height));
		}

		public int GetWidth()
		{
			return m_Width;
		}

		public int GetHeight()
		{
			return m_Height;
		}

		public void RemoveFromLayerStack()
		{
			if (m_LayerStack != null)
				m_LayerStack.Remove(this);
		}

		public virtual void SetVisible(bool visible)
		{
			// Only a real change calls LayerStack.Refresh, so setting the same value again does
			// nothing.
			if (ak != visible)
			{
				ak = visible;

				if (m_LayerStack != null)
				{
					m_LayerStack.Refresh();
				}
			}
		}

		public virtual bool IsVisible()
		{
			return ak;
		}

		public LayerStack GetLayerStack()
		{
			return m_LayerStack;
		}

		public virtual bool ReceivesEvents()
		{
			return ak;
		}
    }

	public abstract class SpriteGraphicsLayer : Layer
	{
		Camera m_Camera;

		protected SpriteGraphicsLayer()
			: this("SpriteGraphicsLayer")
		{

		}

		protected SpriteGraphicsLayer(string debugName)
			: base(debugName)
		{

		}

		public override void SetOrientation(Orientation orientation)
		{
			base.SetOrientation(orientation);

			// Flips the y axis and maps x from 1 to width and y from 1 to height, so sprite
			// coordinates are screen pixels with y growing downward.
			Matrix4 cameraMatrix = Matrix4.scale(new Vector3(1.0f, -1.0f, 1.0f));
            cameraMatrix *= Matrix4.orthographic(1.0f, orientation.GetWidth(), 1.0f, orientation.GetHeight(), -1.0f, 1.0f);

			m_Camera = new Camera();
            m_Camera.SetGeneric(cameraMatrix);
		}

        public virtual void OnPrepare(SpriteGraphics sg)
        {

        }

		public override void OnPrepare()
		{
			SpriteGraphics sg = SpriteGraphics.GetSpriteGraphics();
			OnPrepare(sg);
		}

		public override void OnDraw(Renderer renderer)
		{
			renderer.SetCamera(m_Camera, null);

			SpriteGraphics sg = SpriteGraphics.GetSpriteGraphics();
			sg.Bind(renderer);
			OnDraw(sg);
			sg.Unbind();
		}

		public abstract void OnDraw(SpriteGraphics sg);

		public Camera GetCamera()
		{
			return m_Camera;
		}
	}
}
