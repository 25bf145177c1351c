/*
 * Generates planned follow-ups for one project manager and year from the approvals that a schedule
 * query returns, either to count them (preview) or to store them. Both public methods run the same
 * private calculation, so a preview reports the same counts that creation would produce from
 * unchanged data. The calculation checks the year and the manager, and refuses when follow-ups
 * already exist for that pair. It then expands every product and manufacturer pair across planned
 * dates, using one shared key set to drop duplicates. Creation passes the finished list to the
 * repository and saves once.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.FollowUps;

public sealed class FollowUpBulkCreationService
{
    private readonly IFollowUpScheduleQuery _scheduleQuery;
    private readonly IFollowUpBulkCreationRepository _repository;

    public FollowUpBulkCreationService(
        IFollowUpScheduleQuery scheduleQuery,
        IFollowUpBulkCreationRepository repository)
    {
        _scheduleQuery = scheduleQuery;
        _repository = repository;
    }

    /// <summary>
    /// Only runs the calculation and never touches the repository, so calling it any number of
    /// times changes nothing.
    /// </summary>
    public async Task<Result<FollowUpCreateAllPreviewDto>> PreviewCreateAllFollowUpsAsync(
        FollowUpCreateAllDto request,
        CancellationToken cancellationToken = default)
    {
        var calculationResult = await BuildCreateAllCalculationAsync(request, cancellationToken);
        // Result<T> failures differ by T, so the inner Failure is unwrapped and rewrapped for the
        // preview's result type.
        if (calculationResult is Result<CreateAllCalculation>.Failed failedCalculation)
        {
            return new Result<FollowUpCreateAllPreviewDto>.Failed(failedCalculation.Failure);
        }

        var calculation = calculationResult.Value;

        return Result.Success(new FollowUpCreateAllPreviewDto
        {
            FollowUpsCount = calculation.FollowUps.Count,
            ProductsCount = calculation.ProductsCount,
            ControlProjectsCount = calculation.ControlProjectsCount
        });
    }

    /// <summary>
    /// CreatedCount always equals the size of the generated list, including zero, whether or not a
    /// save ran.
    /// </summary>
    public async Task<Result<FollowUpCreateAllResultDto>> CreateAllFollowUpsAsync(
        FollowUpCreateAllDto request,
        CancellationToken cancellationToken = default)
    {
        var calculationResult = await BuildCreateAllCalculationAsync(request, cancellationToken);
        if (calculationResult is Result<CreateAllCalculation>.Failed failedCalculation)
        {
            return new Result<FollowUpCreateAllResultDto>.Failed(failedCalculation.Failure);
        }

        var calculation = calculationResult.Value;

        // When the list is empty, AddRange and SaveChangesAsync are skipped, and the counts are
        // still returned as success.
        if (calculation.FollowUps.Count > 0)
        {
            _repository.AddRange(calculation.FollowUps);
            await _repository.SaveChangesAsync(cancellationToken);
        }

        return Result.Success(new FollowUpCreateAllResultDto
        {
            CreatedCount = calculation.FollowUps.Count,
            ProductsCount = calculation.ProductsCount,
            ControlProjectsCount = calculation.ControlProjectsCount
        });
    }

    private async Task<Result<CreateAllCalculation>> BuildCreateAllCalculationAsync(
        FollowUpCreateAllDto request,
        CancellationToken cancellationToken)
    {
        // The year is checked before any query runs, so an invalid year never reaches the data
        // source.
        if (!FollowUpYear.IsValid(request.Year))
        {
            return Result.ValidationFailed<CreateAllCalculation>("Ugyldig år.");
        }

        var state = await _scheduleQuery.GetCreateAllStateAsync(request.ProjectManagerId, request.Year, cancellationToken);
        if (!state.ProjectManagerExists)
        {
            return Result.ValidationFailed<CreateAllCalculation>($"Fant ikke prosjektleder med ID {request.ProjectManagerId}.");
        }

        // Any existing follow-up for the manager and year blocks the whole run, so a second call
        // never adds to an earlier one.
        if (state.HasExistingFollowUps)
        {
            return Result.Conflict<CreateAllCalculation>("Oppfølginger finnes allerede for valgt prosjektleder og år.");
        }

        var followUps = new List<FollowUp>();
        // One key set spans all approvals and all three types. A product, manufacturer, type and
        // date reached through two approvals therefore yields one follow-up. Such duplicates would
        // carry identical values, since officer and default result depend only on the request and
        // the type.
        var uniqueKeys = new HashSet<(int ProductId, int? ManufacturerId, int TypeId, DateTime PlannedDate)>();

        foreach (var approval in state.Approvals)
        {
            // Dates depend only on the approval, so they are computed once and materialised, then
            // reused for every product and manufacturer instead of being re-enumerated.
            var documentDates = FollowUp.GetPlannedDates(
                approval.InspectionFrequencyId,
                approval.InspectionFrequency,
                approval.InspectionInterval,
                approval.IssuedDate,
                request.Year).ToArray();
            var controlDates = FollowUp.GetPlannedDates(
                approval.ControlFrequencyId,
                approval.ControlFrequency,
                approval.ControlInterval,
                approval.IssuedDate,
                request.Year).ToArray();

            foreach (var product in approval.Products)
            {
                // A product with no manufacturers gets a single null entry, so it still yields one
                // follow-up per date. For example, manufacturers [3, 7] and two document dates
                // give four type 1 follow-ups.
                IReadOnlyList<int?> manufacturerIds = product.ManufacturerIds.Count > 0
                    ? product.ManufacturerIds
                    : [null];

                AddGeneratedFollowUps(
                    followUps,
                    uniqueKeys,
                    manufacturerIds,
                    product.ProductId,
                    typeId: 1,
                    documentDates,
                    request.ProjectManagerId,
                    state.DefaultResultIdsByType.GetValueOrDefault(1));
                AddGeneratedFollowUps(
                    followUps,
                    uniqueKeys,
                    manufacturerIds,
                    product.ProductId,
                    typeId: 2,
                    controlDates,
                    request.ProjectManagerId,
                    state.DefaultResultIdsByType.GetValueOrDefault(2));

                // Type 5 is added only when the certificate expires in the requested year. Date
                // drops the time part, so keys for the same day compare equal.
                if (approval.CertificateExpirationDate?.Year == request.Year)
                {
                    AddGeneratedFollowUps(
                        followUps,
                        uniqueKeys,
                        manufacturerIds,
                        product.ProductId,
                        typeId: 5,
                        [approval.CertificateExpirationDate.Value.Date],
                        request.ProjectManagerId,
                        state.DefaultResultIdsByType.GetValueOrDefault(5));
                }
            }
        }

        // Both counts come from all approvals, not from the generated follow-ups. ProductsCount
        // counts distinct product IDs, even for products that got no dates. ControlProjectsCount
        // counts distinct non-null ProjectIds, so two approvals on project 10 plus one without a
        // project give 1.
        return Result.Success(new CreateAllCalculation(
            followUps,
            ProductsCount: state.Approvals.SelectMany(approval => approval.Products).Select(product => product.ProductId).Distinct().Count(),
            ControlProjectsCount: state.Approvals.Where(approval => approval.ProjectId.HasValue).Select(approval => approval.ProjectId!.Value).Distinct().Count()));
    }

    /// <summary>
    /// Loops over dates on the outside and manufacturers inside, so the output is grouped by date.
    /// HashSet.Add returns false for a key it has already seen, and that pair is skipped.
    /// </summary>
    private static void AddGeneratedFollowUps(
        List<FollowUp> destination,
        HashSet<(int ProductId, int? ManufacturerId, int TypeId, DateTime PlannedDate)> uniqueKeys,
        IEnumerable<int?> manufacturerIds,
        int productId,
        int typeId,
        IEnumerable<DateTime> plannedDates,
        int officerId,
        int? defaultResultId)
    {
        foreach (var plannedDate in plannedDates)
        {
            foreach (var manufacturerId in manufacturerIds)
            {
                if (!uniqueKeys.Add((productId, manufacturerId, typeId, plannedDate)))
                {
                    continue;
                }

                destination.Add(FollowUp.CreatePlanned(productId, manufacturerId, typeId, officerId, plannedDate, defaultResultId));
            }
        }
    }

    private sealed record CreateAllCalculation(
        IReadOnlyList<FollowUp> FollowUps,
        int ProductsCount,
        int ControlProjectsCount);
}
