/*
 * Holds an issuer's Id and Name as an immutable, value-compared record.
 */
namespace CertAdmin.Application.Features.Applications.PersonApplications;

public sealed record PersonApplicationIssuerReference(
    int Id,
    string Name);
