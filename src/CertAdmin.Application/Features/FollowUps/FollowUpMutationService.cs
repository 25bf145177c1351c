/*
 * Creates, updates and deletes follow-ups through a repository, then returns freshly read details
 * from a separate query. Create and update both run ValidateReferencesAsync before ApplyValues
 * copies the request onto the entity. Validation checks the planned date and that the referenced
 * product, type, manufacturer, officer and result fit together. ApplyValues also passes a
 * looked-up default result ID and today's local date. Failures come back as Result values rather
 * than exceptions; only a row that cannot be read back after a successful save throws.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.FollowUps;

public sealed class FollowUpMutationService(
    IFollowUpReferenceQuery referenceQuery,
    IFollowUpMutationRepository repository,
    IFollowUpQuery followUpQuery,
    TimeProvider timeProvider)
{
    public async Task<Result<FollowUpDetailsDto>> CreateFollowUpAsync(FollowUpCreateUpdateDto request, CancellationToken cancellationToken = default)
    {
        // A failed validation is re-wrapped into the caller's result type, since a
        // Result<FollowUpReferenceState>.Failed cannot be returned as a
        // Result<FollowUpDetailsDto>.
        var state = await ValidateReferencesAsync(request, cancellationToken);
        if (state is Result<FollowUpReferenceState>.Failed failure)
        {
            return new Result<FollowUpDetailsDto>.Failed(failure.Failure);
        }

        var entity = new FollowUp();
        ApplyValues(entity, request, state.Value.DefaultResultId);
        repository.Add(entity);
        await repository.SaveChangesAsync(cancellationToken);

        // Reads back by entity.Id, so it relies on SaveChangesAsync having given the new entity
        // its ID; a null here means the saved row could not be read and is treated as an error,
        // not a result.
        var created = await followUpQuery.GetFollowUpAsync(entity.Id, cancellationToken)
                      ?? throw new InvalidOperationException($"Oppfølging med ID {entity.Id} kunne ikke leses etter opprettelse.");
        return Result.Success(created);
    }

    public async Task<Result<FollowUpDetailsDto>> UpdateFollowUpAsync(int id, FollowUpCreateUpdateDto request, CancellationToken cancellationToken = default)
    {
        // The entity is loaded before validation, so an unknown ID reports not-found even when the
        // request itself is also invalid.
        var entity = await repository.GetForUpdateAsync(id, cancellationToken);
        if (entity is null)
        {
            return Result.NotFound<FollowUpDetailsDto>($"Fant ikke oppfølging med ID {id}.");
        }

        var state = await ValidateReferencesAsync(request, cancellationToken);
        if (state is Result<FollowUpReferenceState>.Failed failure)
        {
            return new Result<FollowUpDetailsDto>.Failed(failure.Failure);
        }

        // Nothing is added to the repository here; the loaded entity is changed in place and then
        // saved.
        ApplyValues(entity, request, state.Value.DefaultResultId);
        await repository.SaveChangesAsync(cancellationToken);

        var updated = await followUpQuery.GetFollowUpAsync(id, cancellationToken)
                      ?? throw new InvalidOperationException($"Oppfølging med ID {id} kunne ikke leses etter oppdatering.");
        return Result.Success(updated);
    }

    public async Task<Result> DeleteFollowUpAsync(int id, CancellationToken cancellationToken = default)
    {
        var entity = await repository.GetForUpdateAsync(id, cancellationToken);
        if (entity is null)
        {
            return Result.NotFound($"Fant ikke oppfølging med ID {id}.");
        }

        repository.Remove(entity);
        await repository.SaveChangesAsync(cancellationToken);
        return Result.Success();
    }

    /// <summary>
    /// Checks run in a fixed order and the first failing one is returned: a request with both a
    /// missing product and a missing officer reports only the product. A null reference state is
    /// treated the same as a missing product.
    /// </summary>
    private async Task<Result<FollowUpReferenceState>> ValidateReferencesAsync(FollowUpCreateUpdateDto request, CancellationToken cancellationToken)
    {
        if (request.PlannedDate is null)
        {
            return Result.ValidationFailed<FollowUpReferenceState>("Planlagt dato er obligatorisk.");
        }

        var state = await referenceQuery.GetReferenceStateAsync(new FollowUpReferenceRequest(
            request.ProductId,
            request.ManufacturerId,
            request.TypeId,
            request.OfficerId,
            request.ResultId), cancellationToken);

        if (state is null || !state.ProductExists)
        {
            return Result.ValidationFailed<FollowUpReferenceState>($"Fant ikke produkt med ID {request.ProductId}.");
        }

        if (!state.TypeExists)
        {
            return Result.ValidationFailed<FollowUpReferenceState>($"Fant ikke oppfølgingstype med ID {request.TypeId}.");
        }

        if (!state.ManufacturerExists)
        {
            return Result.ValidationFailed<FollowUpReferenceState>($"Fant ikke produsent med ID {request.ManufacturerId!.Value}.");
        }

        if (!state.ManufacturerBelongsToProduct)
        {
            return Result.ValidationFailed<FollowUpReferenceState>("Valgt produsent er ikke koblet til valgt produkt.");
        }

        if (!state.OfficerExists)
        {
            return Result.ValidationFailed<FollowUpReferenceState>($"Fant ikke saksbehandler med ID {request.OfficerId!.Value}.");
        }

        if (!state.ResultMatchesType)
        {
            return Result.ValidationFailed<FollowUpReferenceState>("Valgt resultat tilhører ikke valgt aktivitetstype.");
        }

        return Result.Success(state);
    }

    private void ApplyValues(FollowUp followUp, FollowUpCreateUpdateDto request, int? defaultResultId)
    {
        followUp.ApplyDetails(
            request.ProductId,
            request.ManufacturerId,
            request.TypeId,
            request.OfficerId,
            request.PlannedDate,
            request.Done,
            request.DoneDate,
            request.ReportDate,
            request.Comment,
            request.ResultId,
            defaultResultId,
            timeProvider.GetLocalNow().Date);
    }
}
