/*
 * Carries out decisions on person applications: approval with a new or an existing person
 * certificate, and correction of the application type. Both public methods pass a decision
 * delegate to DecideAsync. DecideAsync resolves the employee, loads the application within that
 * employee's read scope, and checks the deciding role and the application's current capabilities.
 * It then runs the delegate inside the repository's locked execution, after comparing the workflow
 * version. Validation and conflict failures raised inside a delegate travel as
 * PersonApplicationCommandException and come back as a failed Result. A successful decision
 * increments the workflow version and returns a freshly read detail.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.PersonApprovals;
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications.PersonApplications;

/// <summary>
/// Decides person applications: approves one with its certificate handoff, or corrects its application type.
/// Each decision runs under the application's lock, against the workflow version the decider saw, and gives
/// the application as it then stands.
/// </summary>
public sealed class PersonApplicationCommandService(
    IPersonApplicationQuery query,
    IPersonApplicationWorkflowRepository workflowRepository,
    IPersonApplicationReferenceQuery referenceQuery,
    IPersonApprovalNumberRegistry numberRegistry,
    IPersonApprovalRepository personApprovalRepository,
    IApplicantAccountRepository applicantAccountRepository,
    ICurrentEmployeeResolver currentEmployeeResolver,
    TimeProvider timeProvider)
{
    /// <summary>The approval status of a valid approval (see <see cref="ApplicationProcessingStagePolicy"/>).</summary>
    private const int ValidApprovalStatusId = 1;

    public Task<Result<PersonApplicationDetailDto>> ApproveAsync(
        Guid id,
        ApprovePersonApplicationCommand command,
        CancellationToken cancellationToken = default) =>
        DecideAsync(id, command.Metadata, PersonApplicationCapability.Approve, async (submission, workflow, employee, token) =>
        {
            // The handoff decides where the approval id comes from: NewCertificate creates an
            // approval, ExistingApproval looks one up, and any other value is a validation
            // failure.
            var personApprovalId = command.Handoff switch
            {
                PersonApplicationCertificateHandoff.NewCertificate => await CreateCertificateAsync(submission, workflow, command, token),
                PersonApplicationCertificateHandoff.ExistingApproval => await FindExistingApprovalAsync(command.ExistingPersonApprovalId, token),
                _ => throw Invalid(nameof(command.Handoff), "Ukjent overlevering av sertifikat.")
            };
            // These steps run inside DecideAsync's locked callback, after the version check and
            // before the version increment, so any exception thrown here prevents the increment.
            await applicantAccountRepository.GrantCertificateHolderLoginAsync(submission, personApprovalId, token);
            // The display name is fetched so the workflow stores it alongside the employee id on
            // the approval.
            var employeeName = await referenceQuery.GetEmployeeDisplayNameAsync(employee.EmployeeId, token);
            workflow.Approve(command.Handoff, personApprovalId, employee.EmployeeId, employeeName, timeProvider.GetUtcNow().UtcDateTime, command.Note);
        }, cancellationToken);

    public Task<Result<PersonApplicationDetailDto>> CorrectApplicationTypeAsync(
        Guid id,
        CorrectPersonApplicationTypeCommand command,
        CancellationToken cancellationToken = default) =>
        DecideAsync(id, command.Metadata, PersonApplicationCapability.CorrectApplicationType, async (_, workflow, employee, token) =>
        {
            // A blank or whitespace-only reason is rejected; an accepted reason is trimmed before
            // it is stored.
            if (string.IsNullOrWhiteSpace(command.Reason))
            {
                throw Invalid(nameof(command.Reason), "Begrunnelse må oppgis.");
            }

            // The corrected type must resolve to a discipline. CreateCertificateAsync resolves the
            // discipline the same way, so a type that passes here can later produce a certificate.
            if (string.IsNullOrWhiteSpace(command.ApplicationType)
                || await referenceQuery.ResolveDisciplineAsync(command.ApplicationType, token) is null)
            {
                throw Invalid(nameof(command.ApplicationType), "Søknadstypen hører ikke til noe fagområde.");
            }

            workflow.CorrectApplicationType(
                command.ApplicationType, command.Reason.Trim(), employee.EmployeeId, timeProvider.GetUtcNow().UtcDateTime);
        }, cancellationToken);

    private async Task<Result<PersonApplicationDetailDto>> DecideAsync(
        Guid id,
        PersonApplicationCommandMetadata metadata,
        PersonApplicationCapability capability,
        Func<ApplicationSubmission, PersonApplicationWorkflow, CurrentEmployeeContext, CancellationToken, Task> decide,
        CancellationToken cancellationToken)
    {
        // A failed employee resolution is passed through unchanged.
        var resolution = await currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        if (resolution is Result<CurrentEmployeeResolution>.Failed failed)
        {
            return new Result<PersonApplicationDetailDto>.Failed(failed.Failure);
        }

        var employee = resolution.Value.Employee;
        // For a null employee, the scope is ApplicationReadAccessScope.None. Not-found is checked
        // before the role, so an application the caller cannot read answers NotFound, while a
        // reader without the deciding role gets Forbidden.
        var current = await query.GetDetailSourceAsync(id, ApplicationReadAccessScope.For(employee), cancellationToken);
        if (current is null)
        {
            return Result.NotFound<PersonApplicationDetailDto>("The requested resource was not found.");
        }

        if (employee is null || !PersonApplicationRules.Decides(employee))
        {
            return Result.Forbidden<PersonApplicationDetailDto>("Bare personsertifisering kan behandle personsøknader.");
        }

        // This check reads the state outside the lock; the version comparison inside the lock
        // rejects the decision if the application has changed since the version the decider saw.
        if (!PersonApplicationRules.Capabilities(current, employee).Contains(capability))
        {
            return Result.Conflict<PersonApplicationDetailDto>("Søknaden kan ikke behandles slik i sitt nåværende steg.");
        }

        try
        {
            await workflowRepository.ExecuteLockedAsync(id, async (submission, token) =>
            {
                // Example: the decider loaded version 4 and another decision has since raised it
                // to 5, so 4 != 5 and the decision ends as a Conflict.
                if (submission.WorkflowVersion != metadata.ExpectedWorkflowVersion)
                {
                    throw new PersonApplicationCommandException(new ResultFailure.ConflictFailure(
                        "Søknaden er endret av en annen. Last den inn på nytt.", null));
                }

                // A submission whose person workflow has not been started yet, which
                // PersonApplicationIntakeProcessor does, is a conflict, not a not-found.
                var workflow = submission.PersonWorkflow
                    ?? throw new PersonApplicationCommandException(new ResultFailure.ConflictFailure(
                        "Søknadens behandling er ikke startet ennå.", null));
                await decide(submission, workflow, employee, token);
                // The increment only runs when the decision completes, so the next decision that
                // still expects the old number is refused.
                submission.WorkflowVersion++;
                return true;
            }, cancellationToken);
        }
        catch (PersonApplicationCommandException exception)
        {
            return new Result<PersonApplicationDetailDto>.Failed(exception.Failure);
        }
        catch (PersonApplicationWriteConflictException)
        {
            // The repository signals a concurrent write with this exception, which gets its own
            // retry message, separate from the version mismatch.
            return Result.Conflict<PersonApplicationDetailDto>("Søknaden ble endret samtidig. Prøv igjen.");
        }

        // The detail is read again after the locked write, so the response shows the state after
        // the decision, including the new workflow version.
        var detail = await PersonApplicationReadService.ReadDetailAsync(query, id, employee, cancellationToken);
        return detail is null
            ? Result.NotFound<PersonApplicationDetailDto>("The requested resource was not found.")
            : Result.Success(detail);
    }

    /// <summary>
    /// Creates the person approval of the application's (possibly corrected) type, for a new or an existing
    /// certified person, with the discipline's next number.
    /// </summary>
    private async Task<int> CreateCertificateAsync(
        ApplicationSubmission submission, PersonApplicationWorkflow workflow, ApprovePersonApplicationCommand command, CancellationToken cancellationToken)
    {
        // A new-certificate handoff without certificate input is a validation failure before any
        // lookup.
        var input = command.NewCertificate ?? throw Invalid(nameof(command.NewCertificate), "Sertifikatet må fylles ut.");
        // The discipline comes from HandledApplicationType when it is set, and otherwise from the
        // subtype the applicant submitted.
        var discipline = await referenceQuery.ResolveDisciplineAsync(workflow.HandledApplicationType ?? submission.PersonApprovalSubtype, cancellationToken)
            ?? throw Invalid(nameof(submission.PersonApprovalSubtype), "Søknadstypen hører ikke til noe fagområde.");
        var disciplineId = discipline.ApprovalDisciplineId;
        if (!await referenceQuery.StandardBelongsToDisciplineAsync(input.StandardId, disciplineId, cancellationToken))
        {
            throw Invalid(nameof(input.StandardId), "Standarden hører ikke til fagområdet.");
        }

        // Duplicates are removed before counting. Example: [3, 3, 7] becomes [3, 7], so the
        // discipline must contain exactly 2 of them; any id outside the discipline leaves the
        // count below 2.
        var scopeIds = input.ScopeIds.Distinct().ToList();
        if (await referenceQuery.CountScopesInDisciplineAsync(scopeIds, disciplineId, cancellationToken) != scopeIds.Count)
        {
            throw Invalid(nameof(input.ScopeIds), "Ett eller flere omfang hører ikke til fagområdet.");
        }

        // Exactly one of NewPerson and ExistingCertifiedPersonId must be given; both set and both
        // null fail alike.
        if ((input.NewPerson is null) == (input.ExistingCertifiedPersonId is null))
        {
            throw Invalid(nameof(input.NewPerson), "Oppgi enten en ny person eller en eksisterende sertifisert person.");
        }

        // The country is checked only when a new person names one.
        if (input.NewPerson?.CountryId is int countryId && !await referenceQuery.CountryExistsAsync(countryId, cancellationToken))
        {
            throw Invalid(nameof(input.NewPerson.CountryId), $"Fant ikke land med ID {countryId}.");
        }

        // A missing person fails the pattern just as a person without an active company does.
        if (input.ExistingCertifiedPersonId is int certifiedPersonId
            && await referenceQuery.FindCertifiedPersonAsync(certifiedPersonId, cancellationToken) is not { HasActiveCompany: true })
        {
            throw Invalid(nameof(input.ExistingCertifiedPersonId), $"Fant ikke sertifisert person med ID {certifiedPersonId} med et aktivt firma.");
        }

        // The number is claimed only after every input check has passed. A status other than
        // Available, or an empty number, ends in a conflict.
        var candidate = await numberRegistry.ClaimNextAsync(disciplineId, PersonApprovalNumberClaimOrigin.PersonApplication, cancellationToken);
        if (candidate.Status != PersonApprovalNumberCandidateStatus.Available || string.IsNullOrEmpty(candidate.Number))
        {
            throw new PersonApplicationCommandException(new ResultFailure.ConflictFailure(
                "Fagområdet har ikke noe ledig godkjenningsnummer.", null));
        }

        // For an existing certified person NewPerson is null, so every personal field below is
        // null, and the person id is passed to the repository instead.
        var person = input.NewPerson;
        // The birth date is sent as text in yyyy-MM-dd form, the application date comes from the
        // submission, and the issue date is the current UTC time.
        var request = new PersonApprovalCreateDto
        {
            FirstName = person?.FirstName,
            LastName = person?.LastName,
            BirthDate = person?.BirthDate?.ToString("yyyy-MM-dd"),
            Address = person?.Address,
            ZipCode = person?.ZipCode,
            City = person?.City,
            CountryId = person?.CountryId,
            Phone = person?.Phone,
            Mobile = person?.Mobile,
            Email = person?.Email,
            PrivateEmail = person?.PrivateEmail,
            EmployerId = input.EmployerId,
            StandardId = input.StandardId,
            Number = candidate.Number,
            Accredited = input.Accredited,
            IssuerId = input.IssuerId,
            ApprovalStatusId = ValidApprovalStatusId,
            ApplicationDate = submission.SubmittedAt,
            IssuedDate = timeProvider.GetUtcNow().UtcDateTime,
            Comment = input.Comment,
            ScopeIds = scopeIds,
            ApprovalDisciplineId = disciplineId
        };
        var created = input.ExistingCertifiedPersonId is int existingPersonId
            ? await personApprovalRepository.CreatePersonApprovalForCertifiedPersonAsync(existingPersonId, request, cancellationToken)
            : await personApprovalRepository.CreatePersonApprovalAsync(request, cancellationToken);
        // This id becomes the personApprovalId used for the login grant and for the workflow's
        // approval.
        return created.Id;
    }

    private async Task<int> FindExistingApprovalAsync(int? personApprovalId, CancellationToken cancellationToken)
    {
        // A missing id and an unknown certificate fail the same way; the message then shows an
        // empty id. The field key matches the command's property name, not this parameter's name.
        if (personApprovalId is not int approvalId
            || await referenceQuery.FindPersonCertificateAsync(approvalId, cancellationToken) is not { } certificate)
        {
            throw Invalid("ExistingPersonApprovalId", $"Fant ikke personsertifikat med ID {personApprovalId}.");
        }

        return certificate.ApprovalId;
    }

    /// <summary>
    /// Builds a validation failure keyed by the field, with the message as its only error; callers
    /// throw it, and DecideAsync turns it into a failed Result.
    /// </summary>
    private static PersonApplicationCommandException Invalid(string field, string message) =>
        new(new ResultFailure.ValidationFailure(message, new Dictionary<string, string[]> { [field] = [message] }));
}
