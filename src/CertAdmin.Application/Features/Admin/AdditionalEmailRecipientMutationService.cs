/*
 * Checks each write and maps the repository's answer to a Result. A blank e-mail is a validation
 * failure before the repository is called. A false from update or delete means no recipient has
 * that id.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.Admin;

/// <summary>
/// Adds, changes and removes the extra recipients of the notification e-mails.
/// </summary>
public sealed class AdditionalEmailRecipientMutationService(IAdditionalEmailRecipientRepository repository)
{
    private const string EmailRequired = "E-postadresse må fylles ut.";

    public async Task<Result> CreateAsync(CreateAdditionalEmailRecipientDto dto, CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(dto.Email))
        {
            return Result.ValidationFailed(EmailRequired);
        }

        // The e-mail is passed on as given, untrimmed; creation has no not-found case and succeeds
        // once the call returns.
        await repository.CreateAsync(dto.Email, cancellationToken);
        return Result.Success();
    }

    public async Task<Result> UpdateAsync(int id, UpdateAdditionalEmailRecipientDto dto, CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(dto.Email))
        {
            return Result.ValidationFailed(EmailRequired);
        }

        // For example, updating id 12 when the repository returns false gives NotFound naming ID
        // 12.
        return await repository.UpdateAsync(id, dto.Email, dto.IsActive, cancellationToken)
            ? Result.Success()
            : Result.NotFound($"Fant ikke e-postmottaker med ID {id}.");
    }

    public async Task<Result> DeleteAsync(int id, CancellationToken cancellationToken)
    {
        return await repository.DeleteAsync(id, cancellationToken)
            ? Result.Success()
            : Result.NotFound($"Fant ikke e-postmottaker med ID {id}.");
    }
}
