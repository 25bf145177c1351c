/*
 * Declares three enums for the person application queue: sort fields, payload support states and
 * per-application capabilities. Each carries JsonStringEnumConverter, so System.Text.Json reads
 * and writes them by member name, for example the string SubmittedAt rather than 0.
 */
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Features.Applications.PersonApplications;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum PersonApplicationQueueSortField
{
    SubmittedAt,
    SubmissionNumber,
    ApplicantName,
    EmployerName,
    ApprovalNumber
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum PersonApplicationPayloadSupport
{
    Supported,
    UnsupportedSchema,
    Malformed
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum PersonApplicationCapability
{
    Approve,
    Reject,
    UpdateBilling,
    UpdateInvoicingChecks,
    SendToPublication,
    MarkPublished,
    ResolveMigration,
    CorrectApplicationType
}
