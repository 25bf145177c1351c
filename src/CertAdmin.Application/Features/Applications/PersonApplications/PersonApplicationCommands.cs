/*
 * Holds the exception types and input records for commands on a person application: approving it
 * with a certificate handoff and optional new-certificate data, and correcting its type. Both
 * commands carry shared metadata with an expected workflow version and an operation id.
 */
using System.ComponentModel.DataAnnotations;
using CertAdmin.Application.Common.Results;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications.PersonApplications;

public sealed class PersonApplicationCommandException : Exception
{
    /// <summary>
    /// Uses the failure's Detail as the message and keeps the whole failure in Failure; a null
    /// failure throws NullReferenceException before the base constructor runs.
    /// </summary>
    public PersonApplicationCommandException(ResultFailure failure) : base(failure.Detail)
    {
        Failure = failure;
    }

    public ResultFailure Failure { get; }
}

public sealed class PersonApplicationWriteConflictException : Exception
{
    public PersonApplicationWriteConflictException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

/// <summary>
/// The property target puts Required on the generated properties, where DataAnnotations validation
/// reads it.
/// </summary>
public sealed record PersonApplicationCommandMetadata(
    [property: Required] int ExpectedWorkflowVersion,
    [property: Required] Guid OperationId);

public sealed record ApprovePersonApplicationCommand(
    [property: Required] PersonApplicationCommandMetadata Metadata,
    [property: Required] PersonApplicationCertificateHandoff Handoff,
    PersonApplicationNewCertificateInput? NewCertificate,
    int? ExistingPersonApprovalId,
    string? Note)
{
}

/// <summary>
/// For string members, RequiredAttribute by default rejects empty or whitespace-only values as well
/// as null.
/// </summary>
public sealed record PersonApplicationNewCertificateInput(
    PersonApplicationNewPersonInput? NewPerson,
    int? ExistingCertifiedPersonId,
    int? EmployerId,
    [property: Required] int StandardId,
    [property: Required] int IssuerId,
    [property: Required] IReadOnlyList<int> ScopeIds,
    [property: Required] string Accredited,
    string? Comment)
{
}

public sealed record CorrectPersonApplicationTypeCommand(
    [property: Required] PersonApplicationCommandMetadata Metadata,
    [property: Required] string ApplicationType,
    [property: Required] string Reason);
