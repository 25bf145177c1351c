/*
 * Derives one processing stage from an application's status, processed approval status id and
 * archive time, and classifies approval types. Archiving takes precedence over status.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications;

public static class ApplicationProcessingStagePolicy
{
    public static ApplicationProcessingStage Derive(
        ApplicationStatus status,
        int? processedApprovalStatusId,
        DateTime? archivedAt)
    {
        // Any non-null archive time returns Archived, even for a Draft or Cancelled status.
        if (archivedAt is not null)
        {
            return ApplicationProcessingStage.Archived;
        }

        return status switch
        {
            ApplicationStatus.Draft => ApplicationProcessingStage.Draft,
            ApplicationStatus.Submitted => ApplicationProcessingStage.Submitted,
            ApplicationStatus.Complete => processedApprovalStatusId == 1
                ? ApplicationProcessingStage.Issued
                : ApplicationProcessingStage.Decision,
            ApplicationStatus.Cancelled => ApplicationProcessingStage.Cancelled,
            _ => throw new ArgumentOutOfRangeException(nameof(status), status, "Unknown application status.")
        };
    }

    /// <summary>
    /// Every approval type except CreateSite counts as a product.
    /// </summary>
    public static bool IsProduct(ApprovalTypeId approvalTypeId)
    {
        return approvalTypeId is not ApprovalTypeId.CreateSite;
    }
}
