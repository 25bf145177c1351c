/*
 * Records holding the approval, company and section identifiers for checklist attachment storage,
 * and a list of deleted storage keys.
 */
namespace CertAdmin.Application.Features.RevisionChecklists;

public sealed record RevisionChecklistAttachmentStorageContext(
    int ApprovalId,
    string ApprovalNumber,
    int? CompanyId,
    string? CompanyName,
    int SectionId);

public sealed record RevisionChecklistDeletedStorageKeys(IReadOnlyList<string> StorageKeys)
{
    /// <summary>
    /// Redeclaring the property makes construction with a null list throw ArgumentNullException
    /// instead of storing null.
    /// </summary>
    public IReadOnlyList<string> StorageKeys { get; } = StorageKeys
        ?? throw new ArgumentNullException(nameof(StorageKeys));
}
