/*
 * Source and target companies; Required rejects either id when null.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Persons;

public class MovePersonCompanyDto
{
    [Required]
    public int? FromCompanyId { get; set; }

    [Required]
    public int? ToCompanyId { get; set; }
}
