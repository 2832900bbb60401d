/*
 * Checks what the app's first start leaves behind: a written profile, the help flag, mouseplus.exe
 * as the only process, the mouse hook, two hotkeys registered on the layout form's handle, and the
 * first-start alert. It also checks that a colour code that does not parse falls back to default
 * colours.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MousePlus.Tests
{
    [Collection("App")]
    public class StartTest
    {
        [Fact]
        public void FirstStartWritesTheDefaultProfileHooksTheMouseAndRegistersBothHotkeys()
        {
            Assert.True(File.Exists(App.Profile));
            Assert.True(Lay.BoolHelp);
            Assert.Equal("mouseplus.exe", Lay.Base.Config.BaseName);
            Assert.Equal("mouseplus.exe", Lay.Base.ListProcess.Single().Process);
            var log = App.Log();
            Assert.Contains("SetWindowsHookExW 14 ", log);
            var handle = App.Ui(() => Pet.LayoutForm.Handle.ToInt64());
            // Each log line reads: handle, hotkey id, then the two numbers passed at registration.
            Assert.Contains("RegisterHotKey " + handle + " 200 1 18", log);
            Assert.Contains("RegisterHotKey " + handle + " 100 1 32", log);
            Assert.True(App.Ui(() => Application.OpenForms.OfType<FormAlert>().Any(x => x.Text == "首次启动提示")));
        }

        [Fact]
        public void BadColourCodeGivesTheDefaultColoursAndKeepsTheStoredStrings()
        {
            // The original profile text is written back and reloaded in finally, so later tests
            // see the usual colours whatever the result.
            var saved = File.ReadAllText(App.Profile);
            try
            {
                File.WriteAllText(App.Profile, saved.Replace(Lay.Base.Config.ColorBack, "#GGHHII"));
                App.Ui(() => Lay.ProfileReload(new string[0]));
                // The bad string stays in the config unchanged, while the Pet colours fall back to
                // SkyBlue and DeepSkyBlue.
                Assert.Equal("#GGHHII", Lay.Base.Config.ColorBack);
                Assert.Equal(System.Drawing.Color.SkyBlue, Pet.ColorBack);
                Assert.Equal(System.Drawing.Color.DeepSkyBlue, Pet.ColorBorder);
            }
            finally
            {
                File.WriteAllText(App.Profile, saved);
                App.Ui(() => Lay.ProfileReload(new string[0]));
            }
        }
    }
}
