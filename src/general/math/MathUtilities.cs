/*
 * Stateless float and vector helpers covering clamping and interpolation, Hermite curve sampling,
 * signed angles, a swept-sphere collision test, unit and HSV/RGB colour conversions, and distance
 * and frustum tests for culling. Every method is static and works only on its arguments, so calls
 * need no particular order. The only calls between them are the distance and radius wrappers built
 * on DistanceSquaredBetween and RadiusSquaredToContain. Vectors come from Vectormath.Aos and are
 * combined with its dot, cross and normalize functions. Geometric angles are in radians, while hue
 * is in degrees.
 */
using System;
using Vectormath.Aos;
using cynovik.serialization;
using Object = cynovik.serialization.Object;
using cynovik.math;
using general.math;

namespace general.math
{
    class MathUtilities
    {
        public static Vector3 DeserializeVector(Object object_)
        {
            return new Vector3(object_.GetFloat("X"),
                               object_.GetFloat("Y"),
                               object_.GetFloat("Z"));
        }

        /// <summary>
        /// Maps value to its fraction of the way from start to end, clamping first so the result
        /// stays within 0 to 1 when start is below end. With start 10 and end 20, a value of 15
        /// gives 0.5 and a value of 25 gives 1. A zero-width range returns 1 instead of dividing by
        /// zero.
        /// </summary>
        public static float Normalize(float start, float end, float value)
        {
            if (end == start)
                return 1;

            if (value > end)
                value = end;
            else if (value < start)
                value = start;
            return (value - start) / (end - start);
        }

        /// <summary>
        /// Removes the part of vector that lies along normal. Normal should be unit length;
        /// otherwise the removed part is scaled by its squared length and the result does not lie
        /// in the plane.
        /// </summary>
        public static Vector3 ProjectVectorOnToPlane(Vector3 vector, Vector3 normal)
        {
            return vector - (Vector3.dot(vector, normal) * normal);
        }

        /// <summary>
        /// The dot product is used directly as the cosine, so both vectors should be unit length.
        /// The clamp keeps rounding error from pushing it outside -1..1, where Acos returns NaN.
        /// The angle is made negative when the cross product points away from reference. If the
        /// vectors are parallel, or their cross product is perpendicular to reference, the sign is
        /// 0 and so is the result.
        /// </summary>
        public static float CalculateSignedAngle(Vector3 vector1, Vector3 vector2, Vector3 reference)
        {
            // find the angle before we apply the sign
            float angle = (float)Math.Acos(cynovik.math.math.clamp(Vector3.dot(vector1, vector2), -1f, 1f));
            return angle * Math.Sign(Vector3.dot(Vector3.cross(vector1, vector2), reference));
        }

        public static float Abs(float value)
        {
            return value < 0 ? -value : value;
        }

        public static float Min(float value1, float value2)
        {
            return value1 <= value2 ? value1 : value2;
        }

        private static float Max(float value1, float value2)
        {
            return value1 >= value2 ? value1 : value2;
        }

        /// <summary>
        /// Applies min first and then max, so if min exceeds max the result is max.
        /// </summary>
        public static float Clamp(float value, float min, float max)
        {
            value = value < min ? min : value;
            return value > max ? max : value;
        }

        /// <summary>
        /// t is not clamped, and the float result is cast to byte, which truncates. For example, t
        /// of 0.5 between 0 and 255 gives 127.5, which becomes 127.
        /// </summary>
        public static byte Lerp(float t, byte v1, byte v2)
        {
            return (byte)(v1 + ((v2 - v1) * t));
        }

        public static float Lerp(float t, float v1, float v2)
        {
            return v1 + ((v2 - v1) * t);
        }

        /// <summary>
        /// Inverse of Lerp: value 5 between 0 and 20 gives 0.25. The result is not clamped, so
        /// values outside the range give results below 0 or above 1.
        /// </summary>
        public static float InverseLerp(float value, byte v1, byte v2)
        {
            return (value - v1) / (v2 - v1);
        }

        public static float InverseLerp(float value, float v1, float v2)
        {
            return (value - v1) / (v2 - v1);
        }

        /// <summary>
        /// Rounds halves away from zero, so 2.5 gives 3 and -2.5 gives -3. Zero goes through the
        /// Ceiling branch and stays 0.
        /// </summary>
        public static float Round(float value)
        {
            return (float)(value > 0 ? Math.Floor(value + 0.5f) : Math.Ceiling(value - 0.5f));
        }

        /// <summary>
        /// Rotates about the Y axis and leaves Y unchanged. With an angle of pi/2, (1, 0, 0)
        /// becomes (0, 0, 1).
        /// </summary>
        public static Vector3 RotateVectorYRad(Vector3 vector, float angleRad)
        {
            float sin = (float)Math.Sin(angleRad);
            float cos = (float)Math.Cos(angleRad);

            return new Vector3((cos * vector.mX) - (sin * vector.mZ),
                               vector.mY,
                               (cos * vector.mZ) + (sin * vector.mX));
        }

        //////////////////////////////////////////////////////////////////////////////////////////////////
        // HERMITE SPLINE STUFF
        public static Vector3 HermitePositionInterpolation(float startDistance,
                                                           Vector3 startPosition,
	                                                       Vector3 startTangent,
                                                           float endDistance,
                                                           Vector3 endPosition,
                                                           Vector3 endTangent,
                                                           float t)
        {
            // These are the cubic Hermite basis weights for t in 0..1. At t 0 only h1 is 1, so the
            // start position is returned; at t 1 only h3 is 1, so the end position is returned.
            // The tangents are multiplied by the segment length, endDistance minus startDistance,
            // so they are given per unit of distance and become per unit of t.
            float t2, t3, h1, h2, h3, h4, length;
            t2 = t * t;
            t3 = t2 * t;
            h1 = 2 * t3 - 3 * t2 + 1;
            h2 = t3 - 2 * t2 + t;
            h3 = -2 * t3 + 3 * t2;
            h4 = t3 - t2;
            length = endDistance - startDistance;

            return h1 * startPosition
                + h2 * startTangent * length
                + h3 * endPosition
                + h4 * endTangent * length;
        }

        /// <summary>
        /// Evaluates the derivative of the same Hermite curve, whose weights h1..h4 are the
        /// derivatives of the position weights. The sum is normalized, so only the direction of
        /// travel at t is returned, not the speed.
        /// </summary>
        public static Vector3 HermiteTangentInterpolation(float startDistance,
                                                          Vector3 startPosition,
	                                                      Vector3 startTangent,
                                                          float endDistance,
                                                          Vector3 endPosition,
                                                          Vector3 endTangent,
                                                          float t)
        {
            float t2, h1, h2, h3, h4, length;
            t2 = t * t;
            h1 = 6 * t2 - 6 * t;
            h2 = 3 * t2 - 4 * t + 1;
            h3 = -6 * t2 + 6 * t;
            h4 = 3 * t2 - 2 * t;
            length = endDistance - startDistance;

            return Vector3.normalize(h1 * startPosition
                + h2 * startTangent * length
                + h3 * endPosition
                + h4 * endTangent * length);
        }

        /// <summary>
        /// Two-dimensional form of the position interpolation, with the same weights and length
        /// scaling.
        /// </summary>
        public static Vector2 HermitePositionInterpolation(float startDistance,
                                                           Vector2 startPosition,
                                                           Vector2 startTangent,
                                                           float endDistance,
                                                           Vector2 endPosition,
                                                           Vector2 endTangent,
                                                           float t)
        {
            float t2, t3, h1, h2, h3, h4, length;
            t2 = t * t;
            t3 = t2 * t;
            h1 = 2 * t3 - 3 * t2 + 1;
            h2 = t3 - 2 * t2 + t;
            h3 = -2 * t3 + 3 * t2;
            h4 = t3 - t2;
            length = endDistance - startDistance;

            return h1 * startPosition
                + h2 * startTangent * length
                + h3 * endPosition
                + h4 * endTangent * length;
        }

        /// <summary>
        /// Two-dimensional tangent direction, computed and normalized like the Vector3 form.
        /// </summary>
        public static Vector2 HermiteTangentInterpolation(float startDistance,
                                                          Vector2 startPosition,
                                                          Vector2 startTangent,
                                                          float endDistance,
                                                          Vector2 endPosition,
                                                          Vector2 endTangent,
                                                          float t)
        {
            float t2, h1, h2, h3, h4, length;
            t2 = t * t;
            h1 = 6 * t2 - 6 * t;
            h2 = 3 * t2 - 4 * t + 1;
            h3 = -6 * t2 + 6 * t;
            h4 = 3 * t2 - 2 * t;
            length = endDistance - startDistance;

            return Vector2.normalize(h1 * startPosition
                + h2 * startTangent * length
                + h3 * endPosition
                + h4 * endTangent * length);
        }

        //////////////////////////////////////////////////////////////////////////////////////////////////
        // QUATERNION / ROTATION STUFF
        public static Vector3 InverseTransformDirection(Matrix4 transform, Vector3 direction)
        {
            // Takes the rotation in the upper 3x3 of transform as a quaternion and rotates
            // direction by its conjugate, which is the inverse rotation for a unit quaternion.
            // This turns a world direction into the transform's local space. Translation is not
            // used because only the upper 3x3 is read.
            return Quat.rotate(Quat.conj(new Quat(transform.getUpper3x3())), direction);
        }

        //////////////////////////////////////////////////////////////////////////////////////////////////
        // DIRECTION / ELLIPSE STUFF
        public static float GetSignedAngle(Vector2 a, Vector2 b)
        {
            // det is the z component of the 2D cross product, so Atan2(det, dot) gives the angle
            // from a to b in radians between -pi and pi, positive counterclockwise. For a = (1, 0)
            // and b = (0, 1), det is 1 and dot is 0, giving pi/2. The lengths of a and b do not
            // affect the angle.
            float det = a.mX * b.mY - a.mY * b.mX;
            return (float)Math.Atan2(det, Vector2.dot(a, b));
        }

        public static float GetYawAngleFromVector(Vector3 direction)
        {
            // Yaw about Y, ignoring the Y component: direction (0, 0, -1) gives 0 and (-1, 0, 0)
            // gives pi/2.
            return (float)Math.Atan2(-direction.mX, -direction.mZ);
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////
        // COLLISION STUFF
        public static bool GetMovingSphereCollision(Vector4 sphere1, Vector4 sphere2,
                                                    Vector3 velocity1, Vector3 velocity2,
                                                    ref float outCollisionT)
        {
            // Each sphere holds its centre in XYZ and its radius in W. In sphere1's frame, the
            // spheres touch at time t when a t squared plus 2 b t plus c equals 0, where a = v.v,
            // b = v.p, c = p.p minus r squared, p is the relative position, v the relative
            // velocity and r the combined radius. outCollisionT is written only when true is
            // returned.
            Vector3 relativePosFinal = sphere2.getXYZ() - sphere1.getXYZ();
            Vector3 relativeVelocity = velocity2 - velocity1;
            float combinedRadius = sphere2.mW + sphere1.mW;

            // First check if already overlapped
            float c = Vector3.dot(relativePosFinal, relativePosFinal) - combinedRadius * combinedRadius;
            if (c < 0)
            {
                outCollisionT = 0;
                return true;
            }

            // Check if there is no existing collision, but also the player is not moving at all
            float a = Vector3.dot(relativeVelocity, relativeVelocity);
            // With almost no relative velocity the gap never changes, and a is also the divisor
            // used for t below.
            if (a < 0.001f)
            {
                return false;
            }

            // First check if the player is moving towards the obstacle - if not, there is no
            // need to follow through on the expensive collision calculation.
            float b = Vector3.dot(relativeVelocity, relativePosFinal);
            // A b of zero or more means the gap is constant or widening.
            if (b >= 0)
            {
                return false;
            }

            // Because b is half of the linear coefficient, the discriminant reduces to b squared
            // minus a c. A negative value means the centres never come within the combined radius.
            float d = b * b - a * c;
            if (d < 0)
                return false; // If they don't collide, no need to calculate anything else

            // At this point we know for sure there is a collision
            outCollisionT = (-b - (float)Math.Sqrt(d)) / a;

            // The smaller root is the first moment of contact. For sphere1 at the origin and
            // sphere2 at (10, 0, 0), both with radius 1 and closing at 1 unit per time, a = 1, b =
            // -10, c = 96, d = 4 and t = 8. t has no upper bound, so it can lie beyond the
            // caller's time step.
            return true;
        }


        public static Vector3 ArrayToVector(float[] vector)
        {
            return new Vector3(vector[0], vector[1], vector[2]);
        }

        public static Quat ArrayToQuat(float[] quat)
        {
            return new Quat(quat[0], quat[1], quat[2], quat[3]);
        }
        
        /////////////////////////////////////////////////////////////////////////////////////////////////
        // UNIT CONVERSIONS
        public static float KMHtoMS(float kmh)
        {
            // 0.27778 is 1/3.6 rounded, so converting to m/s and back with MStoKMH is close but
            // not exact.
            return kmh * 0.27778f;
        }

        public static float MStoKMH(float ms)
        {
            return ms * 3.6f;
        }

        public static float MPHtoMS(float mph)
        {
            return mph * 0.44704f;
        }

        public static float MStoMPH(float ms)
        {
            return ms * 2.23693f;
        }

        public static float KmtoMi(float km)
        {
            return km / 1.609344f;
        }

        public static float MitoKm(float mi)
        {
            return mi * 1.609344f;
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////
        // COLOUR CONVERSIONS

        /**

        * Converts HSV to RGB
 
        * assuming h in [0..360], s and v in [0..100]. Output is written to rgbArray as [r, g, b], each 0-255
        * @param h Hue
        * @param s Saturation
        * @param v Value
            */
        public static void ConvertHSVtoRGB(int[] rgbArray, int hueConst, int satConst, int valueConst)
        {
            int hue = hueConst;
            int sat = satConst;
            int value = valueConst;
            // Zero saturation is grey: value, in 0..100, is scaled to 0..255 for all three
            // channels.
            if (sat == 0)
            {
                value = (value * 255) / 100;
                rgbArray[0] = value;
                rgbArray[1] = value;
                rgbArray[2] = value;
                return;
            }
            // Only a hue of 360 or more is adjusted, and it becomes 0 rather than being reduced by
            // modulo, so 400 is treated as 0.
            if (hue >= 360)
            {
                hue = 0;
            }
            // i is the 60-degree sector and f the degrees into it. p, q and t are value times (1 -
            // s), (1 - s f/60) and (1 - s (60 - f)/60), with s as a fraction, computed in integers
            // using 6000 = 60 × 100 and 600000 = 60 × 100 × 100, then scaled to 0..255. For hue
            // 90, saturation 100 and value 100: i is 1, f is 30, p is 0, q is 127 and value is
            // 255, giving (127, 255, 0).
            int i = hue / 60;
            int f = hue - (60 * i);
            int p = (value * (100 - sat) * 255) / 10000;
            int q = (value * (6000 - (f * sat)) * 255) / 600000;
            int t = (value * (6000 - ((60 - f) * sat)) * 255) / 600000;
            value = (value * 255) / 100;

            switch (i)
            {
                case 0:
                    rgbArray[0] = value;
                    rgbArray[1] = t;
                    rgbArray[2] = p;
                    return;
                case 1:
                    rgbArray[0] = q;
                    rgbArray[1] = value;
                    rgbArray[2] = p;
                    return;
                case 2:
                    rgbArray[0] = p;
                    rgbArray[1] = value;
                    rgbArray[2] = t;
                    return;
                case 3:
                    rgbArray[0] = p;
                    rgbArray[1] = q;
                    rgbArray[2] = value;
                    return;
                case 4:
                    rgbArray[0] = t;
                    rgbArray[1] = p;
                    rgbArray[2] = value;
                    return;
                case 5:
                    rgbArray[0] = value;
                    rgbArray[1] = p;
                    rgbArray[2] = q;
                    return;
            }
        }


        /**

     * Converts RGB to HSV
     *

     * @param r Red

     * @param g Green

     * @param b Blue

     * Writes H, S, and V into hsvArray
     hsvArray[0] = H
     hsvArray[1] = S
     hsvArray[2] = V
        */
        public static void ConvertRGBtoHSV(int[] hsvArray, int red, int green, int blue)
        {
            int maxRGB = Math.Max(Math.Max(red, green), blue);
            int minRGB = Math.Min(Math.Min(red, green), blue);
            // Equal channels are grey: hue and saturation are 0, and value is scaled from 0..255
            // to 0..100.
            if (maxRGB == minRGB)
            {
                hsvArray[0] = 0;
                hsvArray[1] = 0;
                hsvArray[2] = (maxRGB * 100) / 255;
                return;
            }
            // hue is built as 60 times the difference of the other two channels plus a sector
            // offset. The offset is pre-multiplied by delta, so one integer division at the end
            // gives degrees.
            int delta = maxRGB - minRGB;
            int hue = 0;
            if (red == maxRGB)
            {
                int unconvertedHue = green - blue;
                hue = 60 * unconvertedHue;
                if (blue > green)
                {
                    // 92160 is 256 × 360, so it makes the sum positive before the division and is
                    // then removed by the modulo.
                    hue += 92160 * delta;
                }
            }
            else if (green == maxRGB)
            {
                int unconvertedHue = blue - red;
                // 30720 is 85 × 360 + 120, so after the modulo it contributes the 120-degree
                // offset of the green sector.
                hue = (60 * unconvertedHue) + (30720 * delta);
            }
            else
            {
                int unconvertedHue = red - green;
                // 61440 is 170 × 360 + 240, so after the modulo it contributes the 240-degree
                // offset of the blue sector.
                hue = (60 * unconvertedHue) + (61440 * delta);
            }
            // Integer division truncates. Red (255, 0, 0) gives hue 0, saturation 100 and value
            // 100, while (255, 128, 0) gives 7680 / 255, which truncates to a hue of 30.
            hsvArray[0] = (hue / delta) % 360;
            hsvArray[1] = 100 - ((100 * minRGB) / maxRGB);
            hsvArray[2] = (maxRGB * 100) / 255;
        }

		/// <summary>
		/// Moves from toward to by delta × timeStep × factor and stops exactly at to instead of
		/// overshooting. From 0 toward 10 with timeStep 0.1 and factor 5, the result is 5. A step
		/// that works out to 0, as with timeStep 0, becomes a whole unit in delta's direction,
		/// still capped at to, so from 0 toward 0.3 jumps straight to 0.3.
		/// </summary>
		public static float InterpFilter(float from, float to, float timeStep, float factor)
		{
			if (from != to)
			{
				float delta = to - from;
				float change = delta * timeStep * factor;
				if (change == 0)
				{
					change = Math.Sign(delta);
				}
				if ((delta > 0 && from + change > to) || (delta < 0 && from + change < to))
				{
					change = delta;
				}
				from += change;
			}
			return from;
		}
		
        //////////////////////////////////////////////////////////////////////////////////////////////////
        // CULLING FRUSTUM STUFF
        public static float DistanceSquaredBetween(Vector3 min, Vector3 max, Vector3 point)
        {
            // On each axis the gap is how far the point lies below min or above max, or 0 inside
            // that span. For min (0, 0, 0), max (1, 1, 1) and point (3, 0.5, -2), the gaps are 2,
            // 0 and 2, giving 8. A point inside the box gives 0.
            float dx = Math.Max(Math.Max(min.mX - point.mX, point.mX - max.mX), 0);
            float dy = Math.Max(Math.Max(min.mY - point.mY, point.mY - max.mY), 0);
            float dz = Math.Max(Math.Max(min.mZ - point.mZ, point.mZ - max.mZ), 0);
            return dx * dx + dy * dy + dz * dz;
        }

        public static float DistanceSquaredBetween(BoundingBox box, Vector3 point)
        {
            return DistanceSquaredBetween(box.GetMin(), box.GetMax(), point);
        }

        public static float DistanceBetween(BoundingBox box, Vector3 point)
        {
            return (float)Math.Sqrt(DistanceSquaredBetween(box, point));
        }

        public static float RadiusSquaredToContain(Vector3 centre, BoundingBox box)
        {
            // The box is expressed relative to centre. Bits 0, 1 and 2 of i then pick min or max
            // on X, Y and Z, so the 8 values of i visit each corner once. The largest squared
            // corner distance is the squared radius of a sphere at centre that holds the whole
            // box.
            Vector3 min_centre = box.GetMin() - centre;
            Vector3 max_centre = box.GetMax() - centre;

            float longest_squared = 0;

            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? min_centre.mX : max_centre.mX,
                                             (i & 2) != 0 ? min_centre.mY : max_centre.mY,
                                             (i & 4) != 0 ? min_centre.mZ : max_centre.mZ);
                float len = Vector3.lengthSqr(corner);
                if (len > longest_squared)
                {
                    longest_squared = len;
                }
            }

            return longest_squared;
        }
        
        public static float RadiusToContain(Vector3 centre, BoundingBox box)
        {
            return (float)Math.Sqrt(RadiusSquaredToContain(centre, box));
        }

        /// <summary>
        /// Returns 1 unless some plane has the box wholly behind it, in which case it returns -1; a
        /// box crossing planes counts as 1. previousPlaneIndex holds the plane that last rejected a
        /// box. It is tested first, at i = -1, and skipped in the 0..5 pass, so repeated queries
        /// often exit after one plane. Passing -1 means there is no such plane, because i = -1 then
        /// matches it and is skipped.
        /// </summary>
        public static int IntersectFrustumAABB(CullingFrustum frustum,
                                               BoundingBox box,
                                               ref int previousPlaneIndex,
                                               float threshold)
        {
            int IN = 1, OUT = -1;

            for (int i = -1; i < 6; i++)
            {
                if (i == previousPlaneIndex)
                    continue;

                int index = i;

                if (i == -1)
                    index = previousPlaneIndex;

                Plane fp = frustum.GetPlane((FrustumPlane.FrustumPlane)index);
                // p is the box corner farthest along the plane normal. If even that corner is more
                // than threshold behind the plane, the whole box is outside, so a positive
                // threshold lets boxes slightly behind a plane still count as in.
                Vector3 p = new Vector3((fp.GetNormal().mX >= 0) ? box.GetMax().mX : box.GetMin().mX,
                                          (fp.GetNormal().mY >= 0) ? box.GetMax().mY : box.GetMin().mY,
                                          (fp.GetNormal().mZ >= 0) ? box.GetMax().mZ : box.GetMin().mZ);

                float product = Vector3.dot(fp.GetNormal(), p) + fp.GetDistance();

                if (product < -threshold)
                {
                    previousPlaneIndex = index;
                    return OUT;
                }
            }

            return IN;
        }
    }
}
