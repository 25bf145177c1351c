/*
 * Wraps the details query in a Result, so callers get a not-found failure instead of having to
 * check for null.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.PersonApprovals;

public sealed class PersonApprovalDetailsService(IPersonApprovalDetailsQuery detailsQuery)
{
    /// <summary>
    /// A null from the query becomes NotFound with a Norwegian message that includes the id. Any
    /// other value is returned as Success.
    /// </summary>
    public async Task<Result<PersonApprovalDto>> GetPersonApprovalAsync(int id, CancellationToken cancellationToken)
    {
        var personApproval = await detailsQuery.GetPersonApprovalAsync(id, cancellationToken);
        return personApproval is null
            ? Result.NotFound<PersonApprovalDto>($"Fant ikke persongodkjenning med id: {id}")
            : Result.Success(personApproval);
    }
}
