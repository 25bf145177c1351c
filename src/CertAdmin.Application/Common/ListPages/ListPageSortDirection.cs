/*
 * Sort direction for list pages, written to JSON as the string Asc or Desc.
 */
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Common.ListPages;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ListPageSortDirection
{
    Asc,
    Desc
}
