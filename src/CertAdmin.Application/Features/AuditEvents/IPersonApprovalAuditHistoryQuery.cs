/*
 * Declares audit history for one person approval, optionally narrowed by certified person id. It
 * uses the same paging defaults and fetchAll flag as the general audit list.
 */
namespace CertAdmin.Application.Features.AuditEvents;

public interface IPersonApprovalAuditHistoryQuery
{
    Task<AuditEventQueryPage> GetPersonApprovalHistoryAsync(
        int personApprovalId,
        int? certifiedPersonId = null,
        int page = 1,
        int pageSize = 50,
        bool fetchAll = false,
        CancellationToken cancellationToken = default);
}
