using System.Windows;
using System.Windows.Input;
using VELDATIX.InputControls.Common;
using System.ComponentModel;
using System.Windows.Interop;

namespace VELDATIX.InputControls
{
  /// <summary>
  /// The constructor validates against this provider and throws when validation fails, except at
  /// design time.
  /// </summary>
  [LicenseProvider(typeof(VELDATIXLicenseProvider))]
  public class NumPad : VELDATIXKeyboard
  {
    public static readonly DependencyProperty NumLockProperty = DependencyProperty.Register("NumLock", typeof(bool), typeof(NumPad));
    public static readonly DependencyProperty NumLockVisibleProperty = DependencyProperty.Register("NumLockVisible", typeof(bool), typeof(NumPad), new PropertyMetadata(true));

    public static readonly DependencyProperty DivKeyVisibleProperty = DependencyProperty.Register("DivKeyVisible", typeof(bool), typeof(NumPad), new PropertyMetadata(true));
    public static readonly DependencyProperty MultiplyKeyVisibleProperty = DependencyProperty.Register("MultiplyKeyVisible", typeof(bool), typeof(NumPad), new PropertyMetadata(true));
    public static readonly DependencyProperty MinusKeyVisibleProperty = DependencyProperty.Register("MinusKeyVisible", typeof(bool), typeof(NumPad), new PropertyMetadata(true));
    public static readonly DependencyProperty PlusKeyVisibleProperty = DependencyProperty.Register("PlusKeyVisible", typeof(bool), typeof(NumPad), new PropertyMetadata(true));
    public static readonly DependencyProperty EnterKeyVisibleProperty = DependencyProperty.Register("EnterKeyVisible", typeof(bool), typeof(NumPad), new PropertyMetadata(true));
    public static readonly DependencyProperty BackKeyVisibleProperty = DependencyProperty.Register("BackKeyVisible", typeof(bool), typeof(NumPad), new PropertyMetadata(true));

    static NumPad()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(NumPad), new FrameworkPropertyMetadata(typeof(NumPad)));
      ClickCommand = new RoutedCommand("ClickCommand", typeof(NumPad));
      // A class binding makes every NumPad handle ClickCommand from its template buttons, with the
      // CommandParameter naming the key.
      CommandManager.RegisterClassCommandBinding(typeof(NumPad), new CommandBinding(ClickCommand, OnClickCommand));
    }

    public NumPad()
    {
      // The designer skips the license check and Num Lock lookup, so NumLock keeps its default of
      // false there.
      if (DesignerProperties.GetIsInDesignMode(this))
        return;

      LicenseManager.Validate(this.GetType());
      // Starts from the real Num Lock state so the digit keys act as they would on a hardware
      // keypad.
      NumLock = WinApi.IsNumLock();
    }

    public static RoutedCommand ClickCommand = null;

    public bool NumLock
    {
      get
      {
        return (bool)GetValue(NumLockProperty);
      }
      set
      {
        SetValue(NumLockProperty, value);
      }
    }

    public bool NumLockVisible
    {
      get
      {
        return (bool)GetValue(NumLockVisibleProperty);
      }
      set
      {
        SetValue(NumLockVisibleProperty, value);
      }
    }

    public bool DivKeyVisible
    {
      get
      {
        return (bool)GetValue(DivKeyVisibleProperty);
      }
      set
      {
        SetValue(DivKeyVisibleProperty, value);
      }
    }

    public bool MultiplyKeyVisible
    {
      get
      {
        return (bool)GetValue(MultiplyKeyVisibleProperty);
      }
      set
      {
        SetValue(MultiplyKeyVisibleProperty, value);
      }
    }

    public bool MinusKeyVisible
    {
      get
      {
        return (bool)GetValue(MinusKeyVisibleProperty);
      }
      set
      {
        SetValue(MinusKeyVisibleProperty, value);
      }
    }

    public bool PlusKeyVisible
    {
      get
      {
        return (bool)GetValue(PlusKeyVisibleProperty);
      }
      set
      {
        SetValue(PlusKeyVisibleProperty, value);
      }
    }

    public bool EnterKeyVisible
    {
      get
      {
        return (bool)GetValue(EnterKeyVisibleProperty);
      }
      set
      {
        SetValue(EnterKeyVisibleProperty, value);
      }
    }

    public bool BackKeyVisible
    {
      get
      {
        return (bool)GetValue(BackKeyVisibleProperty);
      }
      set
      {
        SetValue(BackKeyVisibleProperty, value);
      }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Covers IsStandAlone set before any window existed, when the change callback could do
      // nothing.
      if (IsStandAlone)
      {
        WinApi.SetWindowLong(new WindowInteropHelper(System.Windows.Window.GetWindow(this)).Handle);
      }
    }

    private static void OnClickCommand(object sender, ExecutedRoutedEventArgs args)
    {
      // The sender is the NumPad the class binding fired on.
      NumPad numPad = (NumPad)sender;

      // Cleared on every press so the shifted '*' or '+' does not leave Shift on for the next key.
      KeySender.Instance.Shift = false;
      Key key = null;

      // Matching compares the CommandParameter text exactly, and an unknown parameter leaves key
      // null, so nothing is sent.
      if (args.Parameter.ToString() == "num_lock")
      {
        key = Key.NUMLOCK;
        // Only the control's own flag is toggled here, while the NUMLOCK key sent below toggles
        // the system state.
        numPad.NumLock = !numPad.NumLock;
      }

      if (args.Parameter.ToString() == "/")
        key = new Key('/');

      if (args.Parameter.ToString() == "*")
      {
        // '*' and '+' are sent as their shifted characters, so the keystroke becomes Shift plus
        // the key that gives them on the current layout.
        key = new Key();
        key.ShiftKeyCode = '*';
        KeySender.Instance.Shift = true;
      }

      if (args.Parameter.ToString() == "-")
        key = new Key('-');

      if (args.Parameter.ToString() == "+")
      {
        key = new Key();
        key.ShiftKeyCode = '+';
        KeySender.Instance.Shift = true;
      }

      if (args.Parameter.ToString() == "num_enter")
        key = Key.ENTER;

      if (args.Parameter.ToString() == "back")
        key = Key.BACKSPACE;

      // With Num Lock off the middle key does nothing, as on a hardware keypad, and returns before
      // KeyPressed is raised.
      if (args.Parameter.ToString() == "5")
      {
        key = new Key('5');
        if (numPad.NumLock == false)
          return;
      }

      // With Num Lock off the digit keys send navigation keys in keypad order: 7 Home, 8 Up, 9
      // PageUp, 4 Left, 6 Right, 1 End, 2 Down, 3 PageDown, 0 Insert, '.' Delete.
      if (args.Parameter.ToString() == "7")
      {
        if (numPad.NumLock)
          key = new Key('7');
        else
          key = Key.HOME;
      }

      if (args.Parameter.ToString() == "8")
      {
        if (numPad.NumLock)
          key = new Key('8');
        else
          key = Key.KEYUP;
      }

      if (args.Parameter.ToString() == "9")
      {
        if (numPad.NumLock)
          key = new Key('9');
        else
          key = Key.PAGEUP;
      }

      if (args.Parameter.ToString() == "4")
      {
        if (numPad.NumLock)
          key = new Key('4');
        else
          key = Key.KEYLEFT;
      }

      if (args.Parameter.ToString() == "6")
      {
        if (numPad.NumLock)
          key = new Key('6');
        else
          key = Key.KEYRIGHT;
      }

      if (args.Parameter.ToString() == "1")
      {
        if (numPad.NumLock)
          key = new Key('1');
        else
          key = Key.END;
      }

      if (args.Parameter.ToString() == "2")
      {
        if (numPad.NumLock)
          key = new Key('2');
        else
          key = Key.KEYDOWN;
      }

      if (args.Parameter.ToString() == "3")
      {
        if (numPad.NumLock)
          key = new Key('3');
        else
          key = Key.PAGEDOWN;
      }

      if (args.Parameter.ToString() == "0")
      {
        if (numPad.NumLock)
          key = new Key('0');
        else
          key = Key.INSERT;
      }

      if (args.Parameter.ToString() == ".")
      {
        if (numPad.NumLock)
          key = new Key('.');
        else
          key = Key.DELETE;
      }

      if (key != null)
      {
        KeySender.Instance.SendKey(key);
      }

      // Listeners still see presses that sent no key, with a null key.
      numPad.RaiseKeyPressed(key);
    }
  }
}
