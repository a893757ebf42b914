/*
 * Declares Win32 constants and user32, gdi32 and shlwapi entry points for window styles, the
 * system menu, GDI handles and path shortening, called from managed code.
 */
namespace Win32
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Represents a class with the methods imported from native win32 libs
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// GWL_STYLE and WS_SYSMENU go with GetWindowLong and SetWindowLong to read and change a
        /// window's style bits.
        /// </summary>
        public const int GWL_STYLE = -16;
        public const int WS_SYSMENU = 0x80000;

        /// <summary>
        /// MF_BYCOMMAND and MF_ENABLED are both 0, so EnableMenuItem with SC_CLOSE and only
        /// MF_GRAYED grays the close item by its command ID.
        /// </summary>
        public const uint MF_BYCOMMAND = 0x00000000;
        public const uint MF_GRAYED = 0x00000001;
        public const uint MF_ENABLED = 0x00000000;

        public const uint SC_CLOSE = 0xF060;
        public const int WM_SHOWWINDOW = 0x00000018;
        public const int WM_CLOSE = 0x10;

        [DllImport("user32.dll")]
        public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
        [DllImport("user32.dll")]
        public static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);
        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        /// <summary>
        /// Frees a GDI handle, such as one returned by Bitmap.GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("shlwapi.dll")]
        public static extern bool PathCompactPathEx([System.Runtime.InteropServices.Out] StringBuilder pszOut, string szPath, int cchMax, int dwFlags);
    }
}
