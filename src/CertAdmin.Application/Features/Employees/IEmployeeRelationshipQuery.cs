/*
 * Three lookups, each keyed by employee id: product approvals for an officer, products for a
 * manager, and follow-ups for an officer.
 */
namespace CertAdmin.Application.Features.Employees;

public interface IEmployeeRelationshipQuery
{
    Task<List<ProductApprovalForOfficerDto>> GetProductApprovalsForOfficerAsync(
        int id,
        CancellationToken cancellationToken = default);

    Task<List<ProductForManagerDto>> GetProductsForManagerAsync(
        int id,
        CancellationToken cancellationToken = default);

    Task<List<FollowUpForOfficerDto>> GetFollowUpsForOfficerAsync(
        int id,
        CancellationToken cancellationToken = default);
}
