/*
 * Explicit values 1 to 11 follow no stage order: Draft is 7, after Archived at 6.
 */
namespace CertAdmin.Domain.Utility;

public enum ApplicationProcessingStage
{
    Received = 1,
    InProgress = 2,
    UnderDevelopment = 3,
    Completed = 4,
    Rejected = 5,
    Archived = 6,
    Draft = 7,
    Submitted = 8,
    Issued = 9,
    Decision = 10,
    Cancelled = 11
}
