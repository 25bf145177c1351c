/*
 * Holds the role ids for Administrator and SIC used by role-assignment checks.
 */
namespace CertAdmin.Application.Features.Employees;

public sealed record EmployeeRoleAssignmentRoleIds(
    int AdministratorRoleId,
    int SicRoleId);
