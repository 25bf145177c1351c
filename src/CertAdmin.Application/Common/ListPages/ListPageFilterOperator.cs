/*
 * Lists filter operators for general list pages; JsonStringEnumConverter writes each value to JSON
 * as its member name, so member names rather than declaration order make up the JSON form.
 */
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Common.ListPages;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ListPageFilterOperator
{
    Contains,
    Equals,
    StartsWith,
    IsEmpty,
    IsNotEmpty,
    Is,
    Not,
    GreaterThan,
    GreaterThanOrEqual,
    LessThan,
    LessThanOrEqual,
    HasMultipleWorkEmails
}
