/*
 * An e-mail recipient entry with its id, address and active flag.
 */
namespace CertAdmin.Application.Features.Admin;

public class AdditionalEmailRecipientDto
{
    public int Id { get; set; }
    public string Email { get; set; } = string.Empty;
    public bool IsActive { get; set; }
}
