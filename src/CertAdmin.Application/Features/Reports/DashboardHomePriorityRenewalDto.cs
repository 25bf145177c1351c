/*
 * Carries a renewal's intent, which may be null, and whether a response is still awaited.
 */
namespace CertAdmin.Application.Features.Reports;

public class DashboardHomePriorityRenewalDto
{
    public string? Intent { get; set; }
    public bool WaitingForResponse { get; set; }
}
