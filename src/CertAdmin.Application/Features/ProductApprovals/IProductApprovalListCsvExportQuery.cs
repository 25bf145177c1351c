/*
 * Builds a CSV export of product approvals as raw bytes, using the same page parameters as the
 * list query.
 */
using CertAdmin.Application.Common.Contracts;
using Microsoft.Extensions.Logging;

namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalListCsvExportQuery
{
    Task<byte[]> ExportProductApprovalsCsvAsync(
        ProductApprovalListPageParams parameters,
        CancellationToken cancellationToken = default);
}
