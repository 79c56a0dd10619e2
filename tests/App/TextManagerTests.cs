using System.Globalization;
using cynovik;
using Xunit;

namespace Tests.App
{
    public class TextManagerTests
    {
        [Fact]
        public void ScreensFindTheirStringsByIdInAnyLanguageAndAMissingIdGivesNothing()
        {
            TextManager text = TextManager.GetInstance();
            TextManager.Culture = new CultureInfo("fr");
            Assert.Equal("Locked", text.GetString("UI_LOCKED"));
            // A missing id gives an empty string, not null.
            Assert.Equal("", text.GetString("NO_SUCH_STRING"));
            Assert.Equal("Cop crackdown next star 3", string.Format(text.GetString("UI_COP_CRACKDOWN_NEXT_STAR"), 3));
            // Culture is static, so it is put back for the tests that follow.
            TextManager.Culture = null;
        }
    }
}
