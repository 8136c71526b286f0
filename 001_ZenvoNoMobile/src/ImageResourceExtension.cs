/*
 * Markup extension that loads an image embedded as a resource in this assembly. A null Source
 * yields null instead of an image.
 */
using System.Reflection;

namespace ZenvoNo.Mobile
{
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
                return null;

            return ImageSource.FromResource(Source, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
