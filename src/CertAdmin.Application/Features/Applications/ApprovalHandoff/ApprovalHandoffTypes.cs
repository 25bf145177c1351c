using CertAdmin.Application.Features.ProductApprovals;

namespace CertAdmin.Application.Features.Applications.ApprovalHandoff;

/// <summary>
/// Creates a product approval from an application: the application, the approval form, and the operation id
/// that makes a repeated request create nothing twice.
/// </summary>
public sealed record CreateApprovalFromApplicationCommand(
    Guid ApplicationId,
    string OperationId,
    ProductApprovalCreateDto ProductApproval);

/// <summary>The approval an application was handed off to.</summary>
public sealed record ApplicationApprovalHandoffResult(int ProductApprovalId);
