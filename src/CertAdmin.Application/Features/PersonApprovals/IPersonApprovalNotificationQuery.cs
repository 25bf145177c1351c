/*
 * Finds person approvals for notification as of a given date, by valid-to date or by missing
 * invoice, optionally limited to one discipline.
 */
namespace CertAdmin.Application.Features.PersonApprovals;

public interface IPersonApprovalNotificationQuery
{
    Task<List<PersonApprovalDto>> GetPersonApprovalsByValidToDateAsync(
        DateTime notificationDate,
        int? disciplineId,
        CancellationToken cancellationToken = default);

    Task<List<PersonApprovalDto>> GetPersonApprovalsWithMissingInvoiceAsync(
        DateTime notificationDate,
        int? disciplineId,
        CancellationToken cancellationToken = default);
}
