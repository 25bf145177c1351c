
/*
 * Control-fee summary: average as double, median as decimal, and counts of project managers and
 * projects.
 */
namespace CertAdmin.Application.Features.ControlFees;

public class ControlFeeAggregateDto
{
    public double ControlFeeAverage { get; set; }
    public decimal ControlFeeMedian { get; set; }
    public int ProjectManagers { get; set; }
    public int Projects { get; set; }
}
