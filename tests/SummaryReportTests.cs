/*
 * Builds the scan summary report from scan results and checks the charts: each point's argument,
 * value and colour, and the legend's custom items. Generate passes the ScanResults through
 * RepositorySummaryReport into SummaryReportGenerator and casts the result to ScanSummaryReport,
 * the same path for parsed data and for null.
 */
using System.Drawing;
using System.Linq;
using DevExpress.XtraReports.UI;
using Newtonsoft.Json;
using ProductModels;
using SummaryReport;
using SummaryReport.Repositories;
using Xunit;

namespace Tests
{
    public class SummaryReportTests
    {
        /// <summary>
        /// AccountsCount is 5 while four accounts are listed; the non-weak count of 3 is 5 minus
        /// the 2 weak accounts, so it follows AccountsCount.
        /// </summary>
        private const string ScanJson = @"{ 'ScanEndTime': '2026-12-01T10:00:00Z', 'DomainName': 'corp.example.com', 'AccountsCount': 5, 'VulnerabilitiesCount': 6,
            'Accounts': [
                { 'HasWeakPassword': true, 'HasBreachedPassword': true },
                { 'HasWeakPassword': true, 'HasNonUniquePassword': true, 'HasLMHash': true },
                { 'HasEmptyPassword': true, 'PasswordNotRequired': true },
                { } ] }";

        /// <summary>
        /// Formats each point as argument=value plus its colour in HTML form, so expectations
        /// compare as plain strings.
        /// </summary>
        private static string[] Points(XRChart chart) =>
            chart.Series[0].Points.Select(p => $"{p.Argument}={p.Value} {ColorTranslator.ToHtml(p.Color)}").ToArray();

        private static string[] Legend(XRChart chart) =>
            chart.Legend.CustomItems.Select(i => $"{i.Text} {ColorTranslator.ToHtml(i.MarkerColor)}").ToArray();

        private static ScanSummaryReport Generate(ScanResults scanResults)
        {
            return (ScanSummaryReport)new SummaryReportGenerator(new RepositorySummaryReport(scanResults)).Execute();
        }

        [Fact]
        public void ReportChartsCountAccountsPerWeaknessTypeWithTheirColours()
        {
            var report = Generate(JsonConvert.DeserializeObject<ScanResults>(ScanJson));

            string[] byType = Points(report.ChartByWeaknessType);
            // The weakness chart has twelve points, one per type, including types with zero
            // accounts such as exposed passwords.
            Assert.Equal(12, byType.Length);
            Assert.Equal("Weak password=2 #9999FF", byType[0]);
            Assert.Contains("Non unique Password=1 #DD4498", byType);
            Assert.Contains("Empty Password=1 #CC6611", byType);
            Assert.Contains("LM Hashes=1 #DD66A6", byType);
            Assert.Contains("Breached password=1 #7DFF8C", byType);
            Assert.Contains("Exposed password=0 #3F9FFC", byType);
            Assert.Equal(12, Legend(report.ChartByWeaknessType).Length);
            // Legend texts put ' : ' between name and count and share the point's colour.
            Assert.Equal("Weak password : 2 #9999FF", Legend(report.ChartByWeaknessType)[0]);

            Assert.Equal(new[] { "Weak password=2 #FEFF02", "Non weak password=3 #3398EB" }, Points(report.ChartWeakPassword));
            Assert.Equal(new[] { "Weak password : 2 #FEFF02", "Non weak password : 3 #3398EB" }, Legend(report.ChartWeakPassword));
        }

        [Fact]
        public void FillingAChartAgainLeavesNoStalePoints()
        {
            var report = Generate(JsonConvert.DeserializeObject<ScanResults>(ScanJson));
            // CreateDocument fills the charts again; the counts stay at 2 points and 12 legend
            // items, so earlier content is cleared before refilling.
            report.CreateDocument();
            Assert.Equal(2, report.ChartWeakPassword.Series[0].Points.Count);
            Assert.Equal(12, report.ChartByWeaknessType.Legend.CustomItems.Count);
        }

        [Fact]
        public void NullScanResultsGiveZeroCounts()
        {
            // A null ScanResults is accepted and every count comes out zero.
            var report = Generate(null);
            Assert.All(report.ChartByWeaknessType.Series[0].Points, p => Assert.Equal("0", p.Value));
            Assert.Equal(new[] { "0", "0" }, report.ChartWeakPassword.Series[0].Points.Select(p => p.Value));
        }
    }
}
