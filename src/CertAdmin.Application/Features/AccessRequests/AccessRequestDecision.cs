namespace CertAdmin.Application.Features.AccessRequests;

/// <summary>
/// What an approval did: the request as it now stands, the e-mail to give a login (if any), and whether
/// this call made the decision (false when the request was already decided).
/// </summary>
public sealed record AccessRequestDecision(
    AccessRequestDto Request,
    string? UserProvisioningEmail,
    bool WasDecidedByThisCall);

/// <summary>
/// A company the target person is linked to; the caller's queries fill it.
/// </summary>
public class AccessRequestCompanyLinkDto
{
    public int CompanyId { get; set; }

    public string CompanyName { get; set; } = string.Empty;

    public string? CompanyOrgNumber { get; set; }
}
