/*
 * Opens a phone connection for a workflow step and registers it under ConfigName so that later
 * phone activities can find it. Execute copies the configured fields into a fresh ConnectActivity
 * with workflow variables resolved. It hands that copy to PhoneLoad.CreateDriver and stores the
 * resulting driver, together with this unresolved instance, through PhoneLoad.SetPhone. Validate
 * checks the raw fields, before any variable substitution.
 */
using litsdk;
using System;
using System.Diagnostics;

namespace galsania
{
    [ActivityInfo(Name = "连接手机", IsLinux = true, RefFile = "Appium.Net.dll,Castle.Core.dll,SeleniumExtras.PageObjects.dll,WebDriver.dll,WebDriver.Support.dll", Index = 0)]
    public class ConnectActivity : ProcessActivity
    {
        private string _name = "";
        public PhoneType PhoneType;
        public string ConfigName = "";
        public string Host = "http://127.0.0.1";
        public string DeviceName = "";
        public string Port = "4723";
        public string PlatformVersion = "";
        public string AppPackage = "";
        public string AppActivity = "";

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
            // The resolved values go into a separate instance so that this activity's configured
            // fields keep their variable placeholders for the next run.
            ConnectActivity connectActivity = new ConnectActivity();
            connectActivity.PhoneType = this.PhoneType;
            connectActivity.Host = context.ReplaceVar(this.Host);
            connectActivity.DeviceName = context.ReplaceVar(this.DeviceName);
            connectActivity.Port = context.ReplaceVar(this.Port);
            connectActivity.PlatformVersion = context.ReplaceVar(this.PlatformVersion);
            string packageName = context.ReplaceVar(this.AppPackage);
            string appActivity = context.ReplaceVar(this.AppActivity);
            // Package and activity are set only as a pair: if either resolves to empty, the copy
            // keeps "" for both.
            if (!string.IsNullOrEmpty(packageName) && !string.IsNullOrEmpty(appActivity))
            {
                connectActivity.AppPackage = packageName;
                connectActivity.AppActivity = appActivity;
            }
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            API.WriteLog("开始连接手机 " + this.ConfigName + " ...");
            // CreateDriver runs inside the initializer before SetPhone, so if it throws, nothing
            // is registered and the timing log is never written.
            PhoneLoad.SetPhone(new PhoneLoad()
            {
                name = this.ConfigName,
                driver = PhoneLoad.CreateDriver(connectActivity),
                activity = this
            });
            stopwatch.Stop();
            // The cast truncates, so a 2.9-second connection is logged as 2 seconds.
            API.WriteLog(string.Format("名称为 {0} 手机，连接耗时 {1} 秒", this.ConfigName, (int)stopwatch.Elapsed.TotalSeconds));
        }

        public override void ShowConfig()
        {
            API.ShowSystemConfigForm(this);
        }

        public override void Validate(ActivityContext context)
        {
            if (string.IsNullOrEmpty(this.ConfigName))
                throw new Exception("自定义名称不能为空");
            if (string.IsNullOrEmpty(this.Host))
                throw new Exception("连接地址不能为空");
            if (string.IsNullOrEmpty(this.DeviceName))
                throw new Exception("设备名称不能为空");
            if (string.IsNullOrEmpty(this.Port))
                throw new Exception("端口设置有问题");
            if (string.IsNullOrEmpty(this.PlatformVersion))
                throw new Exception("系统类型不能为空");
        }
    }
}
