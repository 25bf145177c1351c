/*
 * Holds two command records that change who leads an assessment, or when it is due.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Applications.Workflow;

public sealed record ReassignApplicationAssessmentCommand(
    [property: Required] ApplicationAssessmentCommandMetadata Metadata,
    int NewProjectLeaderId,
    string Reason,
    DateTime? DueDate);

/// <summary>
/// DueDate is nullable here, so this command can carry no date at all.
/// </summary>
public sealed record SetApplicationAssessmentDueDateCommand(
    [property: Required] ApplicationAssessmentCommandMetadata Metadata,
    DateTime? DueDate,
    string Reason);
