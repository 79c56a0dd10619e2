namespace sydaro.multiplayer
{
  /// <summary>
  /// Vector arrays have three entries and the rotation has four, indexed by Element (X, Y, Z, W).
  /// </summary>
  public class PhysicsState
  {
    // index of a component in the vector and quaternion arrays
    public enum Element { X, Y, Z, W };

    // Rigid body
    public float angularDamping;
    public float[] worldPosition = new float[3];
    public float[] localRotation = new float[4];
    public float[] linearVelocity = new float[3];
    public float[] angularVelocity = new float[3];
    public float[] linearFactor = new float[3];
  };
}
