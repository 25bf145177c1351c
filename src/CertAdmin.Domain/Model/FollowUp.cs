namespace CertAdmin.Domain.Model;

/// <summary>
/// A planned or done follow-up (documentation check, control, certificate expiry ...) of a product.
/// </summary>
public class FollowUp
{
    public int Id { get; set; }

    public int ProductId { get; private set; }

    public int? ManufacturerId { get; private set; }

    public int TypeId { get; set; }

    public int? OfficerId { get; private set; }

    public DateTime? PlannedDate { get; private set; }

    public bool Done { get; private set; }

    public DateTime? DoneDate { get; private set; }

    public DateTime? ReportDate { get; private set; }

    public string? Comment { get; private set; }

    public int? ResultId { get; private set; }

    /// <summary>
    /// The dates in <paramref name="year"/> of a plan that has <paramref name="frequency"/> follow-ups every
    /// <paramref name="interval"/> years: evenly spaced, counted from the issued date (the first one a step after
    /// it), or from the start of the year when the approval has no issued date. A plan without a frequency, a
    /// count or an interval has no dates.
    /// </summary>
    public static IEnumerable<DateTime> GetPlannedDates(int frequencyId, int frequency, int interval, DateTime? issuedDate, int year)
    {
        if (frequencyId <= 0 || frequency <= 0 || interval <= 0)
        {
            yield break;
        }

        var start = issuedDate?.Date ?? new DateTime(year, 1, 1);
        for (var step = issuedDate is null ? 0 : 1; ; step++)
        {
            // The step's place in its period in months: the whole months, then the rest as a part of the month after.
            var months = 12L * interval * (step % frequency);
            var monthStart = start.AddYears(step / frequency * interval).AddMonths((int)(months / frequency));
            var date = monthStart.AddTicks((monthStart.AddMonths(1) - monthStart).Ticks * (months % frequency) / frequency).Date;
            if (date.Year > year)
            {
                yield break;
            }

            if (date.Year == year)
            {
                yield return date;
            }
        }
    }

    public static FollowUp CreatePlanned(int productId, int? manufacturerId, int typeId, int officerId, DateTime plannedDate, int? defaultResultId)
    {
        var followUp = new FollowUp();
        followUp.ApplyDetails(productId, manufacturerId, typeId, officerId, plannedDate, false, null, null, null, null, defaultResultId, plannedDate);
        return followUp;
    }

    /// <summary>
    /// Sets every detail. A follow-up marked done without a done date is done on <paramref name="defaultDoneDate"/>;
    /// one without a result gets the type's default result.
    /// </summary>
    public void ApplyDetails(
        int productId,
        int? manufacturerId,
        int typeId,
        int? officerId,
        DateTime? plannedDate,
        bool done,
        DateTime? doneDate,
        DateTime? reportDate,
        string? comment,
        int? resultId,
        int? defaultResultId,
        DateTime defaultDoneDate)
    {
        ProductId = productId;
        ManufacturerId = manufacturerId;
        TypeId = typeId;
        ApplyBulkUpdate(officerId, plannedDate, done, doneDate, reportDate, comment, resultId, defaultResultId, defaultDoneDate);
    }

    /// <summary>Sets the details that a bulk edit gives all the selected follow-ups, by the rules of <see cref="ApplyDetails"/>.</summary>
    public void ApplyBulkUpdate(
        int? officerId,
        DateTime? plannedDate,
        bool done,
        DateTime? doneDate,
        DateTime? reportDate,
        string? comment,
        int? resultId,
        int? defaultResultId,
        DateTime defaultDoneDate)
    {
        OfficerId = officerId;
        PlannedDate = plannedDate;
        Done = done;
        DoneDate = done ? doneDate ?? defaultDoneDate : doneDate;
        ReportDate = reportDate;
        Comment = comment;
        ResultId = resultId ?? defaultResultId;
    }
}
