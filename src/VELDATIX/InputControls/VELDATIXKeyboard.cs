using System.Windows;
using System.Windows.Controls;
using VELDATIX.InputControls.Common;
using System.Windows.Interop;

namespace VELDATIX.InputControls
{
  /// <summary>
  /// Base control that holds the modifier lock states and button brushes, and raises KeyPressed for
  /// each on-screen key.
  /// </summary>
  public class VELDATIXKeyboard : ContentControl
  {
    /// <summary>
    /// None of these four lock flags has a change callback, so setting them updates no other state.
    /// </summary>
    public static readonly DependencyProperty IsCapsLockProperty = DependencyProperty.Register("IsCapsLock", typeof(bool), typeof(VELDATIXKeyboard));
    public static readonly DependencyProperty IsShiftLockProperty = DependencyProperty.Register("IsShiftLock", typeof(bool), typeof(VELDATIXKeyboard));
    public static readonly DependencyProperty IsControlLockProperty = DependencyProperty.Register("IsControlLock", typeof(bool), typeof(VELDATIXKeyboard));
    public static readonly DependencyProperty IsAltLockProperty = DependencyProperty.Register("IsAltLock", typeof(bool), typeof(VELDATIXKeyboard));
    public static readonly DependencyProperty ButtonBackgroundProperty = DependencyProperty.Register("ButtonBackground", typeof(System.Windows.Media.Brush), typeof(VELDATIXKeyboard), new PropertyMetadata(SystemColors.ControlBrush));
    public static readonly DependencyProperty ButtonPressedBackgroundProperty = DependencyProperty.Register("ButtonPressedBackground", typeof(System.Windows.Media.Brush), typeof(VELDATIXKeyboard), new PropertyMetadata(SystemColors.ControlDarkBrush));
    public static readonly DependencyProperty ButtonDisabledBackgroundProperty = DependencyProperty.Register("ButtonDisabledBackground", typeof(System.Windows.Media.Brush), typeof(VELDATIXKeyboard), new PropertyMetadata(SystemColors.ControlLightBrush));
    /// <summary>
    /// Switching this on or off changes the style of the window hosting the keyboard, through
    /// WinApi.
    /// </summary>
    public static readonly DependencyProperty IsStandAloneProperty = DependencyProperty.Register("IsStandAlone", typeof(bool), typeof(VELDATIXKeyboard), new PropertyMetadata(false, new PropertyChangedCallback(OnIsStandAloneChanged)));

    private static void OnIsStandAloneChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
      // Before the control sits in a window there is nothing to change, so the new value only
      // takes effect later through OnApplyTemplate.
      System.Windows.Window window = System.Windows.Window.GetWindow(d);
      if (window == null)
        return;

      if ((bool)args.NewValue == true)
      {
        // Used when the keyboard runs as its own window next to the program that receives the
        // keys.
        WinApi.SetWindowLong(new WindowInteropHelper(window).Handle);
      }
      else
      { // default windows long value
        WinApi.DefaultWindowLong(new WindowInteropHelper(window).Handle);
      }
    }

    public bool IsCapsLock
    {
      get
      {
        return (bool)GetValue(IsCapsLockProperty);
      }
      set
      {
        SetValue(IsCapsLockProperty, value);
      }
    }

    public bool IsShiftLock
    {
      get
      {
        return (bool)GetValue(IsShiftLockProperty);
      }
      set
      {
        SetValue(IsShiftLockProperty, value);
      }
    }

    public bool IsControlLock
    {
      get
      {
        return (bool)GetValue(IsControlLockProperty);
      }
      set
      {
        SetValue(IsControlLockProperty, value);
      }
    }

    public bool IsAltLock
    {
      get
      {
        return (bool)GetValue(IsAltLockProperty);
      }
      set
      {
        SetValue(IsAltLockProperty, value);
      }
    }

    public System.Windows.Media.Brush ButtonBackground
    {
      get
      {
        return (System.Windows.Media.Brush)GetValue(ButtonBackgroundProperty);
      }
      set
      {
        SetValue(ButtonBackgroundProperty, value);
      }
    }

    public System.Windows.Media.Brush ButtonPressedBackground
    {
      get
      {
        return (System.Windows.Media.Brush)GetValue(ButtonPressedBackgroundProperty);
      }
      set
      {
        SetValue(ButtonPressedBackgroundProperty, value);
      }
    }

    public System.Windows.Media.Brush ButtonDisabledBackground
    {
      get
      {
        return (System.Windows.Media.Brush)GetValue(ButtonDisabledBackgroundProperty);
      }
      set
      {
        SetValue(ButtonDisabledBackgroundProperty, value);
      }
    }

    public bool IsStandAlone
    {
      get
      {
        return (bool)GetValue(IsStandAloneProperty);
      }
      set
      {
        SetValue(IsStandAloneProperty, value);
      }
    }

    public VELDATIXKeyboard()
    {
    }

    // Declare a routed event named KeyPressed.
    public static RoutedEvent KeyPressedEvent = 
        EventManager.RegisterRoutedEvent("KeyPressed",
        RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VELDATIXKeyboard));

    public event RoutedEventHandler KeyPressed
    {
      add { this.AddHandler(KeyPressedEvent, value); }
      remove { this.RemoveHandler(KeyPressedEvent, value); }
    }

    /// <summary>
    /// Raised even when no keystroke was sent, in which case the event data is null.
    /// </summary>
    internal void RaiseKeyPressed(Key key)
    {
      // The key goes in the event source slot, so handlers read it from OriginalSource and Source.
      RaiseEvent(new RoutedEventArgs(KeyPressedEvent, key));
    }
  }
}
