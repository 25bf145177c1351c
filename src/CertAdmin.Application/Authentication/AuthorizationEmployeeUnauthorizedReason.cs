/*
 * Enumerates three reason codes with explicit values zero to two; None is zero, so an unset value
 * reads as None.
 */
using System.Security.Claims;

namespace CertAdmin.Application.Authentication;

public enum AuthorizationEmployeeUnauthorizedReason
{
    None = 0,
    EmployeeNotFound = 1,
    FormerEmployee = 2
}
