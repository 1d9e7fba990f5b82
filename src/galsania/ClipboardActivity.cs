/*
 * Reads or writes the clipboard of a loaded Android or iOS phone through its Appium driver, moving
 * text, URLs or images between the phone and one workflow string variable named by StrVarName.
 * Execute resolves the phone by PhoneConfigName, casts its driver to the platform type named in
 * the phone's configuration, and runs the operation chosen by ClipboardType; for image operations
 * the variable holds a local file path instead of content. Each branch builds a status message
 * that is logged once at the end. Validate requires a configuration name and an existing string
 * variable.
 */
using litsdk;
using OpenQA.Selenium.Appium.Android;
using OpenQA.Selenium.Appium.iOS;
using System;
using System.Drawing;
using System.IO;

namespace galsania
{
    /// <summary>
    /// Marked serializable, so the runtime includes its fields, private backing fields too, when an
    /// instance is serialized.
    /// </summary>
    [Serializable]
    [ActivityInfo( Name = "手机剪贴板",IsLinux =true,RefFile ="Appium.Net.dll,Castle.Core.dll,SeleniumExtras.PageObjects.dll,WebDriver.dll,WebDriver.Support.dll",Index =43) ]
    public class ClipboardActivity : ProcessActivity
    {
        private string _name = "手机剪贴板";

        public override string Name { get => _name; set => _name = value; }

        /// <summary>
        /// Get operations write the phone's clipboard into StrVarName, set operations read
        /// StrVarName and push it to the phone, and both image operations treat the variable's
        /// value as a file path.
        /// </summary>
        public ClipboardType ClipboardType ;

        /// <summary>
        /// Used in both directions: destination for reads from the phone, source for writes, and a
        /// local file path for image operations.
        /// </summary>
        public string StrVarName = "";

        private string _configName;
        public string PhoneConfigName { get => _configName; set => _configName = value; }
        public override ActivityGroup Group => ActivityGroup.Phone;
        public override void Execute(ActivityContext context)
        {
            // Stays empty when the phone type or ClipboardType matches no case, and an empty line
            // is then logged.
            string str = "";
            //获取手机配置
            PhoneLoad p = PhoneLoad.GetPhone(PhoneConfigName);
            if (p == null)
            {
                throw new Exception(Define.PhoneLoadError + PhoneConfigName);
            }

            // The platform comes from the loaded phone's configuration and decides which typed
            // driver the generic driver is cast to with as.
            switch (p.activity.PhoneType)
            {
                case PhoneType.Android:
                    AndroidDriver<OpenQA.Selenium.Appium.AppiumWebElement> driverAndroid = p.driver as AndroidDriver<OpenQA.Selenium.Appium.AppiumWebElement>;

                    switch (this.ClipboardType)
                    {
                        // Replaces the variable's value with the phone's clipboard text and puts
                        // the same text in the log message.
                        case ClipboardType.GetStrFromClipboard:
                            string get_str_from_phone = driverAndroid.GetClipboardText();

                            context.SetVarStr(StrVarName, get_str_from_phone);
                            str = Define.OK_Phone_GetClipboardStr + get_str_from_phone;
                            break;
                        case ClipboardType.SetStrToClipboard:
                            string str_to_phone = context.GetStr(StrVarName);
                            // The text comes from the variable's current value; the second
                            // argument is passed as null.
                            driverAndroid.SetClipboardText(str_to_phone, null);
                            str = Define.OK_Phone_SetClipboardStr + str_to_phone;
                            break;
                        case ClipboardType.SetImageToClipboard:
                            {
                                // A path that does not exist stops the run with a message naming
                                // both the variable and the path, before anything is sent to the
                                // phone.
                                string img_to_phone = context.GetStr(StrVarName);
                                if (!File.Exists(img_to_phone))
                                {
                                    throw new Exception(string.Concat("变量", StrVarName, "指定的文件不存在：", img_to_phone));
                                }
                                // The image is read from disk here, handed to the driver for upload
                                // to the phone clipboard, and released once it is sent.
                                using (Image image_to_phone = Image.FromFile(img_to_phone))
                                {
                                    driverAndroid.SetClipboardImage(image_to_phone);
                                }
                                str = Define.OK_Phone_SetClipboardImg + img_to_phone;
                                break;
                            }
                        case ClipboardType.GetUrlFromClipboard:
                            { 
                                // The clipboard URL is stored in the variable the same way as
                                // plain text.
                                string get_str_from_phone2 = driverAndroid.GetClipboardUrl();
                                context.SetVarStr(StrVarName, get_str_from_phone2);
                                str = string.Concat(Define.OK_Phone_GetClipboardUrl, get_str_from_phone2);
                                break;
                            }
                        case ClipboardType.SetUrlToClipboard:
                            {
                                string str_to_phone2 = context.GetStr(StrVarName);
                                driverAndroid.SetClipboardUrl(str_to_phone2);
                                str = string.Concat(Define.OK_Phone_SetClipboardUrl, str_to_phone2);
                                break;
                            }
                        case ClipboardType.SaveImageFromClipboard:
                            {
                                // The image is fetched before the target path is read; null means
                                // the clipboard held no image, and nothing is written.
                                Image img_from_phone = driverAndroid.GetClipboardImage();
                                if (img_from_phone == null)
                                {
                                    throw new Exception(Define.Phone_FromClipboardNoImage);
                                }
                                // The variable supplies the destination path on this machine, and
                                // the image is disposed once it is saved.
                                string img_from_phone_path = context.GetStr(StrVarName);
                                img_from_phone.Save(img_from_phone_path);
                                img_from_phone.Dispose();
                                str = Define.OK_Phone_GetClipboardImg + img_from_phone_path;
                                break;
                            }
                    }
                    break;
                case PhoneType.IOS:
                    // The iOS branch repeats the Android cases one for one on the IOSDriver, with
                    // the same variable use, file check and log messages.
                    var driverios = p.driver as IOSDriver<OpenQA.Selenium.Appium.AppiumWebElement>;
                    switch (this.ClipboardType)
                    {
                        case ClipboardType.GetStrFromClipboard:
                            string get_str_from_phone = driverios.GetClipboardText();
                            context.SetVarStr(StrVarName, get_str_from_phone);
                            str = Define.OK_Phone_GetClipboardStr + get_str_from_phone;
                            break;
                        case ClipboardType.SetStrToClipboard:
                            {
                                string str_to_phone = context.GetStr(StrVarName);
                                driverios.SetClipboardText(str_to_phone, null);
                                str = Define.OK_Phone_SetClipboardStr + str_to_phone;
                            }
                                break;
                        case ClipboardType.SetImageToClipboard:
                            {
                                string img_to_phone = context.GetStr(StrVarName);
                                if (!File.Exists(img_to_phone))
                                {
                                    throw new Exception(string.Concat("变量", StrVarName, "指定的文件不存在：", img_to_phone));
                                }
                                using (Image image_to_phone = Image.FromFile(img_to_phone))
                                {
                                    driverios.SetClipboardImage(image_to_phone);
                                }
                                str = Define.OK_Phone_SetClipboardImg + img_to_phone;
                            }
                            break;
                        case ClipboardType.GetUrlFromClipboard:
                            {
                                string get_str_from_phone2 = driverios.GetClipboardUrl();
                                context.SetVarStr(StrVarName, get_str_from_phone2);
                                str = Define.OK_Phone_GetClipboardUrl + get_str_from_phone2;
                            }
                            break;
                        case ClipboardType.SetUrlToClipboard:
                            {
                                string str_to_phone2 = context.GetStr(StrVarName);
                                driverios.SetClipboardUrl(str_to_phone2);
                                str = Define.OK_Phone_SetClipboardUrl + str_to_phone2;
                            }
                            break;
                        case ClipboardType.SaveImageFromClipboard:
                            {
                                Image img_from_phone = driverios.GetClipboardImage();
                                if (img_from_phone == null)
                                {
                                    throw new Exception(Define.Phone_FromClipboardNoImage);
                                }
                                string img_from_phone_path = context.GetStr(StrVarName);
                                img_from_phone.Save(img_from_phone_path);
                                img_from_phone.Dispose();
                                str = Define.OK_Phone_GetClipboardImg + img_from_phone_path;
                            }
                            break;
                    }
                    break;
            }
           // One log line per run, carrying the success message of whichever operation ran.
           API.WriteLog(str);
        }

        public override void ShowConfig()
        {
            API.ShowSystemConfigForm(this);
        }

        public override void Validate(ActivityContext context)
        {
            
            // Only presence is checked; the variable's contents are tested only by Execute, where
            // SetImageToClipboard fails if the path does not exist.
            if (string.IsNullOrEmpty(PhoneConfigName))
            {
                throw new Exception(Define.PhoneConfigNameDesc);
            }
            // The variable must already exist as a string in the context, even for get operations
            // that only write to it.
            if (context.ContainsStr(this.StrVarName) == false)
            {
                throw new Exception(Define.StrVar + this.StrVarName);
            }
        }
    }
}
