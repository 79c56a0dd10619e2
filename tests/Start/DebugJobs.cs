using System;
using System.Diagnostics;
using cynovik.debug;
using Microsoft.Xna.Framework;
using sydaro.ui;
using Xunit;
using Application = cynovik.app.Application;
using P = Tests.Start.MenuJobsPlayer;

namespace Tests.Start
{
    // The debug menu and cheats job: once the start has reached the main menu, the debug menu the game filled at
    // its start is walked from its root, folder by folder as its entries are listed, and a cheat's switch there is
    // tapped; the game's own cheat check answers it, also after the cheats' reset entry. Prints what it read,
    // then leaves (after 40 s it stops).
    internal class DebugJobsPlayer : GameComponent
    {
        private Stopwatch m_Watch = Stopwatch.StartNew();
        private int m_Step;

        public DebugJobsPlayer(Game game) : base(game)
        {
        }

        // The entry of a folder of the debug menu, as the folder lists it.
        private static IAction Entry(string folder, string name)
        {
            foreach (NamedAction entry in ActionList.GetActionList().GetActions(folder))
            {
                if (entry.name == name)
                {
                    return entry.action;
                }
            }
            // Null when the folder lists no entry of that name; the callers use the result
            // directly, so a missing entry throws there.
            return null;
        }

        // What the game reads when it checks for locked tiers, events and cars.
        private static bool EverythingUnlocked()
        {
            // The class and method are found by name in the game's assembly and called as a static
            // method with no arguments.
            return (bool)typeof(tallavo.SYDARO).Assembly.GetType("sydaro.debug.Cheats").GetMethod("EverythingUnlocked").Invoke(null, null);
        }

        public override void Update(GameTime gameTime)
        {
            // The upsell is looked for only once the application and its M3G view both exist.
            bool running = Application.GetApplication() != null && Application.GetApplication().GetM3GView() != null;
            if (m_Watch.Elapsed.TotalSeconds > 40)
            {
                Console.WriteLine("stopped at step " + m_Step);
                Game.Exit();
            }
            else if (m_Step == 0 && running && P.Showing((int)Screen.SCREEN_UPSELL) != null)
            {
                P.Tap("UI_UPSELL", "UI_BUTTON_BACK");
                // Step 1 makes the back tap happen once; the next branch waits for the main menu
                // it leads to.
                m_Step = 1;
            }
            else if (m_Step == 1 && P.Showing((int)Screen.SCREEN_MAINMENU) != null)
            {
                // A folder is an entry that is not actionable, so both values read True when
                // Cheats and Progression are folders.
                Console.WriteLine("folders " + !Entry("", "Cheats").Actionable() + " " + !Entry("Cheats", "Progression").Actionable());
                IAction ignoreLocked = Entry("Cheats/Progression", "Ignore Locked");
                // The cheat is read before the tap, after it, after the reset and after the second
                // tap; the test expects False, True, False, True in that order.
                Console.WriteLine("locked " + EverythingUnlocked() + " " + ignoreLocked.GetAnnotation());
                ignoreLocked.OnAction();
                Console.WriteLine("tapped " + EverythingUnlocked() + " " + ignoreLocked.GetAnnotation());
                Entry("Cheats", "reset").OnAction();
                Console.WriteLine("reset " + EverythingUnlocked());
                ignoreLocked.OnAction();
                Console.WriteLine("tapped again " + EverythingUnlocked());
                Game.Exit();
            }
        }
    }

    public class DebugJobsTests
    {
        [Fact]
        public void ACheatSwitchedInTheDebugMenuFromTheStartIsWhatTheGameReads()
        {
            string output = StartTests.Play("debug", 60000);

            // Each expected line ends in "\n", so the whole printed value must match, not just its
            // start.
            Assert.Contains("folders True True\n", output);
            Assert.Contains("locked False False\n", output);
            Assert.Contains("tapped True True\n", output);
            Assert.Contains("reset False\n", output);
            Assert.Contains("tapped again True\n", output);
        }
    }
}
