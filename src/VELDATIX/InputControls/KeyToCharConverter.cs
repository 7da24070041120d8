using System.Windows.Data;
using System.Globalization;

namespace VELDATIX.InputControls
{
  /// <summary>
  /// Converts between a key code held as an int and the character shown for it, so a binding can
  /// edit codes as text.
  /// </summary>
  public class KeyToCharConverter : IValueConverter
  {
    public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null) return '\0';
      if (string.IsNullOrEmpty(value.ToString())) return '\0';
      // Any non-null value other than a boxed int throws an invalid cast here.
      return ((char)((int)value));
    }

    public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null) return 0;
      if (string.IsNullOrEmpty(value.ToString())) return 0;
      // Only the first character counts, so "ab" converts back to the code of 'a'.
      return ((int)(value.ToString())[0]);
    }
  }
}
