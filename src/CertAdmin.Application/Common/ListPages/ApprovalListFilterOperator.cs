/*
 * Lists filter operators for approval lists; because of JsonStringEnumConverter, JSON carries them
 * as member names rather than numbers, so renaming a member changes the JSON text.
 */
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Common.ListPages;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ApprovalListFilterOperator
{
    Contains,
    Equals,
    StartsWith,
    IsEmpty,
    IsNotEmpty,
    Is,
    Not,
    After,
    OnOrAfter,
    Before,
    OnOrBefore,
    Valid,
    UnderWork,
    UnderRevision,
    Invalid
}
