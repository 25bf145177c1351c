/*
 * Immutable record pairing an approval's id and number with an optional company id and name.
 */
namespace CertAdmin.Application.Features.Documents;

public sealed record ApprovalDocumentStorageContext(
    int ApprovalId,
    string ApprovalNumber,
    int? CompanyId,
    string? CompanyName);
