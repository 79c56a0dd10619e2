using System.Collections.Generic;
using cynovik;
using cynovik.app;
using cynovik.componentsold;
using cynovik.layout;
using sydaro.car;
using sydaro.event_;
using sydaro.debug;
using sydaro.event_.description;
using sydaro.event_.state;
using sydaro.gamedata;
using sydaro.gamedata.CareerType;
using sydaro.layers;
using Tests.Screens;
using Vectormath.Aos;
using Xunit;

namespace Tests.Modes
{
    // The race modes' rules, each mode loaded from its shipped career event as the game loads it and run a frame at
    // a time; the player's car is set where the rule needs it, as if driven there.
    [Collection("Application")]
    public class ModeTests : System.IDisposable
    {
        /// <summary>
        /// These are the cars lent during this test. Dispose takes them back out of the shared game
        /// data.
        /// </summary>
        private List<CarDescriptionComponent> m_Cars = new List<CarDescriptionComponent>();

        /// <summary>
        /// The Application is shared by every test in the "Application" collection. Dispose undoes
        /// what a test set (layers, race layer, tutorial option, lent cars) so the next test starts
        /// from the same state.
        /// </summary>
        public void Dispose()
        {
            Application app = Application.GetApplication();
            app.GetLayerStack().Clear();
            app.SetRaceLayer(null);
            app.GetOptions().playTutorial = false;
            // the test game's careers have no cars: the ones lent for the race go back
            foreach (CarDescriptionComponent car in m_Cars)
            {
                car.GetParentCareer().GetCarDescriptions().Remove(car);
                car.GetParentCareer().GetStartingCarIDs().Clear();
                ((System.Collections.IDictionary)typeof(CarProgression).GetField("m_CarInfos", Private).GetValue(Cars())).Remove(car.GetID());
            }
            ScreenLayouts.Close();
        }

        /// <summary>
        /// These flags are for reading private instance fields by reflection.
        /// </summary>
        private const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;

        private static CarProgression Cars()
        {
            // m_CarProgression is private on ProgressionManager, so it is read by reflection.
            return (CarProgression)typeof(ProgressionManager).GetField("m_CarProgression", Private).GetValue(Application.GetApplication().GetProgressionManager());
        }

        // The shipped car lent to a career of the test game
        private void Lend(string id, CareerType career)
        {
            Application app = Application.GetApplication();
            CareerDescriptionComponent careerDescription = app.GetGameDescription().GetCareerDescription(career);
            CarDescriptionComponent car = SceneDeserializer.DeserializePrefab("/published/cars/" + id + ".prefabs.sb", "root",
                app.GetM3GCache()).GetComponent<CarDescriptionComponent>(CarDescriptionComponent.Type());
            // The ID is the prefab's file name. Load looks cars up by this ID ("cop_car1",
            // "racer_car1").
            car.SetID(id);
            car.SetIsCop(careerDescription.IsCopCareer());
            car.SetParentCareer(careerDescription);
            careerDescription.GetCarDescriptions().Add(car);
            careerDescription.GetStartingCarIDs().Clear();
            m_Cars.Add(car);
        }

        // A shipped career event, loaded as the loading screen loads it (the render side answering on a thread of
        // its own), with the shipped car of its career the player's, and started as the race layer starts it.
        private RaceComponent Load(string eventName, CareerType career, string environmentVariant = null)
        {
            Application app = ScreenLayouts.View();
            app.PreInit();
            app.InitLoadingLayout();
            Assert.True(LayoutData.GetInstance().Load("/published/layoutdata/layouts.xml.sb", "/published/fonts"));
            // xUnit makes a new instance per test, so m_Cars starts empty each test. A second Load
            // in the same test finds the cars already lent and skips this.
            if (!m_Cars.Exists(c => c.GetID() == "cop_car1"))
            {
                Lend("cop_car1", CareerType.CareerType_Cop);
                Lend("racer_car1", CareerType.CareerType_Racer);
                // The progression is reloaded only after both cars are added, so it holds their
                // infos. Dispose removes those again.
                Cars().LoadProgression();
            }
            app.GetProgressionManager().SetSelectedCareer(career);
            CareerDescriptionComponent careerDescription = app.GetGameDescription().GetCareerDescription(career);

            RaceDescriptionComponent race = SceneDeserializer.DeserializePrefab("/published/event/" + eventName + ".prefabs.sb", "root",
                app.GetM3GCache()).GetComponent<RaceDescriptionComponent>(RaceDescriptionComponent.Type());
            // it stands in the career's first tier for the first event of the test game's career
            TierDescriptionComponent tier = careerDescription.GetTierDescription(0);
            race.SetParentTier(tier);
            // The event takes the ID of the tier's first race.
            race.SetRaceID(tier.GetRaceIDs()[0]);
            if (environmentVariant != null)
            {
                // a quick race's, in the player's car, at the time of day he picked
                race.SetupForQuickRace();
                race.SetEnvironmentVariantFilename(environmentVariant);
                app.GetQuickRaceEventsDescription().SetSelectedCar(m_Cars.Find(c => c.GetID() == "racer_car1"));
            }
            app.GetProgressionManager().SetSelectedTierID(tier.GetTierID(), career);
            app.GetProgressionManager().SetSelectedEventID(race.GetRaceID());
            EventLoaderTask loader = new EventLoaderTask(race);
            app.ClearM3GCache();
            bool loaded = false;
            System.Threading.Thread renders = new System.Threading.Thread(() =>
            {
                while (!loaded)
                {
                    loader.UpdateRender(null);
                }
            });
            renders.Start();
            // Whether the load succeeds or throws, the flag stops the render loop and the join
            // waits for it. The thread never outlives Load.
            try
            {
                loader.Run();
            }
            finally
            {
                loaded = true;
                renders.Join();
            }
            // the loading screen hands the race layer to the stack: its insertion starts the race
            app.GetLayerStack().Clear();
            app.GetLayerStack().Push(loader.GetRaceLayer());
            return loader.GetRaceComponent();
        }

        private static void Run(RaceComponent race, int milliseconds)
        {
            // Each frame is 33 ms, and a time that is not a multiple of 33 rounds up. 66 ms is 2
            // frames; 3000 ms is 91 frames (t = 0, 33, ..., 2970).
            for (int t = 0; t < milliseconds; t += 33)
            {
                // as the application's update runs a frame: the layers, then the sounds
                Application.GetApplication().GetLayerStack().OnUpdate(new Timestep(33));
                sydaro.sound.SoundManager.GetSoundManager().OnUpdate(new Timestep(33));
            }
        }

        // The player's car set down on the track the given distance along, as if driven there
        private static void DriveTo(RaceComponent race, float distance, float speed = 30.0f)
        {
            RaycastDriver driver = race.GetLocalDriver();
            // The distance is taken along +z at x = 0, 0.7 m up. One frame then runs so the race
            // sees the car there.
            driver.SetCarPosition(new Vector3(0.0f, 0.7f, distance));
            driver.SetCarVelocity(new Vector3(0.0f, 0.0f, speed));
            Run(race, 33);
        }

        private static RatedEventResult Result(RaceComponent race, Driver driver)
        {
            return (RatedEventResult)race.GetEventResult(driver);
        }

        // Runs the race until the condition holds, a frame at a time, for at most the given game time
        private static bool RunUntil(RaceComponent race, System.Func<bool> condition, int milliseconds)
        {
            // The condition is checked before each frame and once more at the end. A condition
            // already true costs no frames, and one met on the last frame still returns true.
            for (int t = 0; t < milliseconds && !condition(); t += 33)
            {
                Run(race, 33);
            }
            return condition();
        }

        [Fact]
        public void ATimeAttackAddsTimeAtEachCheckpointAndIsLostWhenTheTimeRunsOut()
        {
            TimeAttackComponent race = (TimeAttackComponent)Load("racer_event4", CareerType.CareerType_Racer);
            Assert.True(RunUntil(race, race.IsInRace, 3000));
            float time = race.GetTimeRemaining();
            DriveTo(race, 105.0f);
            Assert.Equal(1, race.GetNumCheckLinesCrossed());
            // Zero decimal places allows for the game time that passes during the frame.
            Assert.Equal(time + race.GetTimeAddedPerCheckpoint(), race.GetTimeRemaining(), 0);
            // then held where it is as the last second runs out
            race.GetRaceTimer().SetSeconds(1.0f);
            // The condition doubles as a per-frame hook. The car is stopped every frame so it
            // reaches no further checkpoint before the timer runs out.
            Assert.True(RunUntil(race, () => { race.GetLocalDriver().SetCarVelocity(new Vector3(0.0f)); return race.IsRaceEnded(); }, 2000));
            Assert.Equal(sydaro.event_.EventResultType.EventResultType.FAILURE, Result(race, race.GetLocalDriver()).GetResult());
        }

        [Fact]
        public void ASpeedTrapScoresTheSpeedAtEachCheckpointAndRatesItsSum()
        {
            SpeedTrapComponent race = (SpeedTrapComponent)Load("racer_event3", CareerType.CareerType_Racer);
            Assert.True(RunUntil(race, race.IsInRace, 3000));
            // each checkpoint crossed adds the car's speed there, in mph, to the score
            DriveTo(race, 105.0f, 30.0f);
            float first = race.GetSpeedTrapValue(race.GetLocalDriver());
            // 30 m/s is about 67 mph.
            Assert.InRange(first, 60.0f, 90.0f);
            DriveTo(race, 205.0f, 20.0f);
            float second = race.GetSpeedTrapValue(race.GetLocalDriver()) - first;
            // 20 m/s is about 45 mph, which must score at least 10 below the first checkpoint.
            Assert.InRange(second, 40.0f, first - 10.0f);
            Assert.False(race.IsRaceEnded());
            // the last one ends the trap, rated by the sum against the event's scores
            DriveTo(race, 275.0f, 20.0f);
            float score = race.GetSpeedTrapValue(race.GetLocalDriver());
            Assert.True(race.IsRaceEnded());
            SpeedTrapDescriptionComponent description = race.GetDescription();
            // The sum must reach the silver score but stay under gold. That is why the rating is
            // expected to be silver.
            Assert.InRange(score, description.GetSilverSpeedScore(), description.GetGoldSpeedScore() - 1);
            Assert.Equal(sydaro.event_.Rating.Rating.SILVER, Result(race, race.GetLocalDriver()).GetRating());
        }

        [Fact]
        public void AHotPursuitIsLostWhenTheCopBustsTheRacerAndWonAtTheFinishLine()
        {
            HotPursuitComponent race = (HotPursuitComponent)Load("racer_event2", CareerType.CareerType_Racer);
            // on the grid, the racer on the start line and the cop a metre behind him, each to his side of the road
            Vector3 racerStart = race.GetRacer().GetCarPosition();
            Vector3 copStart = race.GetCop().GetCarPosition();
            // Both offsets are compared to one decimal place.
            Assert.Equal(1.0f, racerStart.mZ - copStart.mZ, 1);
            Assert.Equal(4.0f, System.Math.Abs(racerStart.mX - copStart.mX), 1);
            Assert.True(RunUntil(race, () => race.IsInRace() && race.IsCopSpawned(), 15000), "no cop");
            // the racer stopped beside the cop is busted when the catch time has run out
            float time = race.GetRaceTimer().GetSeconds();
            Assert.True(RunUntil(race, () =>
            {
                // The racer is pinned 4 m to the cop's side and stopped on every frame, as on the
                // grid, until the bust ends the race.
                race.GetRacer().SetCarPosition(race.GetCop().GetCarPosition() + new Vector3(4.0f, 0.0f, 0.0f));
                race.GetRacer().SetCarVelocity(new Vector3(0.0f));
                return race.IsRaceEnded();
            }, 12000), "not busted: " + race.GetCurrentState().GetType().GetName() + " cop spawned " + race.IsCopSpawned() + " flipped " + race.GetCop().IsFlipped(new Timestep(0)));
            // The race time spent is compared in whole seconds, because the bust lands on a 33 ms
            // frame boundary.
            Assert.Equal(Tweaks.GetInterceptorCatchRacerCatchTimeSeconds(), time - race.GetRaceTimer().GetSeconds(), 0);
            Assert.Equal(sydaro.event_.EventResultType.EventResultType.FAILURE, race.GetEventResult(race.GetRacer()).GetResult());

            // he escapes over the finish line, with the time left for gold
            race = (HotPursuitComponent)Load("racer_event2", CareerType.CareerType_Racer);
            Assert.True(RunUntil(race, race.IsInRace, 3000));
            DriveTo(race, 265.0f);
            DriveTo(race, 275.0f);
            Assert.False(race.IsInRace());
            Assert.Equal(sydaro.event_.EventResultType.EventResultType.SUCCESS, Result(race, race.GetRacer()).GetResult());
            Assert.Equal(sydaro.event_.Rating.Rating.GOLD, Result(race, race.GetRacer()).GetRating());
        }

        [Fact]
        public void ARestartDuringTheIntroLeavesTheCarsOpenToDamage()
        {
            HotPursuitComponent race = (HotPursuitComponent)Load("racer_event2", CareerType.CareerType_Racer);
            // the intro holds the cars safe from damage while it plays
            Assert.True(RunUntil(race, () => race.GetCurrentState() == race.GetIntroState(), 3000));
            // This reads the racer's damage state while the intro is still playing.
            Assert.False(race.GetRacer().GetHealthComponent().GetDamageEnabled());
            RaceLayer raceLayer = Application.GetApplication().GetRaceLayer();
            raceLayer.BeginRestart();
            // The restart interrupts the intro, and the race must come back into play. Damage must
            // then be on for both cars, even though the intro never finished.
            Assert.True(RunUntil(race, () => !raceLayer.IsRestartPending() && race.IsInRace(), 15000));
            Assert.True(race.GetRacer().GetHealthComponent().GetDamageEnabled());
            Assert.True(race.GetCop().GetHealthComponent().GetDamageEnabled());
        }

        [Fact]
        public void AQuickRaceAtATimeOfDayWithNoEnvironmentOfItsOwnLoadsWithoutOne()
        {
            // the name the quick race gives the coast's dusk, which the game does not hold
            RaceComponent race = Load("racer_event2", CareerType.CareerType_Racer, "/published/environments/coast_dusk.prefabs.sb");
            Assert.True(RunUntil(race, race.IsInRace, 15000));
        }

        [Fact]
        public void AnInterceptorIsWonByWreckingTheRacerAndLostWhenItsTimeRunsOut()
        {
            InterceptorComponent race = (InterceptorComponent)Load("cop_event1", CareerType.CareerType_Cop);
            Assert.True(RunUntil(race, race.IsInRace, 5000));
            // Damage equal to the racer's current health wrecks it. Two frames let the race
            // register the win.
            race.GetRacerHealthComponent().ApplyDamage(race.GetRacerHealthComponent().GetHealth(), true);
            Run(race, 66);
            Assert.True(race.IsRaceEnded());
            Assert.Equal(sydaro.event_.EventResultType.EventResultType.SUCCESS, Result(race, race.GetCop()).GetResult());

            race = (InterceptorComponent)Load("cop_event1", CareerType.CareerType_Cop);
            Assert.True(RunUntil(race, race.IsInRace, 5000));
            // With half a second left and no takedown, the same event gives two results: the cop
            // fails and the racer succeeds.
            race.GetRaceTimer().SetSeconds(0.5f);
            Assert.True(RunUntil(race, race.IsRaceEnded, 1000));
            Assert.Equal(sydaro.event_.EventResultType.EventResultType.FAILURE, Result(race, race.GetCop()).GetResult());
            Assert.Equal(sydaro.event_.EventResultType.EventResultType.SUCCESS, Result(race, race.GetRacer()).GetResult());
        }

        [Fact]
        public void ACrackdownRatesItsTakedownsAndEndsWhenAllOpponentsAreDown()
        {
            CrackdownComponent race = (CrackdownComponent)Load("cop_event2", CareerType.CareerType_Cop);
            Assert.Equal(2, race.GetOpponentCount());
            Assert.True(RunUntil(race, () => race.IsInRace() && race.GetActiveOpponent() != null, 10000));
            race.GetOpponentHealthComponent().ApplyDamage(race.GetOpponentHealthComponent().GetHealth(), true);
            // After one takedown of two, the rating is silver and the race goes on.
            Run(race, 66);
            Assert.Equal(1, race.GetNumTakedowns());
            Assert.Equal(sydaro.event_.Rating.Rating.SILVER, Result(race, race.GetLocalDriver()).GetRating());
            Assert.False(race.IsRaceEnded());

            // the next opponent comes on, and is taken down in turn
            Assert.True(RunUntil(race, () => race.IsInRace() && race.GetActiveOpponent() != null, 10000));
            race.GetOpponentHealthComponent().ApplyDamage(race.GetOpponentHealthComponent().GetHealth(), true);
            Run(race, 66);
            Assert.True(race.IsRaceEnded());
            Assert.Equal(sydaro.event_.EventResultType.EventResultType.SUCCESS, Result(race, race.GetLocalDriver()).GetResult());
            Assert.Equal(sydaro.event_.Rating.Rating.GOLD, Result(race, race.GetLocalDriver()).GetRating());
        }

        [Fact]
        public void FreeDriveRunsWithNoEnd()
        {
            RaceComponent race = Load("cop_event4", CareerType.CareerType_Cop);
            Assert.IsType<FreeDriveComponent>(race);
            Assert.True(RunUntil(race, race.IsInRace, 3000));
            // The race runs 91 frames and must still be going, with no end and no completion.
            Run(race, 3000);
            Assert.True(race.IsInRace());
            Assert.False(race.IsRaceEnded());
            Assert.False(race.Completed());
        }

        [Fact]
        public void TheTutorialTakesThePlayerThroughItsStepsOneAtATime()
        {
            // This must be set before Load. Dispose resets it to false.
            Application.GetApplication().GetOptions().playTutorial = true;
            // This car is lent in addition to the two that Load lends. All three are taken back in
            // Dispose.
            Lend("car_reventon_description", CareerType.CareerType_Cop);
            InterceptorComponent race = (InterceptorComponent)Load("cop_event1", CareerType.CareerType_Cop);
            Assert.True(RunUntil(race, race.IsInTutorial, 5000));
            TutorialStateComponent tutorial = (TutorialStateComponent)race.GetCurrentState();
            // The tutorial's step is a private field. It is read by reflection and compared by its
            // ToString name.
            System.Func<string> step = () => typeof(TutorialStateComponent).GetField("m_CurrentSubState", Private).GetValue(tutorial).ToString();
            // it tells the player to accelerate (which the car does by itself), then to steer, and waits for him
            Assert.True(RunUntil(race, () => step() == "SUBSTATE_STEERING", 10000));
            // Two more seconds pass with no steering, and the tutorial must still be waiting on
            // that step.
            Run(race, 2000);
            Assert.Equal("SUBSTATE_STEERING", step());
            // he tilts the phone (the race's own update, without the input layer reading the level phone over it)
            PlayerCarController player = (PlayerCarController)race.GetLocalDriver().GetInRaceController();
            // Each frame sends a 20 steering event, then runs only the race layer's update, for at
            // most 3 s of game time.
            for (int t = 0; t < 3000 && step() == "SUBSTATE_STEERING"; t += 33)
            {
                player.OnEvent(new SteeringEvent(20.0f));
                Application.GetApplication().GetRaceLayer().OnUpdate(new Timestep(33));
            }
            Assert.Equal("SUBSTATE_BRAKE", step());
        }
    }
}
