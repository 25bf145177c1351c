/*
 * Immutable records for checking follow-up references. They carry the requested ids, existence and
 * match flags, and default result ids keyed by type.
 */
namespace CertAdmin.Application.Features.FollowUps;

public sealed record FollowUpReferenceRequest(
    int ProductId,
    int? ManufacturerId,
    int TypeId,
    int? OfficerId,
    int? ResultId);

public sealed record FollowUpReferenceState(
    bool ProductExists,
    bool ManufacturerExists,
    bool ManufacturerBelongsToProduct,
    bool TypeExists,
    bool OfficerExists,
    bool ResultMatchesType,
    int? DefaultResultId);

/// <summary>
/// A type key can map to null when no default exists.
/// </summary>
public sealed record FollowUpBulkUpdateReferences(
    int? ResultTypeId,
    IReadOnlyDictionary<int, int?> DefaultResultIdsByType);
