// Stand-in for the host program's SDK (namespace litsdk): the step base classes and the attribute
// the host reads when it loads a plug-in. Only the members the plug-ins use.
using System;

namespace litsdk
{
    public enum ActivityGroup
    {
        Phone,
        Mobile,
        APP
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityInfoAttribute : Attribute
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public string RefFile { get; set; }
        public bool IsLinux { get; set; }
        public bool IsFront { get; set; }
        public bool IsWinForm { get; set; }
    }

    public abstract class Activity
    {
        public abstract string Name { get; set; }
        public abstract ActivityGroup Group { get; }
        public abstract void ShowConfig();
        public abstract void Validate(ActivityContext context);
    }

    /// <summary>
    /// A step that does its work and goes on to the next one.
    /// </summary>
    public abstract class ProcessActivity : Activity
    {
        public abstract void Execute(ActivityContext context);
    }

    /// <summary>
    /// A step whose answer picks the branch the flow takes.
    /// </summary>
    public abstract class DecisionActivity : Activity
    {
        public abstract bool Execute(ActivityContext context);
    }
}
