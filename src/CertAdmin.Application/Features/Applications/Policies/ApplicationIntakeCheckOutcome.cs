/*
 * Four intake check outcomes. With no string converter attribute, System.Text.Json writes them as
 * numbers by default.
 */
namespace CertAdmin.Application.Features.Applications.Policies;

public enum ApplicationIntakeCheckOutcome
{
    Present,
    Missing,
    RequiresReview,
    NotChecked
}
