namespace CertAdmin.Application.Features.ProductGroups;

/// <summary>
/// An employee group; the caller's queries fill it.
/// </summary>
public class GroupDto;
