/*
 * Pairs a move outcome with the person's details, which default to null.
 */
namespace CertAdmin.Application.Features.Persons;

public sealed record PersonCompanyMoveResult(
    PersonCompanyMoveOutcome Outcome,
    PersonDetailsDto? Person = null);
