/*
 * Three deadline filters for the workflow queue. The values are implicit and follow declaration
 * order.
 */
namespace CertAdmin.Application.Features.Applications.Workflow;

public enum ApplicationWorkflowDeadlineFilter
{
    Overdue,
    Today,
    WithoutDeadline
}
