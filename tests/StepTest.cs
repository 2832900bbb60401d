/*
 * Runs step lists through Pet.RunScript and checks what they do: logged calls, clipboard text,
 * alerts, tips, files written next to the profile, and answers from a local HTTP server. Run adds
 * an F24 key step at the end and waits for its release in the log. Because steps run in order,
 * that release means every step before it has finished.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace MousePlus.Tests
{
    [Collection("App")]
    public class StepTest
    {
        /// <summary>
        /// The release line of the final F24 step that Run adds.
        /// </summary>
        const string End = "keybd_event 135 0 2";
        static readonly string Dir = Path.GetDirectoryName(App.Profile);

        static ClassScript Step(string style, string data, string param = null, string way = null) =>
            new ClassScript() { Style = style, Data = data, Param = param, Way = way };

        /// <summary>
        /// Runs the steps, then a last key (F24) that marks the end; the stand-in's record since.
        /// </summary>
        static string Run(params ClassScript[] steps)
        {
            var mark = App.Mark();
            Pet.RunScript(steps.Concat(new[] { Step("ScriptKey", "F24") }).ToList());
            // The wait allows up to 10000 ms for slow steps such as network calls or started
            // programs.
            Assert.True(App.Wait(() => App.Log(mark).Contains(End), 10000));
            return App.Log(mark);
        }

        /// <summary>
        /// The open alert with this title, closed once read.
        /// </summary>
        static string Alert(string title)
        {
            // The alert is closed after it is read, so a later wait for the same title cannot
            // match a stale alert.
            Assert.True(App.Wait(() => App.Ui(() => Application.OpenForms.OfType<FormAlert>().Any(x => x.Text == title))));
            return App.Ui(() =>
            {
                var alert = Application.OpenForms.OfType<FormAlert>().First(x => x.Text == title);
                alert.Close();
                // Returns the text, then Height x Width, for example "...|220x600".
                return alert.Data + "|" + alert.Height + "x" + alert.Width;
            });
        }

        static string Serve()
        {
            // Port 0 lets the system choose a free port. The listener is stopped only to read that
            // port number, which the HttpListener then uses.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();
            var server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            // A background loop answers every request with "\r\n", the unescaped query, then
            // "\n二". It never stops, so the server serves every later request in this run.
            Task.Run(() =>
            {
                while (true)
                {
                    var context = server.GetContext();
                    var body = Encoding.UTF8.GetBytes("\r\n" + Uri.UnescapeDataString(context.Request.Url.Query) + "\n二");
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            return url;
        }

        [Fact]
        public void TextIsPastedTypedShownAndFloated()
        {
            var log = Run(Step("ScriptText", "粘贴", "通过剪切板"), Step("ScriptText", "ab\r\nc", "模拟输出"),
                Step("ScriptText", "看这里", "弹窗显示"), Step("ScriptText", "飘过", "悬浮显示"));
            Assert.Equal("粘贴", API.GetText(13));
            Assert.Matches("SetClipboardData 13 粘贴\n(.*\n)*keybd_event 17 0 0\nkeybd_event 86 0 0", log);
            // Each character is sent as its own down/up pair, and the "\r\n" in "ab\r\nc" becomes
            // a single Enter pair between b and c.
            Assert.Contains("SendInput 2 k:0:97:4 k:0:97:6\nSendInput 2 k:0:98:4 k:0:98:6\nSendInput 2 k:13:0:0 k:13:0:2\nSendInput 2 k:0:99:4 k:0:99:6", log);
            Assert.StartsWith("看这里|", Alert("提示"));
            Assert.True(App.Tipped("飘过"));
        }

        [Fact]
        public void SleepWaitsAndAFailingStepStopsTheScriptWhileAFailingBuiltInLetsItGoOn()
        {
            var clock = Stopwatch.StartNew();
            Run(Step("ScriptSleep", "400"));
            Assert.InRange(clock.ElapsedMilliseconds, 400, 5000);

            var mark = App.Mark();
            // Pet.RunScript is called directly because "abc" is not a number of milliseconds. The
            // failing step raises 运行失败 and stops the script, so the F24 release never appears.
            Pet.RunScript(new List<ClassScript>() { Step("ScriptSleep", "abc"), Step("ScriptKey", "F24") });
            Assert.StartsWith("命令：abc\r\n\r\n参数：\r\n\r\n原因：", Alert("运行失败"));
            Assert.DoesNotContain(End, App.Log(mark));

            // A built-in given a bad parameter still raises 运行失败 with that parameter, but the
            // script goes on, because Run reaches its end marker.
            Run(Step("ScriptBase", "MousePlus.Tool,CursorPos", "bad"));
            Assert.Contains("参数：bad", Alert("运行失败"));
        }

        [Fact]
        public void RunStartsTheProgramWithTheClipboardInItsArgumentsUnquoted()
        {
            var file = Path.Combine(Dir, "run.txt");
            // The clipboard holds a"b. {剪切板} is replaced with it without the quote, so the file
            // contains ab.
            API.SetText("a\"b");
            Run(Step("ScriptRun", "/bin/sh", "-c \"printf {剪切板} > " + file + "\""));
            Assert.True(App.Wait(() => File.Exists(file) && File.ReadAllText(file) == "ab"));
        }

        [Fact]
        public void EachBuiltInRunsWithItsDefaultParameterOrNone()
        {
            var builtIns = new Dictionary<string, string[]>();
            // BaseLoad fills the map. The first entry of each value is the built-in's target, and
            // the optional second is its default parameter.
            Pet.BaseLoad(builtIns);
            Tool.SetActiveWindow((IntPtr)65555);
            var log = Run(builtIns.Values.Select(x => Step("ScriptBase", x[0], x.ElementAtOrDefault(1))).ToArray());
            App.Ui(() =>
            {
                Assert.DoesNotContain(Application.OpenForms.OfType<FormAlert>(), x => x.Text == "运行失败");
                // Some built-ins show the layout menu and the speed window and open FormScreen or
                // FormColor. These are closed again, and SpeedLoad is called a second time to hide
                // the speed window.
                Assert.True(Pet.LayoutForm.Visible && Pet.SpeedForm.Visible);
                foreach (var form in Application.OpenForms.OfType<Form>().Where(x => x is Script.FormScreen || x is Script.FormColor).ToList()) form.Close();
                Pet.LayoutForm.Hide();
                Pet.SpeedLoad();
            });
            Assert.False(Tool.IsWindowVisible((IntPtr)65555));
            // A built-in has hidden window 65555, so it is shown again for the tests that come
            // later.
            Tool.ShowWindow((IntPtr)65555, Tool.ShowWindow_Cmd.SW_SHOW);
            foreach (var call in new[] { "SendMessageW 65535 274 61808 2", "FindWindowW Shell_TrayWnd (null)", "SetCursorPos 0 0", "mouse_event 2 0 0 0", "mouse_event 96 0 0 0", "SetWindowPos 65555 0 0 0 800 560 6", "keybd_event 67 0 0" })
            {
                Assert.Contains(call, log);
            }
        }

        [Fact]
        public void UrlAnswerGoesToTheClipboardPasteAlertOrTipAndDownloadsSaveTheBody()
        {
            var url = Serve();
            API.SetText("a\"b");
            var log = Run(Step("ScriptUrl", url + "?q={剪切板}", "写入剪切板并粘贴"));
            // The server's leading "\r\n" is gone from the clipboard, and {剪切板} became ab. Only
            // the mode that pastes also logs the V key press.
            Assert.Equal("?q=ab\n二", API.GetText(13));
            Assert.Contains("keybd_event 86 0 0", log);
            log = Run(Step("ScriptUrl", url + "?q=2", "写入剪切板"));
            Assert.Equal("?q=2\n二", API.GetText(13));
            Assert.DoesNotContain("keybd_event 86", log);
            Run(Step("ScriptUrl", url + "?q=3", "弹窗显示"), Step("ScriptUrl", url + "?q=4", "悬浮显示"));
            Assert.Equal("?q=3\n二|220x600", Alert("提示"));
            Assert.True(App.Tipped("?q=4\n二"));

            var file = Path.Combine(Dir, "download.txt");
            var progress = new List<long>();
            // DownloadFile saves the raw body, leading "\r\n" included. The callback's last value
            // of total minus done must be 0.
            Lay.DownloadFile(url + "?q=5", file, (done, total) => progress.Add(total - done));
            Assert.Equal("\r\n?q=5\n二", File.ReadAllText(file));
            Assert.Equal(0, progress.Last());
        }

        [Fact]
        public void CmdRunsItsLinesInCmd()
        {
            var file = Path.Combine(Dir, "cmd.txt");
            // Each line of the step is run on its own through cmd.exe, so the file ends up with 一
            // and 二 on two lines.
            var log = Run(Step("ScriptCmd", "echo 一 > " + file + "\r\necho 二 >> " + file));
            Assert.Equal("一\n二\n", File.ReadAllText(file));
            Assert.Contains("cmd.exe echo 一 > " + file, log);
        }

        [Fact]
        public void WindowStepsActOnTheForegroundOrOnEveryMatchingWindowAndToggle()
        {
            Tool.SetActiveWindow((IntPtr)65552);
            // Steps with an empty class name act on the foreground window 65552. The step that
            // names class Chrome_WidgetWin_1 acts on every window of that class, and here window
            // 65554 is minimised.
            var log = Run(Step("ScriptForm", "", "", "置顶或取消置顶"), Step("ScriptForm", "", "", "隐藏或显示"), Step("ScriptForm", "", "", "透明度30%"),
                Step("ScriptForm", "", "", "复制标题"), Step("ScriptForm", "", "Chrome_WidgetWin_1", "最小化"), Step("ScriptForm", "新标签页", "", "定位"));
            Assert.True(Tool.GetTopmost((IntPtr)65552));
            Assert.False(Tool.IsWindowVisible((IntPtr)65552));
            Assert.Contains("SetLayeredWindowAttributes 65552 0 178 2", log);
            Assert.Equal("记事本", API.GetText(13));
            Assert.True(Tool.IsIconic((IntPtr)65554));
            Assert.Contains("explorer.exe /select,/bin/sh", log);

            // Running the toggle steps again undoes them: topmost off, window shown, and the
            // matching window restored.
            Run(Step("ScriptForm", "", "", "置顶或取消置顶"), Step("ScriptForm", "", "", "隐藏或显示"), Step("ScriptForm", "", "Chrome_WidgetWin_1", "恢复"));
            Assert.False(Tool.GetTopmost((IntPtr)65552));
            Assert.True(Tool.IsWindowVisible((IntPtr)65552));
            Assert.False(Tool.IsIconic((IntPtr)65554));
        }

        [Fact]
        public void StartUpScriptNamedInTheProfileRunsWhenTheProfileIsApplied()
        {
            Lay.Base.Config.GroupName = "常用";
            Lay.Base.Config.ScriptName = "显示桌面";
            try
            {
                var mark = App.Mark();
                // Applying the profile twice must press the start-up script's key only once.
                App.Ui(() => Lay.ProfileUse(true));
                App.Ui(() => Lay.ProfileUse());
                Assert.True(App.Wait(() => App.Log(mark).Contains("keybd_event 68 0 2")));
                Assert.Single(App.Log(mark).Split('\n'), x => x == "keybd_event 68 0 0");
            }
            finally
            {
                // Both names are cleared so that later profile loads do not run the script.
                Lay.Base.Config.GroupName = Lay.Base.Config.ScriptName = null;
            }
        }
    }
}
