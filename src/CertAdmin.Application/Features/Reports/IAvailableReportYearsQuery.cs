/*
 * Returns the years that reports are available for, as a list of year numbers.
 */
namespace CertAdmin.Application.Features.Reports;

public interface IAvailableReportYearsQuery
{
    Task<List<int>> GetAvailableYearsAsync(CancellationToken cancellationToken);
}
