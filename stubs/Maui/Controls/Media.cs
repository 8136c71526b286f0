// Stands in for MAUI's brushes, shapes and image sources (values only: nothing is drawn or decoded).
using System.Collections.ObjectModel;
using System.Reflection;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Graphics
{
    public interface IShape
    {
        PathF PathForBounds(Rect bounds);
    }
}

namespace Microsoft.Maui.Controls
{
    public abstract class Brush : Element
    {
        public static implicit operator Brush(Color color) => new SolidColorBrush(color);
        public virtual bool IsEmpty => false;
        public static SolidColorBrush Transparent => new(Colors.Transparent);
        public static SolidColorBrush Black => new(Colors.Black);
        public static SolidColorBrush White => new(Colors.White);
    }

    public class SolidColorBrush : Brush
    {
        public static readonly BindableProperty ColorProperty = Bp.Of<Color>(nameof(Color), typeof(SolidColorBrush));
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) => Color = color;
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public override bool IsEmpty => Color == null;
        public override bool Equals(object obj) => obj is SolidColorBrush b && Equals(b.Color, Color);
        public override int GetHashCode() => Color?.GetHashCode() ?? 0;
        public override string ToString() => Color?.ToArgbHex() ?? "";
    }

    public class GradientStop : Element
    {
        public GradientStop() { }
        public GradientStop(Color color, float offset) { Color = color; Offset = offset; }
        public Color Color { get; set; }
        public float Offset { get; set; }
    }

    [ContentProperty(nameof(GradientStops))]
    public abstract class GradientBrush : Brush
    {
        public ObservableCollection<GradientStop> GradientStops { get; set; } = new();
    }

    public class LinearGradientBrush : GradientBrush
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; } = new(1, 1);
    }

    public class RadialGradientBrush : GradientBrush
    {
        public Point Center { get; set; } = new(0.5, 0.5);
        public double Radius { get; set; } = 0.5;
    }

    public abstract class ImageSource : Element
    {
        public virtual bool IsEmpty => false;
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = _ => Task.FromResult(stream()) };
        public static ImageSource FromStream(Func<CancellationToken, Task<Stream>> stream) => new StreamImageSource { Stream = stream };

        public static ImageSource FromResource(string resource, Assembly sourceAssembly = null)
        {
            sourceAssembly ??= Assembly.GetCallingAssembly();
            return new StreamImageSource { Stream = _ => Task.FromResult(sourceAssembly.GetManifestResourceStream(resource)), Name = resource };
        }

        public static ImageSource FromResource(string resource, Type resolvingType) => FromResource(resource, resolvingType.Assembly);

        /// <summary>
        /// Any absolute Uri other than http or https becomes a file source in this stub, while MAUI
        /// sends every absolute Uri that is not a file Uri to FromUri.
        /// </summary>
        public static implicit operator ImageSource(string source)
            => Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme is "http" or "https" ? FromUri(uri) : FromFile(source);

        /// <summary>
        /// A relative Uri becomes a file source and a null one throws NullReferenceException here,
        /// unlike MAUI, which returns null for null and throws ArgumentException for a relative
        /// Uri.
        /// </summary>
        public static implicit operator ImageSource(Uri uri) => uri.IsAbsoluteUri ? FromUri(uri) : FromFile(uri.OriginalString);
        public virtual Task<bool> Cancel() => Task.FromResult(false);
    }

    public sealed class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = Bp.Of<string>(nameof(File), typeof(FileImageSource));
        public string File { get => (string)GetValue(FileProperty); set => SetValue(FileProperty, value); }
        public override bool IsEmpty => string.IsNullOrEmpty(File);
        public static implicit operator FileImageSource(string file) => new() { File = file };
        public static implicit operator string(FileImageSource file) => file?.File;
        public override string ToString() => $"File: {File}";
    }

    public sealed class UriImageSource : ImageSource
    {
        public static readonly BindableProperty UriProperty = Bp.Of<Uri>(nameof(Uri), typeof(UriImageSource));
        public Uri Uri { get => (Uri)GetValue(UriProperty); set => SetValue(UriProperty, value); }
        public bool CachingEnabled { get; set; } = true;
        public TimeSpan CacheValidity { get; set; } = TimeSpan.FromDays(1);
        public override bool IsEmpty => Uri == null;
        public override string ToString() => $"Uri: {Uri}";
    }

    public sealed class StreamImageSource : ImageSource
    {
        public static readonly BindableProperty StreamProperty = Bp.Of<Func<CancellationToken, Task<Stream>>>(nameof(Stream), typeof(StreamImageSource));
        public Func<CancellationToken, Task<Stream>> Stream { get => (Func<CancellationToken, Task<Stream>>)GetValue(StreamProperty); set => SetValue(StreamProperty, value); }
        internal string Name;
        public override bool IsEmpty => Stream == null;
        public override string ToString() => Name != null ? $"Resource: {Name}" : "Stream";
    }

    public class FontImageSource : ImageSource
    {
        public static readonly BindableProperty GlyphProperty = Bp.Of<string>(nameof(Glyph), typeof(FontImageSource));
        public static readonly BindableProperty ColorProperty = Bp.Of<Color>(nameof(Color), typeof(FontImageSource));
        public static readonly BindableProperty FontFamilyProperty = Bp.Of<string>(nameof(FontFamily), typeof(FontImageSource));
        public static readonly BindableProperty SizeProperty = Bp.Of<double>(nameof(Size), typeof(FontImageSource), 30.0);
        public static readonly BindableProperty FontAutoScalingEnabledProperty = Bp.Of<bool>(nameof(FontAutoScalingEnabled), typeof(FontImageSource), true);

        public string Glyph { get => (string)GetValue(GlyphProperty); set => SetValue(GlyphProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public double Size { get => (double)GetValue(SizeProperty); set => SetValue(SizeProperty, value); }
        public bool FontAutoScalingEnabled { get => (bool)GetValue(FontAutoScalingEnabledProperty); set => SetValue(FontAutoScalingEnabledProperty, value); }
        public override bool IsEmpty => string.IsNullOrEmpty(Glyph);
        public override string ToString() => $"Glyph: {string.Join(" ", (Glyph ?? "").EnumerateRunes().Select(r => $"U+{r.Value:X4}"))} ({FontFamily})";
    }
}

namespace Microsoft.Maui.Controls.Shapes
{
    public enum PenLineCap { Flat, Square, Round }
    public enum PenLineJoin { Miter, Bevel, Round }
    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public abstract class Shape : View, IShape
    {
        public static readonly BindableProperty FillProperty = Bp.Of<Brush>(nameof(Fill), typeof(Shape));
        public static readonly BindableProperty StrokeProperty = Bp.Of<Brush>(nameof(Stroke), typeof(Shape));
        public static readonly BindableProperty StrokeThicknessProperty = Bp.Of<double>(nameof(StrokeThickness), typeof(Shape), 1.0);
        public static readonly BindableProperty StrokeLineCapProperty = Bp.Of<PenLineCap>(nameof(StrokeLineCap), typeof(Shape));
        public static readonly BindableProperty StrokeLineJoinProperty = Bp.Of<PenLineJoin>(nameof(StrokeLineJoin), typeof(Shape));
        public static readonly BindableProperty AspectProperty = Bp.Of<Stretch>(nameof(Aspect), typeof(Shape));

        public Brush Fill { get => (Brush)GetValue(FillProperty); set => SetValue(FillProperty, value); }
        public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
        public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
        public PenLineCap StrokeLineCap { get => (PenLineCap)GetValue(StrokeLineCapProperty); set => SetValue(StrokeLineCapProperty, value); }
        public PenLineJoin StrokeLineJoin { get => (PenLineJoin)GetValue(StrokeLineJoinProperty); set => SetValue(StrokeLineJoinProperty, value); }
        public Stretch Aspect { get => (Stretch)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        /// <summary>
        /// Every shape but Path gets an empty path in this stub, so Rectangle, RoundRectangle,
        /// Ellipse and Line have no geometry, unlike MAUI, where each builds its own outline.
        /// </summary>
        public virtual PathF GetPath() => new();

        /// <summary>
        /// The bounds argument is ignored here, so Aspect has no effect; MAUI's Shape fits the path
        /// to the bounds according to Aspect.
        /// </summary>
        public PathF PathForBounds(Rect bounds) => GetPath();
    }

    public sealed class Rectangle : Shape
    {
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
    }

    public sealed class RoundRectangle : Shape
    {
        public static readonly BindableProperty CornerRadiusProperty = Bp.Of<CornerRadius>(nameof(CornerRadius), typeof(RoundRectangle));
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public sealed class Ellipse : Shape { }

    public sealed class Line : Shape
    {
        public Line() { }
        public Line(double x1, double y1, double x2, double y2) { X1 = x1; Y1 = y1; X2 = x2; Y2 = y2; }
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }

    public abstract class Geometry : BindableObject { }

    public sealed class PathGeometry : Geometry
    {
        internal PathF Path = new();
    }

    public sealed class Path : Shape
    {
        public static readonly BindableProperty DataProperty = Bp.Of<Geometry>(nameof(Data), typeof(Path));
        public Geometry Data { get => (Geometry)GetValue(DataProperty); set => SetValue(DataProperty, value); }
        /// <summary>
        /// Any Data other than a PathGeometry yields an empty path in this stub, while MAUI builds
        /// the path from every Geometry type.
        /// </summary>
        public override PathF GetPath() => (Data as PathGeometry)?.Path ?? new PathF();
    }
}
