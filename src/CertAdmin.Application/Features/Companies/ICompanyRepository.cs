/*
 * Declares company persistence: loading a parent node and the update and delete contexts, checking
 * for active approvals on a given date, creating a company from mutation values, and saving or
 * deleting. SaveAsync and DeleteAsync take the context records that GetForUpdateAsync and
 * GetForDeleteAsync return, so the context is loaded before it is saved or deleted.
 */
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.Companies;

public interface ICompanyRepository
{
    Task<CompanyParentNode> GetParentNodeAsync(int id, CancellationToken cancellationToken = default);

    Task<CompanyUpdateContext> GetForUpdateAsync(int id, CancellationToken cancellationToken = default);

    /// <summary>
    /// activeOnDate is supplied by the caller, so the check is made relative to that date and not
    /// to a clock inside the repository.
    /// </summary>
    Task<bool> HasActiveApprovalsAsync(
        int companyId,
        DateTime activeOnDate,
        CancellationToken cancellationToken = default);

    Task<CompanyDeleteContext> GetForDeleteAsync(int id, CancellationToken cancellationToken = default);

    Task<int> CreateCompanyAsync(
        CompanyMutationValues values,
        CancellationToken cancellationToken = default);

    Task SaveAsync(CompanyUpdateContext context, CompanyMutationValues values, CancellationToken cancellationToken = default);

    Task DeleteAsync(CompanyDeleteContext context, CancellationToken cancellationToken = default);

    /// <summary>
    /// Bundles the company with its addresses and contacts as read-only lists; SaveAsync receives
    /// it together with the new mutation values.
    /// </summary>
    public sealed record CompanyUpdateContext(
        Company Company,
        IReadOnlyList<Address> Addresses,
        IReadOnlyList<CompanyPerson> Contacts);

    /// <summary>
    /// Carries the company plus three bool flags for product, approval and contact links, and is
    /// passed as a whole to DeleteAsync.
    /// </summary>
    public sealed record CompanyDeleteContext(
        Company Company,
        bool HasProductLinks,
        bool HasApprovalLinks,
        bool HasContactLinks);
}
