/*
 * Describes a product for a manager view, with its approval's id and name.
 */
namespace CertAdmin.Application.Features.Employees;

public class ProductForManagerDto
{
    public int Id { get; set; }
    public int ApprovalId { get; set; }
    public string ApprovalName { get; set; } = null!;
    public string Name { get; set; } = null!;
}
