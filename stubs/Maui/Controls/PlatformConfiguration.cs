// Stands in for MAUI's platform-specifics (IConfigPlatform, the iOS marker, Page.On<T>()): their values stay attached properties of the element.
namespace Microsoft.Maui.Controls
{
    public interface IConfigPlatform { }

    public interface IPlatformElementConfiguration<out TPlatform, out TElement> where TPlatform : IConfigPlatform where TElement : Element
    {
        TElement Element { get; }
    }

    sealed class PlatformElementConfiguration<TPlatform, TElement>(TElement element) : IPlatformElementConfiguration<TPlatform, TElement>
        where TPlatform : IConfigPlatform where TElement : Element
    {
        public TElement Element => element;
    }
}

namespace Microsoft.Maui.Controls.PlatformConfiguration
{
    public sealed class iOS : IConfigPlatform { }
}
