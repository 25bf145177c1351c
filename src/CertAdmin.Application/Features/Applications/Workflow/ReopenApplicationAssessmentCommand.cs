/*
 * Carries a reopen request: required metadata, a reason, and an optional due date.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Applications.Workflow;

public sealed record ReopenApplicationAssessmentCommand(
    [property: Required] ApplicationAssessmentCommandMetadata Metadata,
    string Reason,
    DateTime? DueDate);
