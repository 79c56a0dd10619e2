namespace sydaro.physics
{
	// moves the physics world's bodies to their new transforms at the end of a physics step
	public abstract class IPhysicsWorldTransformIntegrator
	{
		/// <summary>
		/// The implementation here uses timestep.GetSeconds() as the length of the step.
		/// </summary>
		public abstract void Update( bullet.btDiscreteDynamicsWorld world, cynovik.Timestep timestep );
	}
}
