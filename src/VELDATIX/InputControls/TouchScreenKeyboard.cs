/*
 * A licensed on-screen keyboard control that keeps its keys in step with the system's active
 * keyboard layout and sends presses through KeySender. Each key button runs the shared
 * ClickCommand, whose class binding passes the button's Key to SendKey. SendKey updates modifier
 * locks before sending, so the key goes out with them.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace VELDATIX.InputControls
{
    using VELDATIX.InputControls.Common;

    [LicenseProvider(typeof(VELDATIXLicenseProvider))]
	public class TouchScreenKeyboard : VELDATIXKeyboard 
    {
        public static RoutedCommand ClickCommand = null;

        public static readonly DependencyProperty KbLayoutProperty =
            DependencyProperty.Register("KbLayout", typeof(KeyboardLayout), typeof(TouchScreenKeyboard));

        /// <summary>
        /// The default style key is registered so the theme template applies, and ClickCommand is
        /// bound once for the whole class to ButtonClick.
        /// </summary>
        static TouchScreenKeyboard()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TouchScreenKeyboard),
                new FrameworkPropertyMetadata(typeof(TouchScreenKeyboard)));

            ClickCommand = new RoutedCommand("ClickCommand", typeof(TouchScreenKeyboard));
            CommandManager.RegisterClassCommandBinding(typeof(TouchScreenKeyboard), new CommandBinding(ClickCommand, ButtonClick));
        }

        public TouchScreenKeyboard()
        {
            this.Loaded += new RoutedEventHandler(Keyboard_Loaded);

            KbLayout = new KeyboardLayout();

            // In design mode the constructor stops here, skipping the license check and layout
            // loading, so the designer shows an empty layout. The license check is outside the
            // try, so a license failure throws out of the constructor; layout errors are only
            // shown.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            LicenseManager.Validate(GetType());
            try
            {
                KbLayout.LoadLayouts();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            IsCapsLock = WinApi.IsCapsLock();

            if (IsStandAlone)
                WinApi.SetWindowLong(new WindowInteropHelper(Window.GetWindow(this)).Handle);

            UpdateLanguage();

        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            UpdateLanguage();
        }

        void Keyboard_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateLanguage();
        }

        public void UpdateLanguage()
        {
            // ActivateLayout returns early when the system layout id is unchanged, so the frequent
            // calls from loading, template, mouse-enter and modifier toggles cost little.
            if (KbLayout == null)
                return;
            KbLayout.ActivateLayout(WinApi.GetActiveKeyboardLayout());
        }

        private void SendKey(Key key)
        {
            if (key == null) return;

            // Shift is held while Shift is locked, and for keys that only have a shifted code, such
            // as a symbol with KeyCode 0.
            KeySender.Instance.Shift = IsShiftLock || (key.ShiftKeyCode != 0 && key.KeyCode==0);

            // After cycling the system language, the method waits 100 ms and reads the layout
            // back. ForceLanguage then redraws the keys even if the id is unchanged.
            if ((key.IsSpecial) && (key.KeyCode == Key.LANG.KeyCode))
            {
                WinApi.NextLanguage();
                System.Threading.Thread.Sleep(100);
                if (KbLayout != null)
                    KbLayout.ForceLanguage(WinApi.GetActiveKeyboardLayout());
            }

            // Caps Lock is tracked only locally, while the other modifiers also push their state
            // into KeySender, overriding the Shift set above. Every key, modifiers and the
            // language key included, is then sent and raised.
            if ((key.KeyCode == Key.CAPSLOCK.KeyCode))
            {
                IsCapsLock = !IsCapsLock;
                UpdateLanguage();
            }

            if ((key.KeyCode == Key.ALT.KeyCode))
            {
                IsAltLock = !IsAltLock;
                KeySender.Instance.Alt = IsAltLock;
                UpdateLanguage();
            }

            if ((key.KeyCode == Key.SHIFT.KeyCode))
            {
                IsShiftLock = !IsShiftLock;
                KeySender.Instance.Shift = IsShiftLock;
                UpdateLanguage();
            }

            if ((key.KeyCode == Key.CTRL.KeyCode))
            {
                IsControlLock = !IsControlLock;
                KeySender.Instance.Control = IsControlLock;
                UpdateLanguage();
            }

            KeySender.Instance.SendKey(key);

            RaiseKeyPressed(key);
        }

        public KeyboardLayout KbLayout
        {
            get { return (KeyboardLayout)GetValue(KbLayoutProperty); }
            set { SetValue(KbLayoutProperty, value); }
        }

        private static void ButtonClick(object sender, ExecutedRoutedEventArgs e)
        {
            // A button whose Content isn't a Key sends nothing.
            Key k = ((e.OriginalSource as Button).Content as Key);
            if (k != null)
                ((sender as TouchScreenKeyboard)).SendKey(k);
        }
    }
}
