/*
 * Flags enum in which All combines both bits into the value 3, so scopes are combined and tested
 * bitwise.
 */
namespace CertAdmin.Application.Features.Applications;

[Flags]
public enum ApplicationProductReadScope
{
    None = 0,
    AssignedHeadOfResearch = 1,
    AssignedProjectLeader = 2,
    All = AssignedHeadOfResearch | AssignedProjectLeader
}
