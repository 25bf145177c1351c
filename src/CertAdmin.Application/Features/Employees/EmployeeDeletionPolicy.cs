/*
 * Decides whether an employee may be deleted from gathered facts. The result is not-found,
 * conflict or success wrapping the same facts.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.Employees;

public sealed record EmployeeDeletionFacts(
    int EmployeeId,
    string? Email,
    bool? FormerEmployee,
    EmployeeAssociatedRecords AssociatedRecords)
{
    /// <summary>
    /// Re-declares the positional property so that null associated records fail at construction.
    /// </summary>
    public EmployeeAssociatedRecords AssociatedRecords { get; } =
        AssociatedRecords ?? throw new ArgumentNullException(nameof(AssociatedRecords));
}

public static class EmployeeDeletionPolicy
{
    public static Result<EmployeeDeletionFacts> Evaluate(EmployeeDeletionFacts? facts)
    {
        if (facts == null)
        {
            return Result.NotFound<EmployeeDeletionFacts>("Fant ikke ansatt");
        }

        // Both null and false count as not former, so only an explicit true passes.
        if (facts.FormerEmployee != true)
        {
            return Result.Conflict<EmployeeDeletionFacts>(
                "Kan ikke slette aktiv ansatt. Brukeren må være markert som tidligere ansatt.");
        }

        // The conflict carries the counts under "associatedRecords", so callers can show what
        // blocks deletion.
        if (facts.AssociatedRecords.HasAnyAssociatedRecords)
        {
            return Result.Conflict<EmployeeDeletionFacts>(
                "Kan ikke slette ansatt pga. tilnyttede godkjenninger eller prosjekter.",
                new Dictionary<string, object?>
                {
                    ["associatedRecords"] = facts.AssociatedRecords
                });
        }

        return Result.Success(facts);
    }
}
