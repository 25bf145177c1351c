namespace CertAdmin.Application.Features.Companies;

/// <summary>
/// Provides access to the Norwegian company registry used to prefill applicant data.
/// </summary>
public interface IBrregRegistry
{
    /// <summary>
    /// The call goes to an external registry, so pass the request's token so that cancellation
    /// reaches it.
    /// </summary>
    Task<BrregEntityDto> GetEntityAsync(
        string orgNumber,
        CancellationToken cancellationToken = default);
}
