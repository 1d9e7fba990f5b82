/*
 * Declares a process activity in the phone group whose display name starts as "元素拖动" and is stored
 * in _name, so a Name set by the host replaces it.
 */
using litsdk;

namespace ElementDrag
{
	[ActivityInfo(IsFront = false, IsWinForm = false, RefFile = "", Name = "元素拖动")]
	internal class DragElementActivity : ProcessActivity
	{
		private string _name = "元素拖动";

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
		}

		public override void ShowConfig()
		{
		}

		public override void Validate(ActivityContext context)
		{
		}
	}
}
