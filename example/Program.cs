// Does the part of the host program, which is not on these machines: it sets up the steps of a
// flow in code, runs each as the host does (Validate, then Execute) and raises OnExit at the end.
// Usage: example.exe [host] [port], by default the stand-in server at http://127.0.0.1:4723.
using galsania;
using litsdk;
using System;
using System.Collections.Generic;
using System.IO;

class Program
{
    static void Main(string[] args)
    {
        const string phone = "手机";
        string pcFile = Path.GetTempFileName();
        File.WriteAllText(pcFile, "电脑上的文件");
        ActivityContext context = new ActivityContext();
        context.SetVarStr("用户名", "张三");
        context.SetVarStr("输入值", "");
        context.SetVarStr("截图路径", Path.GetTempFileName());

        List<Activity> steps = new List<Activity>
        {
            new ConnectActivity { ConfigName = phone, Host = args.Length > 0 ? args[0] : "http://127.0.0.1", Port = args.Length > 1 ? args[1] : "4723", DeviceName = "emulator-5554", PlatformVersion = "11" },
            new TypeIntoActivity { PhoneConfigName = phone, ElementData = "com.demo:id/user", TypeData = "{用户名}" },
            new GetTextActivity { PhoneConfigName = phone, ElementData = "com.demo:id/user", Attribute = "text", SaveVarName = "输入值" },
            new ExistActivity { PhoneConfigName = phone, ElementData = "com.demo:id/login" },
            new ClickActivity { PhoneConfigName = phone, ElementBy = "Id", ElementData = "com.demo:id/login" },
            new ClipboardActivity { PhoneConfigName = phone, ClipboardType = ClipboardType.SetStrToClipboard, StrVarName = "用户名" },
            new FileTransferActivity { PhoneConfigName = phone, PcPath = pcFile, PhonePath = "/sdcard/Download/demo.txt" },
            new ScreenShotActivity { PhoneConfigName = phone, SaveFilePathVarName = "截图路径" },
            new SlideActivity { PhoneConfigName = phone, SlideType = SlideType.Top },
            new StartActivity { PhoneConfigName = phone, AppPackage = "com.demo", AppActivity = ".MainActivity" },
            new SysKeyCode { PhoneConfigName = phone, KeyCode = KeyCodeType.Back },
            Plugin("ElementDrag.DragElementActivity, ElementDrag"),
            Plugin("ImageClick.ImageClickActivity, ImageClick"),
        };
        foreach (Activity step in steps)
        {
            Console.WriteLine("== " + step.GetType().Name);
            step.Validate(context);
            if (step is DecisionActivity decision) Console.WriteLine("元素存在: " + decision.Execute(context));
            else ((ProcessActivity)step).Execute(context);
        }
        API.OnExit?.Invoke();
    }

    // The host creates a step from its plug-in's assembly, public class or not.
    static Activity Plugin(string typeName)
    {
        return (Activity)Activator.CreateInstance(Type.GetType(typeName, true), true);
    }
}
