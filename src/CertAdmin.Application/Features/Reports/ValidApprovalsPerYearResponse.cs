/*
 * Response shapes for counts of valid approvals per year: a simple dictionary of counts with start
 * and end year, and a fuller form with per-type and per-group series plus labels.
 */
namespace CertAdmin.Application.Features.Reports;

public class ValidApprovalsPerYearResponse
{
    /// <summary>
    /// Has no initializer, so it stays null unless set.
    /// </summary>
    public Dictionary<string, int> Data { get; set; }
    public string StartingYear { get; set; } = null!;
    public string EndingYear { get; set; } = null!;
}

public class AllValidApprovalsPerYearResponse
{
    public List<ApprovalTypePerYearData> Data { get; set; }

    public List<ApprovalGroupPerYearData> GroupData { get; set; }

    public string[] Labels { get; set; }

    public string StartingYear { get; set; } = null!;
    public string EndingYear { get; set; } = null!;
    public int? SnapshotStartYear { get; set; }
}

public class ApprovalTypePerYearData
{
    public string ApprovalType { get; set; } = null!;

    public string? ApprovalTypeName { get; set; }

    /// <summary>
    /// Counts default to an empty array, so a series with no values is never null.
    /// </summary>
    public int[] Counts { get; set; } = [];
}

public class ApprovalGroupPerYearData
{
    public string GroupCategory { get; set; } = null!;

    public int? GroupId { get; set; }

    public string? GroupName { get; set; }

    public string? ApprovalType { get; set; }

    public string? ApprovalTypeName { get; set; }

    public int[] Counts { get; set; } = [];
}
