/*
 * Declares a contract that supplies summary report models as a list.
 */
using SummaryReport.Models;
using System.Collections.Generic;

namespace SummaryReport.Repositories
{
	public interface IRepositorySummaryReport
	{
		IList<SummaryReportModel> GetDataSource();
	}
}
