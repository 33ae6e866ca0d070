// Stand-in for DevExpress XtraReports (a report designer and renderer, not served by any registry
// here), with only the members that SummaryReport calls. CreateDocument raises the report's
// BeforePrint event, so the report's own code fills it; nothing is rendered.
using System;
using DevExpress.XtraCharts;

namespace DevExpress.XtraReports.UI
{
    public class XtraReport
    {
        public object DataSource { get; set; }

        public event EventHandler BeforePrint;

        public void CreateDocument()
        {
            this.BeforePrint?.Invoke(this, EventArgs.Empty);
        }
    }

    public class XRChart
    {
        public SeriesCollection Series { get; } = new SeriesCollection();

        public Legend Legend { get; } = new Legend();
    }
}
