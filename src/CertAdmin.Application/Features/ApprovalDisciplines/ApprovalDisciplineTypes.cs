namespace CertAdmin.Application.Features.ApprovalDisciplines;

public class ApprovalDisciplineCreateUpdateDto
{
    public string Name { get; set; } = null!;
}

public class ApprovalStandardCreateUpdateDto
{
    public string Name { get; set; } = null!;

    public int ApprovalDisciplineId { get; set; }
}

// Read models that the caller's queries fill; this layer reads no member.

public class ApprovalDisciplineDto
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;
}

public class ApprovalStandardDto
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public int ApprovalDisciplineId { get; set; }
}

/// <summary>What uses an approval discipline or standard: person approvals, scopes and standards.</summary>
public sealed record ApprovalDisciplineAssociations(int PersonApprovalCount, int ScopeCount, int ApprovalStandardCount)
{
    public bool IsInUse => PersonApprovalCount > 0 || ScopeCount > 0 || ApprovalStandardCount > 0;
}
