/*
 * An enum with no named members; only casts give it values.
 */
namespace CertAdmin.Domain.Utility;

public enum ApplicationWorkflowTaskType
{
}
