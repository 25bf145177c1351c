/*
 * Declares company list filter fields and status tabs. JsonStringEnumConverter makes JSON carry
 * both by member name.
 */
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Features.Companies;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum CompanyListFilterField
{
    Name,
    OrgNumber,
    Country,
    ContactCount,
    ApprovalCount,
    ValidApprovalCount,
    ProductCount
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum CompanyListStatusTab
{
    Active,
    ActiveWithoutRelations,
    Inactive
}
