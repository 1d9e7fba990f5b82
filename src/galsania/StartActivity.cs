/*
 * Switches a configured Android phone to a given app package and activity through its Appium
 * driver, skipping the switch when that activity is already in front. Execute looks up the phone
 * by name and substitutes context variables into the package and activity names. It compares them
 * with the driver's current package and activity and calls StartActivity only on a mismatch.
 * Either path logs and then waits Sleep milliseconds when Sleep is positive. Validate only
 * requires the three names to be set.
 */
using System;
using litsdk;
using OpenQA.Selenium.Appium;
using OpenQA.Selenium.Appium.Android;
namespace galsania{
    [ActivityInfo(Index = 15, Name = "切换应用", RefFile = "Appium.Net.dll,Castle.Core.dll,SeleniumExtras.PageObjects.dll,WebDriver.dll,WebDriver.Support.dll", IsLinux = true)]
   
    public class StartActivity : ProcessActivity
    { 


        #region 自定义属性
        /// <summary>
        /// Key passed to PhoneLoad.GetPhone to pick the device; Execute throws when no phone is
        /// found for it.
        /// </summary>
        public string PhoneConfigName = "";

        /// <summary>
        /// May hold context variable references; they are resolved by ReplaceVar only when Execute
        /// runs.
        /// </summary>
        public string AppPackage = "";

        public string AppActivity = "";

        /// <summary>
        /// Milliseconds to wait after the activity; zero or a negative value skips the wait.
        /// </summary>
        public int Sleep = 0;
        #endregion


        #region 接口成员
        private string _Name = "切换应用";
        public override string Name
        {
            get
            {
               return _Name;
            }

            set
            {
                   _Name = value;
            }
        }

        public override ActivityGroup Group
        {
            get
            {
               return ActivityGroup.Mobile;
            }
        }

        
        public override void Execute(ActivityContext context)
        { 
            PhoneLoad phone = PhoneLoad.GetPhone(PhoneConfigName);
            if (phone == null)
            {
                throw new Exception("无法找到指定名称的机器:" + PhoneConfigName);
            }
            AppiumDriver<AppiumWebElement> driver = phone.driver;

            // Only Android phones are handled here; any other phone type ends in an exception
            // instead of a log line.
            if (phone.activity.PhoneType == PhoneType.Android)
            {  
                AndroidDriver<AppiumWebElement> androidDriver = driver as AndroidDriver<AppiumWebElement>;

                string AppPackage_Var = context.ReplaceVar(AppPackage);
                string activity = context.ReplaceVar(AppActivity);

                // The switch is skipped only when package and activity both match; the same
                // package with a different activity still reaches StartActivity.
                if (androidDriver.CurrentPackage == AppPackage_Var)
                {
                    if (androidDriver.CurrentActivity == activity)
                    {
                        API.WriteLog("当前应用程序:" + AppPackage_Var + ", 活动：" + activity);
                        if (Sleep > 0)
                        {
                            API.WriteLog(string.Format("活动后等待 {0} 毫秒", Sleep));
                            PhoneLoad.Sleep(Sleep, context);
                        }
                        return;
                    }
                    
                }

                // Only package and activity come from configuration; the remaining arguments are
                // fixed values handed straight to the driver.
                androidDriver.StartActivity(AppPackage_Var, activity, "", "", true);

                API.WriteLog("切换应用程序:" + AppPackage_Var + ", 活动：" + activity);

                if (Sleep > 0)
                {
                    API.WriteLog(string.Format("活动后等待 {0} 毫秒", Sleep));
                    PhoneLoad.Sleep(Sleep, context);
                }
            }
            else
            {
                throw new Exception("暂不支持使用该功能");
            }
        }

        public override void ShowConfig()
        {
            API.ShowSystemConfigForm(this);
        }

        /// <summary>
        /// Checks the raw configured strings before any ReplaceVar substitution, so the values
        /// Execute actually uses can differ from what is tested here.
        /// </summary>
        public override void Validate(ActivityContext context)
        {
            if (string.IsNullOrEmpty(PhoneConfigName))
            {
                throw new Exception("未设置机器配置名称");
            }
            if (string.IsNullOrEmpty(AppPackage))
            {
                throw new Exception("未设置包名");
            }
            if (string.IsNullOrEmpty(AppActivity))
            {
                throw new Exception("未设置Activity名");
            }
        }


        #endregion 
    }
}
