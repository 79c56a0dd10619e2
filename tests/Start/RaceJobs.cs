using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cynovik;
using cynovik.layout;
using sydaro.event_;
using sydaro.event_.description;
using sydaro.layers;
using sydaro.ui;
using Xunit;
using Application = cynovik.app.Application;
using P = Tests.Start.MenuJobsPlayer;
using Path = System.IO.Path;

namespace Tests.Start
{
    // The race jobs from the start, played as a finger would on the menu jobs' player: from no save, the event select's
    // panel and career button, then the racer career's first event, a road race, from the event select; its HUD's
    // camera icon turns the camera, the pause's resume button resumes, the brake is held until the jammer is charged, whose button shows its message; paused and
    // quit to the menus (the pause's dialogs asking their question). Then the event again, with a tip on its loading
    // screen, paused, its options' music volume turned down and kept (back on the pause menu), and restarted; it is driven
    // (the game's own input: auto accelerate, the phone lying flat) against its opponent to the finish, its results
    // and the career results, then the showroom of the car the win unlocks, whose OK selects it, and back to the menus
    // with the event won and saved; back in the career, the event of the tier that the win unlocked, and the cop
    // career's own first tier.
    internal static class RaceJobs
    {
        public static readonly string[] Names = { "event panel", "career button", "camera", "minimap", "resume", "power-up", "pause quit", "pause options", "pause restart", "road race", "notification", "showroom", "next event", "cop first tier" };

        private static void Ok(string job)
        {
            Console.Write("ok " + job + "\n");
        }

        // The screen's title (the text of its own UI_TITLE) reads the string the code sets for it, which the string
        // table holds (a missing id would read as an empty title).
        internal static bool Title(string layoutId, string stringId)
        {
            string shown = P.OnScreenText(layoutId, "UI_TITLE", "UI_TITLE");
            if (shown == "" || shown != TextManager.GetInstance().GetString(stringId))
            {
                throw new Exception(layoutId + " is titled " + shown);
            }
            return true;
        }

        private static string RaceID()
        {
            return Application.GetApplication().GetGameDescription().GetRaceDescriptions(sydaro.gamedata.CareerType.CareerType.CareerType_Racer)[0].GetRaceID();
        }

        private static float Distance()
        {
            return Application.GetApplication().GetRaceLayer().GetRaceComponent().GetLocalDriver().GetTrackPositionComponent().GetMainPathDistance();
        }

        // The loading screen is tapped (it waits for a tap once loaded) until the race is on.
        internal static bool Race(P p)
        {
            if (P.OnStack<RaceLayer>())
            {
                return true;
            }
            if (p.Frames() % 45 == 0)
            {
                P.Tap(266, 160);
            }
            return false;
        }

        // The loading screen, while it is up, is tapped (it waits for a tap once loaded).
        internal static void TapLoading(P p)
        {
            if (P.OnStack<LoadingScreenLayer>() && p.Frames() % 45 == 0)
            {
                P.Tap(266, 160);
            }
        }

        // From the career select to the racer career's first event, played: the loading screen (with the tip checked) is
        // tapped to load and tapped again once loaded.
        private static void Event(P p, string job, bool tip = false)
        {
            p.Step(job + ": disc", () => { P.Tap("UI_CAREER_SELECT", "DISC_RACER"); return true; });
            p.Step(job + ": event select", () => p.Reach((int)Screen.SCREEN_TIER_CIRCUIT_RACER));
            p.Step(job + ": event", () => { P.Tap("UI_EVENT_SELECT_RACER_1", "EVENT_01"); return true; });
            p.Step(job + ": selected", () => Application.GetApplication().GetProgressionManager().GetSelectedEventID() == RaceID());
            p.Step(job + ": ok", () => { P.Tap("UI_EVENT_SELECT_RACER_1", "UI_BUTTON_EVENT_SELECT", "BTN_OK"); return true; });
            p.Step(job + ": event details", () => p.Reach((int)Screen.SCREEN_EVENT_INFO));
            p.Step(job + ": play", () => { P.Tap("UI_EVENT_DETAILS", "UI_BUTTON_EVENT_SELECT", "BTN_OK"); return true; });
            p.Step(job + ": loading", () => P.OnStack<LoadingScreenLayer>() && (!tip || LoadingTip()));
            p.Step(job + ": race", () => Race(p));
        }

        // The (trial's) loading screen shows the controls and the text of the tip it picked for the event; a power-up tip
        // (the first race of a career shows only that) is a picture in its place, until the next tip comes up.
        private static bool LoadingTip()
        {
            foreach (string control in new[] { "TUTORIAL_TILT_TO_STEER", "TUTORIAL_PRESS_TO_BRAKE", "TUTORIAL_SWIPE_UP_TO_NITRO" })
            {
                string shownControl = P.OnScreenText("UI_LOADING_LITE", control);
                if (shownControl == "" || shownControl != TextManager.GetInstance().GetString(control))
                {
                    throw new Exception("loading shows " + shownControl + " for " + control);
                }
            }
            LoadingScreenLayer loading = MenuJobs.Top<LoadingScreenLayer>();
            string tip = ((List<string>)P.Field(loading, "m_LoadingTips"))[(int)P.Field(loading, "m_CurrentLoadingTipIndex")];
            string shown = P.OnScreenText("UI_LOADING_LITE", "LOADING");
            if (tip.EndsWith("PowerupTutorialID") && shown == "")
            {
                return false;
            }
            if (shown == "" || shown != TextManager.GetInstance().GetString(tip))
            {
                throw new Exception("loading shows " + shown + " for " + tip);
            }
            return true;
        }

        // The HUD's pause button, then (with options) the pause menu's options, then its item (2 restart, 3 quit) and
        // the confirmation's OK.
        private static void Pause(P p, string job, int item, bool options = false)
        {
            p.Step(job + ": driving", () => Distance() > 40);
            p.Step(job + ": pause", () => { P.Tap("HUD_MINIMAP", "HLP_PAUSE"); return true; });
            p.Step(job + ": paused", () => P.Showing((int)Screen.SCREEN_INGAME_PAUSE) != null);
            if (options)
            {
                Options(p);
            }
            MenuJobs.RadialItem(p, job, (int)Screen.SCREEN_INGAME_PAUSE, item);
            p.Step(job + ": confirmation", () => P.Shown<DialogLayoutLayer>()
                && P.OnScreenText("UI_CONFIRMATION", "CONFIRMATION") == TextManager.GetInstance().GetString(item == 2 ? "UI_RESTART_RACE_PROMPT" : "UI_QUIT_RACE_PROMPT_ALT2"));
            p.Step(job + ": confirm", () => { P.Tap("UI_CONFIRMATION", "BTN_OK_GREEN"); return true; });
        }

        // The pause menu's options item opens the in-game options, whose music slider's minus, tapped as the mouse
        // gives it, takes a twentieth off the music volume; OK keeps it and returns to the pause menu.
        private static void Options(P p)
        {
            string job = "pause options";
            p.Step(job + ": music", () => { Application.GetApplication().GetOptions().musicVolume.SetValue(0.5f); return true; });
            MenuJobs.RadialItem(p, job, (int)Screen.SCREEN_INGAME_PAUSE, 0);
            p.Step(job + ": options", () => p.Reach((int)Screen.SCREEN_INGAME_OPTIONS_PAGE1));
            p.MouseTap(job + ": music minus", "HUD_PAUSE_OPTIONS_1", "UI_BUTTON_LEFT_RIGHT_FILL_2", "BTN_MINUS");
            p.Step(job + ": ok", () => { P.Tap("HUD_PAUSE_OPTIONS_1", "UI_BUTTON_PAUSE_OPTIONS", "BTN_OK"); return true; });
            p.Step(job + ": paused again", () =>
            {
                if (P.Showing((int)Screen.SCREEN_INGAME_PAUSE) == null)
                {
                    return false;
                }
                Console.WriteLine("music " + Application.GetApplication().GetOptions().musicVolume.GetValue());
                Ok(job);
                return true;
            });
        }

        // To the menus the game returns to from a race (the trial's promo from the results, the career select when
        // quit), once the loading screen is tapped to go on.
        private static void Menus(P p, string job, Screen screen)
        {
            p.Step(job + ": menus", () =>
            {
                TapLoading(p);
                return !P.OnStack<LoadingScreenLayer>() && Application.GetApplication().GetRaceLayer() == null && p.Reach((int)screen);
            });
        }

        // The screen's OK, tapped once the tips it brings are tapped away and the screen has settled (an entity still
        // growing stops growing where the screen leaves, and the screen would wait for it).
        private static void OkButton(P p, string step, Screen screen, string layoutId)
        {
            p.Step(step, () =>
            {
                LayoutLayer shown = P.Showing((int)screen);
                if (shown == null)
                {
                    return true;
                }
                if (p.Frames() % 60 == 0 && p.Reach((int)screen)
                    && !((Dictionary<int, LayoutContainer>)P.Field(shown, "m_Layouts"))[(int)screen].IsAnimating())
                {
                    P.Tap(layoutId, "UI_BUTTON_OK", "BTN_OK");
                }
                return false;
            });
        }

        // The career results' back button: there is no going back from them, which a notification says (its text
        // is the dialog's own); a tap dismisses it and the career results stay.
        private static void Notification(P p)
        {
            string job = "notification";
            p.Step(job + ": back", () =>
            {
                if (P.Shown<DialogLayoutLayer>())
                {
                    return true;
                }
                if (p.Frames() % 30 == 0 && p.Reach((int)Screen.SCREEN_INGAME_RESULTS_CAREER))
                {
                    P.Back();
                }
                return false;
            });
            p.Step(job + ": shown", () =>
            {
                DialogOptions options = (DialogOptions)P.Field(MenuJobs.Top<DialogLayoutLayer>(), "m_Options");
                string text = options.GetLocalisedString();
                if (options.GetLayoutScreen() != (int)Screen.SCREEN_DIALOG_NOTIFICATION || text != TextManager.GetInstance().GetString("YOU_CANT_GO_BACK")
                    || P.Text("UI_NOTIFICATION", "NOTIFICATION") != text)
                {
                    throw new Exception("notification " + P.Text("UI_NOTIFICATION", "NOTIFICATION"));
                }
                Console.WriteLine("notification " + text);
                return true;
            });
            p.Step(job + ": tap", () => { P.Tap(266, 160); return true; });
            p.Step(job + ": career results again", () =>
            {
                if (P.OnStack<DialogLayoutLayer>() || !p.Reach((int)Screen.SCREEN_INGAME_RESULTS_CAREER))
                {
                    return false;
                }
                Ok(job);
                return true;
            });
        }

        // The won race's results, tapped on to the career results, whose OK goes on.
        private static void Results(P p, string job, bool back = false)
        {
            p.Step(job + ": results", () => p.Reach((int)Screen.SCREEN_INGAME_RACERWIN));
            p.Step(job + ": won", () =>
            {
                sydaro.event_.RaceComponent race = Application.GetApplication().GetRaceLayer().GetRaceComponent();
                Console.WriteLine("result " + race.GetEventResult(race.GetLocalDriver()).GetResult() + " bounty " + race.GetBountyEarned());
                return true;
            });
            p.Step(job + ": tap", () => { P.Tap(266, 160); return true; });
            p.Step(job + ": career results", () => p.Reach((int)Screen.SCREEN_INGAME_RESULTS_CAREER)
                && Title("UI_RESULTS_CAREER", EventStringDescription.GetEventDescription(Application.GetApplication().GetRaceLayer().GetRaceComponent()).winResultTextID));
            if (back)
            {
                Notification(p);
            }
            OkButton(p, job + ": ok", Screen.SCREEN_INGAME_RESULTS_CAREER, "UI_RESULTS_CAREER");
        }

        public static void Add(P p)
        {
            // from no save: the event select opens on the first tier
            p.Step("start: promo", () => P.Showing((int)Screen.SCREEN_UPSELL) != null);
            p.Step("start: no save", () => { Application.GetApplication().GetSaveGame().Reset(true, false); return true; });
            p.Step("start: promo back", () => { P.Tap("UI_UPSELL", "UI_BUTTON_BACK"); return true; });
            MenuJobs.MainMenuItem(p, "start");
            p.Step("start: career select", () => p.Reach((int)Screen.SCREEN_CAREER_SELECT));

            Panel(p);
            Event(p, "pause quit");
            // the trial's race opens with the event's star requirements in the tutorial's popup, slid in to its place;
            // a road race's are its finishing places
            p.Step("pause quit: stars", () =>
            {
                RaceDescriptionComponent race = Application.GetApplication().GetGameDescription().GetRaceDescriptions(sydaro.gamedata.CareerType.CareerType.CareerType_Racer)[0];
                string bronze = EventSelectLayoutLayer.GetStarRequirementsString(race, sydaro.gamedata.CareerType.CareerType.CareerType_Racer, sydaro.event_.Rating.Rating.BRONZE);
                return MenuJobs.PopupIn(LayoutData.GetInstance().GetLayout("HUD_TUTORIAL_POPUP_LITE").GetEntity("STAR_UNLOCK_1"))
                    && P.Text("HUD_TUTORIAL_POPUP_LITE", "STAR_UNLOCK_1").EndsWith(" - " + bronze)
                    && bronze == TextManager.GetInstance().GetString("UI_RACER_ROAD_RACE_NEXT_STAR").Replace("{0}", TextManager.GetInstance().GetString("UI_3RD"));
            });
            Hud(p);
            Pause(p, "pause quit", 3);
            Menus(p, "pause quit", Screen.SCREEN_CAREER_SELECT);
            p.Step("pause quit: unrated", () =>
            {
                if (Application.GetApplication().GetProgressionManager().GetEventRating(RaceID()) != sydaro.event_.Rating.Rating.UNRATED)
                {
                    return false;
                }
                Ok("pause quit");
                return true;
            });

            Event(p, "pause restart", true);
            Pause(p, "pause restart", 2, true);
            p.Step("pause restart: restarted", () =>
            {
                if (!P.OnStack<RaceLayer>() || P.OnStack<PauseLayoutLayer>() || Distance() > 20)
                {
                    return false;
                }
                Ok("pause restart");
                return true;
            });

            // the race won: the rating and the bounty reach the career's progression and its save
            Results(p, "road race", true);
            // the win's career points reach the racer's second rank, which unlocks its third car: the showroom shows it
            // and its OK makes it the selected car
            p.Step("showroom: shown", () =>
            {
                TapLoading(p);
                return P.Shown<ShowroomLayoutLayer>();
            });
            p.Step("showroom: car", () =>
            {
                Application.GetApplication().GetLayerStack().ForEach(l =>
                {
                    if (l is sydaro.showroom.ShowroomLayer)
                    {
                        // the unlocked car's make and model
                        sydaro.car.CarDescriptionComponent car = (sydaro.car.CarDescriptionComponent)P.Field(l, "m_CarDescription");
                        if (P.OnScreenText("UI_CONFIRMATION_SHOWROOM", "UI_CAR_TXT_BRANDS_MODEL") != TextManager.GetInstance().GetString(car.GetManufacturer()) + " " + TextManager.GetInstance().GetString(car.GetModel()))
                        {
                            throw new Exception("showroom shows " + P.OnScreenText("UI_CONFIRMATION_SHOWROOM", "UI_CAR_TXT_BRANDS_MODEL"));
                        }
                        Title("UI_CONFIRMATION_SHOWROOM", "UI_TITLE_NEW_CAR");
                        Console.WriteLine("showroom " + car.GetID());
                    }
                });
                P.Tap("UI_CONFIRMATION_SHOWROOM", "BTN_OK_GREEN");
                return true;
            });
            Menus(p, "road race", Screen.SCREEN_UPSELL);
            p.Step("road race: saved", () =>
            {
                sydaro.gamedata.ProgressionManager progression = Application.GetApplication().GetProgressionManager();
                bool saved = false;
                // from a level grid the opponent finishes close behind, or just ahead: the rating is the place won
                string achieved = progression.GetEventRating(RaceID()) == sydaro.event_.Rating.Rating.GOLD ? "EventGoldRatingAchieved" : "EventSilverRatingAchieved";
                cynovik.serialization.Array events = new sydaro.save.SaveGame().GetDatabase().GetRoot().GetArray("Events");
                for (int i = 0; i < events.Size(); i++)
                {
                    saved |= events.GetObject(i).GetString("EventID") == RaceID() && events.GetObject(i).GetBoolean(achieved);
                }
                Console.WriteLine("rating " + progression.GetEventRating(RaceID()) + " points " + progression.GetCareerPoints(sydaro.gamedata.CareerType.CareerType.CareerType_Racer) + " saved " + saved);
                Console.WriteLine("selected " + progression.GetSelectedCar(sydaro.gamedata.CareerType.CareerType.CareerType_Racer));
                Ok("road race");
                Ok("showroom");
                return true;
            });
            NextEvent(p);
        }

        // The event select's panel, from no save: the racer's first event selected shows its heading, its type and its
        // bronze, silver and gold bounty a line each, with their stars; the locked second event shows its type and the
        // event it needs, the bounties and stars hidden. The career button leads to the cop career's event select, whose
        // own career button leads back; the phone's back button leads to the career select.
        private static void Panel(P p)
        {
            string job = "event panel";
            string layout = "UI_EVENT_SELECT_RACER_1";
            sydaro.gamedata.CareerType.CareerType racer = sydaro.gamedata.CareerType.CareerType.CareerType_Racer;
            Func<int, string> type = i => TextManager.GetInstance().GetString(EventStringDescription.GetEventTypeName(Application.GetApplication().GetGameDescription().GetRaceDescriptions(racer)[i].GetRaceTypeFilename(), racer));
            Func<bool, bool> stars = shown => new[] { "STAR_1", "STAR_2A", "STAR_2B", "STAR_3A", "STAR_3B", "STAR_3C" }.All(star => P.OnScreen(layout, star).IsVisible() == shown);
            p.Step(job + ": disc", () => { P.Tap("UI_CAREER_SELECT", "DISC_RACER"); return true; });
            p.Step(job + ": event select", () => p.Reach((int)Screen.SCREEN_TIER_CIRCUIT_RACER));
            p.Step(job + ": event", () => { P.Tap(layout, "EVENT_01"); return true; });
            p.Step(job + ": unlocked", () =>
            {
                RaceDescriptionComponent race = Application.GetApplication().GetGameDescription().GetRaceDescriptions(racer)[0];
                string bounties = string.Join("\n", new[] { sydaro.event_.Rating.Rating.BRONZE, sydaro.event_.Rating.Rating.SILVER, sydaro.event_.Rating.Rating.GOLD }.Select(r => LocaleUtilities.GetBountyString(race.GetReward(r, sydaro.event_.Rating.Rating.UNRATED))));
                string title = P.OnScreenText(layout, "EVENT_TITLE");
                string shown = P.OnScreenText(layout, "EVENT_DESCRIPTION");
                if (title == "" || title != TextManager.GetInstance().GetString("UI_RACER_EVENT") || type(0) == "" || shown != type(0) + "\n" + bounties
                    || !P.OnScreen(layout, "EVENT_DESCRIPTION").IsVisible() || P.OnScreen(layout, "EVENT_DESCRIPTION_LOCKED").IsVisible() || !stars(true))
                {
                    throw new Exception("the panel shows " + title + " / " + shown);
                }
                return true;
            });
            p.Step(job + ": locked event", () => { P.Tap(layout, "EVENT_02"); return true; });
            p.Step(job + ": locked", () =>
            {
                if (!P.OnScreen(layout, "EVENT_DESCRIPTION_LOCKED").IsVisible())
                {
                    return false;
                }
                string shown = P.OnScreenText(layout, "EVENT_DESCRIPTION_LOCKED");
                if (type(1) == "" || shown != type(1) + "\n" + TextManager.GetInstance().GetString("UI_REQUIRED_EVENT") || P.OnScreen(layout, "EVENT_DESCRIPTION").IsVisible() || !stars(false))
                {
                    throw new Exception("the locked event's panel shows " + shown);
                }
                Ok(job);
                return true;
            });
            string button = "career button";
            p.Step(button + ": tap", () =>
            {
                // once the locked event's tip is tapped away
                if (!p.Reach((int)Screen.SCREEN_TIER_CIRCUIT_RACER))
                {
                    return false;
                }
                P.OnScreen(layout, "BTN_CAREER");
                P.Tap(layout, "BTN_CAREER");
                return true;
            });
            p.Step(button + ": cop", () => p.Reach((int)Screen.SCREEN_EVENT_SELECT_COP_TIER1) && P.OnScreenText("UI_EVENT_SELECT_COP_1", "EVENT_TITLE") == TextManager.GetInstance().GetString("UI_COP_EVENT"));
            p.Step(button + ": tap again", () => { P.OnScreen("UI_EVENT_SELECT_COP_1", "BTN_CAREER"); P.Tap("UI_EVENT_SELECT_COP_1", "BTN_CAREER"); return true; });
            p.Step(button + ": racer", () => p.Reach((int)Screen.SCREEN_TIER_CIRCUIT_RACER) && Application.GetApplication().GetProgressionManager().GetSelectedCareer() == racer);
            BackToCareerSelect(p, button);
        }

        // The race's HUD: its camera icon's tap turns to the next camera. Its pause button pauses, and the pause's
        // resume button (where the pause button was) resumes. The brake held (the screen's lower left) while the jammer
        // charges, its button then tapped activates it, and the HUD's power-up message shows it.
        private static void Hud(P p)
        {
            int camera = 0;
            IEventListener view = null;
            sydaro.powerups.PowerUpManager powerUps = null;
            p.Step("camera: tap", () =>
            {
                // once the race is on and the fade into it is over
                if (!Application.GetApplication().GetRaceLayer().GetRaceComponent().IsInRace() || P.OnStack<FadeLayer>())
                {
                    return false;
                }
                camera = Application.GetApplication().GetOptions().cameraMode.GetValue();
                P.OnScreen("HUD_MINIMAP", "HLP_CAMERA");
                P.Tap("HUD_MINIMAP", "HLP_CAMERA");
                return true;
            });
            p.Step("camera: next", () =>
            {
                if (Application.GetApplication().GetOptions().cameraMode.GetValue() == camera)
                {
                    return false;
                }
                Ok("camera");
                return true;
            });
            // the minimap is drawn in its place on the HUD, and the health bar, at full health, shows the whole arc from
            // its HELP_HEALTH_END to its HELP_HEALTH around the minimap's centre
            p.Step("minimap: placed", () =>
            {
                HUDLayer hud = MenuJobs.Top<HUDLayer>();
                sydaro.minimap.Minimap map = hud.GetMinimap();
                FloatRectangle place = P.Rect("HUD_MINIMAP", "MINIMAP_BASE");
                P.OnScreen("HUD_MINIMAP", "MINIMAP_BASE");
                float x = (float)P.Field(map, "m_CentreX");
                float y = (float)P.Field(map, "m_CentreY");
                if ((float)P.Field(map, "m_Radius") <= 0 || !place.ContainsPoint(x, y))
                {
                    throw new Exception("minimap at " + x + "," + y + " radius " + P.Field(map, "m_Radius"));
                }
                FloatRectangle bar = P.Rect("HUD_MINIMAP", "HUD_HEALTH_BAR");
                P.OnScreen("HUD_MINIMAP", "HUD_HEALTH_BAR", "HEALTH_BAR");
                Vectormath.Aos.Vector2 centre = LayoutData.GetInstance().GetLayout("HUD_MINIMAP").GetHelperPointPosition("HUD_MINIMAP_CENTRE", 0, 0, 533, 320);
                Vectormath.Aos.Vector2 start = LayoutData.GetInstance().GetLayout("HUD_HEALTH_BAR").GetHelperPointPosition("HELP_HEALTH", bar.Left, bar.Top, bar.Width, bar.Height);
                Vectormath.Aos.Vector2 end = LayoutData.GetInstance().GetLayout("HUD_HEALTH_BAR").GetHelperPointPosition("HELP_HEALTH_END", bar.Left, bar.Top, bar.Width, bar.Height);
                // the clip: the centre, a point far out towards the arc's start (empty health) and one towards its end
                System.Collections.IList edges = (System.Collections.IList)P.Field(typeof(HUDLayer).GetField("m_HealthBarClipRegion", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(hud), "m_Edges");
                Func<int, Vectormath.Aos.Vector2> corner = i => (Vectormath.Aos.Vector2)P.Field(edges[i], "m_P1");
                Func<Vectormath.Aos.Vector2, Vectormath.Aos.Vector2, bool> towards = (a, b) =>
                    Math.Abs((a.mX - centre.mX) * (b.mY - centre.mY) - (a.mY - centre.mY) * (b.mX - centre.mX)) < 0.01f * Vectormath.Aos.Vector2.length(a - centre) * Vectormath.Aos.Vector2.length(b - centre)
                    && (a.mX - centre.mX) * (b.mX - centre.mX) + (a.mY - centre.mY) * (b.mY - centre.mY) > 0;
                if (!place.ContainsPoint(centre.mX, centre.mY) || Vectormath.Aos.Vector2.length(corner(0) - centre) > 0.5f || !towards(corner(1), end) || !towards(corner(2), start))
                {
                    throw new Exception("health clip " + corner(0).mX + "," + corner(0).mY + " " + corner(1).mX + "," + corner(1).mY + " " + corner(2).mX + "," + corner(2).mY);
                }
                Ok("minimap");
                return true;
            });
            p.Step("resume: pause", () => { P.Tap("HUD_MINIMAP", "HLP_PAUSE"); return true; });
            p.Step("resume: paused", () => P.Showing((int)Screen.SCREEN_INGAME_PAUSE) != null && Title("HUD_PAUSE", "UI_PAUSED"));
            p.Step("resume: tap", () => { P.OnScreen("HUD_PAUSE", "HLP_PAUSE"); P.Tap("HUD_PAUSE", "HLP_PAUSE"); return true; });
            p.Step("resume: resumed", () =>
            {
                if (P.OnStack<PauseLayoutLayer>() || Application.GetApplication().GetRaceLayer().IsPaused())
                {
                    return false;
                }
                Ok("resume");
                return true;
            });
            p.Step("power-up: brake", () =>
            {
                powerUps = Application.GetApplication().GetRaceLayer().GetRaceComponent().GetLocalDriver().GetPowerUpManager();
                view = Application.GetApplication().GetM3GView().GetListener();
                view.OnEvent(new PointerPressEvent(100, 250, 0));
                return true;
            });
            p.Step("power-up: charged", () =>
            {
                view.OnEvent(new PointerMoveEvent(100, 250, 0));
                return powerUps.IsPowerUpReady(sydaro.powerups.PowerUpID.Jammer);
            });
            p.Step("power-up: release", () => { view.OnEvent(new PointerReleaseEvent(100, 250, 0)); return true; });
            // the racer's three power-ups (overdrive, jammer, oil slick) take the first, third and fifth buttons
            p.Step("power-up: jammer", () => { P.Tap("HUD_MINIMAP", "HLP_PU_3"); return true; });
            p.Step("power-up: message", () =>
            {
                if (P.OnScreenText("HUD_MINIMAP", "HUD_PU_NOTIFICATION_BG", "TEXT_PU") != TextManager.GetInstance().GetString("PU_PLAYER_ACTIVATED_JAMMER"))
                {
                    return false;
                }
                Ok("power-up");
                return true;
            });
        }

        // Back in the racer career, its event select opens on the first tier and stays there: the won event's place
        // shows its name and the stars of its rating (gold or silver, as the race was won), and the event its win
        // unlocked (the tier's second) plays its unlock on its
        // place, then shows its name, unlocked and not yet won; tapped, it is the selected event, whose OK opens its
        // details; home leads to the main menu. The cop career's event select then opens on its own first tier and
        // stays there, its first event opens its details, whose back returns to it, and the phone's back button leads
        // to the career select.
        private static void NextEvent(P p)
        {
            string job = "next event";
            string layout = "UI_EVENT_SELECT_RACER_1";
            EventSelectLayoutLayer select = null;
            Func<sydaro.gamedata.CareerType.CareerType, int, RaceDescriptionComponent> race = (career, i) => Application.GetApplication().GetGameDescription().GetRaceDescriptions(career)[i];
            sydaro.gamedata.CareerType.CareerType racer = sydaro.gamedata.CareerType.CareerType.CareerType_Racer;
            sydaro.gamedata.CareerType.CareerType cop = sydaro.gamedata.CareerType.CareerType.CareerType_Cop;
            p.Step(job + ": promo back", () => { P.Tap("UI_UPSELL", "UI_BUTTON_BACK"); return true; });
            Career(p, job, "DISC_RACER");
            p.Step(job + ": unlock plays", () =>
            {
                select = MenuJobs.Top<EventSelectLayoutLayer>();
                return select != null && ((System.Collections.IList)P.Field(select, "m_EventUnlockAnimations")).Cast<object>().Any(u => (string)P.Field(u, "markerId") == "EVENT_02");
            });
            p.Step(job + ": unlocked", () => p.Reach((int)Screen.SCREEN_TIER_CIRCUIT_RACER) && ((System.Collections.IList)P.Field(select, "m_EventUnlockAnimations")).Count == 0);
            Stays(p, job, Screen.SCREEN_TIER_CIRCUIT_RACER);
            p.Step(job + ": places", () =>
            {
                string won = P.OnScreenText(layout, "EVENT_01", "EVENT_NAME");
                string unlocked = P.OnScreenText(layout, "EVENT_02", "EVENT_NAME");
                bool gold = Application.GetApplication().GetProgressionManager().GetEventRating(race(racer, 0).GetRaceID()) == sydaro.event_.Rating.Rating.GOLD;
                if (won != TextManager.GetInstance().GetString(race(racer, 0).GetRaceName()) || !P.OnScreen(layout, "EVENT_01", "STAR_FULL_2").IsVisible()
                    || P.OnScreen(layout, "EVENT_01", "STAR_FULL_3").IsVisible() != gold
                    || unlocked != TextManager.GetInstance().GetString(race(racer, 1).GetRaceName()) || P.OnScreen(layout, "EVENT_02", "ICON_LOCKED").IsVisible()
                    || P.OnScreen(layout, "EVENT_02", "STAR_FULL_1").IsVisible())
                {
                    throw new Exception("places show " + won + ", " + unlocked);
                }
                Console.WriteLine("unlocked " + unlocked);
                return true;
            });
            p.Step(job + ": event", () => { P.Tap(layout, "EVENT_02"); return true; });
            p.Step(job + ": selected", () => Application.GetApplication().GetProgressionManager().GetSelectedEventID() == race(racer, 1).GetRaceID());
            p.Step(job + ": ok", () => { P.Tap(layout, "UI_BUTTON_EVENT_SELECT", "BTN_OK"); return true; });
            p.Step(job + ": event details", () => { if (!p.Reach((int)Screen.SCREEN_EVENT_INFO)) return false; MenuJobs.EventDetails(); Ok(job); return true; });
            p.Step(job + ": home", () => { P.Tap("UI_EVENT_DETAILS", "UI_BUTTON_BACK_HOME", "BTN_HOME"); return true; });

            string copJob = "cop first tier";
            Career(p, copJob, "DISC_COP");
            p.Step(copJob + ": event select", () => p.Reach((int)Screen.SCREEN_EVENT_SELECT_COP_TIER1));
            Stays(p, copJob, Screen.SCREEN_EVENT_SELECT_COP_TIER1);
            p.Step(copJob + ": event", () => { P.Tap("UI_EVENT_SELECT_COP_1", "EVENT_01"); return true; });
            p.Step(copJob + ": selected", () => Application.GetApplication().GetProgressionManager().GetSelectedEventID() == race(cop, 0).GetRaceID());
            p.Step(copJob + ": ok", () => { P.Tap("UI_EVENT_SELECT_COP_1", "UI_BUTTON_EVENT_SELECT", "BTN_OK"); return true; });
            p.Step(copJob + ": event details", () => { if (!p.Reach((int)Screen.SCREEN_EVENT_INFO)) return false; MenuJobs.EventDetails(); return true; });
            p.Step(copJob + ": details back", () => { P.Tap("UI_EVENT_DETAILS", "UI_BUTTON_BACK_HOME", "BTN_BACK"); return true; });
            p.Step(copJob + ": details closed", () => p.Reach((int)Screen.SCREEN_EVENT_SELECT_COP_TIER1));
            BackToCareerSelect(p, copJob);
        }

        // The phone's back button leads from an event select to the career select, which ends the job.
        private static void BackToCareerSelect(P p, string job)
        {
            p.Step(job + ": back", () => { P.Back(); return true; });
            p.Step(job + ": career select again", () =>
            {
                if (!p.Reach((int)Screen.SCREEN_CAREER_SELECT))
                {
                    return false;
                }
                Ok(job);
                return true;
            });
        }

        // The screen stays for two seconds' frames.
        private static void Stays(P p, string job, Screen screen)
        {
            p.Step(job + ": stays", () =>
            {
                if (P.Current() != (int)screen)
                {
                    throw new Exception("the screen turned to " + P.Current());
                }
                return p.Frames() > 60;
            });
        }

        // From the main menu to a career's event select, by its disc on the career select.
        private static void Career(P p, string job, string disc)
        {
            MenuJobs.MainMenuItem(p, job);
            p.Step(job + ": career select", () => p.Reach((int)Screen.SCREEN_CAREER_SELECT));
            p.Step(job + ": disc", () => { P.Tap("UI_CAREER_SELECT", disc); return true; });
        }

        // The credits (the full game, from no save): every other event of both careers already won gold, the racer
        // career's last event (its last tier's time attack) is played from the main menu as the event select picks it
        // and won (its first checkpoint showing its action message); the career results lead to the credits, which
        // scroll their text to its end, then to the game complete screen, whose tap leads on to the menus.
        public static void AddCredits(P p)
        {
            string job = "credits";
            p.Step(job + ": main menu", () => p.Reach((int)Screen.SCREEN_MAINMENU) && p.Frames() > 30);
            p.Step(job + ": last event", () =>
            {
                Application app = Application.GetApplication();
                sydaro.gamedata.ProgressionManager progression = app.GetProgressionManager();
                sydaro.gamedata.CareerType.CareerType racer = sydaro.gamedata.CareerType.CareerType.CareerType_Racer;
                List<RaceDescriptionComponent> events = new List<RaceDescriptionComponent>(app.GetGameDescription().GetRaceDescriptions(sydaro.gamedata.CareerType.CareerType.CareerType_Cop));
                events.AddRange(app.GetGameDescription().GetRaceDescriptions(racer));
                RaceDescriptionComponent last = events[events.Count - 1];
                events.Remove(last);
                events.ForEach(e => progression.SetEventRating(e.GetRaceID(), sydaro.event_.Rating.Rating.GOLD));
                progression.SetSelectedCareer(racer);
                progression.SetSelectedTierID(last.GetParentTier().GetTierID(), racer);
                progression.SetSelectedEventID(last.GetRaceID());
                app.LoadEvent(app.GetGameDescription().GetRaceDescription(racer, last.GetParentTier().GetTierID(), last.GetRaceID()));
                return true;
            });
            p.Step(job + ": race", () => Race(p));
            // driven on, the time attack's first checkpoint shows its action's name in the HUD's action message
            p.Step(job + ": checkpoint", () =>
            {
                string checkpoint = TextManager.GetInstance().GetString("UNIVERSAL_ACTION_CHECKPOINT");
                return checkpoint != "" && P.OnScreenText("HUD_MINIMAP", "HUD_PA_NOTIFICATION_BG", "TEXT_PA") == checkpoint;
            });
            Results(p, job);
            // the full game's results go on to the achievements the race awarded
            p.Step(job + ": achievements", () => p.Reach((int)Screen.SCREEN_INGAME_RESULTS_ACHIEVEMENTS));
            OkButton(p, job + ": achievements ok", Screen.SCREEN_INGAME_RESULTS_ACHIEVEMENTS, "UI_RESULTS_ACHIEVEMENTS_1");
            p.Step(job + ": scroll", () =>
            {
                if (!P.Shown<CreditsLayoutLayer>() || P.Current() != (int)Screen.SCREEN_CREDITS)
                {
                    return false;
                }
                Console.WriteLine("credits " + P.Text("UI_CREDITS", "CREDITS").Replace("\n", " / "));
                return true;
            });
            p.Step(job + ": game complete", () => p.Reach((int)Screen.SCREEN_CAREER_COMPLETE));
            p.Step(job + ": tap", () => { P.Tap(266, 160); return true; });
            p.Step(job + ": menus", () =>
            {
                TapLoading(p);
                if (P.OnStack<CreditsLayoutLayer>() || !(P.Shown<ShowroomLayoutLayer>() || p.Reach((int)Screen.SCREEN_MAINMENU)))
                {
                    return false;
                }
                Ok(job);
                return true;
            });
        }
    }

    public class RaceJobsTests
    {
        [Fact]
        public void TheFirstRoadRaceIsPausedQuitRestartedAndWonIntoTheCareerAndItsSaveAndTheShowroomOfTheCarItUnlocksAndTheEventItUnlocks()
        {
            string output = StartTests.Play("racejobs", 240000);
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "racejobs.log"), output);
            Assert.DoesNotContain("failed", output);
            foreach (string job in RaceJobs.Names)
            {
                Assert.Contains("ok " + job + "\n", output);
            }
            Assert.Contains("music 0.45\n", output);
            Assert.Contains("result SUCCESS", output);
            Assert.Matches("rating (GOLD|SILVER) ", output);
            Assert.Contains("saved True", output);
            Assert.Contains("showroom racer_car3\n", output);
            Assert.Contains("selected racer_car3\n", output);
        }

        // The full game (the trial off for this test's own run): the racer career's last event won brings the credits.
        [Fact]
        public void TheRacerCareersLastEventWonShowsTheCreditsAndTheGameComplete()
        {
            string output = StartTests.Play("credits", 150000);
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "credits.log"), output);
            Assert.DoesNotContain("failed", output);
            Assert.Contains("ok credits\n", output);
            Assert.Contains("credits " + TextManager.GetInstance().GetString("UI_CREDITS_TEXT_1") + " / " + TextManager.GetInstance().GetString("UI_CREDITS_TEXT_2") + "\n", output);
        }
    }
}
