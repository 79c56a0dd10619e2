/*
 * A car-changed event with the racer car type and name fixed, keeping the id and direction.
 */
using cynovik;

namespace sydaro.ui
{

public class PlayerRacerCarChanged : CarChangedEvent
{
	
	public PlayerRacerCarChanged(string carID, bool driveForward) : base(sydaro.GameEvent.GameEvent.UI_PLAYER_RACER_CAR_CHANGED, "_PlayerRacerCarChanged", carID, driveForward) 
    {
	}
}
}
