/*
 * Read contract for checklist templates: a list with an optional ApprovalTypeId that defaults to
 * null, or one template by id as a nullable result.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.RevisionChecklists;

public interface IRevisionChecklistTemplateQuery
{
    Task<List<RevisionChecklistTemplateDto>> GetTemplatesAsync(
        ApprovalTypeId? approvalTypeId = null,
        CancellationToken cancellationToken = default);

    Task<RevisionChecklistTemplateDto?> GetTemplateAsync(
        int id,
        CancellationToken cancellationToken = default);
}
