/*
 * Declares read-only facts about a submission: its nullable mutation state, whether an approval id
 * exists, and a nullable string describing a processed-approval conflict between one submission
 * and one approval.
 */
namespace CertAdmin.Application.Features.Applications;

public interface IApplicationSubmissionMutationFacts
{
    Task<ApplicationSubmissionMutationState?> GetStateAsync(Guid id, CancellationToken cancellationToken = default);

    Task<bool> ApprovalExistsAsync(int approvalId, CancellationToken cancellationToken = default);

    Task<string?> FindProcessedApprovalConflictAsync(Guid submissionId, int approvalId, CancellationToken cancellationToken = default);
}
