namespace CertAdmin.Application.Common.Contracts;

/// <summary>
/// What a bulk removal did: how many rows went, how many did not, and why.
/// </summary>
public class BulkDeleteResult
{
    public int SuccessCount { get; set; }

    public int FailureCount { get; set; }

    public List<string> Errors { get; set; } = [];

    public List<int> FailedIds { get; set; } = [];
}
