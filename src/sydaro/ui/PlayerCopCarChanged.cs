/*
 * A car-changed event with the cop car type and name fixed, keeping the id and direction.
 */
using cynovik;
using cynovik.serialization;

namespace sydaro.ui
{

public class PlayerCopCarChanged:CarChangedEvent
{
	
	public PlayerCopCarChanged(string carID, bool driveForward) : base(sydaro.GameEvent.GameEvent.UI_PLAYER_COP_CAR_CHANGED, "_PlayerCopCarChanged", carID, driveForward) 
    {
	}
}
}
