namespace general.math.FrustumPlane
{
	public enum FrustumPlane
	{
		/// <summary>
		/// These values are the plane indices 0 to 5 that IntersectFrustumAABB loops over.
		/// </summary>
		Near = 0,
		Far,
		Left,
		Right,
		Bottom,
		Top
	}
}
