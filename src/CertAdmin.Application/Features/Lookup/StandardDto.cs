namespace CertAdmin.Application.Features.Lookup;

/// <summary>
/// The standard of a person approval; the caller's queries fill it.
/// </summary>
public class StandardDto;
