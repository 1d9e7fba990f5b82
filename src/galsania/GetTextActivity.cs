/*
 * Reads an attribute from elements on a connected phone and stores it in a workflow variable. The
 * kind of variable named by SaveVarName decides the mode. A string variable gets the attribute of
 * one element found by PhoneLoad.GetWebElement. Otherwise a list variable gets one attribute per
 * element from PhoneLoad.GetWebElements. Validate requires that name to exist beforehand as either
 * a string or a list.
 */
using litsdk;
using OpenQA.Selenium;
using OpenQA.Selenium.Appium;
using System;
using System.Collections.Generic;

namespace galsania
{
    [ActivityInfo(Name = "手机取值", IsLinux = true, RefFile = "Appium.Net.dll,Castle.Core.dll,SeleniumExtras.PageObjects.dll,WebDriver.dll,WebDriver.Support.dll", Index = 6)]
    public class GetTextActivity : ProcessActivity
    {
        private string _name = "元素取值";
        public string PhoneConfigName = "";
        public string ElementBy = "Id";
        public string ElementData = "";
        public string Attribute = "";
        public string SaveVarName = "";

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

        public override void Execute(ActivityContext context)
        {
            PhoneLoad phone = PhoneLoad.GetPhone(this.PhoneConfigName);
            if (phone == null)
                throw new Exception("配置名称不存在" + this.PhoneConfigName);
            string data = context.ReplaceVar(this.ElementData);
            AppiumDriver<AppiumWebElement> driver = phone.driver;
            // String variables are checked first, so a name that exists as both a string and a
            // list is treated as a string.
            if (context.ContainsStr(this.SaveVarName))
            {
                AppiumWebElement webElement = PhoneLoad.GetWebElement(driver, this.ElementBy, data);
                if (webElement == null)
                    throw new Exception("没有找到对应的元素");
                // GetAttribute can return null; the variable then receives null and the log
                // reports a length of 0.
                string attribute = webElement.GetAttribute(this.Attribute);
                context.SetVarStr(this.SaveVarName, attribute);
                API.WriteLog(string.Format("获取的变量名称{0}，获取值的长度{1}", this.SaveVarName, attribute == null ? 0 : attribute.Length));
            }
            else
            {
                List<AppiumWebElement> webElements = PhoneLoad.GetWebElements(driver, this.ElementBy, data);
                List<string> stringList = new List<string>();
                // Order follows the returned list, so with three matches the variable gets three
                // values, one per element, including any null attributes.
                foreach (AppiumWebElement appiumWebElement in webElements)
                    stringList.Add(appiumWebElement.GetAttribute(this.Attribute));
                context.SetVarList(this.SaveVarName, stringList);
                API.WriteLog(string.Format("获取的变量名称{0}的列表，长度为 {1}", this.SaveVarName, stringList.Count));
            }
        }

        public override void ShowConfig()
        {
            API.ShowSystemConfigForm(this);
        }

        public override void Validate(ActivityContext context)
        {
            if (string.IsNullOrEmpty(this.PhoneConfigName))
                throw new Exception("配置名称不能为空");
            if (string.IsNullOrEmpty(this.ElementData))
                throw new Exception("这个不能为空啊");
            if (string.IsNullOrEmpty(this.Attribute))
                throw new Exception("获取元素属性值不能为空啊");
            // Element lookup and attribute reading are not tried here; only the names are checked.
            if (!context.ContainsStr(this.SaveVarName) && !context.ContainsList(this.SaveVarName))
                throw new Exception("保存的元素值或者数组的名称不存在？这是什么情况啊" + this.SaveVarName);
        }
    }
}
