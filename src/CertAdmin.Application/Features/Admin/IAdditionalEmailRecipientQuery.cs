/*
 * Declares two reads of extra recipients: all records as dtos, and separately the active email
 * addresses as plain strings.
 */
namespace CertAdmin.Application.Features.Admin;

public interface IAdditionalEmailRecipientQuery
{
    Task<List<AdditionalEmailRecipientDto>> GetAllAsync(CancellationToken cancellationToken);

    Task<List<string>> GetActiveEmailsAsync(CancellationToken cancellationToken = default);
}
