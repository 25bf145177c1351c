/*
 * Returns the suggested next approval number for a product approval type, after checking the type
 * against ProductApprovalNumberPolicy.
 */
using CertAdmin.Domain.Utility;
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.ProductApprovals;

public sealed class ProductApprovalNumberHintService
{
    private readonly IProductApprovalNumberHintQuery numberHintQuery;

    public ProductApprovalNumberHintService(IProductApprovalNumberHintQuery numberHintQuery)
    {
        this.numberHintQuery = numberHintQuery;
    }

    public Task<string?> GetNextApprovalNumberAsync(ApprovalTypeId typeId, CancellationToken cancellationToken = default)
    {
        // The method is not async, so an unsupported type throws ValidationException at the call
        // itself rather than inside a returned task.
        if (!ProductApprovalNumberPolicy.IsSupportedProductApprovalType(typeId))
        {
            throw new ValidationException($"Approval type {(int)typeId} is not supported for product approvals.");
        }

        return numberHintQuery.GetNextProductApprovalNumberHintAsync(typeId, cancellationToken);
    }
}
