/*
 * Builds a ScanSummaryReport bound to the data source the repository returns, and renders its
 * document before handing it back.
 */
using SummaryReport.Repositories;
using DevExpress.XtraReports.UI;

namespace SummaryReport {
    public class SummaryReportGenerator {
        readonly IRepositorySummaryReport repository;

        public SummaryReportGenerator(IRepositorySummaryReport repository) {
            this.repository = repository;
        }

        public XtraReport Execute() {
            var dataSource = this.repository.GetDataSource();
            var report = new ScanSummaryReport() { 
                DataSource = dataSource,
            };
            // Pages are generated here, so the caller gets a report that is already built.
            report.CreateDocument();
            return report;
        }
    }
}
