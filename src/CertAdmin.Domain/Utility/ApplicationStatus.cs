/*
 * Application statuses carry explicit values 1 to 8, so a zero value names none.
 */
namespace CertAdmin.Domain.Utility;

public enum ApplicationStatus
{
    Draft = 1,
    Submitted = 2,
    Complete = 3,
    Cancelled = 4,
    New = 5,
    InProgress = 6,
    Approved = 7,
    Rejected = 8
}
