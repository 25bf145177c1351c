using CertAdmin.Application.Features.Employees;

namespace CertAdmin.Application.Authentication;

/// <summary>
/// An employee row that the authorization lookup found for an e-mail, with its role names.
/// </summary>
public sealed record AuthorizationEmployee(
    int EmployeeId,
    string Name,
    int? HeadOfResearchId,
    bool FormerEmployee,
    IReadOnlyList<string> Roles)
{
    public EmployeeListDto ToEmployeeListDto() => new()
    {
        Id = EmployeeId,
        Name = Name,
        FormerEmployee = FormerEmployee
    };
}

/// <summary>
/// The signed-in employee's authorization context: the active employee behind the e-mail and its distinct roles.
/// </summary>
public sealed record AuthorizationEmployeeContext(AuthorizationEmployee Employee, IReadOnlyList<string> Roles);

/// <summary>
/// Thrown by the caller's lookup chain when the authorization data cannot be read.
/// </summary>
public sealed class AuthorizationDataUnavailableException(string message, Exception? innerException = null)
    : Exception(message, innerException);
