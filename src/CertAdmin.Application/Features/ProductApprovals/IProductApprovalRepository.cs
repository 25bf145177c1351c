/*
 * Repository for the product approval aggregate. It reads reference state for a query, loads an
 * approval by id, checks that a number is free, adds a new approval with its relations and returns
 * an int, and saves changes to an existing approval.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalRepository
{
    Task<ProductApprovalReferenceState> GetReferenceStateAsync(
        ProductApprovalReferenceQuery query,
        CancellationToken cancellationToken);

    Task<ProductApproval> GetByIdAsync(int id, CancellationToken cancellationToken);

    /// <summary>
    /// The nullable excludeApprovalId names an approval to leave out of the check, such as the one
    /// being edited. The method returns no value, so a taken number can only be reported by
    /// throwing.
    /// </summary>
    Task EnsureNumberIsAvailableAsync(
        ApprovalTypeId approvalTypeId,
        string number,
        int? excludeApprovalId,
        CancellationToken cancellationToken);

    Task<int> AddAsync(
        ProductApproval productApproval,
        ProductApprovalCreateRelationValues relations,
        CancellationToken cancellationToken);

    /// <summary>
    /// Unlike AddAsync, SaveAsync returns a Result wrapping the mutation. It also takes the editing
    /// employee's nullable id, the status propagation choice and any valid-to extension change.
    /// </summary>
    Task<Result<ProductApprovalUpdateMutation>> SaveAsync(
        ProductApproval productApproval,
        ProductApprovalUpdateRelationValues relations,
        int? changedByEmployeeId,
        ProductApprovalStatusPropagation statusPropagation,
        ProductApprovalValidToExtensionChange validToExtension,
        CancellationToken cancellationToken);
}
