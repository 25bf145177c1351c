/*
 * Checks and maps product approval create and update requests. Validate(request) checks required
 * fields without any lookups. CreateReferenceQuery gathers the de-duplicated ids the request
 * refers to. The repository answers with a reference state, and Validate(state, query) turns the
 * first problem found into a validation failure. ProductApprovalCommandMapping then copies the
 * request onto the entity, taking status and revision flag from a status propagation, and builds
 * the relation values.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.ProductApprovals;

/// <summary>
/// The checks a product approval create or update passes before it is saved.
/// </summary>
public static class ProductApprovalCommandValidation
{
    /// <summary>
    /// A status id of zero or below fails first. After that, only products without an existing id
    /// must have a non-blank name; existing products may be sent with a blank name.
    /// </summary>
    public static Result Validate(ProductApprovalUpdateDto request)
    {
        if (request.ApprovalStatusId <= 0)
        {
            return Result.ValidationFailed("Status må være valgt.");
        }

        return request.Products.Any(product => product.ExistingProductId is null && string.IsNullOrWhiteSpace(product.Name))
            ? Result.ValidationFailed("Nye produkter må ha navn.")
            : Result.Success();
    }

    /// <summary>
    /// Employee ids are the approval officer and the head of research, with nulls dropped and a
    /// shared id listed once: officer 7 and head 7 give [7]. Company ids are all products'
    /// companies plus the holder.
    /// </summary>
    public static ProductApprovalReferenceQuery CreateReferenceQuery(ProductApprovalUpdateDto request, int? approvalId) =>
        new(approvalId,
            request.ControlProjectId,
            request.HolderId,
            request.HolderContactId,
            new[] { request.ApprovalOfficerId, request.HeadOfResearchId }.OfType<int>().Distinct().ToList(),
            request.ProductGroupIds.Distinct().ToList(),
            request.ProductStandardIds.Distinct().ToList(),
            request.CprGroupIds.Distinct().ToList(),
            request.Products.SelectMany(product => product.CompanyIds).Concat(request.HolderId is int holder ? [holder] : [])
                .Distinct().ToList(),
            request.Products.Select(product => product.ExistingProductId).OfType<int>().Distinct().ToList());

    public static Result Validate(ProductApprovalReferenceState state, ProductApprovalReferenceQuery query)
    {
        // The control project and the holder contact are checked only when the query has a value
        // for them.
        if (query.ControlProjectId is int controlProjectId && !state.ControlProjectExists)
        {
            return Result.ValidationFailed($"Fant ikke kontrollprosjekt med ID {controlProjectId}.");
        }

        if (query.HolderContactId is not null && !state.HolderContactBelongsToHolder)
        {
            return Result.ValidationFailed("Kontaktpersonen tilhører ikke innehaveren.");
        }

        // The missing-id groups are checked in this fixed order and only the first non-empty one
        // is reported. For example, missing employees [3] and missing companies [8] report only
        // the employees.
        var missing = new (string Label, IReadOnlyCollection<int> Ids)[]
        {
            ("ansatte", state.MissingEmployeeIds),
            ("produktgrupper", state.MissingProductGroupIds),
            ("produktstandarder", state.MissingProductStandardIds),
            ("CPR-grupper", state.MissingCprGroupIds),
            ("selskaper", state.MissingCompanyIds),
        }.FirstOrDefault(entry => entry.Ids.Count > 0);
        // When nothing is missing, FirstOrDefault gives the default tuple whose Ids is null, which
        // is why Ids is tested for null.
        if (missing.Ids is not null)
        {
            return Result.ValidationFailed($"Fant ikke {missing.Label} med ID: {string.Join(", ", missing.Ids)}.");
        }

        // Products that belong to another approval are checked last, so they are reported only
        // when every reference exists.
        return state.ProductIdsOutsideApproval.Count > 0
            ? Result.ValidationFailed($"Produktene {string.Join(", ", state.ProductIdsOutsideApproval)} tilhører ikke godkjenningen.")
            : Result.Success();
    }
}

/// <summary>
/// Writes a create or update request onto the product approval and its relation values.
/// </summary>
public static class ProductApprovalCommandMapping
{
    public static ProductApproval CreateEntity(ProductApprovalCreateDto request, string number)
    {
        var productApproval = new ProductApproval { ApprovalTypeId = request.ApprovalTypeId };
        // Passing the same values as current and requested gives both change flags false, so a new
        // entity carries the requested status and flag with HasChanges false.
        ApplyUpdate(productApproval, request, number, ProductApprovalStatusPropagation.Capture(
            request.ApprovalStatusId, request.UnderRevision, request.ApprovalStatusId, request.UnderRevision));
        return productApproval;
    }

    public static void ApplyUpdate(
        ProductApproval productApproval,
        ProductApprovalUpdateDto request,
        string normalizedNumber,
        ProductApprovalStatusPropagation statusPropagation)
    {
        // ApprovalTypeId is never set here, only in CreateEntity, so an update leaves the type
        // unchanged.
        productApproval.Number = normalizedNumber;
        productApproval.Name = request.Name;
        productApproval.ApprovalStatusId = statusPropagation.ApprovalStatusId;
        productApproval.UnderRevision = statusPropagation.UnderRevision;
        productApproval.ValidToDate = request.ValidToDate;
        productApproval.ControlProjectId = request.ControlProjectId;
        productApproval.HolderId = request.HolderId;
        productApproval.HolderContactId = request.HolderContactId;
        productApproval.ApprovalOfficerId = request.ApprovalOfficerId;
        productApproval.HeadOfResearchId = request.HeadOfResearchId;
    }

    /// <summary>
    /// Both overloads pass Products through as given and de-duplicate only the id lists. A
    /// ProductApprovalCreateDto argument binds to the more specific create overload below.
    /// </summary>
    public static ProductApprovalUpdateRelationValues CreateRelations(ProductApprovalUpdateDto request) =>
        new(request.Products, request.ProductGroupIds.Distinct().ToList(), request.ProductStandardIds.Distinct().ToList(),
            request.CprGroupIds.Distinct().ToList());

    public static ProductApprovalCreateRelationValues CreateRelations(ProductApprovalCreateDto request) =>
        new(request.Products, request.ProductGroupIds.Distinct().ToList(), request.ProductStandardIds.Distinct().ToList(),
            request.CprGroupIds.Distinct().ToList());
}
