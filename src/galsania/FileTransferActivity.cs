/*
 * Copies one file between the PC and a connected phone, in the direction chosen by Pc2Phone.
 * Execute resolves variables in both paths, rejects empty results and finds the phone registered
 * under PhoneConfigName. It then pushes or pulls the file through that phone's driver. Validate
 * checks the same three fields before substitution.
 */
using litsdk;
using OpenQA.Selenium.Appium;
using System;
using System.IO;

namespace galsania
{
    [ActivityInfo(Name = "文件互传", IsLinux = true, Index = 80)]
    public class FileTransferActivity : ProcessActivity
    {
        private string _name = "手机文件pc-手机传输";
        public string PhoneConfigName = "";
        public bool Pc2Phone = true;
        public string PcPath = "";
        public string PhonePath = "";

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
            string pcPath = context.ReplaceVar(this.PcPath);
            string phonePath = context.ReplaceVar(this.PhonePath);
            // These checks repeat Validate on the resolved values, because a non-empty configured
            // path can still resolve to an empty string here.
            if (string.IsNullOrEmpty(pcPath))
                throw new Exception("pc路径不能为空");
            if (string.IsNullOrEmpty(phonePath))
                throw new Exception("手机路径不能为空");
            // The phone name is looked up as typed, without variable substitution.
            PhoneLoad phone = PhoneLoad.GetPhone(this.PhoneConfigName);
            if (phone == null)
                throw new Exception("配置名称不存在 " + this.PhoneConfigName);

            // Pc2Phone picks the direction: true pushes the PC file at pcPath to phonePath on the
            // phone, false pulls phonePath from the phone and writes it to pcPath.
            if (this.Pc2Phone)
            {
                // The PC file is wrapped in a FileInfo; phonePath is the destination on the
                // device.
                phone.driver.PushFile(phonePath, new FileInfo(pcPath));
                API.WriteLog("成功将手机文件 " + pcPath + " 传送到 " + phonePath);
            }
            else
            {
                // The whole phone file is read into memory as one byte array before anything is
                // written on the PC.
                byte[] fileBytes = phone.driver.PullFile(phonePath);
                // WriteAllBytes creates or overwrites the PC file in full, so an existing file at
                // pcPath is replaced.
                File.WriteAllBytes(pcPath, fileBytes);
                API.WriteLog("成功将手机文件 " + phonePath + " 传送到 " + pcPath);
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
            if (string.IsNullOrEmpty(this.PcPath))
                throw new Exception("PC路径不能为空");
            if (string.IsNullOrEmpty(this.PhonePath))
                throw new Exception("手机路径不能为空");
        }
    }
}
