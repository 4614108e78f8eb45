using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace MISSync.Tests
{
    /// <summary>
    /// Reaches a form's own controls and handlers, as a user's clicks do.
    /// </summary>
    public static class Ui
    {
        private const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

        public static T Get<T>(object form, string field)
        {
            return (T)form.GetType().GetField(field, Any).GetValue(form);
        }

        public static object Call(object form, string method, params object[] args)
        {
            try
            {
                return form.GetType().GetMethod(method, Any).Invoke(form, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public static void Click(object form, string handler)
        {
            Call(form, handler, null, System.EventArgs.Empty);
        }

        /// <summary>
        /// Clicks as Click does, answering every modal window it opens with the given result, and
        /// gives the titles of those windows in the order they opened.
        /// </summary>
        public static ArrayList ClickAnswering(object form, string handler, DialogResult answer)
        {
            return ClickAnswering(form, handler, answer, null);
        }

        /// <summary>
        /// Clicks as ClickAnswering does, then goes on answering while the form is busy, for work
        /// that the click hands to another thread, and a little after, while that thread shows
        /// its last results on the form.
        /// </summary>
        public static ArrayList ClickAnswering(object form, string handler, DialogResult answer, System.Func<bool> busy)
        {
            ArrayList shown = new ArrayList();
            ArrayList answered = new ArrayList();
            using (Timer timer = new Timer())
            {
                timer.Interval = 200;
                timer.Tick += delegate
                {
                    foreach (Form open in new ArrayList(Application.OpenForms))
                        if (open != form && open.Modal)
                        {
                            if (!answered.Contains(open))
                            {
                                answered.Add(open);
                                shown.Add(open.Text);
                            }
                            open.DialogResult = answer;
                        }
                };
                timer.Start();
                Click(form, handler);
                if (busy != null)
                {
                    System.DateTime until = System.DateTime.Now.AddSeconds(60);
                    while (busy() && System.DateTime.Now < until)
                        Pump();
                    for (System.DateTime settled = System.DateTime.Now.AddMilliseconds(500); System.DateTime.Now < settled; )
                        Pump();
                }
            }
            return shown;
        }

        private static void Pump()
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);
        }
    }
}
