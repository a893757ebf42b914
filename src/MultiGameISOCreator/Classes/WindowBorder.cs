/*
 * Adds two attached boolean properties that a window can set in markup. One strips the window
 * style bit for the system menu, which also removes the caption's icon and buttons. The other
 * greys out the Close item of the system menu. Setting either one to true only subscribes to the
 * window's SourceInitialized event, because the native handle the Win32 calls need does not exist
 * before then. Each handler does its work once and unsubscribes itself, and setting a property on
 * anything other than a Window has no effect.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Win32;

namespace MultiGameISOCreator.Classes
{
    public class WindowBorder
    {
        // hide system menu
        public static readonly DependencyProperty HideSystemMenuProperty = DependencyProperty.RegisterAttached(
            "HideSystemMenu", typeof(bool), typeof(WindowBorder), new FrameworkPropertyMetadata(false, OnHideSystemMenuChanged));

        [AttachedPropertyBrowsableForType(typeof(DependencyObject))]
        public static bool GetHideSystemMenu(DependencyObject obj)
        {
            return (bool)obj.GetValue(HideSystemMenuProperty);
        }

        public static void SetHideSystemMenu(DependencyObject obj, bool value)
        {
            obj.SetValue(HideSystemMenuProperty, value);
        }

        /// <summary>
        /// Only a change to true acts, and nothing undoes the effect when the value goes back to
        /// false. If the window's source is already initialized when this runs, the event does not
        /// fire again and the setting has no effect.
        /// </summary>
        public static void OnHideSystemMenuChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            bool newValue = (bool)args.NewValue;

            if (newValue)
            {
                Window wnd = obj as Window;
                if (wnd != null)
                    wnd.SourceInitialized += wnd_SourceInitialized_RemoveSystemBox;
            }
        }

        private static void wnd_SourceInitialized_RemoveSystemBox(object sender, EventArgs e)
        {
            Window wnd = (Window)sender;

            RemoveSystemBoxFromWindow(wnd);

            // Unsubscribing makes this a one-shot handler, so the style is changed exactly once
            // for each subscription.
            wnd.SourceInitialized -= wnd_SourceInitialized_RemoveSystemBox;
        }

        // disable close button
        public static readonly DependencyProperty DisableCloseButtonProperty = DependencyProperty.RegisterAttached(
            "DisableCloseButton", typeof(bool), typeof(WindowBorder), new UIPropertyMetadata(false, OnDisableCloseButtonChanged));

        [AttachedPropertyBrowsableForType(typeof(DependencyObject))]
        public static bool GetDisableCloseButton(DependencyObject obj)
        {
            return (bool)obj.GetValue(DisableCloseButtonProperty);
        }

        public static void SetDisableCloseButton(DependencyObject obj, bool value)
        {
            obj.SetValue(DisableCloseButtonProperty, value);
        }

        public static void OnDisableCloseButtonChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            bool newValue = (bool)args.NewValue;

            if (newValue)
            {
                Window wnd = obj as Window;
                if (wnd != null)
                    wnd.SourceInitialized += wnd_SourceInitialized_DisableCloseButton;
            }
        }

        private static void wnd_SourceInitialized_DisableCloseButton(object sender, EventArgs e)
        {
            Window wnd = (Window)sender;

            DisableCloseButtonFromWindow(wnd);

            wnd.SourceInitialized -= wnd_SourceInitialized_DisableCloseButton;
        }

        private static void RemoveSystemBoxFromWindow(Window window)
        {
            IntPtr hWnd = new WindowInteropHelper(window).Handle;
            // The current style is read, only the WS_SYSMENU bit is cleared with a bitwise AND
            // against its complement, and all other style bits are written back unchanged.
            int style = NativeMethods.GetWindowLong(hWnd, NativeMethods.GWL_STYLE);
            style = style & ~NativeMethods.WS_SYSMENU;
            NativeMethods.SetWindowLong(hWnd, NativeMethods.GWL_STYLE, style);
        }

        private static void DisableCloseButtonFromWindow(Window window)
        {
            // The cast yields null if the window is not backed by an HwndSource, in which case no
            // hook is added.
            HwndSource hwndSource = PresentationSource.FromVisual(window) as HwndSource;

            if (hwndSource != null)
                hwndSource.AddHook(hwndSourceHook);
        }

        /// <summary>
        /// The hook runs for every message sent to the window but acts only on WM_SHOWWINDOW. It
        /// returns zero and leaves handled false, so every message still goes on to normal
        /// processing.
        /// </summary>
        private static IntPtr hwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case NativeMethods.WM_SHOWWINDOW:
                    // Passing false returns the window's current system menu instead of resetting
                    // it to the default. Greying SC_CLOSE again each time the window is shown
                    // keeps the caption's Close button disabled.
                    IntPtr hMenu = NativeMethods.GetSystemMenu(hwnd, false);
                    if (hMenu != IntPtr.Zero)
                        NativeMethods.EnableMenuItem(hMenu, NativeMethods.SC_CLOSE, NativeMethods.MF_GRAYED);

                    break;
            }
            return IntPtr.Zero;
        }
    }
}
