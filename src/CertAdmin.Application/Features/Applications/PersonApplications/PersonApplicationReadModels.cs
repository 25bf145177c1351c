using CertAdmin.Application.Email;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications.PersonApplications;

/// <summary>A page of the person-application queue: search, stage, sort and paging.</summary>
public sealed class PersonApplicationQueueFilter
{
    public const int MaxTake = 200;
    public const int MaxSearchLength = 200;

    public string? Search { get; set; }

    public PersonApplicationStage? Stage { get; set; }

    public PersonApplicationQueueSortField SortField { get; set; } = PersonApplicationQueueSortField.SubmittedAt;

    public bool Descending { get; set; } = true;

    public int Skip { get; set; }

    public int Take { get; set; } = 50;
}

/// <summary>A person application as its reader sees it: its data, whether its payload can be read, and what the reader may do.</summary>
public sealed record PersonApplicationDetailDto(
    PersonApplicationDetailSource Application,
    PersonApplicationPayloadSupport PayloadSupport,
    IReadOnlyList<PersonApplicationCapability> Capabilities);

/// <summary>The caller's query fills the page DTOs and the snapshot parts below.</summary>
public sealed class PersonApplicationQueuePageDto;

public sealed class PersonApplicationHistoryPageDto;

public sealed class PersonApplicationCertifiedPersonDto;

public sealed class PersonApplicationLinkedCertificateDto;

public sealed class PersonApplicationTypeCorrectionDto;

public sealed class PersonApplicationBillingDto;

public sealed class PersonApplicationAttestationDto;

public sealed class PersonApplicationDecisionEntryDto;

/// <summary>Where the intake scan continues: after this submission, in submission order.</summary>
public sealed record PersonApplicationIntakeCursor(DateTime? SubmittedAt, Guid? SubmissionId)
{
    public static readonly PersonApplicationIntakeCursor Start = new(null, null);
}

public sealed record PersonApplicationIntakeCandidate(Guid Id, DateTime SubmittedAt);

public sealed record PersonApplicationPendingNotification(
    Guid Id,
    DateTime SubmittedAt,
    string SubmissionNumber,
    string PersonApprovalSubtype,
    string ApplicantName);

/// <summary>
/// The notification sent to the person-certification staff when a person application of one of
/// <see cref="Subtypes"/> arrives. Nothing is sent while no subtype or recipient is configured.
/// </summary>
public sealed class PersonApplicationNotificationOptions
{
    public List<string> Subtypes { get; set; } = [];

    public List<string> Recipients { get; set; } = [];

    public string SenderMail { get; set; } = string.Empty;

    public EmailConfig Template { get; set; } = new();
}
