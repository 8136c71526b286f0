// Stands in for Syncfusion.Maui.SignaturePad (SfSignaturePad): the host draws strokes on it (Draw); the app's platform code renders them.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.SignaturePad
{
    public class SfSignaturePad : View
    {
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SfSignaturePad), Colors.Black);
        readonly List<IReadOnlyList<Point>> strokes = new();

        public Color StrokeColor { get => (Color)GetValue(StrokeColorProperty); set => SetValue(StrokeColorProperty, value); }

        // The strokes drawn so far, each a line through its points (pad coordinates).
        public IReadOnlyList<IReadOnlyList<Point>> Strokes => strokes.ToList();

        public event EventHandler<EventArgs> DrawCompleted;

        // A finger drawing one stroke through the points.
        public void Draw(params Point[] stroke)
        {
            if (stroke.Length == 0) return;
            strokes.Add(stroke);
            DrawCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void Clear() => strokes.Clear();
    }
}
