using cynovik;
using cynovik.app;
using cynovik.layout;
using sydaro.ui;
using Xunit;

namespace Tests.Screens
{
    [Collection("Application")]
    public class OptionsScreenTests : System.IDisposable
    {
        /// <summary>
        /// Runs after every test, so the next test's View() finds the created flag as it was at
        /// start.
        /// </summary>
        public void Dispose()
        {
            ScreenLayouts.Close();
        }

        // The options screen's first page as its layout data sets it out: a language box, three volume sliders
        // (each a minus and a plus button around a bar), the options buttons and the page arrows.
        private static void LoadOptionsLayouts()
        {
            // Layout and entity ids must be the ones the options screens look up. Page 2 is given
            // too, because the test turns to it.
            new ScreenLayouts()
                .Layout("UI_OPTIONS_1")
                    .Sub("UI_BUTTON_LEFT_RIGHT_FILL_1", "UI_SLIDER")
                    .Sub("UI_BUTTON_LEFT_RIGHT_FILL_2", "UI_SLIDER")
                    .Sub("UI_BUTTON_LEFT_RIGHT_FILL_3", "UI_SLIDER")
                    .Sub("UI_BUTTON_OPTIONS", "UI_BUTTON_OPTIONS")
                    .Boxes("UI_BUTTON_LEFT_RIGHT", "TXT_LANGUAGE", "TXT_SOUND_FX", "TXT_MUSIC", "TXT_MASTER",
                           "BG_BTN_1", "BG_BTN_2", "BG_BTN_3", "BG_BTN_4", "HLP_LEFT", "HLP_RIGHT")
                .Layout("UI_OPTIONS_2")
                    .Boxes("UI_BUTTON_LEFT_RIGHT_FILL", "UI_BUTTON_ROUNDED_LARGE_1", "UI_BUTTON_ROUNDED_LARGE_2",
                           "UI_BUTTON_ROUNDED_LARGE_3", "TXT_SENSITIVITY", "TXT_HORIZON_TILT", "TXT_ACCELERATION",
                           "TXT_SPEED_UNITS", "TEXT_ON", "TEXT_OFF", "TEXT_MANUAL", "TEXT_AUTO", "TEXT_MPH", "TEXT_KPH",
                           "BG_BTN_1", "BG_BTN_2", "BG_BTN_3", "BG_BTN_4", "HLP_LEFT", "HLP_RIGHT")
                .Layout("UI_SLIDER")
                    .Sub("BTN_MINUS", "UI_SLIDER_BUTTON")
                    .Sub("BTN_PLUS", "UI_SLIDER_BUTTON")
                    .Sub("BAR_FILL", "UI_SLIDER_BAR")
                .Layout("UI_SLIDER_BUTTON")
                    .Boxes("BTN_FILL_M", "MINUS", "PLUS")
                .Layout("UI_SLIDER_BAR")
                    .Boxes("BAR")
                .Layout("UI_BUTTON_OPTIONS")
                    .Boxes("LINE", "BTN_OK", "BTN_RESET_DATA", "BTN_TUTORIAL")
                .Layout("UI_BUTTON_OPTIONS_LITE")
                    .Boxes("LINE", "BTN_OK", "BTN_RESET_DATA", "BTN_TUTORIAL")
                .Load();
        }

        private static LayoutLayer OpenOptions(LayerStack stack)
        {
            // The layouts must be loaded before the layer is created from them.
            LoadOptionsLayouts();
            LayoutLayer options = LayoutLayerFactory.GetInstance().CreateLayoutLayer(Screen.SCREEN_OPTIONS_PAGE1);
            // The stack is cleared first so the options page is the only layer on it.
            stack.Clear();
            stack.Push(options);
            // Three seconds of 50 ms frames let the page settle before it is tapped.
            ScreenLayouts.Run(stack, 3000);
            return options;
        }

        [Fact]
        public void TappingThePageArrowTurnsToTheSecondPage()
        {
            Application app = ScreenLayouts.View();
            LayerStack stack = app.GetLayerStack();
            OpenOptions(stack);

            // HLP_RIGHT is the page arrow. Its tap point is the centre of its box as the layout
            // places it in the view.
            ScreenLayouts.Tap(stack, LayoutData.GetInstance().GetLayout("UI_OPTIONS_1"), "HLP_RIGHT");
            ScreenLayouts.Run(stack, 3000);

            Assert.Equal((int)Screen.SCREEN_OPTIONS_PAGE2, LayoutLayerFactory.GetInstance().GetCurrentScreenOnStack());
            // Leaves an empty stack for the next test.
            stack.Clear();
        }
    }
}
