/*
 * Keeps a process-wide registry of named Appium phone sessions, builds Android or iOS drivers from
 * a ConnectActivity's settings, and wraps element lookup and a cancellable wait. A caller builds a
 * driver with CreateDriver, puts it in a PhoneLoad together with a name and its activity, and
 * registers it with SetPhone. Later steps fetch it by name with GetPhone. Every access to the list
 * goes through one lock, and the static constructor hooks the API exit and project-change events
 * so that registered drivers are quit and the list is emptied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenQA.Selenium.Appium;
using System.Diagnostics;
using litsdk;
using System.Windows.Forms;
using System.IO;
using OpenQA.Selenium;

namespace galsania
{
    public class PhoneLoad
    {
        public const string RefFile = "Appium.Net.dll,Castle.Core.dll,SeleniumExtras.PageObjects.dll,WebDriver.dll,WebDriver.Support.dll";

        /// <summary>
        /// Guards phoneList; SetPhone, GetPhone and QuitAll all take this lock before touching the
        /// list.
        /// </summary>
        private static object locker = new object();
        private static List<PhoneLoad> phoneList = new List<PhoneLoad>();

        /// <summary>
        /// Runs once, before the class is first used; the project-change hook is added only when
        /// API.GetDesignActivityContext is set.
        /// </summary>
        static PhoneLoad()
        {
            API.OnExit += QuitAll;
            if (API.GetDesignActivityContext != null) API.OnChangeProject += QuitAll;
        }
        private static void QuitAll()
        {
            // Quitting and clearing happen under one lock, so no SetPhone can add an entry between
            // the two steps and then be lost by the clear.
            lock (locker)
            {
                foreach (var o in phoneList)
                {
                    o.driver.Quit();
                }
                phoneList.Clear();
            }
        }

        /// <summary>
        /// Opening the session happens inside the driver constructor, so an unreachable server or
        /// rejected capabilities fail here rather than later.
        /// </summary>
        internal static AppiumDriver<AppiumWebElement> CreateDriver(ConnectActivity ac)
        {
            AppiumOptions options = new AppiumOptions();
            options.AddAdditionalCapability(OpenQA.Selenium.Appium.Enums.MobileCapabilityType.DeviceName, ac.DeviceName);
            options.AddAdditionalCapability(OpenQA.Selenium.Appium.Enums.MobileCapabilityType.PlatformName, ac.PhoneType == PhoneType.Android ? "Android" : "iOS");
            if (ac.PhoneType == PhoneType.Android)
            {
                options.AddAdditionalCapability(OpenQA.Selenium.Appium.Enums.MobileCapabilityType.PlatformName, "Android");
                options.AddAdditionalCapability(OpenQA.Selenium.Appium.Enums.MobileCapabilityType.AutomationName, "UiAutomator2");
            }

            else
            {
                options.AddAdditionalCapability(OpenQA.Selenium.Appium.Enums.MobileCapabilityType.AutomationName, "XCUITest");
                options.AddAdditionalCapability(OpenQA.Selenium.Appium.Enums.MobileCapabilityType.PlatformName, "iOS");
            }
            options.AddAdditionalCapability(OpenQA.Selenium.Appium.Enums.MobileCapabilityType.NoReset, "False");
            options.AddAdditionalCapability(OpenQA.Selenium.Appium.Enums.MobileCapabilityType.PlatformVersion, ac.PlatformVersion);
            // Appium reads newCommandTimeout in seconds, so an idle session is kept for 4000
            // seconds.
            options.AddAdditionalCapability(OpenQA.Selenium.Appium.Enums.MobileCapabilityType.NewCommandTimeout, 4000);
            options.AddAdditionalCapability("chromedriverExecutableDir", "False");
            // The package and activity are sent only when AppPackage is non-empty; AppActivity is
            // then passed as it stands, even if empty.
            if (!string.IsNullOrEmpty(ac.AppPackage))
            {
                options.AddAdditionalCapability("appPackage", ac.AppPackage);
                options.AddAdditionalCapability("appActivity", ac.AppActivity);
            }

            AppiumDriver<AppiumWebElement> driver = null;
            if (ac.PhoneType == PhoneType.Android)
            {
                driver = new OpenQA.Selenium.Appium.Android.AndroidDriver<AppiumWebElement>(new Uri(ac.Host + ":" + ac.Port + "/wd/hub"), options);
            }
            else
            {
                driver = new OpenQA.Selenium.Appium.iOS.IOSDriver<AppiumWebElement>(new Uri(ac.Host + ":" + ac.Port + "/wd/hub"), options);

            }

            return driver;
        }
        /// <summary>
        /// Any entry with the same name is removed first, so the list holds at most one session per
        /// name; the removed entry's driver is not quit here.
        /// </summary>
        public static void SetPhone(PhoneLoad el)
        {
            lock (locker)
            {
                PhoneLoad ph = phoneList.Find(f => f.name == el.name);
                if (ph != null) phoneList.Remove(ph);

                phoneList.Add(el);
            }
        }
        /// <summary>
        /// Returns null when no entry has this name; the match is exact, case-sensitive string
        /// equality.
        /// </summary>
        public static PhoneLoad GetPhone(string name)
        {
            lock (locker)
            {
                PhoneLoad el = phoneList.Find(f => f.name == name);
                return el;
            }
        }
        /// <summary>
        /// Lists the config names of the ConnectActivity items in the design, after variable
        /// substitution, adds only names the box lacks, and leaves existing items in place. It
        /// selects the first item whenever the box is non-empty.
        /// </summary>
        public static void SetComboBox(ComboBox box)
        {
            System.Collections.Generic.List<Activity> activities = API.GetDesignActivity(typeof(ConnectActivity).FullName);
            ActivityContext context = API.GetDesignActivityContext();
            foreach (var activity in activities)
            {
                ConnectActivity ac = activity as ConnectActivity;
                string configName = context.ReplaceVar(ac.ConfigName);
                if (!box.Items.Contains(configName)) box.Items.Add(configName);
            }
            if (box.Items.Count > 0) box.SelectedIndex = 0;
        }
        /// <summary>
        /// The package is read only for Android; for iOS this returns null. The activity and driver
        /// fields must already be set.
        /// </summary>
        public string GetCurrentPackage()
        {
            if (activity.PhoneType == PhoneType.Android)
            {
                return ((OpenQA.Selenium.Appium.Android.AndroidDriver<AppiumWebElement>)driver).CurrentPackage;
            }

            return null;

        }
        public string GetCurrentActivity()
        {
            if (activity.PhoneType == PhoneType.Android)
            {
                return ((OpenQA.Selenium.Appium.Android.AndroidDriver<AppiumWebElement>)driver).CurrentActivity;
            }

            return null;

        }
        /// <summary>
        /// Key used by SetPhone and GetPhone to find this session.
        /// </summary>
        public string name = "";
        public AppiumDriver<AppiumWebElement> driver;

        /// <summary>
        /// Its PhoneType decides whether GetCurrentPackage and GetCurrentActivity cast driver to
        /// the Android driver.
        /// </summary>
        public ConnectActivity activity;

        public static AppiumWebElement GetWebElement(AppiumDriver<AppiumWebElement> driver, string by, string data)
        {
            AppiumWebElement r = null;
            // Element not found is swallowed, so callers get null rather than an exception; an
            // unknown locator kind also yields null. Other driver errors propagate.
            try
            {
                // The by string picks the locator kind; "ClassNoSpace" searches by accessibility
                // id.
                switch (by)
                {
                    case "Id":
                        r = driver.FindElementById(data);
                        break;
                    case "XPath":
                        r = driver.FindElementByXPath(data);
                        break;
                    case "ClassNoSpace":
                        r = driver.FindElementByAccessibilityId(data);
                        break;
                    case "ClassName":
                        r = driver.FindElementByClassName(data);
                        break;
                    case "CssSelector":
                        r = driver.FindElementByCssSelector(data);
                        break;
                    case "LinkText":
                        r = driver.FindElementByLinkText(data);
                        break;
                    case "Name":
                        r = driver.FindElementByName(data);
                        break;
                    case "PartialLinkText":
                        r = driver.FindElementByPartialLinkText(data);
                        break;
                    case "TagName":
                        r = driver.FindElementByTagName(data);
                        break;


                }

            }
            catch (NoSuchElementException)
            {

            }
            return r;

        }

        public static List<AppiumWebElement> GetWebElements(AppiumDriver<AppiumWebElement> driver, string by, string data)
        {
            // Driver errors propagate here as in GetWebElement, and an unknown locator kind
            // returns null rather than an empty list.
            List<AppiumWebElement> r = null;
            // FindElements returns an empty collection when nothing matches, so a known locator
            // kind gives an empty list rather than null.
            switch (by)
            {
                case "Id":
                    r = driver.FindElementsById(data).ToList();
                    break;
                case "XPath":
                    r = driver.FindElementsByXPath(data).ToList();
                    break;
                case "ClassNoSpace":
                    r = driver.FindElementsByAccessibilityId(data).ToList();
                    break;
                case "ClassName":
                    r = driver.FindElementsByClassName(data).ToList();
                    break;
                case "CssSelector":
                    r = driver.FindElementsByCssSelector(data).ToList();
                    break;
                case "LinkText":
                    r = driver.FindElementsByLinkText(data).ToList();
                    break;
                case "Name":
                    r = driver.FindElementsByName(data).ToList();
                    break;
                case "PartialLinkText":
                    r = driver.FindElementsByPartialLinkText(data).ToList();
                    break;
                case "TagName":
                    r = driver.FindElementsByTagName(data).ToList();
                    break;


            }


            return r;


        }

        /// <summary>
        /// Waits in 500 ms steps until the elapsed time reaches the target, so the wait rounds up.
        /// For 1200 ms the checks after 500 and 1000 ms are still short, and the loop ends after
        /// 1500 ms; zero or a negative value does not wait at all.
        /// </summary>
        public static void Sleep(int milliseconds,ActivityContext context)
        {
            Stopwatch s = new Stopwatch();
            s.Start();

            while (s.ElapsedMilliseconds < milliseconds)
            {
                System.Threading.Thread.Sleep(500);

                // Window messages are pumped only when no console input is attached, which keeps a
                // WinForms UI responsive during the wait.
                if (Console.In == StreamReader.Null)
                {
                    Application.DoEvents();
                }

                // Cancellation is checked after every step, so a cancel request is seen within
                // about 500 ms.
                context.ThrowIfCancellationRequested();
            }
            s.Stop();
        }
    }
}
