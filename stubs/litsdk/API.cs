// Stand-in for the host program's SDK (namespace litsdk): the calls a step makes on the host. The
// host sets the design hooks and raises OnExit and OnChangeProject; here that is the example's part.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace litsdk
{
    public static class API
    {
        public static Action OnExit;
        public static Action OnChangeProject;
        public static Func<ActivityContext> GetDesignActivityContext;
        public static Func<string, List<Activity>> GetDesignActivity;

        public static void WriteLog(string message)
        {
            Console.WriteLine(message);
        }

        public static void ShowSystemConfigForm(Activity activity)
        {
            using (Form form = new Form { Text = activity.Name })
            {
                form.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = activity });
                form.ShowDialog();
            }
        }
    }
}
