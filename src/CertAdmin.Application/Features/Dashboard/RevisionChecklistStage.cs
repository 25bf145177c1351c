/*
 * Holds one checklist section's task counts; a section with zero tasks never counts as complete.
 */
namespace CertAdmin.Application.Features.Dashboard;

public sealed record RevisionChecklistStage(
    int SectionNumber,
    string Title,
    int TotalTasks,
    int CompletedTasks,
    int OverdueTasks)
{
    public int IncompleteTasks => TotalTasks - CompletedTasks;

    public bool IsComplete => TotalTasks > 0 && CompletedTasks >= TotalTasks;
}
