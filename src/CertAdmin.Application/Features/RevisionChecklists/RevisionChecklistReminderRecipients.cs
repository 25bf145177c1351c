/*
 * Identifies an approval and its reminder recipients: the holder, an optional holder email, and
 * copy addresses.
 */
namespace CertAdmin.Application.Features.RevisionChecklists;

public sealed record RevisionChecklistReminderRecipients(
    int ApprovalId,
    string ApprovalLabel,
    string ApprovalName,
    string HolderName,
    string? HolderEmail,
    IReadOnlyList<string> CopyEmails);
