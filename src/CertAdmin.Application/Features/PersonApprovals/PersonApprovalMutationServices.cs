/*
 * Creates and updates person approvals inside a unit-of-work transaction. The repository write
 * runs only after the referenced issuer, employer and standard are found and the requested number
 * is claimed. Both services share PersonApprovalReferences: FindMissingAsync checks the references
 * in a fixed order and returns the first failure message, and NumberTaken builds the conflict
 * text. Creation always claims the number with the ManualCreate origin. An update claims it, as a
 * Renumber, only when it differs from the stored number. The repository write comes last in the
 * same transaction as the checks and the claim.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;

namespace CertAdmin.Application.Features.PersonApprovals;

/// <summary>
/// Creates a person approval, with a new certified person or for an existing one.
/// </summary>
public sealed class PersonApprovalCreationService(
    IPersonApprovalMutationFacts facts,
    IPersonApprovalNumberRegistry numberRegistry,
    IPersonApprovalRepository repository,
    IUnitOfWork unitOfWork)
{
    /// <summary>
    /// Passes the plain repository create to CreateAsync, so a standalone create runs the same
    /// checks and claim as one for an existing person.
    /// </summary>
    public Task<Result<PersonApprovalDto>> CreatePersonApprovalAsync(
        PersonApprovalCreateDto request,
        CancellationToken cancellationToken = default) =>
        CreateAsync(request, token => repository.CreatePersonApprovalAsync(request, token), cancellationToken);

    public async Task<Result<PersonApprovalDto>> CreatePersonApprovalForCertifiedPersonAsync(
        int certifiedPersonId,
        PersonApprovalCreateDto request,
        CancellationToken cancellationToken = default)
    {
        // The certified person is checked before CreateAsync opens the transaction, so a missing
        // person returns NotFound without starting one.
        if (!await facts.CertifiedPersonExistsAsync(certifiedPersonId, cancellationToken))
        {
            return Result.NotFound<PersonApprovalDto>($"Fant ikke sertifisert person med ID {certifiedPersonId}.");
        }

        // Only the repository call differs from the standalone create: it is bound to
        // certifiedPersonId.
        return await CreateAsync(
            request,
            token => repository.CreatePersonApprovalForCertifiedPersonAsync(certifiedPersonId, request, token),
            cancellationToken);
    }

    /// <summary>
    /// The create delegate receives the transaction's token rather than the caller's, so the
    /// repository write runs in the same transaction as the checks.
    /// </summary>
    private Task<Result<PersonApprovalDto>> CreateAsync(
        PersonApprovalCreateDto request,
        Func<CancellationToken, Task<PersonApprovalDto>> create,
        CancellationToken cancellationToken)
    {
        return unitOfWork.ExecuteInTransactionAsync(async transactionCancellationToken =>
        {
            // References are checked before the number, so a request with a missing issuer,
            // employer or standard never attempts a claim.
            var invalidReference = await PersonApprovalReferences.FindMissingAsync(
                facts, request.IssuerId, request.EmployerId, request.StandardId, transactionCancellationToken);
            if (invalidReference is not null)
            {
                return Result.ValidationFailed<PersonApprovalDto>(invalidReference);
            }

            // A false claim means the number is already taken. That gives Conflict rather than
            // ValidationFailed, and the create delegate is never called.
            if (!await numberRegistry.TryClaimAsync(request.Number, PersonApprovalNumberClaimOrigin.ManualCreate, transactionCancellationToken))
            {
                return Result.Conflict<PersonApprovalDto>(PersonApprovalReferences.NumberTaken(request.Number));
            }

            return Result.Success(await create(transactionCancellationToken));
        }, cancellationToken);
    }
}

/// <summary>
/// Updates a person approval; a changed number is claimed as a renumbering.
/// </summary>
public sealed class PersonApprovalUpdateService(
    IPersonApprovalMutationFacts facts,
    IPersonApprovalNumberRegistry numberRegistry,
    IPersonApprovalRepository repository,
    IUnitOfWork unitOfWork)
{
    public Task<Result<PersonApprovalDto>> UpdatePersonApprovalAsync(
        int id,
        PersonApprovalUpdateDto request,
        CancellationToken cancellationToken = default)
    {
        return unitOfWork.ExecuteInTransactionAsync(async transactionCancellationToken =>
        {
            // The approval's own existence is checked first inside the transaction, so a missing
            // id returns NotFound before any reference is looked at.
            if (!await facts.PersonApprovalExistsAsync(id, transactionCancellationToken))
            {
                return Result.NotFound<PersonApprovalDto>($"Fant ikke persongodkjenning med id: {id}");
            }

            var invalidReference = await PersonApprovalReferences.FindMissingAsync(
                facts, request.IssuerId, request.EmployerId, request.StandardId, transactionCancellationToken);
            if (invalidReference is not null)
            {
                return Result.ValidationFailed<PersonApprovalDto>(invalidReference);
            }

            // The comparison is ordinal and case-sensitive: a stored "A-12" and a requested "a-12"
            // count as a change and are claimed as a Renumber. An unchanged number skips the
            // claim, so keeping its own number never conflicts with itself.
            var currentNumber = await facts.GetNumberAsync(id, transactionCancellationToken);
            if (!string.Equals(currentNumber, request.Number, StringComparison.Ordinal)
                && !await numberRegistry.TryClaimAsync(request.Number, PersonApprovalNumberClaimOrigin.Renumber, transactionCancellationToken))
            {
                return Result.Conflict<PersonApprovalDto>(PersonApprovalReferences.NumberTaken(request.Number));
            }

            return Result.Success(await repository.UpdatePersonApprovalAsync(id, request, transactionCancellationToken));
        }, cancellationToken);
    }
}

internal static class PersonApprovalReferences
{
    internal static string NumberTaken(string number) => $"Godkjenningsnummer {number} er allerede i bruk.";

    /// <summary>The message for the first referenced row that does not exist, or null when all do.</summary>
    internal static async Task<string?> FindMissingAsync(
        IPersonApprovalMutationFacts facts,
        int issuerId,
        int? employerId,
        int? standardId,
        CancellationToken cancellationToken)
    {
        // The issuer is required and checked first. Employer and standard are checked only when
        // they have a value, so a null id is never a failure. Only the first missing reference is
        // reported: a missing issuer 5 and a missing employer 9 give just the issuer message.
        if (!await facts.IssuerExistsAsync(issuerId, cancellationToken))
        {
            return $"Fant ikke utsteder med ID {issuerId}.";
        }

        if (employerId is int employer && !await facts.EmployerExistsAsync(employer, cancellationToken))
        {
            return $"Fant ikke arbeidsgiver med ID {employer}.";
        }

        if (standardId is int standard && !await facts.StandardExistsAsync(standard, cancellationToken))
        {
            return $"Fant ikke standard med ID {standard}.";
        }

        return null;
    }
}
