namespace cynovik.ui.plain
{
	// Widgets with no look of their own.
	public class PlainSkin : Skin
	{
		public override Panel Panel(ILayoutAlgorithm layout, string name)
		{
			return new Panel(layout, name);
		}

		public override Button Button(string name)
		{
			return new Button(name);
		}
	}
}
