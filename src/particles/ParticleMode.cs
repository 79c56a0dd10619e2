/*
 * Holds the configuration of a particle system in two objects: ParticleMode describes each
 * particle's appearance, lifetime, keyframed scale, rotation speed, color and crop, initial
 * rotation, sorting and velocity scaling, and EmissionMode describes where and how fast particles
 * start. ParticleMode only stores values for other code to read. EmissionMode also samples
 * per-particle start values: GetParticleStartPosition picks a point within the emission radius and
 * GetParticleStartVelocity picks a speed and tilts an upward vector into a cone, both drawing from
 * the caller's System.Random.
 */
using cynovik;
using microedition.m3g;

namespace particles
{
	public class ParticleMode
	{
		/// <summary>
		/// Only stored here, together with a factor; NONE is the first member and so the value of
		/// an unset field.
		/// </summary>
		public enum VelocityScalingMode {
			NONE,
			LINEAR,
			QUADRATIC
		}

		private string m_Id;
		private string m_AppearanceId;

		/* Particle appearance */
		private AppearanceBase m_Appearance;
		
		/* Particle life parameters */
		private float m_MeanTimeToLiveMillis;
		private float m_MeanTimeToLiveDeviation;
		
		/* Particle animation sequences */
		private KeyframeSequence m_ScaleSequence;
		private KeyframeSequence m_RotationSpeedSequence;
		private KeyframeSequence m_ColorSequence;
		private KeyframeSequence m_SecondaryColorSequence;
		private KeyframeSequence m_CropSequence;
		
		/* Initial rotations */
		private float m_InitialRotation;
		private float m_InitialRotationDeviation;

		/* Rotation speed parameters */
		private float m_RotationSpeedDeviation;

		/* Other parameters */
		private bool m_Sorted;
		private bool m_NormalizedParticleLife;
		private VelocityScalingMode m_VelocityScalingMode;
		private float m_VelocityScalingFactor;
		
		private ParticleMode(ParticleMode pm) {
		}
		
		public ParticleMode()
		{
			// Defaults: particles live 1000 ms with a 100 ms deviation, all keyframe sequences are
			// absent, there is no initial rotation or rotation deviation, sorting is off and
			// normalized particle life is on.
			SetMeanTimeToLive(1000,100);
			SetScale(null);
			SetRotationSpeed((KeyframeSequence)null);
			SetColor( null);
			m_VelocityScalingMode = VelocityScalingMode.NONE;
			m_InitialRotation = 0;
			m_InitialRotationDeviation = 0;
			m_RotationSpeedDeviation = 0;
			m_Sorted = false;
			m_NormalizedParticleLife = true;
		}

		public ParticleMode(AppearanceBase appearance) {
			// Sets the same life and sequence defaults as the default constructor; the fields it
			// skips keep the language defaults, which equal that constructor's values of 0, false
			// and NONE.
			SetMeanTimeToLive(1000, 100);
			SetScale(null);
			SetRotationSpeed((KeyframeSequence)null);
			SetColor(null);
			this.SetAppearance(appearance);
			m_NormalizedParticleLife = true;
		}
		
		public void SetId(string id)
		{
			m_Id = id;
		}
		
		public string GetId()
		{
			return m_Id;
		}
		
		public void SetAppearance(AppearanceBase appearance)
		{
			m_Appearance = appearance;
		}
		
		public AppearanceBase GetAppearance()
		{
			return m_Appearance;
		}
		public void SetScale(KeyframeSequence sequence)
		{
			m_ScaleSequence = sequence;
		}

		public KeyframeSequence GetScale()
		{
			return m_ScaleSequence;
		}
		
		public void SetColor(KeyframeSequence sequence)
		{
			m_ColorSequence = sequence;
		}
		
		public KeyframeSequence GetColor()
		{
			return m_ColorSequence;
		}
		
		public void SetCrop(KeyframeSequence sequence)
		{
			m_CropSequence = sequence;
		}
		
		public KeyframeSequence GetCrop()
		{
			return m_CropSequence;
		}

		/// <summary>
		/// Stores mean and deviation as given, with no range check.
		/// </summary>
		public void SetMeanTimeToLive(float timeMillis, float deviation)
		{
			m_MeanTimeToLiveMillis = timeMillis;
			m_MeanTimeToLiveDeviation  = deviation;
		}
		
		public float GetMeanTimeToLive()
		{
			return m_MeanTimeToLiveMillis;
		}
		
		public float GetMeanTimeToLiveDeviation()
		{
			return m_MeanTimeToLiveDeviation;
		}
		
		public void SetAppearanceId(string id)
		{
			m_AppearanceId= id;
		}
		
		public string GetAppearanceId()
		{
			return m_AppearanceId;
		}
		
		public void SetInitialRotation(float rotation, float deviation)
		{
			m_InitialRotation = rotation;
			m_InitialRotationDeviation = deviation;
		}
		
		public float GetInitialRotation()
		{
			return m_InitialRotation;
		}
		
		public float GetInitialRotationDeviation()
		{
			return m_InitialRotationDeviation;
		}
		
		/// <summary>
		/// Also resets the rotation speed deviation to 0.
		/// </summary>
		public void SetRotationSpeed(KeyframeSequence sequence) {
			SetRotationSpeed(sequence,0);
		}

		public void SetRotationSpeed(KeyframeSequence sequence, float deviation)
		{
 			m_RotationSpeedSequence = sequence;
			m_RotationSpeedDeviation = deviation;
		}
		
		public KeyframeSequence GetRotationSpeed()
		{
			return m_RotationSpeedSequence;
		}
		
		public float GetRotationSpeedDeviation()
		{
			return m_RotationSpeedDeviation;
		}
		
		public void SetSecondaryColor(KeyframeSequence sequence)
		{
			m_SecondaryColorSequence = sequence;
		}
		
		public KeyframeSequence GetSecondaryColor()
		{
			return m_SecondaryColorSequence;
		}
		
		public void SetVelocityScaling(VelocityScalingMode mode, float factor)
		{
			// The factor is not set by either constructor, so it stays 0 until this is called.
			m_VelocityScalingMode = mode;
			m_VelocityScalingFactor = factor;
		}
		
		public VelocityScalingMode GetVelocityScalingMode()
		{
			return m_VelocityScalingMode;
		}
		
		public float GetVelocityScalingFactor() 
		{
			return m_VelocityScalingFactor;
		}
		
		/* If the "sorted" property is set to true, this system will 
		 * sort the generated particles in descending order according 
		 * to the distance between each particle and the camera (in 
		 * eye space). If the sorted flag is not set, the behavior 
		 * of rendering varies between implementations, and applications 
		 * must not rely on any particular sorting behavior of drawing primitives.
		 */
		public void SetSorted(bool sorted)
		{
			m_Sorted = sorted;
		}

		public bool GetSorted()
		{
			return m_Sorted;
		}
		
		/// <summary>
		/// Both public constructors start this as true.
		/// </summary>
		public void SetUseNormalizedParticleLife(bool use)
		{
			m_NormalizedParticleLife = use;
		}
		
		public bool GetUseNormalizedParticleLife()
		{
			return m_NormalizedParticleLife;
		}
	}

	/// <summary>
	/// Emitter settings; the type derives from Transformable, but the sampling methods below do not
	/// read the inherited transform.
	/// </summary>
	public class EmissionMode : microedition.m3g.Transformable
	{
		/// <summary>
		/// Scratch rotation shared by every instance; GetParticleStartVelocity resets it to
		/// identity before each use, so no state carries between calls.
		/// </summary>
		private static microedition.m3g.Transform transform = new microedition.m3g.Transform();

		private string m_Id;

		private float m_EmissionRate;
		
		private float m_EmissionSpeed;
		private float m_EmissionSpeedDeviation;
		
		private float m_EmissionRadius;
		private float [] m_Acceleration;
		
		private float m_SpreadAngle;
		private float m_SpreadAngleDeviation;
		
		/* Emitter burst */
		// true -> single burst from mesh vertices, false -> normal emissive particle generation
		private bool m_Burst; 
		
		// The time in ms to wait before generating the next batch of particles if true == m_Burst.
		private uint m_BurstDelay;

		private EmissionMode(EmissionMode em) {
		}
		
		/// <summary>
		/// Defaults: speed 1 with deviation 0.1, rate 1, spread angle 10 with deviation 10, radius
		/// 0, no acceleration, continuous emission and no burst delay.
		/// </summary>
		public EmissionMode() {
			m_EmissionRadius = 0;
			m_Acceleration = null;
			SetSpeed(1,0.1f);
			SetRate(1);
			SetSpreadAngle(10,10);
			SetAcceleration( null);
			m_Burst = false;
			m_BurstDelay = 0;
		}
		
		public void SetId(string id)
		{
			m_Id = id;
		}

		public string GetId()
		{
			return m_Id;
		}

		public void SetRate(float rate) 
		{
			m_EmissionRate=rate;
		}
		
		public float GetRate()
		{
			return m_EmissionRate;
		}

		public void SetRadius(float radius) 
		{
			m_EmissionRadius = radius;
		}
		
		public void SetSpeed(float speed, float deviation)
		{
			m_EmissionSpeed = speed;
			m_EmissionSpeedDeviation = deviation;
		}
		
		public float GetSpeed()
		{
			return m_EmissionSpeed;
		}
		
		public float GetSpeedDeviation()
		{
			return m_EmissionSpeedDeviation;
		}
		
		public void SetSpreadAngle(float angle, float deviation)
		{
			m_SpreadAngle = angle;
			m_SpreadAngleDeviation = deviation;
		}
		
		public float GetSpreadAngle()
		{
			return m_SpreadAngle;
		}
		
		public float GetSpreadAngleDeviation() {
			return m_SpreadAngleDeviation;
		}

		/// <summary>
		/// Returns the owned array itself, not a copy, so a caller's changes show up here; null
		/// means no acceleration.
		/// </summary>
		public float[] GetAcceleration() {
			return m_Acceleration;
		}
		
		/// <summary>
		/// Copies the first three values into an array this object owns, allocated once and then
		/// reused; the source needs at least three elements or Array.Copy throws, and null drops
		/// the stored array.
		/// </summary>
		public void SetAcceleration(float[] acceleration) {
			if (acceleration != null) {
				if (m_Acceleration == null) {
					m_Acceleration = new float[3];
				}
				System.Array.Copy(acceleration, m_Acceleration, 3);
			} else if (m_Acceleration != null) {
				m_Acceleration = null;
			}
		}

		public void GetParticleStartPosition(System.Random random, ref float[] position) {
			// Expects an array of at least four elements and writes a homogeneous point with w =
			// 1.
			position[0] = 0;
			position[1] = 0;
			position[2] = 0;
			position[3] = 1;

			// Radius 0 or less leaves the point at the origin; otherwise azimuth is drawn in [0,
			// 2π), elevation in [-π/2, π/2) and distance in [0, radius), then converted from
			// spherical form, e.g. elevation 0, azimuth π/2 and distance 2 give (0, 2, 0).
			if (m_EmissionRadius > 0) {
				float azimuth = (float)random.NextDouble()*2*(float)System.Math.PI;
				float elevation = ((float)random.NextDouble() - 0.5f) * (float)System.Math.PI;
				float distance = (float)random.NextDouble() * m_EmissionRadius;
				position[0] = distance * (float)System.Math.Cos(elevation) * (float)System.Math.Cos(azimuth);
				position[1] = distance * (float)System.Math.Cos(elevation) * (float)System.Math.Sin(azimuth);
				position[2] = distance * (float)(System.Math.Sin(elevation));
			}
		}
		
		public void GetParticleStartVelocity(System.Random random, ref float[] velocity) {
			float random1 = (float)random.NextDouble();
			// The deviation only adds: with the defaults 1 and 0.1 the speed lies in [1, 1.1).
			float veloc = GetSpeed() + random1 * GetSpeedDeviation();
			
			// Starts along +Y with w = 0, marking the vector as a direction; the array needs at
			// least four elements.
			velocity[0] = 0;
			velocity[1] = veloc;
			velocity[2] = 0;
			velocity[3] = 0;

			random1 = (float)random.NextDouble();
			float spreadAngle = GetSpreadAngle();
			float spreadAngleDev = GetSpreadAngleDeviation();
			// Tilt is the spread angle plus or minus its deviation, so 10 and 10 give [0, 20)
			// degrees; spread is a random turn in [-180, 180) degrees about Y.
			float angle = spreadAngle + (2 * random1 - 1) * spreadAngleDev;
			float spread = (2 * (float)random.NextDouble() - 1) * 180;
			
			transform.SetIdentity();
			
			// Post-multiplying means the vector is first tilted about X away from +Y by angle and
			// then turned about Y by spread, giving a cone around +Y.
			transform.PostRotate(spread, 0.0f, 1.0f, 0.0f);
			transform.PostRotate(angle, 1.0f, 0.0f, 0.0f);
			
			transform.TransformVector(ref velocity);
		}
		
		public bool GetBurst() {
			return m_Burst;
		}
		
		public uint GetBurstDelay() {
			return m_BurstDelay;
		}
		
		/// <summary>
		/// This overload also zeroes the burst delay.
		/// </summary>
		public void SetBurst(bool burst) {
			m_Burst = burst;
			m_BurstDelay = 0;
		}
		
		public void SetBurst(bool burst, uint delay) {
			m_Burst = burst;
			m_BurstDelay = delay;
		}
	}
}
