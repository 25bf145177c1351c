/*
 * Read-only services for person approvals: the change history and the next free number. The
 * history first looks up the approval's certified person, treating a null id as a missing
 * approval. It then asks the audit query for events of both the approval and that person. The
 * number lookup turns the query's candidate status into a Result.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.AuditEvents;

namespace CertAdmin.Application.Features.PersonApprovals;

/// <summary>
/// A person approval's change history, with the changes to its certified person.
/// </summary>
public sealed class PersonApprovalHistoryService(
    IPersonApprovalHistoryIdentityQuery identityQuery,
    IPersonApprovalAuditHistoryQuery historyQuery)
{
    public async Task<Result<AuditEventPageResult>> GetPersonApprovalHistoryAsync(
        int personApprovalId,
        int page = 1,
        int pageSize = 50,
        bool fetchAll = false,
        CancellationToken cancellationToken = default)
    {
        // A null certified-person id is the only sign that the approval does not exist.
        var certifiedPersonId = await identityQuery.GetCertifiedPersonIdAsync(personApprovalId, cancellationToken);
        if (certifiedPersonId is null)
        {
            return Result.NotFound<AuditEventPageResult>($"Fant ikke persongodkjenning med id: {personApprovalId}");
        }

        var result = await historyQuery.GetPersonApprovalHistoryAsync(
            personApprovalId, certifiedPersonId, page, pageSize, fetchAll, cancellationToken);
        // The query receives the raw page value, but the reported page is 1 when fetchAll is set
        // and otherwise clamped to at least 1. For example, page 0 or -3 reports page 1.
        return Result.Success(new AuditEventPageResult(
            result.Events, result.TotalCount, result.TotalPages, fetchAll ? 1 : Math.Max(1, page)));
    }
}

/// <summary>
/// The next free person-approval number of a discipline.
/// </summary>
public sealed class PersonApprovalNumberService(IPersonApprovalNumberQuery numberQuery)
{
    public async Task<Result<string>> GetNextNumberAsync(int approvalDisciplineId, CancellationToken cancellationToken = default)
    {
        var candidate = await numberQuery.GetNextNumberCandidateAsync(approvalDisciplineId, cancellationToken);
        // Only Available carries a number, hence the null-forgiving operator. Any status not named
        // here falls to the last arm, the conflict saying the series is used up.
        return candidate.Status switch
        {
            PersonApprovalNumberCandidateStatus.Available => Result.Success(candidate.Number!),
            PersonApprovalNumberCandidateStatus.DisciplineMissing =>
                Result.NotFound<string>($"Fant ikke fagområde med ID {approvalDisciplineId}."),
            PersonApprovalNumberCandidateStatus.MinimumMissing =>
                Result.Conflict<string>("Fagområdet har ikke noe startnummer for godkjenningsnumre."),
            PersonApprovalNumberCandidateStatus.InvalidRange =>
                Result.Conflict<string>("Nummerserien for fagområdet er ugyldig."),
            _ => Result.Conflict<string>("Nummerserien for fagområdet er brukt opp.")
        };
    }
}
