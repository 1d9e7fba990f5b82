/*
 * Answers a yes/no branch in a workflow by checking whether an element is present on a connected
 * phone. Execute looks up the driver registered under PhoneConfigName and resolves variables in
 * ElementData. It then asks PhoneLoad.GetWebElement to find the element using the ElementBy
 * strategy.
 */
using OpenQA.Selenium.Appium;
using litsdk;
using System;

namespace galsania
{
    [ActivityInfo(Name = "元素存在", IsLinux = true, RefFile = "Appium.Net.dll,Castle.Core.dll,SeleniumExtras.PageObjects.dll,WebDriver.dll,WebDriver.Support.dll", Index = 25)]
    public class ExistActivity : DecisionActivity
    {
        private string _name = "检测手机元素是否存在";
        public string PhoneConfigName = "";
        public string ElementBy = "Id";
        public string ElementData = "";

        public override string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }

        public override ActivityGroup Group
        {
            get
            {
                return ActivityGroup.Phone;
            }
        }

        public override bool Execute(ActivityContext context)
        {
            // PhoneConfigName is used as typed, without variable substitution, unlike ElementData.
            PhoneLoad phone = PhoneLoad.GetPhone(this.PhoneConfigName);
            if (phone != null)
            {
                string data = context.ReplaceVar(this.ElementData);
                AppiumWebElement webElement = PhoneLoad.GetWebElement(phone.driver, this.ElementBy, data);
                API.WriteLog(string.Format("元素{0}", webElement != null));
                // A missing element and a missing phone both take the false branch; only the log
                // line differs.
                return webElement != null;
            }
            API.WriteLog("配置名称对应手机不存在");
            return false;
        }

        public override void ShowConfig()
        {
            API.ShowSystemConfigForm(this);
        }

        public override void Validate(ActivityContext context)
        {
            // Only the raw fields are checked here; ElementBy is not checked and stays "Id" unless
            // it is configured otherwise.
            if (string.IsNullOrEmpty(this.PhoneConfigName))
                throw new Exception("配置名称不能为空");
            if (string.IsNullOrEmpty(this.ElementData))
                throw new Exception("这个不能为空啊");
        }
    }
}
