/*
 * Sets up checklist creation for a revision portfolio entry. A scope record holds the employee,
 * their portfolio access and the creator name. A result record pairs the checklist with a created
 * flag. A static class of failure factories wraps each fixed user-facing message in a Result of
 * one kind, so every caller returns the same text and status for the same failure.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.ProductApprovals;
using CertAdmin.Domain;
using Microsoft.Extensions.Logging;
using System;

namespace CertAdmin.Application.Features.RevisionChecklists;

public sealed record RevisionPortfolioChecklistCreateScope(
    int EmployeeId,
    RevisionPortfolioAccess RevisionPortfolioAccess,
    string CreatedBy);

public sealed record RevisionPortfolioChecklistCreation(
    RevisionChecklistDto Checklist,
    bool Created)
{
    /// <summary>
    /// Redeclaring the positional property adds a null check that runs at construction, so a
    /// creation result can never hold a null checklist; Created has no such check.
    /// </summary>
    public RevisionChecklistDto Checklist { get; } = Checklist ?? throw new ArgumentNullException(nameof(Checklist));
}

public static class RevisionPortfolioChecklistCreationFailure
{
    public const string InvalidApprovalId = "Ugyldig id";
    public const string InvalidTemplateId = "Fant ikke valgt sjekklistemal";
    public const string ApprovalNotFound = "Fant ikke produktdokumentasjonen";
    public const string SelectedTemplateNotFound = "Fant ikke valgt sjekklistemal";
    public const string FiveYearTemplateNotFound = "Fant ingen mal for 5-årsrevisjon";
    public const string NotEligible = "Produktdokumentasjonen er ikke en gyldig revisjonsportefølje-rad";
    public const string NotAuthorized = "Du har ikke tilgang til å opprette sjekklisten.";

    /// <summary>
    /// Each factory pairs one message constant with one Result kind: bad input gives
    /// ValidationFailed, absent records give NotFound, and blocking state gives Conflict.
    /// </summary>
    public static Result<RevisionPortfolioChecklistCreation> InvalidApproval() =>
        Result.ValidationFailed<RevisionPortfolioChecklistCreation>(InvalidApprovalId);

    public static Result<RevisionPortfolioChecklistCreation> InvalidTemplate() =>
        Result.ValidationFailed<RevisionPortfolioChecklistCreation>(InvalidTemplateId);

    public static Result<RevisionPortfolioChecklistCreation> MissingApproval() =>
        Result.NotFound<RevisionPortfolioChecklistCreation>(ApprovalNotFound);

    public static Result<RevisionPortfolioChecklistCreation> MissingSelectedTemplate() =>
        Result.NotFound<RevisionPortfolioChecklistCreation>(SelectedTemplateNotFound);

    /// <summary>
    /// A missing five-year template is a Conflict, while a missing selected template is NotFound.
    /// </summary>
    public static Result<RevisionPortfolioChecklistCreation> MissingFiveYearTemplate() =>
        Result.Conflict<RevisionPortfolioChecklistCreation>(FiveYearTemplateNotFound);

    public static Result<RevisionPortfolioChecklistCreation> IneligibleApproval() =>
        Result.Conflict<RevisionPortfolioChecklistCreation>(NotEligible);

    /// <summary>
    /// Forbidden is a separate kind from the NotFound returned when the approval is absent.
    /// </summary>
    public static Result<RevisionPortfolioChecklistCreation> Forbidden() =>
        Result.Forbidden<RevisionPortfolioChecklistCreation>(NotAuthorized);
}
