/*
 * Carries a cancellation request: required assessment metadata plus a free-text reason string.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Applications.Workflow;

public sealed record CancelApplicationAssessmentCommand(
    [property: Required] ApplicationAssessmentCommandMetadata Metadata,
    string Reason);
