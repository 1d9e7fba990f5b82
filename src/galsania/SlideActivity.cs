/*
 * Performs a swipe gesture on a connected phone through an Appium TouchAction. The swipe runs
 * either across the whole screen or inside one located element. Start and end points come from a
 * preset direction computed by GetDirectionPoints, or from four coordinate strings that may
 * contain context variables. Points are clamped against the screen or element size, then pressed,
 * held for one second, moved and released. An optional wait runs afterwards.
 */
using litsdk;
using OpenQA.Selenium.Appium.MultiTouch;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace galsania
{
    [ActivityInfo(Name = "手机滑动", IsLinux = true, RefFile = "Appium.Net.dll,Castle.Core.dll,SeleniumExtras.PageObjects.dll,WebDriver.dll,WebDriver.Support.dll", Index = 88)]
    public class SlideActivity : ProcessActivity
    {
        //活动名称
        public override string Name { get; set; } = "手机滑动";
        public override ActivityGroup Group { get { return ActivityGroup.APP; } }

        public string PhoneConfigName { get; set; }
        public string ElementBy = "Id";
        public string ElementData = "";

        public bool FullScreen = true;
        /// <summary>
        /// True uses the preset direction in SlideType; false uses the StartX, StartY, EndX and
        /// EndY coordinates.
        /// </summary>
        public bool Direct = true;
        /// <summary>
        /// Percentage of the width or height by which the start point is pulled in from its edge in
        /// preset mode.
        /// </summary>
        public int StartOffset = 10;

        /// <summary>
        /// Names the direction the finger moves: Left starts at the right edge and ends at the
        /// left, Top starts at the bottom and ends at the top.
        /// </summary>
        public SlideType SlideType;
        /// <summary>
        /// Kept as strings so they can hold context variables; they are expanded and parsed as
        /// integers in Execute.
        /// </summary>
        public string StartX = "";
        public string StartY = "";
        public string EndX = "";
        public string EndY = "";

        /// <summary>
        /// Milliseconds to wait after the swipe; zero or a negative value skips the wait.
        /// </summary>
        public int Sleep = 0;

        public override void Execute(ActivityContext context)
        {
            PhoneLoad phone = PhoneLoad.GetPhone(PhoneConfigName);
            if (phone == null)
            {
                throw new Exception("找不到指定的手机连接,手机配置名:" + PhoneConfigName);
            }

            // Direction label used only in the log message; any SlideType not matched below keeps
            // "上".
            string direction = "上";
            if (SlideType == SlideType.Botton)
            {
                direction = "下";
            }
            else if (SlideType == SlideType.Left)
            {
                direction = "左";
            }
            else if (SlideType == SlideType.Right)
            {
                direction = "右";
            }

            var action = new TouchAction(phone.driver);

            Point start = new Point(0, 0);
            Point end = new Point(0, 0);
            string message = "";

            // The window size gives the bounds for full-screen mode; element mode replaces these
            // with the element's size.
            int width = phone.driver.Manage().Window.Size.Width;
            int height = phone.driver.Manage().Window.Size.Height;

            if (FullScreen)
            {
                if (Direct)
                {
                    GetDirectionPoints(width, height, SlideType, ref start, ref end);
                    message = "手机全屏滑动 方向:" + direction;
                }
                else
                {
                    int startX = 0;
                    int startY = 0;
                    int endX = 0;
                    int endY = 0;

                    // Each coordinate must parse as an integer after variable expansion, and the
                    // error message shows the raw configured strings, not the expanded ones.
                    if (!int.TryParse(context.ReplaceVar(StartX), out startX))
                    {
                        throw new Exception("起始坐标无效 [" + StartX + "," + StartY + "," + EndX + "," + EndY);
                    }

                    if (!int.TryParse(context.ReplaceVar(StartY), out startY))
                    {
                        throw new Exception("起始坐标无效 [" + StartX + "," + StartY + "," + EndX + "," + EndY);
                    }
                    if (!int.TryParse(context.ReplaceVar(EndX), out endX))
                    {
                        throw new Exception("起始坐标无效 [" + StartX + "," + StartY + "," + EndX + "," + EndY);
                    }
                    if (!int.TryParse(context.ReplaceVar(EndY), out endY))
                    {
                        throw new Exception("起始坐标无效 [" + StartX + "," + StartY + "," + EndX + "," + EndY);
                    }

                    start = new Point(startX, startY);
                    end = new Point(endX, endY);
                    message = string.Format("手机全屏滑动 起始:({0},{1}) 结束:({2},{3})", startX, startY, endX, endY);
                }

                //处理过大的起始坐标
                if (start.X > width)
                {
                    // Only values above the bound are clamped, so start (1500, 400) on a 1080-wide
                    // screen becomes (1080, 400); values below zero are left as they are.
                    start.X = width;
                }
                if (start.Y > height)
                {
                    start.Y = height;

                }
                if (end.X > width)
                {
                    end.X = width;
                }
                if (end.Y > height)
                {
                    end.Y = height;

                }

                // The press is held for 1000 ms before moving, and Perform sends the whole chain
                // to the device at once.
                action.Press(start.X, start.Y).Wait(1000).MoveTo(end.X, end.Y).Release().Perform();
            }
            else
            {
                String EleData = context.ReplaceVar(ElementData); //正确替换变量
                var element = PhoneLoad.GetWebElement(phone.driver, ElementBy, EleData);
                if (element == null)
                {
                    throw new Exception("找不到指定的控件");
                }
                // In element mode the bounds are the element's own width and height, so the
                // coordinates are read as offsets within the element.
                width = element.Rect.Width;
                height = element.Rect.Height;

                if (Direct)
                {
                    GetDirectionPoints(width, height, SlideType, ref start, ref end);
                    message = "手机控件滑动 方向:" + direction;
                }
                else
                {
                    int startX = 0;
                    int startY = 0;
                    int endX = 0;
                    int endY = 0;

                    if (!int.TryParse(context.ReplaceVar(StartX), out startX))
                    {
                        throw new Exception("控件内坐标无效 [" + StartX + "," + StartY + "," + EndX + "," + EndY);
                    }
                    if (!int.TryParse(context.ReplaceVar(StartY), out startY))
                    {
                        throw new Exception("控件内坐标无效 [" + StartX + "," + StartY + "," + EndX + "," + EndY);
                    }
                    if (!int.TryParse(context.ReplaceVar(EndX), out endX))
                    {
                        throw new Exception("控件内坐标无效 [" + StartX + "," + StartY + "," + EndX + "," + EndY);
                    }
                    if (!int.TryParse(context.ReplaceVar(EndY), out endY))
                    {
                        throw new Exception("控件内坐标无效 [" + StartX + "," + StartY + "," + EndX + "," + EndY);
                    }

                    start = new Point(startX, startY);
                    end = new Point(endX, endY);
                    message = string.Format("手机控件滑动 起始:({0},{1}) 结束:({2},{3})", startX, startY, endX, endY);
                }

                // This clamp uses the element size; for example EndX 500 on a 300-wide element
                // becomes 300.
                if (start.X > width)
                {
                    start.X = width;
                }
                if (start.Y > height)
                {
                    start.Y = height;
                }
                if (end.X > width)
                {
                    end.X = width;
                }
                if (end.Y > height)
                {
                    end.Y = height;
                }

                // Press and MoveTo take the element together with the offsets, so the gesture is
                // placed by the driver relative to that element.
                action.Press(element, start.X, start.Y).Wait(1000).MoveTo(element, end.X, end.Y).Release().Perform();
            }
            API.WriteLog(message);

            if (Sleep > 0)
            {
                API.WriteLog($"手机滑动等待{Sleep}毫秒");
                // The wait goes through PhoneLoad.Sleep with the context rather than a plain
                // thread sleep.
                PhoneLoad.Sleep(Sleep, context);
            }
            return;
        }

        /// <summary>
        /// Builds start and end points one pixel inside the edge midpoints and moves the start
        /// inwards by StartOffset percent. For width 1080, height 1920 and StartOffset 10, Left
        /// gives start (971, 960) and end (1, 960), and Top gives start (540, 1727) and end (540,
        /// 1). For an unmatched type, start and end keep the caller's values.
        /// </summary>
        private void GetDirectionPoints(int width, int height, SlideType type, ref Point start, ref Point end)
        {
            // Divides by 100.0 and truncates toward zero, so 1080 * 10 / 100.0 gives 108.
            int xOffset = (int)((width * StartOffset) / 100.0);
            int yOffset = (int)((height * StartOffset) / 100.0);
            // The coordinate 1 and the values width - 1 and height - 1 keep the points one pixel
            // inside the bounds.
            Point left = new Point(1, height / 2);
            Point top = new Point(width / 2, 1);
            Point right = new Point(width - 1, height / 2);
            Point bottom = new Point(width / 2, height - 1);
            switch (type)
            {
                case SlideType.Left:
                    start = right;
                    start.X -= xOffset;
                    end = left;
                    break;
                case SlideType.Top:
                    start = bottom;
                    start.Y -= yOffset;
                    end = top;
                    break;
                case SlideType.Right:
                    start = left;
                    start.X += xOffset;
                    end = right;
                    break;
                case SlideType.Botton:
                    start = top;
                    start.Y += yOffset;
                    end = bottom;
                    break;
            }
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

            // Only non-empty strings are checked here; whether they parse as numbers is checked at
            // execution, because they may contain variables.
            if (!Direct)
            {
                if (string.IsNullOrEmpty(StartX))
                {
                    throw new Exception("起始坐标X不能为空");
                }

                if (string.IsNullOrEmpty(StartY))
                {
                    throw new Exception("起始坐标Y不能为空");
                }

                if (string.IsNullOrEmpty(EndX))
                {
                    throw new Exception("结束坐标X不能为空");
                }

                if (string.IsNullOrEmpty(EndY))
                {
                    throw new Exception("结束坐标Y不能为空");
                }
            }

            // Element mode needs locator text, the same as the screenshot step.
            if (!FullScreen)
            {
                if (string.IsNullOrEmpty(ElementData))
                {
                    throw new Exception("控件滑动必须填写描述内容");
                }
            }
        }
    }
}
