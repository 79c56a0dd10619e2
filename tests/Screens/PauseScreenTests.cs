using System.Collections.Generic;
using cynovik;
using cynovik.app;
using cynovik.componentsold;
using cynovik.layout;
using general.components;
using sydaro.car;
using sydaro.driveractions;
using sydaro.event_;
using sydaro.gamedata;
using sydaro.gamedata.ProgressionType;
using sydaro.layers;
using sydaro.mainmenu;
using sydaro.ui;
using Xunit;

namespace Tests.Screens
{
    [Collection("Application")]
    public class PauseScreenTests : System.IDisposable
    {
        public void Dispose()
        {
            ScreenLayouts.Close();
        }

        // The pause screen over a race, with its radial menu: the active item above the menu's axis,
        // the next one to its right; and the confirmation dialog that quitting asks.
        private static void LoadPauseLayouts()
        {
            // The active item's point (200, 450) sits 150 above the rotation axis (200, 600). The
            // next item's point is at (290, 500).
            new ScreenLayouts()
                .Layout("HUD_PAUSE")
                    .Boxes("HLP_PAUSE", "BTN_PLAY", "BTN_PLAY_BG", "HUD_VIGNETTE", "HUD_PAUSE_MULTIPLAYER")
                .Layout("UI_RADIAL_MENU")
                    .Point("POS_BTN_ROT_AXIS", 200, 600)
                    .Point("POS_BTN_CNTR", 200, 450)
                    .Point("POS_BTN_CNTR_NEXT", 290, 500)
                    .At("IMAGE", "ARROW_GLOW1", 100, 700)
                    .At("IMAGE", "ARROW_GLOW2", 300, 700)
                    .Images("RADIAL_LINE1", "RADIAL_LINE2", "RADIAL_LINE3")
                .Layout("UI_RADIAL_BUTTON")
                    .Images("BTN_RADIAL_FILL", "BTN_RADIAL_RING", "ICON_OPTIONS", "ICON_HELP", "ICON_RESTART", "ICON_QUIT")
                    .At("STRETCH", "BTN_GLOW", 0, 0)
                .Layout("UI_CONFIRMATION")
                    .Sub("BG_TEXT", "UI_DIALOG_BACK")
                    .Boxes("CONFIRMATION")
                    .Sub("BTN_CANCEL", "UI_DIALOG_BUTTON")
                    .Sub("BTN_OK_GREEN", "UI_DIALOG_BUTTON")
                .Layout("UI_DIALOG_BACK")
                    .Boxes("BACK")
                .Layout("UI_DIALOG_BUTTON")
                    .Boxes("FILL")
                .Load();
        }

        // A road race whose local driver the event loader has loaded.
        private class PlayerRace : RoadRaceComponent
        {
            private RaycastDriver m_Player;

            public PlayerRace(RaycastDriver player) { m_Player = player; }

            /// <summary>
            /// The pause screen and the race layer get the test's driver through this override.
            /// </summary>
            public override RaycastDriver GetLocalDriver() { return m_Player; }
        }

        // A race the way the event loader leaves it: a scene with the player's car, its race rules and the race layer.
        private static RaceLayer StartRace(Application app)
        {
            NFSScene scene = new NFSScene();
            RaycastDriver player = new RaycastDriver("Player", false);
            Actor car = new Actor("Car");
            car.AddComponent(new EventsComponent());
            player.SetVehicleActor(car);
            scene.SetPlayer(player);
            RoadRaceComponent race = new PlayerRace(player);
            race.SetNFSScene(scene);
            RaceLayer raceLayer = new RaceLayer(scene, new DriverActionManager(scene), new DeviceInputLayer(), race);
            // The race layer is registered with the application, where the pause screen finds it
            // to pause.
            app.SetRaceLayer(raceLayer);
            return raceLayer;
        }

        // Quits the race from the pause screen over it as the player does; gives the task of the loading screen that comes up.
        private static object QuitFromPause()
        {
            Application app = ScreenLayouts.View();
            LayerStack stack = app.GetLayerStack();
            LoadPauseLayouts();
            RaceLayer raceLayer = StartRace(app);
            LayoutLayer pause = LayoutLayerFactory.GetInstance().CreateLayoutLayer(LayoutLayerFactory.PAUSE);
            stack.Clear();
            stack.Push(pause);
            ScreenLayouts.Run(stack, 3000);
            Assert.True(raceLayer.IsPaused());

            // The radial menu offers options, help, restart and quit: a tap on the next item turns quit
            // (the last) round to the top, a tap on the top item picks it, and the dialog's OK confirms.
            Layout menu = LayoutData.GetInstance().GetLayout("UI_RADIAL_MENU");
            ScreenLayouts.Tap(stack, menu, "POS_BTN_CNTR_NEXT");
            // One second of frames lets the menu finish turning before the top item is tapped.
            ScreenLayouts.Run(stack, 1000);
            ScreenLayouts.Tap(stack, menu, "POS_BTN_CNTR");
            ScreenLayouts.Run(stack, 3000);
            ScreenLayouts.Tap(stack, LayoutData.GetInstance().GetLayout("UI_CONFIRMATION"), "BTN_OK_GREEN");

            // The pause screen and the race go, the loading screen comes up.
            List<Layer> layers = new List<Layer>();
            // Polls for up to 5 s in 50 ms frames and stops once a LoadingScreenLayer is on top.
            // The snapshot of the stack is retaken every frame.
            for (int t = 0; t < 5000 && !(layers.Count > 0 && layers[layers.Count - 1] is LoadingScreenLayer); t += 50)
            {
                stack.OnUpdate(new Timestep(50));
                layers.Clear();
                stack.ForEach(l => layers.Add(l));
            }
            // The race layer is unregistered and the stack emptied before the asserts, so a
            // failure does not leave them for later tests.
            app.SetRaceLayer(null);
            stack.Clear();
            Assert.DoesNotContain(pause, layers);
            // If the stack was empty at the end, the index here is -1 and the test fails with an
            // exception instead of the type check.
            LoadingScreenLayer loading = Assert.IsType<LoadingScreenLayer>(layers[layers.Count - 1]);
            // Reads the private field m_RaceLoaderTask by name, so renaming that field breaks this
            // helper.
            return typeof(LoadingScreenLayer).GetField("m_RaceLoaderTask",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(loading);
        }

        [Fact]
        public void QuittingFromThePauseScreenLeavesTheRaceForTheMainMenu()
        {
            Assert.IsType<MainMenuLoaderTask>(QuitFromPause());
        }

        [Fact]
        public void QuittingWithANewCarAndNoCareerEventShowsTheCarInTheShowroom()
        {
            // a race that is no career event (a quick race) has won a car
            Application app = ScreenLayouts.View();
            ProgressionManager progression = app.GetProgressionManager();
            string selected = progression.GetSelectedEventID();
            // Without SelectedEvent the race counts as no career event. The previous selection is
            // restored in the finally block below.
            app.GetSaveGame().GetDatabase().GetRoot().Unset("SelectedEvent");
            ((Progression)typeof(ProgressionManager).GetField("m_CarProgression", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(progression)).GetNewUnlocks().Add(new UnlockInfo("racer_car1", ProgressionType.ProgressionType_Car));
            try
            {
                Assert.IsType<sydaro.showroom.ShowroomLoaderTask>(QuitFromPause());
            }
            finally
            {
                // This runs even when the assert fails, so later tests find no pending car and the
                // same selected event.
                progression.ResetNewUnlocks();
                if (!string.IsNullOrEmpty(selected))
                {
                    progression.SetSelectedEventID(selected);
                }
            }
        }
    }
}
