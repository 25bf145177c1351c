/*
 * Declares submission reads that each take an ApplicationReadAccessScope: a list built from
 * ApplicationSubmissionListParams, and a detail by Guid that may be null.
 */
namespace CertAdmin.Application.Features.Applications;

public interface IApplicationSubmissionQuery
{
    Task<ApplicationSubmissionListResultDto> ListAsync(
        ApplicationSubmissionListParams query,
        ApplicationReadAccessScope accessScope,
        CancellationToken cancellationToken = default);

    Task<ApplicationSubmissionDetailDto?> GetAsync(
        Guid id,
        ApplicationReadAccessScope accessScope,
        CancellationToken cancellationToken = default);
}
