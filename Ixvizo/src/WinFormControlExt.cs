/*
 * Runs an action on the control's UI thread. From another thread it marshals the action with a
 * blocking Invoke; on the UI thread it runs the action directly.
 */
using System;
using System.Windows.Forms;
using Convert = System.Convert;

namespace Ixvizo
{
    public static class WinFormControlExt
    {
        public static void SafeInvoke(this Control control, Action action)
        {
            if (control == null) { throw new ArgumentNullException("control"); }
            if (action == null) { throw new ArgumentNullException("action"); }
            if (control.InvokeRequired)
            {
                control.Invoke(action);
                return;
            }
            action();
        }
    }
}
