/*
 * Employee list reads: searched lists with or without counts, revision-officer candidates,
 * researchers under one head of research, and head-of-research and project-leader lists. The
 * search argument may be null.
 */
namespace CertAdmin.Application.Features.Employees;

public interface IEmployeeListQuery
{
    Task<List<EmployeeListDto>> GetEmployeeListAsync(
        string? search,
        bool includeFormerEmployees = false,
        CancellationToken cancellationToken = default);

    Task<List<EmployeeListWithCountDto>> GetEmployeeListWithCountAsync(
        string? search,
        bool includeFormerEmployees = false,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The head-of-research id is optional and defaults to null. Former employees are left out by
    /// default.
    /// </summary>
    Task<List<EmployeeListDto>> GetRevisionOfficerCandidatesAsync(
        bool includeFormerEmployees = false,
        int? headOfResearchId = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// In this interface, only this method includes former employees by default.
    /// </summary>
    Task<List<EmployeeListWithGroupDto>> GetResearchersForHeadOfResearchAsync(
        int id,
        bool includeFormerEmployees = true,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Both lists require an explicit former-employee flag, and both return HeadOfResearchListDto,
    /// so project leaders come back in the same shape.
    /// </summary>
    Task<List<HeadOfResearchListDto>> GetHeadOfResearchListAsync(
        string? search,
        bool includeFormerEmployees,
        CancellationToken cancellationToken = default);

    Task<List<HeadOfResearchListDto>> GetProjectLeaderListAsync(
        string? search,
        bool includeFormerEmployees,
        CancellationToken cancellationToken = default);
}
