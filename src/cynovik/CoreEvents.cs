/*
 * Defines the layer and application events, each passing its own CoreEventType value and name to
 * BaseEvent; only the resize event carries data.
 */
namespace cynovik
{
	public class LayerExposeEvent : BaseEvent
	{
		public LayerExposeEvent() : base((int)CoreEventType.LAYER_EXPOSE, "LayerExposeEvent") { }
	}

	public class LayerUnexposeEvent : BaseEvent
	{
		public LayerUnexposeEvent() : base((int)CoreEventType.LAYER_UNEXPOSE, "LayerUnexposeEvent") { }
	}

	public class LayerInsertEvent : BaseEvent
	{
		public LayerInsertEvent() : base((int)CoreEventType.LAYER_INSERT, "LayerInsertEvent") { }
	}

	public class LayerRemoveEvent : BaseEvent
	{
		public LayerRemoveEvent() : base((int)CoreEventType.LAYER_REMOVE, "LayerRemoveEvent") { }
	}

	public class LayerResizeEvent : BaseEvent
	{
		private int m_Width;
		private int m_Height;

		public LayerResizeEvent(int width, int height) : base((int)CoreEventType.LAYER_RESIZE, "LayerResizeEvent")
		{
			m_Width = width;
			m_Height = height;
		}

		public int GetWidth() { return m_Width; }
		public int GetHeight() { return m_Height; }

		/// <summary>
		/// Builds a new event with the same width and height; BufferedEventListener queues clones
		/// rather than the events it receives, so a resize keeps its size when flushed.
		/// </summary>
		public override Event Clone()
		{
			return new LayerResizeEvent(m_Width, m_Height);
		}
	}

	public class AppActivateEvent : BaseEvent
	{
		public AppActivateEvent() : base((int)CoreEventType.APP_ACTIVATE, "AppActivateEvent") { }
	}

	public class AppDeactivateEvent : BaseEvent
	{
		public AppDeactivateEvent() : base((int)CoreEventType.APP_DEACTIVATE, "AppDeactivateEvent") { }
	}

	public class AppSuspendEvent : BaseEvent
	{
		public AppSuspendEvent() : base((int)CoreEventType.APP_SUSPEND, "AppSuspendEvent") { }
	}

	public class AppResumeEvent : BaseEvent
	{
		public AppResumeEvent() : base((int)CoreEventType.APP_RESUME, "AppResumeEvent") { }
	}
}
