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
public class PersonApplicationPageDto<TItem>
{
    public List<TItem> Items { get; set; } = [];

    public int TotalCount { get; set; }

    public int Skip { get; set; }

    public int Take { get; set; }
}

public sealed class PersonApplicationQueuePageDto : PersonApplicationPageDto<PersonApplicationQueueItemDto>;

/// <summary>A row of the person-application queue: the columns it sorts by and its stage.</summary>
public sealed class PersonApplicationQueueItemDto
{
    public Guid Id { get; set; }

    public string SubmissionNumber { get; set; } = string.Empty;

    public string PersonApprovalSubtype { get; set; } = string.Empty;

    public DateTime SubmittedAt { get; set; }

    public string ApplicantName { get; set; } = string.Empty;

    public string? EmployerName { get; set; }

    public string? ApprovalNumber { get; set; }

    public PersonApplicationStage Stage { get; set; }
}

/// <summary>A page of a person application's workflow events.</summary>
public sealed class PersonApplicationHistoryPageDto : PersonApplicationPageDto<ApplicationWorkflowEventDto>;

/// <summary>A certified person that an application can be handed to; only one with an active company can take it.</summary>
public sealed class PersonApplicationCertifiedPersonDto
{
    public int CertifiedPersonId { get; set; }

    public string? FirstName { get; set; }

    public string? LastName { get; set; }

    public DateTime? BirthDate { get; set; }

    public string? Email { get; set; }

    public int? CompanyId { get; set; }

    public string? CompanyName { get; set; }

    public bool HasActiveCompany { get; set; }
}

/// <summary>The person certificate that the application was approved into.</summary>
public sealed class PersonApplicationLinkedCertificateDto
{
    public int ApprovalId { get; set; }

    public string? ApprovalNumber { get; set; }

    public int CertifiedPersonId { get; set; }
}

/// <summary>The application type that the application is handled as, why, and who corrected it when.</summary>
public sealed class PersonApplicationTypeCorrectionDto
{
    public string ApplicationType { get; set; } = string.Empty;

    public string Reason { get; set; } = string.Empty;

    public int CorrectedByEmployeeId { get; set; }

    public DateTime CorrectedAt { get; set; }
}

/// <summary>Whether the invoicing information is missing, as the resulting person approval records it.</summary>
public sealed class PersonApplicationBillingDto
{
    public bool MissingInvoiceInfo { get; set; }

    public DateTime? MissingInvoiceInfoDate { get; set; }
}

/// <summary>A check (payment received, ready for publication): whether it is confirmed, by whom and when.</summary>
public sealed class PersonApplicationAttestationDto
{
    public bool IsConfirmed { get; set; }

    public int? ConfirmedByEmployeeId { get; set; }

    public string? ConfirmedByName { get; set; }

    public DateTime? ConfirmedAt { get; set; }
}

/// <summary>A decision on the application: who made it, when, and with what note.</summary>
public sealed class PersonApplicationDecisionEntryDto
{
    public int? DecidedByEmployeeId { get; set; }

    public string? DecidedByName { get; set; }

    public DateTime? DecidedAt { get; set; }

    public string? Note { get; set; }
}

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
