using System;
using sydaro.ui;
using tallavo;
using Application = cynovik.app.Application;
using P = Tests.Start.MenuJobsPlayer;

namespace Tests.Start
{
    // The menu jobs, each from the main menu back to it.
    internal static class MenuJobs
    {
        public static readonly string[] Names = { "start", "career cop", "career racer" };

        private static void Ok(string job)
        {
            Console.Write("ok " + job + "\n");
        }

        // The radial menu's item in the middle (its first item, Career, as the main menu opens) is tapped.
        private static void MainMenuItem(P p, string job)
        {
            p.Step(job + ": main menu", () => p.Reach((int)Screen.SCREEN_MAINMENU) && p.Frames() > 30);
            p.Step(job + ": radial", () => { P.Tap(140, 160); return true; });
        }

        // Career: the career select's disc opens the career's event select; an event tapped there is the selected
        // event, and OK opens its details, from which the event would start; home leads back to the main menu.
        private static void Career(P p, string career, string disc, Screen eventSelect, string eventLayout)
        {
            string job = "career " + career;
            MainMenuItem(p, job);
            p.Step(job + ": career select", () => p.Reach((int)Screen.SCREEN_CAREER_SELECT));
            p.Step(job + ": disc", () => { P.Tap("UI_CAREER_SELECT", disc); return true; });
            p.Step(job + ": event select", () => p.Reach((int)eventSelect));
            p.Step(job + ": event", () => { P.Tap(eventLayout, "EVENT_01"); return true; });
            p.Step(job + ": selected", () => Application.GetApplication().GetProgressionManager().GetSelectedEventID()
                == Application.GetApplication().GetGameDescription().GetRaceDescriptions(Application.GetApplication().GetProgressionManager().GetSelectedCareer())[0].GetRaceID());
            p.Step(job + ": ok", () => { P.Tap(eventLayout, "UI_BUTTON_EVENT_SELECT", "BTN_OK"); return true; });
            p.Step(job + ": event details", () => { if (!p.Reach((int)Screen.SCREEN_EVENT_INFO)) return false; Ok(job); return true; });
            p.Step(job + ": home", () => { P.Tap("UI_EVENT_DETAILS", "UI_BUTTON_BACK_HOME", "BTN_HOME"); return true; });
        }

        public static void Add(P p)
        {
            // the trial opens on the promo; its back button leads to the main menu
            p.Step("start: promo", () => p.Reach((int)Screen.SCREEN_UPSELL));
            p.Step("start: promo back", () => { P.Tap("UI_UPSELL", "UI_BUTTON_BACK"); return true; });
            p.Step("start: main menu", () => { if (P.Showing((int)Screen.SCREEN_MAINMENU) == null) return false; Ok("start"); return true; });

            Career(p, "cop", "DISC_COP", Screen.SCREEN_TIER_BLACKLIST_COP, "UI_EVENT_SELECT_COP_1");
            Career(p, "racer", "DISC_RACER", Screen.SCREEN_TIER_CIRCUIT_RACER, "UI_EVENT_SELECT_RACER_1");
            p.Step("end: main menu", () => p.Reach((int)Screen.SCREEN_MAINMENU));
        }
    }
}
