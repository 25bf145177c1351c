using CertAdmin.Application.Common.Results;
using CertAdmin.Domain.Utility;
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.RevisionChecklists;

/// <summary>
/// Edit DTO for a revision checklist template.
/// </summary>
public class RevisionChecklistTemplateUpdateDto
{
    /// <summary>
    /// Approval type this template supports.
    /// </summary>
    [Required]
    public ApprovalTypeId ApprovalTypeId { get; set; }

    /// <summary>
    /// Template title.
    /// </summary>
    [Required]
    [MaxLength(250)]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Optional template description.
    /// </summary>
    [MaxLength(1_000)]
    public string? Description { get; set; }

    /// <summary>
    /// Optional title shown to external approvers.
    /// </summary>
    [MaxLength(250)]
    public string? ExternalTitle { get; set; }

    /// <summary>
    /// Optional description shown to external approvers.
    /// </summary>
    [MaxLength(1_000)]
    public string? ExternalDescription { get; set; }

    /// <summary>
    /// Template sections and tasks.
    /// </summary>
    public List<RevisionChecklistTemplateSectionDto> Sections { get; set; } = new();
}

/// <summary>
/// Revision checklist template payload.
/// </summary>
public class RevisionChecklistTemplateDto
{
    /// <summary>
    /// Template id.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Approval type this template supports.
    /// </summary>
    public ApprovalTypeId ApprovalTypeId { get; set; }

    /// <summary>
    /// Template title.
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Optional template description.
    /// </summary>
    public string? Description { get; set; }

    /// <summary>
    /// Optional title shown to external approvers.
    /// </summary>
    public string? ExternalTitle { get; set; }

    /// <summary>
    /// Optional description shown to external approvers.
    /// </summary>
    public string? ExternalDescription { get; set; }

    /// <summary>
    /// Template sections and tasks.
    /// </summary>
    public List<RevisionChecklistTemplateSectionDto> Sections { get; set; } = new();
}

/// <summary>
/// Revision checklist template section payload.
/// </summary>
public class RevisionChecklistTemplateSectionDto
{
    /// <summary>
    /// Numeric order of the section in the template.
    /// </summary>
    public int SectionNumber { get; set; }

    /// <summary>
    /// Section title.
    /// </summary>
    public string? Title { get; set; }

    /// <summary>
    /// Optional title shown to external approvers.
    /// </summary>
    public string? ExternalTitle { get; set; }

    /// <summary>
    /// Optional description shown to external approvers.
    /// </summary>
    public string? ExternalDescription { get; set; }

    /// <summary>
    /// True when the section should be hidden from external approvers.
    /// </summary>
    public bool IsInternal { get; set; }

    /// <summary>
    /// True when the section is locked from editing in checklist instances.
    /// </summary>
    public bool IsLocked { get; set; }

    /// <summary>
    /// Tasks rendered in this section.
    /// </summary>
    public List<RevisionChecklistTemplateTaskDto> Tasks { get; set; } = new();
}

/// <summary>
/// Revision checklist template task payload.
/// </summary>
public class RevisionChecklistTemplateTaskDto
{
    /// <summary>
    /// Internal/main task description.
    /// </summary>
    public string? Description { get; set; }

    /// <summary>
    /// Optional description shown to external approvers.
    /// </summary>
    public string? ExternalDescription { get; set; }

    /// <summary>
    /// True when the task should be hidden from external approvers.
    /// </summary>
    public bool IsInternal { get; set; } = true;

    /// <summary>
    /// Intended assignee name from the template.
    /// </summary>
    public string? AssignedTo { get; set; }

    /// <summary>
    /// True when the generated task should start with PL approved.
    /// </summary>
    public bool ProjectLeaderApproved { get; set; }

    /// <summary>
    /// True when the generated task should start with QA approved.
    /// </summary>
    public bool QualityAssurerApproved { get; set; }

    /// <summary>
    /// True when the task requires a document attachment.
    /// </summary>
    public bool RequiresDocument { get; set; }

    /// <summary>
    /// True when the task is locked from editing in checklist instances.
    /// </summary>
    public bool IsLocked { get; set; }

    /// <summary>
    /// Numeric order of the task inside its section.
    /// </summary>
    public int Order { get; set; }

    /// <summary>
    /// Optional due date offset from the revision checklist start date.
    /// </summary>
    public int? DueDaysFromStart { get; set; }
}

/// <summary>
/// Application service for reading revision checklist templates.
/// </summary>
public sealed class RevisionChecklistTemplateReadService
{
    /// <summary>
    /// This is the only dependency. Reads are passed straight through, except that a missing single
    /// template is mapped to not-found.
    /// </summary>
    private IRevisionChecklistTemplateQuery _query;

    public RevisionChecklistTemplateReadService(IRevisionChecklistTemplateQuery query)
    {
        _query = query;
    }

    /// <summary>
    /// Returns all templates, optionally filtered by approval type.
    /// </summary>
    /// <returns>List of templates.</returns>
    public Task<List<RevisionChecklistTemplateDto>> GetTemplatesAsync(
        ApprovalTypeId? approvalTypeId = null,
        CancellationToken cancellationToken = default) =>
        _query.GetTemplatesAsync(approvalTypeId, cancellationToken);

    /// <summary>
    /// Returns a single template by id.
    /// </summary>
    /// <param name="id">Template id.</param>
    public async Task<Result<RevisionChecklistTemplateDto>> GetTemplateAsync(int id, CancellationToken cancellationToken = default)
    {
        var dto = await _query.GetTemplateAsync(id, cancellationToken);
        // A null from the query means no template has this id. It becomes a not-found result with
        // no message, unlike the update path, which supplies one.
        return dto is null
            ? Result.NotFound<RevisionChecklistTemplateDto>()
            : Result.Success(dto);
    }
}

/// <summary>
/// Application service for administering revision checklist templates.
/// </summary>
public sealed class RevisionChecklistTemplateMutationService
{
    /// <summary>
    /// All template writes go through this repository. The service adds only the not-found mapping
    /// on update.
    /// </summary>
    private IRevisionChecklistTemplateRepository _repository;

    public RevisionChecklistTemplateMutationService(IRevisionChecklistTemplateRepository repository)
    {
        _repository = repository;
    }

    /// <summary>
    /// Unlike update, this returns the template directly rather than a Result, so there is no
    /// not-found case. Exceptions from the repository reach the caller unchanged.
    /// </summary>
    public Task<RevisionChecklistTemplateDto> CreateTemplateAsync(RevisionChecklistTemplateUpdateDto dto, CancellationToken cancellationToken = default) =>
        _repository.CreateTemplateAsync(dto, cancellationToken);

    /// <summary>
    /// An unknown id yields a not-found Result rather than an exception, so callers branch on the
    /// Result.
    /// </summary>
    public async Task<Result<RevisionChecklistTemplateDto>> UpdateTemplateAsync(
        int id,
        RevisionChecklistTemplateUpdateDto dto,
        CancellationToken cancellationToken = default)
    {
        // The repository both applies the changes and returns the updated template, or null when
        // no template has the id. No existence check is made here beforehand.
        var updated = await _repository.UpdateTemplateAsync(id, dto, cancellationToken);
        // A null from the repository is taken as an unknown id and becomes a not-found result with
        // a message. Otherwise the repository's returned template is wrapped as success.
        return updated is null
            ? Result.NotFound<RevisionChecklistTemplateDto>("Fant ikke sjekklistemal")
            : Result.Success(updated);
    }
}
