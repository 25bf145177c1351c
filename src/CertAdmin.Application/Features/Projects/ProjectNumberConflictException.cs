/*
 * Signals a duplicate project number with one fixed message and an optional inner exception. It
 * derives from InvalidOperationException, so handlers catching that base type also catch it.
 */
namespace CertAdmin.Application.Features.Projects;

public sealed class ProjectNumberConflictException : InvalidOperationException
{
    public const string DefaultMessage = "Prosjektnummer finnes allerede";

    public ProjectNumberConflictException()
        : base(DefaultMessage)
    {
    }

    public ProjectNumberConflictException(Exception innerException)
        : base(DefaultMessage, innerException)
    {
    }
}
