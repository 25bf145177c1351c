namespace CertAdmin.Application.Authentication;

/// <summary>
/// The signed-in employee as the caller's resolver sees it: the id, the role names and the head of research.
/// </summary>
public sealed record CurrentEmployeeContext(int EmployeeId, IReadOnlyList<string> Roles, int? HeadOfResearchId);

/// <summary>
/// The outcome of resolving the signed-in employee; <see cref="Employee"/> is null when nobody is resolved.
/// </summary>
public sealed record CurrentEmployeeResolution(CurrentEmployeeContext? Employee);
