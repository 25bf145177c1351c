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

public class ApprovalDisciplineDto;

public class ApprovalStandardDto;

/// <summary>What uses an approval discipline or standard: person approvals, scopes and standards.</summary>
public sealed record ApprovalDisciplineAssociations(int PersonApprovalCount, int ScopeCount, int ApprovalStandardCount)
{
    public bool IsInUse => PersonApprovalCount > 0 || ScopeCount > 0 || ApprovalStandardCount > 0;
}
