/*
 * Checks each step's Validate and Execute with no server and no connection, since this class does
 * not derive from PhoneTest. Context() gives every case a fresh context holding only the string
 * variable 值 and the list 列表, so those names pass the existence checks and any other name is
 * missing. Each refused case pairs a step with the exact message its Validate must throw, and
 * these messages differ from step to step. A further table lets Validate pass and expects Execute
 * to fail because nothing is connected under 无.
 */
using galsania;
using litsdk;
using System;
using System.Collections.Generic;
using Xunit;

namespace tests
{
    /// <summary>
    /// The rules each step's Validate checks before the host runs it, and the steps' answer when no
    /// phone is connected under the name.
    /// </summary>
    public class ValidateTests
    {
        /// <summary>
        /// P is only a name here: Validate does not look for a connected phone.
        /// </summary>
        private const string P = "手机";

        private static ActivityContext Context()
        {
            ActivityContext context = new ActivityContext();
            context.SetVarStr("值", "");
            context.SetVarList("列表", new List<string>());
            return context;
        }

        /// <summary>
        /// Each case leaves out one setting the step needs and fills in the ones checked before it,
        /// so the expected message is the one for that setting.
        /// </summary>
        public static TheoryData<Activity, string> Refused => new TheoryData<Activity, string>
        {
            // no configuration name
            { new ConnectActivity { DeviceName = "d", PlatformVersion = "11" }, "自定义名称不能为空" },
            { new ClickActivity { ElementData = "x" }, Define.PhoneConfigNameDesc },
            { new ClipboardActivity { StrVarName = "值" }, Define.PhoneConfigNameDesc },
            { new ExistActivity { ElementData = "x" }, "配置名称不能为空" },
            { new FileTransferActivity { PcPath = "a", PhonePath = "b" }, "配置名称不能为空" },
            { new GetTextActivity { ElementData = "x", Attribute = "text", SaveVarName = "值" }, "配置名称不能为空" },
            { new ScreenShotActivity { SaveFilePathVarName = "值" }, "请指定手机连接配置名" },
            { new SlideActivity(), "请指定手机连接配置名" },
            { new StartActivity { AppPackage = "p", AppActivity = "a" }, "未设置机器配置名称" },
            { new TypeIntoActivity { ElementData = "x", TypeData = "t" }, "未选取配置名称" },
            // no element data
            { new ClickActivity { PhoneConfigName = P }, Define.ElementDataEmpty },
            { new ExistActivity { PhoneConfigName = P }, "这个不能为空啊" },
            { new GetTextActivity { PhoneConfigName = P, Attribute = "text", SaveVarName = "值" }, "这个不能为空啊" },
            { new TypeIntoActivity { PhoneConfigName = P, TypeData = "t" }, "控件查找数据不能为空" },
            { new ScreenShotActivity { PhoneConfigName = P, SaveFilePathVarName = "值", FullScreen = false }, "控件截图必须填写查找内容" },
            { new SlideActivity { PhoneConfigName = P, FullScreen = false }, "控件滑动必须填写描述内容" },
            // coordinates, when they are used
            { new ClickActivity { PhoneConfigName = P, ClickElement = false, ClickPosX = "1" }, Define.ClickPosEmpty },
            { new SlideActivity { PhoneConfigName = P, Direct = false, StartX = "1", StartY = "1", EndY = "1" }, "结束坐标X不能为空" },
            // the variable that must exist
            { new GetTextActivity { PhoneConfigName = P, ElementData = "x", Attribute = "text", SaveVarName = "无" }, "保存的元素值或者数组的名称不存在？这是什么情况啊无" },
            { new ClipboardActivity { PhoneConfigName = P, StrVarName = "无" }, Define.StrVar + "无" },
            { new ScreenShotActivity { PhoneConfigName = P, SaveFilePathVarName = "无", SaveToClipboard = true }, "如果不使用临时路径保存图片则必须在保存文件路径里保存图片路径，请保证路径变量 [无" },
        };

        [Theory, MemberData(nameof(Refused))]
        public void ValidateRefusesAMissingSetting(Activity step, string message)
        {
            // The exception must be exactly Exception, and its message must match in full,
            // including any name appended at its end.
            Assert.Equal(message, Assert.Throws<Exception>(() => step.Validate(Context())).Message);
        }

        /// <summary>
        /// Settings of a mode not chosen are not checked: an element click needs no coordinates, a
        /// default slide needs no element or coordinates, GetText may save into a list variable,
        /// and a temp-path screenshot may name a variable that does not exist.
        /// </summary>
        public static TheoryData<Activity> Accepted => new TheoryData<Activity>
        {
            new ClickActivity { PhoneConfigName = P, ElementData = "x" },
            new ClickActivity { PhoneConfigName = P, ClickElement = false, ClickPosX = "1", ClickPosY = "2" },
            new SlideActivity { PhoneConfigName = P },
            new GetTextActivity { PhoneConfigName = P, ElementData = "x", Attribute = "text", SaveVarName = "列表" },
            new ScreenShotActivity { PhoneConfigName = P, SaveFilePathVarName = "无", UseTempPath = true },
        };

        [Theory, MemberData(nameof(Accepted))]
        public void ValidateAsksOnlyForTheSettingsInUse(Activity step)
        {
            // Passing means Validate throws nothing.
            step.Validate(Context());
        }

        /// <summary>
        /// Each step passes Validate with the name 无, since Validate does not check connections;
        /// Execute then fails on the lookup, with the missing name in the message.
        /// </summary>
        public static TheoryData<ProcessActivity, string> WithoutPhone => new TheoryData<ProcessActivity, string>
        {
            { new ClickActivity { PhoneConfigName = "无", ElementData = "x" }, Define.PhoneLoadError + "无" },
            { new ClipboardActivity { PhoneConfigName = "无", StrVarName = "值" }, Define.PhoneLoadError + "无" },
            { new FileTransferActivity { PhoneConfigName = "无", PcPath = "a", PhonePath = "b" }, "配置名称不存在 无" },
            { new GetTextActivity { PhoneConfigName = "无", ElementData = "x", Attribute = "text", SaveVarName = "值" }, "配置名称不存在无" },
            { new ScreenShotActivity { PhoneConfigName = "无", SaveFilePathVarName = "值" }, "找不到指定的手机连接,手机配置名:无" },
            { new SlideActivity { PhoneConfigName = "无" }, "找不到指定的手机连接,手机配置名:无" },
            { new StartActivity { PhoneConfigName = "无", AppPackage = "p", AppActivity = "a" }, "无法找到指定名称的机器:无" },
            { new SysKeyCode { PhoneConfigName = "无" }, "无法找到手机配置名称: 无" },
            { new TypeIntoActivity { PhoneConfigName = "无", ElementData = "x", TypeData = "t" }, "无法找到配置名称:无" },
        };

        [Theory, MemberData(nameof(WithoutPhone))]
        public void ExecuteWithoutThatPhoneThrows(ProcessActivity step, string message)
        {
            ActivityContext context = Context();
            // Validate runs first, so the failure can only come from Execute.
            step.Validate(context);
            Assert.Equal(message, Assert.Throws<Exception>(() => step.Execute(context)).Message);
        }

        [Fact]
        public void ExistWithoutThatPhoneAnswersFalse()
        {
            // Exist answers false when no phone has that name, where the process steps throw.
            Assert.False(new ExistActivity { PhoneConfigName = "无", ElementData = "x" }.Execute(Context()));
        }
    }
}
