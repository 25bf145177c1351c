/*
 * Declares company contact storage: an existence check, a nullable edit read, and update, add,
 * create-and-link, link and delete writes. Update, add and link return outcome enums that separate
 * success from a missing company, other missing rows and conflict. Create-and-link returns a
 * result type instead, and delete returns a bool.
 */
namespace CertAdmin.Application.Features.Companies;

public interface ICompanyContactRepository
{
    Task<bool> CompanyExistsAsync(
        int companyId,
        CancellationToken cancellationToken = default);

    Task<CompanyContactEditDto?> GetContactForEditAsync(
        int companyId,
        int personId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The outcome tells a missing company apart from a missing contact link, and both from a
    /// conflict.
    /// </summary>
    Task<CompanyContactEditOutcome> UpdateContactAsync(
        int companyId,
        int personId,
        CompanyContactEditCommandDto command,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Adding separates a missing person from a link that already exists.
    /// </summary>
    Task<CompanyContactAddOutcome> AddContactAsync(
        int companyId,
        CompanyContactAddCommandDto command,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns a result type rather than CompanyContactCreateOutcome directly.
    /// </summary>
    Task<CompanyContactCreateResult> CreateContactAndLinkAsync(
        int companyId,
        CompanyContactCreateCommandDto command,
        CancellationToken cancellationToken = default);

    Task<CompanyContactLinkOutcome> LinkContactAsync(
        int companyId,
        CompanyContactLinkCommandDto command,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns only a bool, so a missing company cannot be told apart from a missing link.
    /// </summary>
    Task<bool> DeleteContactFromCompanyAsync(
        int companyId,
        int personId,
        CancellationToken cancellationToken = default);
}

public enum CompanyContactAddOutcome
{
    Added,
    CompanyNotFound,
    PersonNotFound,
    ContactLinkAlreadyExists,
    Conflict
}

public enum CompanyContactCreateOutcome
{
    Created,
    CompanyNotFound,
    Conflict
}

public enum CompanyContactEditOutcome
{
    Updated,
    CompanyNotFound,
    ContactLinkNotFound,
    Conflict
}

public enum CompanyContactLinkOutcome
{
    Linked,
    CompanyNotFound,
    PersonNotFound,
    /// <summary>
    /// A separate member from ContactLinkAlreadyExists in the add outcome, although both describe
    /// an existing link.
    /// </summary>
    AlreadyLinked,
    Conflict
}

/// <summary>
/// Three operations on a private email value: keep it, clear it or replace it. The trailing comma
/// after Replace is allowed and has no effect.
/// </summary>
public enum CompanyContactPrivateEmailOperation
{
    Preserve,
    Clear,
    Replace,
}
