/*
 * Holds four power-up state slots, and GetIndex maps pairs of power-ups onto one slot each.
 */
namespace sydaro.multiplayer
{
  using sydaro.powerups;

  public class PowerupManagerUpdate
  {
    public PowerupStateUpdate[] powerup = new PowerupStateUpdate[4];

    public PowerupStateUpdate GetPowerupStateUpdate(PowerUpID id)
    {
      return powerup[GetIndex(id)];
    }

    public int GetIndex(PowerUpID id)
    {
      switch (id)
      {
        case PowerUpID.Overdrive:
        case PowerUpID.Roadblock:
          return 0;
        case PowerUpID.OilSlick:
        case PowerUpID.SpikeStrip:
          return 1;
        case PowerUpID.Jammer:
        case PowerUpID.EMP:
          return 2;
        default:
          // Any other ID, nitro included, shares the last slot; pairs such as Jammer and EMP both
          // read slot 2.
          return 3;
      }
    }
  };
}
