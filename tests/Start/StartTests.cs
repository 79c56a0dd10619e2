using System;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using cynovik;
using Microsoft.Xna.Framework;
using sydaro.mainmenu;
using sydaro.ui;
using tallavo;
using Xunit;
using Application = cynovik.app.Application;
using Path = System.IO.Path;

// Loaded into the game's own process by the start test (DOTNET_STARTUP_HOOKS): once the game has its device, a
// player joins its components and plays the start along, frame by frame.
internal class StartupHook
{
    /// <summary>
    /// The runtime calls a public static void Initialize on a type named StartupHook outside any
    /// namespace, before the game's Main. Renaming this type or moving it into Tests.Start means
    /// the hook never runs.
    /// </summary>
    public static void Initialize()
    {
        // This runs before Main, so trial mode is off and the save files are gone before any game
        // code can read them.
        if (Environment.GetEnvironmentVariable("START_PLAYER") == "fulljobs" || Environment.GetEnvironmentVariable("START_PLAYER") == "credits")
        {
            // the full game's jobs: this test's own case is a paid game, played from no save
            Microsoft.Xna.Framework.GamerServices.Guide.SetTrialMode(false);
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Only files matching the sydaro_save*.sb pattern are deleted; anything else in
                // the store is left in place.
                foreach (string save in store.GetFileNames("sydaro_save*.sb"))
                {
                    store.DeleteFile(save);
                }
            }
        }
        // The game object doesn't exist yet when the hook runs, so this thread polls every 10 ms
        // until the device is set, then adds the player.
        new Thread(() =>
        {
            while (SYDARO.graphicsDevice == null)
            {
                Thread.Sleep(10);
            }
            // An unset or unknown START_PLAYER gets the plain StartPlayer. The fact test below
            // sets no START_PLAYER and relies on this.
            if (Environment.GetEnvironmentVariable("START_PLAYER") is "menujobs" or "fulljobs" or "racejobs" or "credits")
            {
                SYDARO.m_SYDARO.Components.Add(new Tests.Start.MenuJobsPlayer(SYDARO.m_SYDARO));
            }
            else if (Environment.GetEnvironmentVariable("START_PLAYER") == "modes")
            {
                SYDARO.m_SYDARO.Components.Add(new Tests.Start.ModeJobsPlayer(SYDARO.m_SYDARO));
            }
            else if (Environment.GetEnvironmentVariable("START_PLAYER") == "debug")
            {
                SYDARO.m_SYDARO.Components.Add(new Tests.Start.DebugJobsPlayer(SYDARO.m_SYDARO));
            }
            else
            {
                SYDARO.m_SYDARO.Components.Add(new Tests.Start.StartPlayer(SYDARO.m_SYDARO));
            }
        }).Start();
    }
}

namespace Tests.Start
{
    // Waits for each screen of the start and touches it as a finger would, through the view's listener in the
    // view's 533x320; prints what it reached, then leaves as the phone's back button does (after 40 s it stops).
    internal class StartPlayer : GameComponent
    {
        /// <summary>
        /// The watch starts when the component is built, once the device exists, so the 40 s budget
        /// doesn't count startup before that.
        /// </summary>
        private Stopwatch m_Watch = Stopwatch.StartNew();
        /// <summary>
        /// Steps after the first wait on a frame count, not on time. The count is reset to 0
        /// whenever a step starts.
        /// </summary>
        private int m_Frames;
        private int m_Step;

        public StartPlayer(Game game) : base(game)
        {
        }

        private static void Touch(Event e)
        {
            Application.GetApplication().GetM3GView().GetListener().OnEvent(e);
        }

        public override void Update(GameTime gameTime)
        {
            m_Frames++;
            if (m_Watch.Elapsed.TotalSeconds > 40)
            {
                // This is the only place "stopped" is printed, and the test asserts it never
                // appears.
                Console.WriteLine("stopped at step " + m_Step);
                Game.Exit();
            }
            else if (m_Step == 0 && Application.GetApplication() != null && Application.GetApplication().GetM3GView() != null
                && MenuJobsPlayer.OnStack<MainMenuLayer>() && MenuJobsPlayer.Current() == (int)Screen.SCREEN_UPSELL)
            {
                // after the intro splash and the loading, a trial opens the main menu on its promo screen
                Console.WriteLine("promo trial=" + SYDARO.TrialMode + " intro=" + MenuJobsPlayer.OnStack<sydaro.layers.IntroSplashLayer>());
                m_Step = 1;
                m_Frames = 0;
            }
            else if (m_Step == 1 && m_Frames == 60)
            {
                // the promo has come in: its back button (10,264 100x44)
                Touch(new PointerPressEvent(60, 286, 0));
            }
            else if (m_Step == 1 && m_Frames == 62)
            {
                // The release comes two frames after the press, at the same point: the button's
                // centre, 10 + 100/2 = 60 and 264 + 44/2 = 286.
                Touch(new PointerReleaseEvent(60, 286, 0));
                m_Step = 2;
            }
            else if (m_Step == 2 && MenuJobsPlayer.Current() == (int)Screen.SCREEN_MAINMENU && MenuJobsPlayer.OnStack<MainMenuLayoutLayer>())
            {
                Console.WriteLine("main menu");
                // The count restarts here, so the back key goes 30 frames after the main menu has
                // shown.
                m_Step = 3;
                m_Frames = 0;
            }
            else if (m_Step == 3 && m_Frames == 30)
            {
                // the phone's back button on the main menu leaves the game
                Application.GetApplication().OnHardBackKeyEvent();
            }
        }
    }

    public class StartTests
    {
        // Other tests write their own game description into the output's published/; the start reads the shipped
        // one, which the build also copied under Content/.
        internal static void UseShippedData()
        {
            string shipped = Path.Combine(AppContext.BaseDirectory, "Content", "published");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string relative = Path.GetRelativePath(shipped, file);
                // Nothing under sounds is copied; whatever the output's published/sounds holds
                // stays as it is.
                if (!relative.StartsWith("sounds"))
                {
                    string target = Path.Combine(AppContext.BaseDirectory, "published", relative);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    // File.Copy without overwrite throws if the target exists. Delete doesn't
                    // throw on a missing file, so it clears the way either way.
                    File.Delete(target);
                    File.Copy(file, target);
                }
            }
        }

        // Runs the game as the start command does, with the startup hook's player named, and answers what it printed.
        internal static string Play(string player, int timeoutMs)
        {
            UseShippedData();
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "SYDARO.dll");
            start.WorkingDirectory = AppContext.BaseDirectory;
            // The hook assembly is this test assembly, so StartupHook and the players above get
            // loaded into the game's process.
            start.Environment["DOTNET_STARTUP_HOOKS"] = typeof(StartPlayer).Assembly.Location;
            start.Environment["START_PLAYER"] = player;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process game = Process.Start(start))
            {
                string error = "";
                game.ErrorDataReceived += (s, e) => { error += e.Data + "\n"; };
                // Standard error is read asynchronously while standard output is read to the end,
                // so a full error pipe can't stall the game.
                game.BeginErrorReadLine();
                // ReadToEnd returns only once the game closes its output, so all it printed is in
                // hand before the exit code is checked.
                string output = game.StandardOutput.ReadToEnd();
                Assert.True(game.WaitForExit(timeoutMs));
                return output + error;
            }
        }

        // The game runs as the start command runs it, in its own process (one MonoGame game per process), and
        // leaves by itself from the main menu.
        [Fact]
        public void TheTrialStartsThroughIntroAndPromoIntoTheMainMenu()
        {
            UseShippedData();
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "SYDARO.dll");
            start.WorkingDirectory = AppContext.BaseDirectory;
            start.Environment["DOTNET_STARTUP_HOOKS"] = typeof(StartPlayer).Assembly.Location;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process game = Process.Start(start))
            {
                // The handler throws the text away, but reading still keeps the error pipe
                // drained.
                game.ErrorDataReceived += (s, e) => { };
                game.BeginErrorReadLine();
                string output = game.StandardOutput.ReadToEnd();
                Assert.True(game.WaitForExit(60000));
                Assert.Equal(0, game.ExitCode);

                // With START_PLAYER unset, the hook leaves trial mode alone and deletes no saves.
                // The promo must be reached in trial, after the intro splash has left the stack.
                Assert.Contains("promo trial=True intro=False", output);
                Assert.Contains("main menu", output);
                Assert.DoesNotContain("stopped", output);
            }
        }
    }
}
