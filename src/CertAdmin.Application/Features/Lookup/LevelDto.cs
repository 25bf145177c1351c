/*
 * Lookup row pairing an integer id with a non-nullable Level string.
 */
namespace CertAdmin.Application.Features.Lookup;

public class LevelDto
{
    public int Id { get; set; }
    public string Level { get; set; } = null!;
}
