/*
 * Turns the results of a section-entry query into Result values. Each method awaits the injected
 * query and returns NotFound when the query gives null, or Success around the value otherwise.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.RevisionChecklists
{
    public sealed class RevisionChecklistEntryReadService
    {
        /// <summary>
        /// Assigned once by the constructor and shared by both read methods.
        /// </summary>
        private IRevisionChecklistEntryQuery _query;

        public RevisionChecklistEntryReadService(IRevisionChecklistEntryQuery query)
        {
            _query = query;
        }

        public async Task<Result<List<RevisionChecklistTaskMessageDto>>> GetEntriesAsync(
            int sectionId,
            CancellationToken cancellationToken = default)
        {
            var result = await _query
                .GetEntriesAsync(sectionId, cancellationToken);

            // Only null counts as missing, so an empty list from the query still becomes Success.
            return result is null
                ? Result.NotFound<List<RevisionChecklistTaskMessageDto>>()
                : Result.Success(result);        
            }

        public async Task<Result<RevisionChecklistTaskMessageDto>> GetEntryAsync(
            int sectionId,
            int entryId,
            CancellationToken cancellationToken = default)
        {
            var result = await _query
                .GetEntryAsync(sectionId, entryId, cancellationToken);

            // Both ids go to the query unchanged, and a null reply for that pair becomes NotFound.
            return result is null
                ? Result.NotFound<RevisionChecklistTaskMessageDto>()
                : Result.Success(result);
        }
    }
}
