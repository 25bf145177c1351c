namespace CertAdmin.Domain.Utility;

public enum ApplicationInternalWorkflowStage
{
}
