using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using sydaro.event_;
using sydaro.event_.description;
using sydaro.gamedata;
using sydaro.gamedata.CareerType;
using sydaro.layers;
using sydaro.ui;
using Xunit;
using Application = cynovik.app.Application;
using P = Tests.Start.MenuJobsPlayer;

namespace Tests.Start
{
    // A race mode from the start: from the main menu the cop career's time attack (its third tier's event) is picked
    // as the event select picks it, the loading screen is tapped through, and the race is driven (the car
    // accelerating by itself) over its checkpoints to its result screen. Prints what it reached, then leaves (after
    // 60 s it stops).
    internal class ModeJobsPlayer : GameComponent
    {
        private Stopwatch m_Watch = Stopwatch.StartNew();
        private int m_Step;
        private int m_Frames;

        public ModeJobsPlayer(Game game) : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            // m_Frames counts from construction and is never reset, so the loading screen's tap
            // comes on every 30th frame overall.
            m_Frames++;
            // The app and its view must exist before the first screen check, which reads the layer
            // stack and the layer factory.
            bool running = Application.GetApplication() != null && Application.GetApplication().GetM3GView() != null;
            // The 60 s limit covers all steps from construction. Game.Exit is called again each
            // frame until the game leaves.
            if (m_Watch.Elapsed.TotalSeconds > 60)
            {
                Console.WriteLine("stopped at step " + m_Step);
                Game.Exit();
            }
            else if (m_Step == 0 && running && P.Showing((int)Screen.SCREEN_UPSELL) != null)
            {
                P.Tap("UI_UPSELL", "UI_BUTTON_BACK");
                m_Step = 1;
            }
            else if (m_Step == 1 && P.Showing((int)Screen.SCREEN_MAINMENU) != null)
            {
                Application app = Application.GetApplication();
                ProgressionManager progression = app.GetProgressionManager();
                CareerType career = CareerType.CareerType_Cop;
                // Index 2 takes the third of the cop career's race descriptions.
                RaceDescriptionComponent race = app.GetGameDescription().GetRaceDescriptions(career)[2];
                // The selection is set in the progression first, as the event select sets it. The
                // event is then loaded by its career, tier and race id.
                progression.SetSelectedCareer(career);
                progression.SetSelectedTierID(race.GetParentTier().GetTierID(), career);
                progression.SetSelectedEventID(race.GetRaceID());
                app.LoadEvent(app.GetGameDescription().GetRaceDescription(career, race.GetParentTier().GetTierID(), race.GetRaceID()));
                m_Step = 2;
            }
            else if (m_Step == 2 && P.OnStack<LoadingScreenLayer>() && m_Frames % 30 == 0)
            {
                // the loading screen waits for a tap once it has loaded
                P.Tap(266, 160);
            }
            else if (m_Step == 2 && P.OnStack<RaceLayer>() && Application.GetApplication().GetRaceLayer().GetRaceComponent().IsInRace())
            {
                Console.WriteLine("in race " + Application.GetApplication().GetRaceLayer().GetRaceComponent().GetType().GetName());
                m_Step = 3;
            }
            else if (m_Step == 3 && P.OnStack<PostRaceLayoutLayer>())
            {
                // The cast throws unless the component is a TimeAttackComponent, and nothing in
                // this Update catches it.
                TimeAttackComponent race = (TimeAttackComponent)Application.GetApplication().GetRaceLayer().GetRaceComponent();
                Console.WriteLine("results: " + race.GetNumCheckLinesCrossed() + " of " + race.GetNumCheckLines() + " checkpoints, "
                    + race.GetEventResult(race.GetLocalDriver()).GetResult());
                Game.Exit();
            }
        }
    }

    public class ModeJobsTests
    {
        [Fact]
        public void ACopTimeAttackRunsFromTheStartOverItsCheckpointsToItsResult()
        {
            string output = StartTests.Play("modes", 80000);

            // "stopped" is printed only when the 60 s limit was hit.
            Assert.Contains("in race TimeAttackComponent", output);
            Assert.Contains("results: 3 of 3 checkpoints, SUCCESS", output);
            Assert.DoesNotContain("stopped", output);
        }
    }
}
