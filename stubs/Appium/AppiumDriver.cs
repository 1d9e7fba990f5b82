// Replaces the Appium .NET client (4.x API) that the phone steps call, which no registry here
// serves: own code with only the members the steps use. Selenium.WebDriver 3.141.0 does all wire
// work; the Appium-only calls are commands of the Appium protocol added to Selenium's executor.
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;

namespace OpenQA.Selenium.Appium
{
    /// <summary>
    /// AppiumDriver adds the Appium command routes to Selenium's executor, and the Android driver
    /// and TouchAction send their commands through it; found elements come back as AppiumWebElement
    /// through the element factory.
    /// </summary>
    public class AppiumOptions : DriverOptions
    {
        private readonly Dictionary<string, object> capabilities = new Dictionary<string, object>();

        public override void AddAdditionalCapability(string capabilityName, object capabilityValue)
        {
            capabilities[capabilityName] = capabilityValue;
        }

        public override ICapabilities ToCapabilities()
        {
            DesiredCapabilities result = new DesiredCapabilities();
            foreach (var capability in capabilities) result.SetCapability(capability.Key, capability.Value);
            return result;
        }
    }

    public class AppiumWebElement : RemoteWebElement
    {
        public AppiumWebElement(RemoteWebDriver parentDriver, string id) : base(parentDriver, id) { }

        internal string ElementId => Id;

        public Rectangle Rect
        {
            get
            {
                var rect = (Dictionary<string, object>)Execute(AppiumCommand.GetElementRect, new Dictionary<string, object> { { "id", Id } }).Value;
                return new Rectangle(Convert.ToInt32(rect["x"]), Convert.ToInt32(rect["y"]), Convert.ToInt32(rect["width"]), Convert.ToInt32(rect["height"]));
            }
        }
    }

    internal static class AppiumCommand
    {
        internal const string GetElementRect = "getElementRect", PushFile = "pushFile", PullFile = "pullFile",
            GetClipboard = "getClipboard", SetClipboard = "setClipboard", GetCurrentPackage = "getCurrentPackage",
            GetCurrentActivity = "getCurrentActivity", StartActivity = "startActivity", PressKeyCode = "pressKeyCode",
            PerformTouchAction = "performTouchAction";

        internal static readonly string[][] All =
        {
            new[] { GetElementRect, "GET", "/session/{sessionId}/element/{id}/rect" },
            new[] { PushFile, "POST", "/session/{sessionId}/appium/device/push_file" },
            new[] { PullFile, "POST", "/session/{sessionId}/appium/device/pull_file" },
            new[] { GetClipboard, "POST", "/session/{sessionId}/appium/device/get_clipboard" },
            new[] { SetClipboard, "POST", "/session/{sessionId}/appium/device/set_clipboard" },
            new[] { GetCurrentPackage, "GET", "/session/{sessionId}/appium/device/current_package" },
            new[] { GetCurrentActivity, "GET", "/session/{sessionId}/appium/device/current_activity" },
            new[] { StartActivity, "POST", "/session/{sessionId}/appium/device/start_activity" },
            new[] { PressKeyCode, "POST", "/session/{sessionId}/appium/device/press_keycode" },
            new[] { PerformTouchAction, "POST", "/session/{sessionId}/touch/perform" },
        };
    }

    public abstract class AppiumDriver<W> : RemoteWebDriver where W : IWebElement
    {
        protected AppiumDriver(Uri remoteAddress, AppiumOptions options) : base(remoteAddress, options)
        {
            // The executor picks its command table from the new session's answer, so the Appium
            // commands are added once the session stands.
            ElementFactory = new AppiumElementFactory(this);
            foreach (string[] command in AppiumCommand.All)
                CommandExecutor.CommandInfoRepository.TryAddCommand(command[0], new CommandInfo(command[1], command[2]));
        }

        private class AppiumElementFactory : RemoteWebElementFactory
        {
            public AppiumElementFactory(RemoteWebDriver driver) : base(driver) { }

            public override RemoteWebElement CreateElement(Dictionary<string, object> elementDictionary)
            {
                return new AppiumWebElement(ParentDriver, GetElementId(elementDictionary));
            }
        }

        internal Response ExecuteAppium(string command, Dictionary<string, object> parameters) => Execute(command, parameters);

        private static ReadOnlyCollection<W> Typed(ReadOnlyCollection<IWebElement> elements) => new ReadOnlyCollection<W>(elements.Cast<W>().ToList());

        public new W FindElementById(string id) => (W)FindElement("id", id);
        public new ReadOnlyCollection<W> FindElementsById(string id) => Typed(FindElements("id", id));
        public new W FindElementByXPath(string xpath) => (W)FindElement("xpath", xpath);
        public new ReadOnlyCollection<W> FindElementsByXPath(string xpath) => Typed(FindElements("xpath", xpath));
        public W FindElementByAccessibilityId(string selector) => (W)FindElement("accessibility id", selector);
        public ReadOnlyCollection<W> FindElementsByAccessibilityId(string selector) => Typed(FindElements("accessibility id", selector));
        public new W FindElementByClassName(string className) => (W)FindElement("class name", className);
        public new ReadOnlyCollection<W> FindElementsByClassName(string className) => Typed(FindElements("class name", className));
        public new W FindElementByCssSelector(string selector) => (W)FindElement("css selector", selector);
        public new ReadOnlyCollection<W> FindElementsByCssSelector(string selector) => Typed(FindElements("css selector", selector));
        public new W FindElementByLinkText(string linkText) => (W)FindElement("link text", linkText);
        public new ReadOnlyCollection<W> FindElementsByLinkText(string linkText) => Typed(FindElements("link text", linkText));
        public new W FindElementByName(string name) => (W)FindElement("name", name);
        public new ReadOnlyCollection<W> FindElementsByName(string name) => Typed(FindElements("name", name));
        public new W FindElementByPartialLinkText(string partialLinkText) => (W)FindElement("partial link text", partialLinkText);
        public new ReadOnlyCollection<W> FindElementsByPartialLinkText(string partialLinkText) => Typed(FindElements("partial link text", partialLinkText));
        public new W FindElementByTagName(string tagName) => (W)FindElement("tag name", tagName);
        public new ReadOnlyCollection<W> FindElementsByTagName(string tagName) => Typed(FindElements("tag name", tagName));

        public void PushFile(string pathOnDevice, FileInfo file)
        {
            Execute(AppiumCommand.PushFile, new Dictionary<string, object> { { "path", pathOnDevice }, { "data", Convert.ToBase64String(File.ReadAllBytes(file.FullName)) } });
        }

        public byte[] PullFile(string pathOnDevice)
        {
            return Convert.FromBase64String((string)Execute(AppiumCommand.PullFile, new Dictionary<string, object> { { "path", pathOnDevice } }).Value);
        }

        private byte[] GetClipboard(string contentType)
        {
            return Convert.FromBase64String((string)Execute(AppiumCommand.GetClipboard, new Dictionary<string, object> { { "contentType", contentType } }).Value);
        }

        private void SetClipboard(string contentType, byte[] content, string label)
        {
            Execute(AppiumCommand.SetClipboard, new Dictionary<string, object> { { "contentType", contentType }, { "content", Convert.ToBase64String(content) }, { "label", label } });
        }

        public string GetClipboardText() => Encoding.UTF8.GetString(GetClipboard("plaintext"));
        public void SetClipboardText(string textContent, string label) => SetClipboard("plaintext", Encoding.UTF8.GetBytes(textContent), label);
        public string GetClipboardUrl() => Encoding.UTF8.GetString(GetClipboard("url"));
        public void SetClipboardUrl(string url) => SetClipboard("url", Encoding.UTF8.GetBytes(url), null);

        public Image GetClipboardImage()
        {
            byte[] data = GetClipboard("image");
            return data.Length == 0 ? null : Image.FromStream(new MemoryStream(data));
        }

        public void SetClipboardImage(Image image)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                SetClipboard("image", stream.ToArray(), null);
            }
        }
    }
}

namespace OpenQA.Selenium.Appium.Android
{
    /// <summary>
    /// Only Home, Back and Menu are defined here, while the client's AndroidKeyCode lists many more
    /// Android key codes.
    /// </summary>
    public static class AndroidKeyCode
    {
        public const int Home = 3;
        public const int Back = 4;
        public const int Menu = 82;
    }

    public class AndroidDriver<W> : AppiumDriver<W> where W : IWebElement
    {
        public AndroidDriver(Uri remoteAddress, AppiumOptions options) : base(remoteAddress, options) { }

        public string CurrentPackage => (string)Execute(AppiumCommand.GetCurrentPackage, null).Value;

        public string CurrentActivity => (string)Execute(AppiumCommand.GetCurrentActivity, null).Value;

        public void StartActivity(string appPackage, string appActivity, string appWaitPackage = "", string appWaitActivity = "", bool stopApp = true)
        {
            Execute(AppiumCommand.StartActivity, new Dictionary<string, object> { { "appPackage", appPackage }, { "appActivity", appActivity },
                { "appWaitPackage", appWaitPackage }, { "appWaitActivity", appWaitActivity }, { "dontStopAppOnReset", !stopApp } });
        }

        /// <summary>
        /// Takes no meta state here, unlike the client's PressKeyCode, which also has an optional
        /// metastate argument.
        /// </summary>
        public void PressKeyCode(int keyCode)
        {
            Execute(AppiumCommand.PressKeyCode, new Dictionary<string, object> { { "keycode", keyCode } });
        }
    }
}

namespace OpenQA.Selenium.Appium.iOS
{
    /// <summary>
    /// Only a constructor here; the client's IOSDriver also carries iOS-only commands.
    /// </summary>
    public class IOSDriver<W> : AppiumDriver<W> where W : IWebElement
    {
        public IOSDriver(Uri remoteAddress, AppiumOptions options) : base(remoteAddress, options) { }
    }
}

namespace OpenQA.Selenium.Appium.Enums
{
    /// <summary>
    /// Only six capability names here; the client's MobileCapabilityType defines many more.
    /// </summary>
    public static class MobileCapabilityType
    {
        public const string DeviceName = "deviceName";
        public const string PlatformName = "platformName";
        public const string AutomationName = "automationName";
        public const string NoReset = "noReset";
        public const string PlatformVersion = "platformVersion";
        public const string NewCommandTimeout = "newCommandTimeout";
    }
}

namespace OpenQA.Selenium.Appium.MultiTouch
{
    /// <summary>
    /// Collects the steps of one touch gesture; Perform sends them in one command.
    /// </summary>
    public class TouchAction
    {
        private readonly AppiumDriver<AppiumWebElement> driver;
        private readonly List<Dictionary<string, object>> steps = new List<Dictionary<string, object>>();

        /// <summary>
        /// Accepts only an AppiumDriver of AppiumWebElement, unlike the client's TouchAction, which
        /// takes any IPerformsTouchActions, so a driver typed on IWebElement cannot be passed here.
        /// </summary>
        public TouchAction(AppiumDriver<AppiumWebElement> driver)
        {
            this.driver = driver;
        }

        private TouchAction Add(string action, AppiumWebElement element, double? x, double? y)
        {
            var options = new Dictionary<string, object>();
            if (element != null) options["element"] = element.ElementId;
            if (x.HasValue) options["x"] = x.Value;
            if (y.HasValue) options["y"] = y.Value;
            steps.Add(new Dictionary<string, object> { { "action", action }, { "options", options } });
            return this;
        }

        public TouchAction Press(double x, double y) => Add("press", null, x, y);
        public TouchAction Press(AppiumWebElement element, double x, double y) => Add("press", element, x, y);
        /// <summary>
        /// Takes no offset here; the client's LongPress also accepts optional x and y.
        /// </summary>
        public TouchAction LongPress(AppiumWebElement element) => Add("longPress", element, null, null);
        /// <summary>
        /// Has no tap count here, unlike the client's Tap, which accepts an optional count.
        /// </summary>
        public TouchAction Tap(double x, double y) => Add("tap", null, x, y);
        public TouchAction MoveTo(double x, double y) => Add("moveTo", null, x, y);
        public TouchAction MoveTo(AppiumWebElement element, double x, double y) => Add("moveTo", element, x, y);
        public TouchAction Release() => Add("release", null, null, null);

        public TouchAction Wait(long ms)
        {
            steps.Add(new Dictionary<string, object> { { "action", "wait" }, { "options", new Dictionary<string, object> { { "ms", ms } } } });
            return this;
        }

        public void Perform()
        {
            driver.ExecuteAppium(AppiumCommand.PerformTouchAction, new Dictionary<string, object> { { "actions", steps.ToArray() } });
            steps.Clear();
        }
    }
}
