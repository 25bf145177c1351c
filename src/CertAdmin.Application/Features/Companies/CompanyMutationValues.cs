/*
 * Immutable records carry the input for creating or changing a company, with its addresses and
 * contacts as nested lists. A small DTO pairs a product with its approval.
 */
namespace CertAdmin.Application.Features.Companies;

/// <summary>
/// Record equality compares Addresses and Contacts with the lists' own Equals, which for
/// List&lt;T&gt; or arrays is reference equality, so two values with equal contents can compare
/// unequal.
/// </summary>
public sealed record CompanyMutationValues(
    int? ParentId,
    string CustomerNumber,
    string? OrgNumber,
    string Name,
    string? Phone,
    string? Fax,
    string? Email,
    string? HomePage,
    bool Enterprise,
    bool IsActive,
    string? Comment,
    IReadOnlyList<CompanyAddressValue> Addresses,
    IReadOnlyList<CompanyContactValue> Contacts);

public sealed record CompanyAddressValue(
    int? Id,
    int AddressTypeId,
    string Address1,
    string? Address2,
    string? ZipCode,
    string City,
    int? CountryId);

public sealed record CompanyContactValue(
    int? Id,
    string FirstName,
    string LastName,
    string? Phone,
    string? Email,
    string? PrivateEmail,
    string? Comment,
    bool LogonAccess);

public class ProductForProducerDto
{
    public int Id { get; set; }
    public int ApprovalId { get; set; }
    public string ApprovalName { get; set; } = null!;
    public string Name { get; set; } = null!;
}
