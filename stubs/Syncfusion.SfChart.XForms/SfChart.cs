// Stand-in for Syncfusion.SfChart.XForms (Syncfusion chart package, not served here): a plain view
// holding the chart's axes and series; a renderer draws it.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class SfChart : View
    {
        public SfChart()
        {
            Series.CollectionChanged += (s, e) => ShareBindingContext();
        }

        /// <summary>
        /// These are plain properties here, so they take no binding; in the Syncfusion chart they
        /// are bindable.
        /// </summary>
        public ChartAxis PrimaryAxis { get; set; }
        public ChartAxis SecondaryAxis { get; set; }
        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ShareBindingContext();
        }

        void ShareBindingContext()
        {
            foreach (var series in Series)
            {
                series.BindingContext = BindingContext;
            }
        }
    }

    public abstract class ChartAxis : BindableObject
    {
        public bool ShowMajorGridLines { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public EdgeLabelsVisibilityMode EdgeLabelsVisibilityMode { get; set; }
        public EdgeLabelsDrawingMode EdgeLabelsDrawingMode { get; set; }

        /// <summary>
        /// Raised by a renderer for each axis label it draws; a handler may change the text.
        /// </summary>
        public event EventHandler<ChartAxisLabelEventArgs> LabelCreated;
    }

    public class NumericalAxis : ChartAxis
    {
        public NumericalPadding RangePadding { get; set; }
    }

    public class ChartAxisLabelEventArgs : EventArgs
    {
        public string LabelContent { get; set; }
    }

    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries));

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        /// <summary>
        /// Only ItemsSource is bindable in this stub; the chart's other series properties are
        /// bindable too.
        /// </summary>
        public bool EnableAnimation { get; set; }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        public Color Color { get; set; }
        public ChartDataMarker DataMarker { get; set; }
    }

    public class FastLineSeries : ChartSeries
    {
        public double StrokeWidth { get; set; }
    }

    public class ChartDataMarker
    {
        public bool ShowLabel { get; set; }
        public bool ShowMarker { get; set; }
        public LabelContent LabelContent { get; set; }
        public Color MarkerColor { get; set; }
        public ChartSymbol MarkerType { get; set; }
        public double MarkerHeight { get; set; }
        public double MarkerWidth { get; set; }
        public DataMarkerLabelStyle LabelStyle { get; set; }
    }

    public class DataMarkerLabelStyle
    {
        public Color TextColor { get; set; }
        public Color BorderColor { get; set; }
        public Color BackgroundColor { get; set; }
        public DataMarkerLabelPosition LabelPosition { get; set; }
    }

    public enum EdgeLabelsVisibilityMode { Default, AlwaysVisible }

    public enum EdgeLabelsDrawingMode { Center, Shift }

    public enum NumericalPadding { Auto, Normal }

    public enum LabelContent { YValue, Percentage }

    public enum ChartSymbol { Ellipse, Diamond }

    public enum DataMarkerLabelPosition { Auto, Inner, Outer, Center }
}
