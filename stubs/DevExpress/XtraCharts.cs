// Stand-in for DevExpress XtraCharts (not served by any registry here), with only the members that
// SummaryReport calls: a chart's series of points and its legend, kept as data, not drawn.
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.XtraCharts
{
    public class Series
    {
        public SeriesPointCollection Points { get; } = new SeriesPointCollection();
    }

    public class SeriesCollection : List<Series>
    {
    }

    public class SeriesPoint
    {
        public SeriesPoint(string argument, string value)
        {
            this.Argument = argument;
            this.Value = value;
        }

        public string Argument { get; }

        public string Value { get; }

        public Color Color { get; set; }
    }

    public class SeriesPointCollection : List<SeriesPoint>
    {
    }

    public class Legend
    {
        public CustomLegendItemCollection CustomItems { get; } = new CustomLegendItemCollection();
    }

    public class CustomLegendItem
    {
        public string Text { get; set; }

        public Color MarkerColor { get; set; }
    }

    public class CustomLegendItemCollection : List<CustomLegendItem>
    {
    }
}
