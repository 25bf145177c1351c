/*
 * Declares create, update and delete for extra email recipients; update and delete are keyed by id
 * and report success as a bool, and update accepts a null isActive.
 */
namespace CertAdmin.Application.Features.Admin;

public interface IAdditionalEmailRecipientRepository
{
    Task CreateAsync(string email, CancellationToken cancellationToken = default);
    Task<bool> UpdateAsync(int id, string email, bool? isActive, CancellationToken cancellationToken = default);
    Task<bool> DeleteAsync(int id, CancellationToken cancellationToken = default);
}
