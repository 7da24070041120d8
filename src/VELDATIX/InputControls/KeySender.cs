using System;
using System.Runtime.InteropServices;
using VELDATIX.InputControls.Common;
using System.Reflection;

namespace VELDATIX.InputControls
{
  /// <summary>
  /// Sends one on-screen key press at a time through the single shared instance.
  /// </summary>
  public class KeySender
  {
    private static KeySender _Instance;
    /// <summary>
    /// Kept in a field so the delegate handed to SetWindowsHookEx stays alive for the hook's whole
    /// lifetime.
    /// </summary>
    HookProc m_ProcCallBack = null;
    /// <summary>
    /// Zero means no hook is installed, and InstallHook and RemoveHook both test it.
    /// </summary>
    internal int hookHandle = 0;

    Key _Key = null;

    bool _Shift = false;

    bool _Alt = false;
    bool _Control = false;

    public static KeySender Instance
    {
      get
      {
        return _Instance;
      }
    }

    public bool Control
    {
      get
      {
        return _Control;
      }
      set
      {
        _Control = value;
      }
    }

    public bool Alt
    {
      get
      {
        return _Alt;
      }
      set
      {
        _Alt = value;
      }
    }

    public bool Shift
    {
      get
      {
        return _Shift;
      }
      set
      {
        _Shift = value;
      }
    }


    static KeySender()
    {
      _Instance = new KeySender();
    }

    private KeySender()
    {
      m_ProcCallBack = HookCallback;
    }

    public void SendKey(Key key)
    {
      _Key = key;
      // The keystroke is not sent here but from the next mouse hook callback, so the key goes out
      // after the click in progress.
      InstallHook();
    }

    private int HookCallback(int code, IntPtr wParam, IntPtr lParam)
    {
      // Negative codes must be passed on untouched, as the hook procedure contract requires.
      if (code < 0)
      {
        return WinApi.CallNextHookEx(hookHandle, code, wParam, lParam);
      }

      // VkKeyScanEx packs the shift state in the high byte, and the byte cast keeps only the
      // virtual key code.
      byte vkKey = _Key.IsSpecial ? (byte)_Key.KeyCode : (byte)WinApi.VkKeyScanEx((char)(_Shift ? _Key.ShiftKeyCode : _Key.KeyCode), (IntPtr)WinApi.GetActiveKeyboardLayout());

      // 0xff in the low byte means the current layout has no key for that character, so the
      // default layout lookup is tried.
      if (vkKey == 0xff)
        vkKey = _Key.IsSpecial ? (byte)_Key.KeyCode : (byte)WinApi.VkKeyScan((char)(_Shift ? _Key.ShiftKeyCode : _Key.KeyCode));

      // Modifiers go down before the key and come up in reverse order afterwards, so none is left
      // held.
      if (_Control)
        WinApi.keybd_event(WinApi.VK_CONTROL, 0, 0, UIntPtr.Zero);
      if (_Alt)
        WinApi.keybd_event(WinApi.VK_ALT, 0, 0, UIntPtr.Zero);
      if (_Shift)
        WinApi.keybd_event(WinApi.VK_SHIFT, 0, 0, UIntPtr.Zero);

      WinApi.keybd_event(
        vkKey, //The virtual key code of the key to send.
        0, // no scanning hardware
        0, // flags
        UIntPtr.Zero // extra info passed to keybd_event (info about shift/ctrl) - default to none
      );

      WinApi.keybd_event(vkKey, 0, WinApi.VK_KEYUP, UIntPtr.Zero);

      if (_Shift)
        WinApi.keybd_event(WinApi.VK_SHIFT, 0, WinApi.VK_KEYUP, UIntPtr.Zero);
      if (_Alt)
        WinApi.keybd_event(WinApi.VK_ALT, 0, WinApi.VK_KEYUP, UIntPtr.Zero);
      if (_Control)
        WinApi.keybd_event(WinApi.VK_CONTROL, 0, WinApi.VK_KEYUP, UIntPtr.Zero);

      // One press per hook: the hook goes away once the key is sent, and the next SendKey installs
      // it again.
      RemoveHook();

      return WinApi.CallNextHookEx(hookHandle, code, wParam, lParam);
    }

    private void InstallHook()
    {      //http://msdn.microsoft.com/en-us/library/ms644990(VS.85).aspx

      // A second SendKey before the callback runs only replaces _Key, so just the last key is
      // sent.
      if (hookHandle == 0)
      {
        var instance = Marshal.GetHINSTANCE(Assembly.GetExecutingAssembly().GetModules()[0]);
        // The hook watches this thread's mouse messages only: a global WH_MOUSE hook cannot call a
        // managed callback.
        hookHandle = WinApi.SetWindowsHookEx(HookType.WH_MOUSE, m_ProcCallBack, instance, WinApi.GetCurrentThreadId()).ToInt32();
      }
    }

    private void RemoveHook()
    {
      if (hookHandle != 0)
      {
        WinApi.UnhookWindowsHookEx(hookHandle);
        hookHandle = 0;
      }
    }
  }
}
