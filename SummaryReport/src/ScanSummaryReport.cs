/*
 * Builds the scan summary report's two pie charts just before the document is produced. The
 * constructor subscribes BeforePrint, and each chart property holds its own chart created with one
 * empty series. The handler takes the first SummaryReportModel from DataSource. It turns the list
 * counts into caption, value and color tuples and hands each set to ReportUtils.FillPieChart. A
 * missing model gives zero in every point, not an error.
 */
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using ProductModels;
using SummaryReport.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SummaryReport {
    /// <summary>
    /// The scan summary report, bound to the SummaryReportModel rows. When the document is created,
    /// its two pie charts are filled from the first row: the accounts per weakness type, and weak
    /// against non-weak passwords.
    /// </summary>
    public class ScanSummaryReport : XtraReport {
        public ScanSummaryReport() {
            // BeforePrint runs each time the document is created, so the charts follow whatever
            // DataSource holds at that moment.
            this.BeforePrint += this.ScanSummaryReport_BeforePrint;
        }

        /// <summary>
        /// Each property initializer calls CreatePieChart once per report, so the two properties
        /// never share a chart.
        /// </summary>
        public XRChart ChartByWeaknessType { get; } = CreatePieChart();

        public XRChart ChartWeakPassword { get; } = CreatePieChart();

        /// <summary>
        /// One point per weakness type; without scan results every count is zero.
        /// </summary>
        private static List<DistributionChartByWeaknessTypeModel> GetDistributionByWeaknessType(SummaryReportModel model) {
            // The list order is the order of the points passed to the chart. With model null,
            // every ?. yields null, and Point turns that into 0.
            return new List<DistributionChartByWeaknessTypeModel> {
                Point(Properties.Resources.IDS_WeakPassword, model?.AccountsWithWeakPassword, InternalSettings.IDS_ChartWeaknessType_WeakPasswordColor),
                Point(Properties.Resources.IDS_NonUniquePassword, model?.AccountsWithNonUniquePassword, InternalSettings.IDS_ChartWeaknessType_NonUniquePasswordColor),
                Point(Properties.Resources.IDS_EmptyPassword, model?.AccountsWithEmptyPassword, InternalSettings.IDS_ChartWeaknessType_EmptyPasswordColor),
                Point(Properties.Resources.IDS_ClearTextPassword, model?.AccountsWithClearTextPassword, InternalSettings.IDS_ChartWeaknessType_ClearPasswordColor),
                Point(Properties.Resources.IDS_PasswordNeverExpires, model?.AccountsWithPasswordNeverExpire, InternalSettings.IDS_ChartWeaknessType_PasswordNeverExpiresColor),
                Point(Properties.Resources.IDS_PasswordNotRequired, model?.AccountsWithPasswordNotRequired, InternalSettings.IDS_ChartWeaknessType_PasswordNotRequiredColor),
                Point(Properties.Resources.IDS_LMHashes, model?.AccountsWithLmHash, InternalSettings.IDS_ChartWeaknessType_LMHashColor),
                Point(Properties.Resources.IDS_AESKeysMissing, model?.AccountsWithAESKeysMissing, InternalSettings.IDS_ChartWeaknessType_AESKeysMissingColor),
                Point(Properties.Resources.IDS_KerberosDESOnly, model?.AccountsWithDesEncryptionOnly, InternalSettings.IDS_ChartWeaknessType_DESEncryptionOnlyColor),
                Point(Properties.Resources.IDS_KerberosPreAuthenticationMissing, model?.AccountsWithPreAuthenticationMissing, InternalSettings.IDS_ChartWeaknessType_PreAuthNotRequiredColor),
                Point(Properties.Resources.IDS_BreachedPassword, model?.AccountsWithBreachedPasswords, InternalSettings.IDS_ChartWeaknessType_BreachedPasswordColor),
                Point(Properties.Resources.IDS_ExposedPassword, model?.AccountsWithExposedPasswords, InternalSettings.IDS_ChartWeaknessType_ExposedPasswordColor),
            };
        }

        private static DistributionChartByWeaknessTypeModel Point(string caption, List<AccountInfo> accounts, string color) {
            // A null account list counts as 0, and otherwise the list length is the value.
            return new DistributionChartByWeaknessTypeModel { Caption = caption, Value = accounts?.Count ?? 0, Color = color };
        }

        private static XRChart CreatePieChart() {
            var chart = new XRChart();
            chart.Series.Add(new Series());
            return chart;
        }

        private void ScanSummaryReport_BeforePrint(object sender, EventArgs e) {
            // A DataSource that is not a SummaryReportModel sequence, or is empty, gives null
            // here. Rows after the first are ignored.
            SummaryReportModel model = (this.DataSource as IEnumerable<SummaryReportModel>)?.FirstOrDefault();

            ReportUtils.FillPieChart(this.ChartByWeaknessType,
                GetDistributionByWeaknessType(model).Select(p => Tuple.Create(p.Caption, p.Value, p.Color)).ToList());

            // For example, AccountsCount 40 with 6 weak-password accounts gives slices of 6 and
            // 34.
            int weak = model?.AccountsWithWeakPassword?.Count ?? 0;
            ReportUtils.FillPieChart(this.ChartWeakPassword, new List<Tuple<string, int, string>> {
                Tuple.Create(Properties.Resources.IDS_WeakPassword, weak, InternalSettings.IDS_ChartWeakPassword_WeakPasswordColor),
                Tuple.Create(Properties.Resources.IDS_NonWeakPassword, (model?.AccountsCount ?? 0) - weak, InternalSettings.IDS_ChartWeakPassword_StrongPasswordColor),
            });
        }
    }
}
