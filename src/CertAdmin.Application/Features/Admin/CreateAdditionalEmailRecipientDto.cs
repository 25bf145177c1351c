/*
 * Input shape for adding an extra email recipient, active by default.
 */
namespace CertAdmin.Application.Features.Admin;

public class CreateAdditionalEmailRecipientDto
{
    public string? Email { get; set; }
    public bool IsActive { get; set; } = true;
}
