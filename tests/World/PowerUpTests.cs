using cynovik;
using cynovik.app;
using cynovik.componentsold;
using cynovik.m3g;
using sydaro.car;
using sydaro.debug;
using sydaro.driveractions;
using sydaro.event_;
using sydaro.event_.description;
using sydaro.layers;
using sydaro.powerups;
using Tests.Screens;
using Xunit;

namespace Tests.GameWorld
{
    [Collection("Application")]
    public class PowerUpTests : System.IDisposable
    {
        /// <summary>
        /// Clears the race layer and closes the layouts, so the next test in the collection starts
        /// without them.
        /// </summary>
        public void Dispose()
        {
            Application.GetApplication().SetRaceLayer(null);
            ScreenLayouts.Close();
        }

        // A road race with the player as its local driver, his power-ups loaded as the race adds him
        private class PlayerRace : RoadRaceComponent
        {
            private RaycastDriver m_Player;

            public PlayerRace(RaycastDriver player)
            {
                m_Player = player;
                // The event points at the flat track that PlaceCar writes, so both use the same
                // track file.
                SetRaceDescription(SceneDeserializer.DeserializePrefab(TrackScene.WriteEvent("powerups", "/published/tracks/flat.scene.sb"), "root",
                    new ObjectCache()).GetComponent<RaceDescriptionComponent>(RaceDescriptionComponent.Type()));
                AddDriver(player);
            }

            /// <summary>
            /// The race treats this driver as the local one.
            /// </summary>
            public override RaycastDriver GetLocalDriver() { return m_Player; }
        }

        [Fact]
        public void APowerUpSpendsItsChargeAndCoolsDownForTheTimeItsTweakSets()
        {
            Application app = ScreenLayouts.View();
            app.PreInit();
            app.InitLoadingLayout();
            // the shipped layouts, which other tests replace with their own
            Assert.True(cynovik.layout.LayoutData.GetInstance().Load("/published/layoutdata/layouts.xml.sb", "/published/fonts"));
            NFSScene scene;
            RaycastDriver player = DrivingTests.PlaceCar(out scene);
            player.SetSounds(new CarSoundComponent(false, false, ""));
            scene.SetPlayer(player);
            PlayerRace race = new PlayerRace(player);
            race.SetNFSScene(scene);
            RaceLayer raceLayer = new RaceLayer(scene, new DriverActionManager(scene), new DeviceInputLayer(), race);
            app.SetRaceLayer(raceLayer);
            // the HUD loads as the loading screen loads it, the render side answering on a thread of its own
            Task task = new Task();
            bool loaded = false;
            // The render loop runs until loaded is set. The finally block sets loaded and joins
            // the thread even when LoadHUD throws, so the loop never outlives the test.
            System.Threading.Thread renders = new System.Threading.Thread(() =>
            {
                while (!loaded)
                {
                    task.UpdateRender(null);
                }
            });
            renders.Start();
            try
            {
                raceLayer.LoadHUD(task);
            }
            finally
            {
                loaded = true;
                renders.Join();
            }
            PowerUpManager powerUps = player.GetPowerUpManager();

            // the jammer charges for its charge-up time (20 s) before it can be used, the oil slick for its own (25 s)
            int chargeMs = (int)(Tweaks.GetJammerChargeupTime() * 1000.0f);
            // 100 ms short of the charge-up time the jammer must refuse to go, and 100 ms past it
            // must be ready. With 20 s, that is 19 900 ms, then 20 100 ms.
            powerUps.Update(new Timestep(chargeMs - 100));
            Assert.False(powerUps.ActivatePowerUp(PowerUpID.Jammer));
            powerUps.Update(new Timestep(200));
            Assert.True(powerUps.IsPowerUpReady(PowerUpID.Jammer));
            Assert.False(powerUps.IsPowerUpReady(PowerUpID.OilSlick));
            // This brings the total to 100 ms past the oil slick's time: 19 900 + 200 + 5 000 = 25
            // 100 ms for 25 s.
            powerUps.Update(new Timestep((int)(Tweaks.GetOilSlickChargeupTime() * 1000.0f) - chargeMs));
            Assert.True(powerUps.IsPowerUpReady(PowerUpID.OilSlick));

            // used, its charge is spent: it cools down for its cool-down time (1 s), and no other power-up may go meanwhile
            Assert.True(powerUps.ActivatePowerUp(PowerUpID.Jammer));
            Assert.True(powerUps.IsPowerUpDischarging(PowerUpID.Jammer));
            int coolMs = (int)(Tweaks.GetJammerCooldownTime() * 1000.0f);
            // With 1 s, 900 ms in it is still discharging, and 1 100 ms in it has finished.
            powerUps.Update(new Timestep(coolMs - 100));
            Assert.True(powerUps.IsPowerUpDischarging(PowerUpID.Jammer));
            Assert.False(powerUps.ActivatePowerUp(PowerUpID.OilSlick));

            // then it charges again, and the oil slick may go
            powerUps.Update(new Timestep(200));
            Assert.False(powerUps.IsPowerUpDischarging(PowerUpID.Jammer));
            Assert.False(powerUps.IsPowerUpReady(PowerUpID.Jammer));
            // Once its cool-down ends, the jammer starts charging up again, so it isn't ready yet.
            Assert.True(powerUps.GetPowerUpState(PowerUpID.Jammer).IsChargingUp());
            Assert.True(powerUps.IsPowerUpReady(PowerUpID.OilSlick));
        }
    }
}
