using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Companies;

/// <summary>
/// Response shape for a created company contact.
///
/// Carries the (CompanyId, PersonId) composite key explicitly.
/// </summary>
public sealed class CompanyContactCreatedDto
{
    /// <summary>
    /// Both ids are needed, since one person can be linked to several companies.
    /// </summary>
    public int CompanyId { get; set; }
    public int PersonId { get; set; }
}
