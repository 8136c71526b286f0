// Stands in for the NativeFeaturesIImageResizer library: the resizer interface an app implements per platform (DependencyService).
namespace NativeFeaturesIImageResizer;

public interface IImageResizer
{
    byte[] ResizeImage(byte[] imageData, float width, float height);
}
