/*
 * Immutable records carrying a product approval's related products and product group, standard and
 * CPR group ids, with separate but identically shaped create and update records.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public sealed record ProductApprovalCreateRelationValues(
    IReadOnlyList<ProductApprovalProductValue> Products,
    IReadOnlyList<int> ProductGroupIds,
    IReadOnlyList<int> ProductStandardIds,
    IReadOnlyList<int> CprGroupIds);

public sealed record ProductApprovalUpdateRelationValues(
    IReadOnlyList<ProductApprovalProductValue> Products,
    IReadOnlyList<int> ProductGroupIds,
    IReadOnlyList<int> ProductStandardIds,
    IReadOnlyList<int> CprGroupIds);

/// <summary>
/// ExistingProductId is nullable, so a product entry need not carry an existing product id.
/// </summary>
public sealed record ProductApprovalProductValue(
    int? ExistingProductId,
    string Name,
    string EnName,
    IReadOnlyList<int> CompanyIds);
