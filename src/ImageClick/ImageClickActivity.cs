/*
 * Registers a phone-group activity with the litsdk host, with a display name held in _name that
 * the host can read and replace; its Execute, ShowConfig and Validate overrides have empty bodies.
 */
using litsdk;
using System.Windows.Forms;

namespace ImageClick
{
    [ActivityInfo(Name = "图片点击", IsLinux = true)]
    class ImageClickActivity: ProcessActivity
    {
        private string _name = "㣎㯱㼶㺞㻜㸠㸡㹃㵕㼡㾏㽤㺗㿝㼇㸶㼷㸻㼻㽍㳃㽰㹄㯹㷏㺍㸻㼐㺮㶗㺣㵜";

        /// <summary>
        /// The getter and setter both go straight to _name, so a name the host assigns replaces the
        /// initial value.
        /// </summary>
        public override string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public override void Execute(ActivityContext context)
        {
        }

        public override ActivityGroup Group => ActivityGroup.Phone;

        public override void ShowConfig()
        {
        }

        public override void Validate(ActivityContext context)
        {
        }
    }
}
