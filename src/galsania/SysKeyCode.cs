/*
 * Presses one Android system key, Back, Home or Menu, on a configured phone through its Appium
 * driver. Execute finds the phone by name and throws when none is found. When the phone is not
 * Android it only logs and returns. Otherwise it casts the phone's driver to an Android driver and
 * maps KeyCode to the matching AndroidKeyCode in a switch. There is no post-action wait, and
 * Validate performs no checks, so configuration problems surface only in Execute.
 */
using System;
using litsdk;
using OpenQA.Selenium;
using OpenQA.Selenium.Appium;
using OpenQA.Selenium.Appium.Android;
namespace galsania{
    [ActivityInfo(Index = 65, Name = "系统按键", RefFile = "Appium.Net.dll,Castle.Core.dll,SeleniumExtras.PageObjects.dll,WebDriver.dll,WebDriver.Support.dll", IsLinux = true)]
    public class SysKeyCode : ProcessActivity
    {
 
        #region 自定义属性
        private string _Name = "系统按键";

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


        private string _PhoneConfigName;

        /// <summary>
        /// 获取/设置机器配置名称
        /// </summary>
        public string PhoneConfigName
        {
            get
            {
                return _PhoneConfigName;
            }

            set
            {
                _PhoneConfigName = value;
            }
        }


        private KeyCodeType _KeyCode;
        /// <summary>
        /// 获取/设置按键
        /// </summary>
        public KeyCodeType KeyCode
        {
            get
            {
                return _KeyCode;
            }

            set
            {
                _KeyCode = value;
            }
        }

        #endregion

        #region 接口成员

    
        public override void Execute(ActivityContext context)
        {
            PhoneLoad phone = PhoneLoad.GetPhone(PhoneConfigName);
            if (phone == null)
            {
                throw new Exception("无法找到手机配置名称: " + PhoneConfigName);

            }
            // A non-Android phone is not treated as an error: the activity logs and returns,
            // whereas a missing phone throws.
            if (phone.activity.PhoneType != PhoneType.Android)
            {
                API.WriteLog("当前手机类型不支持该功能");
                return;
            }

            // A direct cast rather than "as", so a driver of another type raises
            // InvalidCastException here instead of producing a null reference.
            AndroidDriver<AppiumWebElement> driver = (AndroidDriver<AppiumWebElement>)phone.driver;

            // Each case presses exactly one key and writes one log line; a KeyCode value with no
            // matching case leaves the switch without pressing or logging anything.
            switch (KeyCode)
            {
                case KeyCodeType.Back:
                    {
                        driver.PressKeyCode(AndroidKeyCode.Back);
                        API.WriteLog("[系统按键]执行系统返回键操作！");
                    }
                    break;
                case KeyCodeType.Home:
                    {
                        driver.PressKeyCode(AndroidKeyCode.Home);
                        API.WriteLog("[系统按键]执行系统主键操作！");
                    }
                    break;
                case KeyCodeType.Menu:
                    {
                        driver.PressKeyCode(AndroidKeyCode.Menu);
                        API.WriteLog("[系统按键]执行系统菜单键操作！");
                    }
                    break;

            }
        }
        public override void ShowConfig()
        {
            API.ShowSystemConfigForm(this); 
        }
        public override void Validate(ActivityContext context)
        {
           
        }

        #endregion
    }
}
