/*
 * Update input where IsActive is nullable yet starts as true.
 */
namespace CertAdmin.Application.Features.Admin;

public class UpdateAdditionalEmailRecipientDto
{
    public string? Email { get; set; }
    public bool? IsActive { get; set; } = true;
}
