/*
 * Builds a revision-portfolio checklist for an approval, either from a template the caller picks
 * or from the 5-year template of the approval's type. The facade only delegates. The 5-year path
 * reuses the template service's internal CreateAsync, handing it a start date and a
 * template-lookup delegate. That shared path validates the approval and access, and returns an
 * existing checklist unchanged with Created false. Otherwise it resolves the template, stages the
 * new checklist inside a transaction, then reloads it and returns it with Created true.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;

namespace CertAdmin.Application.Features.RevisionChecklists;

/// <summary>
/// Creates the checklist of a revision-portfolio row, from a chosen template or from the approval type's
/// 5-year template.
/// </summary>
public sealed class RevisionPortfolioChecklistCreationService(
    RevisionPortfolioChecklistTemplateCreationService templateCreation,
    RevisionPortfolioFiveYearChecklistCreationService fiveYearCreation) : IRevisionPortfolioChecklistCreationService
{
    public Task<Result<RevisionPortfolioChecklistCreation>> CreateFromTemplateAsync(
        int approvalId, int templateId, DateTime startDate, RevisionPortfolioChecklistCreateScope scope, CancellationToken cancellationToken) =>
        templateCreation.CreateAsync(approvalId, templateId, startDate, scope, cancellationToken);

    public Task<Result<RevisionPortfolioChecklistCreation>> CreateFiveYearAsync(
        int approvalId, RevisionPortfolioChecklistCreateScope scope, CancellationToken cancellationToken) =>
        fiveYearCreation.CreateAsync(approvalId, scope, cancellationToken);
}

/// <summary>
/// Creates a revision-portfolio checklist from a chosen template. Both creations share its steps: the
/// approval must exist, be the caller's and be a revision-portfolio row; an existing checklist is returned as
/// it is; else the template becomes the approval's checklist, each task due its template offset after the
/// start date.
/// </summary>
public sealed class RevisionPortfolioChecklistTemplateCreationService(
    IRevisionChecklistTemplateQuery templateQuery,
    IRevisionPortfolioChecklistQuery portfolioQuery,
    IRevisionChecklistAccessQuery accessQuery,
    IRevisionChecklistMutationRepository mutationRepository,
    IUnitOfWork unitOfWork,
    TimeProvider timeProvider)
{
    public async Task<Result<RevisionPortfolioChecklistCreation>> CreateAsync(
        int approvalId, int templateId, DateTime startDate, RevisionPortfolioChecklistCreateScope scope, CancellationToken cancellationToken)
    {
        // A template ID is rejected here only when the approval ID is positive, so an invalid
        // approval wins. With approvalId 0 and templateId 0 the shared path returns
        // InvalidApproval; with approvalId 5 and templateId 0 this line returns InvalidTemplate.
        if (templateId <= 0 && approvalId > 0)
        {
            return RevisionPortfolioChecklistCreationFailure.InvalidTemplate();
        }

        // The lookup delegate ignores the approval context and maps a missing template to NotFound
        // with the selected-template message.
        return await CreateAsync(approvalId, scope, startDate, async (_, token) =>
            await templateQuery.GetTemplateAsync(templateId, token) is { } template
                ? Result.Success(template)
                : Result.NotFound<RevisionChecklistTemplateDto>(RevisionPortfolioChecklistCreationFailure.SelectedTemplateNotFound),
            cancellationToken);
    }

    /// <summary>
    /// The check order decides which failure callers see: invalid ID, missing approval, forbidden,
    /// excluded routing, then an existing checklist. The template is fetched last, so an approval
    /// that already has a checklist succeeds even when its template cannot be found.
    /// </summary>
    internal async Task<Result<RevisionPortfolioChecklistCreation>> CreateAsync(
        int approvalId,
        RevisionPortfolioChecklistCreateScope scope,
        DateTime startDate,
        Func<RevisionPortfolioApprovalContext, CancellationToken, Task<Result<RevisionChecklistTemplateDto>>> findTemplate,
        CancellationToken cancellationToken)
    {
        if (approvalId <= 0)
        {
            return RevisionPortfolioChecklistCreationFailure.InvalidApproval();
        }

        var approval = await portfolioQuery.GetApprovalContextAsync(approvalId, cancellationToken);
        if (approval is null)
        {
            return RevisionPortfolioChecklistCreationFailure.MissingApproval();
        }

        // Access is checked only after the approval is known to exist, so an unknown approval
        // reports missing rather than forbidden.
        if (!await accessQuery.CanCreateForApprovalAsync(approvalId, scope.RevisionPortfolioAccess, cancellationToken))
        {
            return RevisionPortfolioChecklistCreationFailure.Forbidden();
        }

        if (approval.RevisionPortfolioRoutingMode == Domain.Utility.RevisionPortfolioRoutingMode.Excluded)
        {
            return RevisionPortfolioChecklistCreationFailure.IneligibleApproval();
        }

        // An existing checklist is returned as Success with Created false, and nothing is written.
        if (await portfolioQuery.GetExistingChecklistAsync(approvalId, cancellationToken) is { } existing)
        {
            return Result.Success(new RevisionPortfolioChecklistCreation(existing, Created: false));
        }

        var template = await findTemplate(approval, cancellationToken);
        // A template failure is passed on with its own Failure: NotFound or Conflict, depending on
        // the delegate.
        if (template is Result<RevisionChecklistTemplateDto>.Failed failed)
        {
            return new Result<RevisionPortfolioChecklistCreation>.Failed(failed.Failure);
        }

        // Only the staging runs inside the transaction; the reads above run outside it. The
        // returned true is not used.
        await unitOfWork.ExecuteInTransactionAsync(_ =>
        {
            // The creation time comes from the UTC clock, the checklist is created active, and
            // scope.CreatedBy fills both the DTO's creator and the approver argument.
            mutationRepository.StageCreateRevisionChecklist(
                ToChecklist(approvalId, template.Value, startDate, scope.CreatedBy),
                timeProvider.GetUtcNow().UtcDateTime,
                true,
                scope.CreatedBy);
            return Task.FromResult(true);
        }, cancellationToken);

        // Rereads through the same portfolio query as the existing-checklist case; a null here
        // throws instead of returning a failure.
        var created = await portfolioQuery.GetExistingChecklistAsync(approvalId, cancellationToken)
            ?? throw new InvalidOperationException($"The checklist of approval {approvalId} committed but could not be reloaded.");
        return Result.Success(new RevisionPortfolioChecklistCreation(created, Created: true));
    }

    /// <summary>
    /// Copies the template into a create DTO, turning null names, section titles and task
    /// descriptions into empty strings and marking every section and task IsFromTemplate. A due
    /// date is midnight of the start date plus the task's offset: a start at 14:30 with
    /// DueDaysFromStart 30 gives midnight 30 days later, and a null offset leaves the due date
    /// null.
    /// </summary>
    private static RevisionChecklistCreateDto ToChecklist(int approvalId, RevisionChecklistTemplateDto template, DateTime startDate, string createdBy) => new()
    {
        ApprovalId = approvalId,
        Title = template.Name ?? string.Empty,
        CreatedBy = createdBy,
        IsActive = true,
        Sections = template.Sections.Select(section => new RevisionChecklistSectionCreateDto
        {
            SectionNumber = section.SectionNumber,
            Title = section.Title ?? string.Empty,
            ExternalTitle = section.ExternalTitle,
            ExternalDescription = section.ExternalDescription,
            IsInternal = section.IsInternal,
            IsLocked = section.IsLocked,
            IsFromTemplate = true,
            Tasks = section.Tasks.Select(task => new RevisionChecklistTaskCreateDto
            {
                Description = task.Description ?? string.Empty,
                ExternalDescription = task.ExternalDescription,
                IsInternal = task.IsInternal,
                AssignedTo = task.AssignedTo,
                ProjectLeaderApproved = task.ProjectLeaderApproved,
                QualityAssurerApproved = task.QualityAssurerApproved,
                RequiresDocument = task.RequiresDocument,
                IsLocked = task.IsLocked,
                Order = task.Order,
                IsFromTemplate = true,
                DueDate = task.DueDaysFromStart is int days ? startDate.Date.AddDays(days) : null
            }).ToList()
        }).ToList()
    };
}

/// <summary>Creates a revision-portfolio checklist from the approval type's 5-year template, starting today.</summary>
public sealed class RevisionPortfolioFiveYearChecklistCreationService(
    RevisionPortfolioChecklistTemplateCreationService templateCreation,
    IRevisionPortfolioChecklistQuery portfolioQuery,
    TimeProvider timeProvider)
{
    /// <summary>
    /// The start date is the local date from TimeProvider.GetLocalNow, not UTC. A type with no
    /// 5-year template is a Conflict, whereas a missing chosen template is NotFound.
    /// </summary>
    public async Task<Result<RevisionPortfolioChecklistCreation>> CreateAsync(
        int approvalId, RevisionPortfolioChecklistCreateScope scope, CancellationToken cancellationToken) =>
        await templateCreation.CreateAsync(approvalId, scope, timeProvider.GetLocalNow().Date, async (approval, token) =>
            await portfolioQuery.GetFiveYearTemplateAsync(approval.ApprovalTypeId, token) is { } template
                ? Result.Success(template)
                : Result.Conflict<RevisionChecklistTemplateDto>(RevisionPortfolioChecklistCreationFailure.FiveYearTemplateNotFound),
            cancellationToken);
}
