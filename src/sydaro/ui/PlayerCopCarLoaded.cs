/*
 * A UI event signalling that the player's cop car has loaded. The default value is 0.
 */
using cynovik;

namespace sydaro.ui
{

public class PlayerCopCarLoaded : UIEvent
{	
	public PlayerCopCarLoaded() : this(0)
    {
	}

	public PlayerCopCarLoaded(float value) : base(sydaro.GameEvent.GameEvent.UI_PLAYER_COP_CAR_LOADED, "_PlayerCopCarLoaded", value) 
    {
    }
}
}
