/*
 * Holds one slice of a weakness-type distribution chart: its caption, color and integer value.
 */
namespace SummaryReport.Models

{
    public class DistributionChartByWeaknessTypeModel
    {
        #region Properties

        public string Caption { get; set; }

        public string Color { get; set; }

        public int Value { get; set; }

        #endregion
    }
}
