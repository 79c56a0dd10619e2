/*
 * Base class for 2D scene nodes, keeping a parent link, a visibility flag and an animation created
 * on demand. Setters go through SetKeyframeValue, which hands the value to the animation when one
 * exists and otherwise writes it at once. OnUpdate advances that animation and then calls
 * ForEachOnUpdate. SendEvent delivers events to the node alone, while PostEvent bubbles them up
 * the parent chain.
 */
using System;
using microedition.m3g;

using Rectangle = cynovik.layout.Rectangle;
namespace cynovik.scene2d
{
	abstract public class Node : IEventListener
	{
		#region Fields 

		/// <summary>
		/// Kept in a MyHolder so visibility can be keyframed like other properties. Nodes start
		/// visible.
		/// </summary>
		MyHolder<bool> m_Visible = new MyHolder<bool>(true);
		GroupBase m_Parent;

		#endregion

		#region Node-Specific

		public abstract void OnDraw (SpriteGraphics sg);     

		#endregion

		#region Event Handling

		/// <summary>
		/// The default handler declines every event, so PostEvent passes it on to the parent.
		/// </summary>
		virtual public bool OnEvent(Event event_)
		{             
			return false;
		}            

		#endregion

		#region Interaction

		public delegate bool FunctionFind(Node n);
		public delegate void FunctionForEach(Node n);		

		#endregion

		#region Keyframing

		/// <summary>
		/// Null until GetAnimation is first called; from then on every setter on this node is
		/// routed through it.
		/// </summary>
		private Animation m_Animation;

		protected void SetKeyframeValue(MyHolder<int> holder, int value)
		{
			if (null != m_Animation) {
				m_Animation.SetKeyframeValue (holder, value);
			} else {
				holder.target = value;
			}
		}

		protected void SetKeyframeValue(MyHolder<bool> holder, bool value)
		{
			if (null != m_Animation) {
				m_Animation.SetKeyframeValue (holder, value);
			} else {
				holder.target = value;
			}                  
		}

		protected void SetKeyframeValue(MyHolder<double> holder, float value)
		{
			if (null != m_Animation) {
				m_Animation.SetKeyframeValue (holder, value);
			} else {
				holder.target = value;
			}
		}

		protected void SetKeyframeValue(MyHolder<Rectangle> holder, Rectangle value)
		{
			if (null != m_Animation) {
				m_Animation.SetKeyframeValue (holder, value);
			} else {
				holder.target = value;
			}
		}

		protected void SetKeyframeValue(MyHolder<Color> holder, Color value)
		{
			if (null != m_Animation) {
				m_Animation.SetKeyframeValue (holder, value);
			} else {
				holder.target = value;
			}
		}

		protected void SetKeyframeValue(MyHolder<Vectormath.Aos.Vector3> holder, Vectormath.Aos.Vector3 value)
		{
			if (null != m_Animation) {
				m_Animation.SetKeyframeValue (holder, value);
			} else {
				holder.target = value;
			}
		}

		protected void SetKeyframeValue(MyHolder<Vectormath.Aos.Quat> holder, Vectormath.Aos.Quat value)
		{
			if (null != m_Animation) {
				m_Animation.SetKeyframeValue (holder, value);
			} else {
				holder.target = value;
			}
		}

		protected void SetKeyframeValue(MyHolder<TextureImage> holder, TextureImage value)
		{
			if (null != m_Animation) {
				m_Animation.SetKeyframeValue (holder, value);
			} else {
				holder.target = value;
			}
		}

		protected void SetKeyframeValue(MyHolder<IFont> holder, IFont value)
		{
			if (null != m_Animation) {
				m_Animation.SetKeyframeValue (holder, value);
			} else {
				holder.target = value;
			}
		}

		protected void SetKeyframeValue(MyHolder<String> holder, String value)
		{
			if (null != m_Animation) {
				m_Animation.SetKeyframeValue (holder, value);
			} else {
				holder.target = value;
			}
		}

		protected void SetKeyframeValue(MyHolder<TextAlignment> holder, TextAlignment value)
		{
			if (null != m_Animation) {
				m_Animation.SetKeyframeValue (holder, value);
			} else {
				holder.target = value;
			}
		}		

		#endregion

		#region System calls

		virtual public void ForEach(FunctionForEach func) {}
		virtual public void ForEachOnUpdate(Timestep timestep) {}
		virtual public Node Find(FunctionFind predicate) { return null; }

		virtual public void OnPrepare (SpriteGraphics sg){}        
		virtual public void OnUpdate (Timestep timestep) 
		{
			// The animation is stepped before ForEachOnUpdate runs, so the values it sets are
			// already in place.
			if (null != m_Animation) {
				m_Animation.Update(timestep.GetSeconds());
			}
			ForEachOnUpdate(timestep);
		}        

		virtual public bool SendEvent(Event event_)
		{
			return this.OnEvent(event_);
		}

		public bool PostEvent(Event event_)
		{			
			// Offers the event to this node and then each parent in turn. The first OnEvent that
			// returns true stops the walk with true; reaching the root without a taker gives
			// false.
			for (Node n = this; null != n; n = n.GetParent())
			{
				if (n.OnEvent(event_)) {
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Getters & Setters

		public void SetParent(GroupBase parent)
		{
			m_Parent = parent;
		}

		public GroupBase GetParent()
		{
			return m_Parent;
		}

		public bool HasAnimation()
		{
			return null != m_Animation;
		}

		public Animation GetAnimation()
		{
			// Creates the animation lazily; HasAnimation checks for one without creating it.
			if (null == m_Animation) m_Animation = new Animation();
			return m_Animation;
		}

		public void SetVisible (bool visible)
		{
			SetKeyframeValue(m_Visible, visible);
		}

		public bool GetVisible()
		{
			return m_Visible.target;
		}        

		#endregion
	}
}
