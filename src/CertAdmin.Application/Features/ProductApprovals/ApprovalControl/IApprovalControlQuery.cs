/*
 * Read contract for approval control: GetSummaryAsync returns the overall summary, and
 * GetPageAsync returns one list page chosen by the page parameters.
 */
using CertAdmin.Application.Common.Contracts;

namespace CertAdmin.Application.Features.ProductApprovals.ApprovalControl;

      public interface IApprovalControlQuery
      {
          Task<ApprovalControlSummaryDto> GetSummaryAsync(CancellationToken cancellationToken = default);

          Task<ApprovalControlListPageDto> GetPageAsync(
              ApprovalControlListPageParams parameters,
              CancellationToken cancellationToken = default);
      }
