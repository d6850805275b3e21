// Stand-in for the maker's utility library (AlraLio.Utility): the parameterless event delegate of the views,
// a null-safe way to raise it, and running view updates on the thread that created a control.
using System.Windows.Forms;

namespace AlraLio.Utility
{
    public delegate void GenericEventHandler();

    public static class GenericEventHandlerHelper
    {
        /// <summary>Raises the event when anyone listens to it.</summary>
        public static void FireEvent(GenericEventHandler handler)
        {
            handler?.Invoke();
        }
    }

    public static class SynchronizedInvokeHelper
    {
        /// <summary>
        /// Runs the action on the control's thread: through Invoke when called from another thread,
        /// inline otherwise (also before the control has a window handle).
        /// </summary>
        public static void ExecuteOnCreateThread(Control control, MethodInvoker action)
        {
            if (control.IsHandleCreated && control.InvokeRequired)
            {
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
