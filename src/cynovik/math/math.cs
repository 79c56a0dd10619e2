/*
 * Static float helpers built on Vectormath.Aos. They cover angle conversion, normalising and
 * interpolation, clamping and alignment, rotation and matrix construction, 2D line-side tests, and
 * projection between world, view, clip and screen space. clipToView and viewToWorld chain into
 * clipToWorld, which screenRay uses; worldToScreen goes the other way with a combined
 * view-projection matrix.
 */
using System;
using Vectormath.Aos;

namespace cynovik.math
{
    public class math
    {
        public const float M_PI = (float) Math.PI;

        /// <summary>
        /// Returns 0 for 0 and for -0, since both compare equal to 0. NaN fails both tests and
        /// returns -1.
        /// </summary>
        public static float sign(float n)
        {
            if (n == 0.0f) return 0.0f;
            return n > 0.0f ? +1 : -1;
        }

        public static float clamp(float value, float min, float max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        public static int clamp(int value, int min, int max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        public static float fabs(float aValue)
        {
            return (aValue >= 0.0f) ? aValue : (-aValue);
        }

        /// <summary>
        /// Rounds offset up to the next multiple of align. For offset 13 and align 8: 13%8=5, then
        /// 8-5=3, then 3%8=3, giving 16. An offset of 16 gives (8-0)%8=0 and stays 16. An align of
        /// zero throws DivideByZeroException.
        /// </summary>
        public static int align(int offset, int align)
        {
            return offset + ((align - (offset % align)) % align);
        }

        /// <summary>
        /// Multiplies in yaw, pitch, roll order: a negated yaw about Y, then pitch about X, then
        /// roll about Z.
        /// </summary>
        public static Quat eulerRotation(float yawRadians, float pitchRadians, float rollRadians)
        {
            Quat orientation = Quat.identity();
            orientation = orientation * Quat.rotationY(-yawRadians);
            orientation = orientation * Quat.rotationX(pitchRadians);
            orientation = orientation * Quat.rotationZ(rollRadians);
            return orientation;
        }

        public static float radians(float degrees)
        {
            return degrees * M_PI / 180.0f;
        }
        public static float degrees(float radians)
        {
            return radians * 180.0f / M_PI;
        }

        /// <summary>
        /// Adds or subtracts 2π until the value lies in [-π, π]. A large input takes one pass of
        /// the loop per full turn.
        /// </summary>
        public static float normaliseAngleRadians(float radians)
        {
            while (radians < -(M_PI))
                radians += M_PI * 2;
            while (radians > M_PI)
                radians -= M_PI * 2;
            return radians;
        }

        public static float normaliseAngleDegrees(float degrees)
        {
            if (degrees > 180.0f)
            {
                // Removes whole turns in one step, with at least one. For 540: (180+540)/360=2, so
                // 540-720=-180. For 190: 370/360 truncates to 1, giving -170. Inputs in [-180,
                // 180] are left as they are.
                degrees -= Math.Max(1, (int)((180.0f + degrees) / 360.0f)) * 360.0f;
            }
            else if (degrees < -180.0f)
            {
                degrees += Math.Max(1, (int)((180.0f - degrees) / 360.0f)) * 360.0f;
            }
            return degrees;
        }
        
        /// <summary>
        /// Interpolates along the shorter arc. For start 3.0 and end -3.0, the gap of 6 is more
        /// than π and normalising changes nothing, so end becomes about 3.283. At progress 0.5 the
        /// result is about 3.14, not 0.
        /// </summary>
        public static float calculateAngleInterpolationRadians(float startRad, float endRad, float progress) {
            if (M_PI < fabs(startRad - endRad)) {
                startRad = normaliseAngleRadians(startRad);
                endRad = normaliseAngleRadians(endRad);
                if (M_PI < fabs(startRad - endRad)) {
                    if (startRad < endRad) {
                        startRad += 2 * M_PI;
                    } else {
                        endRad += 2 * M_PI;
                    }
                }
            }
            return startRad + progress * (endRad - startRad);
        }
        
        /// <summary>
        /// Writes the matrix row by row: the element in row r and column c goes to outArray[4r+c],
        /// so each mColN fills column N. outArray needs at least 16 entries.
        /// </summary>
        public static void copyMatrix4ToFloatArray(Matrix4 matrix, ref float[] outArray)
        {
            Vector4 row1 = matrix.mCol0;
            outArray[0] = row1.mX;
            outArray[4] = row1.mY;
            outArray[8] = row1.mZ;
            outArray[12] = row1.mW;

            Vector4 row2 = matrix.mCol1;
            outArray[1] = row2.mX;
            outArray[5] = row2.mY;
            outArray[9] = row2.mZ;
            outArray[13] = row2.mW;

            Vector4 row3 = matrix.mCol2;
            outArray[2] = row3.mX;
            outArray[6] = row3.mY;
            outArray[10] = row3.mZ;
            outArray[14] = row3.mW;

            Vector4 row4 = matrix.mCol3;
            outArray[3] = row4.mX;
            outArray[7] = row4.mY;
            outArray[11] = row4.mZ;
            outArray[15] = row4.mW;
        }
        
        public static void matrix4PostTranslate(ref Matrix4 matrix, Vector3 translation)
        {
            float x = translation.mX;
            float y = translation.mY;
            float z = translation.mZ;
            Vector4 xAxisLocal = matrix.mCol0;
            Vector4 yAxisLocal = matrix.mCol1;
            Vector4 zAxisLocal = matrix.mCol2;
            Vector4 tLocal = matrix.mCol3;

            // Adds x, y and z times the local axes to the translation column, which moves the
            // origin along the matrix's own axes. For an affine matrix this matches
            // right-multiplying by a translation.
            tLocal.mX = tLocal.mX + (x * xAxisLocal.mX + y * yAxisLocal.mX + z * zAxisLocal.mX);
            tLocal.mY = tLocal.mY + (x * xAxisLocal.mY + y * yAxisLocal.mY + z * zAxisLocal.mY);
            tLocal.mZ = tLocal.mZ + (x * xAxisLocal.mZ + y * yAxisLocal.mZ + z * zAxisLocal.mZ);
            matrix.mCol3 = tLocal;
        }

        public static void matrix4PostRotate(ref Matrix4 matrix, float degrees, Vector3 axis)
        {
            // Degrees are converted to radians. The rotation is post-multiplied, so it turns about
            // the matrix's local axis.
            matrix = matrix * Matrix4.rotation(degrees / 180.0f * M_PI, axis);
        }

        /// <summary>
        /// Builds a camera-to-world frame with columns u, v, n and the eye position. n points from
        /// the target to the eye, so the camera looks along -n. v is recomputed so the three axes
        /// are orthogonal. upVec must not be parallel to n, or the cross product is zero.
        /// </summary>
        public static Matrix4 lookAt(Point3 eyePos, Point3 lookAtPos, Vector3 upVec)
        {
            Matrix4 lookatMatrix;
            
            Vector3 u, v, n;
            v = Vector3.normalize(upVec);
            n = Vector3.normalize(eyePos - lookAtPos);
            u = Vector3.normalize(Vector3.cross(v, n));
            
            v = Vector3.cross(n, u);
            lookatMatrix = 
                new Matrix4(new Vector4(u),
                            new Vector4(v),
                            new Vector4(n),
                            new Vector4(eyePos));
            return lookatMatrix;
        }

        /// <summary>
        /// Uses x and y only. It returns 1 if the point lies above the line through p0 and p1 (its
        /// y is greater than the line's y at the same x), -1 if below, and 0 if on it. For a
        /// vertical line it compares x, and points to the right give 1. Example: p0=(0,0),
        /// p1=(2,2), point=(1,3) gives slope 1 and pred 2, so the result is 1.
        /// </summary>
        public static int isPointInsideLine2D(Vector3 point, Vector3 p0, Vector3 p1)
        {
            float mx = p0.mX,
                Mx = p1.mX,
                my = p0.mY,
                My = p1.mY;
            float pred;
            if (Mx != mx)
            {
                var m = (My - my) / (Mx - mx);
                pred = point.mY - my - m * (point.mX - mx);
            }
            else
            {
                pred = 0;
                if (point.mX < mx) pred = -1;
                else if (point.mX > mx) pred = 1;
            }
            if (pred < 0)
                return -1;
            else if (pred > 0)
                return 1;
            return 0;
        }

        /// <summary>
        /// Same test on integer coordinates, done in float so the slope keeps its fraction.
        /// </summary>
        public static int isPointInsideLine2D(int x, int y, int xp0, int yp0, int xp1, int yp1)
        {
            float mx = xp0,
                Mx = xp1,
                my = yp0,
                My = yp1;
            float pred;
            if (Mx != mx)
            {
                var m = (My - my) / (Mx - mx);
                pred = y - my - m * (x - mx);
            }
            else
            {
                pred = 0;
                if (x < mx) pred = -1;
                else if (x > mx) pred = 1;
            }
            if (pred < 0)
                return -1;
            else if (pred > 0)
                return 1;
            return 0;
        }

        private static Vector3 clipToView(Vector3 value, Matrix4 invProjectionTransform)
        {
            Vector4 worldClipSpace = new Vector4(value);
            // w is set to 1 before the inverse transform and divided out afterwards (the
            // perspective divide). A w of 0 after the transform gives infinite components.
            worldClipSpace.mW = 1.0F;
            invProjectionTransform.transform(ref worldClipSpace);

            Vector3 result = new Vector3(worldClipSpace.mX / worldClipSpace.mW
                                        ,worldClipSpace.mY / worldClipSpace.mW
                                        ,worldClipSpace.mZ / worldClipSpace.mW);
            
            return result;
        }

        private static Vector3 viewToWorld(Vector3 value, Matrix4 invViewTransform)
        {
            Vector4 worldClipSpace = new Vector4(value);
            worldClipSpace.mW = 1.0F;
            invViewTransform.transform(ref worldClipSpace);

            Vector3 result = new Vector3(worldClipSpace.mX / worldClipSpace.mW
                                        , worldClipSpace.mY / worldClipSpace.mW
                                        , worldClipSpace.mZ / worldClipSpace.mW);

            return result;
        }

        private static Vector3 clipToWorld(Vector3 value, Matrix4 invProjectionTransform, Matrix4 invViewTransform)
        {
            Vector3 worldClipSpace = clipToView(value, invProjectionTransform);

            Vector3 result = viewToWorld(worldClipSpace, invViewTransform);

            return result;
        }

        private Ray3D screenRay(float pointerx, float pointery, int screenwidth, int screenheight,
                                     Matrix4 invProjectionTransform, Matrix4 invViewTransform) 
        {
            // Maps pixels to normalised device coordinates in [-1, 1], with y flipped because
            // screen y grows downward. For a width of 800, pointer x 400 maps to 0.
            float x = (float)(pointerx) / screenwidth * 2.0f - 1.0f;
            float y = -((float)(pointery) / screenheight * 2.0f - 1.0f);

            // z of -1 and 1 are taken as the near and far planes. The ray starts at the near point
            // and points toward the far point.
            Vector3 worldnear= new Vector3(x, y, -1);
            Vector3 near= clipToWorld(worldnear, invProjectionTransform, invViewTransform);

            Vector3 worldfar= new Vector3(x, y, 1);
            Vector3 far= clipToWorld(worldfar, invProjectionTransform, invViewTransform);

            Vector3 dir= Vector3.normalize(far - near);
            
            Ray3D ray= new Ray3D(near, dir);
            
            return ray;
        }

        public static Vector3 worldToScreen(Vector3 world, int screenWidth, int screenHeight, Matrix4 viewProjTransform)
        {
            // These hold the full screen size; the centre is found by the multiplications by 0.5
            // below.
            float screenCenterWidth = (float) screenWidth;
            float screenCenterHeight = (float) screenHeight;
            float screenX = 0.0f;
            float screenY = 0.0f;
            float screenZ;

            Vector4 clipSpace = new Vector4(world, 1.0f);
            viewProjTransform.transform(ref clipSpace);
            var cw = clipSpace.mW;

            float invw = 1.0F / cw;

            float ndcX = clipSpace.mX * invw;
            float ndcY = clipSpace.mY * invw;

            // Screen x is centre plus ndcX times half the width. For width 800 and ndcX 0.5, that
            // is 400+200=600. For y the sign is flipped.
            screenX += screenCenterWidth * 0.5f;
            screenX += ndcX * screenCenterWidth * 0.5f;
            screenY += screenCenterHeight * 0.5f;
            screenY += -ndcY * screenCenterHeight * 0.5f;

            // Returns clip-space z before the divide by w, not a normalised depth.
            screenZ = clipSpace.mZ;

            return new Vector3(screenX, screenY, screenZ);
        }

        /// <summary>
        /// Returns the signed angle from a to b in radians. It is the raw difference of the two
        /// directions and is not normalised, so it can reach beyond ±π. A zero vector counts as
        /// pointing at -π/2.
        /// </summary>
        public static float angleBetween(Vector2 a, Vector2 b)
        {
            float angle1, angle2;

            if (b.mX == 0)
            {
                if (b.mY > 0) angle1 = M_PI / 2.0f; else angle1 = -M_PI / 2.0f;
            }
            else
            {
                angle1 = (float)Math.Atan2(b.mY, b.mX);
            }

            if (a.mX == 0)
            {
                if (a.mY > 0) angle2 = (float)Math.PI / 2.0f; else angle2 = -(float)Math.PI / 2.0f;
            }
            else
            {
                angle2 = (float) Math.Atan2(a.mY, a.mX);
            }

            return angle1 - angle2;
        }

        public static float angleBetween(Vector3 a, Vector3 b)
        {
            float cos = Vector3.dot(a, b);
            // For a zero-length vector the divisor becomes 1, the dot product is 0, and the result
            // is acos(0), which is π/2.
            float v = (float) Math.Sqrt(Vector3.lengthSqr(a) * Vector3.lengthSqr(b));
            if (v == 0.0f) v = 1.0f;
            cos /= v;
            return (float)Math.Acos(cos);
        }
    }
}
