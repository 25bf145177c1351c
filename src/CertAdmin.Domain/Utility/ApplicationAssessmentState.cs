namespace CertAdmin.Domain.Utility;

/// <summary>Where a project leader's assessment of an application stands.</summary>
public enum ApplicationAssessmentState
{
    Open,
    Submitted,
    ClarificationRequested,
    Cancelled
}
