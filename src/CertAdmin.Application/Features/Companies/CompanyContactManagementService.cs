/*
 * Turns the company contact repository's outcomes into Result values with fixed messages, one
 * method per contact operation. Reads and single-step changes go straight to the repository, and
 * each maps its outcome to success, not found or conflict. Creating a new person runs the
 * repository step inside a unit-of-work transaction. Once that call has returned with a created
 * contact, it queues a user account for the returned email. AddContactAsync chooses between
 * linking an existing person and that create path.
 */
using CertAdmin.Application.Common.Messaging;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;

namespace CertAdmin.Application.Features.Companies;

/// <summary>
/// Manages a company's contact persons: edit, add (link an existing person or create one), link and remove.
/// </summary>
public sealed class CompanyContactManagementService(
    ICompanyContactRepository repository,
    IUnitOfWork unitOfWork,
    IUserProvisioningService userProvisioningService)
{
    /// <summary>
    /// These are the message texts for the failure results; every method that reports the same case
    /// shares the same constant.
    /// </summary>
    private const string CompanyNotFound = "Fant ikke selskap";
    private const string ContactNotFound = "Fant ikke kontaktperson for selskapet";
    private const string PersonNotFound = "Fant ikke person";
    private const string AlreadyLinked = "Personen er allerede kontaktperson for selskapet";
    private const string ConflictMessage = "Kontaktpersonen kunne ikke lagres på grunn av en konflikt";

    public async Task<Result<CompanyContactEditDto>> GetContactForEditAsync(
        int companyId,
        int personId,
        CancellationToken cancellationToken = default)
    {
        // A null here can mean a missing company or a company without this contact link, so a
        // second query below tells the two apart.
        var contact = await repository.GetContactForEditAsync(companyId, personId, cancellationToken);
        if (contact is not null)
        {
            return Result.Success(contact);
        }

        // The existence check runs only on a miss: if the company exists, the missing piece is the
        // link and the result is ContactNotFound, otherwise it is CompanyNotFound.
        return Result.NotFound<CompanyContactEditDto>(
            await repository.CompanyExistsAsync(companyId, cancellationToken) ? ContactNotFound : CompanyNotFound);
    }

    public async Task<Result> UpdateContactAsync(
        int companyId,
        int personId,
        CompanyContactEditCommandDto command,
        CancellationToken cancellationToken = default)
    {
        // Any outcome not named below falls to the discard arm and becomes a conflict.
        return await repository.UpdateContactAsync(companyId, personId, command, cancellationToken) switch
        {
            CompanyContactEditOutcome.Updated => Result.Success(),
            CompanyContactEditOutcome.CompanyNotFound => Result.NotFound(CompanyNotFound),
            CompanyContactEditOutcome.ContactLinkNotFound => Result.NotFound(ContactNotFound),
            _ => Result.Conflict(ConflictMessage)
        };
    }

    public async Task<Result<CompanyContactCreatedDto>> AddContactAsync(
        int companyId,
        CompanyContactAddCommandDto command,
        CancellationToken cancellationToken = default)
    {
        // No PersonId means a new person. The add fields are copied one by one into a create
        // command and sent through the transactional create path, so a field added to both
        // commands must also be copied here.
        if (command.PersonId is not int personId)
        {
            return await CreateContactAsync(companyId, new CompanyContactCreateCommandDto
            {
                FirstName = command.FirstName,
                LastName = command.LastName,
                Phone = command.Phone,
                Mobile = command.Mobile,
                PersonEmail = command.PersonEmail,
                CompanyLinkEmail = command.CompanyLinkEmail,
                PrivateEmail = command.PrivateEmail,
                PrivateEmailOperation = command.PrivateEmailOperation,
                Comment = command.Comment,
                LogonAccess = command.LogonAccess
            }, cancellationToken);
        }

        // With a PersonId the person is only linked, and the success result echoes the requested
        // companyId and personId rather than anything the repository returns.
        return await repository.AddContactAsync(companyId, command, cancellationToken) switch
        {
            CompanyContactAddOutcome.Added => Result.Success(new CompanyContactCreatedDto { CompanyId = companyId, PersonId = personId }),
            CompanyContactAddOutcome.CompanyNotFound => Result.NotFound<CompanyContactCreatedDto>(CompanyNotFound),
            CompanyContactAddOutcome.PersonNotFound => Result.NotFound<CompanyContactCreatedDto>(PersonNotFound),
            CompanyContactAddOutcome.ContactLinkAlreadyExists => Result.Conflict<CompanyContactCreatedDto>(AlreadyLinked),
            _ => Result.Conflict<CompanyContactCreatedDto>(ConflictMessage)
        };
    }

    public async Task<Result<CompanyContactCreatedDto>> CreateContactAsync(
        int companyId,
        CompanyContactCreateCommandDto command,
        CancellationToken cancellationToken = default)
    {
        // The repository's create-and-link runs inside ExecuteInTransactionAsync and receives the
        // token that method hands to the lambda, not the caller's token directly.
        var created = await unitOfWork.ExecuteInTransactionAsync(
            transactionCancellationToken => repository.CreateContactAndLinkAsync(companyId, command, transactionCancellationToken),
            cancellationToken);

        switch (created.Outcome)
        {
            case CompanyContactCreateOutcome.Created:
                // A user is queued only for a Created outcome with a non-null email, and only
                // after the transaction call has returned; a null email means no account is
                // queued.
                if (created.UserProvisioningEmail is not null)
                {
                    await userProvisioningService.QueueCreateUserAsync(created.UserProvisioningEmail, cancellationToken: cancellationToken);
                }

                // If the repository reports no person id, the result carries 0.
                return Result.Success(new CompanyContactCreatedDto { CompanyId = companyId, PersonId = created.PersonId ?? 0 });
            case CompanyContactCreateOutcome.CompanyNotFound:
                return Result.NotFound<CompanyContactCreatedDto>(CompanyNotFound);
            default:
                // Every outcome other than Created and CompanyNotFound becomes a conflict, and no
                // user is queued for it.
                return Result.Conflict<CompanyContactCreatedDto>(ConflictMessage);
        }
    }

    public async Task<Result> LinkContactAsync(
        int companyId,
        CompanyContactLinkCommandDto command,
        CancellationToken cancellationToken = default)
    {
        return await repository.LinkContactAsync(companyId, command, cancellationToken) switch
        {
            CompanyContactLinkOutcome.Linked => Result.Success(),
            CompanyContactLinkOutcome.CompanyNotFound => Result.NotFound(CompanyNotFound),
            CompanyContactLinkOutcome.PersonNotFound => Result.NotFound(PersonNotFound),
            CompanyContactLinkOutcome.AlreadyLinked => Result.Conflict(AlreadyLinked),
            _ => Result.Conflict(ConflictMessage)
        };
    }

    public async Task<Result> DeleteContactAsync(int companyId, int personId, CancellationToken cancellationToken = default)
    {
        // A false return gives ContactNotFound whether the company or only the link is missing,
        // because no company check is made here.
        return await repository.DeleteContactFromCompanyAsync(companyId, personId, cancellationToken)
            ? Result.Success()
            : Result.NotFound(ContactNotFound);
    }
}
