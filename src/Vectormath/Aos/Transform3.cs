using System;

namespace Vectormath.Aos
{
	// A 3x4 affine transformation: a 3x3 upper part and a translation
	public struct Transform3
	{

		/// <summary>
		/// The three columns of tfrm become the upper 3x3 and translateVec becomes the fourth
		/// column.
		/// </summary>
		public Transform3( Matrix3 tfrm, Vector3 translateVec )
		{
			this.mCol0 = tfrm.mCol0;
			this.mCol1 = tfrm.mCol1;
			this.mCol2 = tfrm.mCol2;
			this.mCol3 = translateVec;
		}

		public Matrix3 getUpper3x3()
		{
			return new Matrix3( mCol0, mCol1, mCol2 );
		}

		public Vector3 getTranslation()
		{
			return mCol3;
		}

		// Multiply a 3x4 transformation matrix by a 3-D point
		public static Point3 operator *( Transform3 first, Point3 pnt )
		{
			// The upper 3x3 is applied first and the translation added after, so the origin point
			// maps to mCol3.
			Vector3 v = first.getUpper3x3() * new Vector3( pnt ) + first.mCol3;
			return new Point3( v );
		}

		public Vector3 mCol0;
		public Vector3 mCol1;
		public Vector3 mCol2;
		public Vector3 mCol3;
	}
}
