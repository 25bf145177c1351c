/*
 * Approve the opinion or request a correction; values start at 1, so zero names neither.
 */
namespace CertAdmin.Domain.Utility;

public enum ApplicationResearchRecommendationOutcome
{
    ApproveOpinion = 1,
    RequestCorrection = 2
}
