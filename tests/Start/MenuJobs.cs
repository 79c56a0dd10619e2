using System;
using System.Collections.Generic;
using cynovik;
using cynovik.app;
using cynovik.layout;
using Microsoft.Xna.Framework.GamerServices;
using sydaro.car;
using sydaro.event_;
using sydaro.event_.description;
using sydaro.event_.Rating;
using sydaro.gamedata;
using sydaro.gamedata.CareerType;
using sydaro.layers;
using sydaro.mainmenu;
using sydaro.ui;
using tallavo;
using Application = cynovik.app.Application;
using P = Tests.Start.MenuJobsPlayer;

namespace Tests.Start
{
    // The menu jobs, each from the main menu back to it.
    internal static class MenuJobs
    {
        /// <summary>
        /// The same names, in the same order, as the jobs Add queues; each job prints "ok" and its
        /// name when it passes.
        /// </summary>
        public static readonly string[] Names = { "start", "career cop", "career racer", "help", "options", "buy", "leaderboards", "achievements", "no quick race", "autolog" };

        private static void Ok(string job)
        {
            // Writes "\n" itself rather than the platform's newline, so every line ends the same
            // way.
            Console.Write("ok " + job + "\n");
        }

        // The radial menu showing on the screen turns to the item (a tap on the item above the middle one brings
        // that one to the middle), then the item in the middle is tapped. The trial's main menu items: career,
        // options, help, leaderboards, achievements; the full game's: career, quick race, stats, options, help,
        // leaderboards, achievements.
        public static void RadialItem(P p, string job, int screen, int item)
        {
            p.Step(job + ": turn", () =>
            {
                object radial = P.Field(P.Showing(screen), "m_RadialMenu");
                // While the radial is still turning (timer under 0.15), the index is not read and
                // no tap is given.
                if ((float)P.Field(radial, "m_TransitionTimer") < 0.15f)
                {
                    return false;
                }
                if ((int)P.Field(radial, "m_ActiveMenuItemIndex") == item)
                {
                    return true;
                }
                // One tap every tenth frame, so each turn can start before the next tap comes.
                if (p.Frames() % 10 == 0)
                {
                    P.Tap(108, 40);
                }
                return false;
            });
            p.Step(job + ": radial", () => { P.Tap(140, 160); return true; });
        }

        internal static void MainMenuItem(P p, string job, int item = 0)
        {
            // Reaching the main menu is not enough; the turn waits until Frames passes 30.
            p.Step(job + ": main menu", () => p.Reach((int)Screen.SCREEN_MAINMENU) && p.Frames() > 30);
            RadialItem(p, job, (int)Screen.SCREEN_MAINMENU, item);
        }

        // Help and legal: the radial's help item opens the help and legal screen; its help and about buttons open
        // their pages, each with its text (the help's is the trial's or the full game's), whose back button (or the
        // phone's) returns; the legal buttons show their pages in the phone's browser (which opens nothing without a
        // network) and the screen stays; the phone's back button leads to the main menu.
        private static void Help(P p, string job, int item, string helpText)
        {
            MainMenuItem(p, job, item);
            p.Step(job + ": help and legal", () => p.Reach((int)Screen.SCREEN_LEGAL));
            p.Step(job + ": help", () => { P.Tap("UI_INFO", "BTN_HELP"); return true; });
            // The help text must be non-empty, so an unresolved string and an empty page cannot
            // pass as equal.
            p.Step(job + ": help page", () => p.Reach((int)Screen.SCREEN_HELP) && TextManager.GetInstance().GetString(helpText) != ""
                && P.Text("UI_ABOUT", "ABOUT") == TextManager.GetInstance().GetString(helpText));
            p.Step(job + ": help back", () => { P.Back(); return true; });
            // The about button is tapped only once the help and legal screen is back.
            p.Step(job + ": about", () => { if (!p.Reach((int)Screen.SCREEN_LEGAL)) return false; P.Tap("UI_INFO", "BTN_ABOUT"); return true; });
            p.Step(job + ": about page", () => p.Reach((int)Screen.SCREEN_ABOUT) && P.Text("UI_ABOUT", "ABOUT").StartsWith(TextManager.GetInstance().GetString("UI_ABOUTTEXT_1")));
            p.Step(job + ": about back", () => { P.Tap("UI_ABOUT", "BTN_BACK"); return true; });
            p.Step(job + ": legal", () =>
            {
                if (!p.Reach((int)Screen.SCREEN_LEGAL)) return false;
                P.Tap("UI_INFO", "BTN_LICENSE");
                P.Tap("UI_INFO", "BTN_PRIVACY");
                P.Tap("UI_INFO", "BTN_TERMS");
                return true;
            });
            // The legal screen must still show after more than 10 frames, after all three browser
            // taps.
            p.Step(job + ": legal stays", () => p.Frames() > 10 && p.Reach((int)Screen.SCREEN_LEGAL));
            p.Step(job + ": back", () => { P.Back(); return true; });
            p.Step(job + ": main menu again", () => { if (!p.Reach((int)Screen.SCREEN_MAINMENU)) return false; Ok(job); return true; });
        }

        // Career: the career select's disc opens the career's event select (its first tier); the second tier's button
        // leads to the second tier, locked from the start (its event does not answer a tap), whose first tier's button
        // leads back. An event tapped there is the selected event, and OK opens its details, from which the event would
        // start, showing its name, type and stars; home leads back to the main menu.
        private static void Career(P p, string career, string disc, Screen eventSelect, string eventLayout)
        {
            string job = "career " + career;
            // the second tier's screen and layout follow the first tier's
            Screen tier2 = eventSelect + 1;
            // For example, "UI_EVENT_SELECT_COP_1" becomes "UI_EVENT_SELECT_COP_2".
            string tier2Layout = eventLayout.Replace("_1", "_2");
            MainMenuItem(p, job);
            p.Step(job + ": career select", () => p.Reach((int)Screen.SCREEN_CAREER_SELECT));
            p.Step(job + ": disc", () => { P.Tap("UI_CAREER_SELECT", disc); return true; });
            p.Step(job + ": event select", () => p.Reach((int)eventSelect));
            p.Step(job + ": tier 2", () => { P.Tap(eventLayout, "UI_BUTTON_TIER_SELECT", "BTN_TIER_2"); return true; });
            // Locked is read from the progression's selected tier, not from the screen.
            p.Step(job + ": tier 2 locked", () => p.Reach((int)tier2) && !Progression().IsTierUnlocked(Progression().GetSelectedTierID(Progression().GetSelectedCareer())));
            // With six places per tier, the second tier's first place is EVENT_07.
            p.Step(job + ": locked event", () => { P.Tap(tier2Layout, "EVENT_07"); return true; });
            // After more than 10 frames, the selected event must still be the career's first race,
            // so the locked tap changed nothing.
            p.Step(job + ": not selected", () => p.Frames() > 10 && Progression().GetSelectedEventID() == Application.GetApplication().GetGameDescription().GetRaceDescriptions(Progression().GetSelectedCareer())[0].GetRaceID());
            p.Step(job + ": tier 1", () => { P.Tap(tier2Layout, "UI_BUTTON_TIER_SELECT", "BTN_TIER_1"); return true; });
            p.Step(job + ": tier 1 again", () => p.Reach((int)eventSelect) && Progression().IsTierUnlocked(Progression().GetSelectedTierID(Progression().GetSelectedCareer())));
            // EVENT_01 is the career's first race, index 0, which the next step expects to be
            // selected.
            p.Step(job + ": event", () => { P.Tap(eventLayout, "EVENT_01"); return true; });
            p.Step(job + ": selected", () => Application.GetApplication().GetProgressionManager().GetSelectedEventID()
                == Application.GetApplication().GetGameDescription().GetRaceDescriptions(Application.GetApplication().GetProgressionManager().GetSelectedCareer())[0].GetRaceID());
            p.Step(job + ": ok", () => { P.Tap(eventLayout, "UI_BUTTON_EVENT_SELECT", "BTN_OK"); return true; });
            p.Step(job + ": event details", () => { if (!p.Reach((int)Screen.SCREEN_EVENT_INFO)) return false; EventDetails(); Ok(job); return true; });
            p.Step(job + ": home", () => { P.Tap("UI_EVENT_DETAILS", "UI_BUTTON_BACK_HOME", "BTN_HOME"); return true; });
        }

        // The event details show the selected event's name and type, and each star's bounty and requirement as the
        // event select gives them.
        internal static void EventDetails()
        {
            CareerType career = Progression().GetSelectedCareer();
            // The selected event must be one of the selected career's races.
            RaceDescriptionComponent race = Application.GetApplication().GetGameDescription().GetRaceDescriptions(career).Find(r => r.GetRaceID() == Progression().GetSelectedEventID());
            TextManager text = TextManager.GetInstance();
            List<string> expected = new List<string> { text.GetString(race.GetRaceName()), text.GetString(EventStringDescription.GetEventTypeName(race.GetRaceTypeFilename(), career)) };
            List<string> shown = new List<string> { P.OnScreenText("UI_EVENT_DETAILS", "EVENT_DECRIPTION"), P.OnScreenText("UI_EVENT_DETAILS", "EVENT") };
            Rating[] stars = { Rating.BRONZE, Rating.SILVER, Rating.GOLD };
            for (int i = 0; i < stars.Length; i++)
            {
                // Each star's line is its bounty, given the event's current rating, then " - ",
                // then that star's requirement.
                expected.Add(LocaleUtilities.GetBountyString(race.GetReward(stars[i], Progression().GetEventRating(race.GetRaceID()))) + " - " + EventSelectLayoutLayer.GetStarRequirementsString(race, career, stars[i]));
                shown.Add(P.OnScreenText("UI_EVENT_DETAILS", "STAR_UNLOCK_" + (i + 1)));
            }
            // An empty name or type fails even if the screen shows the same empty text.
            if (expected[0] == "" || expected[1] == "" || string.Join("\n", shown) != string.Join("\n", expected))
            {
                throw new Exception("event details show " + string.Join(" / ", shown));
            }
        }

        // Options: from music and master volumes of a half, the music slider's minus and the master slider's plus,
        // tapped as the mouse gives them, each move their volume by a twentieth, which the bar shows (its fill spans the
        // bar, which is clipped to the volume); OK makes them the options', in the save that the next start reads, and
        // leads back to the main menu.
        private static void Options(P p)
        {
            string job = "options";
            Options options = null;
            p.Step(job + ": volumes", () =>
            {
                options = Application.GetApplication().GetOptions();
                // Both volumes start at 0.5, so one twentieth gives 0.5 − 0.05 = 0.45 for music
                // and 0.5 + 0.05 = 0.55 for master, the values Volumes checks.
                options.musicVolume.SetValue(0.5f);
                options.masterVolume.SetValue(0.5f);
                return true;
            });
            // The volumes are set in a step queued before the options screen opens, so the screen
            // reads them.
            MainMenuItem(p, job, 1);
            p.Step(job + ": options", () => p.Reach((int)Screen.SCREEN_OPTIONS_PAGE1));
            p.MouseTap(job + ": music minus", "UI_OPTIONS_1", "UI_BUTTON_LEFT_RIGHT_FILL_2", "BTN_MINUS");
            p.MouseTap(job + ": master plus", "UI_OPTIONS_1", "UI_BUTTON_LEFT_RIGHT_FILL_3", "BTN_PLUS");
            p.Step(job + ": sliders", () =>
            {
                OptionsLayoutLayer page = Top<OptionsLayoutLayer>();
                Volumes("sliders", ((SliderArrowBox)P.Field(page, "m_MusicSlider")).GetNormalisedSliderPosition(), ((SliderArrowBox)P.Field(page, "m_MasterSlider")).GetNormalisedSliderPosition());
                // The fill's own rectangle must be at least as wide as the bar; the clip, not a
                // narrower fill, shows the volume.
                if (P.Rect("UI_OPTIONS_1", "UI_BUTTON_LEFT_RIGHT_FILL_3", "BAR_FILL", "BAR_FILL").Width < P.Rect("UI_OPTIONS_1", "UI_BUTTON_LEFT_RIGHT_FILL_3", "BAR_FILL").Width)
                {
                    throw new Exception("the bar's fill is narrower than its bar, which shows no volume above it");
                }
                P.Tap("UI_OPTIONS_1", "UI_BUTTON_OPTIONS", "BTN_OK");
                return true;
            });
            p.Step(job + ": main menu again", () =>
            {
                if (!p.Reach((int)Screen.SCREEN_MAINMENU))
                {
                    return false;
                }
                Volumes("options", options.musicVolume.GetValue(), options.masterVolume.GetValue());
                // A new SaveGame reads the stored values back; a missing value reads 0 and fails
                // the check.
                cynovik.serialization.Object saved = new sydaro.save.SaveGame().GetDatabase().GetRoot();
                Volumes("saved", saved.Get(options.musicVolume.GetDatabaseID(), 0f), saved.Get(options.masterVolume.GetDatabaseID(), 0f));
                Ok(job);
                return true;
            });
        }

        private static void Volumes(string what, float music, float master)
        {
            // The volumes are floats, so they are compared within 0.001 rather than exactly.
            if (Math.Abs(music - 0.45f) > 0.001f || Math.Abs(master - 0.55f) > 0.001f)
            {
                throw new Exception(what + ": music " + music + ", master " + master);
            }
        }

        // Buy now: the main menu's buy button opens the upsell, whose buy button opens the phone's store; the store
        // sells nothing here, so the game stays a trial and the upsell stays; its back button leads to the main menu.
        private static void Buy(P p)
        {
            string job = "buy";
            p.Step(job + ": main menu", () => p.Reach((int)Screen.SCREEN_MAINMENU) && p.Frames() > 30);
            p.Step(job + ": buy now", () => { P.Tap("UI_MAIN_MENU", "BUY_NOW"); return true; });
            p.Step(job + ": upsell", () => p.Reach((int)Screen.SCREEN_UPSELL));
            p.Step(job + ": buy", () => { P.Tap("UI_UPSELL", "BUY_NOW"); return true; });
            // Both the game's trial flag and the platform's trial mode must still be set after
            // more than 10 frames.
            p.Step(job + ": still a trial", () => p.Frames() > 10 && p.Reach((int)Screen.SCREEN_UPSELL) && SYDARO.TrialMode && Guide.IsTrialMode);
            p.Step(job + ": back", () => { P.Tap("UI_UPSELL", "UI_BUTTON_BACK", "BTN_BACK"); return true; });
            p.Step(job + ": main menu again", () => { if (!p.Reach((int)Screen.SCREEN_MAINMENU)) return false; Ok(job); return true; });
        }

        // Leaderboards and achievements: the trial's radial shows them greyed out; tapped in the middle, the item
        // is not selected and the main menu stays.
        private static void Greyed(P p, string job, int item, string stringId)
        {
            MainMenuItem(p, job, item);
            p.Step(job + ": stays", () =>
            {
                LayoutLayer menu = P.Showing((int)Screen.SCREEN_MAINMENU);
                // Waits until Frames reaches 30 and the main menu shows before reading the radial.
                if (p.Frames() < 30 || menu == null) return false;
                object radial = P.Field(menu, "m_RadialMenu");
                // The item turned to the middle is the one at the job's index in the radial's
                // list.
                RadialMenuItem middle = ((List<RadialMenuItem>)P.Field(radial, "m_Items"))[item];
                // Until the middle item has the expected string, is disabled and plays no selected
                // animation, the step keeps waiting.
                if (middle.GetStringID() != stringId || middle.GetEnabled() || (bool)P.Field(radial, "m_PlayingSelectedAnimation")) return false;
                Ok(job);
                return true;
            });
        }

        // Autolog: the phone's game hides its autolog buttons and screens; the one autolog entry its code reaches is
        // the event details' autolog button, which starts the selected event outside any autolog event: the event's
        // loading screen comes up (and waits for a tap, which the race jobs give).
        private static void Autolog(P p)
        {
            string job = "autolog";
            MainMenuItem(p, job);
            p.Step(job + ": career select", () => p.Reach((int)Screen.SCREEN_CAREER_SELECT));
            p.Step(job + ": disc", () => { P.Tap("UI_CAREER_SELECT", "DISC_COP"); return true; });
            p.Step(job + ": event select", () => p.Reach((int)Screen.SCREEN_TIER_BLACKLIST_COP));
            p.Step(job + ": event", () => { P.Tap("UI_EVENT_SELECT_COP_1", "EVENT_01"); return true; });
            p.Step(job + ": ok", () => { P.Tap("UI_EVENT_SELECT_COP_1", "UI_BUTTON_EVENT_SELECT", "BTN_OK"); return true; });
            p.Step(job + ": event details", () => p.Reach((int)Screen.SCREEN_EVENT_INFO));
            p.Step(job + ": autolog", () => { P.Tap("UI_EVENT_DETAILS", "UI_BUTTON_AUTOLOG_PRERACE", "BTN_OK"); return true; });
            p.Step(job + ": event loading", () =>
            {
                // The loading screen must be on the stack while the application is not in an
                // autolog event.
                if (!P.OnStack<LoadingScreenLayer>() || Application.GetApplication().InAutologEvent()) return false;
                Ok(job);
                return true;
            });
        }

        public static void Add(P p)
        {
            // the trial opens on the promo; its back button leads to the main menu
            p.Step("start: promo", () => p.Reach((int)Screen.SCREEN_UPSELL));
            p.Step("start: promo back", () => { P.Tap("UI_UPSELL", "UI_BUTTON_BACK"); return true; });
            p.Step("start: main menu", () => { if (P.Showing((int)Screen.SCREEN_MAINMENU) == null) return false; Ok("start"); return true; });

            Career(p, "cop", "DISC_COP", Screen.SCREEN_TIER_BLACKLIST_COP, "UI_EVENT_SELECT_COP_1");
            Career(p, "racer", "DISC_RACER", Screen.SCREEN_TIER_CIRCUIT_RACER, "UI_EVENT_SELECT_RACER_1");
            Help(p, "help", 2, "UI_HELPTEXT_LITE");
            Options(p);
            Buy(p);
            Greyed(p, "leaderboards", 3, "UI_LEADERBOARDS");
            Greyed(p, "achievements", 4, "UI_ACHIEVEMENTS");
            // NoQuickRace reads the main menu's layer, so the main menu must be showing first.
            p.Step("end: main menu", () => p.Reach((int)Screen.SCREEN_MAINMENU));
            NoQuickRace(p);
            // the autolog job ends on the event's loading: it stays the last job
            Autolog(p);
        }

        /// <summary>
        /// The same names, in the same order, as the jobs AddFull queues.
        /// </summary>
        public static readonly string[] FullNames = { "full leaderboards", "full achievements", "stats", "full help", "tutorial", "car select", "event selects", "quick race" };

        private static ProgressionManager Progression()
        {
            return Application.GetApplication().GetProgressionManager();
        }

        // The top layer of the given type, if there is one.
        internal static T Top<T>() where T : Layer
        {
            T top = null;
            // Walks the whole stack; each layer of type T replaces the previous match, so the last
            // one in the stack's order wins, and the result is null if there is none.
            Application.GetApplication().GetLayerStack().ForEach(l => top = l as T ?? top);
            return top;
        }

        // The trial's main menu offers no Quick race: none of its radial items is Quick race.
        private static void NoQuickRace(P p)
        {
            p.Step("no quick race: radial items", () =>
            {
                List<RadialMenuItem> items = (List<RadialMenuItem>)P.Field(P.Field(Top<MainMenuLayoutLayer>(), "m_RadialMenu"), "m_Items");
                // An empty radial also fails, so a list read too early cannot pass as having no
                // quick race.
                if (items.Count == 0 || items.Exists(i => i.GetStringID() == "UI_QUICKRACE"))
                {
                    throw new Exception(items.Count + " radial items");
                }
                Ok("no quick race");
                return true;
            });
        }

        // The car the car select shows is ready for taps once it has driven on.
        private static bool CarReady(P p)
        {
            // Ready means Frames has passed 15, the car is not loading and the car switch state is
            // 0.
            return p.Frames() > 15 && !Top<MainMenuLayer>().IsCarLoading() && (int)P.Field(Top<CarSelectLayoutLayer>(), "m_CarSwitchState") == 0;
        }

        // The car select shows the car's make and model, and its speed on the speed bar, whose fill is clipped to the
        // bar's fraction that the speed (of ten) gives.
        private static bool CarShown(CarDescriptionComponent car)
        {
            TextManager text = TextManager.GetInstance();
            SubLayout bar = (SubLayout)P.OnScreen("UI_CAR_SELECT_RACER", "BAR_SPD");
            FloatRectangle rect = P.Rect("UI_CAR_SELECT_RACER", "BAR_SPD");
            // the clip's top right corner, where the fill ends
            object edge = ((System.Collections.IList)P.Field(bar.GetClipRegion(), "m_Edges"))[2];
            // For example, a bar from 100 wide 200 with the clip's edge at 250 gives 0.75, which
            // matches a speed of 7.5 within 0.02.
            float fraction = (((Vectormath.Aos.Vector2)P.Field(edge, "m_P1")).mX - rect.Left) / rect.Width;
            return P.OnScreenText("UI_CAR_SELECT_RACER", "UI_CAR_TXT_BRANDS_MODEL") == text.GetString(car.GetManufacturer()) + " " + text.GetString(car.GetModel())
                && Math.Abs(fraction - car.GetSpeed() / 10) < 0.02f;
        }

        // Car select (racer): the event select's car button opens it, showing the selected car and its title; the next
        // car shows its own, gets a random colour and then the hue dragged on the hue slider (car colour, with its own
        // title), a look around (free look), and OK makes it the selected car, which the racer's events use, back on
        // the event select.
        private static void CarSelect(P p)
        {
            string job = "car select";
            string next = null;
            Color colour = Color.WHITE;
            Color dragged = Color.WHITE;
            CareerType racer = CareerType.CareerType_Racer;
            Func<List<CarDescriptionComponent>> cars = () => Application.GetApplication().GetGameDescription().GetCarDescriptions(racer);
            MainMenuItem(p, job);
            p.Step(job + ": career select", () => p.Reach((int)Screen.SCREEN_CAREER_SELECT));
            p.Step(job + ": disc", () => { P.Tap("UI_CAREER_SELECT", "DISC_RACER"); return true; });
            p.Step(job + ": event select", () => p.Reach((int)Screen.SCREEN_TIER_CIRCUIT_RACER));
            p.Step(job + ": car", () => { P.Tap("UI_EVENT_SELECT_RACER_1", "UI_BUTTON_EVENT_SELECT", "BTN_CAR"); return true; });
            p.Step(job + ": car select", () => p.Reach((int)Screen.SCREEN_CAR_SELECT_RACER) && CarReady(p) && CarShown(cars().Find(c => c.GetID() == Progression().GetSelectedCar(racer)))
                && RaceJobs.Title("UI_CAR_SELECT_RACER", "UI_TITLE_SELECT_CAR"));
            p.Step(job + ": next car", () =>
            {
                // The car after the selected one wraps around: with 8 cars, the one after index 7
                // is index 0. It is worked out before the tap, so it is the car the tap should
                // bring.
                next = cars()[(cars().FindIndex(c => c.GetID() == Progression().GetSelectedCar(racer)) + 1) % cars().Count].GetID();
                // The next car's saved colour, which the random colour must differ from.
                colour = Progression().GetCarColor(next);
                P.Tap("UI_CAR_SELECT_RACER", "HLP_RIGHT");
                return true;
            });
            p.Step(job + ": next car shown", () => CarReady(p) && CarShown(cars().Find(c => c.GetID() == next)));
            p.Step(job + ": colour", () => { P.Tap("UI_CAR_SELECT_RACER", "UI_BUTTON_CAR_SELECT_RACER", "BTN_CAR_COLOUR"); return true; });
            p.Step(job + ": car colour", () => p.Reach((int)Screen.SCREEN_CAR_COLOUR) && RaceJobs.Title("UI_CAR_COLOUR", "UI_TITLE_CAR_COLOUR"));
            p.Step(job + ": random colour", () =>
            {
                // tapped again for a dull one (little saturation or brightness), whose hue hardly shows
                CarSelectLayoutLayer layer = Top<CarSelectLayoutLayer>();
                Color random = (Color)P.Field(layer, "m_CurrentCarColour");
                // A random colour counts only if it differs from the saved one and its saturation
                // and value are both above 20.
                if (random.GetARGB() != colour.GetARGB() && (int)P.Field(layer, "m_Sat") > 20 && (int)P.Field(layer, "m_Value") > 20)
                {
                    colour = random;
                    return true;
                }
                // Tapped on every tenth frame, so each new colour can show before the next tap.
                if (p.Frames() % 10 == 1)
                {
                    P.Tap("UI_CAR_COLOUR", "UI_BUTTON_CAR_COLOUR", "BTN_RANDOM");
                }
                return false;
            });
            p.MouseDrag(job + ": hue", 80, "UI_CAR_COLOUR", "UI_COLOUR_SLIDER", "COLOUR_FILL_H");
            p.Step(job + ": hue dragged", () =>
            {
                // the hue slider spans its fill: the drag's end sets the hue (of 360) at its place along the fill
                CarSelectLayoutLayer layer = Top<CarSelectLayoutLayer>();
                FloatRectangle fill = P.Rect("UI_CAR_COLOUR", "UI_COLOUR_SLIDER", "COLOUR_FILL_H");
                // For example, a fill from 40 wide 400 has its middle at 240; the drag ends at
                // 320, and (320 − 40) / 400 × 360 gives a hue of 252.
                int hue = (int)(((int)(fill.Left + fill.Width / 2) + 80 - fill.Left) / fill.Width * 360);
                dragged = (Color)P.Field(layer, "m_CurrentCarColour");
                // The dragged colour must also differ from the random one, so the drag changed the
                // colour.
                if ((int)P.Field(layer, "m_Hue") != hue || dragged.GetARGB() == colour.GetARGB())
                {
                    throw new Exception("hue " + P.Field(layer, "m_Hue") + ", not " + hue);
                }
                return true;
            });
            p.Step(job + ": colour ok", () => { P.Tap("UI_CAR_COLOUR", "UI_BUTTON_CAR_COLOUR", "BTN_OK"); return true; });
            // After OK the next car's stored colour must be the dragged one.
            p.Step(job + ": colour saved", () => p.Reach((int)Screen.SCREEN_CAR_SELECT_RACER) && Progression().GetCarColor(next).GetARGB() == dragged.GetARGB());
            p.Step(job + ": free look", () => { P.Tap("UI_CAR_SELECT_RACER", "UI_BUTTON_CAR_SELECT_RACER", "BTN_FREELOOK"); return true; });
            p.Step(job + ": free look shown", () => p.Reach((int)Screen.SCREEN_FREELOOK));
            p.Step(job + ": free look back", () => { P.Tap("UI_FREELOOK", "UI_BUTTON_BACK", "BTN_BACK"); return true; });
            p.Step(job + ": car select again", () => p.Reach((int)Screen.SCREEN_CAR_SELECT_RACER) && CarReady(p));
            p.Step(job + ": ok", () => { P.Tap("UI_CAR_SELECT_RACER", "UI_BUTTON_CAR_SELECT_RACER", "BTN_OK"); return true; });
            p.Step(job + ": selected", () =>
            {
                if (!p.Reach((int)Screen.SCREEN_TIER_CIRCUIT_RACER))
                {
                    return false;
                }
                // Once the event select is back, a wrong car throws at once rather than being
                // waited for.
                if (Progression().GetSelectedCar(racer) != next)
                {
                    throw new Exception("selected car " + Progression().GetSelectedCar(racer) + ", not " + next);
                }
                Ok(job);
                return true;
            });
            p.Step(job + ": home", () => { P.Tap("UI_EVENT_SELECT_RACER_1", "UI_BUTTON_BACK_HOME", "BTN_HOME"); return true; });
        }

        // Quick race (the full game's main menu offers it above Career): the cop career, the coast (whose event it
        // holds) and the next cop car are picked, and OK hands the quick race over to the event loading (races are the
        // race jobs').
        private static void QuickRace(P p)
        {
            string job = "quick race";
            string next = null;
            CareerType cop = CareerType.CareerType_Cop;
            p.Step(job + ": main menu", () => p.Reach((int)Screen.SCREEN_MAINMENU) && p.Frames() > 30);
            // In the full game's radial, quick race is one turn above Career, so one tap brings it
            // to the middle.
            p.Step(job + ": spin", () => { P.Tap(108, 40); return true; });
            // The middle is tapped after Frames reaches 20, once the turn has had time to run.
            p.Step(job + ": radial", () => { if (p.Frames() < 20) return false; P.Tap(140, 160); return true; });
            p.Step(job + ": quick race", () => p.Reach((int)Screen.SCREEN_QUICK_RACE) && p.Frames() > 10);
            p.Step(job + ": cop", () => Box(p, "m_CareerBox", "UI_BUTTON_LEFT_RIGHT_1", "TEXT_COP"));
            p.Step(job + ": coast", () => Box(p, "m_TrackBox", "UI_BUTTON_LEFT_RIGHT_3", "UI_COASTAL"));
            p.Step(job + ": next car", () =>
            {
                ArrowBox cars = (ArrowBox)P.Field(Top<QuickRaceLayoutLayer>(), "m_CarBox");
                List<CarDescriptionComponent> all = Application.GetApplication().GetGameDescription().GetCarDescriptions(cop);
                // The car after the box's current one in the cop's list, wrapping to the first
                // after the last.
                next = all[(all.FindIndex(c => c.GetID() == cars.GetCurrentItem()) + 1) % all.Count].GetID();
                P.Tap("UI_QUICKRACE", "UI_BUTTON_LEFT_RIGHT_5", "BTN_RIGHT");
                return true;
            });
            p.Step(job + ": ok", () => { P.Tap("UI_QUICKRACE", "UI_BUTTON_QUICKRACE", "BTN_OK"); return true; });
            p.Step(job + ": handed over", () =>
            {
                QuickRaceEventsDescriptionComponent quickRace = Application.GetApplication().GetQuickRaceEventsDescription();
                if (Top<LoadingScreenLayer>() == null)
                {
                    return false;
                }
                // Checked only once the loading screen shows; any difference then throws instead
                // of waiting.
                if (!quickRace.IsActive() || quickRace.GetSelectedRace().GetRaceID() != "cop_event1" || Progression().GetSelectedCareer() != cop
                    || quickRace.GetSelectedCar().GetID() != next)
                {
                    // The selected race and car are read with null checks, as the quick race may
                    // not be active.
                    throw new Exception("quick race " + quickRace.IsActive() + " " + quickRace.GetSelectedRace()?.GetRaceID() + " " + quickRace.GetSelectedCar()?.GetID());
                }
                Ok(job);
                return true;
            });
        }

        // The quick race's arrow box shows the item once its right arrow is tapped on to it.
        private static bool Box(P p, string box, string arrows, string item)
        {
            if (((ArrowBox)P.Field(Top<QuickRaceLayoutLayer>(), box)).GetCurrentItem() == item)
            {
                return true;
            }
            // One right tap every tenth frame until the box shows the item.
            if (p.Frames() % 10 == 0)
            {
                P.Tap("UI_QUICKRACE", arrows, "BTN_RIGHT");
            }
            return false;
        }

        // Leaderboards (the full game): the radial's leaderboards item opens the cop or racer choice, the cop disc
        // the cop's leaderboards and its money button the money leaderboard, each with its title; with no gamer signed
        // in the phone reads no leaderboard and the screen says so. Back leads through each screen to the main menu.
        private static void Leaderboards(P p)
        {
            string job = "full leaderboards";
            // Index 5 in the full game's radial order: career 0, quick race 1, stats 2, options 3,
            // help 4, leaderboards 5, achievements 6.
            MainMenuItem(p, job, 5);
            p.Step(job + ": cop or racer", () => p.Reach((int)Screen.SCREEN_LB_SELECT_COP_OR_RACER) && RaceJobs.Title("UI_CAREER_SELECT", "UI_LEADERBOARDS"));
            p.Step(job + ": cop", () => { P.Tap("UI_CAREER_SELECT", "DISC_COP"); return true; });
            p.Step(job + ": cop leaderboards", () => p.Reach((int)Screen.SCREEN_LB_COP_SELECT) && RaceJobs.Title("UI_LEADERBOARD_SELECT", "UI_COP_LEADERBOARDS"));
            p.Step(job + ": money", () => { P.Tap("UI_LEADERBOARD_SELECT", "BTN_MONEY"); return true; });
            p.Step(job + ": money leaderboard", () => p.Reach((int)Screen.SCREEN_LB_COP_MONEY) && RaceJobs.Title("UI_LEADERBOARD", "UI_COP_MONEY_LEADERBOARD")
                && LiveProcessor.gamestate == LiveProcessor.GameState.ErrorLeaderboard
                && P.Text("UI_LEADERBOARD", "POPUP_MSG") == TextManager.GetInstance().GetString("STR_LIVE_ERROR"));
            p.Step(job + ": back", () => { P.Tap("UI_LEADERBOARD", "UI_BUTTON_BACK", "BTN_BACK"); return true; });
            p.Step(job + ": back to cop", () => { if (!p.Reach((int)Screen.SCREEN_LB_COP_SELECT)) return false; P.Tap("UI_LEADERBOARD_SELECT", "UI_BUTTON_BACK", "BTN_BACK"); return true; });
            p.Step(job + ": back to cop or racer", () => { if (!p.Reach((int)Screen.SCREEN_LB_SELECT_COP_OR_RACER)) return false; P.Tap("UI_CAREER_SELECT", "UI_BUTTON_BACK", "BTN_BACK"); return true; });
            p.Step(job + ": main menu again", () => { if (!p.Reach((int)Screen.SCREEN_MAINMENU)) return false; Ok(job); return true; });
        }

        // Achievements (the full game): the radial's achievements item opens the cop's achievements, with the points
        // awarded of all; back leads to the main menu.
        private static void Achievements(P p)
        {
            string job = "full achievements";
            MainMenuItem(p, job, 6);
            p.Step(job + ": achievements", () =>
            {
                sydaro.gamedata.Achievements achievements = Application.GetApplication().GetAchievements();
                CareerType cop = CareerType.CareerType_Cop;
                return p.Reach((int)Screen.SCREEN_LB_CAREER_ACHIEVEMENTS_COP)
                    && P.Text("UI_STATS_ACHIEVEMENTS", "ACHIEVEMENT_SCORE_FIELD") == achievements.CalculateAwardedWP7Points(cop) + "/" + achievements.CalculateAllWP7Points(cop);
            });
            p.Step(job + ": back", () => { P.Tap("UI_STATS_ACHIEVEMENTS", "UI_BUTTON_BACK", "BTN_BACK"); return true; });
            p.Step(job + ": main menu again", () => { if (!p.Reach((int)Screen.SCREEN_MAINMENU)) return false; Ok(job); return true; });
        }

        // Stats (the full game): the radial's stats item opens the cop's career stats, its bounty and rank and the next
        // rank's bounty as the game ranks the career's points; the right arrow turns to the racer's; back leads to the
        // main menu.
        private static void Stats(P p)
        {
            string job = "stats";
            MainMenuItem(p, job, 2);
            p.Step(job + ": cop", () => p.Reach((int)Screen.SCREEN_CAREER_STATS_COP) && CareerStats(CareerType.CareerType_Cop));
            p.Step(job + ": racer", () => { P.Tap("UI_STATS_CAREER", "HLP_RIGHT"); return true; });
            p.Step(job + ": racer stats", () => p.Reach((int)Screen.SCREEN_CAREER_STATS_RACER) && CareerStats(CareerType.CareerType_Racer));
            p.Step(job + ": back", () => { P.Tap("UI_STATS_CAREER", "UI_BUTTON_BACK", "BTN_BACK"); return true; });
            p.Step(job + ": main menu again", () => { if (!p.Reach((int)Screen.SCREEN_MAINMENU)) return false; Ok(job); return true; });
        }

        // The career stats page's texts, as the career's points and the ranks they reach give them.
        private static bool CareerStats(CareerType career)
        {
            GameDescriptionComponent game = Application.GetApplication().GetGameDescription();
            TextManager text = TextManager.GetInstance();
            // The career's points as a whole number, which both the shown bounty and the rank
            // lookup use.
            int points = (int)Progression().GetCareerPoints(career);
            RankDescriptionComponent next = game.GetNextRank(career, points);
            return P.Text("UI_TITLE", "UI_TITLE") == text.GetString("UI_STATS")
                && P.Text("UI_STATS_CAREER", "CURRENT") == LocaleUtilities.GetBountyString(points)
                && P.Text("UI_STATS_CAREER", "BOUNTY_TOTAL") == text.GetString("UI_BOUNTY_TOTAL") + " " + LocaleUtilities.GetBountyString(points)
                && P.Text("UI_STATS_CAREER", "NAME_CURRENT") == text.GetString(game.GetCurrentRank(career, points).GetRankTitle())
                && P.Text("UI_STATS_CAREER", "NEXT") == (next == null ? "" : LocaleUtilities.GetBountyString(next.GetCareerPointsRequired()));
        }

        // The tutorial HUD's popup shows, with the entity slid in to its place.
        internal static bool PopupIn(Entity entity)
        {
            TutorialHUD hud = Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD();
            // An anchor offset Y of 0 on the first vertex means the popup has slid fully in.
            return !hud.IsTutorialTextAnimating() && !hud.IsTutorialTextInactive() && entity.GetVertex(0).GetAnchorOffsetY() == 0;
        }

        // The tutorial's popup shows the text of its step, slid in to its place.
        private static bool Popup(string stringId)
        {
            SubLayout message = LayoutData.GetInstance().GetLayout("HUD_TUTORIAL_POPUP").GetSubLayout("HUD_TUTORIAL");
            return PopupIn(message) && message.IsVisible() && P.Text("HUD_TUTORIAL", "TXT_TUTORIAL") == TextManager.GetInstance().GetString(stringId);
        }

        private static string TutorialStep()
        {
            // The current sub state of the race's current state, compared by its name.
            return P.Field(Application.GetApplication().GetRaceLayer().GetRaceComponent().GetCurrentState(), "m_CurrentSubState").ToString();
        }

        // Tutorial (the full game): with no save the first tap on Career asks about the tutorial, and OK starts the cop
        // career's first event as the tutorial. Its popup tells the player that the car accelerates by itself (auto
        // accelerate), then to tilt the phone to steer, with the steering wheel shown, and waits for the tilt (the phone
        // lies flat); the pause offers to skip it in place of quit, and the skip leads to the career select with the
        // tutorial done and saved.
        private static void Tutorial(P p)
        {
            string job = "tutorial";
            MainMenuItem(p, job);
            p.Step(job + ": prompt", () => P.Shown<DialogLayoutLayer>());
            p.Step(job + ": ok", () => { P.Tap("UI_CONFIRMATION", "BTN_OK_GREEN"); return true; });
            p.Step(job + ": race", () => RaceJobs.Race(p) && Application.GetApplication().GetRaceLayer().GetRaceComponent().IsInTutorial());
            p.Step(job + ": accelerate", () => Popup("TUTORIAL_ACCELERATE_AUTOMATICALLY"));
            p.Step(job + ": steer", () => Popup("TUTORIAL_TILT_TO_STEER") && LayoutData.GetInstance().GetLayout("HUD_TUTORIAL_POPUP").GetEntity("STEERING").IsVisible());
            p.Step(job + ": waits", () =>
            {
                // Any other tutorial step throws at once; after 180 frames still steering, the
                // tutorial has waited for a tilt that never came.
                if (TutorialStep() != "SUBSTATE_STEERING")
                {
                    throw new Exception("tutorial step " + TutorialStep());
                }
                return p.Frames() > 180;
            });
            p.Step(job + ": pause", () => { P.Tap("HUD_MINIMAP", "HLP_PAUSE"); return true; });
            p.Step(job + ": paused", () => P.Showing((int)Screen.SCREEN_INGAME_PAUSE) != null);
            // Item 2 of the pause radial is the one that reads as skip tutorial in the tutorial.
            RadialItem(p, job, (int)Screen.SCREEN_INGAME_PAUSE, 2);
            p.Step(job + ": skip", () => P.Shown<DialogLayoutLayer>() && ((List<RadialMenuItem>)P.Field(P.Field(Top<PauseLayoutLayer>(), "m_RadialMenu"), "m_Items"))[2].GetStringID() == "UI_SKIP_TUTORIAL");
            p.Step(job + ": confirm", () => { P.Tap("UI_CONFIRMATION", "BTN_OK_GREEN"); return true; });
            p.Step(job + ": career select", () =>
            {
                // Taps the loading screen on every frame, as it waits for a tap.
                RaceJobs.TapLoading(p);
                // The race layer must be gone and the career select showing before the tutorial is
                // checked.
                if (Application.GetApplication().GetRaceLayer() != null || !p.Reach((int)Screen.SCREEN_CAREER_SELECT))
                {
                    return false;
                }
                // The tutorial must be done both in the progression and in a save read back
                // afresh.
                if (!Progression().IsTutorialComplete() || !new sydaro.save.SaveGame().GetDatabase().GetRoot().Get("TutorialComplete", false))
                {
                    throw new Exception("tutorial not done");
                }
                Ok(job);
                return true;
            });
            p.Step(job + ": back", () => { P.Tap("UI_CAREER_SELECT", "UI_BUTTON_BACK", "BTN_BACK"); return true; });
        }

        // Each tier's event select in both careers, with every event won (as the game reads a save of the whole career
        // when it starts), from the full game's career select (titled as such): its title is the tier's name, its panel is
        // headed with the career's event and describes the selected event, beside the career button, and its six places
        // show their events' names and gold stars.
        private static void EventSelects(P p)
        {
            string job = "event selects";
            Func<GameDescriptionComponent> game = () => Application.GetApplication().GetGameDescription();
            p.Step(job + ": all won", () =>
            {
                foreach (CareerType career in new[] { CareerType.CareerType_Cop, CareerType.CareerType_Racer })
                {
                    game().GetRaceDescriptions(career).ForEach(r => Progression().SetEventRating(r.GetRaceID(), Rating.GOLD));
                }
                // Run after every race is gold, so the progression is set up again from those
                // ratings.
                Progression().InitProgression();
                return true;
            });
            MainMenuItem(p, job);
            p.Step(job + ": career select", () => p.Reach((int)Screen.SCREEN_CAREER_SELECT) && RaceJobs.Title("UI_CAREER_SELECT", "UI_TITLE_CAREER"));
            foreach (string career in new[] { "COP", "RACER" })
            {
                // The tier number is added later, so "UI_EVENT_SELECT_COP_" + 1 gives
                // "UI_EVENT_SELECT_COP_1".
                string layout = "UI_EVENT_SELECT_" + career + "_";
                Screen first = career == "COP" ? Screen.SCREEN_EVENT_SELECT_COP_TIER1 : Screen.SCREEN_EVENT_SELECT_RACER_TIER1;
                p.Step(job + ": disc", () => { P.Tap("UI_CAREER_SELECT", "DISC_" + career); return true; });
                for (int tier = 1; tier <= 4; tier++)
                {
                    // Copied per pass because the lambdas run later: a C# for loop shares one
                    // variable, so capturing tier would give every step 5.
                    int t = tier;
                    if (t > 1)
                    {
                        // The next tier's button is tapped on the layout of the tier showing
                        // before it.
                        p.Step(job + ": tier " + t, () => { P.Tap(layout + (t - 1), "UI_BUTTON_TIER_SELECT", "BTN_TIER_" + t); return true; });
                    }
                    p.Step(job + ": " + career + " tier " + t, () =>
                    {
                        // A career's tier screens are consecutive Screen values, starting at tier
                        // 1's.
                        if (!p.Reach((int)first + t - 1))
                        {
                            return false;
                        }
                        TierDescriptionComponent tierDescription = game().GetTierDescription(Progression().GetSelectedTierID(Progression().GetSelectedCareer()));
                        RaceJobs.Title(layout + t, tierDescription.GetTierName());
                        // the panel's heading, the selected event's description and the career button on their own places
                        string heading = P.OnScreenText(layout + t, "EVENT_TITLE");
                        if (heading == "" || heading != TextManager.GetInstance().GetString("UI_" + career + "_EVENT") || !P.OnScreen(layout + t, "EVENT_DESCRIPTION").IsVisible() || P.OnScreen(layout + t, "BTN_CAREER") == null)
                        {
                            throw new Exception(layout + t + " is headed " + heading);
                        }
                        List<RaceDescriptionComponent> races = tierDescription.GetRaceDescriptions();
                        for (int i = 0; i < 6; i++)
                        {
                            // Places are numbered across tiers: tier 3's third event is (2 × 6 + 2
                            // + 1) = "EVENT_15".
                            string place = "EVENT_" + ((t - 1) * 6 + i + 1).ToString("00");
                            string name = P.OnScreenText(layout + t, place, "EVENT_NAME");
                            // Each tier must hold exactly six races, each shown by name with its
                            // third star visible.
                            if (races.Count != 6 || name == "" || name != TextManager.GetInstance().GetString(races[i].GetRaceName()) || !P.OnScreen(layout + t, place, "STAR_FULL_3").IsVisible())
                            {
                                throw new Exception(layout + t + " " + place + " shows " + name);
                            }
                        }
                        return true;
                    });
                }
                // Back from the last tier must lead to the career select, which the next step
                // waits for.
                p.Step(job + ": back", () => { P.Back(); return true; });
                p.Step(job + ": career select again", () => p.Reach((int)Screen.SCREEN_CAREER_SELECT));
            }
            p.Step(job + ": main menu", () => { P.Tap("UI_CAREER_SELECT", "UI_BUTTON_BACK", "BTN_BACK"); return true; });
            p.Step(job + ": done", () => { if (!p.Reach((int)Screen.SCREEN_MAINMENU)) return false; Ok(job); return true; });
        }

        // The full game's jobs (the trial off, from no save); the quick race ends on its hand-over to the race.
        public static void AddFull(P p)
        {
            Leaderboards(p);
            Achievements(p);
            Stats(p);
            Help(p, "full help", 4, "UI_HELPTEXT_NO_AUTOLOG");
            Tutorial(p);
            CarSelect(p);
            EventSelects(p);
            // Last in the list, as the quick race ends on its hand-over to the race, away from the
            // main menu.
            QuickRace(p);
        }
    }
}
