using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.Applications;

/// <summary>
/// Resolves external applicant logins onto the persisted product and certificate-holder records.
/// </summary>
public interface IApplicantAccountRepository
{
    /// <summary>
    /// Ensures the submitting company has a product applicant and links the new product to that login's
    /// company. Returns the permissions user identifier used by existing permission rows.
    /// </summary>
    Task<string> LinkProductApplicantAsync(
        ApplicationSubmission submission,
        int companyId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Grants read-only certificate-holder access to the submitted personnel. Returns the permissions
    /// user identifier used by existing permission rows.
    /// </summary>
    Task<string> GrantCertificateHolderLoginAsync(
        ApplicationSubmission submission,
        int personApprovalId,
        CancellationToken cancellationToken = default);
}
