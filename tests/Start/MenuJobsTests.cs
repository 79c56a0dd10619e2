using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using cynovik;
using cynovik.layout;
using Microsoft.Xna.Framework;
using sydaro.tips;
using sydaro.ui;
using tallavo;
using Xunit;
using Application = cynovik.app.Application;
using Path = System.IO.Path;

namespace Tests.Start
{
    // Plays the menu jobs from the main menu, one after the other, as a finger and the phone's back button would:
    // each job is a list of steps run frame by frame; a step is done when it answers true. Prints "ok JOB" for each
    // job it finished and "failed JOB: STEP" where it stuck (after 40 s, as tips, loadings and races take their time), then leaves.
    internal class MenuJobsPlayer : GameComponent
    {
        /// <summary>
        /// Steps run in the order added. m_Step indexes the next one to run; set to the count, it
        /// makes the next Update exit.
        /// </summary>
        private List<KeyValuePair<string, Func<bool>>> m_Steps = new List<KeyValuePair<string, Func<bool>>>();
        private int m_Step;
        /// <summary>
        /// Restarted whenever a step finishes, so the 40 s limit applies to each step. The first
        /// step's time counts from construction.
        /// </summary>
        private Stopwatch m_StepWatch = Stopwatch.StartNew();
        /// <summary>
        /// Reset to 0 when a step finishes and raised before each run, so a step sees 1 on its
        /// first frame, 2 on its second, and so on.
        /// </summary>
        private int m_Frames;

        public MenuJobsPlayer(Game game) : base(game)
        {
            // START_PLAYER picks which jobs are queued; any other value, or none, queues the menu
            // jobs. Every step is queued here, before the first Update.
            if (Environment.GetEnvironmentVariable("START_PLAYER") == "fulljobs")
            {
                MenuJobs.AddFull(this);
            }
            else if (Environment.GetEnvironmentVariable("START_PLAYER") == "racejobs")
            {
                RaceJobs.Add(this);
            }
            else if (Environment.GetEnvironmentVariable("START_PLAYER") == "credits")
            {
                RaceJobs.AddCredits(this);
            }
            else
            {
                MenuJobs.Add(this);
            }
        }

        public void Step(string label, Func<bool> step)
        {
            m_Steps.Add(new KeyValuePair<string, Func<bool>>(label, step));
        }

        public override void Update(GameTime gameTime)
        {
            m_Frames++;
            // Past the last step the game exits, whether all steps were done or a failure set
            // m_Step to the count. This runs again each frame until the game leaves.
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
                // An exception from a step ends the run. It is printed with the step's label and
                // starts with "failed", so the tests' check catches it; the next Update exits.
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
                // A step that kept answering false for over 40 s fails the same way, naming the
                // screen the layer factory reports as current.
                Console.WriteLine("failed " + m_Steps[m_Step].Key + " (screen " + Current() + ")");
                m_Step = m_Steps.Count;
            }
        }

        /// <summary>
        /// The frames spent on the current step. Steps use it to act only on every Nth frame:
        /// Frames() % 30 == 0 fires on the step's 30th, 60th, 90th frame.
        /// </summary>
        public int Frames()
        {
            return m_Frames;
        }

        public static int Current()
        {
            return LayoutLayerFactory.GetInstance().GetCurrentScreenOnStack();
        }

        // The top layout layer shows its screen and takes taps.
        public static LayoutLayer Showing(int screen)
        {
            LayoutLayer shown = null;
            // A layer counts only if it is on the stack, in the DISPLAY state for the screen. If
            // several layers match, the last one ForEach visits is kept.
            Application.GetApplication().GetLayerStack().ForEach(l =>
            {
                LayoutLayer layer = l as LayoutLayer;
                if (layer != null && Call(layer, "GetCurrentScreen") == screen && Call(layer, "GetCurrentScreenState") == (int)ScreenState.SCREENSTATE_DISPLAY)
                {
                    shown = layer;
                }
            });
            // The layer factory's current screen must agree as well, or nothing is returned.
            return Current() == screen ? shown : null;
        }

        // A layer of the type is on the stack.
        public static bool OnStack<T>() where T : Layer
        {
            bool found = false;
            // The |= keeps scanning the whole stack, and any one match makes the result true.
            Application.GetApplication().GetLayerStack().ForEach(l => found |= l is T);
            return found;
        }

        // A layout layer of the type is on the stack, showing its screen.
        public static bool Shown<T>() where T : LayoutLayer
        {
            bool shown = false;
            Application.GetApplication().GetLayerStack().ForEach(l => shown |= l is T && Call((LayoutLayer)l, "GetCurrentScreenState") == (int)ScreenState.SCREENSTATE_DISPLAY);
            return shown;
        }

        private static int Call(LayoutLayer layer, string method)
        {
            // The lookup includes non-public methods of LayoutLayer. A wrong name makes GetMethod
            // return null and the Invoke throw, which fails the step. The result is cast to int,
            // so the method must return one.
            return (int)typeof(LayoutLayer).GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(layer, null);
        }

        // The screen shows, once the tips that came up over it (first-time tips), each showing its text, are tapped
        // away as a player would.
        public bool Reach(int screen)
        {
            // While the tip popup is on the stack, the screen does not count as reached, even if
            // it shows beneath the popup.
            if (OnStack<PopupTipLayoutLayer>())
            {
                // Acts only on every 30th frame of the step, so each tap has time to take effect
                // before the next.
                if (m_Frames % 30 == 0)
                {
                    PopUpTip tip = PopUpTipManager.GetInstance().GetCurrentTip();
                    string shown = OnScreenText("UI_NOTIFICATION_FIRSTPLAY", "NOTIFICATION");
                    // A null current tip skips the check but is still tapped. Empty shown text
                    // fails even if the string table's text is empty too.
                    if (tip != null && (shown == "" || shown != TextManager.GetInstance().GetString(tip.GetTextID())))
                    {
                        throw new Exception("first-play tip " + tip.GetTextID() + " shows " + shown);
                    }
                    Tap(266, 160);
                }
                return false;
            }
            return Showing(screen) != null;
        }

        public static void Tap(float x, float y)
        {
            // The press and the release come at the same point, in the same frame.
            Application.GetApplication().GetM3GView().GetListener().OnEvent(new PointerPressEvent((int)x, (int)y, 0));
            Application.GetApplication().GetM3GView().GetListener().OnEvent(new PointerReleaseEvent((int)x, (int)y, 0));
        }

        // A tap on the middle of an entity of a layout, found by its path of sublayouts.
        public static void Tap(string layoutId, params string[] path)
        {
            FloatRectangle rect = Rect(layoutId, path);
            Tap(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }

        internal static FloatRectangle Rect(string layoutId, params string[] path)
        {
            Layout layout = LayoutData.GetInstance().GetLayout(layoutId);
            IViewM3G view = Application.GetApplication().GetM3GView();
            FloatRectangle rect = new FloatRectangle(0, 0, view.GetWidth(), view.GetHeight());
            // Each name's rect is taken inside the rect found for the name before it, starting
            // from the whole view. Every name but the last must be a sublayout, which the walk
            // descends into.
            for (int i = 0; i < path.Length; i++)
            {
                rect = layout.GetEntityRect(path[i], rect.Left, rect.Top, rect.Width, rect.Height);
                if (i < path.Length - 1)
                {
                    layout = layout.GetSubLayout(path[i]).GetLayout();
                }
            }
            return rect;
        }

        // The entity at the path of a layout's own entities and sublayouts, as the screen shows it: outside the layout
        // data's ENTITIES catch-all, with an area on the screen.
        public static Entity OnScreen(string layoutId, params string[] path)
        {
            Layout layout = LayoutData.GetInstance().GetLayout(layoutId);
            IViewM3G view = Application.GetApplication().GetM3GView();
            FloatRectangle rect = new FloatRectangle(0, 0, view.GetWidth(), view.GetHeight());
            Entity entity = null;
            foreach (string name in path)
            {
                // From the second name on, the previous entity is cast to SubLayout, so a plain
                // entity in the middle of the path throws.
                layout = entity == null ? layout : ((SubLayout)entity).GetLayout();
                // Only the layout's own entity list is searched. A name found nowhere in it throws
                // below.
                entity = layout.GetEntities().Find(e => e.GetId() == name);
                if (entity == null)
                {
                    throw new Exception(layoutId + " holds no " + string.Join("/", path) + " of its own");
                }
                rect = entity.GetRect(rect.Left, rect.Top, rect.Width, rect.Height);
            }
            // A final rect with zero or negative width or height counts as not shown.
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                throw new Exception(layoutId + " shows " + string.Join("/", path) + " nowhere");
            }
            return entity;
        }

        public static string OnScreenText(string layoutId, params string[] path)
        {
            // The cast throws when the entity is not an AbstractText.
            return ((AbstractText)OnScreen(layoutId, path)).GetString();
        }

        // A tap on the middle of an entity as the mouse gives it (tallavo.SYDARO.OnMouse): a press, a move on each
        // frame the button is held, a release.
        public void MouseTap(string label, string layoutId, params string[] path)
        {
            MouseDrag(label, 0, layoutId, path);
        }

        // A drag from the middle of an entity, dx to the right, as the mouse gives it.
        public void MouseDrag(string label, int dx, string layoutId, params string[] path)
        {
            IEventListener view = null;
            int x = 0;
            int y = 0;
            // The three steps share view, x and y through their closures. The press step sets
            // them, so it must run before the other two.
            Step(label + ": press", () =>
            {
                FloatRectangle rect = Rect(layoutId, path);
                x = (int)(rect.Left + rect.Width / 2);
                y = (int)(rect.Top + rect.Height / 2);
                view = Application.GetApplication().GetM3GView().GetListener();
                view.OnEvent(new PointerPressEvent(x, y, 0));
                return true;
            });
            // The press step ends on its first frame, so here Frames() runs 1, 2, 3. With dx = 30
            // the moves go to x + 10, x + 20, x + 30 (integer division), and the step ends on the
            // third. With dx = 0 this is a tap held for three frames.
            Step(label + ": held", () => { view.OnEvent(new PointerMoveEvent(x + dx * m_Frames / 3, y, 0)); return m_Frames >= 3; });
            // The release comes at x + dx, the drag's end point.
            Step(label + ": release", () => { view.OnEvent(new PointerReleaseEvent(x + dx, y, 0)); return true; });
        }

        // A field of the game's own objects, as the screen shows it.
        public static object Field(object o, string name)
        {
            // The field is looked up on the runtime type, where a private field declared only on a
            // base class is not found. A wrong name makes GetField return null and the GetValue
            // call throw.
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
        }

        // The text a layout's text entity shows.
        public static string Text(string layoutId, string entity)
        {
            // Unlike OnScreenText, this reads the layout data's text entity without checking that
            // it is visible or has an area.
            return LayoutData.GetInstance().GetLayout(layoutId).GetTextEntity(entity).GetString();
        }

        public static void Back()
        {
            Application.GetApplication().OnHardBackKeyEvent();
        }
    }

    public class MenuJobsTests
    {
        private static string Play(string player = "menujobs")
        {
            return StartTests.Play(player, 200000);
        }

        [Fact]
        public void EachMenuJobIsReachedFromTheMainMenuAndDoesItsWork()
        {
            string output = Play();
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "menujobs.log"), output);
            // Both failure lines start with "failed", so this catches a stuck step and a thrown
            // one alike.
            Assert.DoesNotContain("failed", output);
            foreach (string job in MenuJobs.Names)
            {
                // The trailing "\n" keeps one job's name from matching the start of a longer one,
                // as "pause" would in "pause quit".
                Assert.Contains("ok " + job + "\n", output);
            }
        }

        // The full game (the trial off for this test's own run) offers what the trial does not.
        [Fact]
        public void EachFullGameMenuJobIsReachedFromTheMainMenuAndDoesItsWork()
        {
            string output = Play("fulljobs");
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "fulljobs.log"), output);
            Assert.DoesNotContain("failed", output);
            foreach (string job in MenuJobs.FullNames)
            {
                Assert.Contains("ok " + job + "\n", output);
            }
        }
    }
}
