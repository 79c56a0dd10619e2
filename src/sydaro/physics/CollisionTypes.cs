/*
 * Enumerations naming powerups, which side of a car a collision hit, and the enter, stay and exit
 * phases of a collision.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using multiplayer.data;
using sydaro.physics;

namespace sydaro.powerups
{
  /// <summary>
  /// Count is 7 and covers only Overdrive through EMP. The entries after it are numbered 8 to 10.
  /// The three aliases reuse the values 4, 6 and 5, so they cannot be told apart from the entries
  /// they alias.
  /// </summary>
  public enum PowerUpID
  {
      Overdrive,
      OilSlick,
      Jammer,
      Nitro,
      Roadblock,
      SpikeStrip,
      EMP,
      Count,
      SpringyShield,
      MachineGun,
      SpookinatorShield,
      OverdriveCop = Roadblock,
      JammerSpiked = EMP,
      OilSlickSpiked = SpikeStrip,
  };
}

namespace sydaro.physics.CollisionType
{
  public enum CollisionType
  {
    Front,
    Side,
    Back
  };
}

namespace sydaro.physics.CollisionEventState
{
  public enum CollisionEventState
  {
    Enter,
    Stay,
    Exit
  };
}
