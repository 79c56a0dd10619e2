/*
 * Builds six normalized clipping planes from a combined model-view-projection matrix by adding the
 * matrix's x, y or z row to its w row, or subtracting it. The planes are then served by
 * FrustumPlane index.
 */
using microedition.m3g;
using Vectormath.Aos;
using general.math;
using cynovik.componentsold.transforms;
using System;

namespace general.math {
	public class CullingFrustum {
		public CullingFrustum(Matrix4 modelViewProjectionMatrix) {
			m_Planes = new Plane[6];
            Set(modelViewProjectionMatrix);
		}

		public void Set(Matrix4 modelViewProjectionMatrix) {
			// The loop index is also the array slot, so the case order must match the numeric
			// values of FrustumPlane that GetPlane casts.
			for (int i = 0; i < 6; ++i) {
				Vector4 v = new Vector4(0.0f);
				switch(i) {
				case 0: // Near
					v = modelViewProjectionMatrix.getRow(3) + modelViewProjectionMatrix.getRow(2);
					break;
				case 1: // Far
					v = modelViewProjectionMatrix.getRow(3) - modelViewProjectionMatrix.getRow(2);
					break;
				case 2: // Left
					v = modelViewProjectionMatrix.getRow(3) + modelViewProjectionMatrix.getRow(0);
					break;
				case 3: // Right
					v = modelViewProjectionMatrix.getRow(3) - modelViewProjectionMatrix.getRow(0);
					break;
				case 4: // Bottom
					v = modelViewProjectionMatrix.getRow(3) - modelViewProjectionMatrix.getRow(1);
					break;
				case 5: // Top
					v = modelViewProjectionMatrix.getRow(3) + modelViewProjectionMatrix.getRow(1);
					break;
				}
				
				// The whole vector is divided by the length of its normal part, so the plane's d
				// term is in the same units as the geometry tested against it.
				float vlen = (float)Math.Sqrt(v.mX * v.mX + v.mY * v.mY + v.mZ * v.mZ);
				v = v / vlen;
				m_Planes[i] = new Plane(v);
			}
		}

        public Plane GetPlane(general.math.FrustumPlane.FrustumPlane plane)
        {
			return m_Planes[(int)plane];
		}

        private Plane[] m_Planes;
	}
}
