/*
 * Creates and updates persons inside a unit-of-work transaction, then may queue user provisioning.
 * Each public method passes a lambda to ExecuteAsync. The lambda validates, calls the repository
 * and returns a PersonMutation holding the DTO and an optional provisioning email. ExecuteAsync
 * unwraps that mutation inside the transaction and captures the email. It queues user creation
 * only after the transaction call has returned a success, so a failed mutation never queues
 * provisioning.
 */
using CertAdmin.Application.Common.Messaging;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;

namespace CertAdmin.Application.Features.Persons;

public sealed class PersonProvisioningMutationService(
    IPersonMutationFacts mutationFacts,
    IPersonRepository repository,
    IUnitOfWork unitOfWork,
    IUserProvisioningService userProvisioningService)
{
    private const string MultipleWorkEmailsMessage = "E-post arbeid kan bare inneholde én adresse.";
    private readonly IPersonMutationFacts _mutationFacts = mutationFacts;
    private readonly IPersonRepository _repository = repository;
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly IUserProvisioningService _userProvisioningService = userProvisioningService;

    public async Task<Result<PersonDto>> CreatePersonAsync(PersonCreateDto person, CancellationToken cancellationToken = default)
    {
        return await ExecuteAsync(async transactionCancellationToken =>
        {
            // Validation runs before the repository call, so a rejected email causes no write.
            if (HasMultipleWorkEmails(person.Email))
            {
                return Result.ValidationFailed<PersonMutation<PersonDto>>(
                    MultipleWorkEmailsMessage);
            }

            var createdPerson = await _repository.CreatePersonAsync(person, transactionCancellationToken);
            return Result.Success(createdPerson);
        }, cancellationToken);
    }

    public async Task<Result<PersonDto>> UpdatePersonAsync(int id, PersonUpdateDto person, CancellationToken cancellationToken = default)
    {
        return await ExecuteAsync(async transactionCancellationToken =>
        {
            // Existence is checked first, so an unknown id yields NotFound even when the email is
            // also invalid.
            if (!await _mutationFacts.PersonExistsAsync(id, transactionCancellationToken))
            {
                return Result.NotFound<PersonMutation<PersonDto>>("Fant ikke person");
            }

            if (HasMultipleWorkEmails(person.Email))
            {
                return Result.ValidationFailed<PersonMutation<PersonDto>>(
                    MultipleWorkEmailsMessage);
            }

            var updatedPerson = await _repository.UpdatePersonAsync(id, person, transactionCancellationToken);
            return Result.Success(updatedPerson);
        }, cancellationToken);
    }

    private static bool HasMultipleWorkEmails(string? email)
        => !string.IsNullOrWhiteSpace(email) && email.Contains(';');

    private async Task<Result<PersonDto>> ExecuteAsync(
        Func<CancellationToken, Task<Result<PersonMutation<PersonDto>>>> mutation,
        CancellationToken cancellationToken)
    {
        // This variable is assigned inside the transaction lambda and read after it returns. It
        // stays null when the mutation fails or carries no email.
        string? provisioningEmail = null;
        var result = await _unitOfWork.ExecuteInTransactionAsync(async transactionCancellationToken =>
        {
            var mutationResult = await mutation(transactionCancellationToken);
            // The failure is re-wrapped with the same Failure value so it keeps its kind, such as
            // NotFound or ValidationFailed.
            if (mutationResult is Result<PersonMutation<PersonDto>>.Failed failed)
            {
                return new Result<PersonDto>.Failed(failed.Failure);
            }

            var mutationValue = mutationResult.Value;
            provisioningEmail = mutationValue.UserProvisioningEmail;
            return Result.Success(mutationValue.Value);
        }, cancellationToken);

        // Queuing happens outside the transaction and uses the caller's token, not the transaction
        // token.
        if (result is Result<PersonDto>.Succeeded && provisioningEmail is not null)
        {
            await _userProvisioningService.QueueCreateUserAsync(provisioningEmail, cancellationToken: cancellationToken);
        }

        return result;
    }
}
