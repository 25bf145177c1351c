/*
 * A project with an id, a number that defaults to empty, and an optional control fee.
 */
namespace CertAdmin.Domain.Model;

public class Project
{
    public int Id { get; set; }

    public string Number { get; set; } = string.Empty;

    public int? ControlFee { get; set; }
}
