/*
 * Internal workflow stages are numbered implicitly from zero, so the default value is Intake.
 */
namespace CertAdmin.Domain.Utility;

public enum ApplicationInternalWorkflowStage
{
    Intake,
    Assessment,
    Decision,
    Completed,
    Rejected
}
