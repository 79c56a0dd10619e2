/*
 * Tests the debug menu by adding entries at slash-separated paths, fetching them back by path from
 * ActionList.GetActionList() and driving them through SetValue, OnAction and GetValue. Values
 * either live in the test's own variables, reached through getter and setter delegates, or are
 * held by the menu itself. The game's tweak and option menus are checked to write the values the
 * game reads.
 */
using System.Collections.Generic;
using cynovik.debug;
using Xunit;

namespace Tests.App
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel with one another, which matters
    /// because all of them add entries to the same shared menu.
    /// </summary>
    [Collection("Application")]
    public class DebugMenuTests
    {
        [Fact]
        public void ValueSetThroughItsPathIsReadBack()
        {
            // The getter and setter lambdas capture this local, so the asserts read exactly what
            // the menu wrote.
            float speed = 5.0f;
            DebugMenu.Add("Tests/Tweaks/Speed", new FloatGetterFunction(() => speed), new FloatSetterFunction(v => speed = v), 0.0f, 10.0f);

            ValueAction<float> action = (ValueAction<float>)ActionList.GetActionList().GetAction("Tests/Tweaks/Speed");
            action.SetValue(7.5f);
            Assert.Equal(7.5f, speed);
            Assert.Equal(7.5f, action.GetValue());

            // The menu keeps a value within its range.
            action.SetValue(20.0f);
            // 20 is above the maximum of 10 given when the entry was added, so the value that
            // reaches the setter is 10.
            Assert.Equal(10.0f, speed);
        }

        [Fact]
        public void ValuesAddedByValueAreKeptByTheMenuAndSwitchesFlipOnATap()
        {
            DebugMenu.Add("Tests/Cheats/Invulnerable", false);
            DebugMenu.Add("Tests/Cheats/Laps", 3, 1, 9);
            ActionList list = ActionList.GetActionList();

            IAction invulnerable = list.GetAction("Tests/Cheats/Invulnerable");
            // A tap on a bool entry flips it, so false becomes true.
            invulnerable.OnAction();
            Assert.True(((ValueAction<bool>)invulnerable).GetValue());
            // The int entry's annotation is its current value as text.
            Assert.Equal("3", list.GetAction("Tests/Cheats/Laps").GetAnnotation());
        }

        [Fact]
        public void TweaksAndOptionsChangedInTheDebugMenuAreTheValuesTheGameReads()
        {
            sydaro.debug.Tweaks.InitializeDebugMenu("Tests/Tweaks");
            sydaro.debug.DebugOptions.InitializeDebugMenu("Tests/Options");
            ActionList list = ActionList.GetActionList();
            ValueAction<float> displayTime = (ValueAction<float>)list.GetAction("Tests/Tweaks/Popup Tips/Display Time");
            float before = sydaro.debug.Tweaks.GetPopupTipDisplayTime();

            displayTime.SetValue(4.0f);
            list.GetAction("Tests/Options/Log Car Colour").OnAction();
            Assert.Equal(4.0f, sydaro.debug.Tweaks.GetPopupTipDisplayTime());
            Assert.True(sydaro.debug.DebugOptions.LogCarColour());

            // the tweaks' reset leaves entries that still reach the values the game reads
            list.GetAction("Tests/Tweaks/reset").OnAction();
            displayTime.SetValue(3.0f);
            Assert.Equal(3.0f, sydaro.debug.Tweaks.GetPopupTipDisplayTime());
            // These two lines put the display time back and flip the option back off, leaving game
            // state as it was for other tests.
            displayTime.SetValue(before);
            list.GetAction("Tests/Options/Log Car Colour").OnAction();
        }

        [Fact]
        public void PathsMakeFoldersAndRemovingAFolderRemovesItsEntries()
        {
            int calls = 0;
            DebugMenu.Add("Tests/Menu/Reset", new VoidCallerFunction(() => calls++));
            DebugMenu.Add("Tests/Menu/Give points", new AddFunction(n => calls += (int)n), 10u);
            ActionList list = ActionList.GetActionList();

            Assert.False(list.GetAction("Tests/Menu").Actionable());
            List<string> names = new List<string>();
            foreach (NamedAction entry in list.GetActions("Tests/Menu"))
            {
                names.Add(entry.name);
                entry.action.OnAction();
            }
            Assert.Equal(new[] { "Reset", "Give points" }, names);
            // One tap on Reset adds 1 and one tap on Give points passes its amount of 10, so calls
            // ends at 11.
            Assert.Equal(11, calls);

            DebugMenu.Remove("Tests/Menu");
            Assert.Null(list.GetAction("Tests/Menu/Reset"));
            Assert.Null(list.GetAction("Tests/Menu"));
        }
    }
}
