namespace CertAdmin.Application.Features.ProductApprovals;

// Duplicate and coverage links between two approvals: a main approval and the one it duplicates or covers.

public class ApprovalDuplicateDto
{
    public int Id { get; set; }
    public int MainCertificateId { get; set; }
    public int DuplicateCertificateId { get; set; }
    public string? CreatedBy { get; set; }
}

public class ApprovalDuplicateCreateDto
{
    public int MainCertificateId { get; set; }
    public int DuplicateCertificateId { get; set; }
}

public class ApprovalDuplicateUpdateDto
{
    public int Id { get; set; }
    public int MainCertificateId { get; set; }
    public int DuplicateCertificateId { get; set; }
}

public class ApprovalDuplicateReassignDto
{
    public int CurrentMainCertificateId { get; set; }
    public int NewMainCertificateId { get; set; }
}

public class ApprovalCoverageDto
{
    public int Id { get; set; }
    public int MainCertificateId { get; set; }
    public int CoveredCertificateId { get; set; }
    public string? CreatedBy { get; set; }
}

public class ApprovalCoverageCreateDto
{
    public int MainCertificateId { get; set; }
    public int CoveredCertificateId { get; set; }
}

public class ApprovalCoverageUpdateDto
{
    public int Id { get; set; }
    public int MainCertificateId { get; set; }
    public int CoveredCertificateId { get; set; }
}

/// <summary>An approval type and how many approvals of it use a product group; the caller's query fills it.</summary>
public class ApprovalTypeCountDto
{
    public string ApprovalTypeCode { get; set; } = string.Empty;
    public int Count { get; set; }
}
