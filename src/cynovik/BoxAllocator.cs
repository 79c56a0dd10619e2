/*
 * Packs smaller rectangles into one fixed area using a binary tree of nodes. Alloc asks the root
 * to insert; a node that has already been split tries its left child and then its right child. An
 * unsplit free node that is larger than the request is cut in two along the axis with more space
 * left over, and the request is then placed in the left part. The left part matches the request in
 * one dimension, so at most one more split gives an exact fit, which is marked as taken. Clear
 * drops the root's children, so the whole area can be handed out again.
 */
using Microsoft.Xna.Framework;

using Rectangle = cynovik.layout.Rectangle;
namespace cynovik
{
	public class BoxAllocator
	{
		private Node m_Root;

		public BoxAllocator(int width, int height)
		{
			m_Root = new Node(new Rectangle(0, 0, width, height));
		}

		/// <summary>
		/// Returns false and leaves result untouched when no free region can take the size; on
		/// success result holds the position and size found.
		/// </summary>
		public bool Alloc(int width, int height, ref Rectangle result)
		{
			Node node = m_Root.Insert(width, height);
			if (node != null)
			{
				result = node.GetRectangle();
				return true;
			}
			return false;
		}

		public void Clear()
		{
			m_Root.Clear();
		}

		private class Node
		{
			private Node m_Left_Node;
			private Node m_Right_Node;
			private Rectangle m_Rect;
			private bool  m_Leaf;

			public Node(Rectangle rect)
			{
				m_Left_Node = null;
				m_Right_Node = null;
				m_Rect = rect;
				m_Leaf = false;
			}

			public Rectangle GetRectangle()
			{
				return m_Rect;
			}

			public Node Insert(int width, int height)
			{
				// A node with children is never itself handed out, so the search only goes down
				// into the children, left first.
				if (m_Left_Node != null && m_Right_Node != null)
				{
					{
						Node node = m_Left_Node.Insert(width, height);
						if (node != null)
						{
							return node;
						}
					}
					{
						Node node = m_Right_Node.Insert(width, height);
						if (node != null)
						{
							return node;
						}
					}
					return null;
				}

				// m_Leaf marks a region that has already been handed out whole.
				if (m_Leaf)
				{
					return null;
				}

				if (width > m_Rect.Width || height > m_Rect.Height)
				{
					return null;
				}

				if (width == m_Rect.Width && height == m_Rect.Height)
				{
					m_Leaf = true;
					return this;
				}

				int dw = m_Rect.Width - width;
				int dh = m_Rect.Height - height;

				// Example: a free 100x50 node asked for 30x20 has dw=70 and dh=30, so it splits
				// into a 30x50 column and a 70x50 remainder. The column then has dw=0 and dh=30,
				// so it splits into 30x20 and 30x30, and the 30x20 part fits exactly.
				if (dw > dh)
				{
					m_Left_Node = new Node(new Rectangle(m_Rect.Left, m_Rect.Top, width, m_Rect.Height));
					m_Right_Node = new Node(new Rectangle(m_Rect.Left + width, m_Rect.Top, m_Rect.Width - width, m_Rect.Height));
				}
				else
				{
					m_Left_Node = new Node(new Rectangle(m_Rect.Left, m_Rect.Top, m_Rect.Width, height));
					m_Right_Node = new Node(new Rectangle(m_Rect.Left, m_Rect.Top + height, m_Rect.Width, m_Rect.Height - height));
				}

				return m_Left_Node.Insert(width, height);
			}

			/// <summary>
			/// Discarding the root's children frees every region below it; the node's own rectangle
			/// is kept.
			/// </summary>
			public void Clear()
			{
				m_Left_Node = null;
				m_Right_Node = null;
				m_Leaf = false;
			}
		}
	}
} /* namespace cynovik */
