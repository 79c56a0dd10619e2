using cynovik;
using cynovik.componentsold;
using general.components;
using sydaro.car;
using sydaro.driveractions;
using sydaro.GameEvent;
using sydaro.layers;
using sydaro.powerups;
using Xunit;

namespace Tests.Rules
{
    [Collection("Application")]
    public class DriverActionTests
    {
        [Fact]
        public void ADriverActionAwardsItsPointsTimesTheCombo()
        {
            NFSScene scene = new NFSScene();
            RaycastDriver player = new RaycastDriver("Player", false);
            Actor car = new Actor("Car");
            car.AddComponent(new EventsComponent());
            player.SetVehicleActor(car);
            scene.SetPlayer(player);
            DriverActionManager manager = new DriverActionManager(scene);
            manager.AddDriverAction(new CheckpointAction(scene, manager, "CheckpointAction"));
            manager.AddDriverAction(new PowerupAction(scene, manager, "PowerupAction"));
            // The component is looked up by its type key.
            EventsComponent events = car.GetComponent<EventsComponent>(EventsComponent.Type());

            // A checkpoint is worth 150.
            events.OnEvent(new BaseEvent((int)GameEvent.TRACK_CROSSED_CHECK_LINE));
            Assert.Equal(150, manager.GetTotalDriverActionPoints());
            Assert.True(manager.GetDriverAction("CheckpointAction").IsActionActive());

            // A powerup that hits is worth 250, doubled as the second action of the combo; nitro is no hit.
            player.PostEvent(new PowerupSuccessEvent(PowerUpID.SpikeStrip, true));
            player.PostEvent(new PowerupSuccessEvent(PowerUpID.Nitro, true));
            // 150 + 250 × 2 = 650. The nitro adds nothing.
            Assert.Equal(650, manager.GetTotalDriverActionPoints());

            // The same action again keeps the multiplier; once the combo times out (3.5 s) it starts anew.
            events.OnEvent(new BaseEvent((int)GameEvent.TRACK_CROSSED_CHECK_LINE));
            // 650 + 150 × 2 = 950: a repeated action keeps the multiplier at two.
            Assert.Equal(950, manager.GetTotalDriverActionPoints());
            // 4000 ms is past the 3.5 s combo window.
            manager.OnUpdate(new Timestep(4000));
            events.OnEvent(new BaseEvent((int)GameEvent.TRACK_CROSSED_CHECK_LINE));
            // 950 + 150 × 1 = 1100: the multiplier is back to one.
            Assert.Equal(1100, manager.GetTotalDriverActionPoints());
        }
    }
}
