/*
 * Address data passed between layers, with small lookup types for address type and country.
 */
namespace CertAdmin.Application.Features.Addresses;

public class AddressDto
{
    public int? Id { get; set; }

    public int CompanyId { get; set; }

    public int AddressTypeId { get; set; }

    /// <summary>
    /// Address type and country each carry an id plus an optional nested object; the nested objects
    /// may be null.
    /// </summary>
    public AddressTypeDto? AddressType { get; set; }

    public string Address1 { get; set; }

    public string? Address2 { get; set; }

    public string ZipCode { get; set; }

    public string City { get; set; }

    public CountryDto? Country { get; set; }

    public int? CountryId { get; set; }
}

public class AddressTypeDto
{
    public int Id { get; set; }
    public string Name { get; set; }
}

public class CountryDto
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string? Code { get; set; }
}
