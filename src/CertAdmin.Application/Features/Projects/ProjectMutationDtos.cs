/*
 * Create and update inputs for a project. The two classes carry the same five fields, and only
 * Number is marked Required.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Projects;

public class ProjectCreateDto
{
    [Required] public string Number { get; set; }

    public string Name { get; set; }

    public string Comment { get; set; }

    public int? ProjectManagerId { get; set; }

    public int? ControlFee { get; set; }
}

public class ProjectUpdateDto
{
    [Required] public string Number { get; set; }

    public string Name { get; set; }

    public string Comment { get; set; }

    public int? ProjectManagerId { get; set; }

    public int? ControlFee { get; set; }
}
