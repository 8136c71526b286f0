// Stands in for Syncfusion.SfChart.XForms (SfChart): plain objects holding the chart's title, axes, behaviors and series with their data points; nothing is drawn.
using System.Collections;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.SfChart.XForms;

public enum ChartLegendOverflowMode { Scroll, Wrap }
public enum LabelContent { YValue, Percentage }
public enum ChartLegendIcon { Rectangle, SeriesType, Circle }

public class SfChart : View
{
    /// <summary>
    /// Title, Legend, the axes and Series are plain properties in this stub, while Syncfusion's
    /// SfChart backs them with bindable properties, so here they can be set in code or as XAML
    /// values but not bound.
    /// </summary>
    public ChartTitle Title { get; set; }
    public ChartLegend Legend { get; set; }
    public ChartAxis PrimaryAxis { get; set; }
    public ChartAxis SecondaryAxis { get; set; }
    public bool EnableSeriesSelection { get; set; }
    public Color SeriesSelectionColor { get; set; }
    public IList<ChartSeries> Series { get; } = new List<ChartSeries>();
    public IList<ChartBehavior> ChartBehaviors { get; } = new List<ChartBehavior>();
}

public class ChartTitle
{
    public string Text { get; set; }
    public Color TextColor { get; set; }
    public double FontSize { get; set; }
}

public class ChartLegend
{
    public ChartLegendOverflowMode OverflowMode { get; set; }
    public bool ToggleSeriesVisibility { get; set; }
    public Thickness ItemMargin { get; set; }
}

public abstract class ChartAxis { }
public class CategoryAxis : ChartAxis { }
public class NumericalAxis : ChartAxis { }

public abstract class ChartBehavior { }
public class ChartZoomPanBehavior : ChartBehavior { }
public class ChartTooltipBehavior : ChartBehavior { public double Duration { get; set; } }

public class ChartDataMarker { public LabelContent LabelContent { get; set; } }

// The points are read from ItemsSource: x from the XBindingPath property of each item, y from the YBindingPath one.
public abstract class ChartSeries
{
    public IEnumerable ItemsSource { get; set; }
    public string XBindingPath { get; set; }
    public string YBindingPath { get; set; }
    public bool EnableDataPointSelection { get; set; }
    public bool EnableAnimation { get; set; }
    public bool EnableTooltip { get; set; }
    public double AnimationDuration { get; set; }
    public Color Color { get; set; }
    public ChartLegendIcon LegendIcon { get; set; }
    public bool IsVisibleOnLegend { get; set; }

    public IReadOnlyList<(object X, double Y)> Points => ItemsSource?.Cast<object>()
        .Select(i => (Read(i, XBindingPath), Convert.ToDouble(Read(i, YBindingPath) ?? 0))).ToList() ?? new List<(object, double)>();

    static object Read(object item, string path) => item?.GetType().GetProperty(path)?.GetValue(item);
}

public class ColumnSeries : ChartSeries { }

public class PieSeries : ChartSeries
{
    public bool ExplodeAll { get; set; }
    public ChartDataMarker DataMarker { get; set; }
}
