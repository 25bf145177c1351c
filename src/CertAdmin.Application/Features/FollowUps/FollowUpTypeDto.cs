/*
 * Mutable follow-up type with a code, an optional name and an optional list of its results.
 */
namespace CertAdmin.Application.Features.FollowUps;

using System.Collections.Generic;

public class FollowUpTypeDto
{
    public int Id { get; set; }

    public string? Name { get; set; }
    public string Code { get; set; }

    public List<FollowUpResultDto>? FollowUpResults { get; set; }
}
