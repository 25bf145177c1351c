/*
 * Outcomes of workflow writes; Succeeded is zero, so an unset status reads as success.
 */
namespace CertAdmin.Application.Features.Applications;

public enum ApplicationWorkflowWriteStatus
{
    Succeeded,
    NotFound,
    Conflict
}
