/*
 * Taps a phone screen through the Appium driver of a loaded phone configuration, either on an
 * element found by a lookup strategy and value, or at X/Y coordinates, and can then wait. Validate
 * only checks that the fields the chosen mode needs are filled. Execute looks up the phone by
 * PhoneConfigName and substitutes context variables into the element value or coordinates. It then
 * performs the gesture chosen by ClickType, logs it and sleeps for Sleep when that is positive.
 */
using litsdk;
using OpenQA.Selenium.Appium.MultiTouch;
using System;

namespace galsania
{
    [ActivityInfo(Index = 3, Name = "元素点击", RefFile = "Appium.Net.dll,Castle.Core.dll,SeleniumExtras.PageObjects.dll,WebDriver.dll,WebDriver.Support.dll", IsLinux = true)]
    public class ClickActivity : ProcessActivity
    {
        private string _name = "手机元素点击";

        public override string Name { get => _name; set => _name = value; }

        /// <summary>
        /// 是否找到元素点击，否则点击坐标
        /// </summary>
        public bool ClickElement = true;
        //点击X坐标
        public string ClickPosX = "";
        //点击Y坐标
        public string ClickPosY = "";

        //查找方式
        public string ElementBy = "";
        //元素特征值
        public string ElementData = "";

        /// <summary>
        /// 点击后延时
        /// </summary>
        public int Sleep = 0;
        //元素点击方式
        private ClickType _type;

        private string _configName;

        public ClickType ClickType { get => _type; set => _type = value; }

        public override ActivityGroup Group => ActivityGroup.Phone;

        /// <summary>
        /// Key used to look up an already loaded phone session; Execute fails if nothing is loaded
        /// under it.
        /// </summary>
        public string PhoneConfigName { get => _configName; set => _configName = value; }



        public override void Execute(ActivityContext context)
        {

            // A null result means no phone is loaded under this name, so the run stops before any
            // driver call.
            PhoneLoad p = PhoneLoad.GetPhone(PhoneConfigName);
            if (p == null)
            {
                throw new Exception(Define.PhoneLoadError + PhoneConfigName);
            }

            if (ClickElement)
            {
                // Only the element value passes through variable substitution; ElementBy is used
                // exactly as configured.
                string elementData = context.ReplaceVar(ElementData);
                // ElementBy selects the lookup strategy and the substituted value is its argument;
                // a null element stops the run instead of clicking nothing.
                var Ele = PhoneLoad.GetWebElement(p.driver, ElementBy, elementData);
                if (Ele == null)
                {
                    throw new Exception("未找到元素");
                }

                // A ClickType value with no case here finds the element but neither clicks nor
                // logs.
                switch (ClickType)
                {
                    case ClickType.Click:
                        Ele.Click();
                        API.WriteLog(Define.ClickElement);
                        break;
                    case ClickType.LongClick:
                        // Long press is built as a TouchAction on the phone's driver and sent with
                        // Perform.
                        TouchAction touchactionL = new TouchAction(p.driver);
                        touchactionL.LongPress(Ele).Perform();
                        touchactionL.Release();
                        API.WriteLog(Define.ClickLongElement);
                        break;
                    case ClickType.DoubleClick:
                        // Double click is two back-to-back element clicks with no added pause
                        // between them.
                        Ele.Click();
                        Ele.Click();
                        API.WriteLog(Define.ClickLongElement);
                        break;
                }
            }
            else
            {

                // Both coordinates are substituted and must parse as whole numbers; a value that
                // becomes "120" gives 120, while "12.5" or "" raises ClickPosError with both raw
                // strings.
                string strx = context.ReplaceVar(ClickPosX);
                string stry = context.ReplaceVar(ClickPosY);
                int x = 0;
                int y = 0;
                if (int.TryParse(strx, out x) == false)
                {
                    throw new Exception(string.Format(Define.ClickPosError, strx, stry));
                }

                if (int.TryParse(stry, out y) == false)
                {
                    throw new Exception(string.Format(Define.ClickPosError, strx, stry));
                }
                // The tap goes to the parsed screen coordinates through a TouchAction on the
                // phone's driver.
                var action = new TouchAction(p.driver);
                action.Tap(x, y).Perform();
                action.Release();
                API.WriteLog(string.Format(Define.ClickTouch, x, y));

            }


            // Zero or negative Sleep skips both the log line and the wait; the context is handed
            // to PhoneLoad.Sleep along with the delay.
            if (Sleep > 0)
            {
                API.WriteLog(string.Format(Define.ClickOK, Sleep));
                PhoneLoad.Sleep(Sleep, context);
            }
        }

        public override void ShowConfig()
        {
            API.ShowSystemConfigForm(this);
        }

        /// <summary>
        /// Only emptiness is checked here; whether the phone is loaded, the element exists or the
        /// coordinates parse is left to Execute.
        /// </summary>
        public override void Validate(ActivityContext context)
        {

            if (string.IsNullOrEmpty(PhoneConfigName))
            {
                throw new Exception(Define.PhoneConfigNameDesc);
            }

            // Required fields depend on the mode: element mode needs ElementData, coordinate mode
            // needs both coordinates.
            if (ClickElement)
            {
                if (string.IsNullOrEmpty(ElementData)) throw new Exception(Define.ElementDataEmpty);

            }
            else
            {
                if (string.IsNullOrEmpty(ClickPosX)) throw new Exception(Define.ClickPosEmpty);
                if (string.IsNullOrEmpty(ClickPosY)) throw new Exception(Define.ClickPosEmpty);
            }




        }

    }
}
