// Stands in for CommunityToolkit.Maui's Popup and ShowPopupAsync: the popup is shown over the page as a modal page (Maui.StandIn.PopupPage) until it closes.
using Maui.StandIn;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Views
{
    [ContentProperty(nameof(Content))]
    public class Popup : Element
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Popup), null,
            propertyChanged: (b, o, n) => { if (o is Element e && e.Parent == b) e.Parent = null; if (n is Element c) c.Parent = (Element)b; });
        internal TaskCompletionSource<object> Closed;

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        /// <summary>
        /// Size is only stored in this stub, while the toolkit's Popup uses it to size the shown
        /// popup.
        /// </summary>
        public Microsoft.Maui.Graphics.Size Size { get; set; }
        internal override IEnumerable<Element> VisualChildren => new[] { Content };

        // Closes the popup: its page leaves the modal stack and ShowPopupAsync returns the result.
        public void Close(object result = null)
        {
            if (Parent is PopupPage page && Window.Of(page) is { } w) Window.Change(w, () => w.Modal.Remove(page));
            Closed?.TrySetResult(result);
        }
    }

    public static class PopupExtensions
    {
        public static Task<object> ShowPopupAsync(this Page page, Popup popup)
        {
            popup.Closed = new(TaskCreationOptions.RunContinuationsAsynchronously);
            var host = new PopupPage(popup);
            page.Navigation.PushModalAsync(host);
            return popup.Closed.Task;
        }
    }
}

namespace CommunityToolkit.Maui.Core.Extensions { static class Placeholder { } }

namespace Maui.StandIn
{
    // The page a popup is shown in (titled with the popup's type); the host finds the popup's named elements through Popup.
    public sealed class PopupPage : ContentPage
    {
        internal PopupPage(CommunityToolkit.Maui.Views.Popup popup)
        {
            Popup = popup;
            Title = popup.GetType().Name;
            popup.Parent = this;
        }

        public CommunityToolkit.Maui.Views.Popup Popup { get; }
        internal override IEnumerable<Element> ContentChildren => new Element[] { Popup };
    }
}
