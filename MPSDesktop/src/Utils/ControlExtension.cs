/*
 * Runs an action on the control's UI thread, marshalling it synchronously through Invoke when
 * called from another thread. Any exception, including one thrown by the action, is silently
 * discarded.
 */
using System.Windows.Forms;

namespace JalvaTec.tormeTro.Server.Tool.MPSDesktop.Utils
{
    public static class ControlExtension
    {
        public static void InvokeThreadIfRequired(this Control control, MethodInvoker action)
        {
            try
            {
                if (control.InvokeRequired)
                    control.Invoke(action);
                else
                    action();
            }
            catch { }
        }
    }
}
