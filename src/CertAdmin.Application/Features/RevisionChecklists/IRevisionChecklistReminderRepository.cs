/*
 * Reminder contract: find candidate tasks for a given date, and load recipient sets for a
 * collection of approval ids.
 */
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.RevisionChecklists;

public interface IRevisionChecklistReminderRepository
{
    Task<IReadOnlyList<RevisionChecklistTask>> GetReminderCandidatesAsync(
        DateOnly today,
        CancellationToken cancellationToken);

    Task<IReadOnlyList<RevisionChecklistReminderRecipients>> GetRecipientsAsync(
        IReadOnlyCollection<int> approvalIds,
        CancellationToken cancellationToken);
}
