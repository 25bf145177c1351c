/*
 * Pairs a product id with its possibly-null manufacturer ids.
 */
namespace CertAdmin.Application.Features.FollowUps;

public sealed record FollowUpScheduleProduct(
    int ProductId,
    IReadOnlyList<int?> ManufacturerIds);
