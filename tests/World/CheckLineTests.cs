using System.Collections.Generic;
using cynovik;
using cynovik.componentsold;
using cynovik.m3g;
using general.components;
using sydaro.car;
using sydaro.event_;
using sydaro.layers;
using sydaro.track;
using Vectormath.Aos;
using Xunit;

namespace Tests.GameWorld
{
    /// <summary>
    /// Shares the "Application" collection, so xUnit never runs these tests in parallel with the
    /// others in it.
    /// </summary>
    [Collection("Application")]
    public class CheckLineTests
    {
        private class Crossings : IEventListener
        {
            public List<string> log = new List<string>();

            public bool OnEvent(Event event_)
            {
                // The cast assumes only crossing events come to this listener; any other event
                // type throws InvalidCastException.
                CrossedCheckLineEvent crossed = (CrossedCheckLineEvent)event_;
                log.Add(crossed.GetCheckLine().GetActor().GetName() + " " + crossed.GetDirection());
                return false;
            }
        }

        // The track as the event loader reads it, and a driver's car placed on it
        public static NFSScene LoadTrack(string name, RaycastDriver driver, params float[] checkLines)
        {
            SceneDeserializer deserializer = SceneDeserializer.NewInstance(TrackScene.Write(name, checkLines), new ObjectCache());
            TrackLoader.Result result = new TrackLoaderSB().Load(deserializer, new Task(), 0.1f);
            NFSScene scene = new NFSScene();
            scene.SetScene(result.GetScene());
            scene.SetTrackComponent(result.GetTrackComponent());
            scene.SetCheckLineCollection(result.GetCheckLineComponentCollection());
            scene.AddDriver(driver);
            return scene;
        }

        private static void DriveTo(RaycastDriver driver, CheckLineManager manager, float z)
        {
            driver.GetVehicleActor().GetTransformComponent().SetLocalPosition(new Vector3(2.0f, 0.0f, z));
            // The track position is refreshed from the moved transform before the manager's update
            // reads it.
            driver.GetTrackPositionComponent().UpdateFromTransformComponent();
            // One 33 ms frame per move.
            manager.OnUpdate(new Timestep(33));
        }

        [Fact]
        public void ACarCrossingCheckLinesIsCountedOnceEachInTheOrderCrossed()
        {
            RaycastDriver driver = new RaycastDriver("Player", false);
            Actor car = new Actor("Car");
            car.AddComponent(new RaycastCarComponent());
            car.AddComponent(new TrackPositionComponent());
            driver.SetVehicleActor(car);
            // The distances are given out of order: Check1 is at 200 and Check2 at 100. The log
            // then shows the order of crossing, not the order of loading.
            NFSScene scene = LoadTrack("checklines", driver, 200.0f, 100.0f);

            Assert.Equal(new[] { "check1", "check2" }, scene.GetCheckLineCollection().ConvertAll(c => c.GetActor().GetName()));
            CheckLineManager manager = new CheckLineManager(scene.GetCheckLineCollection(), new List<Driver> { driver }, scene.GetTrackComponent());
            Crossings crossings = new Crossings();
            manager.RegisterEventListener(crossings);

            // 2 m right of the line, from 50 m along over the line at 100 and on past the one at 200
            DriveTo(driver, manager, 50.0f);
            Assert.True(driver.GetTrackPositionComponent().IsOnTrack());
            Assert.Equal(50.0f, driver.GetTrackPositionComponent().GetMainPathDistance(), 1);
            DriveTo(driver, manager, 120.0f);
            // Still past the line at 100: a second update beyond a line must not log it again.
            DriveTo(driver, manager, 130.0f);
            DriveTo(driver, manager, 210.0f);
            Assert.Equal(new[] { "check2 DIRECTION_FORWARD", "check1 DIRECTION_FORWARD" }, crossings.log);

            // back over the line at 200
            DriveTo(driver, manager, 190.0f);
            Assert.Equal("check1 DIRECTION_BACKWARD", crossings.log[2]);
            Assert.Equal(3, crossings.log.Count);
        }
    }
}
