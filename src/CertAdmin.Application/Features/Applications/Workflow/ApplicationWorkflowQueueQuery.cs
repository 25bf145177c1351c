/*
 * Bundles search text, task state, stage, due-date, deadline and handled-item filters with paging
 * and a view name into one immutable query value.
 */
using CertAdmin.Domain.Entities;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.DependencyInjection;

namespace CertAdmin.Application.Features.Applications.Workflow;

/// <summary>
/// Every parameter has a default, so a bare `new ApplicationWorkflowQueueQuery()` asks for page 1
/// of 25 in the "MyActions" view with handled items left out.
/// </summary>
public sealed record ApplicationWorkflowQueueQuery(
    string? Search = null,
    ApplicationWorkflowTaskState? TaskState = null,
    ApplicationInternalWorkflowStage? Stage = null,
    DateOnly? DueBefore = null,
    bool IncludeHandled = false,
    int Page = 1,
    int PageSize = 25,
    string View = "MyActions",
    ApplicationWorkflowDeadlineFilter? Deadline = null);
