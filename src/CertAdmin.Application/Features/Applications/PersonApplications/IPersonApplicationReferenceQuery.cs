/*
 * Declares reference lookups that check person application data against master data. They map a
 * subtype string to a discipline, test standard and scope membership in a discipline, check that a
 * country exists, find an existing certificate, read an employee name and find a certified person.
 * Three small records carry the results of the lookups that return more than a flag.
 */
namespace CertAdmin.Application.Features.Applications.PersonApplications;

public interface IPersonApplicationReferenceQuery
{
    Task<PersonApplicationDisciplineReference?> ResolveDisciplineAsync(
        string personApprovalSubtype,
        CancellationToken cancellationToken = default);

    Task<bool> StandardBelongsToDisciplineAsync(
        int standardId,
        int approvalDisciplineId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns a count rather than a bool, so a caller can compare it with the number of ids it
    /// sent, for example 3 ids and a count of 2 means one scope lies outside the discipline.
    /// </summary>
    Task<int> CountScopesInDisciplineAsync(
        IReadOnlyCollection<int> scopeIds,
        int approvalDisciplineId,
        CancellationToken cancellationToken = default);

    Task<bool> CountryExistsAsync(int countryId, CancellationToken cancellationToken = default);

    Task<PersonApplicationExistingCertificate?> FindPersonCertificateAsync(
        int personApprovalId,
        CancellationToken cancellationToken = default);

    Task<string?> GetEmployeeDisplayNameAsync(
        int employeeId,
        CancellationToken cancellationToken = default);

    Task<PersonApplicationCertifiedPersonReference?> FindCertifiedPersonAsync(
        int certifiedPersonId,
        CancellationToken cancellationToken = default);
}

/// <summary>
/// Result of resolving a subtype string; the subtype id is nullable while the discipline id is not.
/// </summary>
public sealed record PersonApplicationDisciplineReference(
    int ApprovalDisciplineId,
    int? ApprovalSubtypeId,
    string ApprovalSubtypeName);

/// <summary>
/// Existing certificate found by person approval id; every applicant field and the approval number
/// are nullable.
/// </summary>
public sealed record PersonApplicationExistingCertificate(
    int ApprovalId,
    int CertifiedPersonId,
    string? ApplicantFirstName,
    string? ApplicantLastName,
    string? ApplicantEmail,
    string? ApprovalNumber);

/// <summary>
/// Carries the certified person id and a HasActiveCompany flag.
/// </summary>
public sealed record PersonApplicationCertifiedPersonReference(
    int CertifiedPersonId,
    bool HasActiveCompany);
