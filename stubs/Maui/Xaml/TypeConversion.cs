// Stands in for MAUI's type converters (XAML strings and bound values to Color, Thickness, GridLength, LayoutOptions, ImageSource, Brush, Shape ...).
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls.Xaml;

static class TypeConversion
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly Dictionary<(Type, Type), MethodInfo> implicits = new();

    public static object Convert(object value, Type type)
    {
        if (type == null || type == typeof(object)) return value;
        if (value == null) return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
        if (type.IsInstanceOfType(value)) return value;
        type = Nullable.GetUnderlyingType(type) ?? type;
        if (type.IsInstanceOfType(value)) return value;
        if (value is string s) return FromString(s, type);
        if (type == typeof(string)) return System.Convert.ToString(value, CultureInfo.CurrentCulture);
        if (Implicit(value.GetType(), type) is { } op) return op.Invoke(null, new[] { value });
        if (type.IsEnum) return Enum.ToObject(type, value);
        if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) return System.Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
        var tc = TypeDescriptor.GetConverter(type);
        if (tc.CanConvertFrom(value.GetType())) return tc.ConvertFrom(null, CultureInfo.CurrentCulture, value);
        throw new InvalidCastException($"Cannot convert '{value}' ({value.GetType().Name}) to {type.Name}.");
    }

    static MethodInfo Implicit(Type from, Type to)
    {
        lock (implicits)
        {
            if (implicits.TryGetValue((from, to), out var m)) return m;
            bool Fits(MethodInfo x) => x.Name == "op_Implicit" && to.IsAssignableFrom(x.ReturnType) && x.GetParameters()[0].ParameterType.IsAssignableFrom(from);
            for (var t = from; t != null && m == null; t = t.BaseType) m = t.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(Fits);
            for (var t = to; t != null && m == null; t = t.BaseType) m = t.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(Fits);
            return implicits[(from, to)] = m;
        }
    }

    static double[] Numbers(string s) => s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => double.Parse(p, Inv)).ToArray();

    static object Static(Type owner, string name, Type type)
        => (object)owner.GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase)?.GetValue(null)
           ?? owner.GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase)?.GetValue(null)
           ?? throw new FormatException($"'{name}' is not a valid {type.Name}.");

    public static Color ParseColor(string s)
    {
        s = s.Trim();
        if (s.StartsWith('#')) return Color.FromArgb(s);
        if (s.Equals("Default", StringComparison.OrdinalIgnoreCase)) return null;
        if (typeof(Colors).GetField(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase)?.GetValue(null) is Color c) return c;
        return Color.TryParse(s, out var parsed) ? parsed : throw new FormatException($"'{s}' is not a color.");
    }

    static GridLength Length(string s)
    {
        s = s.Trim();
        if (s.Equals("Auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
        if (s.EndsWith('*')) return new GridLength(s.Length == 1 ? 1 : double.Parse(s[..^1], Inv), GridUnitType.Star);
        return new GridLength(double.Parse(s, Inv));
    }

    static object FromString(string s, Type type)
    {
        var t = s.Trim();
        if (type == typeof(string)) return s;
        if (type == typeof(char)) return s[0];
        if (type == typeof(bool)) return bool.Parse(t);
        if (type.IsEnum) return Enum.Parse(type, t.Replace('|', ','), true);
        if (type == typeof(double) && !double.TryParse(t, NumberStyles.Float, Inv, out _) && Enum.TryParse<NamedSize>(t, true, out var named))
            return Device.GetNamedSize(named, typeof(Label));
        if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(t, type, Inv);
        if (type == typeof(Color)) return ParseColor(t);
        if (type == typeof(Thickness))
        {
            var n = Numbers(t);
            return n.Length switch { 1 => new Thickness(n[0]), 2 => new Thickness(n[0], n[1]), 4 => new Thickness(n[0], n[1], n[2], n[3]), _ => throw new FormatException($"'{s}' is not a Thickness.") };
        }
        if (type == typeof(CornerRadius))
        {
            var n = Numbers(t);
            return n.Length switch { 1 => new CornerRadius(n[0]), 4 => new CornerRadius(n[0], n[1], n[2], n[3]), _ => throw new FormatException($"'{s}' is not a CornerRadius.") };
        }
        if (type == typeof(GridLength)) return Length(t);
        if (type == typeof(RowDefinitionCollection)) return new RowDefinitionCollection(t.Split(',').Select(p => new RowDefinition(Length(p))).ToArray());
        if (type == typeof(ColumnDefinitionCollection)) return new ColumnDefinitionCollection(t.Split(',').Select(p => new ColumnDefinition(Length(p))).ToArray());
        if (type == typeof(LayoutOptions)) return Static(typeof(LayoutOptions), t.Replace("LayoutOptions.", ""), type);
        if (type == typeof(Keyboard)) return Static(typeof(Keyboard), t.Replace("Keyboard.", ""), type);
        if (type == typeof(Easing)) return Static(typeof(Easing), t, type);
        if (type == typeof(Point)) { var n = Numbers(t); return new Point(n[0], n[1]); }
        if (type == typeof(Size)) { var n = Numbers(t); return new Size(n[0], n[1]); }
        if (type == typeof(Rect)) { var n = Numbers(t); return new Rect(n[0], n[1], n[2], n[3]); }
        if (type == typeof(Uri)) return new Uri(t, UriKind.RelativeOrAbsolute);
        if (type == typeof(TimeSpan)) return TimeSpan.Parse(t, Inv);
        if (type == typeof(DateTime)) return DateTime.Parse(t, Inv);
        // The stub needs a full CLR type name, which it searches for across the loaded assemblies,
        // while MAUI resolves prefixed XAML names such as local:Page through the XAML namespaces.
        if (type == typeof(Type)) return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(t)).FirstOrDefault(x => x != null) ?? throw new FormatException($"Type {t} not found.");
        // In the stub, every string becomes a solid colour brush, while MAUI's brush converter
        // also reads gradient strings such as linear-gradient(...).
        if (typeof(Brush).IsAssignableFrom(type) && type.IsAssignableFrom(typeof(SolidColorBrush))) return new SolidColorBrush(ParseColor(t));
        if (type == typeof(IShape) || type == typeof(Shape)) return ParseShape(t);
        if (type == typeof(Geometry)) { var g = new PathGeometry(); g.Path = PathBuilder.Build(t); return g; }
        if (type == typeof(Button.ButtonContentLayout))
        {
            var p = t.Split(',', StringSplitOptions.TrimEntries);
            return new Button.ButtonContentLayout(Enum.Parse<Button.ButtonContentLayout.ImagePosition>(p[0], true), p.Length > 1 ? double.Parse(p[1], Inv) : 10);
        }
        if (type == typeof(IItemsLayout) || type == typeof(ItemsLayout))
        {
            var p = t.Split(',', StringSplitOptions.TrimEntries);
            return p[0] switch
            {
                "VerticalList" => new LinearItemsLayout(ItemsLayoutOrientation.Vertical),
                "HorizontalList" => new LinearItemsLayout(ItemsLayoutOrientation.Horizontal),
                "VerticalGrid" => new GridItemsLayout(p.Length > 1 ? int.Parse(p[1], Inv) : 1, ItemsLayoutOrientation.Vertical),
                "HorizontalGrid" => new GridItemsLayout(p.Length > 1 ? int.Parse(p[1], Inv) : 1, ItemsLayoutOrientation.Horizontal),
                _ => throw new FormatException($"'{s}' is not an items layout."),
            };
        }
        if (Implicit(typeof(string), type) is { } op) return op.Invoke(null, new object[] { s });
        var tc = TypeDescriptor.GetConverter(type);
        if (tc.CanConvertFrom(typeof(string))) return tc.ConvertFromInvariantString(t);
        if (type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, new[] { typeof(string) }) is { } parse) return parse.Invoke(null, new object[] { t });
        throw new InvalidCastException($"Cannot convert '{s}' to {type.Name}.");
    }

    // "RoundRectangle 15", "RoundRectangle 10,10,0,0", "Rectangle", "Ellipse".
    static Shape ParseShape(string s)
    {
        var i = s.IndexOf(' ');
        var kind = i < 0 ? s : s[..i];
        var args = i < 0 ? "" : s[(i + 1)..];
        // The stub reads only these four kinds, and Rectangle, Ellipse and Line ignore any
        // arguments, while MAUI's stroke-shape converter also accepts Path, Polygon and Polyline
        // and reads coordinates for Line.
        return kind switch
        {
            "RoundRectangle" => new RoundRectangle { CornerRadius = args == "" ? new CornerRadius(0) : (CornerRadius)FromString(args, typeof(CornerRadius)) },
            "Rectangle" => new Shapes.Rectangle(),
            "Ellipse" => new Ellipse(),
            "Line" => new Line(),
            _ => throw new FormatException($"'{s}' is not a shape."),
        };
    }
}
