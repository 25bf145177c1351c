/*
 * The control-costs report result: two decimal totals plus the array of per-project rows.
 */
namespace CertAdmin.Application.Features.Reports;

public class ControlCostsResponse
{
    public decimal SumControlFees { get; set; }
    public decimal SumYearlyFees { get; set; }
    public ControlCostsListItem[] List { get; set; }
}
