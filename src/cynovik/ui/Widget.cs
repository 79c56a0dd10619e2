using cynovik.scene2d;

using Rectangle = cynovik.layout.Rectangle;

namespace cynovik.ui
{
	// A minimum size and a share of the space left over.
	public struct Constraint
	{
		public float Min;
		public float Stretch;

		public Constraint(float min, float stretch)
		{
			Min = min;
			Stretch = stretch;
		}

		public static Constraint operator +(Constraint a, Constraint b)
		{
			return new Constraint(a.Min + b.Min, a.Stretch + b.Stretch);
		}
	}

	public struct SizeConstraints
	{
		public Constraint Width;
		public Constraint Height;
	}

	public struct BorderConstraints
	{
		public Constraint Left;
		public Constraint Top;
		public Constraint Right;
		public Constraint Bottom;
	}

	// How a panel sizes itself from its children and places them in its bounds.
	public interface ILayoutAlgorithm
	{
		void UpdateSizeConstraints(Widget widget);
		void Layout(Widget widget, Rectangle bounds);
	}

	// A named node of the UI with bounds, sized by its constraints.
	public class Widget : GroupBase
	{
		public SizeConstraints sizeConstraints;
		public BorderConstraints borderConstraints;
		private string m_Name;
		private Rectangle m_Bounds;

		public Widget(string name)
		{
			m_Name = name;
		}

		public string GetName()
		{
			return m_Name;
		}

		public virtual void SetBounds(Rectangle bounds)
		{
			m_Bounds = bounds;
		}

		public Rectangle GetBounds()
		{
			return m_Bounds;
		}

		// The size with the border around it.
		public SizeConstraints GetFrameConstraints()
		{
			SizeConstraints frame;
			frame.Width = borderConstraints.Left + sizeConstraints.Width + borderConstraints.Right;
			frame.Height = borderConstraints.Top + sizeConstraints.Height + borderConstraints.Bottom;
			return frame;
		}

		public virtual void UpdateSizeConstraints()
		{
		}

		public override void OnPrepare(SpriteGraphics sg)
		{
			if (!GetVisible()) return;
			ForEachNoCopy(new FunctionForEach(new PrepareNode(sg).func));
		}

		public override void OnDraw(SpriteGraphics sg)
		{
			if (!GetVisible()) return;
			ForEachNoCopy(new FunctionForEach(new DrawNode(sg).func));
		}
	}

	// A widget that lays out its children with a layout algorithm.
	public class Panel : Widget
	{
		private ILayoutAlgorithm m_Layout;

		public Panel(ILayoutAlgorithm layout, string name)
			: base(name)
		{
			m_Layout = layout;
		}

		public override void UpdateSizeConstraints()
		{
			m_Layout.UpdateSizeConstraints(this);
		}

		public override void SetBounds(Rectangle bounds)
		{
			base.SetBounds(bounds);
			m_Layout.Layout(this, bounds);
		}

		// A panel fills the layer it is the root of.
		public override bool OnEvent(Event event_)
		{
			LayerResizeEvent resize = event_ as LayerResizeEvent;
			if (resize != null && GetParent() == null)
			{
				UpdateSizeConstraints();
				SetBounds(new Rectangle(0, 0, resize.GetWidth(), resize.GetHeight()));
			}
			return false;
		}
	}

	public class Button : Widget
	{
		public Button(string name)
			: base(name)
		{
		}
	}

	// Children stacked top to bottom.
	public class VBox : ILayoutAlgorithm
	{
		public static VBox Vbox()
		{
			return new VBox();
		}

		public void UpdateSizeConstraints(Widget widget)
		{
			BoxLayoutUpdateSizeConstraints update = new BoxLayoutUpdateSizeConstraints(widget);
			widget.ForEach(update.MyFunctionForEach);
		}

		public void Layout(Widget widget, Rectangle bounds)
		{
			new BoxLayout(widget, bounds).Layout();
		}
	}

	// Makes the widgets of one look.
	public abstract class Skin
	{
		public Panel Panel(ILayoutAlgorithm layout)
		{
			return Panel(layout, "");
		}

		public abstract Panel Panel(ILayoutAlgorithm layout, string name);
		public abstract Button Button(string name);
	}
}
