/*
 * Draws a group's children under a 3D model transform built from an orientation, translation and
 * scale, each kept in a holder updated through SetKeyframeValue, with the getters returning the
 * holder's target. Invisible groups skip both preparation and drawing of their children.
 */
using Vectormath.Aos;

namespace cynovik.scene2d
{
	public class Group3D : GroupBase
	{
		MyHolder<Quat> m_Orientation;
		MyHolder<Vector3> m_Translation;
		MyHolder<Vector3> m_Scale;

		public Group3D() : base()
		{
			m_Orientation = new MyHolder<Quat>(Quat.identity());
			m_Scale = new MyHolder<Vector3>(new Vector3(1));
			m_Translation = new MyHolder<Vector3>(new Vector3(0));
		}

		public void SetOrientation(Quat orientation)
		{
			SetKeyframeValue(m_Orientation, orientation);
		}

		public Quat GetOrientation()
		{
			return m_Orientation.target;
		}

		public void SetTranslation(Vector3 translation)
		{
			SetKeyframeValue(m_Translation, translation);
		}

		public Vector3 GetTranslation()
		{
			return m_Translation.target;
		}

		public void SetScale(Vector3 scale)
		{
			SetKeyframeValue(m_Scale, scale);
		}

		public Vector3 GetScale()
		{
			return m_Scale.target;
		}

		public override void OnPrepare(SpriteGraphics sg)
		{
			if (!GetVisible()) {
				return;
			}
			ForEach(new Node.FunctionForEach(new PrepareNode(sg).func));
		}

		public override void OnDraw(SpriteGraphics sg)
		{
			if (!GetVisible()) {
				return;
			}
			// Push and Pop bracket the children's drawing, so the group's transform applies only
			// between them.
			sg.Push();

			// Composes translation * scale * rotation from the holders' targets, starting from the
			// identity.
			Matrix4 model = Matrix4.identity();
			model *= Matrix4.translation(m_Translation.target);
			model *= Matrix4.scale(m_Scale.target);
			model *= Matrix4.rotation(m_Orientation.target);
			sg.Transform(model);

			ForEach(new Node.FunctionForEach(new DrawNode(sg).func));

			sg.Pop();
		}
	}
}
