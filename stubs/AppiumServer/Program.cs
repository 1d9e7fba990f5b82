// Stand-in for an Appium server and the one phone it drives: neither can run on these machines.
// It answers the Appium commands the phone steps send, in the JSON wire form, from a screen read
// out of an XML file shaped like an Android UI dump; the phone's state lives in memory, and there
// is no renderer, so screenshots are blank. Usage: AppiumServer.exe [port] [screen.xml]
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;
using System.Xml;
using System.Xml.XPath;

namespace AppiumServer
{
    /// <summary>
    /// Answer reads each request's JSON body and path and hands them to Act, which swaps element
    /// ids for placeholders, dispatches on method and path, and returns a value that Answer wraps
    /// with the session id and a status, giving HTTP 500 for any nonzero status. Elements handed
    /// out are kept in a list, and an element's index is its id, unlike a real Appium server, whose
    /// element ids are opaque strings; a tap, click or key press is only logged and leaves the
    /// screen as it is.
    /// </summary>
    public class PhoneServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly JavaScriptSerializer json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        private readonly XmlDocument screen = new XmlDocument();
        private readonly List<XmlElement> elements = new List<XmlElement>();
        private readonly Dictionary<string, string> clipboard = new Dictionary<string, string>();
        private readonly Dictionary<string, string> files = new Dictionary<string, string>();
        private string package = "", activity = "";

        /// <summary>Open sessions: id and platformName.</summary>
        public readonly Dictionary<string, string> Sessions = new Dictionary<string, string>();
        /// <summary>The lines printed for the commands acted on.</summary>
        public readonly List<string> Lines = new List<string>();

        public PhoneServer(int port, string screenFile)
        {
            screen.Load(screenFile);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/wd/hub/");
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 4723;
            string screenFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "screen.xml");
            new PhoneServer(port, screenFile).Start();
            Console.WriteLine("[Appium] 监听 http://127.0.0.1:" + port + "/wd/hub");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch { return; }
                    Answer(context);
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private class WireError : Exception
        {
            public readonly int Status;
            public WireError(int status, string message) : base(message) { Status = status; }
        }

        private void Say(string line)
        {
            Lines.Add(line);
            Console.WriteLine("[Appium] " + line);
        }

        private void Answer(HttpListenerContext context)
        {
            string sessionId = null;
            int status = 0;
            object value;
            try
            {
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                var data = body.Length > 0 ? json.Deserialize<Dictionary<string, object>>(body) : new Dictionary<string, object>();
                string[] path = context.Request.Url.AbsolutePath.Substring("/wd/hub/".Length).Trim('/').Split('/');
                value = Act(context.Request.HttpMethod, path, data, ref sessionId);
            }
            catch (WireError e) { status = e.Status; value = new Dictionary<string, object> { { "message", e.Message } }; }
            catch (Exception e) { status = 13; value = new Dictionary<string, object> { { "message", e.Message } }; }
            byte[] output = Encoding.UTF8.GetBytes(json.Serialize(new Dictionary<string, object> { { "sessionId", sessionId }, { "status", status }, { "value", value } }));
            context.Response.StatusCode = status == 0 ? 200 : 500;
            context.Response.ContentType = "application/json;charset=utf-8";
            context.Response.OutputStream.Write(output, 0, output.Length);
            context.Response.Close();
        }

        private object Act(string method, string[] path, Dictionary<string, object> data, ref string sessionId)
        {
            if (path.Length == 1 && method == "POST")
            {
                var capabilities = (Dictionary<string, object>)data["desiredCapabilities"];
                sessionId = Guid.NewGuid().ToString();
                Sessions[sessionId] = (string)capabilities["platformName"];
                Say("新会话 " + Sessions[sessionId] + " " + sessionId);
                if (capabilities.ContainsKey("appPackage")) StartActivity(capabilities);
                return capabilities;
            }
            sessionId = path[1];
            if (!Sessions.ContainsKey(sessionId)) throw new WireError(6, "会话不存在: " + sessionId);
            if (path.Length == 2 && method == "DELETE")
            {
                Sessions.Remove(sessionId);
                Say("结束会话 " + sessionId);
                return null;
            }
            XmlElement element = null;
            if (path.Length > 3 && (path[2] == "element" || path[2] == "screenshot"))
            {
                int index;
                if (!int.TryParse(path[3], out index) || index < 0 || index >= elements.Count) throw new WireError(10, "元素不存在: " + path[3]);
                element = elements[index];
                path[3] = "{id}";
            }
            string attribute = path.Length == 6 && path[4] == "attribute" ? path[5] : null;
            if (attribute != null) path[5] = "{name}";

            switch (method + " " + string.Join("/", path.Skip(2)))
            {
                case "POST element":
                    XmlElement found = Find((string)data["using"], (string)data["value"]).FirstOrDefault();
                    if (found == null) throw new WireError(7, "找不到元素: " + data["using"] + "=" + data["value"]);
                    return Reference(found);
                case "POST elements":
                    return Find((string)data["using"], (string)data["value"]).Select(Reference).ToArray();
                case "POST element/{id}/click":
                    Say("点击 " + Describe(element) + " " + Show(Center(Bounds(element))));
                    return null;
                case "POST element/{id}/clear":
                    element.SetAttribute("text", "");
                    Say("清空 " + Describe(element));
                    return null;
                case "POST element/{id}/value":
                    string typed = string.Concat(((IEnumerable)data["value"]).Cast<object>());
                    element.SetAttribute("text", element.GetAttribute("text") + typed);
                    Say("输入 " + Describe(element) + " \"" + typed + "\"");
                    return null;
                case "GET element/{id}/attribute/{name}":
                    return element.HasAttribute(attribute) ? element.GetAttribute(attribute) : null;
                case "GET element/{id}/rect":
                    Rectangle rect = Bounds(element);
                    return new Dictionary<string, object> { { "x", rect.X }, { "y", rect.Y }, { "width", rect.Width }, { "height", rect.Height } };
                case "GET screenshot":
                    return Png(ScreenSize());
                case "GET screenshot/{id}":
                    return Png(Bounds(element).Size);
                case "GET window/current/size":
                    Size size = ScreenSize();
                    return new Dictionary<string, object> { { "width", size.Width }, { "height", size.Height } };
                case "POST touch/perform":
                    Touch((IEnumerable)data["actions"]);
                    return null;
                case "POST appium/device/get_clipboard":
                    string content;
                    // A content type that was never set gives an empty string here, not the
                    // phone's real clipboard.
                    return clipboard.TryGetValue((string)data["contentType"], out content) ? content : "";
                case "POST appium/device/set_clipboard":
                    clipboard[(string)data["contentType"]] = (string)data["content"];
                    Say("剪贴板写入 " + data["contentType"]);
                    return null;
                case "POST appium/device/push_file":
                    files[(string)data["path"]] = (string)data["data"];
                    Say("推送文件 " + data["path"] + " (" + Convert.FromBase64String((string)data["data"]).Length + " 字节)");
                    return null;
                case "POST appium/device/pull_file":
                    string file;
                    // Files live only in this dictionary, so pulling a path that was not pushed
                    // during this run fails here, even where a real phone would hold the file.
                    if (!files.TryGetValue((string)data["path"], out file)) throw new WireError(13, "手机上没有文件: " + data["path"]);
                    Say("拉取文件 " + data["path"]);
                    return file;
                case "GET appium/device/current_package":
                    return package;
                case "GET appium/device/current_activity":
                    return activity;
                // Only records the package and activity; the screen read at start stays the same.
                case "POST appium/device/start_activity":
                    StartActivity(data);
                    return null;
                case "POST appium/device/press_keycode":
                    Say("按键 " + data["keycode"]);
                    return null;
            }
            // A command outside the cases above fails here with status 9, though a real Appium
            // server serves many more.
            throw new WireError(9, "未知命令: " + method + " " + string.Join("/", path));
        }

        private IEnumerable<XmlElement> Find(string strategy, string value)
        {
            var all = screen.SelectNodes("//*").Cast<XmlElement>();
            switch (strategy)
            {
                case "id": return all.Where(e => e.GetAttribute("resource-id") == value);
                case "accessibility id": return all.Where(e => e.GetAttribute("content-desc") == value);
                case "class name":
                case "tag name": return all.Where(e => e.Name == value);
                case "name": return all.Where(e => e.GetAttribute("text") == value);
                case "xpath":
                    try { return screen.SelectNodes(value).OfType<XmlElement>().ToList(); }
                    catch (XPathException e) { throw new WireError(32, e.Message); }
            }
            throw new WireError(32, "原生界面不支持的查找方式: " + strategy);
        }

        private Dictionary<string, object> Reference(XmlElement element)
        {
            if (!elements.Contains(element)) elements.Add(element);
            return new Dictionary<string, object> { { "ELEMENT", elements.IndexOf(element).ToString() } };
        }

        private void StartActivity(Dictionary<string, object> data)
        {
            package = (string)data["appPackage"];
            activity = (string)data["appActivity"];
            Say("启动应用 " + package + "/" + activity);
        }

        private void Touch(IEnumerable actions)
        {
            Point? down = null, at = null;
            bool longPress = false;
            foreach (Dictionary<string, object> step in actions)
            {
                string action = (string)step["action"];
                var options = (Dictionary<string, object>)step["options"];
                if (action == "tap") Say("点按 " + Show(Position(options)));
                if (action == "press" || action == "longPress")
                {
                    down = at = Position(options);
                    longPress = action == "longPress";
                }
                if (action == "moveTo") at = Position(options);
                if (action == "release" && down != null)
                {
                    Lift(down.Value, at.Value, longPress);
                    down = null;
                }
            }
            if (down != null) Lift(down.Value, at.Value, longPress);
        }

        private void Lift(Point down, Point at, bool longPress)
        {
            if (down != at) Say("滑动 " + Show(down) + " → " + Show(at));
            else Say((longPress ? "长按 " : "按下 ") + Show(down));
        }

        /// <summary>A point of a touch step: x/y on the screen, or inside the element, or its centre.</summary>
        private Point Position(Dictionary<string, object> options)
        {
            Rectangle area = options.ContainsKey("element") ? Bounds(elements[int.Parse((string)options["element"])]) : Rectangle.Empty;
            if (!options.ContainsKey("x")) return Center(area);
            return new Point(area.X + Convert.ToInt32(options["x"]), area.Y + Convert.ToInt32(options["y"]));
        }

        private static Rectangle Bounds(XmlElement element)
        {
            Match m = Regex.Match(element.GetAttribute("bounds"), @"\[(\d+),(\d+)\]\[(\d+),(\d+)\]");
            int[] v = Enumerable.Range(1, 4).Select(i => int.Parse(m.Groups[i].Value)).ToArray();
            return Rectangle.FromLTRB(v[0], v[1], v[2], v[3]);
        }

        private static Point Center(Rectangle rect) => new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);

        private static string Show(Point point) => "(" + point.X + "," + point.Y + ")";

        private static string Describe(XmlElement element) => element.GetAttribute("resource-id");

        private Size ScreenSize() => new Size(int.Parse(screen.DocumentElement.GetAttribute("width")), int.Parse(screen.DocumentElement.GetAttribute("height")));

        private static string Png(Size size)
        {
            using (Bitmap blank = new Bitmap(size.Width, size.Height))
            using (MemoryStream stream = new MemoryStream())
            {
                blank.Save(stream, ImageFormat.Png);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
