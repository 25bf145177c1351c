/*
 * A company model whose single member records whether the company is active.
 */
namespace CertAdmin.Domain.Model;

public class Company
{
    public bool IsActive { get; set; }
}
