/*
 * Immutable records that carry a product approval's searchable fields, flattened for a search
 * index. Linked products, each with its manufacturer names, and product groups are nested as
 * read-only lists.
 */
namespace CertAdmin.Application.Features.ProductApprovals.Indexing;

public sealed record ProductApprovalSearchIndexDocument(
    int Id,
    string Number,
    string PrefixedNumber,
    int TypeId,
    string Name,
    string EnName,
    string Description,
    string EnDescription,
    int ApprovalTypeId,
    string Holder,
    int StatusId,
    DateTime? IssuedDate,
    DateTime? ValidToDate,
    IReadOnlyList<ProductApprovalSearchIndexedProduct> Products,
    IReadOnlyList<ProductApprovalSearchIndexedProductGroup> ProductGroups);

public sealed record ProductApprovalSearchIndexedProduct(
    int Id,
    string Name,
    IReadOnlyList<string> Manufacturers);

public sealed record ProductApprovalSearchIndexedProductGroup(
    int Id,
    string Name,
    string EnName);
