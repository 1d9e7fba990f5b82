/*
 * Types text into a phone UI element located by a configured lookup strategy and value. Execute
 * resolves the phone by name and substitutes context variables into the lookup value. It finds the
 * element through PhoneLoad.GetWebElement, optionally clears it, then substitutes variables into
 * the text and sends it as keystrokes. It logs the number of characters sent and waits Sleep
 * milliseconds when positive. Unlike the activity that switches apps, it has no Android-only
 * check.
 */
using System;
using litsdk;
using OpenQA.Selenium.Appium;
using OpenQA.Selenium.Appium.Android;

namespace galsania{ 
    [ActivityInfo(Index = 8, Name = "手机写值", RefFile = "Appium.Net.dll,Castle.Core.dll,SeleniumExtras.PageObjects.dll,WebDriver.dll,WebDriver.Support.dll", IsLinux = true)]
    
    public class TypeIntoActivity : ProcessActivity
    {
      


        #region 自定义属性     

        string _Name = "手机写值";


        /// <summary>
        /// 控件查找方式
        /// </summary>
        public string ElementBy = "Id";

        /// <summary>
        /// 控件查找值
        /// </summary>
        public string ElementData = "";

        /// <summary>
        /// 写入数值
        /// </summary>
        public string TypeData = "";

        /// <summary>
        /// When true, the element's existing content is cleared before typing; when false, SendKeys
        /// types into the element as it stands.
        /// </summary>
        public bool ClearFirst = false;

   
        /// <summary>
        /// 活动后等待(毫秒)
        /// </summary>
        public int Sleep = 0;

        #endregion


        #region 接口成员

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

        private string _PhoneConfigName;
        /// <summary>
        /// 机器配置名称
        /// </summary>
        public string PhoneConfigName
        {
            get { return _PhoneConfigName; }
            set  {_PhoneConfigName = value;  }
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
                throw new Exception("无法找到配置名称:" + PhoneConfigName);
            }
           

            string ElementData_Var = context.ReplaceVar(ElementData);
            // The lookup value is substituted first, so a variable reference in ElementData
            // selects the element at run time.
            OpenQA.Selenium.Appium.AppiumWebElement element = PhoneLoad.GetWebElement(phone.driver, ElementBy, ElementData_Var);

          
            // A missing element throws rather than logging, so the rest of the flow stops here and
            // nothing is typed.
            if (element == null)
            {
                throw new Exception("没有找到匹配的对象");
            }

            if (ClearFirst)
            {
                element.Clear();

            }

            // Text substitution happens after the optional clear, just before sending, so the
            // resolved value is what both SendKeys and the log count see.
            string TypeData_Var = context.ReplaceVar(TypeData);
             
            element.SendKeys(TypeData_Var);

            // Counts the substituted text, not the configured one: if ReplaceVar turns TypeData
            // into "hello", the log reports 5 characters, since Length counts UTF-16 code units.
            API.WriteLog(string.Format("在对象中输入了 {0} 个字符！", TypeData_Var.Length));

            if (Sleep > 0)
            {
                API.WriteLog(string.Format("活动后等待 {0} 毫秒", Sleep));
                PhoneLoad.Sleep(Sleep, context);
            }
        }

        public override void ShowConfig()
        {
            API.ShowSystemConfigForm(this);
        }

        /// <summary>
        /// All three checks test raw configured strings; a non-empty TypeData can still resolve to
        /// different text after substitution in Execute.
        /// </summary>
        public override void Validate(ActivityContext context)
        {
            if (string.IsNullOrEmpty(PhoneConfigName))
            {
                throw new Exception("未选取配置名称");
            }
            if (string.IsNullOrEmpty(ElementData))
            {
                throw new Exception("控件查找数据不能为空");
            }
            if (string.IsNullOrEmpty(TypeData))
            {
                throw new Exception("写入内容不能为空");
            }


            
        }

        #endregion
    }
}
