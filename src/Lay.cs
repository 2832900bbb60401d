/*
 * Keeps the program's whole profile in one static ClassBase: layouts, processes, groups, actions,
 * scripts and config. The profile is read from and written to a JSON file beside the executable.
 * Queries over it join the flat lists on their long ID fields and hand back sorted lists.
 * ProfileReload has to run before ProfileUse, because ProfileUse reads Base.Config to register two
 * hotkeys and may then run a named startup script. Separately, Speed polls every network adapter
 * once per tick and raises an event carrying upload and download rate strings.
 */
using MousePlus.Controls;
using MousePlus.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;

namespace MousePlus
{
    class Speed
    {
        /// <summary>
        /// This is the Windows Forms timer, so ticks run on the UI thread. At 1000 ms, each tick's
        /// byte difference reads directly as a per-second rate.
        /// </summary>
        private static readonly Timer TimerSpeed = new Timer() { Interval = 1000 };
        /// <summary>
        /// The adapter set is captured once, when the class is first used, and later polls reuse
        /// that same array.
        /// </summary>
        private static readonly System.Net.NetworkInformation.NetworkInterface[] networkAdapterArray
            = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
        /// <summary>
        /// Shared divisor for both the K and M display units.
        /// </summary>
        private static readonly double unit = 1024;
        private static string StringUpload;
        private static string StringDownload;

        public delegate void SpeedCall(string up, string down);

        public static event SpeedCall SpeedEvent;

        /// <summary>
        /// A zero here and in LastReceived means no earlier sample exists yet.
        /// </summary>
        private static double LastSend = 0;

        private static double LastReceived = 0;

        public static bool Enabled
        {
            get => TimerSpeed.Enabled;
            set => TimerSpeed.Enabled = value;
        }

        public static void Start()
        {
            // Removing the handler before adding it keeps repeated Start calls from attaching
            // Timer_Tick twice, which would double the sampling per tick.
            TimerSpeed.Tick -= Timer_Tick;
            TimerSpeed.Tick += Timer_Tick;
            TimerSpeed.Start();
        }

        public static void Stop()
        {
            TimerSpeed.Tick -= Timer_Tick;
            TimerSpeed.Stop();
        }
        /// <summary>
        /// Refreshes the rate strings first, so subscribers always receive values from this tick.
        /// </summary>
        private static void Timer_Tick(object sender, EventArgs e)
        {
            NetworkReload();
            SpeedEvent?.Invoke(StringUpload, StringDownload);
        }

        /// <summary>
        /// Sums the cumulative IPv4 sent and received byte counters over all captured adapters. The
        /// rate is the difference from the totals stored on the previous tick.
        /// </summary>
        private static void NetworkReload()
        {
            double send = 0, received = 0;
            foreach (var network in networkAdapterArray)
            {
                send += network.GetIPv4Statistics().BytesSent;
                received += network.GetIPv4Statistics().BytesReceived;
            }
            // On the first sample there is no baseline, and the difference would be the whole
            // cumulative total. A fixed zero rate is shown instead.
            if (LastSend == 0 && LastReceived == 0)
            {
                StringUpload = StringDownload = "0K/s";
            }
            else
            {
                StringUpload = SpeedDisplay(send - LastSend);
                StringDownload = SpeedDisplay(received - LastReceived);
            }

            LastSend = send;

            LastReceived = received;

        }
        /// <summary>
        /// Example: 2,621,440 bytes is above 1,048,576, so it shows "2.5M/s". 51,200 bytes shows
        /// "50K/s". Exactly 1,048,576 is not greater, so it shows "1024K/s". The letters and slash
        /// in the format strings are literal text.
        /// </summary>
        private static string SpeedDisplay(double speed)
        {
            if (speed > unit * unit)
            {
               return (speed / unit / unit).ToString("0.0M/s");
            }

            return (speed / unit).ToString("0K/s");
        }
    }
    class Lay
    {
        /// <summary>
        /// Root object that is serialized as a whole. Each list acts like a table, linked to the
        /// others through ID, ProcessID, ActionID and GroupID values.
        /// </summary>
        [DataContract]
        public class ClassBase
        {
            [DataMember] public List<ClassLayout> ListLayout = new List<ClassLayout>();
            [DataMember] public List<ClassProcess> ListProcess = new List<ClassProcess>();
            [DataMember] public List<ClassGroup> ListGroup = new List<ClassGroup>();
            [DataMember] public List<ClassAction> ListAction = new List<ClassAction>();
            [DataMember] public List<ClassScript> ListScript = new List<ClassScript>();
            [DataMember] public ClassConfig Config = new ClassConfig();

        }
        /// <summary>
        /// Fixed path in the startup folder, used both to check for a first run and for every save
        /// and load.
        /// </summary>
        private static readonly string ProfilePath =
            Application.StartupPath + "\\MousePlus.json";

        /// <summary>
        /// Replaced wholesale by ProfileReload, so keep no references to the old instance across a
        /// reload.
        /// </summary>
        public static ClassBase Base = new ClassBase();

        /// <summary>
        /// Set only when no profile file existed at load, marking a first run.
        /// </summary>
        public static bool BoolHelp = false;

        /// <summary>
        /// Filled through the out parameter of CellHotKey.KeyLoad in ProfileUse. This initial text
        /// remains while that hotkey is not enabled.
        /// </summary>
        public static string HintBase = "无";
        public static string HintSelf = "无";

        /// <summary>
        /// Returns 0 when no process matches, so 0 serves as "not found" for these ID lookups.
        /// </summary>
        public static long GetProcessID(string process)
        {
            return Base.ListProcess.FirstOrDefault(x => x.Process == process)?.ID ?? 0;
        }
        public static long GetGroupID(string group)
        {
            return Base.ListGroup.FirstOrDefault(x => x.Group == group)?.ID ?? 0;
        }
        /// <summary>
        /// The title is matched within one group, and the first match wins. When groupid is 0 after
        /// a failed group lookup, only actions stored with GroupID 0 can match.
        /// </summary>
        public static long GetActionID(string title, long groupid)
        {
            return Base.ListAction.FirstOrDefault(x => x.Title == title && x.GroupID == groupid)?.ID ?? 0;
        }
        /// <summary>
        /// The inner join drops layouts whose ActionID has no matching action. Each result is a new
        /// object carrying Location, the action's title, ID and ActionID, so edits to it do not
        /// reach Base.
        /// </summary>
        public static List<ClassLayout> GetLayout(long ProcessID)
        {
            return Base.ListLayout
                .Join(Base.ListAction, a => a.ActionID, b => b.ID, (a, b) => new { a, b })
                .Where(a => a.a.ProcessID == ProcessID)
                .Select(a => new ClassLayout
                {
                    Location = a.a.Location,
                    FK_Title = a.b.Title,
                    ID = a.a.ID,
                    ActionID = a.a.ActionID
                })
                .ToList();
        }
        /// <summary>
        /// Actions whose group is missing from ListGroup drop out of the join. The results are
        /// copies with FK_Group filled, ordered by title using natural sort.
        /// </summary>
        public static List<ClassAction> GetAction(long GroupID)
        {
            return Base.ListAction
                .Join(Base.ListGroup, a => a.GroupID, b => b.ID, (a, b) => new { a, b })
                .Where(a => a.a.GroupID == GroupID)
                .Select(a => new ClassAction
                {
                    FK_Group = a.b.Group,
                    Title = a.a.Title,
                    ID = a.a.ID,
                    Letter = a.a.Letter
                })
                .OrderBy(x => x.Title, new API.NaturalSort())
                .ToList();
        }
        /// <summary>
        /// The filtering builds a new list, but its items are the same objects held in Base, so
        /// changes to them change the profile.
        /// </summary>
        public static List<ClassScript> GetScript(long ActionID)
        {
            return Base.ListScript.Where(x => x.ActionID == ActionID).OrderBy(c => c.Index).ToList();
        }
        public static List<ClassProcess> GetProcess()
        {
            return Base.ListProcess.OrderBy(x => x.Process, new API.NaturalSort()).ToList();
        }
        public static List<ClassGroup> GetGroup()
        {
            return Base.ListGroup.OrderBy(x => x.Group, new API.NaturalSort()).ToList();
        }
        /// <summary>
        /// Overwrites the whole file with the current Base. Failures are shown as an error tip and
        /// not rethrown. Pass false to save without the success tip.
        /// </summary>
        public static void ProfileSave(bool hint = true)
        {
            try
            {
                File.WriteAllText(ProfilePath,
                    JSON.ObjectToJson(Base), Encoding.UTF8);
                if (hint)
                {
                    Tip.ShowOk("保存成功");
                }
            }
            catch (Exception e)
            {
                Tip.ShowError(e.Message);
            }
        }

        public static void ShowHelp()
        {
            Pet.Alert("左侧进程区，中间布局区，右侧脚本区\r\n\r\n" +
                      "1、可以把右侧脚本区的按钮拖到中间的布局区\r\n\r\n" +
                      "2、脚本按钮可以右键进行编辑\r\n\r\n" +
                      "3、左侧的进程按钮可以右键进行删除\r\n\r\n" +
                      "4、右侧的分组可以右键进行删除\r\n\r\n" +
                      "5、脚本跳转功能可以实现无限层级跳转新页面。\r\n\r\n" +
                      "6、默认是按住鼠标右键滑动或快捷键Alt显示默认进程的脚本布局，可以自定义\r\n\r\n" +
                      "7、默认是点击鼠标中键或快捷键Alt+Space显示活动进程的脚本布局，可以自定义\r\n\r\n" +
                      "8、内置脚本引擎不仅可以模拟快捷键，还可以调用Cmd删除文件\r\n", "首次启动提示", 550);
        }
        /// <summary>
        /// Order matters here: first the startup flag, then seeding a default profile file if none
        /// exists, then reading the file on every call.
        /// </summary>
        public static void ProfileReload(string[] args)
        {
            if (args.Contains(Pet.Startup))
            {
                Pet.StateStartup = true;
            }
            if (!File.Exists(ProfilePath))
            {
                BoolHelp = true;
                Pet.ColorBack = Color.SkyBlue;
                Pet.ColorBorder = Color.DeepSkyBlue;

                Base.Config.BaseName = "mouseplus.exe";

                Base.Config.StateMiddle = (int)Pet.StateMiddles.Default;
                Base.Config.StateRight = (int)Pet.StateRights.Script;

                Base.Config.BaseAlt = true;
                Base.Config.BaseCheck = true;

                Base.Config.SelfAlt = true;
                Base.Config.SelfKey = Keys.Space.ToString();
                Base.Config.SelfCheck = true;

                // The file now exists, so the read below always has a source on a first run.
                File.WriteAllBytes(ProfilePath, Resources.MousePlusJson);
            }

            // Read and parse errors are not caught here and propagate to the caller.
            Base = JSON.JsonToObject<ClassBase>(File.ReadAllText(ProfilePath, Encoding.UTF8));

            // When either color code is missing, defaults are written into Config, and the next
            // ProfileSave stores them, as well as being applied to Pet.
            if (String.IsNullOrEmpty(Base.Config.ColorBack) ||
                String.IsNullOrEmpty(Base.Config.ColorBorder))
            {

                Base.Config.ColorBack = Tool.ColorToCode(Color.SkyBlue);
                Base.Config.ColorBorder = Tool.ColorToCode(Color.DeepSkyBlue);

                Pet.ColorBack = Color.SkyBlue;
                Pet.ColorBorder = Color.DeepSkyBlue;
            }
            else
            {
                // An unparseable color code falls back to the default colors for display, while
                // leaving the stored strings unchanged.
                try
                {
                    Pet.ColorBack = Tool.CodeToColor(Base.Config.ColorBack);
                    Pet.ColorBorder = Tool.CodeToColor(Base.Config.ColorBorder);
                }
                catch (Exception)
                {
                    Pet.ColorBack = Color.SkyBlue;
                    Pet.ColorBorder = Color.DeepSkyBlue;
                }
            }

        }
        /// <summary>
        /// Registers hotkeys against LayoutForm's window handle, so that form must already exist.
        /// Pass true to re-register the hotkeys without running the startup script again.
        /// </summary>
        public static void ProfileUse(bool only = false)
        {
            if (Base.Config?.BaseCheck ?? false)
            {
                CellHotKey.KeyLoad(Pet.LayoutForm.Handle, Pet.BaseID,
                    Base.Config.BaseCtrl,
                    Base.Config.BaseShift,
                    Base.Config.BaseAlt,
                    Base.Config.BaseKey,
                    out HintBase
                );
            }

            if (Base.Config?.SelfCheck ?? false)
            {
                CellHotKey.KeyLoad(Pet.LayoutForm.Handle, Pet.SelfID,
                    Base.Config.SelfCtrl,
                    Base.Config.SelfShift,
                    Base.Config.SelfAlt,
                    Base.Config.SelfKey,
                    out HintSelf
                );
            }

            if (only) return;
            // Both names are required. The script is looked up inside the named group, and an
            // action ID of 0 means nothing matched, so nothing runs.
            if (!String.IsNullOrEmpty(Base.Config.GroupName) && !String.IsNullOrEmpty(Base.Config.ScriptName))
            {
                var groupId = GetGroupID(Base.Config.GroupName);
                var actionId = GetActionID(Base.Config.ScriptName, groupId);
                if (actionId != 0)
                {
                    Pet.RunScript(GetScript(actionId), false);
                }
            }


        }

        /// <summary>
        /// Key/value store that DictLoad reads by ClassConfig property name.
        /// </summary>
        public static List<ClassDict> ListDict = new List<ClassDict>();

        /// <summary>
        /// Returns the first entry whose key matches. The cast unboxes the stored object, so a
        /// value of a different type raises an exception, which is caught and turned into
        /// default(T). A missing key also gives default(T), for example false for bool.
        /// </summary>
        public static T GetDict<T>(string key)
        {
            foreach (var item in ListDict)
            {
                if (item.Key == key)
                {
                    try
                    {
                        return (T)(item.Value);
                    }
                    catch (Exception)
                    {
                        return default(T);
                    }
                }
            }

            return default(T);
        }

        /// <summary>
        /// Uses reflection over the config's public properties, so property names must equal
        /// dictionary keys. Every bool property is overwritten, which means a bool with no entry
        /// becomes false.
        /// </summary>
        public static void DictLoad()
        {
            ClassConfig temp = Base.Config;
            foreach (var item in temp.GetType().GetProperties())
            {
                var t = item.PropertyType;
                if (t == typeof(bool))
                {
                    item.SetValue(temp, GetDict<bool>(item.Name));
                }
                else if (t == typeof(Keys))
                {
                    item.SetValue(temp, GetDict<Keys>(item.Name));
                }
            }
        }
        public static void GetVersion()
        {
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="URL">下载文件地址</param>
        /// <param name="filename">本地存盘位置</param>
        /// <param name="CallBack">下载回调</param>
        public static void DownloadFile
            (string URL, string filename, Action<long, long> CallBack = null)
        {
            // Declared outside the try block so the finally block can close whatever was opened
            // before a failure.
            HttpWebResponse response = null;
            Stream stream = null, file = null;
            try
            {

                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(URL);
                response = (HttpWebResponse)request.GetResponse();
                // This value is passed to the callback unchanged as the expected total.
                long totalBytes = response.ContentLength;
                stream = response.GetResponseStream();
                file = new FileStream(filename, FileMode.Create);
                long totalDownloadedByte = 0;
                // Copies in 1 KB chunks. After each chunk, the running total goes to CallBack, for
                // example (3072, total) after three full reads.
                byte[] buffer = new byte[1024];
                int size = stream.Read(buffer, 0, buffer.Length);
                while (size > 0)
                {
                    totalDownloadedByte = size + totalDownloadedByte;
                    // The loop runs on the caller's thread, so pumping messages here keeps the
                    // window responsive during the download.
                    System.Windows.Forms.Application.DoEvents();
                    file.Write(buffer, 0, size);
                    if (CallBack != null)
                    {
                        CallBack(totalDownloadedByte, totalBytes);
                    }

                    size = stream.Read(buffer, 0, buffer.Length);
                }
            }
            catch (Exception e)
            {
                // Errors are reported in a message box, and the caller gets no signal of failure.
                MessageBox.Show(e.Message, "异常");
            }
            finally
            {
                // Closes in reverse order of opening. The null checks cover steps that were never
                // reached.
                file?.Close();
                stream?.Close();
                response?.Close();
            }
        }


    }
    /// <summary>
    /// Each row belongs to one action through ActionID. GetScript orders the rows by Index.
    /// </summary>
    [DataContract]
    public class ClassScript
    {
        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public String Style { get; set; }
        [DataMember]
        public String Data { get; set; }
        [DataMember]
        public String Param { get; set; }
        [DataMember]
        public String Way { get; set; }
        [DataMember]
        public long ActionID { get; set; }
        [DataMember]       
        public long ID { get; set; }
    }
    /// <summary>
    /// FK_Group is not a data member, so it is never saved. Only GetAction fills it.
    /// </summary>
    [DataContract]
    public class ClassAction
    {
        public string FK_Group { get; set; }
        [DataMember]
        public long GroupID { get; set; }
        [DataMember]
        public String Title { get; set; }
        [DataMember]
        public String Letter { get; set; }
        [DataMember]
        public long ID { get; set; }
    }
    /// <summary>
    /// FK_Group and FK_Title are display-only and not persisted. Location is stored as a Point.
    /// </summary>
    [DataContract]
    public class ClassLayout
    {
        public string FK_Group { get; set; }
        public string FK_Title { get; set; }
        [DataMember]
        public long ActionID { get; set; }
        [DataMember]
        public long ProcessID { get; set; }
        [DataMember]
        public Point Location { get; set; }
        [DataMember]
        public long ID { get; set; }
    }
    [DataContract]
    public class ClassProcess
    {
        [DataMember]
        public string Process { get; set; }
        [DataMember]
        public string Picture { get; set; }
        [DataMember]       
        public long ID { get; set; }
    }
    [DataContract]
    public class ClassGroup
    {
        [DataMember]
        public string Group { get; set; }
        [DataMember]       
        public long ID { get; set; }
    }
    /// <summary>
    /// 配置
    /// </summary>
    [DataContract]
    public class ClassConfig
    {
        /// <summary>
        /// Holds two hotkey sets, Base and Self. Each set is made of modifier flags, a key name
        /// string and a Check flag that decides whether ProfileUse registers it.
        /// </summary>
        [DataMember]
        public string BaseName { get; set; }
        [DataMember]
        public bool BaseCtrl { get; set; }
        [DataMember]
        public bool BaseShift { get; set; }
        [DataMember]
        public bool BaseAlt { get; set; }
        /// <summary>
        /// Stored as a key name string; the default profile uses the name produced by
        /// Keys.Space.ToString().
        /// </summary>
        [DataMember]
        public string BaseKey { get; set; }
        [DataMember]
        public bool BaseCheck { get; set; }

        [DataMember]
        public bool SelfCtrl { get; set; }
        [DataMember]
        public bool SelfShift { get; set; }
        [DataMember]
        public bool SelfAlt { get; set; }
        [DataMember]
        public string SelfKey { get; set; }
        [DataMember]
        public bool SelfCheck { get; set; }

        [DataMember]
        public Point SpeedLocation { get; set; }
        /// <summary>
        /// Holds a code produced by Tool.ColorToCode, which ProfileReload turns back into a color
        /// with Tool.CodeToColor.
        /// </summary>
        [DataMember]
        public String ColorBack { get; set; }
        [DataMember]
        public String ColorBorder { get; set; }
        /// <summary>
        /// Holds the int value of a Pet enum member, as set by the cast in ProfileReload.
        /// </summary>
        [DataMember]
        public int StateRight { get; set; }
        [DataMember]
        public int StateMiddle { get; set; }
        /// <summary>
        /// Together with ScriptName, names the action that ProfileUse runs once at startup.
        /// </summary>
        [DataMember]
        public String GroupName { get; set; }
        [DataMember]
        public String ScriptName { get; set; }
        [DataMember]
        public int Opacity { get; set; }
    }
    /// <summary>
    /// The KnownType attributes let data contract serialization handle Color and Keys values held
    /// in the object-typed Value.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Color))]
    [KnownType(typeof(Keys))]
    public class ClassDict
    {
        [DataMember]
        public string Key { get; set; }
        [DataMember]
        public object Value { get; set; }
    }
}
