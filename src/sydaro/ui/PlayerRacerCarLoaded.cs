/*
 * A UI event signalling that the player's racer car has loaded. The default value is 0.
 */
using cynovik;

namespace sydaro.ui
{

public class PlayerRacerCarLoaded : UIEvent
{	
	public PlayerRacerCarLoaded() : this(0)
    {
	}

	public PlayerRacerCarLoaded(float value) : base(sydaro.GameEvent.GameEvent.UI_PLAYER_RACER_CAR_LOADED, "_PlayerRacerCarLoaded", value) 
    {
    }
}
}
