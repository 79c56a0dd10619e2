/*
 * Maps points between a rotated logical screen and the native surface for 0, 90, -90 or 180
 * degrees counter-clockwise. The constructor fixes the logical size and one matrix up front.
 * Transform pushes integer points through that matrix, and the static factories pick the angle
 * from the native aspect ratio. CreatePerspectiveTransform builds a projection and its inverse on
 * two static Transform objects that every instance shares.
 */
using Vectormath.Aos;
using microedition.m3g;

namespace cynovik
{
	public class Orientation
	{
		public Orientation(int nativeWidth, int nativeHeight, int degrees_ccw)
		{
			m_Transform = Matrix4.identity ();
			m_DegreesCCW = degrees_ccw;
			// Any other angle falls to default, which keeps the native size and an identity
			// matrix. Each case multiplies translation by rotation, so a point is rotated first
			// and then shifted back into range. With 90, (x, y) becomes about (y, nativeWidth -
			// x). With -90 it becomes (nativeHeight - y, x), and with 180 it becomes (nativeWidth
			// - x, nativeHeight - y).
			switch (degrees_ccw)
			{				
			case 90:
				{
					m_Width = nativeHeight;
					m_Height = nativeWidth;
					m_Transform *= Matrix4.translation (new Vector3 (0, nativeWidth, 0));
					m_Transform *= Matrix4.rotationZ (-3.14159265f / 2.0f);
				}
				break;				
			case -90:
				{
					m_Width = nativeHeight;
					m_Height = nativeWidth;
					m_Transform *= Matrix4.translation (new Vector3 (nativeHeight, 0, 0));
					m_Transform *= Matrix4.rotationZ (3.14159265f / 2.0f);
				}
				break;				
			case 180:
				{
					m_Width = nativeWidth;
					m_Height = nativeHeight;
					m_Transform *= Matrix4.translation (new Vector3 (nativeWidth, nativeHeight, 0));
					m_Transform *= Matrix4.rotationZ (3.14159265f);
				}
				break;				
			default:
				{
					m_Width = nativeWidth;
					m_Height = nativeHeight;	
				}
				break;
			}
		}

		static Transform transform = new Transform ();
		static Transform inverseTransform = new Transform ();

		public int GetWidth()
		{
			return m_Width;
		}

		public int GetHeight()
		{
			return m_Height;
		}

		public int GetUntransformedWidth()
		{
			// The ±90 cases undo the swap made by the constructor, so these four angles return the
			// native width. Any other angle returns 0.
			switch (m_DegreesCCW)
				{				
				case 0:	case 180: 	return m_Width; 
				case 90: case -90: 	return m_Height;
			}
			return 0;
		}

		public int GetUntransformedHeight()
		{
			switch (m_DegreesCCW)
			{				
			case 0:	case 180: 	return m_Height; 
			case 90: case -90: 	return m_Width;
			}
			return 0;
		}

		public int GetDegreesCCW()
		{
			return m_DegreesCCW;
		}

		public void Transform(ref int x, ref int y)
		{
			// The (int) casts truncate toward zero, so a result a hair below a whole number lands
			// one lower.
			Vector4 v = m_Transform * new Vector4(x, y, 0, 1);
			x = (int) v.mX;
			y = (int) v.mY;
		}

		public static Orientation GetPortraitLeft(int width, int height)
		{
			// A surface wider than tall gets a 90 degree turn so the logical size becomes taller
			// than wide.
			if (width > height) {
				return new Orientation(width, height, 90);
			} else {
				return new Orientation(width, height, 0);
			}                       
		}

		public static Orientation GetLandscapeLeft(int width, int height)
		{
			if (width > height) {
				return new Orientation (width, height, 0);
			} else {
				return new Orientation (width, height, 90);
			}
		}

		public static Orientation GetLandscapeRight(int width, int height)
		{
			if (width > height) {
				return new Orientation (width, height, 0);
			} else {
				return new Orientation (width, height, -90);
			}
		}		

		public Matrix4 CreatePerspectiveTransform(float fovY, float aspect, float near, float far, out Matrix4 inverse)
		{
			// Both scratch Transforms are reset first. The inverse repeats the same projection and
			// is then inverted in place.
			transform.SetIdentity();			
			transform.PostPerspective(fovY, aspect, near, far);
			
			inverseTransform.SetIdentity ();
			inverseTransform.PostPerspective (fovY, aspect, near, far);
			inverseTransform.Invert ();
			inverse = inverseTransform.GetMatrix();
			
			return new Matrix4 (transform.GetMatrix ());
		}

		public void ApplyCameraTransform(Transform cameraTransform)
		{
		}

		#region Fields 

		Matrix4 m_Transform;
		int m_Width;
		int m_Height;
		int m_DegreesCCW;

		#endregion
	}
}
