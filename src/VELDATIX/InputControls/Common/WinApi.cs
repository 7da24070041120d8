using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VELDATIX.InputControls.Common {
    /// <summary>
    /// The hook procedure that SetWindowsHookEx calls.
    /// </summary>
    internal delegate int HookProc(int code, IntPtr wParam, IntPtr lParam);

    internal enum HookType {
        WH_MOUSE = 7
    }

    /// <summary>
    /// The calls into user32 that the controls make.
    /// </summary>
    internal static class WinApi {
        #region Constants

        internal const byte VK_SHIFT = 0x10;
        internal const byte VK_CONTROL = 0x11;
        internal const byte VK_ALT = 0x12;

        /// <summary>
        /// The KEYEVENTF_KEYUP flag of keybd_event.
        /// </summary>
        internal const uint VK_KEYUP = 0x0002;

        const int GWL_EXSTYLE = -20;
        const int WS_EX_NOACTIVATE = 0x08000000;
        const uint WM_INPUTLANGCHANGEREQUEST = 0x0050;
        const int INPUTLANGCHANGE_FORWARD = 0x0002;
        const int HKL_NEXT = 1;

        #endregion

        #region Keyboard

        [DllImport("user32.dll")]
        internal static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern short VkKeyScan(char ch);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern short VkKeyScanEx(char ch, IntPtr dwhkl);

        [DllImport("user32.dll")]
        static extern short GetKeyState(int nVirtKey);

        internal static bool IsCapsLock() {
            return (GetKeyState(0x14) & 1) != 0;
        }

        internal static bool IsNumLock() {
            return (GetKeyState(0x90) & 1) != 0;
        }

        #endregion

        #region Hooks

        [DllImport("user32.dll")]
        internal static extern IntPtr SetWindowsHookEx(HookType hookType, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll")]
        static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        static extern bool UnhookWindowsHookEx(IntPtr hhk);

        internal static int CallNextHookEx(int hhk, int nCode, IntPtr wParam, IntPtr lParam) {
            return (int)CallNextHookEx((IntPtr)hhk, nCode, wParam, lParam).ToInt64();
        }

        internal static bool UnhookWindowsHookEx(int hhk) {
            return UnhookWindowsHookEx((IntPtr)hhk);
        }

        [DllImport("kernel32.dll")]
        internal static extern uint GetCurrentThreadId();

        #endregion

        #region Input language

        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr lpdwProcessId);

        [DllImport("user32.dll")]
        static extern IntPtr GetKeyboardLayout(uint idThread);

        [DllImport("user32.dll")]
        static extern int GetKeyboardLayoutList(int nBuff, IntPtr[] lpList);

        [DllImport("user32.dll")]
        static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The input language (HKL) of the foreground window's thread.
        /// </summary>
        internal static Int64 GetActiveKeyboardLayout() {
            return GetKeyboardLayout(GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero)).ToInt64();
        }

        internal static List<Int64> GetAvailableKeyboardLayouts() {
            IntPtr[] handles = new IntPtr[GetKeyboardLayoutList(0, null)];
            GetKeyboardLayoutList(handles.Length, handles);

            List<Int64> layouts = new List<Int64>();
            foreach (IntPtr handle in handles)
                layouts.Add(handle.ToInt64());
            return layouts;
        }

        /// <summary>
        /// Asks the foreground window to switch to the next input language.
        /// </summary>
        internal static void NextLanguage() {
            PostMessage(GetForegroundWindow(), WM_INPUTLANGCHANGEREQUEST, (IntPtr)INPUTLANGCHANGE_FORWARD, (IntPtr)HKL_NEXT);
        }

        /// <summary>
        /// Asks the foreground window to switch to the given input language.
        /// </summary>
        internal static void ChangeLanguage(Int64 id) {
            PostMessage(GetForegroundWindow(), WM_INPUTLANGCHANGEREQUEST, IntPtr.Zero, new IntPtr(id));
        }

        #endregion

        #region Window style

        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Gives the window WS_EX_NOACTIVATE, so it never takes the focus from the program it types into.
        /// </summary>
        internal static void SetWindowLong(IntPtr hwnd) {
            SetWindowLong(hwnd, GWL_EXSTYLE, GetWindowLong(hwnd, GWL_EXSTYLE) | WS_EX_NOACTIVATE);
        }

        /// <summary>
        /// Takes WS_EX_NOACTIVATE off the window again.
        /// </summary>
        internal static void DefaultWindowLong(IntPtr hwnd) {
            SetWindowLong(hwnd, GWL_EXSTYLE, GetWindowLong(hwnd, GWL_EXSTYLE) & ~WS_EX_NOACTIVATE);
        }

        #endregion
    }
}
