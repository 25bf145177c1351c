/*
 * Declares the person application read side. It returns a queue page built from a filter, and a
 * detail source and a history page for one application. It also searches certified people by
 * terms. The queue, detail and history reads are bounded by a read access scope.
 */
namespace CertAdmin.Application.Features.Applications.PersonApplications;

public interface IPersonApplicationQuery
{
    Task<PersonApplicationQueuePageDto> ListAsync(
        PersonApplicationQueueFilter filter,
        ApplicationReadAccessScope accessScope,
        CancellationToken cancellationToken = default);

    Task<PersonApplicationDetailSource?> GetDetailSourceAsync(
        Guid id,
        ApplicationReadAccessScope accessScope,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// History is paged with skip and take; the nullable return lets the read yield no page.
    /// </summary>
    Task<PersonApplicationHistoryPageDto?> GetHistoryAsync(
        Guid id,
        ApplicationReadAccessScope accessScope,
        int skip,
        int take,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes a list of search terms and a take count, and has no access scope parameter.
    /// </summary>
    Task<IReadOnlyList<PersonApplicationCertifiedPersonDto>> SearchCertifiedPeopleAsync(
        IReadOnlyList<string> terms,
        int take,
        CancellationToken cancellationToken = default);
}
