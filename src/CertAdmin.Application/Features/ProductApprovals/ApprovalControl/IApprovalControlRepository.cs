/*
 * Repository steps for approval-control changes. LoadSelectionFactsAsync reads facts for a
 * selection, IsActiveHeadOfResearchAsync checks an employee id, and LoadTrackedApprovalsAsync
 * returns entities keyed by approval id. SaveChangesAsync takes no arguments, so it persists
 * changes made to objects the repository already holds.
 */
using CertAdmin.Application.Common.Contracts;
using CertAdmin.Application.Common.Results;
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.ProductApprovals.ApprovalControl;

      public interface IApprovalControlRepository
      {
          Task<List<ApprovalControlApprovalFact>> LoadSelectionFactsAsync(
              ApprovalControlSelection selection,
              CancellationToken cancellationToken = default);

          Task<bool> IsActiveHeadOfResearchAsync(
              int employeeId,
              CancellationToken cancellationToken = default);

          Task<IReadOnlyDictionary<int, ProductApproval>> LoadTrackedApprovalsAsync(
              IReadOnlyCollection<int> approvalIds,
              CancellationToken cancellationToken = default);

          Task SaveChangesAsync(CancellationToken cancellationToken = default);
      }
