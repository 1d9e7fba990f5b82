/*
 * Takes a screenshot from a connected phone through its Appium driver and saves it to a file. It
 * can capture the whole screen or a single element found by a locator. The target path either
 * comes from a context variable or is a new temp file whose path is written back into that
 * variable. The saved file can also be copied onto the clipboard. Validate checks the
 * configuration before the flow runs.
 */
using litsdk;
using OpenQA.Selenium;
using OpenQA.Selenium.Appium;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace galsania
{
    [ActivityInfo(Name = "手机截图", IsLinux = true, RefFile = "Appium.Net.dll,Castle.Core.dll,SeleniumExtras.PageObjects.dll,WebDriver.dll,WebDriver.Support.dll", Index = 66)]
    public class ScreenShotActivity : ProcessActivity
    {
        //活动名称
        public override string Name { get; set; } = "手机截图";
        public override ActivityGroup Group { get { return ActivityGroup.APP; } }

        public string PhoneConfigName { get; set; }
        public string ElementBy = "Id";
        public string ElementData = "";

        public bool FullScreen = true;
        public string ImageFormat = "Jpeg";

        public string SaveFilePathVarName = "";
        public bool UseTempPath;

        public bool SaveToClipboard;

        public override void Execute(ActivityContext context)
        {
            string filePath = null; AppiumDriver<AppiumWebElement> driver = null;

            // With UseTempPath a fresh temp file is created and its path is stored in the variable
            // so later steps can find the image; otherwise the variable must already hold a path.
            if (UseTempPath){
                filePath = Path.GetTempFileName();
                context.SetVarStr(SaveFilePathVarName,filePath);
            }
            else{
                filePath = context.GetStr(SaveFilePathVarName);
            }

            // The phone connection is looked up by its configuration name, and a missing
            // connection stops the step.
            PhoneLoad phone = PhoneLoad.GetPhone(PhoneConfigName);
            if (phone == null){
                throw new Exception("找不到指定的手机连接,手机配置名:"+PhoneConfigName);
            }
            driver = phone.driver;


            if (FullScreen)
            {
                // ImageFormat is parsed case-insensitively, so "jpeg" and "Jpeg" both give
                // ScreenshotImageFormat.Jpeg; a name that is not in the enum makes Enum.Parse
                // throw before anything is saved.
                driver.GetScreenshot().SaveAsFile(filePath, (ScreenshotImageFormat)Enum.Parse(typeof(ScreenshotImageFormat), ImageFormat, true));
            }
            else
            {
                // Context variables in the locator text are expanded first, then the element is
                // searched with the ElementBy strategy.
                String EleData = context.ReplaceVar(ElementData); //正确替换变量
                var element = PhoneLoad.GetWebElement(driver, ElementBy, EleData);
                if (element == null)
                {
                    throw new Exception(ElementBy + " : " + EleData + " 元素在页面上找不到");
                }
                element.GetScreenshot().SaveAsFile(filePath, (ScreenshotImageFormat)Enum.Parse(typeof(ScreenshotImageFormat), ImageFormat, true));
            }

            // SaveToClipboard also puts the saved image on the desktop clipboard; it is read into
            // memory so the file is not held open.
            if (SaveToClipboard)
            {
                Clipboard.SetImage(Image.FromStream(new MemoryStream(File.ReadAllBytes(filePath))));
            }

            // The log line is written only after the file is saved and the optional clipboard copy
            // is done.
            API.WriteLog("正在保存图片:" + filePath);
            return;

        }

        public override void ShowConfig()
        {
            API.ShowSystemConfigForm(this);
        }

        public override void Validate(ActivityContext context)
        {

            if (string.IsNullOrEmpty(PhoneConfigName))
            {
                throw new Exception("请指定手机连接配置名");
            }

            if (string.IsNullOrEmpty(SaveFilePathVarName))
            {
                throw new Exception("请指定保存文件路径变量");
            }

            // Unless UseTempPath is set, the path variable must already be defined in the context
            // when the flow is validated.
            if (UseTempPath == false && context.ContainsStr(SaveFilePathVarName) == false)
            {
                throw new Exception("如果不使用临时路径保存图片则必须在保存文件路径里保存图片路径，请保证路径变量 [" + SaveFilePathVarName);
            }


            // Element capture needs locator text; its variables are only expanded at execution
            // time.
            if (!FullScreen)
            {
                if (string.IsNullOrEmpty(ElementData))
                {
                    throw new Exception("控件截图必须填写查找内容");
                }
            }
        }
    }
}
