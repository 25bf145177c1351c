namespace CertAdmin.Domain.Utility;

public enum ApplicationAssessmentOutcome
{
}
