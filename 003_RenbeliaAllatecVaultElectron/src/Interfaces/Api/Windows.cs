/*
 * Shows a native Windows message box through a user32 MessageBox call.
 */
using System;
using System.Runtime.InteropServices;

namespace Renbelia.Allatec.Vault.Electron.Interfaces.Api
{
    public class Windows
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int MessageBox(IntPtr hWnd, String lpText, String lpCaption, uint uType);

        public static void ShowMessageBox(string message, string title)
        {
            // Zero handle means no owner window; type 0 is a plain OK box.
            MessageBox(new IntPtr(0), message, title, 0);
        }
    }
}
