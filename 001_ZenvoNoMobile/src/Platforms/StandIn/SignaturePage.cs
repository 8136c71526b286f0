using SkiaSharp;

namespace ZenvoNo.Mobile.Pages;

// The stand-in platform's export of the signature pad (as Platforms/Android draws the pad's view into a bitmap):
// the strokes drawn are rendered with their colour on the pad's background into a PNG.
public partial class SignaturePage
{
    private Task<Stream> ExportSignatureAsImageStandIn()
    {
        // Fixed 400×200 canvas, so points outside it are clipped.
        using var bitmap = new SKBitmap(400, 200);
        using var canvas = new SKCanvas(bitmap);
        // With no background colour set, the pad is drawn on white.
        canvas.Clear(Color(SignaturePad.BackgroundColor ?? Colors.White));
        using var paint = new SKPaint { Color = Color(SignaturePad.StrokeColor), StrokeWidth = 3, Style = SKPaintStyle.Stroke, IsAntialias = true };
        foreach (var stroke in SignaturePad.Strokes)
        {
            using var path = new SKPath();
            path.MoveTo((float)stroke[0].X, (float)stroke[0].Y);
            foreach (var point in stroke.Skip(1)) path.LineTo((float)point.X, (float)point.Y);
            canvas.DrawPath(path, paint);
        }
        var output = new MemoryStream();
        SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100).SaveTo(output);
        return Task.FromResult<Stream>(output);
    }

    /// <summary>
    /// Components run from 0 to 1 and are truncated, so 0.5 becomes 127, not 128.
    /// </summary>
    static SKColor Color(Color c) => new((byte)(c.Red * 255), (byte)(c.Green * 255), (byte)(c.Blue * 255), (byte)(c.Alpha * 255));
}
