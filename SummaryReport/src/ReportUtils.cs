/*
 * Fills the first series of a report chart with pie slices, giving each slice an HTML color and a
 * custom legend entry of the same color that shows its caption and value.
 */
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace SummaryReport {
    public static class ReportUtils {
        public static void FillPieChart(XRChart chart, List<Tuple<string, int, string>> points) {
            // Old points and legend items are cleared together, so slices and legend entries stay
            // in step when a chart is refilled.
            chart.Series[0].Points.Clear();
            chart.Legend.CustomItems.Clear();
            foreach(var p in points) {
                AddPiePoint(chart, p.Item1, p.Item2, p.Item3);
            }
        }

        public static void AddPiePoint(XRChart chart, string caption, int value, string color) {
            chart.Series[0].Points.Add(new SeriesPoint(caption, value.ToString()));
            // The point just added is the last one, so after adding a third point Count is 3 and
            // index 2 gets the color.
            chart.Series[0].Points[chart.Series[0].Points.Count - 1].Color = ColorTranslator.FromHtml(color);
            chart.Legend.CustomItems.Add(new CustomLegendItem() {
                    Text = string.Format("{0} : {1}", caption, value),
                    MarkerColor = ColorTranslator.FromHtml(color)
                });
        }
    }
}
