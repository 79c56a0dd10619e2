using Vectormath.Aos;
using Xunit;

namespace Tests.Maths
{
    public class MatrixTests
    {
        /// <summary>
        /// Each component is compared to 4 decimal places.
        /// </summary>
        static void Near(Vector4 expected, Vector4 actual)
        {
            Assert.Equal(expected.mX, actual.mX, 4);
            Assert.Equal(expected.mY, actual.mY, 4);
            Assert.Equal(expected.mZ, actual.mZ, 4);
            Assert.Equal(expected.mW, actual.mW, 4);
        }

        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.Equal(expected.mX, actual.mX, 4);
            Assert.Equal(expected.mY, actual.mY, 4);
            Assert.Equal(expected.mZ, actual.mZ, 4);
        }

        [Fact]
        public void MatrixTimesInverseIsIdentity()
        {
            // columns of a general (non-affine) matrix, determinant 30
            Matrix4 m = new Matrix4(new Vector4(2f, 0f, 1f, 0f), new Vector4(1f, 3f, 0f, 0f),
                                    new Vector4(0f, 1f, 4f, 1f), new Vector4(5f, 0f, 0f, 1f));
            Matrix4 p = m * Matrix4.inverse(m);
            Matrix4 id = Matrix4.identity();
            Near(id.mCol0, p.mCol0);
            Near(id.mCol1, p.mCol1);
            Near(id.mCol2, p.mCol2);
            Near(id.mCol3, p.mCol3);

            Matrix3 m3 = m.getUpper3x3();
            // The upper 3x3 has columns (2,0,1), (1,3,0) and (0,1,4). Its determinant is (2,0,1) .
            // ((1,3,0) x (0,1,4)) = (2,0,1) . (12,-4,1) = 24 + 1 = 25.
            Assert.Equal(25f, Matrix3.determinant(m3), 4);
            Near(new Vector3(1f, 0f, 0f), (m3 * Matrix3.inverse(m3)).mCol0);
        }

        [Fact]
        public void QuatRotatesVectorLikeItsMatrix()
        {
            // a quarter turn about y takes +x to -z
            Quat q = Quat.rotationY((float)System.Math.PI / 2f);
            Near(new Vector3(0f, 0f, -1f), Quat.rotate(q, new Vector3(1f, 0f, 0f)));
            Near(new Vector3(0f, 0f, -1f), Matrix3.rotationY((float)System.Math.PI / 2f) * new Vector3(1f, 0f, 0f));
            // matrix to quaternion and back
            Near(new Vector3(0f, 0f, -1f), new Matrix3(new Quat(new Matrix3(q))) * new Vector3(1f, 0f, 0f));
            // two quarter turns about z take +x to -x
            Quat z = Quat.rotationZ((float)System.Math.PI / 2f);
            // Multiplying the two quarter turns makes a half turn.
            Near(new Vector3(-1f, 0f, 0f), Quat.rotate(z * z, new Vector3(1f, 0f, 0f)));
        }

        [Fact]
        public void PointTransformedAndBack()
        {
            Matrix4 t = new Matrix4(Quat.rotationY((float)System.Math.PI / 2f), new Vector3(10f, 0f, 0f));
            // (1,2,3) turned a quarter about y is (3,2,-1), moved by +10 in x
            Vector4 p = t * new Point3(1f, 2f, 3f);
            Near(new Vector4(13f, 2f, -1f, 1f), p);
            Near(new Vector4(1f, 2f, 3f, 1f), Matrix4.inverse(t) * p);
            // t is a rotation plus a translation, so orthoInverse must give the same point back as
            // the general inverse.
            Near(new Vector4(1f, 2f, 3f, 1f), Matrix4.orthoInverse(t) * p);
        }

        [Fact]
        public void LookAtViewPutsTheEyeAtTheOriginLookingDownMinusZ()
        {
            // eye 5 m up the z axis and 1 m to the right, looking at (1, 0, 0)
            Matrix4 view = Matrix4.lookAt(new Point3(1f, 0f, 5f), new Point3(1f, 0f, 0f), new Vector3(0f, 1f, 0f));
            // The view matrix sends the eye to the origin. The target, 5 m ahead, lands at z = -5,
            // and a point 2 m above the target keeps y = 2.
            Near(new Vector4(0f, 0f, 0f, 1f), view * new Point3(1f, 0f, 5f));
            Near(new Vector4(0f, 0f, -5f, 1f), view * new Point3(1f, 0f, 0f));
            Near(new Vector4(0f, 2f, -5f, 1f), view * new Point3(1f, 2f, 0f));
        }
    }
}
