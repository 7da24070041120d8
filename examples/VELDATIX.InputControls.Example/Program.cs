using System;
using System.Windows;
using System.Windows.Controls;

namespace VELDATIX.InputControls.Example
{
    /// <summary>
    /// A window with a text box, the on-screen keyboard and the numeric keypad, and the layout editor
    /// in a second tab.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var input = new StackPanel();
            input.Children.Add(new TextBox());
            input.Children.Add(new TouchScreenKeyboard());
            input.Children.Add(new NumPad { HorizontalAlignment = HorizontalAlignment.Left });

            var tabs = new TabControl();
            tabs.Items.Add(new TabItem { Header = "Keyboard", Content = input });
            tabs.Items.Add(new TabItem { Header = "Layout editor", Content = new LayoutCreator() });

            new Application().Run(new Window { Title = "VELDATIX.InputControls", Content = tabs, Width = 800, Height = 650 });
        }
    }
}
