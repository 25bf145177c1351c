/*
 * Holds the details entered for a new person on an application; validation rejects missing or
 * blank names and address parts, while birth date and country may be null.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Applications.PersonApplications;

/// <summary>
/// The property: target places Required on the generated properties, where validators look, instead
/// of on the constructor parameters.
/// </summary>
public sealed record PersonApplicationNewPersonInput(
    [property: Required] string FirstName,
    [property: Required] string LastName,
    DateOnly? BirthDate,
    [property: Required] string Address,
    [property: Required] string ZipCode,
    [property: Required] string City,
    int? CountryId,
    string Phone,
    string Mobile,
    string Email,
    string PrivateEmail
);
