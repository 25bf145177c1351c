/*
 * Applies one set of values to many follow-ups in order: check the date and IDs, check the
 * officer, load the follow-ups, confirm that a chosen result fits every loaded type, update each
 * one, then save once. IDs that are not found are reported in the result and do not make the call
 * fail.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.FollowUps;

public sealed class FollowUpBulkUpdateService
{
    private readonly IFollowUpBulkUpdateQuery _referenceQuery;
    private readonly IFollowUpBulkUpdateRepository _repository;
    private readonly TimeProvider _timeProvider;

    public FollowUpBulkUpdateService(
        IFollowUpBulkUpdateQuery referenceQuery,
        IFollowUpBulkUpdateRepository repository,
        TimeProvider timeProvider)
    {
        _referenceQuery = referenceQuery;
        _repository = repository;
        _timeProvider = timeProvider;
    }

    public async Task<Result<FollowUpBulkUpdateResultDto>> BulkUpdateFollowUpsAsync(
        FollowUpBulkUpdateDto request,
        CancellationToken cancellationToken = default)
    {
        if (!request.PlannedDate.HasValue)
        {
            return Result.ValidationFailed<FollowUpBulkUpdateResultDto>("Planlagt dato er obligatorisk.");
        }

        // Non-positive IDs are dropped and duplicates removed before counting. For example, [5, 5,
        // 0, -2, 9] becomes [5, 9], and RequestedCount is 2.
        var followUpIds = request.FollowUpIds
            .Where(id => id > 0)
            .Distinct()
            .ToArray();

        if (followUpIds.Length == 0)
        {
            return Result.ValidationFailed<FollowUpBulkUpdateResultDto>("Ingen gyldige oppfølgings-ID-er oppgitt.");
        }

        var officerExists = await _referenceQuery.OfficerExistsAsync(request.OfficerId, cancellationToken);
        if (!officerExists)
        {
            return Result.ValidationFailed<FollowUpBulkUpdateResultDto>($"Fant ikke saksbehandler med ID {request.OfficerId!.Value}.");
        }

        var followUps = await _repository.GetForUpdateAsync(followUpIds, cancellationToken);
        // Missing IDs are the requested IDs minus those the repository returned, in request order.
        var missingIds = followUpIds.Except(followUps.Select(followUp => followUp.Id)).ToList();

        // When nothing is found, the result is success with zero updated and no save.
        if (followUps.Count == 0)
        {
            return Result.Success(new FollowUpBulkUpdateResultDto
            {
                RequestedCount = followUpIds.Length,
                UpdatedCount = 0,
                MissingIds = missingIds
            });
        }

        var followUpTypeIds = followUps.Select(followUp => followUp.TypeId).Distinct().ToArray();
        var references = await _referenceQuery.GetReferencesAsync(followUpTypeIds, request.ResultId, cancellationToken);

        // A chosen result needs a known type, and that type must equal the type of every loaded
        // follow-up. Loaded types 1 and 2 together therefore reject any result.
        if (request.ResultId.HasValue &&
            (!references.ResultTypeId.HasValue || followUpTypeIds.Any(typeId => typeId != references.ResultTypeId.Value)))
        {
            return Result.ValidationFailed<FollowUpBulkUpdateResultDto>("Valgt resultat tilhører ikke alle valgte aktivitetstyper.");
        }

        // Read once from the injected clock, so every follow-up in the batch gets the same
        // fallback done date.
        var defaultDoneDate = _timeProvider.GetLocalNow().Date;

        foreach (var followUp in followUps)
        {
            followUp.ApplyBulkUpdate(
                request.OfficerId,
                request.PlannedDate.Value,
                request.Done,
                request.DoneDate,
                request.ReportDate,
                request.Comment,
                request.ResultId,
                references.DefaultResultIdsByType.GetValueOrDefault(followUp.TypeId),
                defaultDoneDate);
        }

        // One save after the loop, so all loaded follow-ups are written together.
        await _repository.SaveChangesAsync(cancellationToken);

        return Result.Success(new FollowUpBulkUpdateResultDto
        {
            RequestedCount = followUpIds.Length,
            UpdatedCount = followUps.Count,
            MissingIds = missingIds
        });
    }
}
