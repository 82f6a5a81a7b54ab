using System;
using System.Windows.Forms;

namespace Ixvizo
{
    public static class WinFormExt
    {
        /// <summary>
        ///     Performs Close() if form is not disposed, using the InvokeRequired guard if needed.
        /// </summary>
        public static void SafeClose(this Form form)
        {
            // A null or disposed form is ignored, so repeated closes do no harm.
            if (form == null || form.IsDisposed) { return; }
            if (form.InvokeRequired)
            {
                Action<Form> f = SafeClose;
                form.Invoke(f, form);
            }
            else
            {
                form.Close();
            }
        }
    }
}
