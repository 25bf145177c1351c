/*
 * Declares the storage reads behind batch processing of person applications. There are
 * cursor-based scans for uninitialized submissions and for pending notifications, single-record
 * loads by Guid, a certificate check by approval id and a ClearTracking call. Every load that may
 * find nothing returns a nullable value.
 */
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications.PersonApplications;

public interface IPersonApplicationIntakeRepository
{
    /// <summary>
    /// Takes a cursor parameter named after and a batch size, so a scan can resume from a position
    /// in fixed-size steps.
    /// </summary>
    Task<IReadOnlyList<PersonApplicationIntakeCandidate>> FindUninitializedAsync(
        PersonApplicationIntakeCursor after,
        int batchSize,
        CancellationToken cancellationToken = default);

    Task<ApplicationSubmission?> LoadForInitializationAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Unlike the uninitialized scan, this scan is also narrowed by a collection of subtype
    /// strings.
    /// </summary>
    Task<IReadOnlyList<PersonApplicationPendingNotification>> FindPendingNotificationsAsync(
        PersonApplicationIntakeCursor after,
        IReadOnlyCollection<string> subtypes,
        int batchSize,
        CancellationToken cancellationToken = default);

    Task<PersonApplicationWorkflow?> LoadPendingNotificationAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    Task<bool> IsPersonCertificateAsync(int approvalId, CancellationToken cancellationToken = default);

    void ClearTracking();
}
