using Microsoft.Xna.Framework;

namespace sydaro.track.SpecialObjectType
{
  public enum SpecialObjectType
  {
    Unknown, // dont presume to use 0, it should be a default value since it's not saved in the track file. only here for future-proofing.
    Roadblock,
    SpikeStrip,
    Oilslick,
  };
}

namespace sydaro.physics
{
  public enum GroundMaterial
  {
    Asphalt,
    Cement,
    Gravel,
    Dirt,
    Sand,
    Grass,

    /// <summary>
    /// Equals the number of real materials, six here; new materials go above it so it stays the
    /// count and Unknown stays outside it.
    /// </summary>
    GroundMaterialCount,

    // warning! if an object with "Unknown" ground is added to the track,
    // it will use the enum index as the surface type!
    Unknown,
  };

  public enum GroundMaterialType
  {
    Road,
    Offroad
  };

  public struct GroundMaterialDefinition
  {
    public GroundMaterialType type;
    public GroundMaterial mat;
  };
}
