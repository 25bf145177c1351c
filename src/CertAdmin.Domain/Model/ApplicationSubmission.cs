namespace CertAdmin.Domain.Model;

/// <summary>
/// A submitted application. The members are those the application layer reads and writes; the
/// infrastructure maps the rest.
/// </summary>
public class ApplicationSubmission
{
    public Guid Id { get; set; }

    public DateTime SubmittedAt { get; set; }

    /// <summary>The person approval subtype a person application applies for.</summary>
    public string PersonApprovalSubtype { get; set; } = string.Empty;

    /// <summary>The approval a legacy submission was processed into.</summary>
    public int? ProcessedApprovalId { get; set; }

    /// <summary>Raised by each workflow change; a change that expects another version is stale.</summary>
    public int WorkflowVersion { get; set; }

    public PersonApplicationWorkflow? PersonWorkflow { get; set; }
}
