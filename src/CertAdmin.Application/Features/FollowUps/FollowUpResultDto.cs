/*
 * Mutable follow-up result tied to its type by TypeId, with an optional Type object.
 */
namespace CertAdmin.Application.Features.FollowUps;

public class FollowUpResultDto
{
    public int Id { get; set; }

    public FollowUpTypeDto? Type { get; set; }

    public int TypeId { get; set; }

    public string? Name { get; set; }
}
