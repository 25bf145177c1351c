/*
 * Guards writes to the product group tree and passes usage and category reads straight to their
 * queries. Create and update both check the chosen parent by walking up from it through a map of
 * every group to its parent. Delete refuses a group that an approval uses or that has subgroups.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.ProductApprovals;

namespace CertAdmin.Application.Features.ProductGroups;

/// <summary>
/// Creates, updates and deletes product groups, keeping the group tree free of cycles.
/// </summary>
public sealed class ProductGroupMutationService(IProductGroupRepository repository)
{
    /// <summary>
    /// A new group has no id, so the parent check only tests that the parent exists. A group not
    /// yet in the tree cannot form a cycle.
    /// </summary>
    public async Task<Result<ProductGroupDto>> CreateAsync(ProductGroupCreateUpdateDto dto, CancellationToken cancellationToken)
    {
        var invalidParent = await CheckParentAsync(null, dto.ParentId, cancellationToken);
        return invalidParent is not null
            ? Result.ValidationFailed<ProductGroupDto>(invalidParent)
            : Result.Success(await repository.CreateAsync(dto, cancellationToken));
    }

    /// <summary>
    /// The group must exist before its new parent is checked.
    /// </summary>
    public async Task<Result<ProductGroupDto>> UpdateAsync(int id, ProductGroupCreateUpdateDto dto, CancellationToken cancellationToken)
    {
        var productGroup = await repository.GetAsync(id, cancellationToken);
        if (productGroup is null)
        {
            return Result.NotFound<ProductGroupDto>($"Fant ikke produktgruppe med ID {id}.");
        }

        var invalidParent = await CheckParentAsync(id, dto.ParentId, cancellationToken);
        return invalidParent is not null
            ? Result.ValidationFailed<ProductGroupDto>(invalidParent)
            : Result.Success(await repository.UpdateAsync(productGroup, dto, cancellationToken));
    }

    public async Task<Result> DeleteAsync(int id, CancellationToken cancellationToken)
    {
        var productGroup = await repository.GetAsync(id, cancellationToken);
        if (productGroup is null)
        {
            return Result.NotFound($"Fant ikke produktgruppe med ID {id}.");
        }

        // Approval usage is checked before subgroups, so a group with both gets the approval
        // message.
        if (await repository.IsLinkedToProductApprovalAsync(id, cancellationToken))
        {
            return Result.Conflict("Produktgruppen er knyttet til en godkjenning og kan ikke slettes.");
        }

        if (await repository.HasChildrenAsync(id, cancellationToken))
        {
            return Result.Conflict("Produktgruppen har undergrupper og kan ikke slettes.");
        }

        await repository.DeleteAsync(productGroup, cancellationToken);
        return Result.Success();
    }

    /// <summary>The chosen parent must exist and must not be the group itself or one of its subgroups.</summary>
    private async Task<string?> CheckParentAsync(int? groupId, int? parentId, CancellationToken cancellationToken)
    {
        if (parentId is null)
        {
            return null;
        }

        // The full map is loaded on each check: each key is a group id and each value is its
        // parent id, or null for a root.
        var parentIds = await repository.GetParentIdsByIdAsync(cancellationToken);
        if (!parentIds.ContainsKey(parentId.Value))
        {
            return $"Fant ikke overordnet produktgruppe med ID {parentId}.";
        }

        // Climbs from the chosen parent toward a root. It stops at a null parent, at an id missing
        // from the map (GetValueOrDefault gives null), or at an id already visited, so a cycle in
        // stored data cannot loop forever. For example, if 8's parent is 5 and 5's parent is 3,
        // placing group 3 under 8 visits 8, 5, 3 and is refused.
        var visited = new HashSet<int>();
        for (int? current = parentId; current is int id && visited.Add(id); current = parentIds.GetValueOrDefault(id))
        {
            if (id == groupId)
            {
                return "En produktgruppe kan ikke ligge under seg selv eller en av sine undergrupper.";
            }
        }

        return null;
    }
}

/// <summary>How a product group is used by approvals.</summary>
public sealed class ProductGroupApprovalUsageService(IProductGroupApprovalUsageQuery query)
{
    /// <summary>
    /// Both usage reads pass straight to the query with no checks of their own.
    /// </summary>
    public Task<ProductApprovalProductGroupCountDto> GetProductApprovalProductGroupsAsync(int productGroupId, CancellationToken cancellationToken) =>
        query.GetProductApprovalProductGroupsAsync(productGroupId, cancellationToken);

    public Task<List<ProductGroupApprovalUsageDto>> GetProductGroupApprovalUsagesAsync(int productGroupId, CancellationToken cancellationToken) =>
        query.GetProductGroupApprovalUsagesAsync(productGroupId, cancellationToken);
}

/// <summary>The category summary of a set of product groups.</summary>
public sealed class ProductGroupCategorySummaryService(IProductGroupCategorySummaryQuery query)
{
    public Task<List<ProductGroupCategorySummaryDto>> GetProductGroupsCategorySummaryAsync(List<int> productGroupIds, CancellationToken cancellationToken) =>
        query.GetProductGroupsCategorySummaryAsync(productGroupIds, cancellationToken);
}
