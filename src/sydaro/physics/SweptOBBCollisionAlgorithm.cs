namespace sydaro.physics
{
	using System;
	using Vectormath.Aos;

	public class SweptOBBCollisionAlgorithm
	{
		// Time of first contact, as a fraction of the given moves, of two oriented boxes that move without
		// turning: the separating axes of the boxes, each giving the span of time over which the moving
		// projections overlap.
		public static bool CalculateTimeOfImpact( Vector3 halfExtentsA, Transform3 transformA, Vector3 velocityA,
												  Vector3 halfExtentsB, Transform3 transformB, Vector3 velocityB, ref float time )
		{
			Vector3[] axesA = { transformA.mCol0, transformA.mCol1, transformA.mCol2 };
			Vector3[] axesB = { transformB.mCol0, transformB.mCol1, transformB.mCol2 };
			Vector3 offset = transformB.getTranslation() - transformA.getTranslation();
			Vector3 velocity = velocityB - velocityA;
			float first = 0.0f;
			float last = 1.0f;

			// Fifteen candidate separating axes: the three face normals of A, the three of B, then
			// nine edge cross products. For i = 10 this is axesA[1] x axesB[1].
			for( int i = 0; i < 15; ++i )
			{
				Vector3 axis = i < 3 ? axesA[ i ] : ( i < 6 ? axesB[ i - 3 ] : Vector3.cross( axesA[ ( i - 6 ) / 3 ], axesB[ ( i - 6 ) % 3 ] ) );
				// Near-parallel edges give a near-zero cross product, which cannot separate
				// anything. Face axes already cover that case.
				if( Vector3.lengthSqr( axis ) < 1e-6f )
				{
					continue;
				}
				// The axis is not normalised, but radius, distance and speed all scale by its
				// length, so the time ratios are unaffected. Box axes are taken as unit columns.
				float radius = 0.0f;
				for( int k = 0; k < 3; ++k )
				{
					radius += Math.Abs( Vector3.dot( axesA[ k ], axis ) ) * halfExtentsA.getElem( k );
					radius += Math.Abs( Vector3.dot( axesB[ k ], axis ) ) * halfExtentsB.getElem( k );
				}
				float distance = Vector3.dot( offset, axis );
				float speed = Vector3.dot( velocity, axis );
				// With no relative motion along this axis, the projections either never meet or
				// overlap for the whole move.
				if( Math.Abs( speed ) < 1e-9f )
				{
					if( Math.Abs( distance ) > radius )
					{
						return false;
					}
					continue;
				}
				// These are the times when the centre gap equals plus or minus the radius. Radius
				// 2, distance 5 and speed -10 give 0.7 and 0.3, swapped to [0.3, 0.7].
				float enter = ( -radius - distance ) / speed;
				float leave = ( radius - distance ) / speed;
				if( enter > leave )
				{
					float swap = enter; enter = leave; leave = swap;
				}
				// Because first starts at 0, boxes that already overlap report time 0. Because
				// last starts at 1, hits are limited to this move.
				first = Math.Max( first, enter );
				last = Math.Min( last, leave );
				if( first > last )
				{
					return false;
				}
			}

			// time is written only on a hit.
			time = first;
			return true;
		}
	}
}
