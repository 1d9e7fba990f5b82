using litsdk;
using OpenQA.Selenium.Appium;
using System;
using System.IO;

namespace galsania
{
    [ActivityInfo(Name = "文件互传", IsLinux = true, Index = 80)]
    public class FileTransferActivity : ProcessActivity
    {
        private string NameChanged = "手机文件pc-手机传输";
        public string PhoneConfigName = "";
        public bool Pc2Phone = true;
        public string PcPath = "";
        public string PhonePath = "";

        public override string Name
        {
            get
            {
                return this.NameChanged;
            }
            set
            {
                this.NameChanged = value;
            }
        }

        public override ActivityGroup Group
        {
            get
            {
                return ActivityGroup.Phone;
            }
        }

        /// <summary>
        /// Paths are checked after variable replacement because Validate only sees the raw text,
        /// which can be non-empty yet resolve to an empty string.
        /// </summary>
        public override void Execute(ActivityContext context)
        {
            string path1 = context.ReplaceVar(this.PcPath);
            string path2 = context.ReplaceVar(this.PhonePath);
            if (string.IsNullOrEmpty(path1))
                throw new Exception("pc路径不能为空");
            if (string.IsNullOrEmpty(path2))
                throw new Exception("手机路径不能为空");
            PhoneLoad phone = PhoneLoad.GetPhone(this.PhoneConfigName);
            if (phone == null)
                throw new Exception("配置名称不存在 " + this.PhoneConfigName);

            // Pc2Phone picks the direction: true pushes the PC file at path1 to path2 on the
            // phone, false pulls path2 from the phone and writes it to path1.
            if (this.Pc2Phone)
            {
                phone.driver.PushFile(path2, new FileInfo(path1));
                API.WriteLog("成功将手机文件 " + path1 + " 传送到 " + path2);
            }
            else
            {
                byte[] FileInfo = phone.driver.PullFile(path2);
                // WriteAllBytes creates or overwrites the PC file in full, so an existing file at
                // path1 is replaced.
                File.WriteAllBytes(path1, FileInfo);
                API.WriteLog("成功将手机文件 " + path2 + " 传送到 " + path1);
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
