/*
 * Declares create, update and delete operations for revision checklists; create and update return
 * a RevisionChecklistDto, and every cancellation token defaults when omitted.
 */
using System.Threading.Tasks;

namespace CertAdmin.Application.Features.RevisionChecklists
{
    public interface IRevisionChecklistRepository
    {
        Task<RevisionChecklistDto> CreateRevisionChecklistAsync(
        RevisionChecklistCreateDto checklistDto,
        CancellationToken cancellationToken = default);

        Task<RevisionChecklistDto> UpdateRevisionChecklistAsync(
        int id,
        RevisionChecklistUpdateDto checklistDto,
        CancellationToken cancellationToken = default);

        /// <summary>
        /// Delete returns a Result wrapping RevisionChecklistDeletedStorageKeys instead of a
        /// checklist DTO.
        /// </summary>
        Task<Common.Results.Result<RevisionChecklistDeletedStorageKeys>> DeleteRevisionChecklistAsync(
        int id,
        CancellationToken cancellationToken = default);

    }
}
