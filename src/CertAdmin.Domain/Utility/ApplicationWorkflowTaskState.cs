/*
 * Open is 0, so a task state left at its default reads as Open.
 */
namespace CertAdmin.Domain.Utility;

public enum ApplicationWorkflowTaskState
{
    Open = 0,
    Done = 1
}
