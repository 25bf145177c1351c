/*
 * Declares the contract for maintaining product approvals. It covers upserting control projects,
 * creating and updating approvals with optional scope products and collaborator assignments, and
 * adding or removing single scoped products. It also streams each stored entity kind. Adding or
 * removing a product returns a reference-state record rather than the changed entity.
 */
using CertAdmin.Domain.Entities;
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.ProductApprovals;

/// <summary>
/// One collaborator assignment, keyed by product and employee ids, with role and scope given as
/// free strings.
/// </summary>
public sealed record ProductApprovalCollaboratorAssignmentRequest(
    int ProductId,
    int EmployeeId,
    string Role,
    string AssignmentScope);

/// <summary>
/// Two flags plus six read-only id collections, returned by both AddProductAsync and
/// RemoveProductAsync.
/// </summary>
public sealed record ProductApprovalReferenceState(
    bool ControlProjectExists,
    bool HolderContactBelongsToHolder,
    IReadOnlyCollection<int> MissingEmployeeIds,
    IReadOnlyCollection<int> MissingProductGroupIds,
    IReadOnlyCollection<int> MissingProductStandardIds,
    IReadOnlyCollection<int> MissingCprGroupIds,
    IReadOnlyCollection<int> MissingCompanyIds,
    IReadOnlyCollection<int> ProductIdsOutsideApproval);

public interface IProductApprovalService
{
    Task<ControlProject> UpsertControlProjectAsync(
        ControlProject controlProject,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Both collections default to null, so a caller may pass only the approval.
    /// </summary>
    Task<ProductApproval> CreateApprovalAsync(
        ProductApproval approval,
        IReadOnlyCollection<ProductApprovalProduct>? scopeProducts = null,
        IReadOnlyCollection<ProductApprovalCollaboratorAssignmentRequest>? collaboratorAssignments = null,
        CancellationToken cancellationToken = default);

    Task<ProductApproval> UpdateApprovalAsync(
        ProductApproval approval,
        IReadOnlyCollection<ProductApprovalProduct>? scopeProducts = null,
        IReadOnlyCollection<ProductApprovalCollaboratorAssignmentRequest>? collaboratorAssignments = null,
        CancellationToken cancellationToken = default);

    Task<ProductApprovalReferenceState> AddProductAsync(
        ProductApprovalProduct scopeProduct,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Identifies the product by approval kind, control project id and product id, not by an entity
    /// instance as AddProductAsync does.
    /// </summary>
    Task<ProductApprovalReferenceState> RemoveProductAsync(
        int approvalKind,
        int controlProjectId,
        int productId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Each enumeration takes only a cancellation token and no filter, and yields items
    /// asynchronously as they are produced.
    /// </summary>
    IAsyncEnumerable<ControlProject> EnumerateControlProjectsAsync(
        CancellationToken cancellationToken = default);

    IAsyncEnumerable<ProductApproval> EnumerateApprovalsAsync(
        CancellationToken cancellationToken = default);

    IAsyncEnumerable<ProductApprovalProduct> EnumerateScopeProductsAsync(
        CancellationToken cancellationToken = default);

    IAsyncEnumerable<ProductApprovalCollaborator> EnumerateCollaboratorsAsync(
        CancellationToken cancellationToken = default);

    IAsyncEnumerable<ProductApprovalComment> EnumerateCommentsAsync(
        CancellationToken cancellationToken = default);
}
