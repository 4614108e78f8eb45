using System.Reflection;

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
    }
}
