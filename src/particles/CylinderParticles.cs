/*
 * Builds the two axes of each particle quad so the quad stretches along the particle's velocity
 * and turns about that line to face the camera. CalculatePolygons takes the up axis from the
 * velocity direction and the side axis from its cross product with the camera-to-particle ray. It
 * then sizes both axes from the given inputs, optionally shrinking slow particles. GetXYDimensions
 * reads quad sizes from the particle mode's scale curve. The static arrays are scratch space
 * shared by every instance.
 */
using System;
using microedition.m3g;

namespace particles
{ 
	public class CylinderParticles : QuadParticles
	{	
		static float[] camerapos = new float[3];
		static float[] posray = new float[4];
		static float[] scale = new float[2];
		
		CylinderParticles(CylinderParticles cp) : base(cp)
		{
		}
		
		/**
		 * Constructs new instance of Particles with given parameters.
		 *
		 * @param maxParticleCount Maximum number of Particles that can co-exist in this instance.
		 * @param particleMode ParticleMode instance to be used.
		 * @param emitter Emitter instance to be used.
 	 	 */
		public CylinderParticles(int maxParticleCount, ParticleMode particleMode, Emitter emitter)
		: base(maxParticleCount, particleMode, emitter)
		{
		}
		
		public override void CalculatePolygons(
				int index, float life, float lifepct, 
				ref float[] upvector, ref float[] sidevector,
            	float xinput, float yinput, 
				Transform cameraTransform, Transform invCameraTransform,
            	float[] position, int position_pos, float[] velocity, int velocity_pos)
		{
			upvector[0] = velocity[velocity_pos + 0];
			upvector[1] = velocity[velocity_pos + 1];
			upvector[2] = velocity[velocity_pos + 2];

			// Only the camera's translation is used as its position.
			cameraTransform.GetTranslate(ref camerapos[0],ref camerapos[1],ref camerapos[2]);

			posray[0] = position[position_pos + 0] - camerapos[0];
			posray[1] = position[position_pos + 1] - camerapos[1];
			posray[2] = position[position_pos + 2] - camerapos[2];
			posray[3] = 0.0f;

			// The side axis is the cross product ray × velocity, so it is perpendicular to both.
			// It is zero when the particle moves straight along the view ray.
			sidevector[0] = posray[1] * upvector[2] - posray[2] * upvector[1];
			sidevector[1] = posray[2] * upvector[0] - posray[0] * upvector[2];
			sidevector[2] = posray[0] * upvector[1] - posray[1] * upvector[0];
			sidevector[3] = 0.0f;

			float velocitymagn = (float) System.Math.Sqrt(
				(velocity[velocity_pos + 0] * velocity[velocity_pos + 0]) +
				(velocity[velocity_pos + 1] * velocity[velocity_pos + 1]) +
				(velocity[velocity_pos + 2] * velocity[velocity_pos + 2]));
			// A zero velocity or side vector is left as is rather than divided by zero, so that
			// axis stays zero.
			if (velocitymagn > 0.0f){
				float scale = 1.0f / velocitymagn;
				upvector[0] *= scale;
				upvector[1] *= scale;
				upvector[2] *= scale;
			}

			float sidemagn = (float) System.Math.Sqrt(
				(sidevector[0] * sidevector[0]) +
				(sidevector[1] * sidevector[1]) +
				(sidevector[2] * sidevector[2]));
			if (sidemagn > 0.0f){
				float scale = 1.0f / sidemagn;
				sidevector[0] *= scale;
				sidevector[1] *= scale;
				sidevector[2] *= scale;
			}

			float yscaling = yinput;
			float xscaling = xinput;

			if (GetParticleMode().GetVelocityScalingMode () != ParticleMode.VelocityScalingMode.NONE)
			{
				float scale = 1.0f;
				// Slow particles shrink: with a factor of 10 and speed 5, both sizes scale by 0.5,
				// or by 0.25 in QUADRATIC mode. At or above the factor, they keep full size. Here
				// the local scale hides the static scale array.
				if (velocitymagn < GetParticleMode().GetVelocityScalingFactor()) {
					scale = System.Math.Max(0.0f, System.Math.Min(velocitymagn / GetParticleMode().GetVelocityScalingFactor(), 1.0f));
					if (GetParticleMode().GetVelocityScalingMode () == ParticleMode.VelocityScalingMode.QUADRATIC) scale *= scale;
					yscaling *= scale;
					xscaling *= scale;
				}
			}

			upvector[0] *= -yscaling;
			upvector[1] *= -yscaling;
			upvector[2] *= -yscaling;

			sidevector[0] *= -xscaling;
			sidevector[1] *= -xscaling;
			sidevector[2] *= -xscaling;
		}

		public override void GetXYDimensions(
			int index, float life, 
			float lifepct, float[] velocity, int velocity_pos,
			ref float xdim, ref float ydim)
		{     
			float arcLength = 0.5f;

			float secondDim = 0.5f;

			// Without a scale curve, both dimensions default to 0.5. A two-component curve gives
			// separate sizes, while a single component is used for both. With normalized life, the
			// sample time is lifepct × 10000.
			if (GetParticleMode().GetScale() != null){

				if (GetParticleMode().GetScale().GetComponentCount() == 2){

					if (GetParticleMode().GetUseNormalizedParticleLife()){
						GetParticleMode().GetScale().Sample(lifepct * 10000.0f, 0, ref scale);
					}else{
						GetParticleMode().GetScale().Sample(life, 0, ref scale);
					}

					arcLength = scale[0];
					secondDim = scale[1];

				}else{

					if (GetParticleMode().GetUseNormalizedParticleLife()){
						arcLength = GetParticleMode().GetScale().Sample(lifepct * 10000.0f, 0);
					}else{
						arcLength = GetParticleMode().GetScale().Sample(life, 0);
					}

					secondDim = arcLength;
				}	
			}

			// Both results are returned negated.
			ydim = -arcLength;
			xdim = -secondDim;
		}
	}

}
