namespace CertAdmin.Domain.Utility;

public enum ApplicationWorkflowTaskState
{
    Done = 1
}
