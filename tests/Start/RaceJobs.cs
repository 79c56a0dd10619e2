using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using cynovik;
using Microsoft.Xna.Framework;
using sydaro.layers;
using sydaro.ui;
using Xunit;
using Application = cynovik.app.Application;
using P = Tests.Start.MenuJobsPlayer;
using Path = System.IO.Path;

namespace Tests.Start
{
    // Plays the race jobs from the start as a finger would (steps run frame by frame, each done when it answers
    // true; "ok JOB" for each job done, "failed JOB: STEP" where it stuck after 40 s), from no save: the racer
    // career's first event, a road race, from the event select; paused and quit to the menus. Then the event again,
    // paused and restarted; it is driven (the game's own input: auto accelerate, the phone lying flat) against its
    // opponent to the finish, its results and the career results, then the showroom of the car the win unlocks, whose
    // OK selects it, and back to the menus with the event won and saved.
    internal class RaceJobsPlayer : GameComponent
    {
        public static readonly string[] Names = { "pause quit", "pause restart", "road race", "showroom" };

        private List<KeyValuePair<string, Func<bool>>> m_Steps = new List<KeyValuePair<string, Func<bool>>>();
        private int m_Step;
        private Stopwatch m_StepWatch = Stopwatch.StartNew();
        private int m_Frames;

        public RaceJobsPlayer(Game game) : base(game)
        {
            Add();
        }

        private void Step(string label, Func<bool> step)
        {
            m_Steps.Add(new KeyValuePair<string, Func<bool>>(label, step));
        }

        private static void Ok(string job)
        {
            Console.Write("ok " + job + "\n");
        }

        private static bool OnStack<T>() where T : Layer
        {
            bool found = false;
            Application.GetApplication().GetLayerStack().ForEach(l => found |= l is T);
            return found;
        }

        // A layout layer of the type is on the stack, showing its screen.
        private static bool Shown<T>() where T : LayoutLayer
        {
            bool shown = false;
            Application.GetApplication().GetLayerStack().ForEach(l =>
            {
                if (l is T && (int)typeof(LayoutLayer).GetMethod("GetCurrentScreenState", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(l, null) == (int)ScreenState.SCREENSTATE_DISPLAY)
                {
                    shown = true;
                }
            });
            return shown;
        }

        private static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
        }

        private static string RaceID()
        {
            return Application.GetApplication().GetGameDescription().GetRaceDescriptions(sydaro.gamedata.CareerType.CareerType.CareerType_Racer)[0].GetRaceID();
        }

        private static float Distance()
        {
            return Application.GetApplication().GetRaceLayer().GetRaceComponent().GetLocalDriver().GetTrackPositionComponent().GetMainPathDistance();
        }

        // The screen shows, once the tips that came up over it (first-time tips) are tapped away as a player would.
        private bool Reach(Screen screen)
        {
            if (OnStack<PopupTipLayoutLayer>())
            {
                if (m_Frames % 30 == 0)
                {
                    P.Tap(266, 160);
                }
                return false;
            }
            return P.Showing((int)screen) != null;
        }

        // The radial menu showing on the screen turns to the item (a tap on the item above the middle one brings
        // that one to the middle), then the item in the middle is tapped.
        private void RadialItem(string job, int screen, int item)
        {
            Step(job + ": turn", () =>
            {
                object radial = Field(P.Showing(screen), "m_RadialMenu");
                if ((float)Field(radial, "m_TransitionTimer") < 0.15f)
                {
                    return false;
                }
                if ((int)Field(radial, "m_ActiveMenuItemIndex") == item)
                {
                    return true;
                }
                if (m_Frames % 10 == 0)
                {
                    P.Tap(108, 40);
                }
                return false;
            });
            Step(job + ": item", () => { P.Tap(140, 160); return true; });
        }

        // From the career select to the racer career's first event, played: the loading screen is tapped to load and
        // tapped again once loaded.
        private void Event(string job)
        {
            Step(job + ": disc", () => { P.Tap("UI_CAREER_SELECT", "DISC_RACER"); return true; });
            Step(job + ": event select", () => Reach(Screen.SCREEN_TIER_CIRCUIT_RACER));
            Step(job + ": event", () => { P.Tap("UI_EVENT_SELECT_RACER_1", "EVENT_01"); return true; });
            Step(job + ": selected", () => Application.GetApplication().GetProgressionManager().GetSelectedEventID() == RaceID());
            Step(job + ": ok", () => { P.Tap("UI_EVENT_SELECT_RACER_1", "UI_BUTTON_EVENT_SELECT", "BTN_OK"); return true; });
            Step(job + ": event details", () => Reach(Screen.SCREEN_EVENT_INFO));
            Step(job + ": play", () => { P.Tap("UI_EVENT_DETAILS", "UI_BUTTON_EVENT_SELECT", "BTN_OK"); return true; });
            Step(job + ": loading", () => OnStack<LoadingScreenLayer>());
            Step(job + ": race", () =>
            {
                if (OnStack<RaceLayer>())
                {
                    return true;
                }
                if (m_Frames % 45 == 0)
                {
                    P.Tap(266, 160);
                }
                return false;
            });
        }

        // The HUD's pause button, then the pause menu's item (2 restart, 3 quit) and the confirmation's OK.
        private void Pause(string job, int item)
        {
            Step(job + ": driving", () => Distance() > 40);
            Step(job + ": pause", () => { P.Tap("HUD_MINIMAP", "HLP_PAUSE"); return true; });
            Step(job + ": paused", () => P.Showing((int)Screen.SCREEN_INGAME_PAUSE) != null);
            RadialItem(job, (int)Screen.SCREEN_INGAME_PAUSE, item);
            Step(job + ": confirmation", () => Shown<DialogLayoutLayer>());
            Step(job + ": confirm", () => { P.Tap("UI_CONFIRMATION", "BTN_OK_GREEN"); return true; });
        }

        // To the menus the trial returns to from a race (the promo from the results, the career select when quit),
        // once the loading screen is tapped to go on.
        private void Menus(string job, Screen screen)
        {
            Step(job + ": menus", () =>
            {
                if (OnStack<LoadingScreenLayer>())
                {
                    if (m_Frames % 45 == 0)
                    {
                        P.Tap(266, 160);
                    }
                    return false;
                }
                return Application.GetApplication().GetRaceLayer() == null && Reach(screen);
            });
        }

        private void Add()
        {
            // from no save: the event select opens on the first tier
            Step("start: promo", () => P.Showing((int)Screen.SCREEN_UPSELL) != null);
            Step("start: no save", () => { Application.GetApplication().GetSaveGame().Reset(true, false); return true; });
            Step("start: promo back", () => { P.Tap("UI_UPSELL", "UI_BUTTON_BACK"); return true; });
            Step("start: main menu", () => Reach(Screen.SCREEN_MAINMENU) && m_Frames > 30);
            RadialItem("start", (int)Screen.SCREEN_MAINMENU, 0);
            Step("start: career select", () => Reach(Screen.SCREEN_CAREER_SELECT));

            Event("pause quit");
            Pause("pause quit", 3);
            Menus("pause quit", Screen.SCREEN_CAREER_SELECT);
            Step("pause quit: unrated", () =>
            {
                if (Application.GetApplication().GetProgressionManager().GetEventRating(RaceID()) != sydaro.event_.Rating.Rating.UNRATED)
                {
                    return false;
                }
                Ok("pause quit");
                return true;
            });

            Event("pause restart");
            Pause("pause restart", 2);
            Step("pause restart: restarted", () =>
            {
                if (!OnStack<RaceLayer>() || OnStack<PauseLayoutLayer>() || Distance() > 20)
                {
                    return false;
                }
                Ok("pause restart");
                return true;
            });

            // the race won: the rating and the bounty reach the career's progression and its save
            Step("road race: results", () => Reach(Screen.SCREEN_INGAME_RACERWIN));
            Step("road race: won", () =>
            {
                sydaro.event_.RaceComponent race = Application.GetApplication().GetRaceLayer().GetRaceComponent();
                Console.WriteLine("result " + race.GetEventResult(race.GetLocalDriver()).GetResult() + " bounty " + race.GetBountyEarned());
                return true;
            });
            Step("road race: tap", () => { P.Tap(266, 160); return true; });
            Step("road race: career results", () => Reach(Screen.SCREEN_INGAME_RESULTS_CAREER));
            // the first tap may only cut the bounty bar's animation short
            Step("road race: ok", () =>
            {
                if (P.Showing((int)Screen.SCREEN_INGAME_RESULTS_CAREER) == null)
                {
                    return true;
                }
                if (m_Frames % 60 == 0)
                {
                    P.Tap("UI_RESULTS_CAREER", "UI_BUTTON_OK", "BTN_OK");
                }
                return false;
            });
            // the win's career points reach the racer's second rank, which unlocks its third car: the showroom shows it
            // and its OK makes it the selected car
            Step("showroom: shown", () =>
            {
                if (OnStack<LoadingScreenLayer>() && m_Frames % 45 == 0)
                {
                    P.Tap(266, 160);
                }
                return Shown<ShowroomLayoutLayer>();
            });
            Step("showroom: car", () =>
            {
                Application.GetApplication().GetLayerStack().ForEach(l =>
                {
                    if (l is sydaro.showroom.ShowroomLayer)
                    {
                        Console.WriteLine("showroom " + ((sydaro.car.CarDescriptionComponent)Field(l, "m_CarDescription")).GetID());
                    }
                });
                P.Tap("UI_CONFIRMATION_SHOWROOM", "BTN_OK_GREEN");
                return true;
            });
            Menus("road race", Screen.SCREEN_UPSELL);
            Step("road race: saved", () =>
            {
                sydaro.gamedata.ProgressionManager progression = Application.GetApplication().GetProgressionManager();
                bool saved = false;
                cynovik.serialization.Array events = new sydaro.save.SaveGame().GetDatabase().GetRoot().GetArray("Events");
                for (int i = 0; i < events.Size(); i++)
                {
                    saved |= events.GetObject(i).GetString("EventID") == RaceID() && events.GetObject(i).GetBoolean("EventGoldRatingAchieved");
                }
                Console.WriteLine("rating " + progression.GetEventRating(RaceID()) + " points " + progression.GetCareerPoints(sydaro.gamedata.CareerType.CareerType.CareerType_Racer) + " saved " + saved);
                Console.WriteLine("selected " + progression.GetSelectedCar(sydaro.gamedata.CareerType.CareerType.CareerType_Racer));
                Ok("road race");
                Ok("showroom");
                return true;
            });
        }

        public override void Update(GameTime gameTime)
        {
            m_Frames++;
            if (m_Step >= m_Steps.Count)
            {
                Game.Exit();
                return;
            }
            bool done;
            try
            {
                done = m_Steps[m_Step].Value();
            }
            catch (Exception e)
            {
                Console.WriteLine("failed " + m_Steps[m_Step].Key + ": " + e);
                m_Step = m_Steps.Count;
                return;
            }
            if (done)
            {
                m_Step++;
                m_StepWatch.Restart();
                m_Frames = 0;
            }
            else if (m_StepWatch.Elapsed.TotalSeconds > 40)
            {
                Console.WriteLine("failed " + m_Steps[m_Step].Key + " (screen " + P.Current() + ")");
                m_Step = m_Steps.Count;
            }
        }
    }

    public class RaceJobsTests
    {
        private static string Play()
        {
            return StartTests.Play("racejobs", 180000);
        }

        [Fact]
        public void TheFirstRoadRaceIsPausedQuitRestartedAndWonIntoTheCareerAndItsSaveAndTheShowroomOfTheCarItUnlocks()
        {
            string output = Play();
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "racejobs.log"), output);
            Assert.DoesNotContain("failed", output);
            foreach (string job in RaceJobsPlayer.Names)
            {
                Assert.Contains("ok " + job + "\n", output);
            }
            Assert.Contains("result SUCCESS", output);
            Assert.Contains("rating GOLD", output);
            Assert.Contains("saved True", output);
            Assert.Contains("showroom racer_car3\n", output);
            Assert.Contains("selected racer_car3\n", output);
        }
    }
}
