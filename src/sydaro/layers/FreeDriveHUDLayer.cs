namespace sydaro.layers
{
    // Free drive's HUD: the race HUD with no goal of its own to show (no timer, position or checkpoints).
    public class FreeDriveHUDLayer : HUDLayer
    {
        public FreeDriveHUDLayer(NFSScene nfsScene, sydaro.event_.RaceComponent raceComponent) : base(nfsScene, raceComponent)
        {
        }
    }
}
