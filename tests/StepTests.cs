/*
 * Runs each step through PhoneTest.Run, Validate then Execute on the shared Context, and checks
 * what PhoneServer records: its Lines log, its Sessions, or the files and variables the step
 * writes. The constructor's Android connect under Phone leaves two lines, so logs skip two and a
 * step that must do nothing keeps the count at two. Assert.Throws<Exception> in xUnit passes only
 * for that exact type.
 */
using galsania;
using litsdk;
using OpenQA.Selenium.Appium.Android;
using OpenQA.Selenium.Appium.iOS;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace tests
{
    /// <summary>
    /// Each step against the stand-in phone, joined to the session as the plug-in joins them.
    /// </summary>
    public class StepTests : PhoneTest
    {
        [Fact]
        public void ConnectRegistersTheSessionUnderConfigName()
        {
            Connect("苹果", PhoneType.IOS);
            // PhoneType picks the driver class, and each session is kept under its ConfigName.
            Assert.IsType<AndroidDriver<OpenQA.Selenium.Appium.AppiumWebElement>>(PhoneLoad.GetPhone(Phone).driver);
            Assert.IsType<IOSDriver<OpenQA.Selenium.Appium.AppiumWebElement>>(PhoneLoad.GetPhone("苹果").driver);
            Assert.Equal(new[] { "Android", "iOS" }, Server.Sessions.Values.OrderBy(v => v));
        }

        [Fact]
        public void ConnectWhereNothingListensThrowsAndRegistersNothing()
        {
            // FreePort releases the port it finds, so nothing listens there; the driver's
            // exception type varies, hence ThrowsAny.
            Assert.ThrowsAny<Exception>(() => Connect("无", PhoneType.Android, FreePort().ToString()));
            Assert.Null(PhoneLoad.GetPhone("无"));
        }

        /// <summary>
        /// The login element's center is (540,470); a double click is logged as two clicks, and a
        /// long press with the point only.
        /// </summary>
        [Theory]
        [InlineData(ClickType.Click, "点击 com.demo:id/login (540,470)")]
        [InlineData(ClickType.LongClick, "长按 (540,470)")]
        [InlineData(ClickType.DoubleClick, "点击 com.demo:id/login (540,470)|点击 com.demo:id/login (540,470)")]
        public void ClickPressesTheElement(ClickType type, string lines)
        {
            Run(new ClickActivity { PhoneConfigName = Phone, ElementBy = "Id", ElementData = "com.demo:id/login", ClickType = type });
            Assert.Equal(lines.Split('|'), Server.Lines.Skip(2));
        }

        [Fact]
        public void ClickTapsCoordinatesAndRefusesOtherText()
        {
            Context.SetVarStr("x", "10");
            // {x} is replaced from the variable before parsing; "二十" is still not a number after
            // replacement, so the last run throws.
            Run(new ClickActivity { PhoneConfigName = Phone, ClickElement = false, ClickPosX = "{x}", ClickPosY = "20" });
            Assert.Equal("点按 (10,20)", LastLine);
            Assert.Throws<Exception>(() => Run(new ClickActivity { PhoneConfigName = Phone, ClickElement = false, ClickPosX = "10", ClickPosY = "二十" }));
        }

        [Theory]
        [InlineData(false, "旧新")]
        [InlineData(true, "新")]
        public void TypeIntoAppendsOrClearsFirst(bool clearFirst, string text)
        {
            // No ElementBy is set, so these runs rely on the default locator finding the element
            // by resource id.
            Run(new TypeIntoActivity { PhoneConfigName = Phone, ElementData = "com.demo:id/user", TypeData = "旧" });
            Run(new TypeIntoActivity { PhoneConfigName = Phone, ElementData = "com.demo:id/user", TypeData = "新", ClearFirst = clearFirst });
            // Without ClearFirst the new text is appended (旧新).
            Assert.Equal(text, PhoneLoad.GetPhone(Phone).driver.FindElementById("com.demo:id/user").GetAttribute("text"));
        }

        [Fact]
        public void GetTextFillsAStringOrAListVariable()
        {
            // Both variables must exist first, or Validate refuses the name.
            Context.SetVarStr("标题", "");
            Context.SetVarList("列表", new List<string>());
            Run(new GetTextActivity { PhoneConfigName = Phone, ElementData = "com.demo:id/title", Attribute = "text", SaveVarName = "标题" });
            // A list variable gets the text of every matching element in order; a string variable
            // gets one element's text.
            Run(new GetTextActivity { PhoneConfigName = Phone, ElementData = "com.demo:id/item", Attribute = "text", SaveVarName = "列表" });
            Assert.Equal("登录", Context.GetStr("标题"));
            Assert.Equal(new[] { "第一项", "第二项", "第三项" }, Context.GetList("列表"));
        }

        [Theory]
        [InlineData("com.demo:id/login", true)]
        [InlineData("com.demo:id/none", false)]
        public void ExistAnswersWhetherTheElementIsThere(string id, bool exists)
        {
            // Exist is a DecisionActivity, which Run does not take, so Validate is called by hand.
            ExistActivity step = new ExistActivity { PhoneConfigName = Phone, ElementData = id };
            step.Validate(Context);
            Assert.Equal(exists, step.Execute(Context));
        }

        [Theory]
        [InlineData(PhoneType.Android)]
        [InlineData(PhoneType.IOS)]
        public void ClipboardModesRoundTrip(PhoneType type)
        {
            // Connecting again for each theory case runs the clipboard modes on each platform's
            // driver.
            Connect("剪贴板", type);
            string image = Path.GetTempFileName(), saved = Path.GetTempFileName();
            using (Bitmap bitmap = new Bitmap(3, 2)) bitmap.Save(image);
            Context.SetVarStr("文本", "你好");
            Context.SetVarStr("链接", "https://example.org/");
            Context.SetVarStr("图片", image);
            ClipboardType[] modes = { ClipboardType.SetStrToClipboard, ClipboardType.SetUrlToClipboard, ClipboardType.SetImageToClipboard };
            string[] vars = { "文本", "链接", "图片" };
            for (int i = 0; i < 3; i++) Run(new ClipboardActivity { PhoneConfigName = "剪贴板", ClipboardType = modes[i], StrVarName = vars[i] });
            // Emptying the variables, and pointing the image one at another file, means the second
            // pass can only pass by reading back from the phone.
            Context.SetVarStr("文本", "");
            Context.SetVarStr("链接", "");
            Context.SetVarStr("图片", saved);
            modes = new[] { ClipboardType.GetStrFromClipboard, ClipboardType.GetUrlFromClipboard, ClipboardType.SaveImageFromClipboard };
            for (int i = 0; i < 3; i++) Run(new ClipboardActivity { PhoneConfigName = "剪贴板", ClipboardType = modes[i], StrVarName = vars[i] });
            Assert.Equal("你好", Context.GetStr("文本"));
            Assert.Equal("https://example.org/", Context.GetStr("链接"));
            using (Image copy = Image.FromFile(saved)) Assert.Equal(new Size(3, 2), copy.Size);
        }

        [Fact]
        public void ClipboardWithoutImageThrows()
        {
            // A missing image file must make the set fail; the fresh session's clipboard then has
            // no image to save either.
            Context.SetVarStr("图片", Path.Combine(Path.GetTempPath(), "无此文件.png"));
            Assert.Throws<Exception>(() => Run(new ClipboardActivity { PhoneConfigName = Phone, ClipboardType = ClipboardType.SetImageToClipboard, StrVarName = "图片" }));
            Assert.Equal(Define.Phone_FromClipboardNoImage, Assert.Throws<Exception>(() => Run(new ClipboardActivity { PhoneConfigName = Phone, ClipboardType = ClipboardType.SaveImageFromClipboard, StrVarName = "图片" })).Message);
        }

        [Fact]
        public void FileTransferGoesToThePhoneAndBack()
        {
            string sent = Path.GetTempFileName(), back = Path.GetTempFileName();
            // The bytes 0 and 255 would not survive a text conversion on the way.
            File.WriteAllBytes(sent, new byte[] { 0, 1, 2, 255 });
            Run(new FileTransferActivity { PhoneConfigName = Phone, PcPath = sent, PhonePath = "/sdcard/a.bin" });
            // Pc2Phone left at its default sent the file to the phone; false fetches it back.
            Run(new FileTransferActivity { PhoneConfigName = Phone, PcPath = back, PhonePath = "/sdcard/a.bin", Pc2Phone = false });
            Assert.Equal(File.ReadAllBytes(sent), File.ReadAllBytes(back));
        }

        [Fact]
        public void ScreenShotSavesTheScreenOrOneElement()
        {
            Context.SetVarStr("路径", Path.GetTempFileName());
            Run(new ScreenShotActivity { PhoneConfigName = Phone, SaveFilePathVarName = "路径" });
            // A full-screen shot is 1080×1920, the screen the slide tests assume, and it leaves
            // the clipboard alone.
            using (Image shot = Image.FromFile(Context.GetStr("路径"))) Assert.Equal(new Size(1080, 1920), shot.Size);
            Assert.False(System.Windows.Forms.Clipboard.ContainsImage());
            // 临时 is not set beforehand: with UseTempPath the step stores its chosen path there.
            // The login element's shot is 1000×100 and also goes to the clipboard.
            Run(new ScreenShotActivity { PhoneConfigName = Phone, SaveFilePathVarName = "临时", UseTempPath = true, FullScreen = false, ElementData = "com.demo:id/login", SaveToClipboard = true });
            using (Image shot = Image.FromFile(Context.GetStr("临时"))) Assert.Equal(new Size(1000, 100), shot.Size);
            Assert.True(System.Windows.Forms.Clipboard.ContainsImage());
        }

        /// <summary>
        /// On the 1080×1920 screen a swipe starts about a tenth in from one edge (1727 = 1920 − 193
        /// for Top) and ends at the opposite edge (y 1, y 1919, x 1, x 1079).
        /// </summary>
        [Theory]
        [InlineData(SlideType.Top, "滑动 (540,1727) → (540,1)")]
        [InlineData(SlideType.Botton, "滑动 (540,193) → (540,1919)")]
        [InlineData(SlideType.Left, "滑动 (971,960) → (1,960)")]
        [InlineData(SlideType.Right, "滑动 (109,960) → (1079,960)")]
        public void SlideSwipesAcrossTheScreen(SlideType type, string line)
        {
            Run(new SlideActivity { PhoneConfigName = Phone, SlideType = type });
            Assert.Equal(line, LastLine);
        }

        [Fact]
        public void SlideClampsCoordinatesToTheScreenOrElement()
        {
            // Points past the screen are cut to its size: y 3000 becomes 1920 and x 5000 becomes
            // 1080.
            Run(new SlideActivity { PhoneConfigName = Phone, Direct = false, StartX = "100", StartY = "3000", EndX = "5000", EndY = "50" });
            Assert.Equal("滑动 (100,1920) → (1080,50)", LastLine);
            // With an element the numbers are offsets from it; the expected lines put the list's
            // top at y 600, so (10,20) becomes (10,620).
            Run(new SlideActivity { PhoneConfigName = Phone, FullScreen = false, ElementData = "com.demo:id/list", Direct = false, StartX = "10", StartY = "20", EndX = "2000", EndY = "30" });
            Assert.Equal("滑动 (10,620) → (1080,630)", LastLine);
            // A direction swipe on the element runs along its middle, y 1200, with the same x
            // points as the full-screen Left swipe.
            Run(new SlideActivity { PhoneConfigName = Phone, FullScreen = false, ElementData = "com.demo:id/list", SlideType = SlideType.Left });
            Assert.Equal("滑动 (971,1200) → (1,1200)", LastLine);
        }

        [Fact]
        public void StartActivitySwitchesAppsUnlessThatScreenShows()
        {
            // The connect already shows com.demo/.Main, so this run adds no line.
            Run(new StartActivity { PhoneConfigName = Phone, AppPackage = "com.demo", AppActivity = ".Main" });
            Assert.Equal(2, Server.Lines.Count);
            Run(new StartActivity { PhoneConfigName = Phone, AppPackage = "com.demo", AppActivity = ".Settings" });
            Assert.Equal("启动应用 com.demo/.Settings", LastLine);
            Connect("苹果", PhoneType.IOS);
            // On iOS this step throws.
            Assert.Throws<Exception>(() => Run(new StartActivity { PhoneConfigName = "苹果", AppPackage = "com.demo", AppActivity = ".Main" }));
        }

        /// <summary>
        /// These are Android key codes: Back 4, Home 3, Menu 82.
        /// </summary>
        [Theory]
        [InlineData(KeyCodeType.Back, "按键 4")]
        [InlineData(KeyCodeType.Home, "按键 3")]
        [InlineData(KeyCodeType.Menu, "按键 82")]
        public void SysKeyCodePressesTheKey(KeyCodeType key, string line)
        {
            Run(new SysKeyCode { PhoneConfigName = Phone, KeyCode = key });
            Assert.Equal(line, LastLine);
        }

        [Fact]
        public void SysKeyCodeOnIOSOnlyLogs()
        {
            Connect("苹果", PhoneType.IOS);
            int lines = Server.Lines.Count;
            // On iOS nothing reaches the server log.
            Run(new SysKeyCode { PhoneConfigName = "苹果", KeyCode = KeyCodeType.Home });
            Assert.Equal(lines, Server.Lines.Count);
        }

        [Theory]
        [InlineData("ElementDrag.DragElementActivity, ElementDrag")]
        [InlineData("ImageClick.ImageClickActivity, ImageClick")]
        public void PlugInStepsRunAndLeaveThePhoneAlone(string typeName)
        {
            // The plug-in types load from their own assemblies, and true allows a non-public
            // constructor. Run with default settings, they must add no line.
            Run((ProcessActivity)Activator.CreateInstance(Type.GetType(typeName, true), true));
            Assert.Equal(2, Server.Lines.Count);
        }
    }
}
