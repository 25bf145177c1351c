namespace CertAdmin.Domain.Utility;

/// <summary>Where a follow-up with the applicant stands.</summary>
public enum ApplicationFollowUpState
{
    AwaitingApplicant,
    AwaitingReview,
    Closed,
    Cancelled
}
