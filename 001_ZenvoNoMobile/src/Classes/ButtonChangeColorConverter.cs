using System.Globalization;

namespace ZenvoNo.Mobile.Classes;

// Colours a status tile of the driver lists: ConverterParameter "Background-<status>" or "Text-<status>";
// the tile of the selected status (the bound value) is Primary with white text, the others the reverse.
public class ButtonChangeColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var part = $"{parameter}".Split('-');
        // A parameter without exactly one dash never counts as selected, e.g. "Background" on its
        // own.
        bool selected = part.Length == 2 && $"{value}" == part[1];
        var primary = (Color)Application.Current.Resources["Primary"];
        // Example: value 2 with "Text-2" gives White, with "Background-2" gives Primary, and
        // "Text-3" gives Primary.
        return (part[0] == "Text") == selected ? Colors.White : primary;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
