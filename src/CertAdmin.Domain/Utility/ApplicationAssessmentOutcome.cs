/*
 * An assessment either supports or opposes; values start at 1, so zero is undefined.
 */
namespace CertAdmin.Domain.Utility;

public enum ApplicationAssessmentOutcome
{
    Supports = 1,
    Opposes = 2
}
