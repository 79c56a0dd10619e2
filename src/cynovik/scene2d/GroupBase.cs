/*
 * Gives scene nodes an ordered list of children, with helpers that visit, update, search and pass
 * events through that list. Also wraps preparing, drawing and a linear easing in small objects
 * whose func methods serve as delegates.
 */
using System.Collections.Generic;

namespace cynovik.scene2d
{
	// A node with children: drawn, updated and searched in order; events go to the topmost child first.
	public abstract class GroupBase : Node
	{
		private List<Node> m_Children = new List<Node>();

		public void AppendChild(Node child)
		{
			m_Children.Add(child);
			child.SetParent(this);
		}

		public void RemoveChild(Node child)
		{
			if (m_Children.Remove(child))
			{
				child.SetParent(null);
			}
		}

		public override void ForEach(FunctionForEach func)
		{
			// Iterates over a copy, so func may add or remove children without breaking the loop.
			foreach (Node child in new List<Node>(m_Children))
			{
				func(child);
			}
		}

		public void ForEachNoCopy(FunctionForEach func)
		{
			// No copy is made: func must not add or remove children of this group, or the list's
			// enumerator throws.
			foreach (Node child in m_Children)
			{
				func(child);
			}
		}

		public override void ForEachOnUpdate(Timestep timestep)
		{
			foreach (Node child in new List<Node>(m_Children))
			{
				child.OnUpdate(timestep);
			}
		}

		public override Node Find(FunctionFind predicate)
		{
			// Depth first in child order: a child is tested before its own children, so a match
			// deep in an earlier child wins over a later sibling.
			foreach (Node child in m_Children)
			{
				if (predicate(child))
				{
					return child;
				}
				if (child is GroupBase)
				{
					Node found = child.Find(predicate);
					if (found != null)
					{
						return found;
					}
				}
			}
			return null;
		}

		public override bool SendEvent(Event event_)
		{
			for (int i = m_Children.Count - 1; i >= 0; i--)
			{
				// The bounds check covers a child's handler removing children during the loop; the
				// group's own OnEvent runs only if no child took the event.
				if (i < m_Children.Count && m_Children[i].SendEvent(event_))
				{
					return true;
				}
			}
			return OnEvent(event_);
		}
	}

	public class PrepareNode
	{
		private SpriteGraphics m_SG;

		public PrepareNode(SpriteGraphics sg)
		{
			m_SG = sg;
		}

		public void func(Node n)
		{
			n.OnPrepare(m_SG);
		}
	}

	public class DrawNode
	{
		private SpriteGraphics m_SG;

		public DrawNode(SpriteGraphics sg)
		{
			m_SG = sg;
		}

		public void func(Node n)
		{
			n.OnDraw(m_SG);
		}
	}

	// Maps the fraction of a keyframe's time that has passed to the fraction of the change to apply.
	public delegate float InterpolationFunction(float t);

	public class LinearInterpolation
	{
		public float func(float t)
		{
			return t;
		}
	}
}
