/*
 * Holds the Chinese message texts that the phone steps show, and the enums for the choices a step
 * offers.
 */
namespace galsania
{
    /// <summary>
    /// 手机步骤使用的提示信息
    /// </summary>
    public static class Define
    {
        public const string PhoneLoadError = "无法找到手机配置:";
        public const string PhoneConfigNameDesc = "手机配置名称不能为空";
        public const string ClickElement = "点击元素成功";
        public const string ClickLongElement = "长按元素成功";
        /// <summary>
        /// Format string: {0} and {1} take the x and y of the clicked point when it is filled in
        /// with string.Format.
        /// </summary>
        public const string ClickTouch = "点击坐标({0},{1})成功";
        /// <summary>
        /// {0} takes the wait after the click, in milliseconds.
        /// </summary>
        public const string ClickOK = "点击后等待{0}毫秒";
        public const string ClickPosError = "点击坐标无效({0},{1})";
        public const string ClickPosEmpty = "点击坐标不能为空";
        public const string ElementDataEmpty = "元素特征值不能为空";
        public const string StrVar = "变量不存在:";
        public const string OK_Phone_GetClipboardStr = "成功获取手机剪贴板文本:";
        public const string OK_Phone_SetClipboardStr = "成功设置手机剪贴板文本:";
        public const string OK_Phone_GetClipboardUrl = "成功获取手机剪贴板链接:";
        public const string OK_Phone_SetClipboardUrl = "成功设置手机剪贴板链接:";
        public const string OK_Phone_GetClipboardImg = "成功保存手机剪贴板图片:";
        public const string OK_Phone_SetClipboardImg = "成功设置手机剪贴板图片:";
        public const string Phone_FromClipboardNoImage = "手机剪贴板中没有图片";
    }

    //元素点击方式
    public enum ClickType
    {
        Click,
        LongClick,
        DoubleClick
    }

    //剪贴板操作
    public enum ClipboardType
    {
        /// <summary>
        /// Members are numbered from 0 in declaration order, so inserting one before the end
        /// changes the numbers of all those after it wherever those numbers are stored.
        /// </summary>
        GetStrFromClipboard,
        SetStrToClipboard,
        SetImageToClipboard,
        GetUrlFromClipboard,
        SetUrlToClipboard,
        SaveImageFromClipboard
    }

    //手机类型
    public enum PhoneType
    {
        Android,
        IOS
    }

    //滑动方向
    public enum SlideType
    {
        Top,
        Botton,
        Left,
        Right
    }

    //系统按键
    public enum KeyCodeType
    {
        Back,
        Home,
        Menu
    }
}
