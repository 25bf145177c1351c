/*
 * Carries one check's result as an identifier, outcome and reason text.
 */
using CertAdmin.Domain.Entities;

namespace CertAdmin.Application.Features.Applications.Policies;

/// <summary>
/// Being a positional record, two checks are equal when all three values match.
/// </summary>
public sealed record ApplicationIntakeCheck(
    string Identifier,
    ApplicationIntakeCheckOutcome Outcome,
    string Reason);
