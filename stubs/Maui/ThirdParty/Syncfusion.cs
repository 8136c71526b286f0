// Stands in for Syncfusion.Maui.Toolkit's SfSegmentedControl (and the Syncfusion hosting namespaces MauiProgram names).
using System.Collections;
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.Toolkit.SegmentedControl
{
    public class SelectionChangedEventArgs(int? oldIndex, int? newIndex, SfSegmentItem oldValue, SfSegmentItem newValue) : EventArgs
    {
        public int? OldIndex { get; } = oldIndex;
        public int? NewIndex { get; } = newIndex;
        public SfSegmentItem OldValue { get; } = oldValue;
        public SfSegmentItem NewValue { get; } = newValue;
    }

    public class SfSegmentItem : BindableObject
    {
        public string Text { get; set; }
        public ImageSource ImageSource { get; set; }
        public bool IsEnabled { get; set; } = true;
        public Brush Background { get; set; }
        public override string ToString() => Text ?? ImageSource?.ToString() ?? "";
    }

    public class SelectionIndicatorSettings : BindableObject
    {
        public Brush Background { get; set; }
        public Brush Stroke { get; set; }
        public Microsoft.Maui.Graphics.Color TextColor { get; set; }
    }

    // Setting SelectedIndex (in code or by the host, as a tap would) raises SelectionChanged.
    public class SfSegmentedControl : View
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int?), typeof(SfSegmentedControl), null,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfSegmentedControl)b).Changed((int?)o, (int?)n));
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfSegmentedControl));

        public int? SelectedIndex { get => (int?)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        /// <summary>
        /// SegmentWidth, SegmentHeight and SelectionIndicatorSettings are plain properties in this
        /// stub, while the toolkit's SfSegmentedControl backs them with bindable properties, so
        /// bindings and styles can't set them here.
        /// </summary>
        public double SegmentWidth { get; set; }
        public double SegmentHeight { get; set; } = 40;
        public SelectionIndicatorSettings SelectionIndicatorSettings { get; set; } = new();
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        SfSegmentItem At(int? i) => i is int n ? ItemsSource?.Cast<object>().ElementAtOrDefault(n) as SfSegmentItem : null;
        void Changed(int? o, int? n) => SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(o, n, At(o), At(n)));
    }
}

namespace Syncfusion.Maui.Toolkit.Hosting { static class Placeholder { } }
namespace Syncfusion.Maui.Core.Hosting { static class Placeholder { } }
namespace Syncfusion.Maui.Toolkit.Internals { static class Placeholder { } }
