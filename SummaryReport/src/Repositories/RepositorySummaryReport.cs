/*
 * Serves report data by wrapping the scan results given to the constructor in a one-element list
 * of SummaryReportModel, which each GetDataSource call builds anew.
 */
using ProductModels;
using SummaryReport.Models;
using System.Collections.Generic;

namespace SummaryReport.Repositories
{
    /// <inheritdoc />
    public class RepositorySummaryReport : IRepositorySummaryReport
    {
        #region Fields

        private readonly ScanResults scanResults;

        #endregion

        #region ctor

        public RepositorySummaryReport(ScanResults scanResults)
        {
            // Null is accepted here; the model's properties then yield DateTime.MinValue, zero or
            // null.
            this.scanResults = scanResults;
        }
        #endregion

        #region Implementation of IRepositorySummaryReport

        /// <inheritdoc />
        public IList<SummaryReportModel> GetDataSource()
        {
            return new List<SummaryReportModel> { new SummaryReportModel(scanResults) };
        }

        #endregion
    }
}
